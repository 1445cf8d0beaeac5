/*
 * Wraps the native netCDF C library through P/Invoke and builds gridded time-series files on top
 * of it. The writers switch an open file into define mode and declare dimensions, float data
 * variables, a scalar grid-mapping variable, coordinate variables and attributes. They then leave
 * define mode and write values, an order the library requires because it accepts definitions only
 * in define mode and data only outside it. The readers find variables by name or id, size their
 * buffers from dimension lengths, and rebuild the grid origin and dates from the x, y and time
 * variables. flatten and unflatten convert between the in-memory [dim0, dim1, time] arrays and the
 * library's flat order, reversing dimension 1 on the way.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;


namespace JALTAVIK {
	/// <summary>
	/// Holds only the path given to the constructor; every other member is static, and each method
	/// that touches a file passes the integer ncid from nc_open or nc_create to every library call.
	/// </summary>
	class NetCDF {
		/// <summary>
		/// Values match the library's external type codes, starting at 1 for bytes, so they pass to
		/// and from the native calls unchanged; the member order must not change.
		/// </summary>
		public enum nc_type {NC_BYTE=1,NC_CHAR,NC_SHORT,NC_INT,NC_FLOAT,NC_DOUBLE};
		private enum netCDF_limits {NC_MAX_DIMS = 10, 	/* max dimensions per file */
                    NC_MAX_ATTRS = 2000,	/* max global or per variable attributes */
                    NC_MAX_VARS = 2000,	/* max variables per file */
                    NC_MAX_NAME = 128,		/* max length of a name */
                    NC_MAX_VAR_DIMS = NC_MAX_DIMS	/* max per variable dimensions */};
		/// <summary>
		/// Flags are combined with bitwise OR. NC_NOWRITE, NC_CLOBBER and NC_FILL are all zero, so
		/// they are defaults implied by the absence of the other bits and cannot be detected in a
		/// combined value.
		/// </summary>
		public enum cmode {
			NC_NOWRITE = 0,	/* Set read-only access for nc_open(). */
			NC_WRITE = 0x0001,	/* Set read-write access for nc_open(). */
			NC_CLOBBER = 0x0000,		/* Destructively create nc_create() file */
    		NC_NOCLOBBER = 0x0004,	/* Don’t destroy existing file on create: fail if it already exists. */
    		NC_FILL = 0x0000,	/* Argument to nc_set_fill() to clear NC_NOFILL */
    		NC_NOFILL = 0x100,	/* Set fill mode for nc_create() to prevent
                    writing fill values to all vars when var
                    written */
    		NC_LOCK = 0x0400,	/* Unused (most likely wrong) option for file locking */
    		NC_SHARE = 0x0800	/* The sharable-access mode of nc_open(); set synchronous updates */
		};
		/// <summary>
		/// Mirror the library's default fill values, which appear in any cell of a variable that
		/// was never written.
		/// </summary>
		private const byte NC_FILL_BYTE = 255;
		private const char NC_FILL_CHAR = '\0';
		private const short NC_FILL_SHORT = -32767;
		private const int NC_FILL_INT = -2147483647;
		private const float NC_FILL_FLOAT = 9.96921e+36f;
		private const double NC_FILL_DOUBLE = 9.969209968386869e+36;
		/// <summary>
		/// Passing zero as a dimension length to nc_def_dim makes that dimension the unlimited
		/// (record) dimension.
		/// </summary>
		private const int NC_UNLIMITED = 0;
		/// <summary>
		/// Used as the variable id when reading or writing attributes of the file as a whole.
		/// </summary>
		private const int NC_GLOBAL = -1;

		private string fileName;
		// status string
		// The message is the library's own static text, so it is copied and never freed here.
		[DllImport("netcdf.dll", EntryPoint="nc_strerror")]
		private static extern IntPtr nc_strerror_ptr ([MarshalAs(UnmanagedType.I4)]int errorCode);
		/// <summary>
		/// Turns the status code returned by any of the native calls into readable text; zero is
		/// the success code.
		/// </summary>
		public static string nc_strerror (int errorCode) {
			return Marshal.PtrToStringAnsi(nc_strerror_ptr(errorCode));
		}
		// file management
		[DllImport("netcdf.dll")]
		public static extern int nc_create (string path,[MarshalAs(UnmanagedType.I4)] cmode cmode, out int ncid);
		/// <summary>
		/// Returns 0 on success or a library error code that nc_strerror can describe; the ncid it
		/// yields is the handle every later call takes.
		/// </summary>
		[DllImport("netcdf.dll")]
		public static extern int nc_open (string path, [MarshalAs(UnmanagedType.I4)] cmode cmode, out int ncid);
		/// <summary>
		/// nc_redef switches an open file into define mode, where dimensions, variables and
		/// attributes can be added; nc_enddef must follow before any data is written or read.
		/// </summary>
		[DllImport("netcdf.dll")]
		private static extern int nc_redef (int ncid);
		[DllImport("netcdf.dll")]
		private static extern int nc_enddef (int ncid);
		[DllImport("netcdf.dll")]
		private static extern int nc_sync (int ncid);
		[DllImport("netcdf.dll")]
		private static extern int nc_abort (int ncid);
		[DllImport("netcdf.dll")]
		public static extern int nc_close (int ncid);
		// information
		[DllImport("netcdf.dll")]
		private static extern int nc_inq (int ncid, out int numDimensions, out int numVars, out int numAttributes, out int unlimDimId);
		[DllImport("netcdf.dll")]
		private static extern int nc_inq_ndims (int ncid, out int numDimensions);
		[DllImport("netcdf.dll")]
		private static extern int nc_inq_nvars (int ncid, out int numVariables);
		[DllImport("netcdf.dll")]
		private static extern int nc_inq_natts (int ncid, out int numAttributes);
		[DllImport("netcdf.dll")]
		private static extern int nc_inq_unlimdim (int ncid, out int unlimitedDimensionId);
		// dimensions
		[DllImport("netcdf.dll")]
		private static extern int nc_def_dim (int ncid, string name, int length, out int id);
		// The library writes a size_t, which is 8 bytes on 64-bit systems.
		[DllImport("netcdf.dll", EntryPoint="nc_inq_dimlen")]
		private static extern int nc_inq_dimlen_ptr (int ncid, int dimid, out IntPtr dimLength);
		/// <summary>
		/// Narrows the size_t length read through nc_inq_dimlen_ptr to int so callers can size
		/// managed arrays directly; the library status is passed back unchanged.
		/// </summary>
		private static int nc_inq_dimlen (int ncid, int dimid, out int dimLength) {
			IntPtr length;
			int status = nc_inq_dimlen_ptr(ncid, dimid, out length);
			dimLength = (int)length;
			return status;
		}
		[DllImport("netcdf.dll")]
		private static extern int nc_rename_dim (int ncid, int dimid, string name);
		// attributes
		[DllImport("netcdf.dll")]
		public static extern int nc_copy_att (int ncid_in, int varid_in, string name, int ncid_out, int varid_out);
		[DllImport("netcdf.dll")]
		public static extern int nc_put_att_text (int ncid, int varid, string name, int attributeLength, string attribute);
		/// <summary>
		/// The library copies the raw characters into the caller's byte array, which must already
		/// be large enough for the whole attribute.
		/// </summary>
		[DllImport("netcdf.dll")]
		public static extern int nc_get_att_text (int ncid, int varid, string name, byte[] attribute);
		/// <summary>
		/// Reports the attribute length as a size_t count of values (characters for text);
		/// getAttText uses it to size its buffer.
		/// </summary>
		[DllImport("netcdf.dll")]
		private static extern int nc_inq_attlen (int ncid, int varid, string name, out IntPtr length);
		/// <summary>
		/// length counts values, not bytes; type is the type stored in the file, and the library
		/// converts the array's values to it.
		/// </summary>
		[DllImport("netcdf.dll")]
		public static extern int nc_put_att_float (int ncid, int varid, string name, nc_type type, int length, float[] attribute);
		[DllImport("netcdf.dll")]
		public static extern int nc_put_att_double (int ncid, int varid, string name, nc_type type, int length, double[] attribute);

		// variables
		[DllImport("netcdf.dll")]
		public static extern int nc_def_var (int ncid, string name, nc_type dataType, int ndims, int[] dimids, out int varid);
		/// <summary>
		/// The caller allocates name and dimids: the name buffer needs room for a name of up to 128
		/// characters plus its terminator, and dimids one slot per dimension of the variable.
		/// </summary>
		[DllImport("netcdf.dll")]
		public static extern int nc_inq_var (int ncid, int varid, StringBuilder name, out nc_type dataType, out int numDims, int[] dimids, out int numAtts);
		[DllImport("netcdf.dll")]
		public static extern int nc_inq_varid (int ncid, string name, out int varid);
		[DllImport("netcdf.dll")]
		public static extern int nc_inq_varname (int ncid, int varid, StringBuilder name);
		[DllImport("netcdf.dll")]
		public static extern int nc_inq_vartype (int ncid, int varid, out nc_type dataType);
		[DllImport("netcdf.dll")]
		public static extern int nc_inq_varndims (int ncid, int varid, out int numDims);
		/// <summary>
		/// dimids must already have one slot per dimension, as reported by nc_inq_varndims; the ids
		/// come back outermost first.
		/// </summary>
		[DllImport("netcdf.dll")]
		public static extern int nc_inq_vardimid (int ncid, int varid, int[] dimids);
		[DllImport("netcdf.dll")]
		public static extern int nc_inq_varnatts (int ncid, int varid, out int numAttributes);
		[DllImport("netcdf.dll")]
		public static extern int nc_rename_var (int ncid, int varid, string name);
		/// <summary>
		/// The put and get calls move a whole variable at once, so the array must hold exactly the
		/// product of its dimension lengths, with the last dimension varying fastest.
		/// </summary>
		[DllImport("netcdf.dll")]
		public static extern int nc_put_var_int (int ncid, int varid, int[] data);
		[DllImport("netcdf.dll")]
		public static extern int nc_get_var_int (int ncid, int varid, int[] data);
		[DllImport("netcdf.dll")]
		private static extern int nc_put_var_float (int ncid, int varid, float[] data);
		/// <summary>
		/// The library fills the managed buffer in place, so it must be allocated at full size
		/// before the call.
		/// </summary>
		[DllImport("netcdf.dll")]
		private static extern int nc_get_var_float (int ncid, int varid, [MarshalAs(UnmanagedType.LPArray,ArraySubType=UnmanagedType.R4)] float[] data);
		[DllImport("netcdf.dll")]
		public static extern int nc_put_var_double (int ncid, int varid, double[] data);
		[DllImport("netcdf.dll")]
		public static extern int nc_get_var_double (int ncid, int varid, double[] data);

		/// <summary>
		/// Only records the path; no file is opened here.
		/// </summary>
		public NetCDF (string fileName) {
			this.fileName = fileName;
		}

		/// <summary>
		/// Adds every series to an existing file as its own float variable. All of them share one
		/// y/x grid, but each has its own time dimension and time coordinate variable. The file is
		/// opened rather than created, so it must already exist, and it must not yet use any of the
		/// dimension or variable names defined below.
		/// </summary>
		public static void writeTimeSeries (string fileName, List<TimeSeries> series, string grouping) {
			string str;

			int ncid;
			int status = nc_open(fileName, NetCDF.cmode.NC_WRITE, out ncid);
			if (status != 0) {
				throw new Exception("unable to open " + fileName + ": " + nc_strerror(status));
			}
		
			// check map info, number of columns, number of rows
			MapInfo info = series[0].MapInfo;
			// The first series is the reference grid; an empty list throws
			// ArgumentOutOfRangeException here, after the file has been opened.
			int numCols = series[0].NCols;
			int numRows = series[0].NRows;
			for (int i=1; i<series.Count; i++) {
				// MapInfo is compared with Equals and the grid sizes by value; the file is closed
				// before throwing so the handle is released.
				if (!series[i].MapInfo.Equals(info) || series[i].NCols != numCols || series[i].NRows != numRows) {
					nc_close(ncid);
					throw new Exception("map info of series " + i + " does not match");
				}
			}
		
			// nc_open leaves the file in data mode, and the definitions below are accepted only in
			// define mode.
			nc_redef(ncid); // enter define mode
			
			// dimensions
			int[] dimIDs = new int[2 + series.Count]; // time dimensions + (y, x)
			// One time dimension per series comes first, then the two spatial dimensions at the
			// end. With 2 series, dimIDs has 4 slots: time1 at 0, time2 at 1, xDimIndex 2 and
			// yDimIndex 3.
			int xDimIndex = dimIDs.Length-2;
			int yDimIndex = dimIDs.Length-1;
			for (int i=0; i<series.Count; i++) {
				// The names time1, time2, ... keep the per-series dimensions distinct, since
				// dimension names must be unique in a file; each length is that series' map count.
				nc_def_dim(ncid, "time" + (i+1), series[i].NumMaps, out dimIDs[i]);
			}
			// The dimension named y takes the column count and sits at xDimIndex, while x takes
			// the row count at yDimIndex; the y and x coordinate variables below use the same
			// pairing, so their lengths agree with these dimensions.
			nc_def_dim(ncid, "y", numCols, out dimIDs[xDimIndex]);
			nc_def_dim(ncid, "x", numRows, out dimIDs[yDimIndex]);
			
			// define variable
			int[] varIDs = new int[series.Count];
			for (int i=0; i<series.Count; i++) {
				// Time is outermost, so it varies slowest in file order; this matches flatten,
				// which walks time outermost and array dimension 0 innermost.
				int[] dimID = new int[]{dimIDs[i],dimIDs[xDimIndex],dimIDs[yDimIndex]};
				// Series names become variable names, so they must differ from each other and from
				// the time, x, y and transverse_mercator names used here.
				nc_def_var(ncid, series[i].Name, NetCDF.nc_type.NC_FLOAT, 3, dimID, out varIDs[i]);
			}
			
			// variable attributes
			for (int i=0; i<series.Count; i++) {
				str = series[i].Name;
				nc_put_att_text(ncid, varIDs[i], "long_name", str.Length, str);
				// This string is only in EDEN NetCDF files
				str = "PROJCS[\"NAD_1983_UTM_Zone_17N\",GEOGCS[\"GCS_North_American_1983\",DATUM[\"D_North_American_1983\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",-81.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
				nc_put_att_text(ncid, varIDs[i], "esri_pe_string", str.Length, str);
				// coordinates and grid_mapping refer by name to the x, y and transverse_mercator
				// variables defined further down; renaming any of those means changing these
				// values too.
				str = "x y";
				nc_put_att_text(ncid, varIDs[i], "coordinates", str.Length, str);
				str = "transverse_mercator";
				nc_put_att_text(ncid, varIDs[i], "grid_mapping", str.Length, str);
				str = series[i].Units;
				nc_put_att_text(ncid, varIDs[i], "units", str.Length, str);
			}

			// transverse mercator projection
			int[] projMapDim = new int[1];
			int projMapID;
			// With ndims 0 the variable is a scalar and projMapDim is not consulted; no value is
			// written to it, so only its attributes carry information.
			nc_def_var(ncid, "transverse_mercator", NetCDF.nc_type.NC_INT, 0, projMapDim, out projMapID);
			str = "transverse_mercator";
			nc_put_att_text(ncid, projMapID, "grid_mapping_name", str.Length, str);
			// Each numeric attribute is a one-element array, so the length passed is 1.
			double[] p0 = new double[] {-81d};
			nc_put_att_double(ncid, projMapID, "longitude_of_central_meridian", nc_type.NC_DOUBLE, p0.Length, p0);
			double[] p1 = new double[] {0d};
			nc_put_att_double(ncid, projMapID, "latitude_of_projection_origin", nc_type.NC_DOUBLE, p1.Length, p1);
			double[] p2 = new double[] {0.9996d};
			nc_put_att_double(ncid, projMapID, "scale_factor_at_central_meridian", nc_type.NC_DOUBLE, p2.Length, p2);
			double[] p3 = new double[] {500000d};
			nc_put_att_double(ncid, projMapID, "false_easting", nc_type.NC_DOUBLE, p3.Length, p3);
			double[] p4 = new double[] {0d};
			nc_put_att_double(ncid, projMapID, "false_northing", nc_type.NC_DOUBLE, p4.Length, p4);

			// model timesteps
			int[] timeID = new int[series.Count];
			for (int i=0; i<series.Count; i++) {
				int[] timeDimID = new int[]{dimIDs[i]};
				// Giving each time variable the same name as its dimension makes it that
				// dimension's coordinate variable.
				nc_def_var(ncid, "time"+(i+1), NetCDF.nc_type.NC_INT, 1, timeDimID, out timeID[i]);
				str = "model timestep for time series " + series[i].Name;
				nc_put_att_text(ncid, timeID[i], "long_name", str.Length, str);
				// For a start of 7 March 2005 this gives "days since 2005-03-07T12:00:00Z";
				// getDates parses exactly this shape, so the two must stay in step.
				str = "days since " + series[i].StartDate.Year + "-" + Date.pad(series[i].StartDate.Month,2) + "-" + Date.pad(series[i].StartDate.Day,2) + "T12:00:00Z";
				nc_put_att_text(ncid, timeID[i], "units", str.Length, str);
			}

			// y variable
			int[] yVarDimID = new int[]{dimIDs[xDimIndex]};
			int yVarID;
			nc_def_var(ncid, "y", NetCDF.nc_type.NC_DOUBLE, 1, yVarDimID, out yVarID);
			str = "y coordinate of projection";
			nc_put_att_text(ncid, yVarID, "long_name", str.Length, str);
			str = "projection_y_coordinate";
			nc_put_att_text(ncid, yVarID, "standard_name", str.Length, str);
			str = "m";
			nc_put_att_text(ncid, yVarID, "units", str.Length, str);

			// x variable
			int[] xVarDimID = new int[]{dimIDs[yDimIndex]};
			int xVarID;
			nc_def_var(ncid, "x", NetCDF.nc_type.NC_DOUBLE, 1, xVarDimID, out xVarID);
			str = "x coordinate of projection";
			nc_put_att_text(ncid, xVarID, "long_name", str.Length, str);
			str = "projection_x_coordinate";
			nc_put_att_text(ncid, xVarID, "standard_name", str.Length, str);
			str = "m";
			nc_put_att_text(ncid, xVarID, "units", str.Length, str);

			// global attributes
			str = "CF-1.0";
			// NC_GLOBAL attaches these attributes to the file itself rather than to a
			// variable.
			nc_put_att_text(ncid, NC_GLOBAL, "Conventions", str.Length, str);
			str = "JALTAVIK NetCDF writer";
			nc_put_att_text(ncid, NC_GLOBAL, "Source_Software", str.Length, str);

			// exit define mode
			nc_enddef(ncid);

			// variables
   		   // write timestep variable
            for (int i = 0; i < series.Count; i++) {
                // Each entry is dates[j].distance(dates[0]), the offset of map j from the first
                // map named in the units attribute; getDates turns these numbers back into dates
                // by stepping once per unit. getDates() must return at least NumMaps dates.
                int[] timeData = new int[series[i].NumMaps];
                List<Date> dates = series[i].getDates();
                for (int j = 0; j < timeData.Length; j++) {
                    timeData[j] = dates[j].distance(dates[0]);
                }
				nc_put_var_int(ncid, timeID[i], timeData);
			}
			// write y variable
			double[] yData = new double[numCols];
			// The values are cell centres: the first lies half a cell past the corner and each
			// next one a full cell further. With Ycorner 1000 and CellSize 400 they are 1200,
			// 1600, 2000, ...; getMapInfo reverses this by subtracting half the spacing from the
			// first value.
			yData[0] = info.Ycorner + (info.CellSize)/2d;
			for (int i=1; i<yData.Length; i++) {
				yData[i] = yData[i-1] + info.CellSize;
			}
			nc_put_var_double(ncid, yVarID, yData);
			// write x variable
			double[] xData = new double[numRows];
			// Same centre rule for x, over numRows values, starting from Xcorner.
			xData[0] = info.Xcorner + (info.CellSize)/2d;
			for (int i=1; i<xData.Length; i++) {
				xData[i] = xData[i-1] + info.CellSize;
			}
			nc_put_var_double(ncid, xVarID, xData);
			// var
            for (int i = 0; i < series.Count; i++) {
				// flatten puts time outermost and reverses dimension 1, matching the (time, y, x)
				// order the variable was defined with.
				float[,,] mat = series[i].getMapArray();
				nc_put_var_float(ncid, varIDs[i], flatten(mat));
			}
			
			// Closing writes out any buffered data and releases the handle.
			nc_close(ncid);
		}
		
		/// <summary>
		/// Reads back every three-dimensional float variable as a TimeSeries, paired with map info
		/// from the file's x/y variables and dates from its variable named time. Variable ids run
		/// from 0 to the count minus one, and non-float variables are skipped. Float variables of
		/// other ranks are still read and then dropped, and map info and dates are looked up for
		/// each one, so a file without x, y or time fails even then. grouping is always set to an
		/// empty string.
		/// </summary>
		public static List<TimeSeries> GetTimeSeries(string file, out string grouping) {
			List<TimeSeries> listSeries = new List<TimeSeries>();

			int ncid;
			nc_open(file, NetCDF.cmode.NC_NOWRITE, out ncid);

			int numVars;
			nc_inq_nvars(ncid, out numVars);
			for (int varID=0; varID<numVars; varID++) {
				nc_type type;
				nc_inq_vartype(ncid, varID, out type);
				if (type == NetCDF.nc_type.NC_FLOAT) {
					int numDims;
					nc_inq_varndims(ncid, varID, out numDims);
					// get array of dimension IDs
					int[] dimIDs = new int[numDims];
					nc_inq_vardimid(ncid, varID, dimIDs);
					// get variable name
					StringBuilder name = new StringBuilder(200);
					// The 200-character buffer exceeds the 128-character name limit plus
					// terminator.
					nc_inq_varname(ncid, varID, name);
					// get dimension sizes and compute total number of elements
					int[] dimSizes = new int[numDims];
					for (int i=0; i<numDims; i++) {
						// Lengths come back in the variable's dimension order, outermost first.
						nc_inq_dimlen(ncid, dimIDs[i], out dimSizes[i]);
					}
					// checked makes an element count above int.MaxValue throw OverflowException
					// instead of wrapping to a wrong array size; a zero-length dimension gives 0
					// elements.
					int numElements = 1;
					for (int i=0; i<numDims; i++) {
						numElements = checked(numElements * dimSizes[i]);
					}
					// get data array
					float[] data = new float[numElements];
					nc_get_var_float(ncid,varID,data);
					// get MapInfo and Dates; the file is closed if either is missing
					MapInfo info;
					List<Date> dates;
					try {
						info = NetCDF.getMapInfo(ncid);
						dates = NetCDF.getDates(ncid);
					} catch {
						// The bare throw rethrows the original exception with its stack trace once
						// the handle is closed.
						nc_close(ncid);
						throw;
					}
					// should we use this variable?. check for 3 dimensions
					if (numDims == 3) {
						// File order (time, middle, innermost) becomes an array indexed
						// [innermost, middle, time] with the middle index reversed; for dimension
						// lengths (5, 3, 4) the result is float[4, 3, 5].
						float[,,] dataArray = unflatten(data,dimSizes[2],dimSizes[1]);
						TimeSeries series = new TimeSeries(dataArray, name.ToString(), info, dates);
						listSeries.Add(series);
					} else {
						continue;
					}
				}
			}
			
			// Reached only when map info and dates were found for every float variable; on failure
			// the catch above has already closed the file.
			nc_close(ncid);
			
			grouping = "";

			return listSeries;
		}

		/// <summary>
		/// Adds one float variable with its own time, y and x dimensions to a file the caller
		/// opened for writing, and the caller also closes it. dates needs at least as many entries
		/// as the time length. The grid coordinates are fixed constants rather than values from any
		/// MapInfo, and the status of leaving define mode and of the data write is printed to the
		/// console.
		/// </summary>
		public static void writeVariable (int ncid, string name, float[,,] array3d, List<Date> dates) {
			string str;

			nc_redef(ncid); // enter define mode
			
			// dimensions
			int[] dimID = new int[3];
			// Lengths come from the array: time from index 2, y from index 1 and x from index 0,
			// the order flatten writes in.
			nc_def_dim(ncid, "time", array3d.GetLength(2), out dimID[0]);
			nc_def_dim(ncid, "y", array3d.GetLength(1), out dimID[1]);
			nc_def_dim(ncid, "x", array3d.GetLength(0), out dimID[2]);
			
			// define variable
			int varID;
			nc_def_var(ncid, name, NetCDF.nc_type.NC_FLOAT, 3, dimID, out varID);
			
			str = "stage";
			nc_put_att_text(ncid, varID, "long_name", str.Length, str);
			// This string is only in EDEN NetCDF files
			str = "PROJCS[\"NAD_1983_UTM_Zone_17N\",GEOGCS[\"GCS_North_American_1983\",DATUM[\"D_North_American_1983\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",-81.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
			nc_put_att_text(ncid, varID, "esri_pe_string", str.Length, str);
			str = "x y";
			nc_put_att_text(ncid, varID, "coordinates", str.Length, str);
			str = "transverse_mercator";
			nc_put_att_text(ncid, varID, "grid_mapping", str.Length, str);
			str = "cm";
			nc_put_att_text(ncid, varID, "units", str.Length, str);

			// transverse mercator projection
			int[] projMapDim = new int[1];
			int varid;
			// Scalar grid-mapping variable, as in writeTimeSeries; only its attributes are set.
			nc_def_var(ncid, "transverse_mercator", NetCDF.nc_type.NC_INT, 0, projMapDim, out varid);
			str = "transverse_mercator";
			nc_put_att_text(ncid, varid, "grid_mapping_name", str.Length, str);
			double[] p0 = new double[] {-81d};
			nc_put_att_double(ncid, varid, "longitude_of_central_meridian", nc_type.NC_DOUBLE, p0.Length, p0);
			double[] p1 = new double[] {0d};
			nc_put_att_double(ncid, varid, "latitude_of_projection_origin", nc_type.NC_DOUBLE, p1.Length, p1);
			double[] p2 = new double[] {0.9996d};
			nc_put_att_double(ncid, varid, "scale_factor_at_central_meridian", nc_type.NC_DOUBLE, p2.Length, p2);
			double[] p3 = new double[] {500000d};
			nc_put_att_double(ncid, varid, "false_easting", nc_type.NC_DOUBLE, p3.Length, p3);
			double[] p4 = new double[] {0d};
			nc_put_att_double(ncid, varid, "false_northing", nc_type.NC_DOUBLE, p4.Length, p4);

			// model timestep
			int[] timeDimID = new int[]{dimID[0]};
			int timeID;
			nc_def_var(ncid, "time", NetCDF.nc_type.NC_INT, 1, timeDimID, out timeID);
			str = "model timestep";
			nc_put_att_text(ncid, timeID, "long_name", str.Length, str);
			// Needs at least one date, and produces the same "days since" shape that getDates
			// parses.
			str = "days since " + dates[0].Year + "-" + Date.pad(dates[0].Month,2) + "-" + Date.pad(dates[0].Day,2) + "T12:00:00Z";
			nc_put_att_text(ncid, timeID, "units", str.Length, str);

			// y variable
			int[] yVarDimID = new int[]{dimID[1]};
			int yVarID;
			nc_def_var(ncid, "y", NetCDF.nc_type.NC_DOUBLE, 1, yVarDimID, out yVarID);
			str = "y coordinate of projection";
			nc_put_att_text(ncid, yVarID, "long_name", str.Length, str);
			str = "projection_y_coordinate";
			nc_put_att_text(ncid, yVarID, "standard_name", str.Length, str);
			str = "m";
			nc_put_att_text(ncid, yVarID, "units", str.Length, str);

			// x variable
			int[] xVarDimID = new int[]{dimID[2]};
			int xVarID;
			nc_def_var(ncid, "x", NetCDF.nc_type.NC_DOUBLE, 1, xVarDimID, out xVarID);
			str = "x coordinate of projection";
			nc_put_att_text(ncid, xVarID, "long_name", str.Length, str);
			str = "projection_x_coordinate";
			nc_put_att_text(ncid, xVarID, "standard_name", str.Length, str);
			str = "m";
			nc_put_att_text(ncid, xVarID, "units", str.Length, str);

			// global attributes
			str = "CF-1.0";
			nc_put_att_text(ncid, NC_GLOBAL, "Conventions", str.Length, str);
			str = "JALTAVIK NetCDF writer";
			nc_put_att_text(ncid, NC_GLOBAL, "Source_Software", str.Length, str);

			// exit define mode
			Console.WriteLine(NetCDF.nc_strerror(nc_enddef(ncid)));

		   // write timestep variable
			int[] timeData = new int[array3d.GetLength(2)];
			// Offsets are taken relative to dates[0], the date written into the units attribute
			// just above.
			for (int i=0; i<timeData.Length; i++) {
				timeData[i] = dates[i].distance(dates[0]);
			}
			nc_put_var_int(ncid, timeID, timeData);
			// write y variable
			double[] yData = new double[array3d.GetLength(1)];
			// y starts at the fixed value 2790200 and steps by 400 whatever the array holds;
			// getMapInfo would read back a cell size of 400 and a corner half a cell before the
			// first value.
			yData[0] = 2790200;
			for (int i=1; i<yData.Length; i++) {
				yData[i] = yData[i-1] + 400;
			}
			nc_put_var_double(ncid, yVarID, yData);
			// write x variable
			double[] xData = new double[array3d.GetLength(0)];
			xData[0] = 463400;
			for (int i=1; i<xData.Length; i++) {
				xData[i] = xData[i-1] + 400;
			}
			nc_put_var_double(ncid, xVarID, xData);
			
			// var
			Console.WriteLine(NetCDF.nc_strerror(nc_put_var_float(ncid, varID, flatten(array3d))));		
		}
		
		/// <summary>
		/// Two-dimensional counterpart of writeVariable, with the same projection, coordinate and
		/// global attributes and the same fixed grid constants, but no time dimension or variable.
		/// The array is indexed [x, y]; the caller must have the file open for writing and closes
		/// it afterwards.
		/// </summary>
		public static void writeVariableNoTime (int ncid, string name, float[,] array2d) {
			string str;

			nc_redef(ncid);
			
			// dimensions
			int[] dimID = new int[2];
			// y takes the array's second length and x its first, matching the row-reversed,
			// index-0-fastest order of the 2-D flatten.
			nc_def_dim(ncid, "y", array2d.GetLength(1), out dimID[0]);
			nc_def_dim(ncid, "x", array2d.GetLength(0), out dimID[1]);
			
			// define variable
			int varID;
			nc_def_var(ncid, name, NetCDF.nc_type.NC_FLOAT, 2, dimID, out varID);
			
			str = "Everglades Depth Estimation Network (EDEN) Digital Elevation Model";
			nc_put_att_text(ncid, varID, "long_name", str.Length, str);
			// This string is only in EDEN NetCDF files
			str = "PROJCS[\"NAD_1983_UTM_Zone_17N\",GEOGCS[\"GCS_North_American_1983\",DATUM[\"D_North_American_1983\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",-81.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
			nc_put_att_text(ncid, varID, "esri_pe_string", str.Length, str);
			str = "x y";
			nc_put_att_text(ncid, varID, "coordinates", str.Length, str);
			str = "transverse_mercator";
			nc_put_att_text(ncid, varID, "grid_mapping", str.Length, str);
			str = "cm";
			nc_put_att_text(ncid, varID, "units", str.Length, str);

			// transverse mercator projection
			int[] projMapDim = new int[1];
			int varid;
			nc_def_var(ncid, "transverse_mercator", NetCDF.nc_type.NC_INT, 0, projMapDim, out varid);
			str = "transverse_mercator";
			nc_put_att_text(ncid, varid, "grid_mapping_name", str.Length, str);
			double[] p0 = new double[] {-81d};
			nc_put_att_double(ncid, varid, "longitude_of_central_meridian", nc_type.NC_DOUBLE, p0.Length, p0);
			double[] p1 = new double[] {0d};
			nc_put_att_double(ncid, varid, "latitude_of_projection_origin", nc_type.NC_DOUBLE, p1.Length, p1);
			double[] p2 = new double[] {0.9996d};
			nc_put_att_double(ncid, varid, "scale_factor_at_central_meridian", nc_type.NC_DOUBLE, p2.Length, p2);
			double[] p3 = new double[] {500000d};
			nc_put_att_double(ncid, varid, "false_easting", nc_type.NC_DOUBLE, p3.Length, p3);
			double[] p4 = new double[] {0d};
			nc_put_att_double(ncid, varid, "false_northing", nc_type.NC_DOUBLE, p4.Length, p4);

			// y variable
			int[] yVarDimID = new int[]{dimID[0]};
			int yVarID;
			nc_def_var(ncid, "y", NetCDF.nc_type.NC_DOUBLE, 1, yVarDimID, out yVarID);
			str = "y coordinate of projection";
			nc_put_att_text(ncid, yVarID, "long_name", str.Length, str);
			str = "projection_y_coordinate";
			nc_put_att_text(ncid, yVarID, "standard_name", str.Length, str);
			str = "m";
			nc_put_att_text(ncid, yVarID, "units", str.Length, str);

			// x variable
			int[] xVarDimID = new int[]{dimID[1]};
			int xVarID;
			nc_def_var(ncid, "x", NetCDF.nc_type.NC_DOUBLE, 1, xVarDimID, out xVarID);
			str = "x coordinate of projection";
			nc_put_att_text(ncid, xVarID, "long_name", str.Length, str);
			str = "projection_x_coordinate";
			nc_put_att_text(ncid, xVarID, "standard_name", str.Length, str);
			str = "m";
			nc_put_att_text(ncid, xVarID, "units", str.Length, str);

			// global attributes
			str = "CF-1.0";
			nc_put_att_text(ncid, NC_GLOBAL, "Conventions", str.Length, str);
			str = "JALTAVIK NetCDF writer";
			nc_put_att_text(ncid, NC_GLOBAL, "Source_Software", str.Length, str);

			// exit define mode
			Console.WriteLine(NetCDF.nc_strerror(nc_enddef(ncid)));

			// write y variable
			double[] yData = new double[array2d.GetLength(1)];
			yData[0] = 2790200;
			for (int i=1; i<yData.Length; i++) {
				yData[i] = yData[i-1] + 400;
			}
			nc_put_var_double(ncid, yVarID, yData);
			// write x variable
			double[] xData = new double[array2d.GetLength(0)];
			xData[0] = 463400;
			for (int i=1; i<xData.Length; i++) {
				xData[i] = xData[i-1] + 400;
			}
			nc_put_var_double(ncid, xVarID, xData);
			
			// var
			Console.WriteLine(NetCDF.nc_strerror(nc_put_var_float(ncid, varID, flatten(array2d))));		
		}

		/// <summary>
		/// Rebuilds the grid origin and cell size from the 1-D coordinate variables, which hold
		/// cell centres. The cell size comes from the first two x values only, so both axes share
		/// it and x needs at least two values. For x = 150, 250, ... and y = 550, ... the result is
		/// cell size 100, x corner 100 and y corner 500.
		/// </summary>
		public static MapInfo getMapInfo (int ncid) {
			int xVarID;
			// The upper-case name is tried first; && asks for the lower-case name only when that
			// lookup fails, and the exception is thrown only when both fail.
			if (nc_inq_varid(ncid,"X",out xVarID) != 0 && nc_inq_varid(ncid,"x",out xVarID) != 0) {
				throw new Exception("unable to find x variable, ncid: " + ncid);
			}
			int yVarID;
			if (nc_inq_varid(ncid,"Y",out yVarID) != 0 && nc_inq_varid(ncid,"y",out yVarID) != 0) {
				throw new Exception("unable to find y variable, ncid: " + ncid);
			}
			
			// get ids of dimensions associated with x and y variables
			int xNumDims;
			nc_inq_varndims(ncid, xVarID, out xNumDims);
			if (xNumDims != 1) {
				throw new Exception("x variable must have 1 dimension, ncid: " + ncid);
			}
			int yNumDims;
			nc_inq_varndims(ncid, yVarID, out yNumDims);
			if (yNumDims != 1) {
				throw new Exception("y variable must have 1 dimension, ncid: " + ncid);
			}
			// One slot each is enough because the rank was checked to be 1 just above.
			int[] xDim = new int[1];
			int[] yDim = new int[1];
			nc_inq_vardimid(ncid,xVarID,xDim);
			nc_inq_vardimid(ncid,yVarID,yDim);
			
			// get x and y dimension lengths
			int xLength;
			nc_inq_dimlen(ncid,xDim[0],out xLength);
			int yLength;
			nc_inq_dimlen(ncid,yDim[0],out yLength);
			
			// get x and y values
			double[] x = new double[xLength];
			double[] y = new double[yLength];
			nc_get_var_double(ncid, xVarID, x);
			nc_get_var_double(ncid, yVarID, y);
			
			// get X and Y map dim
			double cellSize = x[1] - x[0];
			double xCorner = x[0] - cellSize/2d;
			double yCorner = y[0] - cellSize/2d;
			
			return new MapInfo(xCorner, yCorner, cellSize);
		}
		
		/// <summary>
		/// Reads the variable named time and turns each of its integer values into a Date by
		/// stepping that many times from the base date parsed from its units attribute. Throws if
		/// the variable is missing or not one-dimensional.
		/// </summary>
		public static List<Date> getDates (int ncid) {
			List<Date> dates = new List<Date>();
			
			int timeVarID;
			if (nc_inq_varid(ncid,"time",out timeVarID) != 0) {
				throw new Exception("unable to find time variable, ncid:" + ncid);
			}
			
			int timeNumDims;
			nc_inq_varndims(ncid, timeVarID, out timeNumDims);
			if (timeNumDims != 1) {
				throw new Exception("time variable must have 1 dimension, ncid:" + ncid);
			}
			int[] timeDim = new int[1];
			nc_inq_vardimid(ncid,timeVarID,timeDim);
			
			int timeLength;
			nc_inq_dimlen(ncid,timeDim[0],out timeLength);
			
			int[] times = new int[timeLength];
			nc_get_var_int(ncid, timeVarID, times);
			
			// getAttText sizes its buffer from the attribute length and strips the trailing zero
			// bytes.
			string str = getAttText(ncid, timeVarID, "units");
			char[] separator = new char[]{' ','-'};
			string[] array = str.Split(separator);
			// Splitting "days since 2005-03-07T12:00:00Z" on spaces and hyphens gives days, since,
			// 2005, 03 and 07T12:00:00Z, so parts 2 to 4 supply year, month and the first two
			// characters of the day. Another layout, such as a doubled space, throws
			// FormatException or IndexOutOfRangeException.
			Date first = new Date(int.Parse(array[2]),int.Parse(array[3]),int.Parse(array[4].Substring(0,2)));
			foreach (int time in times) {
				Date date = first;
				int t = 0;
				// Walks one Date at a time toward the stored value: 3 means three next() calls, -2
				// means two previous() calls and 0 keeps the base date, so the cost grows with
				// each value's magnitude.
				while (t != time) {
					if (t < time) {
						date = date.next();
						t++;
					} else {
						date = date.previous();
						t--;
					}
				}
				dates.Add(date);
			}

			return dates;
		}
		
		/// <summary>
		/// Same conversion as the overload above, but for a caller-supplied variable id, so the
		/// time variable need not be named time; its units attribute must still have the "days
		/// since" shape.
		/// </summary>
		public static List<Date> getDates (int ncid, int varid) {
			List<Date> dates = new List<Date>();
			
			int timeNumDims;
			nc_inq_varndims(ncid, varid, out timeNumDims);
			if (timeNumDims != 1) {
				throw new Exception("time variable must have 1 dimension, ncid:" + ncid);
			}
			int[] timeDim = new int[1];
			nc_inq_vardimid(ncid, varid, timeDim);
			
			int timeLength;
			nc_inq_dimlen(ncid,timeDim[0],out timeLength);
			
			int[] times = new int[timeLength];
			nc_get_var_int(ncid, varid, times);
			
			string str = getAttText(ncid, varid, "units");
			char[] separator = new char[]{' ','-'};
			string[] array = str.Split(separator);
			Date first = new Date(int.Parse(array[2]),int.Parse(array[3]),int.Parse(array[4].Substring(0,2)));
			foreach (int time in times) {
				Date date = first;
				int t = 0;
				while (t != time) {
					if (t < time) {
						date = date.next();
						t++;
					} else {
						date = date.previous();
						t--;
					}
				}
				dates.Add(date);
			}
			
			return dates;
		}
		
		/// <summary>
		/// Finds a variable by name and requires it to be three-dimensional float, throwing
		/// ArgumentException otherwise. The result is indexed [innermost, middle, outermost] with
		/// the middle index reversed, the inverse of flatten, so it has the layout writeVariable
		/// takes.
		/// </summary>
		public static float[,,] readVariable3D (int ncid, string name) {
			// variable id
			int varID;
			if (nc_inq_varid(ncid, name, out varID) != 0) {
				throw new System.ArgumentException("unable to find variable " + name);
			}
			
			// number of dimensions
			int numDims;
			nc_inq_varndims(ncid, varID, out numDims);
			if (numDims != 3) {
				throw new System.ArgumentException("number of dimensions must be 3");
			}
			
			// get variable type
			nc_type type;
			nc_inq_vartype(ncid, varID, out type);
			if (type != NetCDF.nc_type.NC_FLOAT) {
				throw new System.ArgumentException("type must be float");
			}
			
			// get array of dimension IDs
			int[] dimIDs = new int[numDims];
			nc_inq_vardimid(ncid,varID,dimIDs);
			
			//get dimension sizes and compute total number of elements
			int[] dimSizes = new int[numDims];
			for (int i=0; i<numDims; i++) {
				nc_inq_dimlen(ncid, dimIDs[i], out dimSizes[i]);
			}
			
			// get data array
			float[] data = new float[checked(dimSizes[0] * dimSizes[1] * dimSizes[2])];
			nc_get_var_float(ncid,varID,data);
			
			// dimSizes[2], the fastest-varying file dimension, becomes array dimension 0.
			return unflatten(data, dimSizes[2], dimSizes[1]);
		}

		/// <summary>
		/// Two-dimensional counterpart: file dimensions (rows, columns) become float[columns, rows]
		/// with the row index reversed, the layout writeVariableNoTime takes.
		/// </summary>
		public static float[,] readVariable2D (int ncid, string name) {
			// variable id
			int varID;
			if (nc_inq_varid(ncid, name, out varID) != 0) {
				throw new System.ArgumentException("unable to find variable " + name);
			}
			
			// number of dimensions
			int numDims;
			nc_inq_varndims(ncid, varID, out numDims);
			if (numDims != 2) {
				throw new System.ArgumentException("number of dimensions must be 2");
			}
			
			// get variable type
			nc_type type;
			nc_inq_vartype(ncid, varID, out type);
			if (type != NetCDF.nc_type.NC_FLOAT) {
				throw new System.ArgumentException("type must be float");
			}
			
			// get array of dimension IDs
			int[] dimIDs = new int[numDims];
			nc_inq_vardimid(ncid,varID,dimIDs);
			
			//get dimension sizes and compute total number of elements
			int[] dimSizes = new int[numDims];
			for (int i=0; i<numDims; i++) {
				nc_inq_dimlen(ncid, dimIDs[i], out dimSizes[i]);
			}
			
			// get data array
			float[] data = new float[checked(dimSizes[0] * dimSizes[1])];
			nc_get_var_float(ncid, varID, data);
			
			return unflatten(data, dimSizes[1]);
		}

		/// <summary>
		/// Writes the array in file order: time outermost, then dimension 1 from last to first,
		/// then dimension 0 fastest. For a 2 x 2 x 1 array a the vector is a[0,1,0], a[1,1,0],
		/// a[0,0,0], a[1,0,0], and the result always has array3d.Length elements.
		/// </summary>
		public static float[] flatten (float[,,] array3d) {
			float[] vector = new float[array3d.Length];
			int l = array3d.GetLength(2);
			int m = array3d.GetLength(1);
			int n = array3d.GetLength(0);
			int j = 0;
			for (int k=0; k<l; k++) {
				for (int i=0; i<m; i++) {
					for (int h=0; h<n; h++) {
						// m-1-i walks dimension 1 backwards, so its last index in memory becomes
						// the first row in the file.
						vector[j] = array3d[h,m-1-i,k];
						j++;
					}
				}
			}
			return vector;
		}
		
		/// <summary>
		/// Same ordering for two dimensions: dimension 1 from last to first, dimension 0 fastest.
		/// </summary>
		public static float[] flatten (float[,] array2d) {
			float[] vector = new float[array2d.Length];
			int m = array2d.GetLength(1);
			int n = array2d.GetLength(0);
			int j = 0;
			for (int i=0; i<m; i++) {
				for (int h=0; h<n; h++) {
					vector[j] = array2d[h,m-1-i];
					j++;
				}
			}
			return vector;
		}
		
		/// <summary>
		/// Inverse of the 3-D flatten: dim0size is the fastest-varying length, dim1size the next,
		/// and the time length is whatever remains. 12 values with sizes 2 and 3 give float[2, 3,
		/// 2]. A length not divisible by dim0size*dim1size throws ArgumentException, and a zero
		/// size makes the divisibility test throw DivideByZeroException.
		/// </summary>
		private static float[,,] unflatten (float[] array1d, int dim0size, int dim1size) {
			if (array1d.Length % (dim0size*dim1size) != 0) {
				throw new ArgumentException("dim0size and dim1size specified would result in an incomplete dimension");
			}
			int v = array1d.Length / (dim0size * dim1size);
			float[,,] array = new float[dim0size,dim1size,v];
			int l = array.GetLength(2);
			int m = array.GetLength(1);
			int n = array.GetLength(0);
			int j = 0;
			for (int k=0; k<l; k++) {
				for (int i=0; i<m; i++) {
					for (int h=0; h<n; h++) {
						array[h,m-1-i,k] = array1d[j];
						j++;
					}
				}
			}
			return array;
		}
		
		/// <summary>
		/// Inverse of the 2-D flatten, indexing the source as i*n+h instead of keeping a running
		/// counter. 6 values with dim0size 3 give float[3, 2], and the first three values fill
		/// index 1 of the second dimension.
		/// </summary>
		private static float[,] unflatten (float[] array1d, int dim0size) {
			if (array1d.Length % dim0size != 0) {
				throw new ArgumentException("dim0size specified would result in an incomplete dimension");
			}
			int v = array1d.Length / dim0size;
			float[,] array = new float[dim0size,v];
			int m = array.GetLength(1);
			int n = array.GetLength(0);
			for (int i=0; i<m; i++) {
				for (int h=0; h<n; h++) {
					array[h,m-i-1] = array1d[i*n+h];
				}
			}
			return array;
		}
		
		/// <summary>
		/// Reads a text attribute into a zero-filled byte buffer of at least 200 bytes, enlarged to
		/// the attribute length plus one when that length can be queried. It then decodes the
		/// buffer as UTF-8 and drops the unused trailing zero bytes.
		/// </summary>
		private static string getAttText (int ncid, int varid, string name) {
			int capacity = 200;
			IntPtr length;
			if (nc_inq_attlen(ncid, varid, name, out length) == 0) {
				// checked makes a length too large for int throw OverflowException rather than
				// yield a negative or too-small capacity.
				capacity = Math.Max(capacity, checked((int)length.ToInt64() + 1));
			}
			// Read into bytes: under Mono a StringBuilder buffer sometimes comes back empty, and the
			// library writes the text without a terminator.
			byte[] s = new byte[capacity];
			nc_get_att_text(ncid, varid, name, s);
			return Encoding.UTF8.GetString(s).TrimEnd('\0');
		}
		
		/// <summary>
		/// The first call into any import loads netcdf.dll, and a missing library or entry point
		/// makes the runtime throw, which is reported as false; status 0 is simply a harmless code
		/// to look up.
		/// </summary>
		public static bool CheckDll () {
			try {
				nc_strerror(0);
				return true;
			} catch (Exception) {
				return false;
			}
		}
		
		/// <summary>
		/// Visits every variable id from 0, compares names ignoring case and returns on the first
		/// match; a file with no variables gives false.
		/// </summary>
		public static bool CheckVariable (int ncid, string variableName) {
			int numVars;
			nc_inq_nvars(ncid, out numVars);
			StringBuilder str = new StringBuilder(200);
			for (int i=0; i<numVars; i++) {
				// The one StringBuilder is reused, and each call overwrites its content with the
				// next variable's name.
				nc_inq_varname(ncid, i, str);
				if (str.ToString().Equals(variableName, StringComparison.OrdinalIgnoreCase)) {
					return true;
				}
			}
			return false;
		}
	}
}
