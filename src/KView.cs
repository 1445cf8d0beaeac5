/*
 * A panel that shows a series of grids, one per date, which all share one MapInfo, and lets the
 * user step through dates and pick a cell. Maps and dates are kept in two parallel lists with
 * matching indices, and the current date is looked up in the date list to find the map to draw.
 * Refresh sets the selected area, and the next RefreshMap recomputes the zoom and padded bounds
 * before drawing. SetDate or Date redraws both the map and the point readout. A click converts
 * pixels to UTM and raises SelectedPointChanged without redrawing, while RefreshPoint(DPoint)
 * shows a point's value and crosshairs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace JALTAVIK
{
	class KView : Panel, KControl
	{
		private const double MAX_ZOOM = 20.0;
		private const int VALUE_LABEL_WIDTH = 60;
		private const int VALUE_LABEL_HEIGHT = 20;
		private const int BORDER_WIDTH = 5;
		private const int LEGEND_BUTTON_SIDE = 20;

		private ColorScheme colorScheme;
		private List<GeoMap> maps;
		private List<Date> dates;
		private DBounds selectedArea;
		/// <summary>
		/// This is set when the area or panel size changes, so the next RefreshMap recomputes the
		/// zoom and bounds before drawing.
		/// </summary>
		private bool boundsUnchecked;
		/// <summary>
		/// Pixels per map cell, taken from the last findAdjustedBounds and used for every pixel,
		/// cell and UTM conversion.
		/// </summary>
		private double currentZoom;
		private Date date;
		private MapInfo mapInfo;
		private int ncols, nrows;
		private DPoint selectedPoint;
		private PictureBox picBox;
		private Label valueLabel;
		private Cursor crosshairs;
		private KLabel nameLabel;
		private Button showLegend;
		private PictureBox legend;

		/// <summary>
		/// Extremes over the whole series, computed once on first read of Max or Min.
		/// </summary>
		private double max, min;
		private bool statsCalculated;

		public KView (string folderOrFile)
		{
			maps = new List<GeoMap> ();
			dates = new List<Date> ();
			statsCalculated = false;
			
			// The maps must be loaded before initializeView, because the view reads Name to build
			// the name label. A file is a series saved by toBinaryFile; a folder holds grids.
			if (File.Exists (folderOrFile)) {
				readFromBinary (folderOrFile);
			} else {
				readFromASCII (folderOrFile);
			}
			initializeView ();
		}
		
		public KView (TimeSeries series)
		{
			maps = series.GetMaps ();
			dates = series.getDates ();
			Name = series.Name;
			mapInfo = series.MapInfo;
			
			statsCalculated = false;
			initializeView ();
		}
		
		/// <summary>
		/// Reads the layout written by toBinaryFile: the name, an Int32 count, then that many
		/// GeoMap records, each of which supplies its own date.
		/// </summary>
		private void readFromBinary (string file)
		{
			Console.WriteLine ("reading " + file);
			BinaryReader br = new BinaryReader (File.OpenRead (file));
			maps = new List<GeoMap> ();
			dates = new List<Date> ();
			Name = br.ReadString ();
			int n = br.ReadInt32 ();
			for (int i = 0; i < n; i++) {
				GeoMap map = new GeoMap (br);
				addMap (map, map.Date);
			}
			br.Close ();
		}
		private void readFromASCII (string folder)
		{
			maps = new List<GeoMap> ();
			dates = new List<Date> ();
			Name = Utilities.extractNameFolder (folder);
			// Paths are sorted so that maps are added in file-name order, and any file GeoMap
			// cannot read is skipped.
			String[] entries = Directory.GetFiles (folder);
			Array.Sort (entries);
			for (int i = 0; i < entries.Length; i++) {
				try {
					GeoMap map = new GeoMap (entries [i]);
					addMap (map, map.Date);
				} catch {
				}
			}
		}
		
		private void initializeView ()
		{
			boundsUnchecked = true;
			this.BorderStyle = BorderStyle.FixedSingle;
			statsCalculated = false;
			this.Cursor = Cursors.Cross;
			
			picBox = new PictureBox ();
			this.Controls.Add (picBox);
			picBox.MouseClick += new MouseEventHandler (KView_MouseClick);
			
			valueLabel = new Label ();
			this.Controls.Add (valueLabel);
			valueLabel.BorderStyle = BorderStyle.FixedSingle;
			valueLabel.BackColor = Color.White;
			valueLabel.Font = new Font (FontFamily.GenericSansSerif, 7);
			valueLabel.TextAlign = ContentAlignment.MiddleCenter;
			valueLabel.Padding = new Padding (0);
			valueLabel.Width = VALUE_LABEL_WIDTH;
			valueLabel.Height = VALUE_LABEL_HEIGHT;
			
			// The names stage, dem and depth are replaced by a descriptive label, matched without
			// regard to case, and any other name is shown as is.
			string name = Name;
			if (name.Equals ("stage", StringComparison.OrdinalIgnoreCase)) {
				name = "water level (in cm, NAVD88)   ";
			}
			if (name.Equals ("dem", StringComparison.OrdinalIgnoreCase)) {
				name = "ground elevation (in cm, NAVD88)   ";
			}
			if (name.Equals ("depth", StringComparison.OrdinalIgnoreCase)) {
				name = "water depth (in cm)";
			}
			nameLabel = new KLabel (name);
			this.Controls.Add (nameLabel);
			
			showLegend = new Button ();
			showLegend.Text = "L";
			showLegend.Size = new Size (LEGEND_BUTTON_SIDE, LEGEND_BUTTON_SIDE);
			showLegend.Click += new EventHandler (showLegend_Click);
			showLegend.BackColor = Color.White;
			showLegend.Cursor = Cursors.Default;
			this.Controls.Add (showLegend);
			
			legend = new PictureBox ();
			legend.Visible = false;
			this.Controls.Add (legend);
			
			crosshairs = new Cursor ();
			this.Controls.Add (crosshairs);
			crosshairs.Visible = false;
			
		}
		
		private void showLegend_Click (object sender, EventArgs e)
		{
			if (legend.Visible == true) {
				legend.Visible = false;
				showLegend.BackColor = Color.White;
			} else {
				showLegend.BackColor = Color.DarkGray;
				legend.Visible = true;
				RefreshLegend ();
			}
		}
		/// <summary>
		/// The legend is sized to a third of the panel width and its full height. It goes above the
		/// L button when it fits there, otherwise beside the button at the top.
		/// </summary>
		private void RefreshLegend ()
		{
			if (colorScheme != null && legend.Visible)
			{
				legend.Image = colorScheme.GetLegend (Width/3, Height);
				legend.Size = new Size (legend.Image.Width, legend.Image.Height);
				if (legend.Height < showLegend.Top)
				{
					legend.Top = showLegend.Top - legend.Height;
					legend.Left = showLegend.Left;
				}
				else
				{
					legend.Top = 0;
					legend.Left = showLegend.Right + 1;
				}
				
			}
			legend.BringToFront ();
		}
		
		/// <summary>
		/// The first map fixes the geometry (mapInfo, ncols, nrows), and any later map whose
		/// MapInfo differs is rejected with an ArgumentException.
		/// </summary>
		public void addMap (GeoMap map, Date date)
		{
			if(map == null || date == null){
				return;
			}
			if (mapInfo == null) {
				/**
				 * if this is a newly initialized KView, add the new map AND set
				 * the mapInfo (and other basic "geometry") members
				 * */
				 
				mapInfo = map.MapInfo;
				ncols = map.NCols;
				nrows = map.NRows;
				maps.Add (map);
				dates.Add (date);
				return;
			}
			if (!mapInfo.Equals (map.MapInfo)) {
				throw new System.ArgumentException ("mapInfo of new map must equal mapInfo of KView");
			}

			/**
			 * must remove the element rather than checking to see if it exists and then not adding it
			 * */
			int idx = dates.FindIndex (date.Equals);
			// A map for an existing date replaces the old one and moves to the end of the list, so
			// dates stay unique and both lists stay aligned; for example, [d1, d2] plus a new d1
			// becomes [d2, d1].
			if (idx >= 0) {
				dates.RemoveAt (idx);
				maps.RemoveAt (idx);
			}
			dates.Add (date);
			maps.Add (map);
		}
		
		/**
		 * forces redraw using new selectedArea
		 * */
		public DBounds Refresh (DBounds selectedArea)
		{
			this.selectedArea = selectedArea;
			boundsUnchecked = true;
			RefreshMap ();
			RefreshPoint ();
			return this.selectedArea;
		}

		public void SetDate (Date date)
		{
			this.date = date;
			RefreshMap ();
			RefreshPoint ();
		}

		public double DisplayValue {
			set {
				// The text comes from colorScheme, which must be set before any point is shown.
				valueLabel.Text = (colorScheme.GetDisplayValue (value));
			}
		}

		/// <summary>
		/// With no image, the readout and crosshairs are hidden. With no point, the readout shows
		/// the NaN value. Otherwise the value of the map cell under the point is shown and the
		/// crosshairs are placed.
		/// </summary>
		public void RefreshPoint ()
		{
			if (picBox.Image == null) {
				valueLabel.Visible = false;
				crosshairs.Visible = false;
				return;
			} else if (selectedPoint == null) {
				valueLabel.Visible = true;
				DisplayValue = Double.NaN;
				crosshairs.Visible = false;
				return;
			}
			valueLabel.Visible = true;

			double value = Double.NaN;

			int idx = dates.FindIndex (date.Equals);
			if (idx >= 0) {
				// Converts the UTM point into a fractional map cell using the area origin and
				// zoom, and Math.Floor turns that into the cell indices.
				DPoint mapCell = KMapView.getMapCellFromUTM (selectedPoint.X, selectedPoint.Y, 
			                                             selectedArea.X0, selectedArea.Y0, 
			                                             currentZoom, mapInfo, maps [idx].NRows);
				Console.WriteLine (mapCell.X + ", " + mapCell.Y);

				value = maps [idx].GetValue ((int)Math.Floor (mapCell.X), (int)Math.Floor (mapCell.Y));
				DisplayValue = value;
				DPoint imageCell = KMapView.getImageCellFromMapCell (mapCell.X, mapCell.Y, 
			                                                     selectedArea.X0, selectedArea.Y0, 
			                                                     currentZoom);
				// The image cell is relative to picBox, which sits to the right of the name label,
				// so only X is shifted into panel coordinates.
				imageCell = new DPoint (imageCell.X + picBox.Left, imageCell.Y);
				crosshairs.setPosition (imageCell.ToKPoint ());
				// The z-order is set again so that the labels, button and legend stay above the
				// crosshairs.
				crosshairs.BringToFront ();
				valueLabel.BringToFront ();
				nameLabel.BringToFront ();
				showLegend.BringToFront ();
				legend.BringToFront ();
			}
			
		}
		
		public void RefreshPoint (DPoint point)
		{
			selectedPoint = point;
			RefreshPoint ();
		}
		
		public event EventHandler SelectedPointChanged;
		
		private void KView_MouseClick (object sender, MouseEventArgs e)
		{
			if (date == null || selectedArea == null) {
				return;
			}
			int idx = dates.FindIndex (date.Equals);
			if (idx < 0) {
				// implies that map is null
				return;
			}
			// The handler is attached to picBox, so e.X and e.Y are already relative to the image.
			selectedPoint = KMapView.getUTMFromImageCell (e.X, e.Y, selectedArea.X0, selectedArea.Y0, 
			                                              currentZoom, mapInfo, maps [idx].NRows);
			if (SelectedPointChanged != null){ SelectedPointChanged(this, new PointChangedArgs (selectedPoint)); }
		}
		
		
		/**
		 * Method applies the selected area bounds to the containing map (picBox)
		 * */
		public DBounds RefreshMap ()
		{
			// Bounds are adjusted before the null checks, so a caller gets the adjusted area back
			// even when nothing is drawn.
			if (boundsUnchecked) {
				findAdjustedBounds ();
			}
			if (date == null)
			{
				picBox.Image = null;
				return selectedArea;
			}
			if (selectedArea == null)
			{
				picBox.Image = null;
				return selectedArea;
			}
			
			int idx = dates.FindIndex (date.Equals);
			if (idx < 0) {
				picBox.Image = null;
			} else {
				DBounds containerBounds = new DBounds (selectedArea.X0, selectedArea.X1 + 4, 
			                                        selectedArea.Y0, selectedArea.Y1 + 4);
				
				picBox.Image = KMapView.getMap (maps [idx], colorScheme, currentZoom, containerBounds);
			}

			return selectedArea;
		}
		
		public DBounds GetSelectedArea ()
		{
			return new DBounds (selectedArea);
		}
		
		public void toBinaryFile (string file)
		{
			// An empty series creates no file at all.
			if (maps.Count == 0) {
				return;
			}
			BinaryWriter bw = new BinaryWriter (File.Create (file));
			bw.Write (Name);
			bw.Write (maps.Count);
			for (int i = 0; i < maps.Count; i++) {
				maps [i].ToFileBinary (bw);
			}
			bw.Close ();
		}
		
		/// <summary>
		/// The smaller of the two axis zooms is chosen so the whole area fits, and both axes are
		/// then padded to fill the picture. For example, x 0..99 and y 0..49 in 400x100 pixels give
		/// zx=4 and zy=2, so zoom=2. X is padded by 50.5 to -50.5..149.5 and Y by 0.5 to
		/// -0.5..49.5.
		/// </summary>
		private void findAdjustedBounds ()
		{
			if (selectedArea == null) {
				return;
			}
			double lx = selectedArea.X0;
			double ux = selectedArea.X1;
			double uy = selectedArea.Y0;
			double ly = selectedArea.Y1;
			
			double zoom, zx, zy;
			
			zx = (double)picBox.ClientSize.Width / (ux - lx + 1);
			zy = (double)picBox.ClientSize.Height / (ly - uy + 1);
			if (zx < zy) {
				zoom = zx;
			} else {
				zoom = zy;
			}

			findAxisValues (ref lx, ref ux, zoom, -2, ncols + 2, picBox.ClientSize.Width);
			findAxisValues (ref uy, ref ly, zoom, -2, nrows + 2, picBox.ClientSize.Height);

			selectedArea = new DBounds (lx, ux, uy, ly);
			currentZoom = zoom;
			boundsUnchecked = false;
		}		
		
		/// <summary>
		/// Widens the range equally on both sides so that (a1-a0)*z equals width afterwards.
		/// </summary>
		private void findAxisValues (ref double a0, ref double a1, double z, int amin, double amax, double width)
		{
			double pad = (width - (a1 - a0) * z) / (2 * z);

			a0 = a0 - pad;
			a1 = a1 + pad;
		}

		private void calculateStatistics ()
		{
			/**
			 * note that NaN values are simply skipped, placing importance on whichever map in the series is being examined first
			 * (since, if the first map has a max value of Infinity, the max value of the KView will never be updated if there is 
			 * a map available that has a finite max value)
			 * */
			max = min = Double.NaN;
			// Scans each map's Min and Max. Both results stay NaN when there are no maps or all
			// values are NaN.
			for (int i = 0; i < maps.Count; i++) {
				if (!double.IsNaN (maps [i].Max)) {
					if (double.IsNaN (max)) {
						max = maps [i].Max;
					} else if (maps [i].Max > max) {
						max = maps [i].Max;
					}
				}
				if (!double.IsNaN (maps [i].Min)) {
					if (double.IsNaN (min)) {
						min = maps [i].Min;
					} else if (maps [i].Min < min) {
						min = maps [i].Min;
					}
				}
			}

			statsCalculated = true;
		}

		/*
		 * fields
		 * */
		 public Date StartDate {
		 	get {
		 		// Returns the first date in list order, which is the earliest only if maps were
		 		// added in date order.
		 		if (dates.Count == 0) {
		 			return null;
		 		}
		 		return dates[0];
		 	}
		 }
		
		public Date Date {
			set {
				date = value;
				RefreshMap ();
				RefreshPoint ();
			}
		}
		
		/*
		 * overloaded
		 * */
		public new int Width {
			get {
				return base.Width;
			}
			// The name label takes a tenth of the width on the left, the L button sits at its
			// right edge, the picture fills the rest, and the value label is inset from the right
			// by BORDER_WIDTH.
			set {
				boundsUnchecked = true;
				base.Width = value;
				nameLabel.Width = value / 10;
				nameLabel.Refresh ();
				showLegend.Left = nameLabel.Right;
				showLegend.BringToFront ();
				
				RefreshLegend ();

				picBox.Left = nameLabel.Width;
				picBox.Width = this.ClientSize.Width - picBox.Left;
				valueLabel.Left = value - valueLabel.Width - BORDER_WIDTH;
				valueLabel.BringToFront ();
			}
		}
		
		public new int Height {
			get {
				return base.Height;
			}
			// The picture and name label take the full height, while the L button and value label
			// sit BORDER_WIDTH above the bottom.
			set {
				boundsUnchecked = true;
				base.Height = value;
				nameLabel.Height = value;
				nameLabel.Refresh ();
				showLegend.Top = Height - showLegend.Height - BORDER_WIDTH;
				showLegend.BringToFront ();

				RefreshLegend ();
				
				picBox.Height = value;
				valueLabel.Top = value - valueLabel.Height - BORDER_WIDTH;
				valueLabel.BringToFront ();
			}
		}
		
		public double Max {
			get {
				if (statsCalculated == false) {
					calculateStatistics ();
				}
				return max;
			}
		}

		public double Min {
			get {
				if (statsCalculated == false) {
					calculateStatistics ();
				}
				return min;
			}
		}
		public ColorScheme ColorScheme {
			get {
				return colorScheme;
			}
			set {
				colorScheme = value;
			}
		}
		
		/*
		 * getters
		 * */ 
		public int NumberMaps {
			get {
				return maps.Count;
			}
		}

		/// <summary>
		/// Returns a copy of every date when the tree node is selected, otherwise an empty list.
		/// </summary>
		public List<Date> getDates (Tree componentTree)
		{
			if (componentTree.Selected) {
				Console.WriteLine (componentTree + " is selected");
				return new List<Date> (dates);
			} else {
				return new List<Date> ();
			}
		}
		public List<Date> getDates (string component)
		{
			// Returns a copy of every date for the "show all dates" entry or for this view's name,
			// compared without regard to case.
			if (component.Equals ("< show all dates >") || component.Equals (Name, StringComparison.OrdinalIgnoreCase))
			{
				Console.WriteLine ("component is " + component + " and name is " + Name + ": returning");
				return new List<Date> (dates);
			}
			else
			{
				return new List<Date> ();
			}
		}
		
		public GeoMap GetThumbnail ()
		{
			if (maps.Count > 0) {
				return maps [0];
			} else {
				return null;
			}
		}
		
		internal List<Date> GetDates ()
		{
			return new List<Date> (dates);
		}

		/// <summary>
		/// Merges each map's distinct values in order until maxUniqueValues is reached. For
		/// example, a cap of 3 with [1,2] and [2,5,7] gives [1,2,5]. A name other than this view's
		/// gives an empty list.
		/// </summary>
		public List<float> GetUniqueValues (string name, int maxUniqueValues)
		{
			List<float> unique = new List<float> ();
			if (!Name.Equals (name, StringComparison.OrdinalIgnoreCase)) {
				return unique;
			}
			for (int i = 0; i < maps.Count && unique.Count < maxUniqueValues; i++) {
				List<float> mapUnique = maps [i].GetUniqueValues (name, maxUniqueValues);
				for (int j = 0; j < mapUnique.Count && unique.Count < maxUniqueValues; j++) {
					if (!unique.Contains (mapUnique [j])) {
						unique.Add (mapUnique [j]);
					}
				}
			}
			return unique;
		}
	}

	/// <summary>
	/// Event data for SelectedPointChanged, carrying the clicked point in UTM.
	/// </summary>
	public class PointChangedArgs : EventArgs
	{
		private DPoint point;
		public PointChangedArgs(DPoint point)
		{
			this.point = point;
		}
		public DPoint Point
		{
			get
			{
				return point;
			}
		}
	}
	
	/// <summary>
	/// An immutable point: the limit methods clamp each coordinate on its own and return a new
	/// point.
	/// </summary>
	public class DPoint
	{
		private double x;
		private double y;
		
		public DPoint (double x, double y)
		{
			this.x = x;
			this.y = y;
		}
		
		public DPoint limitLower (double minX, double minY)
		{
			double xNew, yNew;
			if (x < minX) {
				xNew = minX;
			} else {
				xNew = x;
			}
			if (y < minY) {
				yNew = minY;
			} else {
				yNew = y;
			}
			return new DPoint (xNew, yNew);
		}
		public DPoint limitUpper (double maxX, double maxY)
		{
			double xNew, yNew;
			if (x > maxX) {
				xNew = maxX;
			} else {
				xNew = x;
			}
			if (y > maxY) {
				yNew = maxY;
			} else {
				yNew = y;
			}
			return new DPoint (xNew, yNew);
		}
		
		public double X {
			get {
				return x;
			}
		}
		
		public double Y {
			get {
				return y;
			}
		}
		
		public KPoint ToKPoint ()
		{
			// Math.Floor rounds toward negative infinity, so (-0.5, 2.7) becomes (-1, 2).
			return new KPoint ((int)Math.Floor (x), (int)Math.Floor (y));
		}
	}	
}
