/*
 * Panel that shows one scenario entry as a single map view, a grid of map views or an info box,
 * built either from a folder whose name encodes the kind or from a list of time series. Map views
 * are KView children kept in views, and most public methods fan a call out to every view and merge
 * the answers; an info element has an empty views list and routes date calls to its info box
 * instead. Layout is in abstract units: getNumUnitsWide gives the width in units and setUnitSize
 * turns units into pixels.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace JALTAVIK {
    class ScenarioElement : Panel {
        /// <summary>
        /// Sizes are in units scaled by setUnitSize; the margin is BUFFER_RATIO of a single map's
        /// width, so a unit size of 100 gives a 12-pixel buffer.
        /// </summary>
        private const double BUFFER_RATIO = 0.02;
        private const double SINGLE_UNITS = 6d;
        private const double INFO_UNITS = 3d;
        private const double MULTIPLE_UNITS_SMALL = 2d;
        private const double MULTIPLE_UNITS_LARGE = 3d;
        private const double NAME_LABEL_UNITS = 0.5;
        private static Color NO_MAP_COLOR = Color.LightGray;

        private enum ELEMTYPE { SINGLE, MULTIPLE, INFO };
        private ELEMTYPE elemType;
        private double aspectRatio, unitSize;
        private bool nameLabelOn;
        private KLabel label;
        private List<KView> views;
        private KInfoBox infoBox;

        public event EventHandler SelectedPointChanged;

        /// <summary>
        /// The last path segment is split on underscores and its second part, cut at the first
        /// period, becomes Name, so the folder name needs at least one underscore. Two parts, e.g.
        /// 03_Rainfall, make a single view over the whole folder; a third part of info or sub, e.g.
        /// 03_Rainfall_sub, makes an info box or one view per subfolder, and any other third part
        /// throws from Parse.
        /// </summary>
        public ScenarioElement(string folderPath, double aspectRatio, Progress progress) {
            char[] slash = { '\\' };
            char[] underscore = { '_' };
            char[] period = { '.' };
            string[] subPath = folderPath.Split(slash);
            string[] folderNameParts = subPath[subPath.Length - 1].Split(underscore);
            KView kv;
            views = new List<KView>();
            this.aspectRatio = aspectRatio;
            this.Name = folderNameParts[1].Split(period)[0];
            if (folderNameParts.Length == 2) {
                elemType = ELEMTYPE.SINGLE;
                kv = new KView(folderPath);
                this.Controls.Add(kv);
                views.Add(kv);
                kv.BackColor = NO_MAP_COLOR;
                kv.SelectedPointChanged += new EventHandler(kv_SelectedPointChanged);
                nameLabelOn = true;
            } else {
                elemType = Parse(folderNameParts[2]);
                if (elemType == ELEMTYPE.INFO) {
                    infoBox = new KInfoBox(folderPath);
                    this.Controls.Add(infoBox);
                    nameLabelOn = false;
                } else {
                    // Subfolders are taken in the order Directory.GetDirectories returns them, and
                    // that order decides grid position; a folder without subfolders throws
                    // ArgumentException.
                    List<string> maps = new List<string>(Directory.GetDirectories(folderPath));
                    if (maps.Count == 0) {
                        throw new ArgumentException("multiple maps folder contains no subfolders");
                    }
                    for (int i = 0; i < maps.Count; i++) {
                        progress.Update("loading " + maps[i]);
                        kv = new KView(maps[i]);
                        this.Controls.Add(kv);
                        views.Add(kv);
                        kv.BackColor = NO_MAP_COLOR;
                        kv.SelectedPointChanged += new EventHandler(kv_SelectedPointChanged);
                    }
                    nameLabelOn = true;
                }
            }
            if (nameLabelOn) {
                label = new KLabel(this.Name);
                this.Controls.Add(label);
            }
        }

        /// <summary>
        /// Name comes from the first series, so an empty list throws; one series gives a single
        /// view and more give a grid, with views in list order.
        /// </summary>
        public ScenarioElement(List<TimeSeries> series, double aspectRatio, Progress progress) {
            KView kv;
            views = new List<KView>();
            this.aspectRatio = aspectRatio;
            this.Name = series[0].Name;
            if (series.Count == 1) {
                elemType = ELEMTYPE.SINGLE;
                kv = new KView(series[0]);
                this.Controls.Add(kv);
                views.Add(kv);
                kv.BackColor = NO_MAP_COLOR;
                kv.SelectedPointChanged += new EventHandler(kv_SelectedPointChanged);
                nameLabelOn = true;
            } else {
                elemType = ELEMTYPE.MULTIPLE;
                for (int i = 0; i < series.Count; i++) {
                    progress.Update("loading " + series[i].Name);
                    kv = new KView(series[i]);
                    this.Controls.Add(kv);
                    views.Add(kv);
                    kv.BackColor = NO_MAP_COLOR;
                    kv.SelectedPointChanged += new EventHandler(kv_SelectedPointChanged);
                }
                nameLabelOn = true;
            }
            if (nameLabelOn) {
                label = new KLabel(this.Name);
                this.Controls.Add(label);
            }
        }

        /// <summary>
        /// Re-raises a child's event with this panel as sender, so listeners learn which element
        /// changed, not which view.
        /// </summary>
        private void kv_SelectedPointChanged(object sender, EventArgs e) {
            if (SelectedPointChanged != null) {
                SelectedPointChanged(this, e);
            }
        }

        /// <summary>
        /// A grid reports the earliest start date among its views, skipping views whose start date
        /// is null; an info element reads Controls[0], which is the info box because no label is
        /// added for that kind.
        /// </summary>
        public Date StartDate {
            get {
                switch (elemType) {
                    case ELEMTYPE.SINGLE:
                        return views[0].StartDate;
                    case ELEMTYPE.MULTIPLE:
                        Date min = null;
                        for (int i = 0; i < views.Count; i++) {
                            Date current = views[i].StartDate;
                            if (min == null) {
                                min = current;
                            } else if (current != null) {
                                if (current.isBefore(min)) {
                                    min = current;
                                }
                            }
                        }
                        return min;
                    case ELEMTYPE.INFO:
                        return ((KInfoBox)this.Controls[0]).StartDate;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Grids stack three views per column, each column MULTIPLE_UNITS_SMALL wide: seven views
        /// need ceil(7 / 3) = 3 columns, so 6 units, plus 0.5 while the name label is on.
        /// </summary>
        public double getNumUnitsWide() {
            double labelBonus;
            if (nameLabelOn) {
                labelBonus = NAME_LABEL_UNITS;
            } else {
                labelBonus = 0;
            }
            switch (elemType) {
                case ELEMTYPE.SINGLE:
                    return SINGLE_UNITS + labelBonus;
                case ELEMTYPE.INFO:
                    return INFO_UNITS + labelBonus;
                case ELEMTYPE.MULTIPLE:
                    return MULTIPLE_UNITS_SMALL * ((int)Math.Ceiling(views.Count / 3.0)) + labelBonus;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Pixel height that setUnitSize would give for this unit size, without changing anything.
        /// </summary>
        public int CheckUnitSize(double size) {
            return (int)(SINGLE_UNITS * size / aspectRatio);
        }

        public void setUnitSize(double size) {
            int buffer, midX, offset, numCols;
            unitSize = size;
            this.Width = (int)(getNumUnitsWide() * unitSize);
            this.Height = (int)((SINGLE_UNITS * unitSize) / aspectRatio);
            buffer = (int)(unitSize * BUFFER_RATIO * SINGLE_UNITS);
            offset = buffer;
            // Clearing the flag hides the label and skips the block below; Width was already
            // computed above, so only the first call includes NAME_LABEL_UNITS, and later calls to
            // getNumUnitsWide leave it out.
            nameLabelOn = false;//this is a small detail. Don't bother with it
            if (label != null) {
                label.Visible = false;
            }
            if (nameLabelOn) {
                label.Left = offset;
                label.Width = (int)(NAME_LABEL_UNITS * unitSize);
                label.Height = this.Height;
                offset = label.Left + label.Width;
                label.Refresh();
            }
            switch (elemType) {
                case ELEMTYPE.SINGLE:
                    KView kv = views[0];
                    kv.Left = offset;
                    midX = this.Width - offset;
                    kv.Width = midX - 2 * buffer;
                    kv.Top = buffer;
                    kv.Height = this.Height - 2 * buffer;
                    break;
                case ELEMTYPE.INFO:
                    infoBox.Left = buffer;
                    infoBox.Width = this.Width - 2 * buffer;
                    infoBox.Top = buffer;
                    infoBox.Height = this.Height - 2 * buffer;
                    break;
                case ELEMTYPE.MULTIPLE:
                    // Views fill each column top to bottom in three rows. With Height 600 and
                    // buffer 12 each view is (600 - 48) / 3 = 184 high, at tops 12, 208 and 404. A
                    // view's width divides the space right of offset, less one buffer per
                    // remaining column, by the number of remaining columns.
                    numCols = (int)Math.Ceiling(views.Count / 3.0);
                    int row;
                    for (int i = 0; i < views.Count; i++) {
                        row = i % 3;
                        // At the start of each new column, offset moves past the previous column
                        // (the view three places back) plus one buffer, and numCols drops so later
                        // columns share only the remaining width.
                        if (row == 0 & i != 0) {
                            offset += views[i - 3].Width + buffer;
                            numCols--;
                        }
                        midX = this.Width - offset;
                        kv = views[i];
                        kv.Height = (this.Height - 4 * buffer) / 3;//3 rows
                        kv.Top = buffer * (row + 1) + kv.Height * row;
                        kv.Left = offset;
                        kv.Width = (midX - buffer * numCols) / numCols;
                    }
                    break;
            }

        }

        public override string ToString() {
            return this.Name + ": " + elemType;
        }

        /// <summary>
        /// Case-insensitive: info gives INFO, sub gives MULTIPLE, anything else throws
        /// ArgumentException.
        /// </summary>
        private static ELEMTYPE Parse(string s) {
            if (String.Equals(s, "info", StringComparison.OrdinalIgnoreCase)) {
                return ELEMTYPE.INFO;
            }
            if (String.Equals(s, "sub", StringComparison.OrdinalIgnoreCase)) {
                return ELEMTYPE.MULTIPLE;
            }
            throw new ArgumentException("string cannot be parsed");
        }

        public override void Refresh() {
            for (int i = 0; i < views.Count; i++) {
                views[i].RefreshMap();
                views[i].RefreshPoint();
            }
            base.Refresh();
        }

        /// <summary>
        /// Every view is refreshed with the same bounds, but only the last view's result is
        /// returned; an info element passes the bounds back unchanged.
        /// </summary>
        public DBounds Refresh(DBounds bounds) {
            if (elemType == ELEMTYPE.INFO) {
                return bounds;
            }

            DBounds largest = null;
            for (int i = 0; i < views.Count; i++) {
                largest = views[i].Refresh(bounds);
            }
            return largest;
        }

        public void Refresh(Date date) {
            if (elemType == ELEMTYPE.INFO) {
                ((KControl)infoBox).SetDate(date);
            } else {
                for (int i = 0; i < views.Count; i++) {
                    ((KControl)views[i]).SetDate(date);
                }
            }
        }

        public Date Date {
            set {
                if (elemType == ELEMTYPE.INFO) {
                    ((KInfoBox)this.Controls[0]).Date = value;
                } else {
                    for (int i = 0; i < views.Count; i++) {
                        views[i].Date = value;
                    }
                }
            }
        }

        /// <summary>
        /// An info element has no views, so this does nothing for it.
        /// </summary>
        public void RefreshPoint(DPoint point) {
            for (int i = 0; i < views.Count; i++) {
                views[i].RefreshPoint(point);
            }
        }

        /// <summary>
        /// Asks the views in turn, so the name label among the children is never reached.
        /// </summary>
        public DBounds GetSelectedArea() {
            if (elemType == ELEMTYPE.INFO) {
                return null;
            }
            // The first non-null area wins; with no views or no selection anywhere the result is
            // null.
            DBounds db = null;
            for (int i = 0; i < views.Count; i++) {
                db = views[i].GetSelectedArea();
                if (db != null) {
                    return db;
                }
            }

            return db;
        }

        /// <summary>
        /// Names keep first-seen view order and duplicates are dropped by a case-sensitive
        /// comparison, while setColorScheme and getValues match names ignoring case.
        /// </summary>
        public List<string> getViewNames() {
            List<string> names = new List<string>();
            if (elemType == ELEMTYPE.INFO) {
                return names;
            }
            string name;
            for (int i = 0; i < views.Count; i++) {
                name = views[i].Name;
                //check to make sure there are no repeated names
                if (!names.Contains(name)) {
                    names.Add(name);
                }
            }
            return names;
        }

        /// <summary>
        /// Every view whose name matches, ignoring case, gets the scheme, so same-named views
        /// across a grid share it.
        /// </summary>
        public void setColorScheme(string name, ColorScheme cs) {
            for (int i = 0; i < views.Count; i++) {
                if (views[i].Name.Equals(name, StringComparison.OrdinalIgnoreCase)) {
                    views[i].ColorScheme = cs;
                }
            }
        }

        /// <summary>
        /// Combines the Min and Max of all views matching name, ignoring case and skipping NaN
        /// values; e.g. matching views with ranges 2 to 9 and 1 to 5 give min 1 and max 9. Both
        /// stay NaN when no view matches or all values are NaN.
        /// </summary>
        public void getValues(string name, out double min, out double max) {
            min = max = double.NaN;
            for (int i = 0; i < views.Count; i++) {
                if (views[i].Name.Equals(name, StringComparison.OrdinalIgnoreCase)) {
                    if (!double.IsNaN(views[i].Min)) {
                        if (double.IsNaN(min)) {
                            min = views[i].Min;
                        } else {
                            if (views[i].Min < min) {
                                min = views[i].Min;
                            }
                        }
                    }
                    if (!double.IsNaN(views[i].Max)) {
                        if (double.IsNaN(max)) {
                            max = views[i].Max;
                        } else {
                            if (views[i].Max > max) {
                                max = views[i].Max;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a grid the i-th view is paired with the i-th child of componentTree, so the tree
        /// needs the layout ViewNames builds: one child per view in the same order.
        /// </summary>
        public List<Date> getDates(Tree componentTree) {
            if (elemType == ELEMTYPE.INFO) {
                return new List<Date>();
            }
            if (elemType == ELEMTYPE.SINGLE) {
                return views[0].getDates(componentTree);
            }

            List<Date> dates = new List<Date>();
            for (int i = 0; i < views.Count; i++) {
                dates = Utilities.mergeRemoveDuplicates(dates, views[i].getDates(componentTree.Nodes[i]));
            }
            return dates;
        }

        /// <summary>
        /// Unlike the Tree overload this asks every view for the same component; an info element
        /// has no views and gets an empty list.
        /// </summary>
        public List<Date> getDates(string component) {
            List<Date> dates = new List<Date>();
            for (int i = 0; i < views.Count; i++) {
                dates = Utilities.mergeRemoveDuplicates(dates, views[i].getDates(component));
            }
            return dates;
        }
        public int NumberMaps {
            get {
                int numberMaps = 0;
                for (int i = 0; i < views.Count; i++) {
                    numberMaps += views[i].NumberMaps;
                }
                return numberMaps;
            }
        }
        public Tree ViewNames {
            get {
                Tree origin = new Tree(this.Name);
                //the multiple maps option is too complex to allow for specific components
                //other things to turn off are single maps with multiple dates, and the actual date naming convention
                if (elemType == ELEMTYPE.MULTIPLE) {
                    // Child order follows views, which getDates(Tree) relies on when it indexes
                    // componentTree.Nodes.
                    for (int i = 0; i < views.Count; i++) { 
                        origin.addNode(new Tree(views[i].Name));
                    }
                }
                return origin;
            }
        }

        /// <summary>
        /// Returns the first non-null thumbnail among the views, or null for an info element or
        /// when no view has one.
        /// </summary>
        internal GeoMap GetThumbnail() {
            GeoMap g = null;
            for (int i = 0; i < views.Count; i++) {
                g = views[i].GetThumbnail();
                if (g != null) {
                    return g;
                }
            }

            return g;
        }

        internal List<Date> GetDates() {
            if (elemType == ELEMTYPE.INFO) {
                return new List<Date>();
            }
            if (elemType == ELEMTYPE.SINGLE) {
                return views[0].GetDates();
            }

            List<Date> dates = new List<Date>();
            for (int i = 0; i < views.Count; i++) {
                dates = Utilities.mergeRemoveDuplicates(dates, views[i].GetDates());
            }
            return dates;
        }

        /// <summary>
        /// Collects distinct values in first-seen order across views and stops once maxUniqueValues
        /// are held; with a limit of 3, views giving 1, 2 and 2, 5, 7 yield 1, 2, 5.
        /// </summary>
        public List<float> GetUniqueValues(string name, int maxUniqueValues) {
            List<float> uniques = new List<float>();

            for (int i = 0; i < views.Count && uniques.Count < maxUniqueValues; i++) {
                List<float> currentViewUniques = views[i].GetUniqueValues(name, maxUniqueValues);
                for (int j = 0; j < currentViewUniques.Count && uniques.Count < maxUniqueValues; j++) {
                    if (!uniques.Contains(currentViewUniques[j])) {
                        uniques.Add(currentViewUniques[j]);
                    }
                }
            }
            return uniques;
        }
    }
}
