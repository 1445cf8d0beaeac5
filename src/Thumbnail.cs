/*
 * Small whole-map picture on which the user drags a rectangle to pick an area. Mouse down records
 * one corner, mouse move redraws an outline on a checkered overlay whose Region is that outline,
 * and mouse up records the other corner clamped to the picture and raises SelectedAreaChanged;
 * getBounds then converts the two pixel corners into map cells. Setting Height computes the zoom
 * and builds the image, so it has to happen before any coordinate conversion.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace JALTAVIK {
    class Thumbnail : PictureBox {
        private const int FULL_EXTENT_BUTTON_WIDTH = 20;
        private const int CONTROL_BUFFER = 2;
        private const int MIN_SELECTION_SIZE = 1;

        /// <summary>
        /// Map-cell rectangle drawn in the picture: the map plus a 4-cell margin on every side,
        /// e.g. columns -4 to NCols + 3.
        /// </summary>
        private DBounds displayedArea;
        private PictureBox selectionBox;
        private GeoMap map;
        /// <summary>
        /// Pixel corners of the last selection; x0 and y0 come straight from mouse down without
        /// clamping, while x1 and y1 are clamped in MouseUp.
        /// </summary>
        private int x0, y0, x1, y1;
        /// <summary>
        /// Pixels per map cell; stays 0 until Height is set.
        /// </summary>
        private double zoom;
        private Button fullExtent;

        public Thumbnail(GeoMap map) {
            this.map = map;
            this.Cursor = Cursors.Cross;
            this.BorderStyle = BorderStyle.Fixed3D;
            selectionBox = new PictureBox();
            // An empty region hides the overlay until a selection outline is drawn.
            selectionBox.Region = new Region(new GraphicsPath());
            this.Controls.Add(selectionBox);

            fullExtent = new Button();
            fullExtent.Width = FULL_EXTENT_BUTTON_WIDTH;
            fullExtent.Height = FULL_EXTENT_BUTTON_WIDTH;
            this.Controls.Add(fullExtent);
            fullExtent.Cursor = Cursors.Arrow;
            fullExtent.Click += new EventHandler(fullExtent_Click);

            this.MouseDown += new MouseEventHandler(Thumbnail_MouseDown);
            this.MouseMove += new MouseEventHandler(Thumbnail_MouseMove);
            this.MouseUp += new MouseEventHandler(Thumbnail_MouseUp);
            // Under Mono the empty region clips only the painting, so the overlay, which shares
            // this control's origin and size, receives the mouse and hands it on.
            selectionBox.MouseDown += new MouseEventHandler(Thumbnail_MouseDown);
            selectionBox.MouseMove += new MouseEventHandler(Thumbnail_MouseMove);
            selectionBox.MouseUp += new MouseEventHandler(Thumbnail_MouseUp);
            displayedArea = new DBounds(-4, map.NCols + 3, -4, map.NRows + 3);
        }

        private void fullExtent_Click(object sender, EventArgs e) {
            setFullArea();
        }

        private void Thumbnail_MouseUp(object sender, MouseEventArgs e) {
            // Clamps to the client area, e.g. a release at X 250 in a 200-pixel-wide picture
            // stores 199.
            if (e.X < 0) {
                x1 = 0;
            } else if (e.X > ClientSize.Width - 1) {
                x1 = ClientSize.Width - 1;
            } else {
                x1 = e.X;
            }

            if (e.Y < 0) {
                y1 = 0;
            } else if (e.Y > ClientSize.Height - 1) {
                y1 = ClientSize.Height - 1;
            } else {
                y1 = e.Y;
            }
            if (SelectedAreaChanged != null) {
                SelectedAreaChanged.Invoke(this, new EventArgs());
            }
        }

        private void Thumbnail_MouseDown(object sender, MouseEventArgs e) {
            x0 = e.X;
            y0 = e.Y;
        }

        private void Thumbnail_MouseMove(object sender, MouseEventArgs e) {
            // Only drags with the left button draw; the outline spans from the mouse-down corner
            // to the current pointer.
            if (e.Button != MouseButtons.Left) {
                return;
            }

            GraphicsPath path = new GraphicsPath();
            drawBox(path, x0, y0, e.X, e.Y);
            selectionBox.Region = new Region(path);
            Refresh();
        }

        public event EventHandler SelectedAreaChanged;

        /// <summary>
        /// Clips the box to the client area and builds a one-pixel frame from four rectangles; the
        /// side pieces start one pixel down and are two pixels shorter so they do not overlap the
        /// top and bottom. A box one pixel wide or high is added as a single rectangle.
        /// </summary>
        private void drawBox(GraphicsPath gp, int x0, int y0, int x1, int y1) {
            DBounds db = new DBounds(x0, x1, y0, y1);
            db.limit(new DBounds(0, ClientSize.Width - 1, 0, ClientSize.Height - 1));

            if (db.Width == 1 || db.Height == 1) {//don't highlight zoom box borders
                gp.AddRectangle(new Rectangle((int)db.X0, (int)db.Y0, (int)db.Width, (int)db.Height));
                return;
            }
            //outer/top
            gp.AddRectangle(new Rectangle((int)db.X0, (int)db.Y0, (int)db.Width, 1));
            //left
            gp.AddRectangle(new Rectangle((int)db.X0, (int)db.Y0 + 1, 1, (int)db.Height - 2));
            //bottom
            gp.AddRectangle(new Rectangle((int)db.X0, (int)(db.Y0 + db.Height - 1), (int)db.Width, 1));
            //right
            gp.AddRectangle(new Rectangle((int)(db.X0 + db.Width - 1), (int)db.Y0 + 1, 1, (int)db.Height - 2));
        }

        public new int Height {
            get {
                return base.Height;
            }
            set {
                base.Height = value;
                // Zoom fits the displayed rows to the client height and the width follows from it:
                // 100 map rows span -4 to 103, 107 cells, so a 214-pixel height gives zoom 2, and
                // 50 columns (57 cells) then give a width of 114.
                zoom = (double)this.ClientSize.Height / (displayedArea.Y1 - displayedArea.Y0);
                this.ClientSize = new Size((int)(zoom * (displayedArea.X1 - displayedArea.X0)), this.ClientSize.Height);
                Image = KMapView.getMap(map, ColorScheme.mask, zoom, displayedArea);
                selectionBox.Width = this.ClientRectangle.Width;
                selectionBox.Height = this.ClientRectangle.Height;

                // Checkerboard overlay: pixels whose coordinates are both even or both odd are set
                // to white, and only the part under the selection region is ever shown.
                RGBPixel[,] px = new RGBPixel[this.ClientRectangle.Width, this.ClientRectangle.Height];
                for (int j = 0; j < this.ClientSize.Height; j += 2) {
                    for (int i = 0; i < this.ClientSize.Width; i += 2) {
                        px[i, j] = RGBPixel.white;
                    }
                }
                for (int j = 1; j < this.ClientSize.Height; j += 2) {
                    for (int i = 1; i < this.ClientSize.Width; i += 2) {
                        px[i, j] = RGBPixel.white;
                    }
                }
                selectionBox.Image = ArrayToImage.convert(px);

                // Keeps the full-extent button in the bottom-right corner with a 2-pixel margin
                // and above the overlay.
                fullExtent.Left = this.ClientSize.Width - fullExtent.Width - CONTROL_BUFFER;
                fullExtent.Top = this.ClientSize.Height - fullExtent.Height - CONTROL_BUFFER;
                fullExtent.BringToFront();
            }
        }

        public DBounds getBounds() {
            // Converts both pixel corners to map cells with the current zoom and displayed origin,
            // then enlarges the result to at least one cell each way.
            DPoint p0 = KMapView.getMapCellFromImageCell(x0, y0, displayedArea.X0, displayedArea.Y0, zoom);
            DPoint p1 = KMapView.getMapCellFromImageCell(x1, y1, displayedArea.X0, displayedArea.Y0, zoom);
            DBounds db = new DBounds(p0.X, p1.X, p0.Y, p1.Y);
            db.ensureMinSize(MIN_SELECTION_SIZE, MIN_SELECTION_SIZE);
            return db;
        }

        /// <summary>
        /// Draws the outline for a given map area but leaves x0 to y1 untouched and raises no
        /// event, so getBounds still reports the last mouse selection.
        /// </summary>
        public void SetSelectedArea(DBounds selectedArea) {
            DPoint p0 = KMapView.getImageCellFromMapCell(selectedArea.X0, selectedArea.Y0, displayedArea.X0, displayedArea.Y0, zoom);
            DPoint p1 = KMapView.getImageCellFromMapCell(selectedArea.X1, selectedArea.Y1, displayedArea.X0, displayedArea.Y0, zoom);

            GraphicsPath path = new GraphicsPath();
            drawBox(path, (int)p0.X, (int)p0.Y, (int)p1.X, (int)p1.Y);
            selectionBox.Region = new Region(path);
            Refresh();
        }

        /// <summary>
        /// Selects the whole picture, margin included, and raises SelectedAreaChanged; the outline
        /// is not redrawn here.
        /// </summary>
        public void setFullArea() {
            x0 = 0;
            y0 = 0;
            x1 = ClientSize.Width - 1;
            y1 = ClientSize.Height - 1;
            if (SelectedAreaChanged != null) {
                SelectedAreaChanged.Invoke(this, new EventArgs());
            }
        }
    }
}
