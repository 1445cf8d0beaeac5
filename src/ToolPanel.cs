/*
 * Provides the control strip above the map view: UTM easting and northing boxes, a date list with
 * step and timed-animation buttons, a speed slider, an area-selection thumbnail, an info picture
 * and a reload button. User actions surface as four events that MainForm routes to its scenario
 * panel. MainForm pushes dates, the layer tree, the map count and points back in through
 * properties. All layout happens in positionControls, which runs whenever Width is set through a
 * ToolPanel reference. Date stepping, from buttons or the animation timer, wraps around both ends
 * of the date list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Generic;

namespace JALTAVIK {
    internal partial class ToolPanel : Panel {
        /// <summary>
        /// Side of the square step and animation buttons; positionControls spaces them
        /// CONTROL_GAP_LARGE apart.
        /// </summary>
        const int NAV_BUTTON_SIDE = 35;
        const int CONTROL_GAP_LARGE = 15;
        const int CONTROL_GAP_MEDIUM = 7;
        const int CONTROL_GAP_SMALL = 2;
        const int LABEL_HEIGHT_SMALL = 13;
        const int BUTTON_HEIGHT_SMALL = 25;
        const int UTM_BOX_WIDTH = 140;
        const int LOAD_DATA_SIDE = 90;
        public const string SHOW_ALL_COMPONENTS = "< show all dates >";

        private ComboBox dateSelectionBox;
        private ComboBox componentSelectionBox;
        private Label componentSelectionLabel;
        /// <summary>
        /// Kept parallel to the date list: item i of dateSelectionBox shows dates[i], which is how
        /// Date maps the selected index back to a Date.
        /// </summary>
        private List<Date> dates;
        private List<string> components;
        private Thumbnail thumbnail;
        /// <summary>
        /// Gate checked on every timer tick; the stop button clears it alongside stopping the
        /// timer.
        /// </summary>
        private bool animate;
        private Direction animDirection;
        private Timer animTimer;
        private int numberMaps;
        private Label numberMapsLabel;
        /// <summary>
        /// Point built from the two UTM boxes. It is null when the last edited box does not parse,
        /// or when no full pair has been typed yet.
        /// </summary>
        private DPoint utm;
        private ComponentForm componentSelectionForm;
        private Button componentSelectionButton;
        private Tree componentSelectionTree;
        private MainForm mainForm;

        /// <summary>
        /// The panel height is set before anything that depends on it, because the thumbnail's
        /// height and the map-count label's top are derived from it here. positionControls later
        /// places bottom-anchored controls against the client size. Layout itself waits until Width
        /// is first set.
        /// </summary>
        public ToolPanel(MainForm mainForm, GeoMap thumbnail, int height) {
            this.mainForm = mainForm;

            #region Create components and add to control collection.
            this.Height = height;

            controlPanel = new Panel();
            this.Controls.Add(controlPanel);

            title = new System.Windows.Forms.Label();
            title.Font = new System.Drawing.Font(FontFamily.GenericSansSerif, 25F, FontStyle.Bold);
            title.Width = 300;
            title.TextAlign = ContentAlignment.MiddleLeft;
            title.Height = 50;
            title.BackColor = SystemColors.Control;
            title.Visible = false;
            this.Controls.Add(title);
            title.Top = CONTROL_GAP_LARGE;

            utmLabels = new Label[2];
            utmBoxes = new TextBox[2];
            // Both boxes share one TextChanged handler, which tells them apart by sender.
            for (int i = 0; i < 2; i++) {
                utmLabels[i] = new Label();
                utmLabels[i].Height = LABEL_HEIGHT_SMALL;
                utmBoxes[i] = new TextBox();
                utmBoxes[i].TextChanged += new EventHandler(utmBoxes_TextChanged);
                controlPanel.Controls.Add(utmBoxes[i]);
                controlPanel.Controls.Add(utmLabels[i]);
            }
            utmLabels[0].Text = "easting (UTM, NAD83)";
            utmLabels[1].Text = "northing (UTM, NAD83)";

            backButton = new System.Windows.Forms.Button();
            forwardButton = new System.Windows.Forms.Button();
            backButton.Text = "<";
            forwardButton.Text = ">";
            forwardButton.Font = backButton.Font = new System.Drawing.Font(
                FontFamily.GenericSansSerif, 15F, FontStyle.Bold);
            forwardButton.Width = backButton.Width = NAV_BUTTON_SIDE;
            forwardButton.Height = backButton.Height = NAV_BUTTON_SIDE;

            controlPanel.Controls.Add(backButton);
            controlPanel.Controls.Add(forwardButton);
            forwardButton.Click += new EventHandler(forwardButton_Click);
            backButton.Click += new EventHandler(backButton_Click);

            animBackward = new System.Windows.Forms.Button();
            animStop = new System.Windows.Forms.Button();
            animForward = new System.Windows.Forms.Button();
            animForward.Font = animStop.Font
                = animBackward.Font = forwardButton.Font;
            // The animation buttons show arrow and stop icons drawn pixel by pixel in
            // getForwardArrow, getBackwardArrow and getStop.
            animBackward.Image = getBackwardArrow();
            animForward.Image = getForwardArrow();
            animStop.Image = getStop();

            animForward.Width = animStop.Width = animBackward.Width = NAV_BUTTON_SIDE;
            animForward.Height = animStop.Height = animBackward.Height = NAV_BUTTON_SIDE;
            controlPanel.Controls.Add(animBackward);
            controlPanel.Controls.Add(animStop);
            controlPanel.Controls.Add(animForward);

            this.animSpeed = new TrackBar();
            animSpeed.TabStop = false;
            animSpeed.ValueChanged += new EventHandler(animSpeed_ValueChanged);
            controlPanel.Controls.Add(animSpeed);

            dateSelectionBox = new System.Windows.Forms.ComboBox();
            controlPanel.Controls.Add(dateSelectionBox);
            dateSelectionBox.SelectedIndexChanged +=
                new EventHandler(dateSelectionBox_SelectedIndexChanged);
            
            componentSelectionButton = new Button();
            componentSelectionButton.Text = "select dates from layers";
            componentSelectionButton.TextAlign = ContentAlignment.MiddleCenter;
            this.Controls.Add(componentSelectionButton);
            componentSelectionButton.Click += new EventHandler(componentSelectionButton_Click);

            this.thumbnail = new Thumbnail(thumbnail);
            controlPanel.Controls.Add(this.thumbnail);
            this.thumbnail.Top = CONTROL_GAP_SMALL;
            // With a 165-pixel panel, the thumbnail is 165 - 2 - 2 = 161 pixels tall.
            this.thumbnail.Height = this.Height - this.thumbnail.Top - CONTROL_GAP_SMALL;
            this.thumbnail.BackColor = Color.Black;
            this.thumbnail.SelectedAreaChanged += new EventHandler(thumbnail_SelectedAreaChanged);

            infoBox = new PictureBox();
            infoBox.Image = Properties.Resources.eden_info_sm;
            infoBox.Size = infoBox.Image.Size;
            infoBox.Click += new EventHandler(infoBox_Click);
            controlPanel.Controls.Add(infoBox);

            numberMapsLabel = new Label();
            numberMapsLabel.Height = LABEL_HEIGHT_SMALL;
            this.Controls.Add(numberMapsLabel);
            numberMapsLabel.Left = CONTROL_GAP_LARGE;
            // Anchored near the bottom edge: for a 165-pixel panel without a border, the top is
            // 165 - 7 - 13 = 145. Sending it to the back lets controls added to this panel draw
            // over it where they overlap.
            numberMapsLabel.Top = this.ClientSize.Height - CONTROL_GAP_MEDIUM - numberMapsLabel.Height;
            numberMapsLabel.Width = this.ClientSize.Width;
            numberMapsLabel.SendToBack();
            this.animate = false;
            animTimer = new Timer();
            // This interval is replaced by SetAnimDelay at the end of the constructor.
            animTimer.Interval = 100;
            animTimer.Tick += new EventHandler(animTimer_Tick);
            animBackward.Click += new System.EventHandler(animBackward_Click);
            animStop.Click += new System.EventHandler(animStop_Click);
            animForward.Click += new System.EventHandler(animForward_Click);
            loadNewData = new Button();
            loadNewData.Text = "load new data";
            loadNewData.TextAlign = ContentAlignment.BottomCenter;
            loadNewData.Image = Properties.Resources.reload;
            loadNewData.Click += new EventHandler(loadNewData_Click);
            controlPanel.Controls.Add(loadNewData);
            #endregion
            // Moving the slider to its maximum raises ValueChanged, and so SetAnimDelay, when the
            // value actually changes. The explicit call covers the case where the slider was
            // already at the maximum, leaving the fastest delay of 300 ms.
            animSpeed.Value = animSpeed.Maximum;
            SetAnimDelay();
            setTimer();
        }

        /// <summary>
        /// LoadingForm fills the two lists passed to it, and the dialog is shown again until at
        /// least two series are collected. Any result other than OK abandons the reload and keeps
        /// the current data. MainForm.LoadNewData disposes every control on the form, this panel
        /// included, so that call must remain the last step. It also needs at least one Progress in
        /// the list.
        /// </summary>
        void loadNewData_Click(object sender, EventArgs e) {
            List<TimeSeries> series = new List<TimeSeries>();
            List<Progress> progress = new List<Progress>();
            DialogResult result = DialogResult.OK;
            LoadingForm loadingForm = new LoadingForm(series, progress);
            loadingForm.StartPosition = FormStartPosition.CenterScreen;
            while (series.Count < 2) {
                result = loadingForm.ShowDialog();

                if (result != DialogResult.OK) {
                    loadingForm.Dispose();
                    return;
                }
            }
            loadingForm.Dispose();
            mainForm.LoadNewData(series, progress[0]);
        }

        void animSpeed_ValueChanged(object sender, EventArgs e) {
            SetAnimDelay();
        }
        private void SetAnimDelay() {
            // Maps the slider to a delay that shrinks as the value rises. The value at Maximum
            // gives 1 × 300 = 300 ms; with the TrackBar's default range of 0 to 10, a value of 0
            // gives 11 × 300 = 3300 ms.
            this.animTimer.Interval = (this.animSpeed.Maximum - this.animSpeed.Value + 1) * 300;
        }

        /// <summary>
        /// Shows the about text in a Progress window that closes when clicked; only the major and
        /// minor parts of the assembly version are shown.
        /// </summary>
        void infoBox_Click(object sender, EventArgs e) {
            Progress p = new Progress();
            p.CloseOnClick = true;
            p.TextAlignment = ContentAlignment.MiddleLeft;
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            p.Update("EDEN Data Viewer (v" + version.Major + "." + version.Minor + ")\nNovember 2007\n\nCoastal Habitat Partnership\nA partnership of DOI (USGS/FWS/NPS), universities, and others\nBased at University of Florida, IFAS, Ft. Lauderdale Research and Education Center\n\nProgrammers: Alex Morgan and Sam Rivera\n\nFor more information, or to obtain the source code for this application, contact Jordan\nBlake (jordan.blake@contact.example).\n\nThis utility displays data from EDEN NetCDF datasets.\n\nThis utility relies on the NetCDF library, developed by the University Corporation for\nAtmospheric Research/Unidata.");
            p.Show();
        }
        private enum Direction { forward, backward };
        /// <summary>
        /// Ticks keep arriving while the timer runs, but a step happens only while the animate flag
        /// is set.
        /// </summary>
        void animTimer_Tick(object sender, EventArgs e) {
            if (this.animate) {
                step(this.animDirection);
            }
        }
        /// <summary>
        /// Direction is set before the timer starts so the first tick steps the right way. Pressing
        /// the other arrow only switches direction on the running timer.
        /// </summary>
        void animBackward_Click(object sender, EventArgs e) {
            animDirection = Direction.backward;
            animTimer.Start();
            animate = true;
        }

        void animStop_Click(object sender, EventArgs e) {
            animTimer.Stop();
            animate = false;
        }

        void animForward_Click(object sender, EventArgs e) {
            animDirection = Direction.forward;
            animTimer.Start();
            animate = true;
        }

        void setTimer() {
        }

        /// <summary>
        /// Re-raises the thumbnail's change with this panel as sender and fresh empty args.
        /// </summary>
        void thumbnail_SelectedAreaChanged(object sender, EventArgs e) {
            if (SelectedAreaChanged != null) {
                SelectedAreaChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Each box edit rebuilds the point. A parsed easting keeps the current northing if a point
        /// exists; otherwise the northing box must parse too. An edited box that does not parse
        /// clears the point. Example: with no point and northing 2800000 already typed, entering
        /// 500000 in the easting box gives (500000, 2800000); with the northing box empty, the
        /// point stays null. Parsing uses double.TryParse with the current culture.
        /// </summary>
        void utmBoxes_TextChanged(object sender, EventArgs e) {
            double x, y;
            if (sender.Equals(utmBoxes[0])) {
                if (double.TryParse(utmBoxes[0].Text, out x)) {
                    if (utm != null) {
                        utm = new DPoint(x, utm.Y);
                    }
                    else if (double.TryParse(utmBoxes[1].Text, out y)) {
                        utm = new DPoint(x, y);
                    }
                }
                else {
                    this.utm = null;
                }
            }
            if (sender.Equals(utmBoxes[1])) {
                if (double.TryParse(utmBoxes[1].Text, out y)) {
                    if (utm != null) {
                        utm = new DPoint(utm.X, y);
                    }
                    else if (double.TryParse(utmBoxes[0].Text, out x)) {
                        utm = new DPoint(x, y);
                    }
                }
                else {
                    this.utm = null;
                }
            }
            // Raised after every edit, even when the point is null, with the text box rather than
            // this panel as sender.
            if (SelectedPointChanged != null) {
                SelectedPointChanged(sender, e);
            }
        }
        void componentSelectionBox_SelectedIndexChanged(object sender, EventArgs e) {
            if (ComponentChanged != null) {
                ComponentChanged(this, new EventArgs());
            }
        }
        
        /// <summary>
        /// Fires for any index change, including those made by step and by the Dates setter.
        /// </summary>
        void dateSelectionBox_SelectedIndexChanged(object sender, EventArgs e) {
            if (DateChanged != null) {
                DateChanged(this, new EventArgs());
            }
        }
        void backButton_Click(object sender, EventArgs e) {
            this.step(Direction.backward);
        }
        void forwardButton_Click(object sender, EventArgs e) {
            this.step(Direction.forward);
        }

        /// <summary>
        /// Moves the selection one entry and wraps at both ends: with five dates, forward from
        /// index 4 goes to 0 and backward from 0 goes to 4. Each index change raises DateChanged
        /// through the combo box's SelectedIndexChanged, which is how buttons and the animation
        /// timer update the scenario panel.
        /// </summary>
        private void step(Direction direction) {
            if (direction == Direction.backward) {
                if (dateSelectionBox.SelectedIndex == 0) {
                    dateSelectionBox.SelectedIndex = dateSelectionBox.Items.Count - 1;
                }
                else {
                    dateSelectionBox.SelectedIndex--;
                }
            }
            else {
                if (dateSelectionBox.SelectedIndex == (dateSelectionBox.Items.Count - 1)) {
                    dateSelectionBox.SelectedIndex = 0;
                }
                else {
                    dateSelectionBox.SelectedIndex++;
                }
            }
        }

        /// <summary>
        /// The control panel first takes the whole client size, so bottom-anchored controls are
        /// placed against its full height. Its width is then shrunk to fit the laid-out controls,
        /// and the panel is centred horizontally.
        /// </summary>
        void positionControls() {
            title.Left = CONTROL_GAP_LARGE;
            title.Top = CONTROL_GAP_LARGE;
            title.Width = this.ClientSize.Width;
            title.SendToBack();
            this.controlPanel.Size = this.ClientSize;
            // UTM rows are stacked upward from the bottom, box then label, so the easting row ends
            // lowest. With a 165-pixel panel and 20-pixel boxes: easting box at 165 - 27 = 138,
            // its label at 138 - 20 = 118, northing box at 91, its label at 71.
            int top = this.controlPanel.Height;
            for (int i = 0; i < this.utmBoxes.Length; i++) {
                utmBoxes[i].Width = UTM_BOX_WIDTH;
                utmLabels[i].Width = UTM_BOX_WIDTH;
                top -= utmBoxes[i].Height + CONTROL_GAP_MEDIUM;
                utmBoxes[i].Top = top;
                top -= utmLabels[i].Height + CONTROL_GAP_MEDIUM;
                utmLabels[i].Top = top;
                utmLabels[i].Left = 0;
                utmBoxes[i].Left = utmLabels[i].Left;
            }

            this.animForward.Top = this.animStop.Top = this.animBackward.Top
                = CONTROL_GAP_MEDIUM;
            // The animation buttons form a row to the right of the UTM column. With 140-pixel
            // boxes at x = 0 they sit at 155, 205 and 255, and the date box and slider span 155 to
            // 290, a width of 135.
            this.animBackward.Left = utmBoxes[0].Right + CONTROL_GAP_LARGE;
            this.animStop.Left = animBackward.Right + CONTROL_GAP_LARGE;
            this.animForward.Left = animStop.Right + CONTROL_GAP_LARGE;
            this.dateSelectionBox.Left = this.animBackward.Left;
            dateSelectionBox.Width = this.animForward.Right - animBackward.Left;
            dateSelectionBox.Top = controlPanel.Height - CONTROL_GAP_MEDIUM - dateSelectionBox.Height;
            backButton.Top = forwardButton.Top = dateSelectionBox.Top - backButton.Height - CONTROL_GAP_MEDIUM;
            backButton.Left = animBackward.Left;
            forwardButton.Left = animForward.Left;

            animSpeed.Left = animBackward.Left;
            animSpeed.Width = animForward.Right - animBackward.Left;
            // Centres the slider vertically in the gap between the animation row and the step
            // buttons.
            animSpeed.Top = (forwardButton.Top - animBackward.Bottom - animSpeed.Height) / 2 + animBackward.Bottom;

            thumbnail.Left = animForward.Right + CONTROL_GAP_LARGE;
            infoBox.Location = new Point((utmBoxes[0].Width - infoBox.Width) / 2, CONTROL_GAP_SMALL);
            loadNewData.Width = LOAD_DATA_SIDE;
            // 90 × 2 / 3 + 10 = 70 pixels tall, centred vertically in the panel on the next lines.
            loadNewData.Height = loadNewData.Width * 2 / 3 + 10;
            loadNewData.Left = thumbnail.Right + CONTROL_GAP_LARGE;
            loadNewData.Top = (ClientSize.Height - loadNewData.Height) / 2;
            // Ends just past the reload button and is then centred. For example, a 1047-pixel
            // panel and a 700-pixel control panel give Left = (1047 - 700) / 2 = 173.
            controlPanel.Width = loadNewData.Right + CONTROL_GAP_SMALL - 1;
            controlPanel.Left = (this.ClientSize.Width - this.controlPanel.Width) / 2;
            this.componentSelectionButton.Width = dateSelectionBox.Width;
            componentSelectionButton.Height = BUTTON_HEIGHT_SMALL;
            componentSelectionButton.Left = dateSelectionBox.Left - CONTROL_GAP_LARGE - componentSelectionButton.Width;
            componentSelectionButton.Top = ClientSize.Height - CONTROL_GAP_MEDIUM - componentSelectionButton.Height;
            // The layer button is laid out but kept hidden; the layer dialog is still reached
            // through the Dates setter.
            componentSelectionButton.Visible = false;

            // Tab order runs northing box, easting box, date list. The step and animation buttons
            // and every control inside the thumbnail are removed from tabbing.
            int index = 0;
            utmBoxes[1].TabIndex = index++;
            utmBoxes[0].TabIndex = index++;
            dateSelectionBox.TabIndex = index++;
            for (int i = 0; i < thumbnail.Controls.Count; i++) {
                thumbnail.Controls[i].TabStop = false;
            }
            backButton.TabStop = false;
            forwardButton.TabStop = false;
            animBackward.TabStop = false;
            animStop.TabStop = false;
            animForward.TabStop = false;
        }

        void componentSelectionButton_Click(object sender, EventArgs e) {
            showComponentSelectionDialog();
        }

        /// <summary>
        /// Edits a TreeView built from the current layer tree. On OK the edited tree replaces it,
        /// and ComponentChanged makes MainForm recompute the dates. On cancel, the dialog reopens
        /// while the date list is empty. An OK whose tree still yields no dates reopens it through
        /// the Dates setter when MainForm is subscribed.
        /// </summary>
        private void showComponentSelectionDialog() {
            componentSelectionForm = new ComponentForm(componentSelectionTree.toTreeView());
            if (componentSelectionForm.ShowDialog() == DialogResult.OK) {
                componentSelectionTree = componentSelectionForm.Tree;
                if (ComponentChanged != null) {
                    ComponentChanged(this, new EventArgs());
                }
            }
            else if (dateSelectionBox.Items.Count == 0) {
                showComponentSelectionDialog();
            }
        }

        public event EventHandler DateChanged;
        public event EventHandler SelectedAreaChanged;
        public event EventHandler SelectedPointChanged;
        public event EventHandler ComponentChanged;

        /// <summary>
        /// Indexes the dates list with the combo box selection, relying on the two being filled in
        /// the same order.
        /// </summary>
        public Date Date {
            get { return dates[dateSelectionBox.SelectedIndex]; }
        }
        public string Component {
            get { return componentSelectionBox.SelectedItem.ToString(); }
        }
        /// <summary>
        /// Replaces the list and rebuilds the combo box items in the same order. An empty list
        /// opens the layer dialog instead of selecting; otherwise, selecting index 0 raises
        /// DateChanged.
        /// </summary>
        public List<Date> Dates {
            set {
                dates = value;
                dateSelectionBox.Items.Clear();
                for (int i = 0; i < dates.Count; i++) {
                    dateSelectionBox.Items.Add(dates[i].ForDisplay);
                }
                if (dateSelectionBox.Items.Count == 0) {
                    showComponentSelectionDialog();
                }
                else {
                    dateSelectionBox.SelectedIndex = 0;
                }
            }
        }
        /// <summary>
        /// Hides Control.Width, so layout reruns only when the width is set through a
        /// ToolPanel-typed reference, as MainForm does. Setting it through a Control or Panel
        /// reference skips positionControls.
        /// </summary>
        public int Width {
            get { return base.Width; }
            set {
                base.Width = value;
                positionControls();
            }
        }
        public string Title {
            get { return title.Text; }
            set { title.Text = value; }
        }
        /// <summary>
        /// Also refreshes the label; for example, 12 becomes "12 maps currently loaded in memory".
        /// </summary>
        public int NumberMaps {
            get { return this.numberMaps; }
            set {
                this.numberMaps = value;
                this.numberMapsLabel.Text =
                    this.numberMaps + " maps currently loaded in memory";
            }
        }
        public DBounds getBounds() {
            return thumbnail.getBounds();
        }
        public void setFullArea() {
            thumbnail.setFullArea();
        }
        public void SetSelectedArea(DBounds selectedArea) {
            this.thumbnail.SetSelectedArea(selectedArea);
        }
        /// <summary>
        /// Draws a triangle on a 30 × 30 ButtonFace grid with x0 = y0 = 15. Row i above and below
        /// the centre gets 13 - 2i black pixels starting at x = 15 - 6 = 9, so the centre row spans
        /// 9 to 21 and the rows 6 away hold only x = 9. From i = 7 the length is negative and
        /// nothing is drawn, leaving the flat side at x = 9 and the point at x = 21.
        /// </summary>
        private Image getForwardArrow() {
            int w = LABEL_HEIGHT_SMALL;
            int h = CONTROL_GAP_LARGE;
            RGBPixel[,] grid = new RGBPixel[2 * h, 2 * h];
            int x0 = grid.GetLength(0) / 2, y0 = grid.GetLength(1) / 2;
            RGBPixel.SetSolidColor(grid, new RGBPixel(SystemColors.ButtonFace));
            for (int i = 0; i < h; i++) {
                int length = w - 2 * i;
                for (int j = 0; j < length; j++) {
                    grid[j + x0 - w / 2, y0 + i] = RGBPixel.black;
                    grid[j + x0 - w / 2, y0 - i] = RGBPixel.black;
                }
            }
            return ArrayToImage.convert(grid);
        }
        /// <summary>
        /// Mirror of getForwardArrow: rows are filled toward lower x from x = 15 + 6 = 21, so the
        /// flat side is at x = 21 and the point at x = 9.
        /// </summary>
        private Image getBackwardArrow() {
            int w = LABEL_HEIGHT_SMALL;
            int h = CONTROL_GAP_LARGE;
            RGBPixel[,] grid = new RGBPixel[2 * h, 2 * h];
            int x0 = grid.GetLength(0) / 2, y0 = grid.GetLength(1) / 2;
            RGBPixel.SetSolidColor(grid, new RGBPixel(SystemColors.ButtonFace));
            for (int i = 0; i < h; i++) {
                int length = w - 2 * i;
                for (int j = 0; j < length; j++) {
                    grid[x0 + w / 2 - j, y0 + i] = RGBPixel.black;
                    grid[x0 + w / 2 - j, y0 - i] = RGBPixel.black;
                }
            }
            return ArrayToImage.convert(grid);
        }
        /// <summary>
        /// Fills a 14 × 14 black square in a 30 × 30 grid, from 15 - 7 = 8 to 21 on both axes,
        /// centred like the arrows.
        /// </summary>
        private Image getStop() {
            int width = 14;
            int height = 14;
            RGBPixel[,] grid = new RGBPixel[2 * 15, 2 * 15];
            int x0 = grid.GetLength(0) / 2, y0 = grid.GetLength(1) / 2;
            RGBPixel.SetSolidColor(grid, new RGBPixel(SystemColors.ButtonFace));
            for (int j = 0; j < height; j++) {
                for (int i = 0; i < width; i++) {
                    grid[i + x0 - width / 2, j + y0 - height / 2] = RGBPixel.black;
                }
            }
            return ArrayToImage.convert(grid);
        }
        /// <summary>
        /// Writes both boxes with two decimals; for example, 512345.678 becomes "512345.68". Each
        /// write raises TextChanged, so one assignment raises SelectedPointChanged twice, and the
        /// handler rebuilds the point from the box text.
        /// </summary>
        public DPoint Utm {
            get { return utm; }
            set {
                utm = value;
                utmBoxes[0].Text = utm.X.ToString("f2");
                utmBoxes[1].Text = utm.Y.ToString("f2");
            }
        }
        /// <summary>
        /// Set by MainForm after scenarios load, and read when the layer dialog is opened; the
        /// dialog's tree replaces it on OK.
        /// </summary>
        public Tree ComponentTree {
            get { return componentSelectionTree; }
            set { componentSelectionTree = value; }
        }
    }
}
