using System;
using System.Collections.Generic;
using System.IO;

namespace JALTAVIK {
   /// <summary>
   /// Dated GeoMaps that share one MapInfo and grid size, kept sorted by maps.Sort().
   /// </summary>
   class TimeSeries {
       public enum TsType { SINGLE_MAP, TRUE_TIME_SERIES };
      private List<GeoMap> maps;
      private MapInfo mapInfo;
      private int nCols;
      private int nRows;
      private string name;
      private string units;
      private TsType type;

      public TimeSeries() {}

      public TimeSeries(string name) {
         this.name = name;
         maps = new List<GeoMap>();
         type = TsType.TRUE_TIME_SERIES;
      }

      /// <summary>
      /// Loads every file in the folder that parses as a dated GeoMap. The first valid map fixes
      /// the grid, and any later file that does not match it is skipped silently. Throws if nothing
      /// loads.
      /// </summary>
      public TimeSeries(string folder, string name) {
         this.name = name;
         maps = new List<GeoMap>();
         string[] mapFiles = Directory.GetFiles(folder);
         GeoMap mapIter;
         for (int i = 0; i < mapFiles.Length; i++) {
            try {
               mapIter = new GeoMap(mapFiles[i]);
               if (maps.Count == 0) {
                  if(mapIter.Date != null && !mapIter.Date.Equals(Date.NOT_A_DATE)) {
                     maps.Add(mapIter);
                     mapInfo = mapIter.MapInfo;
                     nCols = mapIter.NCols;
                     nRows = mapIter.NRows;
                  }
               }
               else if (mapIter.Date != null && !mapIter.Date.Equals(Date.NOT_A_DATE) && mapIter.MapInfo.Equals(mapInfo) &&
                  mapIter.NCols == nCols && mapIter.NRows == nRows) {
                        maps.Add(mapIter);
               }
            } catch { //we just won't add the file as a map
            }
         }
         maps.Sort();
         if (maps.Count == 0) throw new Exception("No maps were added to the new TimeSeries, " + folder);
      }

      public TimeSeries(string netCdfFile, string variableName, bool NOT_USED) {
         name = variableName;
         int ncid;
         NetCDF.nc_open(netCdfFile, NetCDF.cmode.NC_NOWRITE, out ncid);
         float[, ,] array3d = null;
         float[,] array2d = null;
         // The variable is tried as 3D (a time series) first. If that read throws, it is read as a
         // single 2D map with no date.
         try {
            array3d = NetCDF.readVariable3D(ncid, variableName);
            type = TsType.TRUE_TIME_SERIES;
         }
         catch {
            array2d = NetCDF.readVariable2D(ncid, variableName);
            type = TsType.SINGLE_MAP;
         }

         mapInfo = NetCDF.getMapInfo(ncid);
         if(type == TsType.TRUE_TIME_SERIES) {
            List<Date> dates = NetCDF.getDates(ncid);
            maps = new List<GeoMap>();
            int n = array3d.GetLength(2);
            float[,] arrayIter;
            for(int i=0; i<n; i++) {
               arrayIter = get2dSlice(array3d, i);
               // Assumes getDates returns at least as many entries as there are slices in the
               // third dimension.
               maps.Add(new GeoMap(arrayIter, mapInfo, dates[i]));
            }
         }
         else {
            maps = new List<GeoMap>();
            maps.Add(new GeoMap(array2d, mapInfo, Date.NOT_A_DATE));
         }
         // maps[0] exists here because the 2D branch always adds one map. An empty 3D variable
         // would throw at this line before reaching the Count check.
         nRows = maps[0].NRows;
         nCols = maps[0].NCols;
         maps.Sort();
         if (maps.Count == 0 || mapInfo == null || name == null)
            throw new Exception("Unable to construct TimeSeries from NetCDF file: " + netCdfFile);

         NetCDF.nc_close(ncid);
      }

      public TimeSeries(float[,,] mapData3D, string variableName, MapInfo mapInfo, List<Date> dates) {
         name = variableName;
         this.mapInfo = mapInfo;
         maps = new List<GeoMap>();
         int n = mapData3D.GetLength(2);
         float[,] arrayIter;
         for (int i = 0; i < n; i++) {
            arrayIter = get2dSlice(mapData3D, i);
            maps.Add(new GeoMap(arrayIter, mapInfo, dates[i]));
         }
         nRows = maps[0].NRows;
         nCols = maps[0].NCols;
         maps.Sort();
      }

      /// <summary>
      /// Merges two series on the same grid. A date present in both makes addMap throw.
      /// </summary>
      public TimeSeries(TimeSeries ts1, TimeSeries ts2) {
         maps = new List<GeoMap>();
         if (ts1.Name == ts2.Name) name = ts1.Name;
         else name = ts1.Name + "/" + ts2.Name;
         if (!ts1.MapInfo.Equals(ts2.MapInfo) || ts1.NCols != ts2.NCols || ts1.NRows != ts2.NRows) throw new Exception("spatial properties are different -- cannot combine TimeSeries");
         mapInfo = ts1.MapInfo;
         nCols = ts1.NCols;
         nRows = ts1.NRows;
         List<Date> dates1 = ts1.getDates();
         List<Date> dates2 = ts2.getDates();
         maps = new List<GeoMap>();
         for (int i = 0; i < dates1.Count; i++) {
            addMap(ts1.getMap(dates1[i]));
         }
         for (int i = 0; i < dates2.Count; i++) {
            addMap(ts2.getMap(dates2[i]));
         }
         maps.Sort();
      }

      /// <summary>
      /// This method returns a TimeSeries of "days-after-dry" maps, where a "dry day" is defined as a 
      /// day in which the whole 2d map is zero.  At first dry time, the dadmap is 0, and the value at the 
      /// first non-dry time is 1.  If a DADMap goes dry, then the value returns to 0.  If the DADMap goes 
      /// dry for for one day, then the days-after-dry variable is incremented by 1+n, where n equals the 
      /// number of dry days.  After the DADMap goes dry, the value at the cell will be counted as NaN until 
      /// the cell value becomes non-zero.
      /// </summary>
      /// <param name="depth"></param>
      public TimeSeries(TimeSeries depth) {
         name = depth.Name + " -- days since dry";
         mapInfo = depth.mapInfo;
         nCols = depth.NCols;
         nRows = depth.NRows;
         List<Date> dates = depth.getDates();
         maps = new List<GeoMap>();
         float[,] arrayIter = new float[NCols, NRows];
         bool[,] boolArray = new bool[NCols, NRows];
         double val;
         //the first element of the array should be 0 if the value at t0 is less than or equal to 0 (i.e., NaN at t0)
         GeoMap depthMap = depth.getMap(dates[0]);
         int i, j;
         for (i = 0; i < NRows; i++) {
            for (j = 0; j < NCols; j++) {
               val = depthMap.GetValue(j, i);
               if (Double.IsNaN(val) || val > 0) { arrayIter[j, i] = float.NaN; }
               else if (val <= 0) { boolArray[j, i] = true; arrayIter[j, i] = 0; }
            }
         }
         maps.Add(new GeoMap(arrayIter, this.MapInfo, dates[0]));

         //for each subsequent element, check to see if the map has gone dry between t-1 and t.  
         //If so, be careful not to let the value be set above 0 (i.e., making the cell "wet" again) until 
         //the depth value is reset back to a non-zero value.  If we get a NaN, be sure to set the value at NaN
         float[,] previousArray = arrayIter;
         arrayIter = new float[NCols, NRows];
         int dailyDif;
         for (int k = 1; k < dates.Count; k++) {
            depthMap = depth.getMap(dates[k]);
            dailyDif = dates[k].distance(dates[k - 1]);
            // A gap of more than 80 days is treated as a record break, so every cell must go dry
            // again before counting restarts.
            if (dailyDif > 80) {
               boolArray = new bool[NCols, NRows];  //encountered a date break; all bools --> false;
            }
            for (i = 0; i < NRows; i++) {
               for (j = 0; j < NCols; j++) {
                  val = depthMap.GetValue(j, i);
                  if (Double.IsNaN(val)) { arrayIter[j, i] = float.NaN; }
                  else if (val <= 0) { boolArray[j, i] = true; arrayIter[j, i] = 0; } // set the flag, so that we continue to increment dry days at NaNs
                  else if (boolArray[j,i]) { arrayIter[j,i] = previousArray[j, i] + dailyDif; }
                  else { arrayIter[j, i] = float.NaN; }
               }
            }
            maps.Add(new GeoMap(arrayIter, this.MapInfo, dates[k]));
            previousArray = arrayIter;
            arrayIter = new float[NCols, NRows];
         }

      }

      /// <summary>
      /// Subtracts the same map from every date. Only MapInfo is compared here, and name and units
      /// are left unset on the result.
      /// </summary>
      public static TimeSeries operator -(TimeSeries minuend, GeoMap subtrahend) {
         if (!minuend.MapInfo.Equals(subtrahend.MapInfo)) throw new ArgumentException("MapInfo of TimeSeries and GeoMap must be the same");
         List<Date> dates = minuend.getDates();
         TimeSeries newTs = new TimeSeries();
         newTs.maps = new List<GeoMap>();
         newTs.nCols = minuend.NCols;
         newTs.nRows = minuend.NRows;
         newTs.mapInfo = minuend.MapInfo;
         for (int i = 0; i < dates.Count; i++) {
            newTs.maps.Add(minuend.getMap(dates[i]) - subtrahend);
         }
         return newTs;
      }

      /// <summary>
      /// Array layout is [column, row, time], in sorted date order.
      /// </summary>
      public float[,,] getMapArray() {
         float[,,] retVal = new float[nCols, nRows, maps.Count];
         float[,] mapIter;
         for (int k = 0; k < maps.Count; k++) {
            mapIter = maps[k].Map;
            for (int i = 0; i < nRows; i++) {
               for (int j = 0; j < nCols; j++) {
                  retVal[j, i, k] = mapIter[j, i];
               }
            }
         }
         return retVal;
      }

      public static float[,] get2dSlice(float[, ,] array3d, int index) {
         int nCols = array3d.GetLength(0);
         int nRows = array3d.GetLength(1);
         float[,] retVal = new float[nCols, nRows];
         for (int i = 0; i < nRows; i++) {
            for (int j = 0; j < nCols; j++) {
               retVal[j, i] = array3d[j, i, index];
            }
         }
         return retVal;
      }

      public void addMap(GeoMap map) {
         if (map.Date == null) throw new ArgumentException("Only maps with valid dates may be added to a time series");
         // Dates must be unique. The first map fixes the spatial properties, and every later map
         // must match them.
         int index = maps.FindIndex(delegate(GeoMap mapIter) { return mapIter.Date.Equals(map.Date); });
         if (index >= 0) throw new ArgumentException("Map date already exists in the time series");
         if (maps.Count == 0) {
            maps.Add(map);
            mapInfo = map.MapInfo;
            nCols = map.NCols;
            nRows = map.NRows;
         }
         else if (map.MapInfo.Equals(mapInfo) && map.NCols == nCols && map.NRows == nRows) {
            maps.Add(map);
         }
         else throw new ArgumentException("Spatial properties of map do not match time series");
         maps.Sort();
      }

      /// <summary>
      /// Replaces the map with the same date, or simply adds the map if no map has that date.
      /// </summary>
      public void replaceMap(GeoMap map) {
         if (map.Date == null) throw new ArgumentException("Only maps with valid dates may be added to a time series");
         int index = maps.FindIndex(delegate(GeoMap mapIter) { return mapIter.Date.Equals(map.Date); });
         if (index >= 0) {
            maps.RemoveAt(index);
         }
         addMap(map);
      }

      public List<Date> getDates() {
         List<Date> dates = new List<Date>();
         for (int i = 0; i < maps.Count; i++) {
            dates.Add(maps[i].Date);
         }
         return dates;
      }

      public GeoMap getMap(Date date) {
         int index = maps.FindIndex(delegate(GeoMap map) { return map.Date.Equals(date); });
         if (index >= 0) {
            return maps[index];
         }
         return null;
      }

      public Date StartDate { get { if (maps.Count == 0) return null; return maps[0].Date; } }
      /// <summary>
      /// Throws on an empty series, unlike StartDate, which returns null.
      /// </summary>
      public Date EndDate { get { return maps[maps.Count - 1].Date; } }

      public string Name { get { return name; } set { name = value; } }
      public MapInfo MapInfo { get { return mapInfo; } }
      public int NCols { get { return nCols; } }
      public int NRows { get { return nRows; } }
      public int NumMaps { get { return maps.Count; } }

      public string Units { get { return units; } }

      /// <summary>
      /// Returns the live list, so any changes bypass addMap's checks and sorting.
      /// </summary>
      public List<GeoMap> GetMaps() {
         return maps;
      }
   }
}
