/*
 * Checks the main window built from the test files. It covers the four views and their order,
 * depth as stage minus DEM on every date and cell, and the days-since-dry rule on hand-made
 * depths. It also covers the legend's colour rows and the distinct texts of the depth legend
 * labels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace JALTAVIK.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void MainWindowShowsStageDemDepthAndDaysSinceDry()
        {
            List<TimeSeries> series = new List<TimeSeries>();
            using (MainForm form = TestData.Build(series))
            {
                List<string> names = TestData.FindAll<KView>(form).Select(v => v.Name).ToList();
                // Other tests index views by this order.
                Assert.Equal(new[] { "stage", "dem", "depth", "days since dry" }, names);

                // Build fills the caller's list, and the third entry is the depth series.
                TimeSeries depth = series[2];
                foreach (Date date in series[0].getDates())
                    for (int y = 0; y < TestData.NROWS; y++)
                        for (int x = 0; x < TestData.NCOLS; x++)
                            Assert.Equal(series[0].getMap(date).GetValue(x, y) - TestData.Dem(x, y),
                                depth.getMap(date).GetValue(x, y), 3);
            }
        }

        [Fact]
        public void DaysSinceDryFollowsTheRule()
        {
            // Cells: 0 dry then wet, 1 never dry, 2 wet then NaN, 3 dry then wet across an 81-day gap.
            List<Date> dates = new List<Date> { new Date(2000, 1, 1), new Date(2000, 1, 2), new Date(2000, 1, 4) };
            Date late = new Date(2000, 1, 4);
            // Eighty-one steps of next() from January 4 give a date 81 days later.
            for (int d = 0; d < 81; d++) late = late.next();
            dates.Add(late);
            float n = float.NaN;
            float[][] cells = {
                new float[] { 0, 5, 5, 5 },
                new float[] { 5, 5, 5, 5 },
                new float[] { 5, n, 5, 5 },
                new float[] { -1, 5, 5, 5 },
            };
            // Each cell becomes column c of a one-row map, with the dates along the third index.
            float[,,] depth = new float[cells.Length, 1, dates.Count];
            for (int c = 0; c < cells.Length; c++)
                for (int t = 0; t < dates.Count; t++)
                    depth[c, 0, t] = cells[c][t];
            // Days since dry is built by the constructor that takes the depth series.
            TimeSeries daysDry = new TimeSeries(new TimeSeries(depth, "depth", new MapInfo(0, 0, 1), dates));

            // Counts are calendar days, not steps: January 4 gives 3 from January 1. A depth of -1
            // counts as dry, like 0. At the late date, 84 days after the last dry date, the count
            // is NaN.
            double[][] expected = {
                new double[] { 0, 1, 3, double.NaN },
                new double[] { double.NaN, double.NaN, double.NaN, double.NaN },
                new double[] { double.NaN, double.NaN, double.NaN, double.NaN },
                new double[] { 0, 1, 3, double.NaN },
            };
            for (int c = 0; c < cells.Length; c++)
                for (int t = 0; t < dates.Count; t++)
                    Assert.Equal(expected[c][t], daysDry.getMap(dates[t]).GetValue(c, 0));
        }

        [Fact]
        public void LegendButtonShowsTheViewsColoursInRows()
        {
            using (MainForm form = TestData.Build(new List<TimeSeries>()))
            {
                KView view = TestData.FindAll<KView>(form).First(v => v.Name == "depth");
                TestData.Call(view, "showLegend_Click", null, EventArgs.Empty);
                PictureBox legend = TestData.Field<PictureBox>(view, "legend");
                Assert.True(legend.Visible);

                // Walks down a column through the colour boxes and keeps each new colour once.
                Bitmap image = (Bitmap)legend.Image;
                List<Color> rows = new List<Color>();
                // Skips the outer top and bottom rows and white, and adds a colour only when it
                // differs from the previous one, so each box counts once.
                for (int y = 1; y < image.Height - 1; y++)
                {
                    Color c = image.GetPixel(5, y);
                    if (c.ToArgb() != Color.White.ToArgb() && (rows.Count == 0 || rows.Last() != c))
                        rows.Add(c);
                }
                RGBPixel[] colors = view.ColorScheme.getColors();
                // The legend must show getColors in order from top to bottom.
                Assert.Equal(colors.Select(p => Color.FromArgb(p.R, p.G, p.B)), rows);
            }
        }

        [Fact]
        public void LegendLabelsTellFractionalBandsApart()
        {
            // The depth bands from 0 to 2 each get their own label.
            ColorScheme depth = ColorScheme.depth;
            double[] limits = depth.getLimits();
            // A distinct count equal to the length means no two limits format to the same text.
            Assert.Equal(limits.Length, limits.Select(depth.GetDisplayValue).Distinct().Count());
        }
    }
}
