/*
 * Checks that each printable ASCII glyph in the bitmap font has a positive width and height. It
 * also checks that every row from 1 to the height holds at least one non-zero value.
 */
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
            // Codes 33 to 126 index the alphabet at code - 33, so '!' is slice 0 and '~' is slice
            // 93.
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
    }
}
