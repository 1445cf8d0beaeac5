/*
 * Holds one georeferenced grid of float values with its Date, loaded from a binary stream, a
 * NetCDF variable or an ASCII grid file. The grid is stored in a Compressed2dArray indexed
 * [column, row], with row 0 at the top. Missing cells are NaN throughout: the ASCII reader turns
 * the file's no-data marker into NaN, and ToFileASCII turns NaN back into a marker chosen below
 * every value. Min, Max, Average and NumCells are computed together on first access and cached
 * behind statsCalculated. ToFileBinary writes the layout the BinaryReader constructor reads, so
 * the two must change together.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace JALTAVIK
{
    class GeoMap : IComparable
    {
        /// <summary>
        /// Dimension 0 is columns and dimension 1 is rows, as NCols and NRows read them.
        /// </summary>
        private Compressed2dArray map;
        private Date date;
        private MapInfo mapInfo;

        private string name;
        /// <summary>
        /// max, min, average and numCells are only valid once statsCalculated is true, and
        /// calculateStatistics fills all four at once.
        /// </summary>
        private double max;
        private double min;
        private double average;
        private int numCells;
        private bool statsCalculated;

        /// <summary>
        /// Reads the date type, year, month, and day only for YearMonthDay dates; then ncols,
        /// nrows, the three georeference doubles and the cells row by row.
        /// </summary>
        public GeoMap(BinaryReader br)
        {
            Date.DateType dateType = (Date.DateType)br.ReadInt32();
            int year = br.ReadInt32();
            int month = br.ReadInt32();
            int day;
            if (dateType == Date.DateType.YearMonthDay)
            {
                day = br.ReadInt32();
                date = new Date(year, month, day);
            }
            else
            {
                date = new Date(year, month);
            }

            int ncols = br.ReadInt32();
            int nrows = br.ReadInt32();
            double xllcorner = br.ReadDouble();
            double yllcorner = br.ReadDouble();
            double cellsize = br.ReadDouble();

            mapInfo = new MapInfo(xllcorner, yllcorner, cellsize);

            // Rows are the outer loop in the stream, but the array is [x, y], so each value lands
            // in column x of row y.
            float[,] temp = new float[ncols, nrows];
            for (int y = 0; y < nrows; y++)
            {
                for (int x = 0; x < ncols; x++)
                {
                    temp[x, y] = br.ReadSingle();
                }
            }
            map = new Compressed2dArray(temp);
            statsCalculated = false;
        }

        /// <summary>
        /// Throws if the file carries no usable georeference; the NetCDF handle opened here is
        /// closed once the grid and its georeference are read.
        /// </summary>
        public GeoMap(string netCdfFile, string variableName)
        {
            name = variableName;
            int ncid;
            NetCDF.nc_open(netCdfFile, NetCDF.cmode.NC_NOWRITE, out ncid);
            float[,] temp = NetCDF.readVariable2D(ncid, variableName);
            mapInfo = NetCDF.getMapInfo(ncid);
            NetCDF.nc_close(ncid);
            date = Date.NOT_A_DATE;
            if (mapInfo == null)
            {
                throw new Exception("Unable to construct GeoMap from NetCDF file: " + netCdfFile);
            }
            map = new Compressed2dArray(temp);
        }

        public GeoMap(string fileName)
        {
            readASCIIFile(fileName);
        }

        /// <summary>
        /// The MapInfo is copied and statistics are left to be computed lazily from the new grid.
        /// </summary>
        public GeoMap(float[,] map, MapInfo mapInfo, Date date)
        {
            this.map = new Compressed2dArray(map);
            this.mapInfo = new MapInfo(mapInfo);
            this.date = date;
            this.statsCalculated = false;
        }

        /// <summary>
        /// Built from the source's Map array and a copy of its MapInfo; the same Date reference is
        /// reused, not cloned.
        /// </summary>
        public GeoMap(GeoMap map)
            : this(map.Map, map.MapInfo, map.Date) { }

        private void readASCIIFile(string fileName)
        {
            try
            {
                // A name that Date.fromFileName cannot turn into a date, whether it throws or
                // returns null, leaves the map dated NOT_A_DATE.
                date = Date.fromFileName(fileName);
            }
            catch
            {
                date = Date.NOT_A_DATE;
            }

            if (date == null)
                date = Date.NOT_A_DATE;

            StreamReader fileReader = new FileInfo(fileName).OpenText();

            int ncols, nrows, noDataValue;

            // Consumes exactly the six header lines and leaves the reader at the first data row; a
            // bad header gives a null MapInfo and ncols = nrows = 0, so the grid is empty.
            mapInfo = GetMapInfo(fileReader, out ncols, out nrows, out noDataValue);

            // Prefilled with NaN so that cells the parsing loop never reaches count as missing.
            float[,] temp = new float[ncols, nrows];
            for (int y = 0; y < nrows; y++)
            {
                for (int x = 0; x < ncols; x++)
                {
                    temp[x, y] = float.NaN;
                }
            }

            // Values are split on spaces only.
            char[] whiteSpaceChars = { ' ' };

            // Parse errors and short rows end reading silently, so any cells not yet read stay
            // missing (NaN).
            try
            {
                string[] strings;
                float val;
                for (int y = 0; y < nrows; y++)
                {
                    strings = fileReader.ReadLine().Split(whiteSpaceChars, StringSplitOptions.RemoveEmptyEntries);
                    for (int x = 0; x < ncols; x++)
                    {
                        val = float.Parse(strings[x]);
                        // The marker is compared after truncating to int, so with NODATA_value
                        // -9999 both -9999.0 and -9999.5 become NaN.
                        if ((int)val == noDataValue)
                        {
                            temp[x, y] = float.NaN;
                        }
                        else
                        {
                            temp[x, y] = val;
                        }
                    }
                }
            }
            catch { }

            // Runs even when parsing stopped early, since the catch above swallows the error.
            fileReader.Close();

            map = new Compressed2dArray(temp);
        }

        /// <summary>
        /// Finds an integer strictly below every value, to stand for NaN in ToFileASCII. It starts
        /// from (int)first - 1, or 0 if the first cell is NaN. Each value v with (int)v - 1 &lt;=
        /// noData lowers it to (int)v - 2. For 3.7, -2.2, 5: start 2, 3.7 gives 1, -2.2 gives -4, 5
        /// leaves it, result -4. Because (int)v never equals the result, readASCIIFile will not
        /// mistake a real value for the marker.
        /// </summary>
        private int findNoDataValue()
        {
            int noData;
            if (double.IsNaN(this.GetValue(0, 0)))
            {
                noData = 0;
            }
            else
            {
                noData = (int)this.GetValue(0, 0) - 1;
            }
            int ncols = this.NCols;
            int nrows = this.NRows;
            for (int y = 0; y < nrows; y++)
            {
                for (int x = 0; x < ncols; x++)
                {
                    if (double.IsNaN(this.GetValue(x, y))) continue;  //knockout NaN values
                    if ((int)this.GetValue(x, y) - 1 <= noData) noData = (int)this.GetValue(x, y) - 2;
                }
            }
            return noData;
        }

        /// <summary>
        /// Writes the six-line header that GetMapInfo reads, then one line per row with a trailing
        /// space, with NaN cells written as the computed NODATA_value.
        /// </summary>
        public void ToFileASCII(string fileName)
        {
            string values;
            StreamWriter fileWriter;
            int noData = findNoDataValue();

            fileWriter = new FileInfo(fileName).CreateText();
            fileWriter.WriteLine("ncols         " + this.NCols);
            fileWriter.WriteLine("nrows         " + this.NRows);
            fileWriter.WriteLine("xllcorner     " + this.MapInfo.Xcorner);
            fileWriter.WriteLine("yllcorner     " + this.MapInfo.Ycorner);
            fileWriter.WriteLine("cellsize      " + this.MapInfo.CellSize);
            fileWriter.WriteLine("NODATA_value  " + noData);

            int ncols = this.NCols;
            int nrows = this.NRows;
            for (int y = 0; y < nrows; y++)
            {
                values = "";
                for (int x = 0; x < ncols; x++)
                {
                    if (double.IsNaN(this.GetValue(x, y)))
                    {
                        values += noData + " ";
                    }
                    else
                    {
                        values += this.GetValue(x, y) + " ";
                    }
                }
                fileWriter.WriteLine(values);
            }

            fileWriter.Close();

        }

        public void ToFileBinary(BinaryWriter bw)
        {
            // The date is read unconditionally, so a map whose Date is null cannot be written this
            // way.
            bw.Write((Int32)date.TypeOfDate);
            bw.Write(date.Year);
            bw.Write(date.Month);
            if (date.TypeOfDate == Date.DateType.YearMonthDay)
            {
                bw.Write(date.Day);
            }
            bw.Write(this.NCols);
            bw.Write(this.NRows);
            bw.Write(this.MapInfo.Xcorner);
            bw.Write(this.MapInfo.Ycorner);
            bw.Write(this.MapInfo.CellSize);

            int ncols = NCols;
            int nrows = NRows;
            for (int y = 0; y < nrows; y++)
            {
                for (int x = 0; x < ncols; x++)
                {
                    // Cells are written as floats in the same row-by-row order the BinaryReader
                    // constructor reads them.
                    bw.Write((float)this.GetValue(x, y));
                }
            }
        }

        /// <summary>
        /// Out-of-range indices return NaN instead of throwing, which GetValue(DPoint) relies on
        /// for points off the grid.
        /// </summary>
        public double GetValue(int x, int y)
        {
            if (x < 0 || x > (NCols - 1) || y < 0 || y > (NRows - 1))
            {
                return double.NaN;
            }

            return map.GetValue(x, y);
        }

        /// <summary>
        /// Null when the file cannot be opened or its header cannot be parsed.
        /// </summary>
        public static MapInfo GetMapInfo(string fileName)
        {
            StreamReader file;
            try
            {
                file = new FileInfo(fileName).OpenText();
            }
            catch
            {
                return null;
            }
            MapInfo returnVal = GetMapInfo(file);
            file.Close();
            return returnVal;
        }
        private static MapInfo GetMapInfo(StreamReader file)
        {
            int ncols, nrows, noData;
            return GetMapInfo(file, out ncols, out nrows, out noData);
        }
        private static MapInfo GetMapInfo(StreamReader file, out int ncols, out int nrows, out int noData)
        {
            try
            {
                ncols = 1;
                nrows = 1;
                noData = -1;
                double xllcorner = 0;
                double yllcorner = 0;
                double cellSize = 0;

                char[] whiteSpaceChars = { ' ' };
                string[] strings;
                // Exactly six lines are read, with keys matched case-insensitively in any order.
                // Unknown keys are ignored, and a missing key keeps its default: ncols and nrows
                // 1, NODATA -1, corners and cell size 0. Splitting into at most two parts keeps
                // the rest of the line as the value.
                for (int lineNum = 0; lineNum < 6; lineNum++)
                {
                    strings = file.ReadLine().Split(whiteSpaceChars, 2, StringSplitOptions.RemoveEmptyEntries);

                    if (strings[0].Equals("ncols", StringComparison.OrdinalIgnoreCase))
                    {
                        ncols = int.Parse(strings[1]);
                    }
                    if (strings[0].Equals("nrows", StringComparison.OrdinalIgnoreCase))
                    {
                        nrows = int.Parse(strings[1]);
                    }
                    if (strings[0].Equals("xllcorner", StringComparison.OrdinalIgnoreCase))
                    {
                        xllcorner = Double.Parse(strings[1]);
                    }
                    if (strings[0].Equals("yllcorner", StringComparison.OrdinalIgnoreCase))
                    {
                        yllcorner = Double.Parse(strings[1]);
                    }
                    if (strings[0].Equals("cellsize", StringComparison.OrdinalIgnoreCase))
                    {
                        cellSize = Double.Parse(strings[1]);
                    }
                    if (strings[0].Equals("nodata_value", StringComparison.OrdinalIgnoreCase))
                    {
                        noData = int.Parse(strings[1]);
                    }
                }

                return new MapInfo(xllcorner, yllcorner, cellSize);
            }
            catch
            {
                // Any failure, such as fewer than six lines or an unparsable number, lands here
                // and yields null with all out values 0.
                ncols = 0;
                nrows = 0;
                noData = 0;
                return null;
            }

        }

        /// <summary>
        /// Writes mask.asc in the folder: 1 where any map sharing the first map's georeference and
        /// size has a value other than 0, NaN elsewhere. Unreadable files are skipped.
        /// </summary>
        public static void findMask(string folder)
        {
            string[] files = Directory.GetFiles(folder);
            List<GeoMap> list = new List<GeoMap>();
            for (int i = 0; i < files.Length; i++)
            {
                Console.WriteLine(files[i]);
                try
                {
                    list.Add(new GeoMap(files[i]));
                }
                catch { }
            }
            if (list.Count == 0) return;
            float[,] maskArray = new float[list[0].NCols, list[0].NRows];
            for (int y = 0; y < maskArray.GetLength(1); y++)
            {
                for (int x = 0; x < maskArray.GetLength(0); x++)
                {
                    maskArray[x, y] = float.NaN;
                }
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].MapInfo.Equals(list[0].MapInfo) &&
                    list[i].NCols == list[0].NCols && list[i].NRows == list[0].NRows)
                {
                    for (int y = 0; y < list[i].NRows; y++)
                    {
                        for (int x = 0; x < list[i].NCols; x++)
                        {
                            if (list[i].GetValue(x, y) != 0)
                            {
                                maskArray[x, y] = 1;
                            }
                        }
                    }
                }
            }
            // A null date is passed because only ToFileASCII, which never reads the date, is used
            // on the mask.
            GeoMap mask = new GeoMap(maskArray, list[0].MapInfo, null);
            mask.ToFileASCII(folder + "\\mask.asc");
        }

        /// <summary>
        /// NaN cells are skipped, and min and max are seeded from the first real value; cells 2,
        /// NaN, 4 give numCells 2, min 2, max 4, average 3. With no real values numCells is 0, min
        /// and max stay NaN and the average is 0/0, which is NaN.
        /// </summary>
        private void calculateStatistics()
        {
            double sum = 0;
            numCells = 0;
            min = double.NaN;
            max = double.NaN;

            double val;
            int ncols = this.NCols;
            int nrows = this.NRows;
            for (int y = 0; y < nrows; y++)
            {
                for (int x = 0; x < ncols; x++)
                {
                    val = this.GetValue(x, y);
                    if (!double.IsNaN(val))
                    {
                        numCells++;
                        if (double.IsNaN(max)) max = val;
                        else if (val > max) max = val;
                        if (double.IsNaN(min)) min = val;
                        else if (val < min) min = val;
                        sum += val;
                    }
                }
            }

            average = sum / numCells;
            statsCalculated = true;
        }

        /// <summary>
        /// Any of the four statistic getters triggers the single pass that fills all of them.
        /// </summary>
        public double Max
        {
            get
            {
                if (!statsCalculated) { this.calculateStatistics(); }
                return max;
            }
        }

        public double Min
        {
            get
            {
                if (!statsCalculated) { this.calculateStatistics(); }
                return min;
            }
        }

        public double Average
        {
            get
            {
                if (!statsCalculated) { this.calculateStatistics(); }
                return average;
            }
        }

        public int NumCells
        {
            get
            {
                if (!statsCalculated) { this.calculateStatistics(); }
                return numCells;
            }
        }

        public int NCols
        {
            get
            {
                return map.GetLength(0);
            }
        }

        public int NRows
        {
            get
            {
                return map.GetLength(1);
            }
        }

        /// <summary>
        /// Each call allocates a new copy, including the repeated calls inside loops such as
        /// findMask's.
        /// </summary>
        public MapInfo MapInfo
        {
            get
            {
                return new MapInfo(mapInfo);
            }
        }

        public Date Date
        {
            get
            {
                return date;
            }
            set
            {
                date = value;
            }
        }

        public float[,] Map
        {
            get
            {
                return map.GetArray();
            }
        }

        /// <summary>
        /// Orders by date, with earlier dates first; null or a non-GeoMap counts as smaller, and
        /// dates neither before nor after each other compare equal.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            if (!obj.GetType().Equals(this.GetType()))
            {
                return 1;
            }

            GeoMap map = (GeoMap)obj;
            if (this.Date.isAfter(map.Date))
                return 1;
            if (this.Date.isBefore(map.Date))
                return -1;
            return 0;
        }

        /// <summary>
        /// Columns count from xllcorner; rows are flipped because row 0 is the top row. With corner
        /// (0, 0), cell size 10 and 5 rows, point (25, 12) gives x = 2 and y = 5 - 1 - 1 = 3.
        /// Points off the grid, including those left of or below the corner, yield NaN.
        /// </summary>
        public double GetValue(DPoint utmPoint)
        {
            int x = (int)Math.Floor((utmPoint.X - mapInfo.Xcorner) / mapInfo.CellSize);
            int y = this.NRows - (int)Math.Floor((utmPoint.Y - mapInfo.Ycorner) / this.MapInfo.CellSize) - 1;
            return this.GetValue(x, y);
        }

        /// <summary>
        /// Throws ArgumentException unless georeference and size match. A NaN in either map gives
        /// NaN in that cell, for example 5 - NaN, and the result keeps the minuend's date.
        /// </summary>
        public static GeoMap operator -(GeoMap minuend, GeoMap subtrahend)
        {
            if (!(minuend.MapInfo.Equals(subtrahend.MapInfo)) ||
                minuend.NCols != subtrahend.NCols ||
                minuend.NRows != subtrahend.NRows)
            {
                throw new ArgumentException("spatial properties of maps must be the same");
            }

            int ncols = minuend.NCols;
            int nrows = minuend.NRows;

            float[,] data = new float[ncols, nrows];

            for (int y = 0; y < nrows; y++)
            {
                for (int x = 0; x < ncols; x++)
                {
                    data[x, y] = (float)(minuend.GetValue(x, y) - subtrahend.GetValue(x, y));
                }
            }

            return new GeoMap(data, minuend.MapInfo, minuend.Date);
        }

        /// <summary>
        /// Collects distinct non-NaN values in row-major order of first appearance and stops as
        /// soon as maxUniqueValues are found; a limit of 0 or less returns an empty list. Each cell
        /// costs a linear Contains search over the values found so far.
        /// </summary>
        public List<float> GetUniqueValues(string name, int maxUniqueValues)
        {
            List<float> uniqueValues = new List<float>();
            int ncols = map.GetLength(0);
            int nrows = map.GetLength(1);
            for (int y = 0; y < nrows && uniqueValues.Count < maxUniqueValues; y++)
            {
                for (int x = 0; x < ncols && uniqueValues.Count < maxUniqueValues; x++)
                {
                    float val = map.GetValue(x, y);
                    if (!float.IsNaN(val) && !uniqueValues.Contains(val))
                    {
                        uniqueValues.Add(val);
                    }
                }
            }
            return uniqueValues;
        }
    }
}
