/*
 * Drives the main window through the handlers that a person's mouse, buttons and typing reach, and
 * checks the result in the views' private fields. Non-public handlers are called by reflection and
 * private fields are read through TestData. Each test builds its own window from the shared DEM
 * and two stage files, which cover January 1 to 5, 2000. The window sits in a using block, so it
 * is disposed when the test ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace JALTAVIK.Tests
{
    public class InteractionTests
    {
        /// <summary>
        /// Builds one left-button press at the given control coordinates with a zero wheel delta.
        /// </summary>
        static MouseEventArgs Mouse(int x, int y)
        {
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
        }

        /// <summary>
        /// Runs the message loop for about the given wall-clock time. Posted window messages, such
        /// as Windows Forms timer ticks, only run on this thread while the loop runs. The 10 ms
        /// sleep keeps the wait from spinning.
        /// </summary>
        static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Compares all four edges as one array, so a failure shows every coordinate. The doubles
        /// must match exactly, not just closely.
        /// </summary>
        static void AssertSame(DBounds expected, DBounds actual)
        {
            Assert.Equal(new[] { expected.X0, expected.X1, expected.Y0, expected.Y1 },
                new[] { actual.X0, actual.X1, actual.Y0, actual.Y1 });
        }

        [Fact]
        public void DragInTheThumbnailZoomsEveryViewAndFullExtentRestoresIt()
        {
            using (MainForm form = TestData.Build(new List<TimeSeries>()))
            {
                List<KView> views = TestData.FindAll<KView>(form);
                // Taken before any drag, so the full-extent button can later be checked against
                // it.
                DBounds full = views[0].GetSelectedArea();
                Thumbnail thumbnail = TestData.FindAll<Thumbnail>(form).Single();
                // The overlay covers the thumbnail, so a person's drag lands on it.
                PictureBox overlay = TestData.Field<PictureBox>(thumbnail, "selectionBox");
                // Press, move and release in overlay pixels, spanning from (70, 70) to (110, 120).
                TestData.Call(overlay, "OnMouseDown", Mouse(70, 70));
                TestData.Call(overlay, "OnMouseMove", Mouse(90, 95));
                TestData.Call(overlay, "OnMouseUp", Mouse(110, 120));

                DBounds zoomed = views[0].GetSelectedArea();
                // A strictly smaller width proves the drag zoomed in rather than leaving the
                // extent unchanged.
                Assert.True(zoomed.Width < full.Width);
                foreach (KView view in views)
                    AssertSame(zoomed, view.GetSelectedArea());

                TestData.Field<Button>(thumbnail, "fullExtent").PerformClick();
                foreach (KView view in views)
                    AssertSame(full, view.GetSelectedArea());
            }
        }

        [Fact]
        public void ClickingAMapOrTypingAPointShowsItsUtmAndValues()
        {
            using (MainForm form = TestData.Build(new List<TimeSeries>()))
            {
                List<KView> views = TestData.FindAll<KView>(form);
                TextBox[] utm = TestData.Field<TextBox[]>(TestData.FindAll<ToolPanel>(form).Single(), "utmBoxes");
                KView stage = views[0];
                PictureBox map = TestData.Field<PictureBox>(stage, "picBox");
                DBounds area = stage.GetSelectedArea();
                // Used as pixels per map unit: a picture-box pixel is the map offset from area.X0
                // or area.Y0 times this value.
                double zoom = TestData.Field<double>(stage, "currentZoom");

                // The middle of cell (2, 1) on the first date, January 1.
                int px = (int)((2.5 - area.X0) * zoom), py = (int)((1.5 - area.Y0) * zoom);
                TestData.Call(map, "OnMouseClick", Mouse(px, py));
                // Subtracting 463200 and dividing by 400 turns the easting back into a column. For
                // example, 464250 gives 1050 / 400 = 2.625, which floors to 2.
                Assert.Equal(2, (int)Math.Floor((double.Parse(utm[0].Text) - 463200) / 400));
                // Northing counts rows upward, so the row is flipped. With NROWS 3, 2790700 gives
                // floor(700 / 400) = 1, and 3 - 1 - 1 = 1.
                Assert.Equal(1, TestData.NROWS - 1 - (int)Math.Floor((double.Parse(utm[1].Text) - 2790000) / 400));
                AssertValues(views, 2, 1);
                JALTAVIK.Cursor crosshair = TestData.Field<JALTAVIK.Cursor>(stage, "crosshairs");
                Assert.True(crosshair.Visible);
                Assert.Equal(new Size(17, 17), crosshair.Size);
                // The crosshair is 17 pixels square, so its centre is Left + 8. After taking away
                // map.Left, that centre must lie within one pixel of the click.
                Assert.InRange(crosshair.Left + 8 - map.Left - px, -1, 1);

                // Setting Text raises TextChanged, which moves the point without a click. 463400
                // gives 200 / 400, which floors to column 0. 2790200 floors to 0, giving row 3 - 1
                // - 0 = 2.
                utm[0].Text = "463400";
                utm[1].Text = "2790200";
                AssertValues(views, 0, 2);
            }
        }

        /// <summary>
        /// The expected values follow the view order stage, dem, depth, days since dry. Depth is
        /// the first date's stage minus DEM, and days since dry is 0 only where that depth is at
        /// most 0. For cell (2, 1), stage is 103 and DEM is 121, so depth is -18 and days since dry
        /// is 0.
        /// </summary>
        static void AssertValues(List<KView> views, int x, int y)
        {
            double depth = TestData.Stage(x, y, 0) - TestData.Dem(x, y);
            double[] expected = { TestData.Stage(x, y, 0), TestData.Dem(x, y), depth, depth <= 0 ? 0 : double.NaN };
            for (int i = 0; i < views.Count; i++)
                Assert.Equal(views[i].ColorScheme.GetDisplayValue(expected[i]), TestData.Field<Label>(views[i], "valueLabel").Text);
        }

        [Fact]
        public void DateButtonsStepAndWrapAndAnimationRunsUntilStop()
        {
            using (MainForm form = TestData.Build(new List<TimeSeries>()))
            {
                ToolPanel tools = TestData.FindAll<ToolPanel>(form).Single();
                ComboBox dates = TestData.Field<ComboBox>(tools, "dateSelectionBox");
                Button back = TestData.Field<Button>(tools, "backButton");
                Button forward = TestData.Field<Button>(tools, "forwardButton");
                // Back from the first of the five dates wraps to the last index, 4.
                back.PerformClick();
                Assert.Equal(4, dates.SelectedIndex);
                forward.PerformClick();
                Assert.Equal(0, dates.SelectedIndex);
                forward.PerformClick();
                Assert.Equal(1, dates.SelectedIndex);
                // Index 1 is January 2, and every view must have followed the combo box to it.
                foreach (KView view in TestData.FindAll<KView>(form))
                    Assert.Equal(new Date(2000, 1, 2), TestData.Field<Date>(view, "date"));

                TestData.Field<Button>(tools, "animForward").PerformClick();
                Pump(700);
                // After 700 ms of pumping, the animation must have moved off index 1.
                Assert.NotEqual(1, dates.SelectedIndex);
                TestData.Field<Button>(tools, "animStop").PerformClick();
                int stopped = dates.SelectedIndex;
                // A further second of pumping after stop must leave the index where it was.
                Pump(1000);
                Assert.Equal(stopped, dates.SelectedIndex);
            }
        }

        [Fact]
        public void InfoPictureOpensTheAboutWindowAndAClickClosesIt()
        {
            using (MainForm form = TestData.Build(new List<TimeSeries>()))
            {
                ToolPanel tools = TestData.FindAll<ToolPanel>(form).Single();
                TestData.Call(TestData.Field<PictureBox>(tools, "infoBox"), "OnClick", EventArgs.Empty);
                // Last() takes the Progress form opened most recently.
                Progress about = Application.OpenForms.OfType<Progress>().Last();
                Version version = typeof(MainForm).Assembly.GetName().Version;
                // A version of 1.2 gives the text "(v1.2)".
                Assert.Contains("(v" + version.Major + "." + version.Minor + ")", TestData.Field<Label>(about, "label").Text);

                TestData.Call(TestData.Field<Panel>(about, "panel"), "OnClick", EventArgs.Empty);
                Assert.True(about.IsDisposed);
            }
        }

        [Fact]
        public void LoadNewDataRebuildsTheViewsAndDates()
        {
            using (MainForm form = TestData.Build(new List<TimeSeries>()))
            {
                List<TimeSeries> series = new List<TimeSeries>();
                List<Progress> progress = new List<Progress>();
                string folder = TestData.Folder();
                TestData.Load(new LoadingForm(series, progress), TestData.WriteDem(folder),
                    TestData.WriteStage(folder, "c.nc", TestData.Days(10, 2)));
                form.LoadNewData(series, progress[0]);

                List<KView> views = TestData.FindAll<KView>(form);
                // LoadNewData replaces the views with four views built from the new lists.
                Assert.Equal(4, views.Count);
                Assert.Equal(TestData.Days(10, 2), views[0].GetDates());
                ComboBox dates = TestData.Field<ComboBox>(TestData.FindAll<ToolPanel>(form).Single(), "dateSelectionBox");
                Assert.Equal(new[] { "January 10, 2000", "January 11, 2000" }, dates.Items.Cast<string>());
            }
        }
    }
}
