/*
 * Renders a grid of float values into a bitmap through a colour scheme, and converts between image
 * pixels, map cells and UTM coordinates. KMapView.getMap chooses between threshold colouring and
 * exact-match colouring. It then walks every output pixel, maps it back to a map cell with
 * getMapCellFromImageCell, and fills an RGBPixel array indexed [x, y]. ArrayToImage.convert copies
 * that array row by row into a 24-bit bitmap. KLabel uses the same pixel array and converter to
 * draw rotated text, and replaces its Image on each Refresh.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JALTAVIK
{
    class KMapView
    {
        public static Image getMap(GeoMap map, ColorScheme scheme)
        {
            // Renders the whole grid at zoom 1, so bounds 0..NCols-1 and 0..NRows-1 give an image
            // of NCols by NRows pixels.
            return getMap(map, scheme, 1.0, new DBounds(0,map.NCols-1, 0, map.NRows-1));
        }

        /// <summary>
        /// Threshold colouring gives a value colors[k + 1] for the last limit k it reaches, or
        /// colors[0] if it is below every limit, so colors needs one more entry than limits. For
        /// ascending limits {10, 20}, the value 15 gives colors[1] and 25 gives colors[2].
        /// </summary>
        public static Image getMap(GeoMap map, ColorScheme scheme, double zoom, DBounds bounds)
        {
            // Discrete schemes match values exactly instead of by range.
            if (scheme.GetSchemeType() == ColorScheme.CS_TYPE.Discrete)
                return getMapDiscrete(map, scheme, zoom, bounds);
            float[,] data = map.Map;
            double[] limits = scheme.getLimits();
            RGBPixel[] colors = scheme.getColors();
            RGBPixel noDataColor = scheme.getNoData();
            double x0 = bounds.X0;
            double x1 = bounds.X1;
            double y0 = bounds.Y0;
            double y1 = bounds.Y1;
            // Output size is the inclusive bounds span times zoom, truncated, so X bounds 0..99 at
            // zoom 2 give 200 columns. The array is indexed [column, row] to match
            // ArrayToImage.convert.
            RGBPixel[,] pic = new RGBPixel[(int)((x1-x0+1)*zoom),(int)((y1-y0+1)*zoom)];
            double d; int tempX, tempY;
            double tX, tY;
            int maxX = data.GetLength(0)-1;
            int maxY = data.GetLength(1)-1;
            for (int i = 0; i < pic.GetLength(1); i++)
            {
                for (int j = 0; j < pic.GetLength(0); j++)
                {
                    getMapCellFromImageCell(j, i, x0, y0, zoom, out tX, out tY);
                    // Flooring picks the map cell that contains the fractional position. At zoom
                    // 2, pixel 3 maps to 1.5 and reads cell 1, so each cell fills 2 by 2 pixels.
                    tempX = (int)Math.Floor(tX); tempY = (int)Math.Floor(tY);
                    // Testing tX >= 0 rather than tempX excludes negative positions. Positions
                    // outside the grid, like NaN values inside it, are painted with the scheme's
                    // no-data colour.
                    if (tX >= 0 && tempX <= maxX && tY >= 0 && tempY <= maxY)
                        d = data[tempX, tempY];
                    else
                        d = double.NaN;
                    if (double.IsNaN(d)) { pic[j, i] = noDataColor; continue; }
                    pic[j, i] = colors[0];
                    // There is no break, so later limits overwrite earlier ones and the highest
                    // limit reached wins when limits ascend.
                    for (int k = 0; k < limits.Length; k++)
                        if (d >= limits[k])
                            pic[j, i] = colors[k + 1];
                }
            }
            return ArrayToImage.convert(pic);
        }

        /// <summary>
        /// Exact-match colouring gives a value equal to limits[k] the colour colors[k], so colors
        /// is indexed like limits. Values matching no limit, out-of-grid positions and NaN all get
        /// the no-data colour. The float cell is widened to double before comparing, so a limit
        /// matches only if it equals the float's exact value.
        /// </summary>
        public static Image getMapDiscrete(GeoMap map, ColorScheme scheme, double zoom, DBounds bounds)
        {
            float[,] data = map.Map;
            double[] limits = scheme.getLimits();
            RGBPixel[] colors = scheme.getColors();
            RGBPixel noDataColor = scheme.getNoData();
            double x0 = bounds.X0;
            double x1 = bounds.X1;
            double y0 = bounds.Y0;
            double y1 = bounds.Y1;
            RGBPixel[,] pic = new RGBPixel[(int)((x1 - x0 + 1) * zoom), (int)((y1 - y0 + 1) * zoom)];
            double d; int tempX, tempY;
            double tX, tY;
            int maxX = data.GetLength(0) - 1;
            int maxY = data.GetLength(1) - 1;
            for (int i = 0; i < pic.GetLength(1); i++)
            {
                for (int j = 0; j < pic.GetLength(0); j++)
                {
                    getMapCellFromImageCell(j, i, x0, y0, zoom, out tX, out tY);
                    tempX = (int)Math.Floor(tX); tempY = (int)Math.Floor(tY);
                    if (tX >= 0 && tempX <= maxX && tY >= 0 && tempY <= maxY)
                        d = data[tempX, tempY];
                    else
                        d = double.NaN;
                    if (double.IsNaN(d)) { pic[j, i] = noDataColor; continue; }
                    // Each pixel starts at no-data, so unmatched values stay distinct. If limits
                    // repeat a value, the last matching entry wins.
                    pic[j, i] = noDataColor;
                    for (int k = 0; k < limits.Length; k++)
                        if (d == limits[k])
                            pic[j, i] = colors[k];
                }
            }
            return ArrayToImage.convert(pic);
        }

        /// <summary>
        /// Image pixel to map position, the inverse of getImageCellFromMapCell: with x0 10 at zoom
        /// 4, pixel i maps to 10 + i/4, so pixel 6 is 11.5. The rendering loops call this
        /// out-parameter form for each pixel.
        /// </summary>
        public static void getMapCellFromImageCell(double i, double j, double x0, double y0, double zoom,
            out double x, out double y)
        {
            x = x0 + i / zoom;
            y = y0 + j / zoom;
        }
        public static DPoint getMapCellFromImageCell(double x, double y, double x0, double y0, double zoom)
        {
            return new DPoint(x0 + x / zoom, y0 + y / zoom);
        }

        /// <summary>
        /// Map position to image pixel: position 11.5 with x0 10 at zoom 4 lands on pixel 6.
        /// </summary>
        public static DPoint getImageCellFromMapCell(double x, double y, double x0, double y0, double zoom)
        {
            return new DPoint((x - x0) * zoom, (y - y0) * zoom);
        }

        /// <summary>
        /// Image pixel to UTM. X grows east from Xcorner, while the row is flipped against
        /// mapHeight because rows count down and northing grows up. With mapHeight 100 and cell
        /// size 25, row 0 gives Ycorner + 2500 and row 100 gives Ycorner.
        /// </summary>
        public static DPoint getUTMFromImageCell(double x, double y, double x0, double y0, double zoom,
            MapInfo mapInfo, int mapHeight)
        {
            DPoint mapCell = getMapCellFromImageCell(x, y, x0, y0, zoom);
            return new DPoint(
                mapInfo.Xcorner + (mapCell.X) * mapInfo.CellSize,
                mapInfo.Ycorner + (mapHeight - mapCell.Y) * mapInfo.CellSize);
        }

        /// <summary>
        /// Reverses the UTM step of getUTMFromImageCell and returns a map cell position, not an
        /// image pixel.
        /// </summary>
        public static DPoint getMapCellFromUTM(double x, double y, double x0, double y0, double zoom,
            MapInfo mapInfo, int mapHeight)
        {
            return new DPoint(
                (x - mapInfo.Xcorner) / mapInfo.CellSize,
                mapHeight - (y - mapInfo.Ycorner) / mapInfo.CellSize);
        }
    }


    /// <summary>
    /// Copies an RGBPixel array indexed [x, y] into a 24-bit bitmap. Arrays narrower or shorter
    /// than 2 pixels come back as an empty 2 by 2 bitmap instead.
    /// </summary>
    class ArrayToImage
    {
        private const int MIN_WIDTH = 2;
        private const int MIN_HEIGHT = 2;
        private const System.Drawing.Imaging.PixelFormat PIXEL_FORMAT = System.Drawing.Imaging.PixelFormat.Format24bppRgb;

        //converts an RGBPixel array to a RGB image
        public unsafe static Image convert(RGBPixel[,] array)
        {
            int i, j;
            int width = array.GetLength(0);
            int height = array.GetLength(1);

            if (width < MIN_WIDTH || height < MIN_HEIGHT)
            {
                return new Bitmap(MIN_WIDTH, MIN_HEIGHT);
            }

            Bitmap bmp = new Bitmap(width, height, PIXEL_FORMAT);
            System.Drawing.Imaging.BitmapData bmpData = bmp.LockBits(
                new Rectangle(0, 0, width, height),
                System.Drawing.Imaging.ImageLockMode.WriteOnly,
                PIXEL_FORMAT);
            // Writes through a pointer that treats each 3-byte RGBPixel as one bitmap pixel. This
            // relies on the struct's B, G, R field order matching the byte order of
            // Format24bppRgb.
            RGBPixel* pixel = (RGBPixel*)(void*)bmpData.Scan0;

            // Bitmap rows are padded to a multiple of 4 bytes, and at 3 bytes per pixel that
            // padding equals width % 4. Width 5 uses 15 bytes and skips 1 to reach 16; width 6
            // uses 18 bytes and skips 2.
            int extraBytes = width % 4;

            for (j = 0; j < height; j++)
            {
                for (i = 0; i < width; i++)
                {
                    (*pixel).B = array[i, j].B;
                    (*pixel).G = array[i, j].G;
                    (*pixel).R = array[i, j].R;
                    pixel++;
                }
                // Steps over the row's padding bytes so the next row starts on its own stride
                // boundary.
                byte* bytePixel = (byte*)pixel;
                for (int k = 0; k < extraBytes; k++)
                {
                    bytePixel++;
                }
                pixel = (RGBPixel*)bytePixel;
            }
            // Unlocking commits the written bytes before the bitmap is copied.
            bmp.UnlockBits(bmpData);
            // Mono's libgdiplus draws nothing for a 24-bit bitmap at least as large as its
            // PictureBox, so the picture boxes are handed a 32-bit copy.
            return new Bitmap(bmp);
        }

        //called when a border of a particular color is wanted around the picture
        public static Image convert(RGBPixel[,] array, RGBPixel borderColor)
        {
            int i, j;
            int width = array.GetLength(0);
            int height = array.GetLength(1);

            // Works on a copy, so the caller's array keeps its own edge pixels. The outermost row
            // and column on each side are then overwritten with the border colour before the usual
            // conversion.
            RGBPixel[,] temp = new RGBPixel[width, height];
            for (j = 0; j < height; j++)
                for (i = 0; i < width; i++)
                    temp[i, j] = array[i, j];
            for (i = 0; i < width; i++)
            {
                temp[i, 0] = borderColor;
                temp[i, height - 1] = borderColor;
            }
            for (j = 0; j < height; j++)
            {
                temp[0, j] = borderColor;
                temp[width - 1, j] = borderColor;
            }

            return convert(temp);
        }
    }

    /// <summary>
    /// A picture box that draws its text rotated 90 degrees counter-clockwise on grey with a black
    /// right edge, and shows the full text in a message box when clicked.
    /// </summary>
    class KLabel : PictureBox
    {
        const double BUFFER_PROPORTION = 0.05;
        private string text;
        /// <summary>
        /// One writer is shared by every label.
        /// </summary>
        private static LetterWriter writer = new LetterWriter();
        private int MIN_WIDTH = 20;

        public KLabel(string text)
        {
            this.text = text;
            Cursor = Cursors.Default;
            Click += new EventHandler(KLabel_Click);
            Refresh();
        }

        private void KLabel_Click(object sender, EventArgs e)
        {
            MessageBox.Show(text, "view name", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public override void Refresh()
        {
            RGBPixel[,] pic = new RGBPixel[Width, Height];
            RGBPixel.SetSolidColor(pic, RGBPixel.grey);
            // Margins scale with the control's size: at Width 40, leftBuffer is 3 and maxLength is
            // 38, and the baseline sits at 95% of the height.
            int leftBuffer = (int)(Width * 1.5 * BUFFER_PROPORTION);
            int baseY = (int)(Height * (1 - BUFFER_PROPORTION));
            int maxLength = (int)(Width * (1 - BUFFER_PROPORTION));
            int maxHeight = Height;
            int writtenLength = writer.findWordWidth(text, maxLength);
            // Rotated text runs up the control, so its written length is compared with the height.
            // Text longer than the height starts near the bottom with maxHeight passed to the
            // writer; shorter text is centred. For example, Height 100 and length 60 give
            // topBuffer 20 and a start row of 80.
            if (writtenLength > maxHeight)
            {
                writer.writeWordToPic(pic, text, leftBuffer, baseY,
                    LetterWriter.Direction.CCW_90, maxLength, false, true, maxHeight, false);
            }
            else
            {
                int topBuffer = (Height - writtenLength) / 2;
                writer.writeWordToPic(pic, text, leftBuffer, topBuffer + writtenLength,
                    LetterWriter.Direction.CCW_90, maxLength, false, true);
            }
            for (int y = 0; y < pic.GetLength(1); y++)
            {
                pic[pic.GetLength(0) - 1, y] = RGBPixel.black;
            }

            // The previous image is disposed only after the new one is assigned, so the box never
            // holds a disposed image.
            Image old = Image;
            Image = ArrayToImage.convert(pic);
            if (old != null) old.Dispose();


            base.Refresh();
        }

        /// <summary>
        /// Hides the inherited Width, so only assignments made through a KLabel reference are
        /// clamped to MIN_WIDTH and trigger a redraw at the new size.
        /// </summary>
        public int Width
        {
            get { return base.Width; }
            set
            {
                if (value < MIN_WIDTH)
                {
                    base.Width = MIN_WIDTH;
                }
                else
                {
                    base.Width = value;
                }
                Refresh();
            }
        }
    }
}
