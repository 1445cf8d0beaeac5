/*
 * Draws text into an RGBPixel grid from a bitmap glyph table. In that table, entries [0,0,k] and
 * [1,0,k] hold the width and height of the glyph for code k+33, and samples are read only from row
 * 1 down. writeWordToPic gets horizontal and vertical scale factors from findScaleFactors, then
 * hands each printable character to writeLetterToPic. That method maps target pixels through getXY
 * for rotation and samples the glyph with interpolateArrayValue. findWordWidth repeats the
 * pen-advance arithmetic to predict the drawn width.
 */
using System;

namespace JALTAVIK {
   class LetterWriter {
      public enum Direction { NOT_ROTATED, CCW_90, CW_90, UPSIDE_DOWN };
      private const int SM_SPACE = 1;
      private const int LG_SPACE = 10;
      private const int ASCII_OFFSET = 33;
      private static byte[,,] alphabet = ArialBlack18.getAlphabet();

      public LetterWriter() { }

      public int getLetterWidth(int asciiCode) {
         // Codes outside 33..126 borrow a fixed printable glyph's width, so they still take up
         // room. These include the space and the 0 that getAsciiCode returns on failure.
         if (asciiCode < ASCII_OFFSET || asciiCode > 126) asciiCode = 102; // ASCII code 126 is the tilde '~' character
         return alphabet[0, 0, asciiCode - ASCII_OFFSET];
      }
      public int getLetterHeight(int asciiCode) {
         // Same substitution for height, so findScaleFactors' tallest-glyph search always reads a
         // real glyph.
         if (asciiCode < ASCII_OFFSET || asciiCode > 126) asciiCode = 65; // ASCII code 126 is the tilde '~' character
         return alphabet[1, 0, asciiCode - ASCII_OFFSET];
      }
      /// <summary>
      /// Unprintable codes draw nothing. The loops walk target pixels and divide by the scale
      /// factors to find source glyph coordinates, so a factor of 2 covers twice as many target
      /// pixels. The extra row in the height bound reaches glyph rows 1 through nativeHeight.
      /// </summary>
      private void writeLetterToPic(RGBPixel[,] picture, int asciiCode, int x0, int y0, Direction direction, bool inverted, bool transparent, double xk, double yk) {
         if (asciiCode < ASCII_OFFSET || asciiCode > 126) return;
            
         int x, y;
         int nativeWidth = alphabet[0, 0, asciiCode - ASCII_OFFSET];
         int nativeHeight = alphabet[1, 0, asciiCode - ASCII_OFFSET];
         // A pixel is replaced only when the glyph value is darker than the existing grey level,
         // or lighter when inverted. This lets the background show through the glyph's blank
         // areas.
         if (transparent) {
            for (int j = 0; j / yk < nativeHeight + 1; j++) {
               for (int i = 0; i / xk < nativeWidth; i++) {
                  getXY(x0, y0, i, j, direction, out x, out y);
                  // Pixels outside the picture are skipped.
                  if (x >= 0 && y >= 0 && x < picture.GetLength(0) && y < picture.GetLength(1)) {
                     byte b = interpolateArrayValue(i / xk, j / yk, asciiCode - ASCII_OFFSET, nativeWidth, nativeHeight);
                     if (inverted) {
                        b = (byte)(255 - b);
                        if (b > toGreyscale(picture[x, y])) {
                           picture[x, y] = new RGBPixel(b, b, b);
                        }
                     }
                     else {
                        if (b < toGreyscale(picture[x, y])) {
                           picture[x, y] = new RGBPixel(b, b, b);
                        }
                     }
                  }
               }
            }
            return;
         }

         for (int j = 0; j / yk < nativeHeight + 1; j++) {
            for (int i = 0; i / xk < nativeWidth; i++) {
               getXY(x0, y0, i, j, direction, out x, out y);
               if (x >= 0 && y >= 0 && x < picture.GetLength(0) && y < picture.GetLength(1)) {
                  byte b = interpolateArrayValue(i / xk, j / yk, asciiCode - ASCII_OFFSET, nativeWidth, nativeHeight);
                  if (inverted) {
                     b = (byte)(255 - b);
                  }
                  picture[x, y] = new RGBPixel(b, b, b);
               }
            }
         }
      }
      private byte toGreyscale(RGBPixel pixel) {
         // Integer average of the three channels; for example, (30 + 60 + 90) / 3 = 60.
         return (byte)((pixel.B + pixel.G + pixel.R) / 3);
      }

      /// <summary>
      /// Convert.ToChar throws unless the string holds exactly one character. Any failure yields 0,
      /// which callers treat as unprintable.
      /// </summary>
      private int getAsciiCode(string letter) {
         try {
            char c = Convert.ToChar(letter);
            return Convert.ToInt32(c);
         }
         catch {
            return 0;
         }
      }

      /// <summary>
      /// Bilinear interpolation between the four table cells around (x, y). Neighbours outside the
      /// glyph, the table, or row 0 count as 255, so edges blend toward 255. Example: x 2.25, y 3.5
      /// gives weights 0.375 for (2,3), 0.125 for (3,3), 0.375 for (2,4) and 0.125 for (3,4),
      /// summing to 1.
      /// </summary>
      private byte interpolateArrayValue(double x, double y, int letterIndex, int nativeWidth, int nativeHeight) {
         int x1 = (int)x;
         int x2 = (int)(x + 1);
         int y1 = (int)y;
         int y2 = (int)(y + 1);
         double a, b, c, d;
         a = b = c = d = 0.0;
         bool aIsNA, bIsNA, cIsNA, dIsNA;
         aIsNA = bIsNA = cIsNA = dIsNA = false;
         if (x1 < 0) {
            a = 255;
            aIsNA = true;
            c = 255;
            cIsNA = true;
         }
         if (y1 < 1) {
            a = 255;
            aIsNA = true;
            b = 255;
            bIsNA = true;
         }
         if (x2 >= alphabet.GetLength(0) || x2 > nativeWidth - 1) {
            b = 255;
            bIsNA = true;
            d = 255;
            dIsNA = true;
         }
         if (y2 >= alphabet.GetLength(1) || y2 > nativeHeight) {
            c = 255;
            cIsNA = true;
            d = 255;
            dIsNA = true;
         }
         if (!aIsNA) a = alphabet[x1, y1, letterIndex];
         if (!bIsNA) b = alphabet[x2, y1, letterIndex];
         if (!cIsNA) c = alphabet[x1, y2, letterIndex];
         if (!dIsNA) d = alphabet[x2, y2, letterIndex];
         a *= (x2 - x) * (y2 - y);
         b *= (x - x1) * (y2 - y);
         c *= (x2 - x) * (y - y1);
         d *= (x - x1) * (y - y1);

         double result = a + b + c + d;
         if (result > 255) result = 255;
         return (byte)result;
      }

      /// <summary>
      /// Maps glyph pixel (i, j) to picture coordinates; subtracting 1 from j places glyph row 1 on
      /// the starting line. The 90-degree cases swap axes, so text runs along y instead of x.
      /// </summary>
      private void getXY(int x0, int y0, int i, int j, Direction direction, out int x, out int y) {
         switch (direction) {
            case Direction.NOT_ROTATED: x = x0 + i; y = y0 + (j - 1); break;
            case Direction.UPSIDE_DOWN: x = x0 - i; y = y0 - (j - 1); break;
            case Direction.CW_90: x = x0 - (j - 1); y = y0 + i; break;
            case Direction.CCW_90: x = x0 + (j - 1); y = y0 - i; break;
            default: x = x0; y = y0; break;
         }
      }

      /// <summary>
      /// Passes width -1, so xk equals yk, exactly as in writeWordToPic when no width is given.
      /// Each character's advance is truncated separately, as in the drawing loop, so the sum
      /// matches the distance the pen travels.
      /// </summary>
      public int findWordWidth(string text, int height) {
         int asciiCode;
         double xk, yk;
         findScaleFactors(text, height, -1, out xk, out yk);
         int totalWidth = 0;
         for (int i = 0; i < text.Length; i++) {
            asciiCode = getAsciiCode(text.Substring(i, 1));
            if(asciiCode >= ASCII_OFFSET && asciiCode <= 126)
               totalWidth += (int)((getLetterWidth(asciiCode) + SM_SPACE)*xk);
            else
               totalWidth += (int)(getLetterWidth(asciiCode) * xk);
         }
         return totalWidth;
      }

      /// <summary>
      /// Proportional, non-normalized drawing: width -1 keeps xk equal to yk.
      /// </summary>
      public void writeWordToPic(RGBPixel[,] picture, string text, int x0, int y0, Direction direction, int height, bool inverted, bool transparent) {
         writeWordToPic(picture, text, x0, y0, direction, height, inverted, transparent, -1, false);
      }
      /// <summary>
      /// Methods to write a word to a picture, with a given vertical size and orientation
      /// </summary>
      /// <param name="picture">picture on which to write</param>
      /// <param name="text">string to write</param>
      /// <param name="x0">starting x position on the picture</param>
      /// <param name="y0">starting y position on the picture</param>
      /// <param name="direction">orientation of the text to write</param>
      /// <param name="height">vertical height of the text to write</param>
      /// <param name="inverted">if true, the letters will be drawn dark on a light background</param>
      /// <param name="transparent">if true, the letters will be transparent -- background shows through</param>
      public void writeWordToPic(RGBPixel[,] picture, string text, int x0, int y0, Direction direction, int height, bool inverted, bool transparent, int width, bool normalize) {
         int x, y, asciiCode;
         double xk, yk;
         if (normalize) { //i.e., we want uniform letters, so findWordWidth is master, calling findScaleFactors with a char known to be 1 tall
            findScaleFactors(text + 'p', height, width, out xk, out yk);
            // The 'p' sets the height alone; a requested width is shared by the text's own letters.
            double textYk;
            // The vertical factor from this second call is discarded.
            if (width > 0) findScaleFactors(text, height, width, out xk, out textYk);
         }
         else {
            findScaleFactors(text, height, width, out xk, out yk);
         }
         x = x0;
         y = y0;
         for (int i = 0; i < text.Length; i++) {
            asciiCode = getAsciiCode(text.Substring(i, 1));
            int increment;
            if (asciiCode >= ASCII_OFFSET && asciiCode <= 126) {
               writeLetterToPic(picture, asciiCode, x, y, direction, inverted, transparent, xk, yk);
               // The advance is the scaled glyph width plus one; for example, width 14 at xk 1.5
               // gives (int)22.5 = 22 pixels.
               increment = (int)((getLetterWidth(asciiCode) + SM_SPACE) * xk);
            }
            else {
               increment = (int)(getLetterWidth(asciiCode) * xk);
            }
            // Moves the pen along the same axis getXY uses for the glyph: increasing x, decreasing
            // x, increasing y or decreasing y.
            switch (direction) {
               case Direction.NOT_ROTATED: x += increment; break;
               case Direction.UPSIDE_DOWN: x -= increment; break;
               case Direction.CW_90: y += increment; break;
               case Direction.CCW_90: y -= increment; break;
            }
         }
      }

      /// <summary>
      /// yk scales the tallest glyph in the text to the requested height. xk either equals yk or
      /// stretches the summed width to the requested width; that sum counts each letter plus a
      /// one-pixel gap (none after the last) and 10 per unprintable character. Example: height 36
      /// with a tallest glyph of 18 gives yk 2, and width 100 over a summed width of 50 gives xk 2.
      /// </summary>
      private void findScaleFactors(string text, int height, int width, out double xk, out double yk) {
         if (text.Equals("")) {
            // Empty text has no glyphs to measure, so a fixed factor of 2 is returned.
            xk = yk = 2.0;
            return;
         }
         int totalWidth = 0;
         int asciiCode;
         for (int i = 0; i < text.Length; i++) { //find the total width of the text
            asciiCode = getAsciiCode(text.Substring(i, 1));
            if (asciiCode >= ASCII_OFFSET && asciiCode <= 126) {
               totalWidth += getLetterWidth(asciiCode) + SM_SPACE;
               if (i == text.Length - 1) totalWidth -= SM_SPACE;
            }
            else
               totalWidth += LG_SPACE; //unknown character - assume a space (between words)
         }
         int nativeHeight = 0;
         for (int i = 0; i < text.Length; i++) { //find the max letter height
            asciiCode = getAsciiCode(text.Substring(i, 1));
            if (getLetterHeight(asciiCode) > nativeHeight) nativeHeight = getLetterHeight(asciiCode);
         }

         yk = (double)height / (double)nativeHeight;
         if (width <= 0)
            xk = yk;  //maintain proportionality when stretching the text...
         else
            xk = (double)width / (double)totalWidth; //unless specified by user
         // A height of 0 makes yk, and so a proportional xk, zero; both then fall back to 1.0.
         if (xk == 0) xk = 1.0;
         if (yk == 0) yk = 1.0;
      }
   }
}
