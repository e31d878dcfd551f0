/*
 * Builds, lays out, paints and saves the pie chart legend. Init makes one item writer area per
 * series when there are several series, or one per visible slice when there is one series. Each
 * item area takes its text from one of three template areas (data, series or threshold) and gets
 * field entries that read that item's own values. UpdateGlobalSizes turns the item text sizes into
 * row and column widths and into both a horizontal and a vertical layout size. OnPaint picks the
 * layout from Position, draws symbols and text, and records the positions that Contains later
 * tests. PaintEditLabel draws the template being edited and records the bounds that
 * EditRegionContains tests. Init must run before UpdateGlobalSizes, UpdateLabels, OnPaint or
 * WrapSplitEvery, because _WriterAreas stays null until then.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Xml;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

using Math = System.Math;

using Common		= SMath.Manager.Common;
using GraphToolkit	= SMath.Manager.GraphToolkit;
using MathInput		= SMath.Manager.MathInput;
using Primitive		= SMath.Manager.Primitive;
using Resources		= SMath.Manager.Resources;
using PaintEventOptions	= SMath.Manager.PaintEventOptions;

using FontCache		= SMath.Drawing.FontCache;
using ColorPens		= SMath.Drawing.ColorPens;
using ColorBrush	= SMath.Drawing.ColorBrush;
using ColorBrushes	= SMath.Drawing.ColorBrushes;
using ColorPen		= SMath.Drawing.ColorPen;
using StrokeStyle   = SMath.Drawing.StrokeStyle;
using ColorConvert	= SMath.Drawing.ColorConvert;
using GraphicsExtensions	= SMath.Drawing.GraphicsExtensions;
using GraphicsTransform		= SMath.Drawing.GraphicsTransform;

#endregion

namespace PieChartRegion
{
	/// <summary>
	/// Chart legend: one item per slice, or one per series when there are several series.
	/// </summary>
	public class ChartLegend
	{
		#region SymbolShapes

        /// <summary>	Values that represent SymbolShapes. </summary>
		public enum SymbolShapes
		{
			/// <summary>	An enum constant representing the circle option. </summary>
            Circle,
            /// <summary>	An enum constant representing the square option. </summary>
            Square
		}

		#endregion SymbolShapes

		#region Variables

		/// <summary>
		/// The owning canvas, read for the series and slices, threshold settings, profile, header
		/// and footer sizes and the info display used by WrapSplitEvery.
		/// </summary>
		public  PieChartCanvas	Parent;

		/// <summary>
		/// One area per legend item in drawing order, rebuilt by Init. With one series, transparent
		/// slices get no area, so an item index can be lower than its slice index; ShownSlice maps
		/// between the two while painting.
		/// </summary>
		private WriterManager.WriterArea[] _WriterAreas;
        /// <summary>
        /// Top-left corner of the legend relative to the clip rectangle origin, as last set by
        /// OnPaint; Location, VisibleBounds and so Contains depend on it.
        /// </summary>
        private int _PosX, _PosY;
        /// <summary>
        /// Summed cell widths of each row in the horizontal layout, one entry per group of
        /// SplitEvery items; OnPaint uses them to center each row.
        /// </summary>
        private int[] _HzRowWidths;
        /// <summary>
        /// Widest cell of each group, where each group becomes one column in the vertical layout;
        /// OnPaint shifts to the next column by these widths. The array is sized by the group
        /// count, like _HzRowWidths.
        /// </summary>
        private int[] _VrColWidths;

		#endregion Variables

		#region Properties

        /// <summary>	Gets or sets a value indicating whether this <see cref="PieChartRegion.ChartLegend"/> is visible. </summary>
        ///
        /// <value>	true if visible, false if not. </value>
		public bool Visible { get; set; }
		/// <summary>	Gets or sets the writer area used to format data items.  This is common to Pie Charts that contain multiple DataSeries. </summary>
        ///
        /// <value>	The data writer area. </value>
		public WriterManager.WriterArea DataWriterArea { get; set; }
        /// <summary>	Gets or sets the writer area used to format thresholds. </summary>
        ///
        /// <value>	The threshold writer area. </value>
		public WriterManager.WriterArea ThresholdWriterArea { get; set; }
        /// <summary>	Gets or sets the writer area used to format datasets in Pie Charts that have multiple DataSeries. </summary>
        ///
        /// <value>	The series writer area. </value>
		public WriterManager.WriterArea SeriesWriterArea { get; set; }
        /// <summary>	Gets or sets the <see cref="ForeColorTypes"/> to use to select the text color. </summary>
        ///
        /// <value>	Type of the text color. </value>
		public ForeColorTypes TextColorType { get; set; }
        /// <summary>	Gets or sets the color of the text. </summary>
        ///
        /// <value>	The color of the text. </value>
		public Color TextColor { get; set; }
        /// <summary>	Gets or sets the <see cref="BackColorTypes"/> used to set the background color. </summary>
        ///
        /// <value>	Type of the background color. </value>
		public BackColorTypes BackgroundColorType { get; set; }
        /// <summary>	Gets or sets the color of the background. </summary>
        ///
        /// <value>	The color of the background. </value>
		public Color BackgroundColor { get; set; }
	
        /// <summary>	Gets or sets the size of the symbol used to indicate the dataset. </summary>
        ///
        /// <value>	The size of the symbol. </value>
		public int				SymbolSize { get; set; }
        /// <summary>	Gets or sets the shape of the symbol.  One of <see cref="ChartLegend.SymbolShapes"/> </summary>
        ///
        /// <value>	The shape of the symbol. </value>
        public SymbolShapes		SymbolShape { get; set; }
        /// <summary>	Gets or sets the margin enclosing the legend. </summary>
        ///
        /// <value>	The margin. </value>
        public int				Margin { get; set; }
        /// <summary>	Gets or sets the width of the padding between items in the legend. </summary>
        ///
        /// <value>	The padding. </value>
        public int				Padding { get; set; }
        /// <summary>	Gets or sets the <see cref="BorderColorTypes"/> to know how the border color is determined. </summary>
        ///
        /// <value>	Type of the border color. </value>
		public BorderColorTypes BorderColorType { get; set; }
        /// <summary>	Gets or sets the color of the border. </summary>
        ///
        /// <value>	The color of the border. </value>
        public Color			BorderColor { get; set; }
        /// <summary>	Gets or sets the size of the border. </summary>
        ///
        /// <value>	The size of the border. </value>
        public int				BorderSize { get; set; }
        /// <summary>	Gets or sets a positive value to force the number of legend items that will fit horizontally in the HorizontalLayoutSize. </summary>
        ///
        /// <value>	The split every. </value>
        public int				SplitEvery { get; set; }
        /// <summary>	Gets or sets the legend <see cref="Positions"/>. </summary>
        ///
        /// <value>	The position. </value>
        public Positions		Position { get; set; }
		/// <summary>
		/// When not None, OnPaint first draws a dark preview box where the legend would sit at this
		/// position. Only the PerfEnhanceOnResize path sets it back to None.
		/// </summary>
		public Positions		DragDropPosition { get; set; } //used internally

        /// <summary>	Gets or sets a value indicating whether this chart legend has the focus. </summary>
        ///
        /// <value>	true if the focus, false if not. </value>
        public bool				Focused { get; set; }

        /// <summary>	Gets the size of the legend. </summary>
        ///
        /// <value>	The size. </value>
		public Size Size { get { return new Size(_Width, _Height); } }
        /// <summary>	Gets the width. </summary>
        ///
        /// <value>	The width. </value>
        public int Width { get { return _Width; } }
        /// <summary>	Gets the height. </summary>
        ///
        /// <value>	The height. </value>
        public int Height { get { return _Height; } }
		/// <summary>
		/// Clip-relative, so it reflects the last OnPaint and not the current settings.
		/// </summary>
		public Point Location { get { return new Point(_PosX, _PosY); } }
		/// <summary>
		/// Excludes Margin on every side, so clicks in the margin do not hit the legend.
		/// </summary>
		public Rectangle VisibleBounds { get { return new Rectangle(_PosX + Margin, _PosY + Margin, _Width - 2 * Margin, _Height - 2 * Margin); } }

		/// <summary>
		/// Both layout sizes are always computed, so OnPaint can size a drag preview for either
		/// layout whatever the current Position is.
		/// </summary>
		public Size HorizontalLayoutSize { get; private set; }
		public Size VerticalLayoutSize { get; private set; }

        /// <summary>
        /// The horizontal layout is used only when the horizontal part of Position is Center,
        /// matching IsHorizontalLayout.
        /// </summary>
        private int _Width { get { return IsHorizontalLayout() ? HorizontalLayoutSize.Width : VerticalLayoutSize.Width; } }
		private int _Height { get { return IsHorizontalLayout() ? HorizontalLayoutSize.Height : VerticalLayoutSize.Height; } }

		//Wraps SplitEvery when value are out of bounds; forces some default values if needed
		public void WrapSplitEvery()
		{
			// Makes stepping SplitEvery cycle: with 5 items, -1 becomes 5 and 6 becomes 0, where 0
			// means no wrapping. The new value is shown through the canvas info display. Layout
			// sizes are not recomputed here.
			if(SplitEvery<0) SplitEvery = _WriterAreas.Length;
			if(SplitEvery>_WriterAreas.Length) SplitEvery = 0;

			string msg;
			if(SplitEvery == 0) msg = "None";
			else if(SplitEvery == 1) msg = "Wrap every " + SplitEvery + " item";
			else msg = "Wrap every " + SplitEvery + " items";

			Parent.ShowInfo("Wrap legend", msg);
		}

		/// <summary>
		/// True only while one of the three template areas has focus and the point lies in the edit
		/// box last drawn by PaintEditLabel. The point is in clip-relative coordinates, like
		/// _EditBounds.
		/// </summary>
		public bool EditRegionContains(int x, int y)
		{
			return	(SeriesWriterArea.Focused || DataWriterArea.Focused || ThresholdWriterArea.Focused) &&
					(_EditBounds.Contains(x,y));
		}

		/// <summary>
		/// Set by Contains on each call. PaintEditLabel reads it to choose the threshold template
		/// instead of the data template.
		/// </summary>
		internal bool IsThresholdClicked;
		public bool Contains(int x, int y)
		{
			// Cleared first, so a miss or a hit outside the threshold item never leaves a stale
			// true.
			IsThresholdClicked = false;

			if (VisibleBounds.Contains(x, y))
			{
				// A threshold item exists only for a single series whose last slice has no Entry.
				// That item is drawn last, so any point at or right of and below its recorded
				// corner counts as a threshold click.
				if (Parent.PieSeries.Count == 1 &&
					Parent.PieSeries[0].PieSlices[Parent.PieSeries[0].PieSlices.Count - 1].Entry == null &&
					x >= _ThresholdLocation.X && y >= _ThresholdLocation.Y)
					IsThresholdClicked = true;

				return true;
			}
			return false;
		}

		#endregion Properties

		#region Constructors

        /// <summary>	Constructor. </summary>
        ///
        /// <param name="pieChartCanvas">	The pie chart canvas. </param>

		public ChartLegend(PieChartCanvas pieChartCanvas)
		{
			// The three template areas get preview field entries with fixed sample numbers, so a
			// template shows sample text while it is edited. Real per-item values come from the
			// entries CreateWriterArea adds to each item area.
			Parent      = pieChartCanvas;
			Visible     = true;

			// Series template: SeriesTag and SeriesIndex resolve to fixed sample text here.
			SeriesWriterArea         = new WriterManager.WriterArea(Parent.Profile);
			SeriesWriterArea.Parent  = pieChartCanvas;
			SeriesWriterArea.Font    = new Font("Arial", 9);
			SeriesWriterArea.DefaultFieldCategory = "Pie Chart";
			SeriesWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "SeriesTag" , new string[0], 
				false, format => "SeriesTag" ));
			SeriesWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "SeriesIndex", new string[0], 
				false, format => "0" ));

			// Data template: DataValue and DataPercent render the sample numbers with the chosen
			// format under the invariant culture, so the sample always uses a dot as decimal
			// separator.
			DataWriterArea = new WriterManager.WriterArea(Parent.Profile);
			DataWriterArea.Parent = pieChartCanvas;
			DataWriterArea.Font = new Font("Arial", 9);
			DataWriterArea.DefaultFieldCategory = "Pie Chart";
			DataWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataTag" , new string[0], 
				false, format => "DataTag" ));
			DataWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataValue", Tools.NumberFormats            , 
				true, format => 1.23456789.ToString(format, CultureInfo.InvariantCulture) ));
			DataWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataPercent", Tools.NumberFormatsPercent, 
				true, format => string.Format(CultureInfo.InvariantCulture, "{0:" + format + "}%", 12.3456789) ));

			// Threshold template: DataThreshold shows the canvas threshold, scaled by 100 with a
			// percent sign when DataThresholdOnPercents is set (0.05 shows as "5%"). This
			// string.Format call has no culture argument, so it uses the current culture.
			ThresholdWriterArea = new WriterManager.WriterArea(Parent.Profile);
			ThresholdWriterArea.Parent = pieChartCanvas;
			ThresholdWriterArea.Font = new Font("Arial", 9);
			ThresholdWriterArea.DefaultFieldCategory = "Pie Chart";
			ThresholdWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataThreshold", new string[0], 
				false, format => Parent.DataThresholdOnPercents ? string.Format("{0}%", Parent.DataThreshold * 100) : 
				string.Format("{0}", Parent.DataThreshold) ));
			ThresholdWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataValue", Tools.NumberFormats            , 
				true, format => 1.23456789.ToString(format, CultureInfo.InvariantCulture) ));
			ThresholdWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataPercent", Tools.NumberFormatsPercent, 
				true, format => string.Format(CultureInfo.InvariantCulture, "{0:" + format + "}%", 12.3456789) ));

			// Defaults: automatic text color, canvas background, no border, 10px circle symbols,
			// 7px margin, 9px padding, no wrapping, top-right placement.
			TextColorType = ForeColorTypes.Auto;
			TextColor = Color.Black;
			BackgroundColorType = BackColorTypes.Canvas;
			BackgroundColor = Color.White;
			SymbolSize = 10;
			SymbolShape = SymbolShapes.Circle;
			BorderColorType = BorderColorTypes.None;
			BorderColor = Color.Black;
			BorderSize = 1;
			Margin = 7;
			Padding = 9;
			SplitEvery = 0;
			Position = Positions.TopRight;
			Focused = false;
		}

        /// <summary>	Copy Constructor. </summary>
        ///
        /// <param name="chartLegend">   	The chart legend to copy. </param>
        /// <param name="pieChartCanvas">	The parent <see cref="PieChartCanvas" />. </param>

        public ChartLegend(ChartLegend chartLegend, PieChartCanvas pieChartCanvas)
        {
            // The template areas are built with the WriterArea copy constructor and re-parented to
            // the new canvas. The field entries registered here read this instance's Parent. Item
            // areas are not copied, so Init must run before painting. Focus always starts cleared.
            Parent      = pieChartCanvas;
            Visible     = chartLegend.Visible;

            SeriesWriterArea = new WriterManager.WriterArea(chartLegend.SeriesWriterArea);
			SeriesWriterArea.Parent = pieChartCanvas;
            SeriesWriterArea.DefaultFieldCategory = "Pie Chart";
			SeriesWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "SeriesTag" , new string[0], 
				false, format => "SeriesTag" ));
			SeriesWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "SeriesIndex", new string[0], 
				false, format => "0" ));

			DataWriterArea = new WriterManager.WriterArea(chartLegend.DataWriterArea);
			DataWriterArea.Parent = pieChartCanvas;
            DataWriterArea.DefaultFieldCategory = "Pie Chart";
			DataWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataTag" , new string[0], 
				false, format => "DataTag" ));
			DataWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataValue", Tools.NumberFormats            , 
				true, format => 1.23456789.ToString(format, CultureInfo.InvariantCulture) ));
			DataWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataPercent", Tools.NumberFormatsPercent, 
				true, format => string.Format(CultureInfo.InvariantCulture, "{0:" + format + "}%", 12.3456789) ));

			ThresholdWriterArea = new WriterManager.WriterArea(chartLegend.ThresholdWriterArea);
			ThresholdWriterArea.Parent = pieChartCanvas;
			ThresholdWriterArea.DefaultFieldCategory = "Pie Chart";
			ThresholdWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataThreshold", new string[0], 
				false, format => Parent.DataThresholdOnPercents ? string.Format("{0}%", Parent.DataThreshold * 100) : 
				string.Format("{0}", Parent.DataThreshold) ));
			ThresholdWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataValue", Tools.NumberFormats            , 
				true, format => 1.23456789.ToString(format, CultureInfo.InvariantCulture) ));
			ThresholdWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataPercent", Tools.NumberFormatsPercent, 
				true, format => string.Format(CultureInfo.InvariantCulture, "{0:" + format + "}%", 12.3456789) ));

			TextColorType		= chartLegend.TextColorType;
            TextColor           = chartLegend.TextColor;
            BackgroundColorType = chartLegend.BackgroundColorType;
            BackgroundColor     = chartLegend.BackgroundColor;
            SymbolSize          = chartLegend.SymbolSize;
            SymbolShape         = chartLegend.SymbolShape;
            BorderColorType     = chartLegend.BorderColorType;
            BorderColor         = chartLegend.BorderColor;
            BorderSize          = chartLegend.BorderSize;
            Margin              = chartLegend.Margin;
            Padding             = chartLegend.Padding;
            SplitEvery          = chartLegend.SplitEvery;
            Position            = chartLegend.Position;
            Focused             = false;
        }

		#endregion Constructors

		#region Methods

        /// <summary>	Initialises this chart legend by resetting the chart layout sizes (horizontal and vertical). </summary>

		public void Init()
		{
			// Reset first, so with no series the legend has no items and 1x1 sizes, and
			// UpdateGlobalSizes and OnPaint return early.
			_WriterAreas             = new WriterManager.WriterArea[0];
			HorizontalLayoutSize = new Size(1, 1);
			VerticalLayoutSize   = new Size(1, 1);

			if(Parent.PieSeries.Count==0) return;

			List<WriterManager.WriterArea> writerAreas = new List<WriterManager.WriterArea>();
			// The loop runs over series when there are several, otherwise over slices of the only
			// series. A slice whose Entry has a Transparent user color is skipped; a slice with no
			// Entry (the threshold slice) is always kept. Example: 4 slices with slice 1
			// transparent give 3 areas, built for slices 0, 2 and 3, so each area reads the right
			// slice.
			for(int i = 0; i < (Parent.PieSeries.Count > 1 ? Parent.PieSeries.Count : Parent.PieSeries[0].PieSlices.Count); ++i)
				if(Parent.PieSeries.Count == 1 && Parent.PieSeries[0].PieSlices[i].Entry != null && 
																Parent.PieSeries[0].PieSlices[i].Entry.UserColor == Color.Transparent)
					continue;
				else
					writerAreas.Add(CreateWriterArea(i));

			_WriterAreas = writerAreas.ToArray();
            UpdateGlobalSizes();
		}

        /// <summary>	Updates the global sizes used for determining the components size sets. </summary>

        public void UpdateGlobalSizes()
        {
            // Returns early with no items, which also leaves the 1x1 sizes set by Init.
            if(_WriterAreas.Length == 0) return;
            
            int     hzLen=0, vrLen=0;
            int     maxHzWidth = 0, maxVrWidth = 0;
			int		maxHorizLength, maxVertLength;

			// Items are split into groups of cols; rows is the group count. Example: 7 items with
			// SplitEvery 3 give cols 3 and rows 3, with groups of 3, 3 and 1.
			int     cols = SplitEvery == 0 ? _WriterAreas.Length : Math.Min(SplitEvery, _WriterAreas.Length);
			int		rows = (int) Math.Ceiling(((double) _WriterAreas.Length / cols));

			_HzRowWidths = new int[rows];
			_VrColWidths = new int[rows];

			for(int i = 0; i < _WriterAreas.Length; ++i)
			{
				// A cell is the text width plus the symbol plus three paddings. Example: text 40,
				// Padding 9, SymbolSize 10 gives 77. OnPaint advances by the same amount, so drawn
				// positions match these widths.
				int cellWidth = _WriterAreas[i].Size.Width + 3 * Padding + SymbolSize;

				hzLen += cellWidth;
				maxVrWidth = Math.Max(maxVrWidth, cellWidth); 

				// At the end of each group, the group is closed both as a horizontal row (summed
				// width) and as a vertical column (widest cell). The i + 1 == Length test closes a
				// short last group.
				if((i + 1) % cols == 0 || (i+1) == _WriterAreas.Length) //end of row case
				{
					int row = i / cols;

					_VrColWidths[row] = maxVrWidth;
					vrLen += maxVrWidth;
					maxVrWidth = 0;

					_HzRowWidths[row] = hzLen;
					maxHzWidth = Math.Max(maxHzWidth, hzLen);
					hzLen = 0;
				}
			}
        
            // Every item is taken to be as tall as the first item or the symbol, whichever is
            // taller.
            int maxWriterHeight = Math.Max(_WriterAreas[0].Size.Height, SymbolSize);

			vrLen += 2 * (BorderSize + Margin);
			// Vertical layout height: cols items stacked, each one item height plus Padding, plus
			// a trailing Padding and the border and margin on both sides. Example: 3 items 15
			// high, Padding 9, BorderSize 1, Margin 7 gives 16 + 72 + 9 = 97.
			maxVertLength = 2 * (BorderSize + Margin) + cols * (maxWriterHeight  + Padding) + Padding;

            maxHzWidth += 2 * (BorderSize + Margin);
            // Horizontal layout height uses the row count in place of items per column.
            maxHorizLength = 2 * (BorderSize + Margin) + _HzRowWidths.Length * (maxWriterHeight + Padding) + Padding;

			// The threshold item uses its own template and may be taller than the first item, so
			// both heights grow by the difference.
			if(Parent.DataThreshold > 0 && Parent.PieSeries.Count == 1 && 
							Parent.PieSeries[0].PieSlices[Parent.PieSeries[0].PieSlices.Count - 1].Entry == null)
			{
				if(maxWriterHeight < _WriterAreas[_WriterAreas.Length - 1].Size.Height)
				{
					maxVertLength += _WriterAreas[_WriterAreas.Length - 1].Size.Height - maxWriterHeight;
					maxHorizLength += _WriterAreas[_WriterAreas.Length - 1].Size.Height - maxWriterHeight;
				}
			}

            // One extra pixel of height is added to both layouts.
            VerticalLayoutSize   = new Size(vrLen, 1 + maxVertLength);
            HorizontalLayoutSize = new Size(maxHzWidth, 1 + maxHorizLength);
        }

        /// <summary>	Updates the labels for the legend. </summary>

		public void UpdateLabels()
		{
			// The series template is used when there are several series, otherwise the data
			// template. With one series the last area gets the threshold template when a threshold
			// slice exists. Each item area keeps the field entries CreateWriterArea gave it; only
			// its template text is replaced. Sizes are recomputed because the text widths change.
			string text = Parent.PieSeries.Count > 1 ? SeriesWriterArea.ToHTML() : DataWriterArea.ToHTML();
			for(int i = 0; i < _WriterAreas.Length; ++i)
				if(Parent.DataThreshold > 0 && Parent.PieSeries.Count == 1 && i == _WriterAreas.Length - 1 &&
						Parent.PieSeries[0].PieSlices[Parent.PieSeries[0].PieSlices.Count - 1].Entry == null)
					_WriterAreas[i].SetWriterData(ThresholdWriterArea.ToHTML());
				else
					_WriterAreas[i].SetWriterData(text);

			UpdateGlobalSizes();
		}

		#endregion Methods

		#region Editing Methods

        /// <summary>	Paints the legend. </summary>
        ///
        /// <param name="e">	Paint Event args. </param>

		public void OnPaint(PaintEventOptions e)
		{
			// Nothing is drawn until Init has produced at least one item.
			if (_WriterAreas.Length == 0)
				return;

			// Header and footer heights are removed from the vertical space; the legend starts
			// below the header.
			int chartHeaderHeight = Parent.ChartHeader.Visible ? Parent.ChartHeader.Height : 0;
			int chartFooterHeight = Parent.ChartFooter.Visible ? Parent.ChartFooter.Height : 0;
			float offsetX = e.ClipRectangle.Location.X;
			float offsetY = e.ClipRectangle.Location.Y + chartHeaderHeight;

			// In resize mode the preview is forced to the current Position. After the preview box
			// is drawn the method returns, so only a dark box is shown while resizing.
			if(Parent.PerfEnhanceOnResize)
				DragDropPosition = Position;

			if(DragDropPosition != Positions.None)
			{
				// The preview uses the layout matching the target position: horizontal when
				// centered horizontally, vertical otherwise.
				int dragDropWidth = (DragDropPosition & Positions.Horizontal) == Positions.Center ? HorizontalLayoutSize.Width : VerticalLayoutSize.Width;
				int dragDropHeight = (DragDropPosition & Positions.Horizontal) == Positions.Center ? HorizontalLayoutSize.Height : VerticalLayoutSize.Height;

				int clipWidth = e.ClipRectangle.Width;
				// Outside resize mode, a preview within 10px of the clip width is shrunk to a
				// third. Example: clip 300 and width 295 give a 100px wide box. The height is
				// handled the same way below.
				if(!Parent.PerfEnhanceOnResize && dragDropWidth + 10 >= clipWidth)
					dragDropWidth = clipWidth / 3;

				int dragDropX = (int) offsetX + Margin - 4;
				int dragDropY = (int) offsetY + Margin - 4;

				// Right aligns the box to the clip's right edge and Center centers it; left is the
				// fallback.
				if((DragDropPosition & Positions.Horizontal )== Positions.Right)
					dragDropX += e.ClipRectangle.Width - dragDropWidth + 1;
				else if ((DragDropPosition & Positions.Horizontal) == Positions.Center)
					dragDropX += (int) ((e.ClipRectangle.Width - dragDropWidth) / 2f);


				int clipHeight = e.ClipRectangle.Height - chartHeaderHeight - chartFooterHeight;

				if(!Parent.PerfEnhanceOnResize && dragDropHeight + 10 >= clipHeight)
					dragDropHeight = clipHeight / 3;

				if((DragDropPosition & Positions.Vertical) == Positions.Middle)
					dragDropY += (int) ((e.ClipRectangle.Height - dragDropHeight - chartHeaderHeight - chartFooterHeight) / 2f);
				else if((DragDropPosition & Positions.Vertical) == Positions.Bottom)
					dragDropY += e.ClipRectangle.Height - dragDropHeight - chartHeaderHeight - chartFooterHeight;

				// Nearly opaque black (alpha 230).
				ColorBrush dropShadowBrush = new ColorBrush(Color.FromArgb(230,0,0,0));

				// The box drops the margins and grows 7px, so it roughly covers the legend body.
				e.Graphics.FillRectangle(dropShadowBrush, dragDropX, dragDropY, dragDropWidth - 2 * Margin + 7, dragDropHeight - 2 * Margin + 7);
			}

			if(Parent.PerfEnhanceOnResize)
			{
				DragDropPosition = Positions.None;
				return;
			}

			// Same placement rules as the preview, now with the current layout size. Middle
			// centers between header and footer; Bottom rests on the footer.
			if((Position & Positions.Horizontal) == Positions.Right)
				offsetX += e.ClipRectangle.Width - _Width + 1;
			else if ((Position & Positions.Horizontal) == Positions.Center)
				offsetX += (e.ClipRectangle.Width - _Width) / 2f;

			if((Position & Positions.Vertical) == Positions.Middle)
				offsetY += (e.ClipRectangle.Height - _Height - chartHeaderHeight - chartFooterHeight) / 2f;
			else if((Position & Positions.Vertical) == Positions.Bottom)
				offsetY += e.ClipRectangle.Height - _Height - chartHeaderHeight - chartFooterHeight;


			// Stored relative to the clip origin, so Contains works in the same coordinates as the
			// caller's points.
			_PosX = (int)(offsetX - e.ClipRectangle.Location.X);
			_PosY = (int)(offsetY - e.ClipRectangle.Location.Y);

			// The box is inset by Margin and half the border width, so a border pen centered on
			// the box edge stays inside the legend area.
			Rectangle bounds = new Rectangle((int)offsetX + Margin + BorderSize / 2, (int)offsetY + Margin + BorderSize / 2,
											_Width - (2 * Margin + BorderSize), _Height - (2 * Margin + BorderSize));
			// The background uses the canvas color unless Custom is selected. This color also
			// drives the automatic text and border colors.
			Color bgColor = BackgroundColorType == BackColorTypes.Custom ? BackgroundColor : Parent.BackgroundColor;

			ColorBrush bgBrush = new ColorBrush(bgColor);
            GraphicsExtensions.FillRectangle(e.Graphics, bgBrush, bounds);
            if (BorderColorType != BorderColorTypes.None && BorderSize > 0)
            {
                Color borderColor = BorderColor;
                if (BorderColorType == BorderColorTypes.Auto)
                    borderColor = ChartThemes.AutoTextColor(bgColor, 160);

                ColorPen borderPen = new ColorPen(borderColor, BorderSize);
                e.Graphics.DrawRectangle(borderPen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
			}

            // Origin of the first cell inside margin, border and padding.
            int x = (int)offsetX + Margin + BorderSize + Padding;
            int y = (int)offsetY + Margin + BorderSize + Padding;
            
            int symbolPaddedWidth = SymbolSize + Padding;
            // Row pitch is the first item's height or the symbol size, whichever is larger, plus
            // Padding, the same height UpdateGlobalSizes used.
            int symbolPaddedHeight = Math.Max(_WriterAreas[0].Size.Height, SymbolSize);

            int symBaseY = y;
            int symX = x;
            int txtX = x + symbolPaddedWidth;
            int numPerSplitRow = SplitEvery == 0 ? _WriterAreas.Length : Math.Min(SplitEvery, _WriterAreas.Length);
            // When the symbol is taller than the text, the text moves down to center on it.
            // Example: symbol 20 and text 14 give 3. DrawSymbol handles the opposite case.
            int textVertOffset = Math.Max((SymbolSize - _WriterAreas[0].Size.Height) / 2, 0);
            Color usedColor = TextColor;

            if (TextColorType == ForeColorTypes.Auto)
                usedColor = ChartThemes.AutoTextColor(bgColor, 160);

            if (IsHorizontalLayout())
            {
                int dataItemIdx = 0;

                for (int i = 0; i < _WriterAreas.Length; ++i)
                {
                    // At each new row, the row is centered in the box using its summed width.
                    // Every row after the first moves down one pitch.
                    if (i % numPerSplitRow == 0)
                    {
                        int row = i / numPerSplitRow;

                        symX = x + (bounds.Width - _HzRowWidths[row]) / 2;
                        txtX = symX + symbolPaddedWidth;

                        if (i > 0)
                            symBaseY += symbolPaddedHeight + Padding;
                    }
                    else
                    {
                        // Within a row, the cell steps right by the previous cell's width, using
                        // the same formula as UpdateGlobalSizes.
                        symX += _WriterAreas[i - 1].Size.Width + SymbolSize + 3 * Padding;
                        txtX = symX + symbolPaddedWidth;
                    }

					// Turns the item counter into a slice index by skipping transparent slices.
					// Example: slice 1 transparent; at i = 1 the counter is 1 and becomes 2, then
					// the increment below makes it 3 for i = 2. With several series it is the
					// series index unchanged.
					dataItemIdx = ShownSlice(dataItemIdx);
					DrawSymbol(e, dataItemIdx, symX, symBaseY);

					// For the threshold item, its corner, pulled back by half a padding, is saved
					// for Contains. The text offset is recomputed because its template may have a
					// different height.
					if(Parent.PieSeries.Count == 1 && Parent.DataThreshold > 0 && i == _WriterAreas.Length - 1 &&
						Parent.PieSeries[0].PieSlices[dataItemIdx].Entry == null)
					{
						_ThresholdLocation = new Point(
									symX - e.ClipRectangle.Location.X - Padding / 2, 
									symBaseY - e.ClipRectangle.Location.Y - Padding / 2);
						textVertOffset = Math.Max((SymbolSize - _WriterAreas[i].Size.Height) / 2, 0);
					}

					// Text color is set on every paint, so changes to the background or theme take
					// effect.
					_WriterAreas[i].TextColor = usedColor;
					// Positions are stored relative to the clip origin, like _PosX and _PosY.
					_WriterAreas[i].Location = new Point(
						txtX - e.ClipRectangle.Location.X,
						symBaseY - e.ClipRectangle.Location.Y + textVertOffset);

					_WriterAreas[i].OnPaint(e);

					dataItemIdx++;
                }
            }
            else
            {
                int dataItemIdx = 0;

				for (int i = 0; i < _WriterAreas.Length; ++i)
				{
					// In the vertical layout each group is a column. A new column shifts right by
					// the previous column's widest cell and returns to the top; within a column
					// each item moves down one pitch.
					if (i % numPerSplitRow == 0)
					{
						int col = i / numPerSplitRow;

						if (col > 0)
						{
							symX += _VrColWidths[col - 1];
							txtX += _VrColWidths[col - 1];
						}
						symBaseY = y;
					}
					else
						symBaseY += symbolPaddedHeight + Padding;

					dataItemIdx = ShownSlice(dataItemIdx);
					DrawSymbol(e, dataItemIdx, symX, symBaseY);

					if(Parent.PieSeries.Count == 1 && Parent.DataThreshold > 0 && i == _WriterAreas.Length - 1 &&
						Parent.PieSeries[0].PieSlices[dataItemIdx].Entry == null)
					{
						_ThresholdLocation = new Point(
									symX - e.ClipRectangle.Location.X - Padding / 2, 
									symBaseY - e.ClipRectangle.Location.Y - Padding / 2);
						textVertOffset = Math.Max((SymbolSize - _WriterAreas[i].Size.Height) / 2, 0);
					}

					_WriterAreas[i].TextColor = usedColor;
					_WriterAreas[i].Location = new Point(
						txtX - e.ClipRectangle.Location.X,
						symBaseY - e.ClipRectangle.Location.Y + textVertOffset);

					_WriterAreas[i].OnPaint(e);

					dataItemIdx++;
				}
			}

			// The focus outline is drawn white and then dashed black on the same rectangle, so the
			// dashes stay visible on any background.
			if (Focused)
			{
				ColorPen focusPen = new ColorPen(Color.Black, 1);
				focusPen.DashStyle = StrokeStyle.Dash;

				Rectangle outline = new Rectangle(
					(int)offsetX + Margin - 2, 
					(int)offsetY + Margin - 2, 
					_Width - 2 * Margin + 2, _Height - 2 * Margin + 2);

				GraphicsExtensions.DrawRectangle(e.Graphics, ColorPens.White, outline);
                GraphicsExtensions.DrawRectangle(e.Graphics, focusPen, outline);
			}
		}

        /// <summary>	Paint edit label. </summary>
        ///
        /// <param name="e">	Paint Event args. </param>

        public void PaintEditLabel(PaintEventOptions e)
		{
			// No series means no template to edit.
			if(Parent.PieSeries.Count == 0)
				return;

			// The series template is edited when there are several series; otherwise the threshold
			// template if the last Contains hit the threshold item, else the data template.
			WriterManager.WriterArea editWriterArea = 
				Parent.PieSeries.Count > 1 ? SeriesWriterArea : IsThresholdClicked ? ThresholdWriterArea : DataWriterArea;
			// The template is centered in the clip rectangle and framed by Padding plus BorderSize
			// on each side. Example: clip width 400 and template width 100 give offsetX 150; with
			// Padding 9 and BorderSize 1 the box starts at 140 and is 120 wide.
			int offsetX = (int) ((e.ClipRectangle.Width - editWriterArea.Width) / 2f);
			int offsetY = (int) ((e.ClipRectangle.Height - editWriterArea.Height) / 2f);

			int width  = 2 * (BorderSize + Padding) + editWriterArea.Width;
			int height = 2 * (BorderSize + Padding) + editWriterArea.Height;

			float x = e.ClipRectangle.Location.X + offsetX - Padding - BorderSize;
			float y = e.ClipRectangle.Location.Y + offsetY - Padding - BorderSize;

			// Stored relative to the clip origin for EditRegionContains, while the drawing below
			// uses absolute coordinates.
			_EditBounds = new Rectangle(offsetX - Padding - BorderSize, offsetY - Padding - BorderSize ,width, height);

			e.Graphics.FillRectangle(ColorBrushes.White, x, y, width, height);

			ColorPen borderPen = new ColorPen(Color.Black, BorderSize);
			e.Graphics.DrawRectangle(borderPen, x, y, width - 1, height - 1);

			// The location is clip-relative, like the item areas in OnPaint.
			editWriterArea.Location = new Point(offsetX, offsetY);
			editWriterArea.OnPaint(e);

			if(Focused)
			{
				ColorPen focusPen = new ColorPen(Color.Black, 1);
				focusPen.DashStyle = StrokeStyle.Dash;

				RectangleF outline = new RectangleF(x - 2, y - 2, width + 3, height + 3);

				e.Graphics.DrawRectangle(ColorPens.White, outline.X, outline.Y, outline.Width, outline.Height);
                e.Graphics.DrawRectangle(focusPen, outline.X, outline.Y, outline.Width, outline.Height);
			}
		}

		#endregion Editing Methods

		#region Methods

        /// <summary>	Query if this legend uses a vertical layout. </summary>
        ///
        /// <returns>	true if vertical layout, false if not. </returns>

        public bool IsVerticalLayout()
        { return (Position & Positions.Horizontal) != Positions.Center; }

        /// <summary>	Query if this legend uses a horizontal layout. </summary>
        ///
        /// <returns>	true if horizontal layout, false if not. </returns>

        public bool IsHorizontalLayout()
        { return (Position & Positions.Horizontal) == Positions.Center; }

		#endregion Methods

		#region Drawing methods

		/// <summary>The first slice from index on that has a legend item: Init gives hidden (Transparent) slices none.</summary>
		private int ShownSlice(int index)
		{
			// With several series the condition fails at once and the index is returned unchanged.
			// With one series, slices 1 and 2 transparent turn index 1 into 3. Init skipped
			// exactly these slices, so items and slices stay in step.
			while(Parent.PieSeries.Count == 1 && Parent.PieSeries[0].PieSlices[index].Entry != null &&
				Parent.PieSeries[0].PieSlices[index].Entry.UserColor == Color.Transparent) index++;
			return index;
		}

        /// <summary>	Draw symbol. </summary>
        ///
        /// <param name="e">    	Paint Event args. </param>
        /// <param name="index">	Zero-based index of the. </param>
        /// <param name="X">		The x coordinate. </param>
        /// <param name="Y">		The y coordinate. </param>

		private void DrawSymbol(PaintEventOptions e, int index, int X, int Y)
		{
			// When the text is taller than the symbol, the symbol moves down to center on it.
			// Example: text 20 and symbol 10 give 5.
			int vertOffset = Math.Max((_WriterAreas[0].Size.Height - SymbolSize) / 2, 0);

			// Symbols of 16px or more get a 2px outline. The bounds shrink by the outline width.
			int outlineWidth = SymbolSize < 16 ? 1 : 2;
			Rectangle bounds = new Rectangle(X, Y + vertOffset, SymbolSize - outlineWidth, SymbolSize - outlineWidth);

            // The underlying GDI+ Graphics is taken for gradient brushes and smoothing modes.
            Graphics g = e.Graphics.Unwrap<Graphics>();

            // With several series the symbol shows that series' colors. A series with no slices
            // gets no symbol.
            if (Parent.PieSeries.Count > 1)
			{
				if(Parent.PieSeries[index].PieSlices.Count == 0)
					return;

				int colorCount = 0;
				List<Color> colors = new List<Color>();

				// Takes the base colors of up to the first three slices with positive values. When
				// the series Max is below double.Epsilon, every slice qualifies. Example: values
				// 0, 5, 3, 2 give the colors of slices 1, 2 and 3.
				for(int j = 0; j < Parent.PieSeries[index].PieSlices.Count; ++j)
				{
					if(Parent.PieSeries[index].PieSlices[j].Value > 0 ||
						Parent.PieSeries[index].Max < double.Epsilon)
					{
						colors.Add(Parent.PieSeries[index].PieSlices[j].BaseColor);
						colorCount++;
					}
					if(colorCount == 3)	break;
				}

				Brush brush = new SolidBrush(colors[0]);
				Brush brushLinGrad = new LinearGradientBrush(bounds, Color.Black, Color.White, 0f);
				Pen pen = new Pen(Color.FromArgb(50, 0, 0, 0), outlineWidth);

				ColorBlend colorBlend = new ColorBlend();

				// One color gives a solid fill. Two or three colors give a left-to-right gradient
				// (angle 0) with evenly spaced stops at 0 and 1, or at 0, 0.5 and 1.
				if(colors.Count == 1)
				{
					if (SymbolShape == SymbolShapes.Circle)
					{
						// High-quality smoothing is switched on only for ellipses and set back to
						// Default afterwards, so later drawing on the shared Graphics is
						// unaffected.
						g.SmoothingMode = SmoothingMode.HighQuality;
						g.FillEllipse(brush, bounds);
						g.SmoothingMode = SmoothingMode.Default;
					}
					else
					{
						g.FillRectangle(brush, bounds);
					}
				}
				else
				{
					colorBlend.Colors = colors.ToArray();
					colorBlend.Positions = colors.Count == 2 ? new float[] { 0.0f, 1.0f } : new float[] { 0.0f, 0.5f, 1.0f };
					((LinearGradientBrush) brushLinGrad).InterpolationColors = colorBlend;
					((LinearGradientBrush) brushLinGrad).LinearColors = colors.ToArray();

					if (SymbolShape == SymbolShapes.Circle)
					{
						g.SmoothingMode = SmoothingMode.HighQuality;
						g.FillEllipse(brushLinGrad, bounds);
						g.SmoothingMode = SmoothingMode.Default;
					}
					else
					{
						g.FillRectangle(brushLinGrad, bounds);
					}
				}

				// A faint outline (alpha 50 black) is drawn over either fill.
				if (SymbolShape == SymbolShapes.Circle)
				{
					g.SmoothingMode = SmoothingMode.HighQuality;
					g.DrawEllipse(pen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
					g.SmoothingMode = SmoothingMode.Default;
				}
				else
				{
					g.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
				}

                // GDI+ brushes and pens are disposed here because they are created on every symbol
                // draw.
                brush.Dispose();
                brushLinGrad.Dispose();
                pen.Dispose();
            }
			else
			{
                // With one series the symbol fills with the slice's fill color and is outlined in
                // its base color darkened by 30.
                Brush brush = new SolidBrush(Parent.PieSeries[0].PieSlices[index].FillColor);
                Pen pen     ;

                pen = new Pen(ChartThemes.Darken(Parent.PieSeries[0].PieSlices[index].BaseColor, 30), outlineWidth);

				if (SymbolShape == SymbolShapes.Circle)
				{
					g.SmoothingMode = SmoothingMode.HighQuality;
					g.FillEllipse(brush, bounds);
					g.DrawEllipse(pen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
					g.SmoothingMode = SmoothingMode.Default;
				}
				else
				{
					g.FillRectangle(brush, bounds);
					g.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
				}

                brush.Dispose();
                pen.Dispose();
            }
		}

		#endregion Drawing methods

		#region Save and Load methods

        /// <summary>	Attempts to parse from XML and load this chart legend. </summary>
        ///
        /// <param name="reader">	The reader. </param>

        public void FromXml(XmlReader reader)
		{
			// Attributes are read from the current element before the reader moves on. A missing
			// visible attribute reads as false; a missing enum or size attribute throws. Enum
			// names are matched case-insensitively, and the "px" suffix written by ToXml is
			// stripped before parsing.
			Visible             = Convert.ToBoolean(reader.GetAttribute("visible"));
			Position 			= (Positions) Enum.Parse(typeof(Positions), reader.GetAttribute("position"), true);

			TextColorType = (ForeColorTypes) Enum.Parse(typeof(ForeColorTypes), reader.GetAttribute("textColorType"), true);
			TextColor = System.Drawing.ColorTranslator.FromHtml(reader.GetAttribute("textColor"));

			BackgroundColorType = (BackColorTypes) Enum.Parse(typeof(BackColorTypes), reader.GetAttribute("bgColorType"), true);
			BackgroundColor = System.Drawing.ColorTranslator.FromHtml(reader.GetAttribute("bgColor"));

			BorderColorType = (BorderColorTypes) Enum.Parse(typeof(BorderColorTypes), reader.GetAttribute("borderColorType"), true);
			BorderColor = System.Drawing.ColorTranslator.FromHtml(reader.GetAttribute("borderColor"));
			BorderSize = int.Parse(reader.GetAttribute("borderSize").Replace("px", ""));

			SymbolShape = (SymbolShapes) Enum.Parse(typeof(SymbolShapes), reader.GetAttribute("symbolShape"), true);
			SymbolSize = int.Parse(reader.GetAttribute("symbolSize").Replace("px", ""));

			Margin = int.Parse(reader.GetAttribute("margin").Replace("px", ""));
			Padding = int.Parse(reader.GetAttribute("padding").Replace("px", ""));

			SplitEvery = int.Parse(reader.GetAttribute("splitEvery"));		

			// Child elements are read until the end tag matching this element's name. Elements
			// named data, series and threshold load the three templates; any other element is
			// ignored.
			string myName = reader.Name;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "data")
                    {
                        // Only the templates change here. Item areas and sizes are rebuilt only
                        // when Init or UpdateLabels runs.
                        DataWriterArea.FromXml(reader, null);
						DataWriterArea.UpdateFields();
                    }
                    else if (reader.Name == "series")
                    {
                        SeriesWriterArea.FromXml(reader, null);
						SeriesWriterArea.UpdateFields();
                    }
                    else if (reader.Name == "threshold")
                    {
                        ThresholdWriterArea.FromXml(reader, null);
                        ThresholdWriterArea.UpdateFields();
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name == myName)
                        break;
                }
            }
		}

        /// <summary>	Attempts to convert this chart legend to XML. </summary>
        ///
        /// <param name="writer">	The writer. </param>

        public void ToXml(XmlWriter writer)
		{
			// Attributes go onto the element the caller already opened, so this must run before
			// anything else is written into it. Booleans are written in lower case, which
			// Convert.ToBoolean reads back.
			writer.WriteAttributeString("visible", Visible.ToString().ToLowerInvariant());
			writer.WriteAttributeString("position", Position.ToString());
			
			writer.WriteAttributeString("textColorType", TextColorType.ToString());
			writer.WriteAttributeString("textColor", System.Drawing.ColorTranslator.ToHtml(TextColor));
			
			writer.WriteAttributeString("bgColorType", BackgroundColorType.ToString());
			writer.WriteAttributeString("bgColor", System.Drawing.ColorTranslator.ToHtml(BackgroundColor));

			writer.WriteAttributeString("borderColorType", BorderColorType.ToString());
			writer.WriteAttributeString("borderColor", System.Drawing.ColorTranslator.ToHtml(BorderColor));
			// Sizes carry a "px" suffix, which FromXml removes; splitEvery is written as a plain
			// number.
			writer.WriteAttributeString("borderSize", string.Format("{0}px", BorderSize));

			writer.WriteAttributeString("symbolShape", SymbolShape.ToString());
			writer.WriteAttributeString("symbolSize", string.Format("{0}px", SymbolSize));

			writer.WriteAttributeString("margin", string.Format("{0}px", Margin));
			writer.WriteAttributeString("padding", string.Format("{0}px", Padding));

			writer.WriteAttributeString("splitEvery", SplitEvery.ToString());
			
			// *** elements ***
			writer.WriteStartElement("data");
			DataWriterArea.ToXml(writer, null);
			writer.WriteEndElement();
			
			writer.WriteStartElement("series");
			SeriesWriterArea.ToXml(writer, null);
			writer.WriteEndElement();
			
			writer.WriteStartElement("threshold");
			ThresholdWriterArea.ToXml(writer, null);
			writer.WriteEndElement();
		}

		#endregion Save and Load methods

		#region Handlers

        /// <summary>	Creates a writer area. </summary>
        ///
        /// <param name="index">	(Optional) the index. </param>
        ///
        /// <returns>	The new writer area. </returns>
        private WriterManager.WriterArea CreateWriterArea(int index = 0)
        {
			// The per-item field entries are lambdas over index and series, so values are read
			// when the text is rendered, not when the area is created.
			WriterManager.WriterArea writerArea = new WriterManager.WriterArea(Parent.Profile);

			if(Parent.PieSeries.Count == 1)
			{
				DataSeries			series = Parent.PieSeries[0];

				// DataPercent shows the slice's Percent times 100 with a percent sign, under the
				// invariant culture. Example with format "0.0": 0.256 shows as "25.6%".
				writerArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataValue", Tools.NumberFormats            , 
					true, format => series.PieSlices[index].Value.ToString(format, CultureInfo.InvariantCulture) ));
				writerArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataPercent", Tools.NumberFormatsPercent, 
					true, format => string.Format(CultureInfo.InvariantCulture, "{0:" + format + "}%", 
					series.PieSlices[index].Percent * 100) )); 

				// A slice with no Entry is the threshold item. It gets the threshold text and the
				// DataThreshold field, and needs no tag.
				if(Parent.PieSeries[0].PieSlices[index].Entry == null)
				{
					writerArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataThreshold", new string[0], 
						false, format => Parent.DataThresholdOnPercents ? string.Format("{0}%", Parent.DataThreshold * 100) :
						string.Format("{0}", Parent.DataThreshold) ));

					writerArea.SetWriterData(ThresholdWriterArea.ToHTML());
				}
				else
				{
					// DataTag uses the slice's tag, or its 1-based slice index when the tag is
					// empty: slice 0 shows "1".
					writerArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataTag" , new string[0], 
						false, format => 
						{
							string tag = series.PieSlices[index].Entry.Tag;
							if(!string.IsNullOrEmpty(tag))
								return tag;
							else
								return string.Format("{0}", index + 1);
						}));

					writerArea.SetWriterData(DataWriterArea.ToHTML());
				}
			}
			else
			{
				// With several series, index selects the series. SeriesTag falls back to the
				// 1-based index when the title is empty, while SeriesIndex shows the 0-based
				// index.
				DataSeries			series = Parent.PieSeries[index];

				writerArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "SeriesTag", new string[0], 
					false, format => 
					{
						string tag = series.Title;
						if(!string.IsNullOrEmpty(tag))
							return tag;
						else
							return string.Format("{0}", index + 1);
					}));
				writerArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "SeriesIndex", new string[0], 
					false, format => index.ToString() ));

				writerArea.SetWriterData(SeriesWriterArea.ToHTML());
			}

			return writerArea;
        }

        /// <summary>
        /// Corner of the threshold item, clip-relative and pulled back by half a padding, set by
        /// OnPaint and read by Contains. _EditBounds is set by PaintEditLabel and read by
        /// EditRegionContains.
        /// </summary>
        private Point _ThresholdLocation;
		private Rectangle _EditBounds;

		#endregion Handlers
	}
}
