/*
 * An immutable georeference for a grid: the lower-left corner coordinates and the cell size. Its
 * value equality over those three doubles is what GeoMap checks before combining two grids.
 */
using System;

namespace JALTAVIK
{
	class MapInfo
	{
		private double _xllcorner;
		private double _yllcorner;
		private double _cellSize;

		public MapInfo(double xllcorner, double yllcorner, double cellSize)
		{
			_xllcorner = xllcorner;
			_yllcorner = yllcorner;
			_cellSize = cellSize;
        }

        /// <summary>
        /// Copies the three values; GeoMap uses it so that each map and each MapInfo getter call
        /// has its own instance.
        /// </summary>
        public MapInfo(MapInfo mapInfo)
            :this(mapInfo.Xcorner,mapInfo.Ycorner,mapInfo.CellSize){}

        /// <summary>
        /// For example "Xcorner: 500000, Ycorner: 4100000, CellSize: 30".
        /// </summary>
        public override string ToString()
        {
            return "Xcorner: " + this.Xcorner + ", Ycorner: " + this.Ycorner + ", CellSize: " + this.CellSize;
        }

        /// <summary>
        /// Compares the three values exactly with !=, so corners that differ only by rounding make
        /// two instances unequal; an object of a derived type is also unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !obj.GetType().Equals(GetType()))
            {
                return false;
            }

            MapInfo mapInfo = (MapInfo)obj;

            if (mapInfo.Xcorner != this.Xcorner)
            {
                return false;
            }

            if (mapInfo.Ycorner != this.Ycorner)
            {
                return false;
            }

            if (mapInfo.CellSize != this.CellSize)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Built from the same three values that Equals compares, so equal instances hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Xcorner.GetHashCode() ^ Ycorner.GetHashCode() ^ CellSize.GetHashCode();
        }

		public double Xcorner
		{
            get { return _xllcorner; }
		}

		public double Ycorner
		{
			get { return _yllcorner; }
		}

		public double CellSize
		{
			get { return _cellSize; }
		}
	}
}
