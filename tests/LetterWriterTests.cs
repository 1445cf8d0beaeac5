using Xunit;

namespace JALTAVIK.Tests
{
    public class LetterWriterTests
    {
        [Fact]
        public void EveryPrintableGlyphHasASizeAndPixelsInEachRow()
        {
            LetterWriter writer = new LetterWriter();
            byte[,,] alphabet = ArialBlack18.getAlphabet();
            for (int code = 33; code <= 126; code++)
            {
                int width = writer.getLetterWidth(code);
                int height = writer.getLetterHeight(code);
                Assert.True(width > 0 && height > 0, "glyph " + (char)code + " has no size");
                // 0 is full ink and every other value is written, so a row never written reads
                // as solid ink.
                for (int row = 1; row <= height; row++)
                {
                    bool written = false;
                    for (int column = 0; column < width; column++)
                    {
                        written |= alphabet[column, row, code - 33] != 0;
                    }
                    Assert.True(written, "glyph " + (char)code + " has no pixels in row " + row);
                }
            }
        }

        [Fact]
        public void ANormalizedWordKeepsTheRequestedWidth()
        {
            LetterWriter writer = new LetterWriter();
            RGBPixel[,] plain = new RGBPixel[200, 60], normalized = new RGBPixel[200, 60];
            RGBPixel.SetSolidColor(plain, RGBPixel.white);
            RGBPixel.SetSolidColor(normalized, RGBPixel.white);
            writer.writeWordToPic(plain, "HIH", 0, 5, LetterWriter.Direction.NOT_ROTATED, 30, false, true, 120, false);
            writer.writeWordToPic(normalized, "HIH", 0, 5, LetterWriter.Direction.NOT_ROTATED, 30, false, true, 120, true);
            // The appended 'p' only sets the height, so the ink spans the same columns, the
            // picture's first column included.
            Assert.Equal(InkColumns(plain), InkColumns(normalized));
            Assert.Equal(0, InkColumns(plain)[0]);
        }

        static int[] InkColumns(RGBPixel[,] picture)
        {
            int first = -1, last = -1;
            for (int x = 0; x < picture.GetLength(0); x++)
                for (int y = 0; y < picture.GetLength(1); y++)
                    if (picture[x, y].R < 255)
                    {
                        if (first < 0) first = x;
                        last = x;
                    }
            return new[] { first, last };
        }
    }
}
