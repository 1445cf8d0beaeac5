using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JALTAVIK.Tests
{
    /// <summary>
    /// Writes small DEM and stage files with the program's own netCDF writer, and loads them the
    /// way a person does: through the loading dialog's rows and its load button.
    /// </summary>
    static class TestData
    {
        public const int NCOLS = 4, NROWS = 3;

        public static string Folder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "jaltavik-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static float Dem(int x, int y) { return 100 + 10 * x + y; }

        public static float Stage(int x, int y, int t) { return 90 + 5 * x + 3 * y + 4 * t; }

        public static string WriteDem(string folder)
        {
            float[,] dem = new float[NCOLS, NROWS];
            for (int y = 0; y < NROWS; y++)
                for (int x = 0; x < NCOLS; x++)
                    dem[x, y] = Dem(x, y);
            string file = Path.Combine(folder, "dem.nc");
            int ncid;
            NetCDF.nc_create(file, NetCDF.cmode.NC_CLOBBER, out ncid);
            NetCDF.writeVariableNoTime(ncid, "dem", dem);
            NetCDF.nc_close(ncid);
            return file;
        }

        /// <summary>
        /// One map a date; the map of date k (counted from 2000-01-01) holds Stage(x, y, k).
        /// </summary>
        public static string WriteStage(string folder, string name, List<Date> dates)
        {
            Date origin = new Date(2000, 1, 1);
            float[,,] stage = new float[NCOLS, NROWS, dates.Count];
            for (int t = 0; t < dates.Count; t++)
                for (int y = 0; y < NROWS; y++)
                    for (int x = 0; x < NCOLS; x++)
                        stage[x, y, t] = Stage(x, y, dates[t].distance(origin));
            string file = Path.Combine(folder, name);
            int ncid;
            NetCDF.nc_create(file, NetCDF.cmode.NC_CLOBBER, out ncid);
            NetCDF.writeVariable(ncid, "stage", stage, dates);
            NetCDF.nc_close(ncid);
            return file;
        }

        public static List<Date> Days(int firstDay, int count)
        {
            List<Date> dates = new List<Date>();
            for (int d = 0; d < count; d++)
                dates.Add(new Date(2000, 1, firstDay + d));
            return dates;
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static void Call(object owner, string name, params object[] args)
        {
            owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }

        /// <summary>
        /// Fills the dialog's DEM row and one stage row a file, then clicks "load data".
        /// </summary>
        public static void Load(LoadingForm form, string dem, params string[] stages)
        {
            Field<TextBox>(form, "demPath").Text = dem;
            List<TextBox> stagePaths = Field<List<TextBox>>(form, "stagePaths");
            for (int i = 0; i < stages.Length; i++)
                stagePaths[i].Text = stages[i];
            Call(form, "load_Click", Field<Button>(form, "load"), EventArgs.Empty);
        }

        /// <summary>
        /// Loads a DEM and two stage files (January 1 to 3 and 4 to 5, 2000) into fresh lists.
        /// </summary>
        public static void LoadTwoStageFiles(List<TimeSeries> series, List<Progress> progress)
        {
            string folder = Folder();
            Load(new LoadingForm(series, progress), WriteDem(folder),
                WriteStage(folder, "a.nc", Days(1, 3)), WriteStage(folder, "b.nc", Days(4, 2)));
        }

        /// <summary>
        /// Loads those files and builds the main window from them, as Program.Main does.
        /// </summary>
        public static MainForm Build(List<TimeSeries> series)
        {
            List<Progress> progress = new List<Progress>();
            LoadTwoStageFiles(series, progress);
            MainForm form = new MainForm(series, progress[0]);
            form.Show();
            return form;
        }

        public static List<T> FindAll<T>(Control root) where T : Control
        {
            List<T> found = new List<T>();
            foreach (Control c in root.Controls)
            {
                if (c is T) found.Add((T)c);
                found.AddRange(FindAll<T>(c));
            }
            return found;
        }
    }
}
