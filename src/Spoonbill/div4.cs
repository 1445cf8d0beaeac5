/*
 * Builds an image of the given width and 97 rows in which every pixel is RGBPixel.blue, converted
 * through ArrayToImage.convert.
 */
using System.Drawing;
using System.Windows.Forms;
using JALTAVIK;

namespace Spoonbill {
    class Div4 {
        public static Image makeMap(int width) {
            RGBPixel[,] grid = new RGBPixel[width, 97];
            for (int j = 0; j < grid.GetLength(1); j++) {
                for (int i = 0; i < grid.GetLength(0); i++) {
                    grid[i, j] = RGBPixel.blue;
                }
            }
            return ArrayToImage.convert(grid);
        }
    }
}
