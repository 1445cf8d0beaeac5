/*
 * Panel that holds a vertical stack of Scenario controls and keeps them in step. Each time
 * scenarios are added, it builds one ColorScheme per view name from the minimum, maximum and
 * distinct values pooled across all scenarios, and hands that same scheme to each of them so the
 * maps share colours. Refreshes and date and width changes fan out to each scenario in list order,
 * and SelectedPointChanged from any scenario is re-raised by the panel. Refresh(DBounds) and the
 * Date setter share one counter that forces a garbage collection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace JALTAVIK
{
    class ScenarioPanel : Panel
    {
        static System.Drawing.Color PANEL_COLOR = System.Drawing.SystemColors.Control;
        const int SEPARATOR_HEIGHT = 10;
        /// <summary>
        /// garbageCounter is reset and GC.Collect called on the call that takes it past this value,
        /// the 101st.
        /// </summary>
        const int GARBAGE_MAX = 100;

        List<Scenario> scenarios;
        int garbageCounter = 0;
        /// <summary>
        /// Passed to each new Scenario when it is built.
        /// </summary>
        double aspectRatio;

        public ScenarioPanel(double aspectRatio)
            : base()
        {
            scenarios = new List<Scenario>();
            this.aspectRatio = aspectRatio;
        }

        /// <summary>
        /// The scenario joins the list before assignColorSchemes runs, so its values count toward
        /// the shared schemes and it receives them.
        /// </summary>
        public void addScenario(String name, List<TimeSeries> scenarioToAdd, Progress progress)
        {
            progress.Update("building map panel");
            Scenario s = new Scenario(name, scenarioToAdd,aspectRatio,progress);
            s.BackColor = PANEL_COLOR;
            this.Controls.Add(s);
            s.SetWidth(this.ClientSize.Width);
            s.SelectedPointChanged += new EventHandler(scenario_SelectedPointChanged);
            scenarios.Add(s);
            assignColorSchemes();
        }

        /// <summary>
        /// Builds one Scenario per name, then assigns colour schemes once after all of them are
        /// added rather than once per scenario.
        /// </summary>
        public void addScenarios(String[] scenariosToAdd, Progress progress)
        {
            for (int i = 0; i < scenariosToAdd.Length; i++)
            {
                progress.Update("adding scenario " + scenariosToAdd[i]);
                Scenario s = new Scenario(scenariosToAdd[i],aspectRatio,progress);
                s.BackColor = PANEL_COLOR;
                this.Controls.Add(s);
                s.SetWidth(this.ClientSize.Width);
                s.SelectedPointChanged += new EventHandler(scenario_SelectedPointChanged);
                scenarios.Add(s);
                // Sleep(0) gives up the rest of the thread's time slice between scenarios.
                System.Threading.Thread.Sleep(0);
            }
            assignColorSchemes();
        }


        /// <summary>
        /// For each view name, picks a scheme first by the name and then by the pooled values, and
        /// sets it on every scenario.
        /// </summary>
        private void assignColorSchemes()
        {
            List<String> viewNames = ViewNames;

            ColorScheme cs;

            RGBPixel[] rangeColors = new RGBPixel[]{
                RGBPixel.vDkRed, RGBPixel.dkRed, RGBPixel.dkOrange, RGBPixel.orange, RGBPixel.ltOrange, RGBPixel.yellow, RGBPixel.ltGreen, RGBPixel.green, RGBPixel.blue, RGBPixel.purple, RGBPixel.dkPurple};
            RGBPixel[] distinctColors = new RGBPixel[]{
                RGBPixel.red, RGBPixel.orange, RGBPixel.yellow, RGBPixel.green, RGBPixel.blue, RGBPixel.purple, RGBPixel.dkRed, RGBPixel.dkOrange,RGBPixel.dkYellow, RGBPixel.dkGreen, RGBPixel.dkBlue, RGBPixel.dkPurple, 
                RGBPixel.ltRed, RGBPixel.ltOrange, RGBPixel.ltYellow, RGBPixel.ltGreen, RGBPixel.ltBlue, RGBPixel.ltPurple, RGBPixel.grey, RGBPixel.turquoise};
            // Cap on the distinct values pooled per view, 20 with this list.
            int discretes = distinctColors.Length;
            for (int j = 0; j < viewNames.Count; j++)
            {
                double min, max;
                getValues(viewNames[j], out min, out max);
                List<float> uniqueValues = GetUniqueValues(viewNames[j],discretes);
                // Sorted so the Discrete limits ascend and the smallest value takes the first
                // distinct colour.
                uniqueValues.Sort();
                Console.WriteLine(viewNames[j] + " -- min: " + min + ", max: " + max);
                // Name tests are case-insensitive substring matches, so "Max Depth" takes the
                // depth branch; the first match wins.
                if (viewNames[j].ToLower().Contains("depth"))
                {
                    cs = new ColorScheme(min, max, rangeColors, RGBPixel.white,ColorScheme.CS_TYPE.Continuous);
                }
                else if (viewNames[j].ToLower().Contains("salinity"))
                {
                    cs = new ColorScheme(10, min, max, RGBPixel.ltTurquoise, RGBPixel.vDkTurquoise, RGBPixel.white);
                }
                else if (viewNames[j].ToLower().Contains("hsi"))
                {
                    cs = ColorScheme.HSI;
                }
                else if (uniqueValues.Count < discretes)
                {
                    double[] limits = new double[uniqueValues.Count];
                    for (int i = 0; i < limits.Length; i++)
                    {
                        limits[i] = uniqueValues[i];
                    }
                    RGBPixel[] valueColors = new RGBPixel[limits.Length];
                    for (int i = 0; i < valueColors.Length; i++)
                    {
                        valueColors[i] = distinctColors[i % distinctColors.Length];
                    }
                    cs = new ColorScheme(limits, valueColors, RGBPixel.white, ColorScheme.CS_TYPE.Discrete);
                }
                else if (AreAllIntegers(uniqueValues))
                {
                    cs = new ColorScheme(min, max, distinctColors, RGBPixel.white, ColorScheme.CS_TYPE.Integer);
                }
                else
                {
                    cs = new ColorScheme(min, max, rangeColors, RGBPixel.white,ColorScheme.CS_TYPE.Continuous);
                }
                // Every scenario gets the same scheme instance.
                for (int i = 0; i < scenarios.Count; i++)
                {
                    scenarios[i].setColorScheme(viewNames[j], cs);
                }
            }

        }

        /// <summary>
        /// Compares each float to its truncation; an empty list counts as all integers.
        /// </summary>
        private bool AreAllIntegers(List<float> uniqueValues)
        {
            for (int i = 0; i < uniqueValues.Count; i++)
            {
                if (uniqueValues[i] != (int)uniqueValues[i])
                {
                    return false;
                }
            }
            return true;
        }

        private bool AreAllInteger(List<float> uniqueValues)
        {
            return false;
        }

        /// <summary>
        /// Pools the lowest min and highest max over all scenarios, ignoring NaN from any of them;
        /// both stay NaN if no scenario reports a value.
        /// </summary>
        private void getValues(String name, out double min, out double max)
        {
            max = min = Double.NaN;
            double tmpMin, tmpMax;
            for (int i = 0; i < scenarios.Count; i++)
            {
                scenarios[i].getValues(name, out tmpMin, out tmpMax);
                if (!Double.IsNaN(tmpMin))
                {
                    if (Double.IsNaN(min))
                    {
                        min = tmpMin;
                    }
                    else if (tmpMin < min)
                    {
                        min = tmpMin;
                    }
                }
                if (!Double.IsNaN(tmpMax))
                {
                    if (Double.IsNaN(max))
                    {
                        max = tmpMax;
                    }
                    else if (tmpMax > max)
                    {
                        max = tmpMax;
                    }
                }
            }

        }

        /// <summary>
        /// Collects distinct values in order of first appearance, scenario by scenario, and stops
        /// once maxUniqueValues are held; values are matched by exact float equality.
        /// </summary>
        private List<float> GetUniqueValues(string name, int maxUniqueValues)
        {
            List<float> uniqueValues = new List<float>();
            for (int i = 0; i < scenarios.Count && uniqueValues.Count < maxUniqueValues; i++)
            {
                List<float> scenarioValues = scenarios[i].GetUniqueValues(name, maxUniqueValues);
                for (int j = 0; j < scenarioValues.Count && uniqueValues.Count < maxUniqueValues; j++)
                {
                    if (!uniqueValues.Contains(scenarioValues[j]))
                    {
                        uniqueValues.Add(scenarioValues[j]);
                    }
                }
            }
            return uniqueValues;
        }

        public void Refresh(DPoint point)
        {
            for (int i = 0; i < scenarios.Count; i++)
            {
                scenarios[i].RefreshPoint(point);
            }
        }

        /// <summary>
        /// Counts toward the shared garbage counter before refreshing each scenario.
        /// </summary>
        public void Refresh(DBounds bounds)
        {
            garbageCounter++;
            if (garbageCounter > GARBAGE_MAX)
            {
                garbageCounter = 0;
                GC.Collect();
            }
            for (int i = 0; i < scenarios.Count; i++)
            {
                scenarios[i].Refresh(bounds);
            }

        }

        /// <summary>
        /// Returns the first non-null selection in scenario order, or null if no scenario has one.
        /// </summary>
        public DBounds GetSelectedArea()
        {
            DBounds selected = null;
            for (int i = 0; i < scenarios.Count; i++)
            {
                selected = scenarios[i].GetSelectedArea();
                if (selected != null)
                {
                    return selected;
                }
            }
            return selected;
        }

        /// <summary>
        /// Hides Panel.Width rather than overriding it, so this setter runs only when the width is
        /// assigned through a ScenarioPanel reference. Each scenario is placed 10 pixels in and set
        /// 30 pixels narrower than the client area.
        /// </summary>
        public int Width
        {
            set
            {
                base.Width = value;
                int i;
                for (i = 0; i < scenarios.Count; i++)
                {
                    scenarios[i].Left = SEPARATOR_HEIGHT;
                    scenarios[i].SetWidth(this.ClientSize.Width - SEPARATOR_HEIGHT*3);
                    scenarios[i].Refresh();
                }
                // Stacking runs after all widths are set, since each Top is taken from the
                // previous scenario's Bottom as it stands at that point; scenarios are separated
                // by 10-pixel gaps.
                int top = 0;
                for (i = 0; i < scenarios.Count; i++)
                {
                    scenarios[i].Top = top;
                    top = scenarios[i].Bottom + SEPARATOR_HEIGHT;
                }
            }
        }

        public Date Date
        {
            set
            {
                // Shares garbageCounter with Refresh(DBounds), so date changes and refreshes add
                // up to the same 101-call cycle.
                garbageCounter++;
                if (garbageCounter > GARBAGE_MAX)
                {
                    garbageCounter = 0;
                    GC.Collect();
                }
                for (int i = 0; i < scenarios.Count; i++)
                {
                    scenarios[i].Date = value;
                }
            }
        }


        public List<String> ViewNames
        {
            get
            {
                // Rebuilt on every read by merging the view names of each scenario.
                List<String> viewNames = new List<string>();
                for (int i = 0; i < scenarios.Count; i++)
                {
                    viewNames = Utilities.mergeRemoveDuplicates(viewNames, scenarios[i].getViewNames());
                }
                viewNames = Utilities.removeDuplicates(viewNames);
                return viewNames;
            }
        }

        public int NumberMaps
        {
            get
            {
                // Sum of the map counts of all scenarios.
                int maps = 0;
                for (int i = 0; i < scenarios.Count; i++)
                {
                    maps += scenarios[i].NumberMaps;
                }
                return maps;
            }
        }

        public List<Date> getDates(Tree componentTree)
        {
            List<Date> outDates = new List<Date>();
            for (int i = 0; i < scenarios.Count; i++)
            {
                // Node i of componentTree is paired with scenario i, so the tree's nodes must be
                // in scenario order, as ViewNamesTree builds them.
                outDates = Utilities.mergeRemoveDuplicates(outDates,scenarios[i].getDates(componentTree.Nodes[i]));
            }
            return outDates;
        }
        public List<Date> getDates(string component)
        {
            Console.WriteLine("getting dates for: " + component);
            List<Date> outDates = new List<Date>();
            for (int i = 0; i < scenarios.Count; i++)
            {
                outDates = Utilities.mergeRemoveDuplicates(outDates, scenarios[i].getDates(component));
            }
            return outDates;
        }

        public Tree ViewNamesTree
        {
            get
            {
                // One node per scenario, in the same order as the scenario list.
                Tree outTree = new Tree();
                for (int i = 0; i < scenarios.Count; i++)
                {
                    outTree.addNode(scenarios[i].ViewNames);
                }
                return outTree;
            }
        }


        #region SelectedPointChanged


        public event EventHandler SelectedPointChanged;

        /// <summary>
        /// Re-raises with the original sender, so handlers see the Scenario that changed rather
        /// than this panel; nothing happens if no handler is attached.
        /// </summary>
        private void scenario_SelectedPointChanged(object sender, EventArgs e)
        {
            if (SelectedPointChanged != null)
            {
                SelectedPointChanged(sender, e);
            }
        }

        #endregion


        internal GeoMap GetThumbnail()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        internal List<Date> GetDates()
        {
            // Merges each scenario's dates into one list.
            List<Date> outDates = new List<Date>();
            for (int i = 0; i < scenarios.Count; i++)
            {
                outDates = Utilities.mergeRemoveDuplicates(outDates, scenarios[i].GetDates());
            }
            return outDates;
        }
    }
}
