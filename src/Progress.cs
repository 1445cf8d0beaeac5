/*
 * Shows a borderless window whose centred label reports initialisation steps, and defines the
 * RGBPixel colour struct used by the map rendering. The constructor lays the form out, Show
 * centres it on screen, and Update displays each new message. Close holds the last message for two
 * seconds before closing. Clicks on the panel or label dispose the form only when CloseOnClick is
 * set. RGBPixel stores channels in B, G, R order, matching the 24-bit bitmap layout the image
 * converter writes into.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JALTAVIK {
    /// <summary>
    /// Progress window for initialization.
    /// </summary>
    public partial class Progress : Form {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Progress() : base() {
            InitializeComponent();

            // Overrides the designer layout and insets the panel 3 pixels on each side of the
            // form. With no form border, Width and Height equal the drawable area.
            panel.Left = BORDER_WIDTH;
            panel.Top = BORDER_WIDTH;
            panel.Width = this.Width - panel.Left - BORDER_WIDTH;
            panel.Height = this.Height - panel.Top - BORDER_WIDTH;
            panel.BorderStyle = BorderStyle.FixedSingle;
            panel.Click += new EventHandler(panel_Click);

            label.AutoSize = true;
            // Vertical centring is repeated in Update, since the auto-sized label changes size
            // with its text.
            label.Top = (panel.Height - label.Height) / 2;
            label.TextAlign = ContentAlignment.MiddleCenter;
            // The label covers part of the panel, so its clicks are routed to the same handler.
            label.Click += new EventHandler(panel_Click);
            label.Font = new Font(FontFamily.GenericSansSerif, 9);
            panel.Controls.Add(label);

            CloseOnClick = false;
            TextAlignment = ContentAlignment.MiddleCenter;

            // Update also raises and repaints the form, so the label is centred before the first
            // Show.
            Update("created progress window");
        }

        private void panel_Click(object sender, EventArgs e) {
            if(CloseOnClick) {
                // Dispose is used rather than Close, so the two-second wait in Close is skipped.
                Dispose();
            }
        }

        /// <summary>
        /// Shows the loader and centers it on the screen.
        /// </summary>
        public new void Show() {
            // The form is shown, hidden while it moves to the centre of the primary screen's
            // working area, then shown again and repainted at once.
            base.Show();
            this.Visible = false;
            this.Left = (Screen.PrimaryScreen.WorkingArea.Width - Width) / 2;
            this.Top = (Screen.PrimaryScreen.WorkingArea.Height - Height) / 2;
            this.Visible = true;
            this.Refresh();
        }

        /// <summary>
        /// Waits a couple seconds and closes the progress form.
        /// </summary>
        public new void Close() {
            // Sleep blocks the calling thread for two seconds to keep the final message readable;
            // if that is the UI thread, no other events are handled meanwhile.
            Update("finished loading data");
            Refresh();
            System.Threading.Thread.Sleep(2000);
            base.Close();
        }

        /// <summary>
        /// Updates the progress label on the loader.
        /// </summary>
        /// <param name="message">Message to display.</param>
        public void Update(string message) {
            // Raises the window, then re-centres the auto-sized label for the new text; a
            // 130-pixel label in a 670-pixel panel sits at Left 270. Sleep(0) yields the time
            // slice, and Refresh repaints immediately instead of waiting for the message loop.
            BringToFront();
            label.Text = message;
            label.Left = (panel.Width - label.Width) / 2;
            label.Top = (panel.Height - label.Height) / 2;
            System.Threading.Thread.Sleep(0);
            Refresh();
        }

        /// <summary>
        /// If set to true, allows the progress display to be clicked in order to close it.
        /// </summary>
        public bool CloseOnClick { get { return closeOnClick; } set { closeOnClick = value; } }
        /// <summary>
        /// Horizontal alignment of the text within the progress label.
        /// </summary>
        public ContentAlignment TextAlignment { get { return label.TextAlign; } set { label.TextAlign = value; } }

        private const int BORDER_WIDTH = 3;

        private bool closeOnClick;
    }

    /// <summary>
    /// A three-byte colour value stored in B, G, R order. The constructor takes its arguments in
    /// the same order, so (0, 0, 224) is red and (255, 0, 0) is blue.
    /// </summary>
    public struct RGBPixel {
        public static RGBPixel black    = new RGBPixel(  0,   0,   0);
        public static RGBPixel white    = new RGBPixel(255, 255, 255);
        
        public static RGBPixel ltRed    = new RGBPixel( 70,  70, 255);
        public static RGBPixel red      = new RGBPixel(  0,   0, 224);
        public static RGBPixel dkRed    = new RGBPixel(  0,   0, 176);
        public static RGBPixel vDkRed   = new RGBPixel(  0,   0, 112);

        public static RGBPixel ltOrange = new RGBPixel(  0, 191, 255);
        public static RGBPixel orange   = new RGBPixel(  0, 127, 255);
        public static RGBPixel dkOrange = new RGBPixel(  0,  60, 255);

        public static RGBPixel ltYellow = new RGBPixel(150, 255, 255);
        public static RGBPixel yellow   = new RGBPixel(  0, 255, 255);
        public static RGBPixel dkYellow = new RGBPixel(  0, 217, 217);

        public static RGBPixel ltGreen  = new RGBPixel(  0, 255,   0);
        public static RGBPixel green    = new RGBPixel(  0, 145,   0);
        public static RGBPixel dkGreen  = new RGBPixel(  0,  90,   0);

        public static RGBPixel ltBlue   = new RGBPixel(255, 176, 176);
        public static RGBPixel blue     = new RGBPixel(255,   0,   0);
        public static RGBPixel dkBlue   = new RGBPixel( 48,   0,   0);

        public static RGBPixel ltPurple = new RGBPixel(255, 111, 219);
        public static RGBPixel purple   = new RGBPixel(255,   0, 191);
        public static RGBPixel dkPurple = new RGBPixel(155,   0, 117);

        public static RGBPixel grey     = new RGBPixel(128, 128, 128);

        public static RGBPixel turquoise    = new RGBPixel(208, 224, 64);
        public static RGBPixel ltTurquoise  = new RGBPixel(233, 240, 164);
        public static RGBPixel dkTurquoise  = new RGBPixel(116, 126, 20);
        public static RGBPixel vDkTurquoise = new RGBPixel(32, 35, 5);

        /// <summary>
        /// Fills every element, walking the [x, y] array row by row.
        /// </summary>
        public static void SetSolidColor(RGBPixel[,] pic, RGBPixel color) {
            int i, j;
            for(i = 0; i < pic.GetLength(1); i++) {
                for(j = 0; j < pic.GetLength(0); j++) {
                    pic[j, i] = color;
                }
            }
        }

        public RGBPixel(byte B, byte G, byte R) {
                this.B = B;
                this.G = G;
                this.R = R;
        }

        /// <summary>
        /// Copies the channels from a Color, dropping alpha, and writes the values to the console.
        /// </summary>
        public RGBPixel(System.Drawing.Color color) {
                B = color.B;
                G = color.G;
                R = color.R;
                Console.WriteLine("B: "+B+", G: "+G+", R: "+R );
        }

        public RGBPixel(RGBPixel pixel)
                : this(pixel.B, pixel.G, pixel.R) {
        }

        public byte B;
        public byte G;
        public byte R;
    }
}
