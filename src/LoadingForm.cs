using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace JALTAVIK
{
    public class LoadingForm : Form
    {
        private const int CONTROL_GAP_H = 10;
        private const int CONTROL_GAP_V_LARGE = 16;
        private const int CONTROL_GAP_V_MEDIUM = 5;
        private const int CONTROL_GAP_V_SMALL = 2;
        private const int FORM_BORDER_WIDTH = 10;

        private const int BUTTON_WIDTH = 90;
        private const int BUTTON_HEIGHT = 35;
        private const int BROWSE_BUTTON_SIDE = 25;
        private const int MINIMUM_FORM_WIDTH = 400;
        private const int MAXIMUM_PANEL_WIDTH = 600;

        private const int LABEL_HEIGHT = 17;

        /// <summary>
        /// Not used.
        /// </summary>
        private const int MESSAGE_WAIT_TIME = 3000;

        // conversion factors
        private const double CM_TO_CM = 1.0;
        private const double CM_TO_M = 1.0 / 100.0;
        private const double CM_TO_FEET = 0.032808399;

        /// <summary>
        /// Shared by every control that formatControl touches, so it is never disposed per form.
        /// </summary>
        private static readonly Font DEFAULT_FONT = new Font(FontFamily.GenericSansSerif, 8);
        private static readonly Color BACK_COLOR = Color.Beige;
        private static readonly Color TEXT_COLOR = Color.Black;
        private static readonly Color TEXT_BOX_COLOR = Color.White;

        // lists that data will come out in
        private List<TimeSeries> series;
        private List<Progress> progress;

        // information required for interface
        private Panel controlPanel;
        private Label demPathLabel;
        private TextBox demPath;
        private Button demPathBrowse;
        private List<Label> stagePathLabels;
        private List<TextBox> stagePaths;
        private List<Button> stagePathBrowses;
        private Button load;
        private Image folderImage;



        /// <summary>
        /// Constructor builds user interface
        /// </summary>
        internal LoadingForm(List<TimeSeries> series, List<Progress> progress)
        {
            // required for interface
            InitializeComponent();

            // will all be filled during loading process
            this.series = series;
            // Both lists are written only at the end of load_Click, so a failed or cancelled load
            // leaves them unchanged.
            this.progress = progress;

            // set colors
            this.BackColor = BACK_COLOR;

            // build control panel
            controlPanel = new Panel();
            this.Controls.Add(controlPanel);

            // create small folder image for browses
            Image folderImageLarge = Properties.Resources.folderopen.ToBitmap();
            float scale = 0.7f;
            // A 25 pixel side at 0.7 gives a 17 by 17 bitmap, which leaves a margin inside the
            // browse button.
            folderImage = new Bitmap((int)(BROWSE_BUTTON_SIDE * scale), (int)(BROWSE_BUTTON_SIDE * scale));
            Graphics g = Graphics.FromImage(folderImage);
            g.DrawImage(folderImageLarge, 0, 0, folderImage.Width, folderImage.Height);
            g.Dispose();
            folderImageLarge.Dispose();
            
            // create DEM load line
            demPathLabel = new Label();
            demPathLabel.Text = "DRASARIO DEM file:";
            demPathLabel.Width = controlPanel.Width;
            formatControl(demPathLabel);
            controlPanel.Controls.Add(demPathLabel);
            demPath = new TextBox();
            formatControl(demPath);
            controlPanel.Controls.Add(demPath);
            demPathBrowse = new Button();
            demPathBrowse.Image = folderImage;
            demPathBrowse.Width = BROWSE_BUTTON_SIDE;
            demPathBrowse.Height = BROWSE_BUTTON_SIDE;
            formatControl(demPathBrowse);
            demPathBrowse.Click += new EventHandler(demPathBrowse_Click);
            controlPanel.Controls.Add(demPathBrowse);

            // create stage load lines
            stagePathLabels = new List<Label>();
            stagePaths = new List<TextBox>();
            stagePathBrowses = new List<Button>();
            Label stagePathLabel = new Label();
            // The Tag holds the row index; stagePathBrowse_Click casts it back to int to find the
            // matching text box, so it must stay equal to the position in the lists.
            stagePathLabel.Tag = 0;
            stagePathLabel.Text = "DRASARIO stage file:";
            stagePathLabel.Width = controlPanel.Width;
            formatControl(stagePathLabel);
            controlPanel.Controls.Add(stagePathLabel);
            stagePathLabels.Add(stagePathLabel);
            TextBox stagePath = new TextBox();
            stagePath.Tag = 0;
            stagePath.TextChanged += new EventHandler(stagePath_TextChanged);
            formatControl(stagePath);
            controlPanel.Controls.Add(stagePath);
            stagePaths.Add(stagePath);
            Button stagePathBrowse = new Button();
            stagePathBrowse.Tag = 0;
            stagePathBrowse.Image = folderImage;
            stagePathBrowse.Width = BROWSE_BUTTON_SIDE;
            stagePathBrowse.Height = BROWSE_BUTTON_SIDE;
            formatControl(stagePathBrowse);
            stagePathBrowse.Click += new EventHandler(stagePathBrowse_Click);
            controlPanel.Controls.Add(stagePathBrowse);
            stagePathBrowses.Add(stagePathBrowse);

            // add a run button
            load = new Button();
            load.Text = "load data";
            load.Width = BUTTON_WIDTH;
            load.Height = BUTTON_HEIGHT;
            formatControl(load);
            load.Click += new EventHandler(load_Click);
            load.DialogResult = DialogResult.OK;
            controlPanel.Controls.Add(load);
                       

            // add self-resizing listener
            this.Resize += new EventHandler(LoadingForm_Resize);

            // mainly to set the control panel
            LayoutForm();

            // call after layout so that I can see how tall the control panel is
            this.MinimumSize = new Size(
                MINIMUM_FORM_WIDTH,
                controlPanel.Height + (this.Height - this.ClientRectangle.Height) + 2 * FORM_BORDER_WIDTH);
        }
        

        /// <summary>
        /// Appends a new empty stage row only once every existing row has text, so exactly one
        /// blank row trails the filled ones. Clearing a middle row adds nothing and removes
        /// nothing.
        /// </summary>
        private void stagePath_TextChanged(object sender, EventArgs e)
        {
            bool allNonempty = true;
            for (int i = 0; i < stagePaths.Count; i++)
            {
                if (stagePaths[i].Text == "")
                {
                    allNonempty = false;
                }
            }

            // probably should check all of them every time, but that's probably
            // too much work for the user, so I'll allow that
            if (allNonempty)
            {
                Label stagePathLabel = new Label();
                // Using the list count before the Add keeps each Tag equal to its list index.
                stagePathLabel.Tag = stagePathLabels.Count;
                stagePathLabel.Text = "DRASARIO stage file:";
                stagePathLabel.Width = controlPanel.Width;
                formatControl(stagePathLabel);
                controlPanel.Controls.Add(stagePathLabel);
                stagePathLabels.Add(stagePathLabel);
                TextBox stagePath = new TextBox();
                stagePath.Tag = stagePaths.Count;
                stagePath.TextChanged += new EventHandler(stagePath_TextChanged);
                formatControl(stagePath);
                controlPanel.Controls.Add(stagePath);
                stagePaths.Add(stagePath);
                Button stagePathBrowse = new Button();
                stagePathBrowse.Tag = stagePathBrowses.Count;
                stagePathBrowse.Image = folderImage;
                stagePathBrowse.Width = BROWSE_BUTTON_SIDE;
                stagePathBrowse.Height = BROWSE_BUTTON_SIDE;
                formatControl(stagePathBrowse);
                stagePathBrowse.Click += new EventHandler(stagePathBrowse_Click);
                controlPanel.Controls.Add(stagePathBrowse);
                stagePathBrowses.Add(stagePathBrowse);

                // Tab order is rebuilt as DEM text, DEM browse, then each stage text and browse in
                // row order, so new rows are not tabbed to last out of sequence.
                int index = 0;
                demPath.TabIndex = index++;
                demPathBrowse.TabIndex = index++;
                for (int i = 0; i < stagePaths.Count; i++)
                {
                    stagePaths[i].TabIndex = index++;
                    stagePathBrowses[i].TabIndex = index++;
                }
            }

            // Runs even when no row was added, so the minimum size always follows the current
            // panel height.
            LayoutForm();

            // call after layout so that I can see how tall the control panel is
            this.MinimumSize = new Size(
                MINIMUM_FORM_WIDTH,
                controlPanel.Height + (this.Height - this.ClientRectangle.Height) + 2 * FORM_BORDER_WIDTH);
        }


        /// <summary>
        /// Called when a stage load button is clicked
        /// </summary>
        private void stagePathBrowse_Click(object sender, EventArgs e)
        {
            // The Tag is the row index set when the row was created.
            int num = (int)(((Control)sender).Tag);

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "netCDF files|*.nc";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                stagePaths[num].Text = ofd.FileName;
            }
            ofd.Dispose();
        }


        /// <summary>
        /// Stops comboBox from allowing user keyboard-input
        /// </summary>
        private void comboBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Replacing the key with a null character discards typed input; no combo box in this
            // file is wired to it.
            e.KeyChar = (char)0;
        }


        /// <summary>
        /// Formats a control to match this form's theme
        /// </summary>
        private void formatControl(Control control)
        {
            // Compares exact runtime types, so subclasses of TextBox or ComboBox do not get the
            // white background.
            if (control.GetType().Equals(typeof(TextBox))
                || control.GetType().Equals(typeof(ComboBox)))
            {
                control.BackColor = TEXT_BOX_COLOR;
            }
            control.ForeColor = TEXT_COLOR;
            control.Font = DEFAULT_FONT;

        }


        /// <summary>
        /// Called when the DEM browse button is clicked
        /// </summary>
        private void demPathBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "netCDF files|*.nc";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                demPath.Text = ofd.FileName;
            }
            ofd.Dispose();
        }


        /// <summary>
        /// Called when the load button is clicked
        /// </summary>
        private void load_Click(object sender, EventArgs e)
        {
            // Disabled during loading so a second click cannot start a parallel load.
            load.Enabled = false;

            Progress p = new Progress();
            p.Show();

            // try to load the DEM, but don't choke if it doesn't work
            TimeSeries ts = null;
            try
            {
                p.Update("loading " + demPath.Text);
                ts = new TimeSeries(demPath.Text, "dem", true);
            }
            catch
            {
                MessageBox.Show("Error loading DEM", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                load.Enabled = true;
                p.Dispose();
                return;
            }

            // The DEM must hold exactly one map; zero or several are treated as a failed load.
            if (ts == null || ts.NumMaps != 1)
            {
                MessageBox.Show("Error loading DEM", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                load.Enabled = true;
                p.Dispose();
                return;
            }

            // try to load the stages, but don't choke if it doesn't work
            TimeSeries newTS = null;
            TimeSeries oldTS = null;
            try
            {
                for (int i = 0; i < stagePaths.Count; i++)
                {
                    // report progress to user
                    p.Update("loading " + stagePaths[i].Text);
                    
                    // A file that fails to load is skipped silently, and the rest are still
                    // merged.
                    try
                    {
                        // The first readable file starts the series; each later one is merged into
                        // the running result through the two-series constructor.
                        if (newTS == null)
                        {
                            // The trailing empty row is also tried and fails here, which is why
                            // per-file failures are ignored.
                            newTS = new TimeSeries(stagePaths[i].Text, "stage", true);
                        }
                        else
                        {
                            oldTS = new TimeSeries(stagePaths[i].Text, "stage", true);
                            newTS = new TimeSeries(newTS, oldTS);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
                MessageBox.Show("Error loading stage files", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                load.Enabled = true;
                p.Dispose();
                return;
            }

            // Fails only if no stage file loaded or the merged result has no maps.
            if (newTS == null || newTS.NumMaps < 1)
            {
                MessageBox.Show("Error loading stage files", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                load.Enabled = true;
                p.Dispose();
                return;
            }


            // give series data back to main form
            series.Add(newTS);
            series.Add(ts);
            // The progress window is handed on open, so the caller is responsible for closing it.
            progress.Add(p);

            load.Enabled = true;

            p.Update("generating interface");

            // Closing with the load button's DialogResult of OK lets Program check that two series
            // were added.
            Close();
        }


        /// <summary>
        /// Called when the form is resized
        /// </summary>
        private void LoadingForm_Resize(object sender, EventArgs e)
        {
            LayoutForm();
        }


        /// <summary>
        /// Lays out all controls on the form based on the current size of the form
        /// </summary>
        private void LayoutForm()
        {
            // a buffer is needed on the left and right of control panel
            int hb = CONTROL_GAP_H;
            
            // form width decides how much buffer you have
            int width = ClientRectangle.Width - (2 * hb);
            // Caps the panel at 600 pixels and centres it by widening both margins. For example, a
            // 900 pixel client gives margins of (900 - 600) / 2 = 150.
            if (width > MAXIMUM_PANEL_WIDTH)
            {
                width = MAXIMUM_PANEL_WIDTH;
                hb = (ClientRectangle.Width - width) / 2;
            }

            // update the control panel's size and location
            controlPanel.Left = hb;
            controlPanel.Width = width;
            
            // update the DEM path text label's size and location
            demPathLabel.Height = LABEL_HEIGHT;
            demPathLabel.Left = 0;
            demPathLabel.Top = 0;

            // update the DEM browse button's size and location
            demPathBrowse.Left = controlPanel.ClientRectangle.Width - demPathBrowse.Width;
            demPathBrowse.Top = demPathLabel.Bottom;

            // update the DEM path text's size and location
            demPath.Left = 0;
            demPath.Top = demPathBrowse.Top;
            demPath.Width = demPathBrowse.Left - demPath.Left - CONTROL_GAP_H;

            // first stage path label
            stagePathLabels[0].Height = LABEL_HEIGHT;
            stagePathLabels[0].Left = 0;
            stagePathLabels[0].Top = demPath.Bottom + CONTROL_GAP_V_LARGE;

            // first stage path browse button
            stagePathBrowses[0].Left = controlPanel.ClientRectangle.Width - stagePathBrowses[0].Width;
            stagePathBrowses[0].Top = stagePathLabels[0].Bottom;

            // first stage path text
            stagePaths[0].Left = 0;
            stagePaths[0].Top = stagePathBrowses[0].Top;
            stagePaths[0].Width = stagePathBrowses[0].Left - stagePaths[0].Left - CONTROL_GAP_H;
            
            // Row 0 is placed under the DEM row above; each later row is placed under the text box
            // of the row before it.
            for (int i = 1; i < stagePaths.Count; i++)
            {
                // stage path label
                stagePathLabels[i].Height = LABEL_HEIGHT;
                stagePathLabels[i].Left = 0;
                stagePathLabels[i].Top = stagePaths[i - 1].Bottom + CONTROL_GAP_V_LARGE;

                // stage path browse button
                stagePathBrowses[i].Left = controlPanel.ClientRectangle.Width - stagePathBrowses[i].Width;
                stagePathBrowses[i].Top = stagePathLabels[i].Bottom;

                // stage path text
                stagePaths[i].Left = 0;
                stagePaths[i].Top = stagePathBrowses[i].Top;
                stagePaths[i].Width = stagePathBrowses[i].Left - stagePaths[i].Left - CONTROL_GAP_H;
            }

            // update the run button's size and location
            load.Top = stagePaths[stagePaths.Count - 1].Bottom + CONTROL_GAP_V_LARGE;
            load.Left = (controlPanel.ClientRectangle.Width - load.Width) / 2;


            // update the control panel's height and location
            controlPanel.Height = load.Bottom;
            // Vertically centred; the top becomes negative if the client area is shorter than the
            // panel.
            controlPanel.Top = (this.ClientRectangle.Height - controlPanel.Height) / 2;
        }



        #region Windows Form Designer generated stuff

        /// <summary>
        /// so required for the interface...
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initialize<FormName>
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoadingForm));
            this.SuspendLayout();
            // 
            // LoadingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "LoadingForm";
            this.Text = "DRASARIO Data Viewer";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
