using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Drawing;

namespace JALTAVIK
{
    /// <summary>
    /// This class takes netCDF time series and fits then on the screen
    /// as well as doing inter-time series computations
    /// </summary>
    class Scenario : Panel
    {
        /// <summary>
        /// SetWidth never lets the panel get narrower than this.
        /// </summary>
        private const int MIN_WIDTH = 800;
        private const int CONTROL_BUFFER = 5;
        private const int NAME_LABEL_HEIGHT = 22;


        /// <summary>
        /// Representation of the scenario for comparison
        /// </summary>
        private List<ScenarioElement> elements;
        private Label nameLabel;



        /// <summary>
        /// Used for color scale comparison across maps when
        /// using multiple time series
        /// </summary>
        public Scenario(string name, List<TimeSeries> ts, double aspectRatio, Progress progress)
        {
            // initialize the GIS data list
            elements = new List<ScenarioElement>();
            this.Name = name;

            for (int i = 0; i < ts.Count; i++)
            {
                ScenarioElement el = new ScenarioElement(new List<TimeSeries> { ts[i] }, aspectRatio, progress);
                this.Controls.Add(el);
                elements.Add(el);
                el.SelectedPointChanged += new EventHandler(Scenario_SelectedPointChanged);
            }


            // add the name label for the scenario to the top of it
            nameLabel = new Label();
            nameLabel.Text = this.Name;
            nameLabel.Font = new Font(FontFamily.GenericSansSerif, 15, FontStyle.Bold);
            nameLabel.Top = CONTROL_BUFFER;
            nameLabel.Left = CONTROL_BUFFER;
            nameLabel.AutoSize = true;
            this.Controls.Add(nameLabel);

            // find earliest start date
            Date earliest = null;
            for (int i = 0; i < elements.Count; i++)
            {
                Date d = elements[i].StartDate;
                // A null first start date is replaced by the next element's date. A null date on a
                // later element is skipped so it never replaces a real one.
                if (earliest == null)
                {
                    earliest = d;
                    continue;
                }
                else if (d == null)
                {
                    continue;
                }
                else if (d.isBefore(earliest))
                {
                    earliest = d;
                }
            }

            // All elements are shown at the earliest start date across the scenario; a null date
            // is passed when none is known.
            Refresh(earliest);
                        
        }



        /// <summary>
        /// Used for side by side comparison of D3D and E3D results
        /// </summary>
        /// <param name="folderOrNCFile"></param>
        public Scenario(string folderOrNCFile, double aspectRatio, Progress progress)
        {
            // initialize the GIS data list
            elements = new List<ScenarioElement>();

            // A path ending in .nc, in any case, is read as one netCDF file; any other path is
            // treated as a folder of subfolders.
            if (folderOrNCFile.ToLower().EndsWith(".nc"))
            {
                
                Name = Utilities.extractNameNC(folderOrNCFile);
                // add the elements in this scenario

                progress.Update("loading " + folderOrNCFile);
                string demFileName;
                // The DEM file name returned here is not used.
                List<TimeSeries> series = NetCDF.GetTimeSeries(folderOrNCFile, out demFileName);
                for (int i = 0; i < series.Count; i++)
                {
                    ScenarioElement el = new ScenarioElement(new List<TimeSeries> { series[i] }, aspectRatio, progress);
                    this.Controls.Add(el);
                    elements.Add(el);
                    el.SelectedPointChanged += new EventHandler(Scenario_SelectedPointChanged);
                }
            }
            else
            {
                // set the name of the scenario
                Name = Utilities.extractNameFolder(folderOrNCFile);

                // add the elements in this scenario
                List<string> folders = new List<string>(System.IO.Directory.GetDirectories(folderOrNCFile));
                for (int i = 0; i < folders.Count; i++)
                {
                    // I can ignore bad folders here because ScenarioElement can determine
                    // whether a folder is legitimate enough to make a view from
                    try
                    {
                        progress.Update("loading " + folders[i]);
                        ScenarioElement el = new ScenarioElement(folders[i], aspectRatio, progress);
                        this.Controls.Add(el);
                        elements.Add(el);
                        el.SelectedPointChanged += new EventHandler(Scenario_SelectedPointChanged);
                    }
                    catch
                    {
                    }
                }
            }

            // add the name label for the scenario to the top of it
            nameLabel = new Label();
            nameLabel.Text = this.Name;
            nameLabel.Font = new Font(FontFamily.GenericSansSerif, 15, FontStyle.Bold);
            nameLabel.Top = CONTROL_BUFFER;
            nameLabel.Left = CONTROL_BUFFER;
            nameLabel.AutoSize = true;
            this.Controls.Add(nameLabel);

            // find earliest start date
            Date earliest = null;
            for (int i = 0; i < elements.Count; i++)
            {
                Date d = elements[i].StartDate;
                if (earliest == null)
                {
                    earliest = d;
                    continue;
                }
                else if (d == null)
                {
                    continue;
                }
                else if (d.isBefore(earliest))
                {
                    earliest = d;
                }
            }

            Refresh(earliest);
        }


        /// <summary>
        /// Strips the file extension off a file name to use as the root name
        /// </summary>
        private string getFileRoot(string fileName)
        {
            // Splits at the first dot, so "a.b.nc" gives "a".
            char[] period = { '.' };

            return fileName.Split(period)[0];
        }


        /// <summary>
        /// Called when a scenario element's selected point changes
        /// </summary>
        private void Scenario_SelectedPointChanged(object sender, EventArgs e)
        {
            if (SelectedPointChanged != null)
            {
                SelectedPointChanged(this, e);
            }
        }

        /// <summary>
        /// Refresh display with elements at a new time step
        /// </summary>
        public override void Refresh()
        {
            // refresh this panel
            base.Refresh();

            // pass on to elements as well
            for (int i = 0; i < elements.Count; i++)
            {
                elements[i].Refresh();
            }
        }

        /// <summary>
        /// Refresh display with elements at a new time step
        /// </summary>
        public void Refresh(Date date)
        {
            // refresh elements as well
            for (int i = 0; i < elements.Count; i++)
            {
                elements[i].Refresh(date);
            }
        }

        /// <summary>
        /// Called to refresh the map lists every time dates are added or removed
        /// </summary>
        /// <param name="bounds"></param>
        public void Refresh(DBounds bounds)
        {
            for (int i = 0; i < elements.Count; i++)
            {
                elements[i].Refresh(bounds);
            }
        }
        
        /// <summary>
        /// Load all dates that are defined in the time series
        /// </summary>
        public List<Date> getDates(Tree componentTree)
        {
            List<Date> dates = new List<Date>();
            for (int i = 0; i < elements.Count; i++)
            {
                // Relies on the tree having at least as many top-level nodes as there are
                // elements, in the same order; otherwise indexing throws.
                dates = Utilities.mergeRemoveDuplicates(dates, elements[i].getDates(componentTree.Nodes[i]));
            }

            return dates;
        }
        /// <summary>
        /// Load all dates that are defined in the time series
        /// </summary>
        public List<Date> getDates(string component)
        {
            List<Date> dates = new List<Date>();
            for (int i = 0; i < elements.Count; i++)
            {
                dates = Utilities.mergeRemoveDuplicates(dates, elements[i].getDates(component));
            }

            return dates;
        }
        
        /// <summary>
        /// Set the date of the current display
        /// /// this is safe against strange dates
        /// </summary>
        public Date Date
        {
            set
            {
                for (int i = 0; i < elements.Count; i++)
                {
                    elements[i].Date = value;
                }
            }
        }

        /// <summary>
        /// Broadcaster of events when selected points are changed
        /// </summary>
        public event EventHandler SelectedPointChanged;

        /// <summary>
        /// Set the current point
        /// </summary>
        public void RefreshPoint(DPoint point)
        {
            for (int i = 0; i < elements.Count; i++)
            {
                elements[i].RefreshPoint(point);
            }
        }

        /// <summary>
        /// Return the selected area if appropriate
        /// </summary>
        public DBounds GetSelectedArea()
        {
            DBounds bounds = null;
            for (int i = 0; i < elements.Count; i++)
            {
                // Returns the first element's non-null selection; it is null when no element has
                // one.
                bounds = elements[i].GetSelectedArea();
                if (bounds != null)
                {
                    return bounds;
                }
            }
            return bounds;
        }

        /// <summary>
        /// Gets all the display names that show up in this scenario
        /// </summary>
        /// <returns></returns>
        public List<string> getViewNames()
        {
            List<string> viewNames = new List<string>();
            
            for (int i = 0; i < elements.Count; i++)
            {
                viewNames = Utilities.mergeRemoveDuplicates(viewNames, elements[i].getViewNames());
            }

            return viewNames;
        }


        /// <summary>
        /// Set the color scheme of a given view
        /// </summary>
        /// <param name="name"></param>
        /// <param name="cs"></param>
        public void setColorScheme(string name, ColorScheme cs)
        {
            for (int i = 0; i < elements.Count; i++)
            {
                elements[i].setColorScheme(name, cs);
            }
        }

        /// <summary>
        /// Sets values to the min and max of all elements
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public void getValues(string name, out double min, out double max)
        {
            // NaN means no value yet. Elements reporting NaN are ignored, so both results stay NaN
            // if no element has data for the name.
            max = min = double.NaN;

            double locMin, locMax;
            for (int i = 0; i < elements.Count; i++)
            {
                elements[i].getValues(name, out locMin, out locMax);

                if (!double.IsNaN(locMin))
                {
                    if (double.IsNaN(min))
                    {
                        min = locMin;
                    }
                    else if (locMin < min)
                    {
                        min = locMin;
                    }
                }
                if (!double.IsNaN(locMax))
                {
                    if (double.IsNaN(max))
                    {
                        max = locMax;
                    }
                    else if (locMax > max)
                    {
                        max = locMax;
                    }
                }
            }
        }




        /// <summary>
        /// Returns the number of maps
        /// </summary>
        public int NumberMaps
        {
            get
            {
                int nm = 0;
                for (int i = 0; i < elements.Count; i++)
                {
                    nm += elements[i].NumberMaps;
                }

                return nm;
            }
        }



        /// <summary>
        /// Returns a tree of all possible types of output from the grid files
        /// </summary>
        public Tree ViewNames
        {
            get
            {
                Tree t = new Tree(Name);
                for (int i = 0; i < elements.Count; i++)
                {
                    t.addNode(elements[i].ViewNames);
                }

                return t;
            }
        }



        /// <summary>
        /// Sets the width of this panel and all controls in it
        /// </summary>
        /// <param name="width"></param>
        public void SetWidth(int width)
        {
            // With no elements the requested width is kept as is, even below MIN_WIDTH.
            Width = width;
            if (elements.Count == 0)
            {
                return;
            }

            // can't be made smaller than MIN_WIDTH
            if (Width < MIN_WIDTH)
            {
                Width = MIN_WIDTH;
            }

            // determine how many map columns (width) there will be in all
            double desiredNumCols = 0;
            for (int i = 0; i < elements.Count; i++)
            {
                desiredNumCols += elements[i].getNumUnitsWide();
            }

            // determine a unit width
            double unitWidth = Width / desiredNumCols;

            // determine whether this will yield a grid that's too tall
            int desiredHeight = Screen.PrimaryScreen.Bounds.Height - nameLabel.Bottom;
            Console.WriteLine("desired height: " + desiredHeight);

            // Only the first element is measured to check height, so a taller later element is not
            // considered.
            int tempHeight = elements[0].CheckUnitSize(unitWidth);
            if (tempHeight > desiredHeight)
            {
                // scale unit width back
                unitWidth = unitWidth * ((double)desiredHeight / (double)tempHeight) * 0.9;
            }
            Console.WriteLine("actual height: " + tempHeight);
            Console.WriteLine("unit width: " + unitWidth);

            // divide that space up among elements, weighted based on
            // element size
            for (int i = 0; i < elements.Count; i++)
            {
                elements[i].setUnitSize(unitWidth);
                elements[i].Top = nameLabel.Bottom + CONTROL_BUFFER;

                if (i == 0)
                {
                    elements[i].Left = 0;
                    continue;
                }

                elements[i].Left = elements[i - 1].Right;
            }

            // The height is taken from the first element only.
            this.Height = elements[0].Bottom;

        }

        /// <summary>
        /// returns the map with coastal data (if any)
        /// </summary>
        /// <returns></returns>
        public GeoMap GetThumbnail()
        {
            GeoMap temp = null;
            for (int i = 0; i < elements.Count; i++)
            {
                temp = elements[i].GetThumbnail();

                if (temp != null)
                {
                    return temp;
                }
            }

            return temp;
        }

        /// <summary>
        /// Get the dates of overall list
        /// </summary>
        internal List<Date> GetDates()
        {
            List<Date> dates = new List<Date>();

            for (int i = 0; i < elements.Count; i++)
            {
                dates = Utilities.mergeRemoveDuplicates(dates, elements[i].GetDates());
            }

            return dates;
        }

        /// <summary>
        /// Gets a list of unique data points in a data set up to a maximum
        /// number of data points
        /// </summary>
        public List<float> GetUniqueValues(string name, int maxUniqueValues)
        {
            List<float> values = new List<float>();
            // Stops once maxUniqueValues distinct values have been collected, so the result is a
            // prefix in element order, not a full set.
            for (int i = 0; i < elements.Count && values.Count < maxUniqueValues; i++)
            {
                List<float> thisElementValues = elements[i].GetUniqueValues(name, maxUniqueValues);
                for (int j = 0; j < thisElementValues.Count && values.Count < maxUniqueValues; j++)
                {
                    if (!values.Contains(thisElementValues[j]))
                    {
                        values.Add(thisElementValues[j]);
                    }
                }
            }

            return values;
        }
    }
}
