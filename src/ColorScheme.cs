/*
 * Maps numeric values to colours through sorted band limits and draws a matching legend image. A
 * scheme holds a limits array, a colour array, a no-data colour and a type that decides how the
 * limits read. Continuous and Integer limits are boundaries between bands, so there is one more
 * colour than limits. Discrete limits are the values themselves, one per colour. The constructors
 * either take the arrays directly or derive them from a min and max, and GetLegend and
 * GetDisplayValue both read the type to phrase each label.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace JALTAVIK
{
    class ColorScheme
    {
        /// <summary>
        /// Continuous labels bands as ranges, Integer as whole-number ranges that end one below the
        /// next limit, and Discrete as single values.
        /// </summary>
        public enum CS_TYPE { Continuous, Discrete, Integer };

        private static LetterWriter letterWriter = new LetterWriter();

        /// <summary>
        /// Read in ascending order by GetLegend, which labels colour i with limits[i-1] and
        /// limits[i].
        /// </summary>
        private double[] limits;
        private RGBPixel[] colors;
        private RGBPixel noData;
        private CS_TYPE type;

        // limits are a list of bounds indicating where the colors should change
        // for example, to write a ColorScheme to represent depth, as written in
        // the SICS file
        //
        // double[] limits = new double[]{0,1,2,3,4,5,6,7,8,9,10};
        // in this case there would need to be an RGBPixel[10] so that there
        // is an RGBPixel for values in the range [0,1), another for [1,2), etc
        public ColorScheme(double [] limits, RGBPixel[] colors, RGBPixel noData, ColorScheme.CS_TYPE type)
        {
            // The caller's arrays are kept by reference, so changing them afterwards changes this
            // scheme too.
            this.limits = limits;
            this.colors = colors;
            this.noData = noData;
            this.type = type;
        }

        public ColorScheme(double min, double max, RGBPixel[] colors, RGBPixel noData, ColorScheme.CS_TYPE type)
        {
            this.colors = colors;
            this.noData = noData;
            this.type = type;

            int numColors = colors.Length;
            // Reversed bounds are swapped, so (10, 0) builds the same scheme as (0, 10).
            if (max < min)
            {
                double a = max;
                max = min;
                min = a;
            }

            double range = max - min;
            // Each of the numColors bands is range/numColors wide, e.g. 0 to 10 with 5 colours
            // gives a step of 2.
            double rangeStep = range / numColors;

            // colors.Length must be at least 1; with exactly 1 the array is empty and the
            // limits[0] writes below throw. Discrete schemes hold one value per colour.
            this.limits = new double[type == CS_TYPE.Discrete ? numColors : numColors-1];
            if (type == CS_TYPE.Continuous)
            {
                // Continuous limits sit at min + k*step for k = 1 to numColors-1, so 0 to 10 with
                // 5 colours gives 2, 4, 6 and 8; min and max themselves are not stored.
                this.limits[0] = min + rangeStep;
                for (int i = 1; i < this.limits.Length; i++)
                {
                    this.limits[i] = this.limits[i - 1] + rangeStep;
                }
            }
            else if (type == CS_TYPE.Integer)
            {
                // Each limit is truncated after adding the step to the previous truncated limit,
                // so fractions are dropped at every step: 0 to 10 with 3 colours has a step of
                // 3.33 and gives limits 3 and 6.
                this.limits[0] = (int)(min + rangeStep);
                for (int i = 1; i < this.limits.Length; i++)
                {
                    this.limits[i] = (int)(this.limits[i - 1] + rangeStep);
                }
            }
            else if (type == CS_TYPE.Discrete)
            {
                // The values run from min to max in equal steps, e.g. 1 to 3 with 3 colours
                // gives 1, 2, 3.
                for (int i = 0; i < this.limits.Length; i++)
                {
                    this.limits[i] = min + i * range / Math.Max(numColors - 1, 1);
                }
            }
        }

        /// <summary>
        /// Builds numRanges bands by blending along a list of colours; a numRanges below 2 is
        /// raised to 2.
        /// </summary>
        public ColorScheme(int numRanges, double minVal, double maxVal, RGBPixel[] colors, RGBPixel noData)
        {
            if (numRanges < 2) numRanges = 2;
            this.noData = noData;

            this.limits = new double[numRanges-1];
            this.colors = new RGBPixel[numRanges];

            byte blue = 0; byte green = 0; byte red = 0;
            int indexL, indexU;
            RGBPixel cL, cU;
            int num = this.colors.Length;
            for (int i = 0; i < num; i++)
            {
                // index encloses this value
                indexL = (int)Math.Floor((double)i / numRanges * (colors.Length - 1));
                indexU = (int)Math.Ceiling((double)i / numRanges * (colors.Length - 1));

                cL = colors[indexL];
                cU = colors[indexU];

                // The blend weight is i/num over the whole scale, not the position between the two
                // neighbours: for i = 3 of 10 the result is 30% of colors[1] and 70% of colors[0],
                // and the byte cast drops any fraction.
                blue  = (byte) (((double)i / num) * cU.B + ((double)(num-i) / num) * cL.B);
                green = (byte) (((double)i / num) * cU.G + ((double)(num -i) / num) * cL.G);
                red   = (byte) (((double)i / num) * cU.R + ((double)(num -i) / num) * cL.R);

                this.colors[i] = new RGBPixel(blue,green,red);
            }

            num = this.limits.Length;
            for (int i = 0; i < num; i++)
            {
                // With num = numRanges-1 limits, limits[i] = min + i*(max-min)/num, so the first
                // limit equals minVal and the last stays one step below maxVal: 10 ranges from 0
                // to 40 give 0, 4.44, 8.89 and so on up to 35.56.
                this.limits[i] = ((double)i / num)*maxVal + ((double)(num - i) / num)*minVal;
            }
        }

        /// <summary>
        /// Same layout as the list-based constructor, but the colours run straight from minColor to
        /// maxColor.
        /// </summary>
        public ColorScheme(int numRanges, double minVal, double maxVal, RGBPixel minColor, RGBPixel maxColor, RGBPixel noData)
        {
            if (numRanges < 2) numRanges = 2;
            this.noData = noData;

            this.limits = new double[numRanges - 1];
            this.colors = new RGBPixel[numRanges];

            byte blue, green, red;
            int num = this.colors.Length;
            for (int i = 0; i < num; i++)
            {
                // colors[0] is exactly minColor, and the last band gets (num-1)/num of maxColor,
                // i.e. 90% of it with 10 ranges.
                blue  = (byte) (((double)i / num) * maxColor.B + ((double)(num - i) / num) * minColor.B);
                green = (byte) (((double)i / num) * maxColor.G + ((double)(num - i) / num) * minColor.G);
                red   = (byte) (((double)i / num) * maxColor.R + ((double)(num - i) / num) * minColor.R);

                this.colors[i] = new RGBPixel(blue, green, red);
            }

            num = this.limits.Length;
            for (int i = 0; i < num; i++)
            {
                this.limits[i] = ((double)i / num) * maxVal + ((double)(num - i) / num) * minVal;
            }
        }

        /// <summary>
        /// Draws one colour block per colour, stacked top to bottom with its label to the right,
        /// shrinking spacing and block size to fit within maxWidth by maxHeight.
        /// </summary>
        public System.Drawing.Image GetLegend(int maxWidth, int maxHeight)
        {
            int numColors = colors.Length;

            // figure out a size for the boxes
            int height = numColors * 18 + (numColors + 1) * 3;
            int horizontalBuffer = 3;
            int blockHeight = 18;
            // Gaps shrink to 1 pixel before the blocks shrink, and blocks stop at 6 pixels tall,
            // so a legend with many colours can still end up taller than maxHeight.
            while (height > maxHeight && blockHeight > 6)
            {
                if (horizontalBuffer > 1)
                {
                    horizontalBuffer--;
                }
                else
                {
                    blockHeight--;
                }
                height = numColors * blockHeight + (numColors + 1) * horizontalBuffer;
            }

            // 127 is the starting total 18 + 100 + 3*3 of the block, text and buffer sizes below.
            int width = 127;
            int verticalBuffer = 3;
            int textWidth = 100;
            int blockWidth = 18;
            // The text column is also held to 12 times the block height, so 6-pixel blocks cut it
            // to 72 even when the width already fits; buffers shrink to 2 first, then the text to
            // 40, then the block width down to 6.
            while ((width > maxWidth || textWidth > (12*blockHeight) ) && blockWidth > 6)
            {
                if (verticalBuffer > 2)
                {
                    verticalBuffer--;
                }
                else if (textWidth > 40)
                {
                    textWidth--;
                }
                else
                {
                    blockWidth--;
                }
                width = blockWidth + textWidth + 3 * verticalBuffer;
            }

            // Indexed [column, row]; the two extra rows leave a gap of horizontalBuffer+1 rows
            // both above the first block and below the last.
            RGBPixel[,] to_draw = new RGBPixel[width, height + 2];
            RGBPixel.SetSolidColor(to_draw, RGBPixel.white);

            // Starts one block height up, so the first pass of the loop puts the first block at
            // row horizontalBuffer+1 and each later block sits blockHeight+horizontalBuffer lower.
            int rowTop = -blockHeight + 1;
            for (int i = 0; i < numColors; i++ )
            {
                int columnL = verticalBuffer;
                rowTop += blockHeight + horizontalBuffer;
                int rowB;
                int columnC;
                for (rowB = rowTop; rowB < rowTop + blockHeight; rowB++)
                {
                    for (columnC = columnL; columnC < columnL + blockWidth; columnC++)
                    {
                        to_draw[columnC, rowB] = colors[i];
                    }
                }
                String text;
                if (limits.Length == 0)
                {
                    // A single colour with no limits, such as the mask, has no range to show.
                    text = "";
                }
                else if (type == CS_TYPE.Continuous)
                {
                    // The first colour is below limits[0], the colour after the last limit is
                    // above it, and colour i in between spans limits[i-1] to limits[i].
                    if (i == 0)
                    {
                        text = "< " + GetDisplayValue(limits[i]);
                    }
                    else if (i == limits.Length)
                    {
                        text = "> " + GetDisplayValue(limits[limits.Length - 1]);
                    }
                    else
                    {
                        text = GetDisplayValue(limits[i - 1]) + " - " + GetDisplayValue(limits[i]);
                    }
                }
                else if (type == CS_TYPE.Integer)
                {
                    // Integer bands include the lower limit and stop one below the next, so limits
                    // 3 and 6 with three colours read "<= 2", "3 - 5" and ">= 6".
                    if (i == 0)
                    {
                        text = "<= " + GetDisplayValue(limits[i] - 1);
                    }
                    else if (i == limits.Length)
                    {
                        text = ">= " + GetDisplayValue(limits[limits.Length - 1] );
                    }
                    else
                    {
                        text = GetDisplayValue(limits[i - 1]) + " - " + GetDisplayValue(limits[i] - 1);
                    }
                }
                else
                {
                    // Discrete colours are each labelled with their own value.
                    text = GetDisplayValue(limits[i]);
                }
                // Text starts after the block plus one horizontalBuffer gap.
                columnL += blockWidth + horizontalBuffer;
                int hWidth = letterWriter.findWordWidth(text, blockHeight);
                // Text measured wider than textWidth goes through the overload that is also given
                // textWidth. Either way a failure while writing is swallowed, so that block keeps
                // no label and the remaining blocks are still drawn.
                if (hWidth > textWidth)
                {
                    try
                    {
                        letterWriter.writeWordToPic(to_draw, text, columnL, rowTop, LetterWriter.Direction.NOT_ROTATED, blockHeight, false, true, textWidth, false);
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        letterWriter.writeWordToPic(to_draw, text, columnL, rowTop, LetterWriter.Direction.NOT_ROTATED, blockHeight, false, true);
                    }
                    catch { }
                }
            }

            return ArrayToImage.convert(to_draw,RGBPixel.black) ;

        }

        public CS_TYPE GetSchemeType()
        {
            return type;
        }

        /// <summary>
        /// Returns a new array on each call, so replacing its entries leaves the scheme unchanged.
        /// </summary>
        public double[] getLimits()
        {
            return (double[])limits.Clone();
        }

        public RGBPixel[] getColors()
        {
            return (RGBPixel[])colors.Clone();
        }

        public RGBPixel getNoData()
        {
            return noData;
        }

        /// <summary>
        /// mask has no limits and one black colour, so its legend is a single unlabelled block.
        /// </summary>
        private static double[] maskLimits = new double[]{};
        private static RGBPixel[] maskColors = new RGBPixel[]{RGBPixel.black};
        public static ColorScheme mask = new ColorScheme(maskLimits,maskColors,RGBPixel.white,CS_TYPE.Continuous);

        /* salinity */
        static RGBPixel[] c = new RGBPixel[] { RGBPixel.turquoise,RGBPixel.dkTurquoise,RGBPixel.vDkTurquoise };
        /// <summary>
        /// Ten blended bands from 0 to 40 across the three turquoise shades in c; static
        /// initialisers run in textual order, so c must stay above this line.
        /// </summary>
        public static ColorScheme salinity = new ColorScheme(10,0,40,c, RGBPixel.white);

        /* depth */
        public static ColorScheme depth = new ColorScheme(10, 0, 2, new RGBPixel(255,160,160), new RGBPixel(48,0,0), RGBPixel.white);

        /// <summary>
        /// Three limits with four colours: below 0.25, 0.25 to 0.5, 0.5 to 1, and above 1.
        /// </summary>
        static double[] testLimits = new double[] { 0.25, 0.5, 1 };
        static RGBPixel[] testColors = new RGBPixel[] { RGBPixel.black, RGBPixel.red, RGBPixel.yellow, RGBPixel.orange };
        public static ColorScheme test = new ColorScheme(testLimits, testColors, RGBPixel.white, CS_TYPE.Continuous);

        /// <summary>
        /// Split at quarters: red below 0.25, then orange, then yellow, and green above 0.75; every
        /// caller that takes ColorScheme.HSI shares this one instance.
        /// </summary>
        static double[] HSILimits = new double[] { 0.25, 0.5, 0.75};
        static RGBPixel[] HSIColors = new RGBPixel[] { RGBPixel.red,RGBPixel.orange, RGBPixel.yellow,RGBPixel.green };
        public static ColorScheme HSI = new ColorScheme(HSILimits, HSIColors, RGBPixel.white, CS_TYPE.Continuous);

        /// <summary>
        /// Formats a limit for a legend label according to the scheme type.
        /// </summary>
        public string GetDisplayValue(double value)
        {
            if (double.IsNaN(value))
            {
                return "";
            }
            else if (value > 100000)
            {
                // Values above 100000 use scientific notation with two decimals, so 250000 becomes
                // 2.50e+005.
                return value.ToString("e2");
            }
            else if (GetSchemeType() == CS_TYPE.Discrete || GetSchemeType() == CS_TYPE.Integer)
            {
                // Whole numbers print as they are; any other value is rounded to a whole number,
                // e.g. 2.6 shows as 3.
                if ((int)value == value)
                {
                    return value.ToString();
                }
                else
                {
                    return value.ToString("f0");
                }
            }
            else
            {
                // Continuous bands are often fractions of a unit, such as depth from 0 to 2, so
                // those keep two decimals.
                return (int)value == value ? value.ToString() : value.ToString("f2");
            }
        }
    }
}
