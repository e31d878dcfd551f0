/*
 * Turns data series into pie, doughnut or multi-ring slices, gives them colours and projected 2-D
 * or 3-D outlines, and paints them with labels, title, subtitle, legend and a short-lived info
 * box. DataPreprocessing rebuilds the slices from the entries and UpdateSliceColors colours them.
 * UpdateSizes then sizes the labels and legend, places the pie in PieLocation and calls
 * GenerateSlicePaths. GenerateSlicePaths fills the shared _DrawItems list, and OnPaint walks that
 * list in order. The slices must exist before UpdateSizes runs, and PieLocation must be set before
 * the outlines are built, because every outline is placed from it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using SMath.Controls;
using SMath.Manager;
using WriterManager;

namespace PieChartRegion
{
    /// <summary>
    /// The chart: data series turned into slices, their 2-D or 3-D outlines and colours, the layout
    /// of title, subtitle, legend and data labels around the pie, and the painting of it all.
    /// Everything is laid out in canvas-local coordinates; OnPaint moves the origin to
    /// e.ClipRectangle.Location.
    /// </summary>
    public partial class PieChartCanvas : RegionBase
    {
        /// <summary>
        /// Body of a 3-D chart with several series. Names are saved, so renaming one breaks files.
        /// </summary>
        public enum Pie3DShapes
        {
            /// <summary>Every ring has the full thickness.</summary>
            Cylinder,
            /// <summary>Rings grow thicker outwards, like terraces; only the outermost ring has the full thickness.</summary>
            Steps
        }

        // Kinds of path in a slice, in PathsIndex = piece * PathKinds + kind.
        private const int PathKinds = 10;
        /// <summary>
        /// The kind is packed with the piece number into PathsIndex, and PaintPie unpacks it with /
        /// and %; piece 2 with OuterVisible gives 2 * 10 + 6 = 26, and 26 / 10 = 2, 26 % 10 = 6.
        /// Draw order comes from the z values given in GenerateSlicePaths, not from these numbers.
        /// </summary>
        private const int Shadow = 0, Bottom = 1, OuterHidden = 2, InnerHidden = 3, Start = 4, End = 5,
            OuterVisible = 6, InnerVisible = 7, Top = 8, Decoration = 9;
        /// <summary>
        /// Tilt is clamped to this many degrees, so cos(tilt) never drops below about 0.17 and the
        /// top ellipse keeps some height.
        /// </summary>
        private const double MaxTilt = 80;
        /// <summary>
        /// Milliseconds; used both as the timer interval and as the age at which PaintInfo stops
        /// drawing the message.
        /// </summary>
        private const int InfoDuration = 2000;

        /// <summary>
        /// Backing fields for LabelsThreshold and LabelsThresholdOnPercents, so their setters can
        /// push the values into both label settings.
        /// </summary>
        private double _LabelsThreshold;
        private bool _LabelsThresholdOnPercents;
        /// <summary>
        /// Built by GenerateSlicePaths as one entry per path to fill, and read in list order by
        /// PaintPie; a new list replaces the old one on every rebuild.
        /// </summary>
        private List<DrawPriorityItem> _DrawItems = new List<DrawPriorityItem>();
        /// <summary>
        /// Text and start time of the message shown by ShowInfo and drawn by PaintInfo; a null
        /// title means nothing has been shown yet.
        /// </summary>
        private string _InfoTitle, _InfoMessage;
        private DateTime _InfoTime;
        private System.Timers.Timer _InfoTimer;

        public SessionProfile Profile { get; private set; }
        public List<DataSeries> PieSeries { get; private set; }
        public ChartLegend ChartLegend { get; private set; }
        public ChartLabel ChartHeader { get; private set; }
        public ChartLabel ChartFooter { get; private set; }
        public DataLabelsSettings InnerLabels { get; private set; }
        public DataLabelsSettings OuterLabels { get; private set; }
        /// <summary>The text area being edited (title, subtitle or a template), or null.</summary>
        public WriterArea WriterArea { get; set; }

        // Geometry: rotation in the pie's plane (0 = first slice starts at 12 o'clock, clockwise),
        // tilt from the top view (0 = flat 2-D), total sweep, outer diameter in px, and ratios of it.
        public int PieOrientation2D { get; set; }
        /// <summary>
        /// Tilt in degrees; Tilt clamps it to 0..MaxTilt, so negative values draw flat.
        /// </summary>
        public int PieOrientation3D { get; set; }
        /// <summary>
        /// Clamped to 1..360 in GenerateSlicePaths; each slice gets its share of this sweep, not of
        /// a full turn.
        /// </summary>
        public int PieCentralAngle { get; set; }
        public int PieDiameter { get; set; }
        /// <summary>
        /// Ratio of the diameter kept free around the pie on every side; negative values count as
        /// zero.
        /// </summary>
        public double PiePaddingRatio { get; set; }
        /// <summary>
        /// Used only with a single series, clamped to 0..0.95 of the radius.
        /// </summary>
        public double DoughnutHoleRatio { get; set; }
        /// <summary>
        /// Multiplied by the diameter and by sin(tilt) to get the drawn thickness, so a flat chart
        /// shows none.
        /// </summary>
        public double PieThicknessRatio { get; set; }
        public Pie3DShapes Pie3DShape { get; set; }
        // Several series: ring 0 (the first series) is the innermost; hole and gap are ratios of the radius.
        public double SeriesHoleRatio { get; set; }
        /// <summary>
        /// Dropped to zero by RingRadii when it would leave rings under 2 px wide.
        /// </summary>
        public double SeriesGapRatio { get; set; }
        /// <summary>
        /// When set, ring 0 starts at the centre instead of at the hole radius.
        /// </summary>
        public bool SeriesInnerIsPie { get; set; }

        public CanvasColorTypes BackgroundColorType { get; set; }
        public Color BackgroundColor { get; set; }
        public ThemeInfo Theme { get; set; }
        public int EdgeThickness { get; set; }
        public EdgeColorTypes EdgeColorType { get; set; }
        public FillColorTypes FillColorType { get; set; }
        /// <summary>
        /// Clamped to 0..255 and multiplied with the base colour's own alpha in UpdateSliceColors.
        /// </summary>
        public int FillOpacity { get; set; }
        /// <summary>Width of the rim band on the top face, as a ratio of the ring width.</summary>
        public float RimDecorationRatio { get; set; }

        /// <summary>Entries under it merge into one last slice; in percent mode a fraction of the sum.</summary>
        public double DataThreshold { get; set; }
        /// <summary>
        /// When true, DataThreshold is a fraction of the series sum (0.05 means 5 %); when false,
        /// it is compared with the raw values.
        /// </summary>
        public bool DataThresholdOnPercents { get; set; }
        /// <summary>Slices at or under it get no labels; copied to InnerLabels and OuterLabels.</summary>
        public double LabelsThreshold { get { return _LabelsThreshold; } set { _LabelsThreshold = value; SyncLabelsThreshold(); } }
        /// <summary>
        /// Both setters resync the label settings, so changing either value takes effect without a
        /// further call.
        /// </summary>
        public bool LabelsThresholdOnPercents { get { return _LabelsThresholdOnPercents; } set { _LabelsThresholdOnPercents = value; SyncLabelsThreshold(); } }
        public Color ThresholdSliceColor { get; set; }
        /// <summary>Outward offset of the merged slice, as a ratio of the radius (like DataEntry.RadialOffset).</summary>
        public float ThresholdSliceOffset { get; set; }

        /// <summary>Top-left of the top face's box, Y counted below the header.</summary>
        public Point PieLocation { get; private set; }
        /// <summary>Height of the top face's ellipse.</summary>
        public int PiePerspectiveDepth { get; private set; }
        /// <summary>Visible thickness of the thickest ring, in px.</summary>
        public int PiePerspectiveThickness { get; private set; }
        /// <summary>True while the region is being resized; the helpers then draw placeholders.</summary>
        public bool PerfEnhanceOnResize { get; set; }

        /// <summary>
        /// Sub-objects are created first, because the templates and the final UpdateSizes call use
        /// them; with no series yet, the first layout draws only the placeholder outline.
        /// </summary>
        public PieChartCanvas(SessionProfile sessionProfile) : base(sessionProfile)
        {
            this.Profile = sessionProfile;
            this.PieSeries = new List<DataSeries>();
            this.ChartLegend = new ChartLegend(this);
            this.ChartHeader = new ChartLabel(this);
            this.ChartFooter = new ChartLabel(this) { Position = Positions.BottomCenter };
            this.ChartFooter.WriterArea.Font = new Font("Arial", 9, FontStyle.Italic);
            this.InnerLabels = new DataLabelsSettings(this) { LabelLocationRatio = 0.6f };
            this.OuterLabels = new DataLabelsSettings(this);

            this.PieOrientation2D = 0;
            this.PieOrientation3D = 0;
            this.PieCentralAngle = 360;
            this.PieDiameter = 200;
            this.PiePaddingRatio = 0.05;
            this.DoughnutHoleRatio = 0;
            this.PieThicknessRatio = 0.1;
            this.Pie3DShape = Pie3DShapes.Cylinder;
            this.SeriesHoleRatio = 0.25;
            this.SeriesGapRatio = 0.02;
            this.SeriesInnerIsPie = false;

            this.BackgroundColorType = CanvasColorTypes.Custom;
            this.BackgroundColor = Color.White;
            // The default theme is looked up by its display name among the registered themes.
            this.Theme = ChartThemes.Themes.Find(x => x.Name == "Pastels (default)");
            this.EdgeThickness = 1;
            this.EdgeColorType = EdgeColorTypes.Darker;
            this.FillColorType = FillColorTypes.Inherit;
            this.FillOpacity = 255;
            this.RimDecorationRatio = 0;

            this.DataThreshold = 0;
            this.DataThresholdOnPercents = true;
            this.LabelsThreshold = 0;
            this.LabelsThresholdOnPercents = true;
            this.ThresholdSliceColor = Color.Silver;
            this.ThresholdSliceOffset = 0.1f;

            // Templates: the legend names each slice or series, the inner labels give the share and
            // the outer labels the name; the merged slice reads "Other".
            this.ChartLegend.DataWriterArea.SetWriterData(Template(Field("DataTag", "")));
            this.ChartLegend.SeriesWriterArea.SetWriterData(Template(Field("SeriesTag", "")));
            // The entity is an escaped '<', so the legend reads "Other (< threshold)" with the
            // live threshold value filled in.
            this.ChartLegend.ThresholdWriterArea.SetWriterData(Template("Other (&lt; " + Field("DataThreshold", "") + ")"));
            this.InnerLabels.DataWriterArea.SetWriterData(Template(Field("DataPercent", "0.#")));
            this.InnerLabels.ThresholdWriterArea.SetWriterData(Template(Field("DataPercent", "0.#")));
            this.OuterLabels.DataWriterArea.SetWriterData(Template(Field("DataTag", "")));
            this.OuterLabels.ThresholdWriterArea.SetWriterData(Template("Other"));

            // Init and the first UpdateSizes run only after the templates are set, so legend and
            // label sizes are measured from real content.
            this.ChartLegend.Init();
            this.UpdateSizes(false);
        }

        /// <summary>Writer data of one paragraph in the area's own font.</summary>
        private static string Template(string content)
        {
            // Wraps the content in one span and div; the empty style leaves the font to the writer
            // area.
            return "<span style=\"\"><div>" + content + "</div></span>";
        }

        private static string Field(string type, string format)
        {
            // Builds a field placeholder whose type is both the data-type and the visible text;
            // Field("DataPercent", "0.#") gives a DataPercent field formatted with the numeric
            // pattern 0.#.
            return string.Format("<span class=\"object-field\" data-category=\"Pie Chart\" data-type=\"{0}\" data-format=\"{1}\">{0}</span>", type, format);
        }

        #region Data and colours

        /// <summary>
        /// Rebuilds every series' slices from its entries (small entries merged into a last slice
        /// without Entry), gives new entries their theme colour, and rebuilds labels and legend.
        /// </summary>
        public void DataPreprocessing()
        {
            // The threshold templates show the threshold itself.
            this.ChartLegend.ThresholdWriterArea.UpdateFields();
            // The threshold fields are refreshed first, so the templates built below already show
            // the current threshold.
            this.InnerLabels.ThresholdWriterArea.UpdateFields();
            this.OuterLabels.ThresholdWriterArea.UpdateFields();
            for (int s = 0; s < this.PieSeries.Count; s++)
            {
                // Old outlines are disposed before InitSlices replaces the slice list, so no
                // GraphicsPath is left behind undisposed.
                DataSeries series = this.PieSeries[s];
                DisposeSlices(series);
                series.InitSlices();

                // Negative values count as zero in the sum and can never raise max, which starts
                // at 0; values 5, -2 and 3 give sum 8 and max 5.
                double sum = 0, max = 0;
                foreach (DataEntry entry in series.DataEntries)
                {
                    sum += Math.Max(0, entry.Value);
                    max = Math.Max(max, entry.Value);
                }
                series.Sum = sum;
                series.Max = max;

                // In percent mode the limit scales with the sum: sum 200 and threshold 0.05 give
                // 10, so entries of 4 and 6 merge into one slice of 10 with percent 0.05.
                double limit = this.DataThresholdOnPercents ? this.DataThreshold * sum : this.DataThreshold;
                double merged = 0;
                int mergedCount = 0;
                for (int i = 0; i < series.DataEntries.Count; i++)
                {
                    DataEntry entry = series.DataEntries[i];
                    // Only entries without a colour get one, so colours kept from earlier runs
                    // stay put; the colour depends on the entry's index and on the entry count.
                    if (entry.ThemeColor == Color.Empty)
                        entry.ThemeColor = ChartThemes.GetColor(this.Theme, i, series.DataEntries.Count);

                    // The DataThreshold > 0 test keeps a zero threshold from merging anything,
                    // even negative values, which would otherwise fall under a limit of 0.
                    if (this.DataThreshold > 0 && entry.Value < limit)
                    {
                        merged += entry.Value;
                        mergedCount++;
                    }
                    else
                        series.AddPieSlice(entry.Value, sum > 0 ? entry.Value / sum : 0, entry);
                }
                // The merged slice is added last and has a null Entry; that null is how colours,
                // offsets and labels recognise it as the threshold slice.
                if (mergedCount > 0)
                    series.AddPieSlice(merged, sum > 0 ? merged / sum : 0, null);

                // Labels are rebuilt for every series after its slices, with the series index s
                // linking them to it.
                series.InnerLabels = new SeriesLabels(this.InnerLabels, s);
                series.InnerLabels.Init(this.Profile);
                series.OuterLabels = new SeriesLabels(this.OuterLabels, s);
                series.OuterLabels.Init(this.Profile);
            }
            // The legend is rebuilt once, after all series have their slices, and the thresholds
            // are then copied into the label settings again.
            this.ChartLegend.Init();
            this.SyncLabelsThreshold();
        }

        /// <summary>New theme colours for every entry (random themes draw new ones).</summary>
        public void UpdateThemeColors()
        {
            // Unlike DataPreprocessing, this overwrites colours that are already set; slices only
            // pick up the new colours when UpdateSliceColors runs afterwards.
            foreach (DataSeries series in this.PieSeries)
                for (int i = 0; i < series.DataEntries.Count; i++)
                    series.DataEntries[i].ThemeColor = ChartThemes.GetColor(this.Theme, i, series.DataEntries.Count);
        }

        /// <summary>Base, fill and edge colour of every slice; a Transparent base hides it.</summary>
        public void UpdateSliceColors()
        {
            foreach (DataSeries series in this.PieSeries)
                foreach (DataItem slice in series.PieSlices)
                {
                    // Order of choice: the threshold colour for the merged slice, then the entry's
                    // user colour if it has one, then its theme colour.
                    Color baseColor = slice.Entry == null ? this.ThresholdSliceColor :
                        slice.Entry.UserColor != Color.Empty ? slice.Entry.UserColor : slice.Entry.ThemeColor;
                    // A Transparent base also makes fill and edge transparent, so the slice leaves
                    // a gap.
                    if (baseColor == Color.Transparent)
                    {
                        slice.SetColors(baseColor, baseColor, baseColor);
                        continue;
                    }

                    Color fill = this.FillColorType == FillColorTypes.Black ? Color.Black :
                        this.FillColorType == FillColorTypes.White ? Color.White : baseColor;
                    // Alpha is baseAlpha * opacity / 255 in integer arithmetic; base alpha 255
                    // with opacity 128 gives 128, and base alpha 128 with opacity 128 gives 64.
                    fill = Color.FromArgb(baseColor.A * Math.Max(0, Math.Min(255, this.FillOpacity)) / 255, fill);

                    // Any edge type not handled in the switch keeps the base colour.
                    Color edge = baseColor;
                    switch (this.EdgeColorType)
                    {
                        case EdgeColorTypes.Darker: edge = ChartThemes.Darken(baseColor, 60); break;
                        case EdgeColorTypes.Brighter: edge = ChartThemes.Brighten(baseColor, 60); break;
                        case EdgeColorTypes.Black: edge = Color.Black; break;
                        case EdgeColorTypes.White: edge = Color.White; break;
                    }
                    slice.SetColors(baseColor, fill, edge);
                }
        }

        /// <summary>
        /// Copies the canvas-wide label threshold into both label settings; the null test covers
        /// calls made before those settings exist.
        /// </summary>
        private void SyncLabelsThreshold()
        {
            foreach (DataLabelsSettings labels in new[] { this.InnerLabels, this.OuterLabels })
                if (labels != null)
                {
                    labels.Threshold = this._LabelsThreshold;
                    labels.ThresholdOnPercents = this._LabelsThresholdOnPercents;
                }
        }

        /// <summary>
        /// Only slices that already have outlines are disposed.
        /// </summary>
        private static void DisposeSlices(DataSeries series)
        {
            foreach (DataItem slice in series.PieSlices)
                if (slice.SlicePaths != null)
                    slice.Dispose();
        }

        #endregion

        #region Geometry

        /// <summary>
        /// Degrees clamped to 0..MaxTilt and turned into radians; 30 gives about 0.524.
        /// </summary>
        private double Tilt { get { return Math.Max(0, Math.Min(MaxTilt, this.PieOrientation3D)) * Math.PI / 180; } }

        /// <summary>Radii of ring k, innermost first; a single series uses DoughnutHoleRatio.</summary>
        private void RingRadii(int k, out float inner, out float outer)
        {
            // Example with three series, diameter 200, hole 0.25 and gap 0.02: r = 100, hole 25,
            // gap 2, width (100 - 25 - 4) / 3 ≈ 23.67, giving rings 25..48.67, 50.67..74.33 and
            // 76.33..100.
            float r = this.PieDiameter / 2f;
            int n = this.PieSeries.Count;
            // A single series (or none) is one ring from the clamped doughnut hole to the rim.
            if (n <= 1)
            {
                inner = r * (float)Math.Max(0, Math.Min(0.95, this.DoughnutHoleRatio));
                outer = r;
                return;
            }
            float hole = r * (float)Math.Max(0, Math.Min(0.9, this.SeriesHoleRatio));
            float gap = r * (float)Math.Max(0, this.SeriesGapRatio);
            float width = (r - hole - (n - 1) * gap) / n;
            // When the gaps leave rings under 2 px wide, the gaps go and the free band is shared
            // out evenly.
            if (width < 2)
            {
                gap = 0;
                width = (r - hole) / n;
            }
            inner = hole + k * (width + gap);
            outer = inner + width;
            if (k == 0 && this.SeriesInnerIsPie)
                inner = 0;
        }

        /// <summary>3-D height of ring k in px, before projection.</summary>
        private double RingThickness(int k)
        {
            // A negative ratio counts as zero; with Steps the thickness grows with the ring index,
            // so ratio 0.1, diameter 200 and three series give 6.67, 13.33 and 20 px.
            double thickness = Math.Max(0, this.PieThicknessRatio) * this.PieDiameter;
            int n = this.PieSeries.Count;
            return this.Pie3DShape == Pie3DShapes.Steps && n > 1 ? thickness * (k + 1) / n : thickness;
        }

        /// <summary>
        /// Depends on PiePerspectiveThickness, so it is right only after UpdatePieSizes; diameter
        /// 200 at tilt 30 gives ceil(0.03 * 200 * 0.5) + 1 = 4 px, and a flat pie gets none.
        /// </summary>
        private int ShadowDepth { get { return PiePerspectiveThickness > 0 ? (int)Math.Ceiling(0.03 * this.PieDiameter * Math.Sin(Tilt)) + 1 : 0; } }

        /// <summary>Projected sizes of the pie and of each ring.</summary>
        public void UpdatePieSizes()
        {
            // Diameter 200 at tilt 60: the depth is 200 * 0.5 = 100 and the thickness 0.1 * 200 *
            // 0.866 ≈ 17 px; the depth never drops below 1.
            double cos = Math.Cos(Tilt), sin = Math.Sin(Tilt);
            this.PiePerspectiveDepth = Math.Max(1, (int)Math.Round(this.PieDiameter * cos));
            this.PiePerspectiveThickness = (int)Math.Round(Math.Max(0, this.PieThicknessRatio) * this.PieDiameter * sin);
            // Each series also gets the diameter and depth of its own outer ring.
            for (int k = 0; k < this.PieSeries.Count; k++)
            {
                float inner, outer;
                RingRadii(k, out inner, out outer);
                this.PieSeries[k].PieDiameter = (int)Math.Round(2 * outer);
                this.PieSeries[k].PiePerspectiveDepth = Math.Max(1, (int)Math.Round(2 * outer * cos));
            }
        }

        /// <summary>
        /// Angles, boxes, anchor points and outlines of every slice, and the draw order. A slice is
        /// cut where its walls turn from the front half to the back half (plane angles 0 and 180);
        /// each piece's walls are visible or hidden as a whole. Top, bottom, shadow, rim and the two
        /// end faces are kept in the first piece.
        /// </summary>
        public void GenerateSlicePaths()
        {
            // The draw list is rebuilt from scratch, so stale entries never survive a layout.
            this._DrawItems = new List<DrawPriorityItem>();
            double cos = Math.Cos(Tilt), sin = Math.Sin(Tilt);
            float radius = this.PieDiameter / 2f;
            int header = this.ChartHeader.Visible ? this.ChartHeader.Height : 0;
            // PieLocation's Y excludes the header, so the header height is added here; the centre
            // sits half the projected depth below the box's top edge.
            PointF center = new PointF(this.PieLocation.X + radius, header + this.PieLocation.Y + (float)(this.PieDiameter * cos / 2));
            // The total sweep is clamped to 1..360 degrees.
            double total = Math.Max(1, Math.Min(360, this.PieCentralAngle));
            int shadow = this.ShadowDepth;

            for (int k = 0; k < this.PieSeries.Count; k++)
            {
                float ri, ro;
                RingRadii(k, out ri, out ro);
                // Rings stand on one base: a thinner ring's top lies lower.
                float thickness = (float)(RingThickness(k) * sin);
                float lift = (float)(RingThickness(this.PieSeries.Count - 1) * sin) - thickness;
                // Radius where the rim band begins, with the ratio capped at 0.99; ro 100, ri 50
                // and ratio 0.1 give 95.
                float rd = ro - Math.Max(0, Math.Min(0.99f, this.RimDecorationRatio)) * (ro - ri);
                // Below half a pixel of thickness there are no walls, bottom or shadow, only tops
                // and rims.
                bool solid = thickness >= 0.5f;
                // Screen Y grows downwards, so 270 degrees points to 12 o'clock and rising angles
                // run clockwise.
                double angle = 270 + this.PieOrientation2D;

                for (int j = 0; j < this.PieSeries[k].PieSlices.Count; j++)
                {
                    DataItem slice = this.PieSeries[k].PieSlices[j];
                    // Share 0.25 of a 360 sweep gives 90 degrees: start 270, end 360 and mid 315;
                    // the next slice starts at 360.
                    double start = angle, sweep = Math.Max(0, slice.Percent) * total, end = start + sweep;
                    double mid = (start + end) / 2;
                    angle = end;

                    // A slice that fills the whole turn has nowhere to move to.
                    float offset = sweep >= 359.99 ? 0 : (slice.Entry == null ? this.ThresholdSliceOffset : slice.Entry.RadialOffset) * radius;
                    // The slice moves along its mid angle; the Y part is compressed by cos(tilt)
                    // on screen, and offsetY is also added to z so that slices pushed forward draw
                    // later.
                    double offsetY = offset * Sin(mid);
                    PointF top = new PointF(center.X + (float)(offset * Cos(mid)), center.Y + lift + (float)(offsetY * cos));
                    PointF bottom = new PointF(top.X, top.Y + thickness);
                    // The shadow is shifted right by half its depth and down by its full depth.
                    PointF shade = new PointF(bottom.X + shadow / 2f, bottom.Y + shadow);

                    slice.Orientation2D = this.PieOrientation2D;
                    slice.Thickness = (int)Math.Round(thickness);
                    slice.CenterPoint = top;
                    // Outer rim point at the slice's mid angle.
                    slice.OrientationPoint = PointAt(top, ro, mid, cos);
                    slice.TopBox = Box(top, ro, cos);
                    slice.BottomBox = Box(bottom, ro, cos);
                    slice.ShadowBox = Box(shade, ro, cos);
                    slice.DecorationBox = Box(top, rd, cos);
                    slice.TopHoleBox = Box(top, ri, cos);
                    slice.BottomHoleBox = Box(bottom, ri, cos);
                    slice.ShadowHoleBox = Box(shade, ri, cos);
                    // Screen direction of the mid ray after projection; mid 45 at tilt 60 gives
                    // atan2(0.707 * 0.5, 0.707) ≈ 26.6 degrees.
                    double orientation = Math.Atan2(ro * Sin(mid) * cos, ro * Cos(mid)) * 180 / Math.PI;
                    slice.SetAngles(Normalize(start), Normalize(end), (float)sweep, Normalize(orientation));

                    // Pieces: cut at every multiple of 180 degrees inside the slice.
                    List<double> cuts = new List<double> { start };
                    // Start 300 and end 420 give cuts at 300, 360 and 420: the piece from 300 to
                    // 360 is in the back half and the piece from 360 to 420 in the front. The 1e-6
                    // margin avoids an empty piece when the end falls on a cut.
                    for (double cut = Math.Floor(start / 180) * 180 + 180; cut < end - 1e-6; cut += 180)
                        cuts.Add(cut);
                    cuts.Add(end);

                    if (slice.SlicePaths != null)
                        slice.Dispose();
                    // One SlicePaths per piece even for an empty slice, so PathsIndex / PathKinds
                    // always points into the array; empty slices get no outlines and no draw
                    // items.
                    slice.SlicePaths = new SlicePaths[cuts.Count - 1];
                    for (int p = 0; p < slice.SlicePaths.Length; p++)
                        slice.SlicePaths[p] = new SlicePaths();
                    if (sweep < 0.01)
                        continue;

                    SlicePaths first = slice.SlicePaths[0];
                    AddSector(first.TopPath, top, ro, ri, cos, start, sweep);
                    // Z bands: shadow about 0, bottom 1e6, hidden walls and faces 2e6, visible
                    // faces 3e6, visible walls 4e6 and tops 5e6; within a band, offsetY or the
                    // depth term orders the items. The 10 * k step sorts tops by ring, with the
                    // rim one step after its ring's top.
                    AddItem(k, j, 0, Top, 5e6 + 10 * k);
                    // The rim is drawn only if its band is at least half a pixel wide.
                    if (rd < ro - 0.5f)
                    {
                        AddSector(first.DecorationPath, top, ro, rd, cos, start, sweep);
                        AddItem(k, j, 0, Decoration, 5e6 + 10 * k + 1);
                    }
                    if (!solid)
                        continue;

                    AddSector(first.BottomPath, bottom, ro, ri, cos, start, sweep);
                    AddItem(k, j, 0, Bottom, 1e6 + offsetY);
                    AddSector(first.ShadowPath, shade, ro, ri, cos, start, sweep);
                    AddItem(k, j, 0, Shadow, offsetY);

                    // A full turn has no cut ends, so it gets no end faces.
                    if (sweep < 359.99)
                    {
                        // End faces: visible when their outward normal points to the viewer.
                        first.StartPathVisibility = Cos(start) < -1e-6 ? Visibility.Visible : Visibility.Hidden;
                        first.EndPathVisibility = Cos(end) > 1e-6 ? Visibility.Visible : Visibility.Hidden;
                        AddFace(first.StartPath, top, bottom, ri, ro, cos, start);
                        AddFace(first.EndPath, top, bottom, ri, ro, cos, end);
                        // Each face is placed in depth by its mid-radius point, so faces nearer
                        // the viewer sort later within their band.
                        double depth = (ri + ro) / 2;
                        AddItem(k, j, 0, Start, (first.StartPathVisibility == Visibility.Visible ? 3e6 : 2e6) + offsetY + depth * Sin(start));
                        AddItem(k, j, 0, End, (first.EndPathVisibility == Visibility.Visible ? 3e6 : 2e6) + offsetY + depth * Sin(end));
                    }

                    for (int p = 0; p < slice.SlicePaths.Length; p++)
                    {
                        double a = cuts[p], b = cuts[p + 1], m = (a + b) / 2;
                        // Mid angle 390 has sin 0.5, so the piece is in front. There the outer
                        // wall faces the viewer and the inner wall faces away; in the back half it
                        // is the other way round.
                        bool front = Sin(m) > 0;
                        GraphicsPath outer = front ? slice.SlicePaths[p].OuterVisiblePath : slice.SlicePaths[p].OuterHiddenPath;
                        AddWall(outer, top, bottom, ro, cos, a, b);
                        AddItem(k, j, p, front ? OuterVisible : OuterHidden, (front ? 4e6 : 2e6) + offsetY + ro * Sin(m));
                        // A pie with no hole has no inner wall.
                        if (ri > 0.5f)
                        {
                            GraphicsPath inner = front ? slice.SlicePaths[p].InnerHiddenPath : slice.SlicePaths[p].InnerVisiblePath;
                            AddWall(inner, top, bottom, ri, cos, a, b);
                            AddItem(k, j, p, front ? InnerHidden : InnerVisible, (front ? 2e6 : 4e6) + offsetY + ri * Sin(m));
                        }
                    }
                }
            }
            // Shadows, bottoms, hidden walls and faces, visible faces, visible walls (back to front),
            // then tops and rims ring by ring from the innermost.
            this._DrawItems.Sort();
        }

        private void AddItem(int series, int slice, int piece, int kind, double zIndex)
        {
            // Packs piece and kind into one index, which PaintPie unpacks with / and %.
            this._DrawItems.Add(new DrawPriorityItem(series, slice, piece * PathKinds + kind, zIndex));
        }

        /// <summary>
        /// Degree versions of Math.Cos and Math.Sin.
        /// </summary>
        private static double Cos(double degrees) { return Math.Cos(degrees * Math.PI / 180); }
        private static double Sin(double degrees) { return Math.Sin(degrees * Math.PI / 180); }

        private static float Normalize(double degrees)
        {
            // C#'s % keeps the sign, so -30 becomes 330 here, and 450 becomes 90.
            double result = degrees % 360;
            return (float)(result < 0 ? result + 360 : result);
        }

        private static PointF PointAt(PointF center, float radius, double degrees, double cos)
        {
            // Point on the tilted circle: X at full radius, Y shortened by cos(tilt).
            return new PointF(center.X + (float)(radius * Cos(degrees)), center.Y + (float)(radius * Sin(degrees) * cos));
        }

        private static RectangleF Box(PointF center, float radius, double cos)
        {
            // Bounding box of the projected ellipse; radius 100 at cos 0.5 gives a box 200 by 100
            // around the centre.
            return new RectangleF(center.X - radius, center.Y - (float)(radius * cos), 2 * radius, (float)(2 * radius * cos));
        }

        /// <summary>Arc of the ellipse of a tilted circle, as Bézier curves; angles are in the pie's plane.</summary>
        private static void AddArc(GraphicsPath path, PointF center, float radius, double cos, double start, double sweep)
        {
            // Each Bézier spans at most 90 degrees; a 135-degree sweep becomes two segments of
            // 67.5 degrees.
            int count = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweep) / 90));
            double step = sweep / count * Math.PI / 180, a = start * Math.PI / 180;
            // Handle length for a circular arc of this step (about 0.552 for 90 degrees); it is
            // computed on the unit circle and then scaled by rx and ry. A negative sweep makes
            // step and k negative, so the arc runs backwards.
            double k = 4.0 / 3.0 * Math.Tan(step / 4);
            float rx = radius, ry = (float)(radius * cos);
            for (int i = 0; i < count; i++, a += step)
            {
                double b = a + step;
                path.AddBezier(
                    center.X + rx * (float)Math.Cos(a), center.Y + ry * (float)Math.Sin(a),
                    center.X + rx * (float)(Math.Cos(a) - k * Math.Sin(a)), center.Y + ry * (float)(Math.Sin(a) + k * Math.Cos(a)),
                    center.X + rx * (float)(Math.Cos(b) + k * Math.Sin(b)), center.Y + ry * (float)(Math.Sin(b) - k * Math.Cos(b)),
                    center.X + rx * (float)Math.Cos(b), center.Y + ry * (float)Math.Sin(b));
            }
        }

        /// <summary>A ring sector (or pie sector when inner is 0); a full turn gives two closed ellipses.</summary>
        private static void AddSector(GraphicsPath path, PointF center, float outer, float inner, double cos, double start, double sweep)
        {
            // A full turn is two closed ellipses; with GraphicsPath's default alternate fill the
            // inner one stays unfilled as the hole.
            if (sweep >= 359.99)
            {
                AddArc(path, center, outer, cos, start, 360);
                path.CloseFigure();
                if (inner > 0.5f)
                {
                    AddArc(path, center, inner, cos, start, 360);
                    path.CloseFigure();
                }
                return;
            }
            AddArc(path, center, outer, cos, start, sweep);
            // The inner arc runs backwards so the outline is one closed loop; without a hole, a
            // line to the centre closes the wedge.
            if (inner > 0.5f)
                AddArc(path, center, inner, cos, start + sweep, -sweep);
            else
                path.AddLine(PointAt(center, outer, start + sweep, cos), center);
            path.CloseFigure();
        }

        private static void AddWall(GraphicsPath path, PointF top, PointF bottom, float radius, double cos, double from, double to)
        {
            // Top arc forwards, then bottom arc backwards, gives the closed wall band between
            // them.
            AddArc(path, top, radius, cos, from, to - from);
            AddArc(path, bottom, radius, cos, to, from - to);
            path.CloseFigure();
        }

        private static void AddFace(GraphicsPath path, PointF top, PointF bottom, float inner, float outer, double cos, double degrees)
        {
            // Quadrilateral in the plane of the cut at this angle, from the inner to the outer
            // radius and from the top to the bottom.
            path.AddPolygon(new PointF[] {
                PointAt(top, inner, degrees, cos), PointAt(top, outer, degrees, cos),
                PointAt(bottom, outer, degrees, cos), PointAt(bottom, inner, degrees, cos) });
        }

        #endregion

        #region Layout

        /// <summary>
        /// Full layout: label and legend sizes, room for them and for title and subtitle, the pie's
        /// place and the canvas size, then the slice outlines; LayoutChanged tells the region. With
        /// fast (while resizing) the label texts are not rebuilt from their templates.
        /// </summary>
        public void UpdateSizes(bool fast)
        {
            // Pie sizes come first, because ShadowDepth and the block height below read them.
            this.SyncLabelsThreshold();
            this.UpdatePieSizes();
            // In fast mode only the legend's overall sizes are refreshed, and the label texts keep
            // their last state.
            if (!fast)
            {
                this.ChartLegend.UpdateLabels();
                foreach (DataSeries series in this.PieSeries)
                {
                    if (series.InnerLabels != null) series.InnerLabels.UpdateLabels();
                    if (series.OuterLabels != null) series.OuterLabels.UpdateLabels();
                }
            }
            else
                this.ChartLegend.UpdateGlobalSizes();
            this.ChartHeader.CalculateSize();
            this.ChartFooter.CalculateSize();

            // Room for labels that sit on or outside the rim.
            int side = 0, above = 0, below = 0;
            double cos = Math.Cos(Tilt);
            foreach (DataLabelsSettings labels in new[] { this.InnerLabels, this.OuterLabels })
            {
                // Only labels at or beyond the rim need extra room; ratio 1.3 at diameter 200 adds
                // 30 px at the sides and 30 * cos(tilt) above and below.
                if (!labels.Visible || labels.LabelLocationRatio < 1)
                    continue;
                double beyond = (labels.LabelLocationRatio - 1) * this.PieDiameter / 2;
                foreach (DataSeries series in this.PieSeries)
                {
                    SeriesLabels seriesLabels = labels == this.InnerLabels ? series.InnerLabels : series.OuterLabels;
                    if (seriesLabels == null || series.PieSlices.Count == 0)
                        continue;
                    side = Math.Max(side, seriesLabels.GetLateralWidthRequired() + (int)Math.Ceiling(beyond));
                    above = Math.Max(above, seriesLabels.GetTopHeightRequired() + (int)Math.Ceiling(beyond * cos));
                    below = Math.Max(below, seriesLabels.GetBottomHeightRequired() + (int)Math.Ceiling(beyond * cos));
                }
            }

            // Slices moved out of the pie (RadialOffset, ThresholdSliceOffset) take room too.
            float offset = 0;
            foreach (DataSeries series in this.PieSeries)
                foreach (DataItem slice in series.PieSlices)
                    offset = Math.Max(offset, slice.Entry == null ? this.ThresholdSliceOffset : slice.Entry.RadialOffset);
            // Padding plus the largest slice offset, which is offset * radius, plus the edge
            // width; padding 0.05, offset 0.1, diameter 200 and edge 1 give 20 + 1 = 21 px.
            int pad = (int)Math.Ceiling((Math.Max(0, this.PiePaddingRatio) + offset / 2) * this.PieDiameter) + this.EdgeThickness;
            // With side room 40 and pad 21, a pie of 200 needs a block 2 * 61 + 200 = 322 px wide.
            int blockWidth = 2 * (side + pad) + this.PieDiameter;
            int blockHeight = above + 2 * pad + this.PiePerspectiveDepth + this.PiePerspectiveThickness + this.ShadowDepth + below;

            bool legend = this.ChartLegend.Visible && this.PieSeries.Count > 0;
            int legendWidth = legend ? this.ChartLegend.Width : 0, legendHeight = legend ? this.ChartLegend.Height : 0;
            // The legend position is split by the masks: a legend not horizontally centred goes
            // beside the block, a centred one at top or bottom is stacked, and a centred, middle
            // one shares the block's area.
            Positions horizontal = this.ChartLegend.Position & Positions.Horizontal;
            Positions vertical = this.ChartLegend.Position & Positions.Vertical;
            bool beside = legend && horizontal != Positions.Center;
            bool stacked = legend && horizontal == Positions.Center && vertical != Positions.Middle;

            int header = this.ChartHeader.Visible ? this.ChartHeader.Height : 0;
            int footer = this.ChartFooter.Visible ? this.ChartFooter.Height : 0;
            int width = beside ? blockWidth + legendWidth : Math.Max(blockWidth, legendWidth);
            width = Math.Max(width, Math.Max(this.ChartHeader.Visible ? this.ChartHeader.Width : 0, this.ChartFooter.Visible ? this.ChartFooter.Width : 0));
            int main = stacked ? blockHeight + legendHeight : Math.Max(blockHeight, legendHeight);

            // A legend on the left pushes the block right by its width, and any width left over,
            // for example from a wider title, is split evenly on both sides.
            int x = beside ? (horizontal == Positions.Left ? legendWidth : 0) + (width - legendWidth - blockWidth) / 2 : (width - blockWidth) / 2;
            // A stacked legend on top pushes the block down; otherwise the block is centred
            // vertically in the main area.
            int y = stacked ? (vertical == Positions.Top ? legendHeight : 0) : (main - blockHeight) / 2;
            this.PieLocation = new Point(x + side + pad, y + above + pad);
            // The canvas is never smaller than 1 by 1, and its height includes the header and
            // footer.
            this.Size = new Size(Math.Max(1, width), Math.Max(1, header + main + footer));

            // Outlines are built after PieLocation is final, since their centre comes from it.
            this.GenerateSlicePaths();
            this.OnLayoutChanged(); // the region takes the new size
        }

        #endregion

        #region Painting

        public override void OnPaint(PaintEventOptions e)
        {
            Graphics g = e.Graphics.Unwrap<Graphics>();
            // The graphics state is saved, so the translation and any helper changes are undone in
            // finally even if painting throws.
            GraphicsState state = g.Save();
            // After this, everything draws in canvas-local coordinates, and the helpers get a copy
            // of the options whose bounds start at the origin.
            g.TranslateTransform(e.ClipRectangle.X, e.ClipRectangle.Y);
            Rectangle bounds = new Rectangle(0, 0, this.Size.Width, this.Size.Height);
            PaintEventOptions local = new PaintEventOptions(g, bounds);
            try
            {
                // Colour behind the chart, used only to choose a readable border colour; in
                // transparent mode it is the control's own back colour.
                Color background = this.BackgroundColorType == CanvasColorTypes.Transparent ? this.BackColor : this.BackgroundColor;
                // Only the Custom type fills the background.
                if (this.BackgroundColorType == CanvasColorTypes.Custom)
                    using (Brush brush = new SolidBrush(this.BackgroundColor))
                        g.FillRectangle(brush, bounds);
                if (this.Border)
                    using (Pen pen = new Pen(ChartThemes.AutoTextColor(background, 160)))
                        g.DrawRectangle(pen, 0, 0, bounds.Width - 1, bounds.Height - 1);

                // Paint order: pie, labels on it, title, subtitle and legend, then interaction
                // marks, with the info box last and on top.
                PaintPie(g);
                PaintLabels(g, local);

                if (this.ChartHeader.Visible)
                    this.ChartHeader.OnPaint(local);
                if (this.ChartFooter.Visible)
                    this.ChartFooter.OnPaint(local);
                if (this.ChartLegend.Visible)
                    this.ChartLegend.OnPaint(local);
                PaintInteraction(local);
                PaintInfo(g, bounds);
            }
            finally
            {
                g.Restore(state);
            }
        }

        private void PaintPie(Graphics g)
        {
            // Smoothing is switched on for the pie only and restored afterwards.
            SmoothingMode smoothing = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // With no series, a dashed ellipse at alpha 60 marks where the pie will be.
            if (this.PieSeries.Count == 0)
            {
                // No data yet: a faint outline shows where the pie goes.
                using (Pen pen = new Pen(Color.FromArgb(60, ChartThemes.AutoTextColor(this.BackgroundColor))) { DashStyle = DashStyle.Dash })
                    g.DrawEllipse(pen, this.PieLocation.X, (this.ChartHeader.Visible ? this.ChartHeader.Height : 0) + this.PieLocation.Y,
                        this.PieDiameter, this.PiePerspectiveDepth);
            }

            // One brush and one pen are reused, with their colour changed for each path.
            using (SolidBrush brush = new SolidBrush(Color.Black))
            using (Pen pen = new Pen(Color.Black, Math.Max(1, this.EdgeThickness)) { LineJoin = LineJoin.Round })
                foreach (DrawPriorityItem item in this._DrawItems)
                {
                    // Items that point past the current series or slices are skipped, so a draw
                    // list built before a data change can't index out of range.
                    if (item.SeriesIndex >= this.PieSeries.Count || item.SliceIndex >= this.PieSeries[item.SeriesIndex].PieSlices.Count)
                        continue;
                    DataItem slice = this.PieSeries[item.SeriesIndex].PieSlices[item.SliceIndex];
                    if (slice.Hidden || slice.SlicePaths == null)
                        continue;
                    // The piece is the index divided by PathKinds; the remainder chooses the path
                    // and its shade below.
                    SlicePaths paths = slice.SlicePaths[item.PathsIndex / PathKinds];
                    Color fill = slice.FillColor;
                    GraphicsPath path;
                    bool edge = true;
                    // Shades by kind: bottoms and hidden walls darkened by 50, end faces by 25,
                    // outer visible walls by 40 and inner visible walls by 60, tops plain and rims
                    // brightened by 50; shadows are black at alpha 40 with no edge.
                    switch (item.PathsIndex % PathKinds)
                    {
                        case Shadow: path = paths.ShadowPath; fill = Color.FromArgb(40, Color.Black); edge = false; break;
                        case Bottom: path = paths.BottomPath; fill = ChartThemes.Darken(fill, 50); break;
                        case OuterHidden: path = paths.OuterHiddenPath; fill = ChartThemes.Darken(fill, 50); break;
                        case InnerHidden: path = paths.InnerHiddenPath; fill = ChartThemes.Darken(fill, 50); break;
                        case Start: path = paths.StartPath; fill = ChartThemes.Darken(fill, 25); break;
                        case End: path = paths.EndPath; fill = ChartThemes.Darken(fill, 25); break;
                        case OuterVisible: path = paths.OuterVisiblePath; fill = ChartThemes.Darken(fill, 40); break;
                        case InnerVisible: path = paths.InnerVisiblePath; fill = ChartThemes.Darken(fill, 60); break;
                        case Decoration: path = paths.DecorationPath; fill = ChartThemes.Brighten(fill, 50); edge = false; break;
                        default: path = paths.TopPath; break;
                    }
                    brush.Color = fill;
                    g.FillPath(brush, path);
                    // Edges are skipped for shadows and rims and when EdgeThickness is 0.
                    if (edge && this.EdgeThickness > 0)
                    {
                        pen.Color = slice.EdgesColor;
                        g.DrawPath(pen, path);
                    }
                }
            g.SmoothingMode = smoothing;
        }

        /// <summary>Leader lines, then inner and outer labels, of every slice that is drawn.</summary>
        private void PaintLabels(Graphics g, PaintEventOptions e)
        {
            // Leader lines are drawn in a first pass for every slice, so no line crosses a label
            // text drawn in the second pass; only labels at or beyond the rim get lines.
            SmoothingMode smoothing = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            foreach (DataLabelsSettings labels in new[] { this.InnerLabels, this.OuterLabels })
                if (labels.Visible && labels.LabelLocationRatio >= 1)
                    foreach (DataSeries series in this.PieSeries)
                        for (int i = 0; i < series.PieSlices.Count; i++)
                            if (IsDrawn(series.PieSlices[i]))
                                (labels == this.InnerLabels ? series.InnerLabels : series.OuterLabels).DrawLeaderLines(g, i);
            g.SmoothingMode = smoothing;

            foreach (DataLabelsSettings labels in new[] { this.InnerLabels, this.OuterLabels })
                if (labels.Visible)
                    foreach (DataSeries series in this.PieSeries)
                        for (int i = 0; i < series.PieSlices.Count; i++)
                            if (IsDrawn(series.PieSlices[i]))
                                (labels == this.InnerLabels ? series.InnerLabels : series.OuterLabels).PaintLabels(e, i);
        }

        /// <summary>
        /// Same tests PaintPie applies, plus a zero sweep, which has no outlines to label.
        /// </summary>
        private static bool IsDrawn(DataItem slice)
        {
            return !slice.Hidden && slice.SweepAngle >= 0.01f && slice.SlicePaths != null;
        }

        /// <summary>Shows a short message on the chart for a couple of seconds.</summary>
        public void ShowInfo(string title, string msg)
        {
            // The message and its start time are stored before the timer is restarted, so
            // PaintInfo's age check starts from now.
            this._InfoTitle = title;
            this._InfoMessage = msg;
            this._InfoTime = DateTime.Now;
            if (this._InfoTimer == null)
            {
                // Created once; with AutoReset off it fires a single time, to repaint when the
                // message has expired.
                this._InfoTimer = new System.Timers.Timer(InfoDuration) { AutoReset = false };
                this._InfoTimer.Elapsed += (sender, args) => this.Invalidate();
            }
            // Stop and then Start restarts the countdown, so a new message gets its full time.
            this._InfoTimer.Stop();
            this._InfoTimer.Start();
            this.Invalidate();
        }

        private void PaintInfo(Graphics g, Rectangle bounds)
        {
            // PaintInfo checks the age itself, so any repaint after InfoDuration drops the box
            // even without the timer.
            if (this._InfoTitle == null || (DateTime.Now - this._InfoTime).TotalMilliseconds >= InfoDuration)
                return;
            using (Font titleFont = new Font("Arial", 9, FontStyle.Bold))
            using (Font font = new Font("Arial", 9))
            using (Brush back = new SolidBrush(Color.FromArgb(210, 40, 40, 40)))
            {
                // The box is the widest line plus 16 px and both heights plus 12 px, centred on
                // the canvas, with the text 8 px from the left and 6 px from the top.
                SizeF titleSize = g.MeasureString(this._InfoTitle, titleFont);
                SizeF size = g.MeasureString(this._InfoMessage ?? string.Empty, font);
                float width = Math.Max(titleSize.Width, size.Width) + 16, height = titleSize.Height + size.Height + 12;
                float x = (bounds.Width - width) / 2, y = (bounds.Height - height) / 2;
                g.FillRectangle(back, x, y, width, height);
                g.DrawString(this._InfoTitle, titleFont, Brushes.White, x + 8, y + 6);
                g.DrawString(this._InfoMessage ?? string.Empty, font, Brushes.White, x + 8, y + 6 + titleSize.Height);
            }
        }

        #endregion
    }
}
