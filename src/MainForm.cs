/*
 * Hosts the viewer window: a fixed-height tool panel across the top and a scenario panel filling
 * the rest, both built from a list of time series. The list's first two entries are read as the
 * current and the starting series. Before loading, two derived series are appended: one made by
 * subtracting the starting series' first map from the current series, and one built from that
 * result. Tool-panel events for date, area, point and layer choices are routed to the scenario
 * panel, and picked points flow back. LoadNewData disposes every child control and repeats the
 * constructor's build sequence with a new list.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

namespace JALTAVIK {
    public class MainForm : System.Windows.Forms.Form {
        /// <summary>
        /// Height handed to ToolPanel; the scenario panel starts below it plus SEPARATOR_HEIGHT, so
        /// with these values at y = 165 + 10 = 175.
        /// </summary>
        private const int TOOL_PANEL_HEIGHT = 165;
        private const int SEPARATOR_HEIGHT = 10;
        private const int CONTROL_GAP = 5;
        static Color BACKGROUND_COLOR = Color.Gray;
        static Color PANEL_COLOR = SystemColors.Control;
        private const double ASPECT_RATIO = 2.0 / 3.0;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private ToolPanel toolPanel;
        private ScenarioPanel scenarioPanel;
        private Progress p;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (this.components != null) {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.SuspendLayout();
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1047, 577);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "EDEN Data Viewer";
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// Expects at least two series, because index 0 is used as the current series and index 1
        /// as the start series; indexing a shorter list throws. The caller's list is changed in
        /// place and gains two entries before it is loaded.
        /// </summary>
        internal MainForm(List<TimeSeries> series, Progress p) {
            this.p = p;
            #region Save optional parameter from output viewer.

            TimeSeries current = series[0];
            TimeSeries start = series[1];
            // The subtraction uses the operator TimeSeries defines with a GeoMap operand. The
            // result is appended first and named afterwards, and in either case it carries its
            // final name before initScenarios reads the list.
            TimeSeries newSeries = current - start.GetMaps()[0];
            series.Add(newSeries);
            newSeries.Name = "depth";
            // Constructed from the depth series rather than from the raw inputs, then appended as
            // the last entry.
            TimeSeries daysDry = new TimeSeries(newSeries);
            daysDry.Name = "days since dry";
            series.Add(daysDry);
            #endregion

            // The same first map of the start series also seeds the tool panel's thumbnail.
            GeoMap thumbnail = start.GetMaps()[0];
            #region Initialize components and add to control collection.

            InitializeComponent();
            this.AutoScroll = false;
            this.BackColor = BACKGROUND_COLOR;
            // The tool panel is created and placed before the scenario panel because the scenario
            // panel's Top is computed from toolPanel.Bottom.
            this.toolPanel = new ToolPanel(this, thumbnail, TOOL_PANEL_HEIGHT);
            this.Controls.Add(toolPanel);
            toolPanel.Left = toolPanel.Top = 0;
            toolPanel.BackColor = PANEL_COLOR;

            scenarioPanel = new ScenarioPanel(ASPECT_RATIO);
            this.Controls.Add(scenarioPanel);
            scenarioPanel.Left = 0;
            scenarioPanel.Top = toolPanel.Bottom + SEPARATOR_HEIGHT;
            scenarioPanel.BackColor = BACKGROUND_COLOR;

            // Loading runs before any event handlers are attached, so events the panels raise
            // while scenarios are added are not routed through this form.
            initScenarios("JALTAVIK Data Viewer", series, p);

            this.SizeChanged += new EventHandler(SizeChangedHandler);
            toolPanel.DateChanged += new EventHandler(toolPanel_DateChanged);
            toolPanel.SelectedAreaChanged += new EventHandler(toolPanel_SelectedAreaChanged);
            toolPanel.SelectedPointChanged += new EventHandler(toolPanel_SelectedPointChanged);
            toolPanel.ComponentChanged += new EventHandler(toolPanel_ComponentChanged);
            scenarioPanel.SelectedPointChanged += new EventHandler(scenarioPanel_SelectedPointChanged);
            #endregion

            // Lays the panels out once before the first resize. The Width and Height assignments
            // below then raise SizeChanged and lay them out again for the final size.
            SizeChangedHandler(this, new EventArgs());
            int offset = 3;
            this.StartPosition = FormStartPosition.Manual;
            this.Left = offset;
            this.Top = offset;
            // Fills the screen's working area with a 3-pixel margin on each side; for a 1920 by
            // 1040 working area the form becomes 1914 by 1034 at (3, 3).
            this.Width = Screen.GetWorkingArea(this).Width - this.Left - offset;
            this.Height = Screen.GetWorkingArea(this).Height - this.Top - offset;
            toolPanel.setFullArea();
            // Setting Dates fills the date list and selects its first entry, which can already
            // push that date to the scenario panel through DateChanged. The next line sets the
            // first date directly as well.
            toolPanel.Dates = current.getDates();
            scenarioPanel.Date = current.getDates()[0];
        }

        /// <summary>
        /// Refreshes the scenario panel at the point built from the tool panel's UTM boxes.
        /// </summary>
        void toolPanel_SelectedPointChanged(object sender, EventArgs e) {
            scenarioPanel.Refresh(toolPanel.Utm);
        }

        /// <summary>
        /// The event args must be PointChangedArgs or the cast throws. Writing the point into the
        /// tool panel rewrites both UTM boxes, and each text change raises the tool panel's
        /// SelectedPointChanged. A point picked on the scenario panel therefore comes back through
        /// toolPanel_SelectedPointChanged and refreshes the scenario panel.
        /// </summary>
        void scenarioPanel_SelectedPointChanged(object sender, EventArgs e) {
            PointChangedArgs p = (PointChangedArgs)e;
            Console.WriteLine("UTM: " + p.Point.X + ", " + p.Point.Y);
            toolPanel.Utm = p.Point;
        }

        /// <summary>
        /// Recomputes the selectable dates from the layer tree chosen in the tool panel. The Dates
        /// setter then repopulates the date list, or reopens the layer dialog if the result is
        /// empty.
        /// </summary>
        void toolPanel_ComponentChanged(object sender, EventArgs e) {
            toolPanel.Dates = scenarioPanel.getDates(toolPanel.ComponentTree);
        }

        /// <summary>
        /// The scenario panel is refreshed for the thumbnail's bounds first, and only then asked
        /// for its selected area. That area is written back into the thumbnail, so both show the
        /// area the scenario panel reports.
        /// </summary>
        void toolPanel_SelectedAreaChanged(object sender, EventArgs e) {
            scenarioPanel.Refresh(toolPanel.getBounds());
            toolPanel.SetSelectedArea(this.scenarioPanel.GetSelectedArea());
        }

        void toolPanel_DateChanged(object sender, EventArgs e) {
            scenarioPanel.Date = toolPanel.Date;
        }
        
        public void clearScenarios() {
        }

        /// <summary>
        /// Shows the progress window for the duration of loading. The tool panel's layer tree and
        /// map count are read only after the scenario panel has added the scenarios.
        /// </summary>
        public void initScenarios(string title, string[] scenariosToAdd,
                Progress progress) {
            progress.Show();
            toolPanel.Title = title;
            scenarioPanel.addScenarios(scenariosToAdd, progress);
            toolPanel.ComponentTree = scenarioPanel.ViewNamesTree;
            toolPanel.NumberMaps = scenarioPanel.NumberMaps;
            progress.Close();
        }
        /// <summary>
        /// Same sequence for in-memory series, with repaints before and after loading, so the form
        /// is drawn while the progress window is up and again once loading ends.
        /// </summary>
        internal void initScenarios(string title, List<TimeSeries> scenarioToAdd,
                Progress progress) {
            progress.Show();
            this.Refresh();
            toolPanel.Title = title;
            scenarioPanel.addScenario("", scenarioToAdd, progress);
            toolPanel.ComponentTree = scenarioPanel.ViewNamesTree;
            toolPanel.NumberMaps = scenarioPanel.NumberMaps;
            this.Refresh();
            progress.Close();
        }

        /// <summary>
        /// Keeps both panels at full client width and stretches the scenario panel to the bottom;
        /// with a 577-pixel client height and the scenario panel at y = 175, its height is 402.
        /// Setting toolPanel.Width goes through ToolPanel's own Width property, which reruns its
        /// control layout.
        /// </summary>
        private void SizeChangedHandler(object sender, EventArgs e) {
            scenarioPanel.AutoScroll = false;
            toolPanel.Width = ClientSize.Width;
            scenarioPanel.Width = ClientSize.Width;
            scenarioPanel.Height = ClientSize.Height - scenarioPanel.Top;
            scenarioPanel.AutoScroll = true;
        }

        /// <summary>
        /// Rebuilds the form in place from a new list; the same two-entry precondition and in-place
        /// list growth as in the constructor apply.
        /// </summary>
        internal void LoadNewData(List<TimeSeries> series, Progress p) {
            #region start from scratch
            // Removes and releases every control so the form can be rebuilt from the new series.
            while (this.Controls.Count > 0) {
                Control old = this.Controls[0];
                this.Controls.RemoveAt(0);
                old.Dispose();
            }
            #endregion

            #region Save optional parameter from output viewer.
            this.p = p;
            // The form stays hidden from here until the rebuild ends at the bottom of the method.
            // The progress window is repainted so it stays visible meanwhile.
            this.Visible = false;
            this.Refresh();
            p.Refresh();
            TimeSeries current = series[0];
            TimeSeries start = series[1];
            TimeSeries newSeries = current - start.GetMaps()[0];
            series.Add(newSeries);
            newSeries.Name = "depth";
            TimeSeries daysDry = new TimeSeries(newSeries);
            daysDry.Name = "days since dry";
            series.Add(daysDry);
            #endregion

            GeoMap thumbnail = start.GetMaps()[0];
            #region Initialize components and add to control collection.

            // InitializeComponent runs again here to reapply the form's base properties after
            // every child control was removed.
            InitializeComponent();
            this.AutoScroll = false;
            this.BackColor = BACKGROUND_COLOR;
            this.toolPanel = new ToolPanel(this, thumbnail, TOOL_PANEL_HEIGHT);
            this.Controls.Add(toolPanel);
            toolPanel.Left = toolPanel.Top = 0;
            toolPanel.BackColor = PANEL_COLOR;

            scenarioPanel = new ScenarioPanel(ASPECT_RATIO);
            this.Controls.Add(scenarioPanel);
            scenarioPanel.Left = 0;
            scenarioPanel.Top = toolPanel.Bottom + SEPARATOR_HEIGHT;
            scenarioPanel.BackColor = BACKGROUND_COLOR;

            initScenarios("JALTAVIK Data Viewer", series, p);

            this.SizeChanged += new EventHandler(SizeChangedHandler);
            toolPanel.DateChanged += new EventHandler(toolPanel_DateChanged);
            toolPanel.SelectedAreaChanged += new EventHandler(toolPanel_SelectedAreaChanged);
            toolPanel.SelectedPointChanged += new EventHandler(toolPanel_SelectedPointChanged);
            toolPanel.ComponentChanged += new EventHandler(toolPanel_ComponentChanged);
            scenarioPanel.SelectedPointChanged += new EventHandler(scenarioPanel_SelectedPointChanged);
            #endregion

            SizeChangedHandler(this, new EventArgs());
            int offset = 3;
            this.StartPosition = FormStartPosition.Manual;
            this.Left = offset;
            this.Top = offset;
            this.Width = Screen.GetWorkingArea(this).Width - this.Left - offset;
            this.Height = Screen.GetWorkingArea(this).Height - this.Top - offset;
            toolPanel.setFullArea();
            toolPanel.Dates = current.getDates();
            scenarioPanel.Date = current.getDates()[0];
            // Shown again only after sizing and date selection are complete.
            this.Visible = true;
            this.Refresh();
        }
    }
}
