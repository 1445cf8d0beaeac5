/*
 * Loads a DEM and two stage files through the loading dialog's button. It checks that the stage
 * files merge into one five-date series beside a one-map DEM, and that a missing file or a missing
 * variable throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace JALTAVIK.Tests
{
    public class LoadingTests
    {
        [Fact]
        public void LoadButtonMergesTheStageFilesAndKeepsTheDem()
        {
            List<TimeSeries> series = new List<TimeSeries>();
            List<Progress> progress = new List<Progress>();
            TestData.LoadTwoStageFiles(series, progress);

            // The two stage files merge into one series, and the DEM comes second.
            Assert.Equal(2, series.Count);
            Assert.Equal(TestData.Days(1, 5), series[0].getDates());
            Assert.Equal("stage", series[0].Name);
            // January 5 lies 4 days from the origin, so cell (3, 2) holds 90 + 15 + 6 + 16 = 127.
            Assert.Equal(TestData.Stage(3, 2, 4), series[0].getMap(new Date(2000, 1, 5)).GetValue(3, 2));
            Assert.Equal(1, series[1].NumMaps);
            Assert.Equal(TestData.Dem(1, 2), series[1].GetMaps()[0].GetValue(1, 2));
            Assert.Single(progress);
            // The load leaves exactly one Progress window, and the test disposes it itself.
            progress[0].Dispose();
        }

        [Fact]
        public void AFileThatDoesNotOpenOrHoldsNoSuchGridThrows()
        {
            string folder = TestData.Folder();
            Assert.ThrowsAny<Exception>(() => new TimeSeries(folder + "/missing.nc", "dem", true));

            // A grid stored under another name is not read in place of the DEM.
            string other = Path.Combine(folder, "other.nc");
            int ncid;
            NetCDF.nc_create(other, NetCDF.cmode.NC_CLOBBER, out ncid);
            // The grid is written as "elevation", so asking for "dem" must fail.
            NetCDF.writeVariableNoTime(ncid, "elevation", new float[TestData.NCOLS, TestData.NROWS]);
            NetCDF.nc_close(ncid);
            Assert.ThrowsAny<Exception>(() => new TimeSeries(other, "dem", true));
        }
    }
}
