/*
 * Captures the pie chart canvas's settings into a snapshot object, writes them back onto a canvas
 * later, and compares two snapshots. The constructor reads every setting from the canvas of the
 * region it is given, including per-slice theme colors and radial offsets and one nested
 * writer-area step per text area. Apply writes the settings back in groups: pie geometry and
 * colors, then the legend, header, footer, inner labels and outer labels. It then makes the canvas
 * recompute sizes, data and slice colors before handing over to the base step. Equals compares
 * every stored field plus the base step's Border.
 */
using System.Drawing;
using System.Collections.Generic;

using SMath.Manager;
using SMath.Controls;
using SMath.Math;
using SMath.Math.Symbolic;

using WriterManager;

namespace PieChartRegion {
    /// <summary>
    /// One immutable snapshot of a pie chart canvas, taken at construction; no field is reassigned
    /// after the constructor, so Apply can be called on the same step more than once and writes the
    /// same values each time.
    /// </summary>
    public class PieChartHistoryStep : HistoryStepBase {

        /// <summary>
        /// Most fields share the name of the canvas property they mirror. The exceptions are
        /// Orientation2D/Orientation3D (PieOrientation2D/PieOrientation3D), PieAngle
        /// (PieCentralAngle), CanvasBorder (Border), CanvasBgType (BackgroundColorType) and
        /// CanvasBgColor (BackgroundColor). Each of these is read in the constructor and written
        /// back in Apply.
        /// </summary>
        int Orientation2D;
        int Orientation3D;
        /// <summary>
        /// Mirrors canvas.PieCentralAngle and is the last test in the chain inside Equals.
        /// </summary>
        int PieAngle;
        int PieDiameter;
        /// <summary>
        /// Double ratios like this one are compared in Equals with object.Equals rather than !=.
        /// The values are boxed and Double.Equals is used, so two NaN values count as equal, where
        /// == would call them different.
        /// </summary>
        double PiePaddingRatio;
        double DoughnutHoleRatio;
        /// <summary>
        /// Holds the canvas's PieThicknessRatio.
        /// </summary>
        double PieThicknessRatio;
        /// <summary>
        /// Holds a value of the enum nested in PieChartCanvas; Apply assigns it without the this.
        /// prefix, which has the same effect as the lines around it.
        /// </summary>
        PieChartCanvas.Pie3DShapes Pie3DShape;
        double SeriesHoleRatio;
        double SeriesGapRatio;
        bool SeriesInnerIsPie;
        bool CanvasBorder;
        /// <summary>
        /// Background type and color are kept as a pair and restored together in Apply, next to
        /// CanvasBorder.
        /// </summary>
        CanvasColorTypes CanvasBgType;
        Color CanvasBgColor;
        /// <summary>
        /// Apply restores Theme before the canvas.UpdateSliceColors call at its end, so the slice
        /// colors are rebuilt with the restored theme.
        /// </summary>
        ThemeInfo Theme;

        int EdgeThickness;
        EdgeColorTypes EdgeColorType;
        FillColorTypes FillColorType;
        int FillOpacity;

        /// <summary>
        /// A float, unlike the double ratios above; it is also compared through object.Equals,
        /// which uses Single.Equals on the boxed values.
        /// </summary>
        float RimDecorationRatio;

        /// <summary>
        /// Each threshold is stored as a flag plus a value, for data and for labels. Apply writes
        /// all four before canvas.DataPreprocessing runs, so that call works from the restored
        /// pair.
        /// </summary>
        bool DataThresholdOnPercents;
        double DataThreshold;
        bool LabelsThresholdOnPercents;
        double LabelsThreshold;
        /// <summary>
        /// Color and offset of the threshold slice are saved and restored together, just after the
        /// threshold values.
        /// </summary>
        Color ThresholdSliceColor;
        float ThresholdSliceOffset;

        Color[][] ThemeColors;      //ThemeColors[seriesIndex][dataentryIndex]
        /// <summary>
        /// Same [seriesIndex][dataentryIndex] layout as ThemeColors, built in the same loop, so
        /// both outer arrays always have the canvas's series count at capture time and matching
        /// inner lengths.
        /// </summary>
        float[][] RadialOffsets;

        //Legend
        WriterAreaHistoryStep ChartLegendData;
        /// <summary>
        /// The legend owns three writer areas (data, series, threshold); each is kept as a nested
        /// WriterAreaHistoryStep, restored by that step's own Apply and compared with
        /// object.Equals.
        /// </summary>
        WriterAreaHistoryStep ChartLegendSeries;
        WriterAreaHistoryStep ChartLegendThreshold;
        /// <summary>
        /// In Apply the legend's Visible is written after its other properties, while header and
        /// footer write Visible first.
        /// </summary>
        bool ChartLegendVisible;
        ForeColorTypes ChartLegendTextColorType;
        Color ChartLegendTextColor;
        BackColorTypes ChartLegendBackgroundColorType;
        Color ChartLegendBackgroundColor;
        /// <summary>
        /// Legend symbol size and shape are plain value copies with no derived state.
        /// </summary>
        int ChartLegendSymbolSize;
        ChartLegend.SymbolShapes ChartLegendSymbolShape;
        BorderColorTypes ChartLegendBorderColorType;
        Color ChartLegendBorderColor;
        int ChartLegendBorderSize;
        int ChartLegendMargin;
        int ChartLegendPadding;
        int ChartLegendSplitEvery;
        Positions ChartLegendPosition;

        //Title
        WriterAreaHistoryStep ChartHeaderText;
        /// <summary>
        /// The header group mirrors canvas.ChartHeader, which has a single writer area, kept in
        /// ChartHeaderText.
        /// </summary>
        bool ChartHeaderVisible;
        BackColorTypes ChartHeaderBackgroundColorType;
        Color ChartHeaderBackgroundColor;
        ForeColorTypes ChartHeaderTextColorType;
        Color ChartHeaderTextColor;
        BorderColorTypes ChartHeaderBorderColorType;
        Color ChartHeaderBorderColor;
        int ChartHeaderBorderSize;
        int ChartHeaderMargin;
        int ChartHeaderPadding;
        Positions ChartHeaderPosition;

        //Subtitle
        WriterAreaHistoryStep ChartFooterText;
        /// <summary>
        /// The footer group mirrors canvas.ChartFooter field for field, the same way the header
        /// group mirrors canvas.ChartHeader.
        /// </summary>
        bool ChartFooterVisible;
        BackColorTypes ChartFooterBackgroundColorType;
        Color ChartFooterBackgroundColor;
        ForeColorTypes ChartFooterTextColorType;
        Color ChartFooterTextColor;
        BorderColorTypes ChartFooterBorderColorType;
        Color ChartFooterBorderColor;
        int ChartFooterBorderSize;
        int ChartFooterMargin;
        int ChartFooterPadding;
        Positions ChartFooterPosition;

        //Inner Labels
        WriterAreaHistoryStep InnerLabelsData;
        /// <summary>
        /// Data labels have two writer areas, data and threshold, but no series area like the
        /// legend.
        /// </summary>
        WriterAreaHistoryStep InnerLabelsThreshold;
        bool InnerLabelsVisible;
        /// <summary>
        /// These label types are the enums nested in DataLabelsSettings, not the top-level
        /// ForeColorTypes and BackColorTypes used by the legend, header and footer.
        /// </summary>
        DataLabelsSettings.ForeColorTypes InnerLabelsTextColorType;
        Color InnerLabelsTextColor;
        DataLabelsSettings.TextLayouts InnerLabelsTextLayout;
        DataLabelsSettings.BackColorTypes InnerLabelsBackgroundColorType;
        Color InnerLabelsBackgroundColor;
        int InnerLabelsPadding;
        int InnerLabelsBorderSize;
        DataLabelsSettings.BorderColorTypes InnerLabelsBorderColorType;
        Color InnerLabelsBorderColor;
        /// <summary>
        /// Leader line color types reuse the DataLabelsSettings.BorderColorTypes enum rather than a
        /// type of their own.
        /// </summary>
        DataLabelsSettings.BorderColorTypes InnerLabelsLeaderLinesColorType;
        Color InnerLabelsLeaderLinesColor;
        int InnerLabelsLeaderLinesThickness;
        int InnerLabelsLeaderLinesLandingLength;
        /// <summary>
        /// These three float ratios are compared in Equals with object.Equals; the int sizes beside
        /// them use !=.
        /// </summary>
        float InnerLabelsLeaderLinesOffsetRatio;
        float InnerLabelsLabelLocationRatio;
        float InnerLabelsLabelElevationRatio;
        DataLabelsSettings.VerticalPositions InnerLabelsVerticalPosition;

        //Outer Labels
        WriterAreaHistoryStep OuterLabelsData;
        /// <summary>
        /// The outer label fields match the inner label fields one for one and are captured,
        /// applied and compared in the same order.
        /// </summary>
        WriterAreaHistoryStep OuterLabelsThreshold;
        bool OuterLabelsVisible;
        DataLabelsSettings.ForeColorTypes OuterLabelsTextColorType;
        Color OuterLabelsTextColor;
        DataLabelsSettings.TextLayouts OuterLabelsTextLayout;
        DataLabelsSettings.BackColorTypes OuterLabelsBackgroundColorType;
        Color OuterLabelsBackgroundColor;
        int OuterLabelsPadding;
        int OuterLabelsBorderSize;
        DataLabelsSettings.BorderColorTypes OuterLabelsBorderColorType;
        Color OuterLabelsBorderColor;
        DataLabelsSettings.BorderColorTypes OuterLabelsLeaderLinesColorType;
        Color OuterLabelsLeaderLinesColor;
        int OuterLabelsLeaderLinesThickness;
        int OuterLabelsLeaderLinesLandingLength;
        float OuterLabelsLeaderLinesOffsetRatio;
        float OuterLabelsLabelLocationRatio;
        float OuterLabelsLabelElevationRatio;
        DataLabelsSettings.VerticalPositions OuterLabelsVerticalPosition;

        /// <summary>
        /// Reads the whole state of region's canvas into this step. Nested writer-area state is
        /// captured by calling GetHistoryStep on each area, so this step holds those sub-steps
        /// rather than the areas themselves.
        /// </summary>
        public PieChartHistoryStep(PieChartRegion region) : base(region) {
            // The canvas is fetched once; every read below comes from this same object.
            PieChartCanvas canvas = region.GetCanvas();
            Orientation2D = canvas.PieOrientation2D;
            Orientation3D = canvas.PieOrientation3D;
            PieAngle = canvas.PieCentralAngle;
            PieDiameter = canvas.PieDiameter;
            PiePaddingRatio = canvas.PiePaddingRatio;
            DoughnutHoleRatio = canvas.DoughnutHoleRatio;
            PieThicknessRatio = canvas.PieThicknessRatio;
            Pie3DShape = canvas.Pie3DShape;
            SeriesHoleRatio = canvas.SeriesHoleRatio;
            SeriesGapRatio = canvas.SeriesGapRatio;
            SeriesInnerIsPie = canvas.SeriesInnerIsPie;
            // The canvas's own Border is kept apart from the Border the base step records, and
            // Equals checks both.
            CanvasBorder = canvas.Border;
            CanvasBgType = canvas.BackgroundColorType;
            CanvasBgColor = canvas.BackgroundColor;
            Theme = canvas.Theme;
            EdgeThickness = canvas.EdgeThickness;
            EdgeColorType = canvas.EdgeColorType;
            FillColorType = canvas.FillColorType;
            FillOpacity = canvas.FillOpacity;
            RimDecorationRatio = canvas.RimDecorationRatio;
            DataThresholdOnPercents = canvas.DataThresholdOnPercents;
            DataThreshold = canvas.DataThreshold;
            LabelsThresholdOnPercents = canvas.LabelsThresholdOnPercents;
            LabelsThreshold = canvas.LabelsThreshold;
            ThresholdSliceColor = canvas.ThresholdSliceColor;
            ThresholdSliceOffset = canvas.ThresholdSliceOffset;
            // Both outer arrays get one slot per series. With no series both are empty, and Apply
            // tests for that before touching slices.
            ThemeColors = new Color[canvas.PieSeries.Count][];
            RadialOffsets = new float[canvas.PieSeries.Count][];
            for (int s = 0; s < canvas.PieSeries.Count; s++) {
                // Lists collect one series' entries and are turned into arrays after its inner
                // loop.
                List<Color> colors = new List<Color>();
                List<float> offsets = new List<float>();
                // Inner lengths follow each series' own entry count, so the arrays can be ragged:
                // a series of 3 entries and one of 5 give ThemeColors[0].Length 3 and
                // ThemeColors[1].Length 5.
                for (int d = 0; d < canvas.PieSeries[s].DataEntries.Count; d++) {
                    colors.Add(canvas.PieSeries[s].DataEntries[d].ThemeColor);
                    // Equals compares these arrays through Tools.JaggedArraysEquals.
                    offsets.Add(canvas.PieSeries[s].DataEntries[d].RadialOffset);
                }
                // The arrays replace slot s in both outer arrays at the same time, which keeps
                // their shapes identical for Tools.JaggedArraysEquals in Equals.
                ThemeColors[s] = colors.ToArray();
                RadialOffsets[s] = offsets.ToArray();
            }
            //Legend
            ChartLegendData = canvas.ChartLegend.DataWriterArea.GetHistoryStep();
            // The series and threshold areas are snapshotted the same way as the data area, each
            // as its own history step.
            ChartLegendSeries = canvas.ChartLegend.SeriesWriterArea.GetHistoryStep();
            ChartLegendThreshold = canvas.ChartLegend.ThresholdWriterArea.GetHistoryStep();
            ChartLegendVisible = canvas.ChartLegend.Visible;

            // The remaining legend settings are straight copies from canvas.ChartLegend; Apply
            // writes them back in this order, except for Visible.
            ChartLegendTextColorType = canvas.ChartLegend.TextColorType;
            ChartLegendTextColor = canvas.ChartLegend.TextColor;
            ChartLegendBackgroundColorType = canvas.ChartLegend.BackgroundColorType;
            ChartLegendBackgroundColor = canvas.ChartLegend.BackgroundColor;
            ChartLegendSymbolSize = canvas.ChartLegend.SymbolSize;
            ChartLegendSymbolShape = canvas.ChartLegend.SymbolShape;
            ChartLegendBorderColorType = canvas.ChartLegend.BorderColorType;
            ChartLegendBorderColor = canvas.ChartLegend.BorderColor;
            ChartLegendBorderSize = canvas.ChartLegend.BorderSize;
            ChartLegendMargin = canvas.ChartLegend.Margin;
            ChartLegendPadding = canvas.ChartLegend.Padding;
            ChartLegendSplitEvery = canvas.ChartLegend.SplitEvery;
            ChartLegendPosition = canvas.ChartLegend.Position;

            //Title
            ChartHeaderText = canvas.ChartHeader.WriterArea.GetHistoryStep();
            // The header's writer area snapshot is taken first, then its flags, colors, sizes and
            // position.
            ChartHeaderVisible = canvas.ChartHeader.Visible;
            ChartHeaderBackgroundColorType = canvas.ChartHeader.BackgroundColorType;
            ChartHeaderBackgroundColor = canvas.ChartHeader.BackgroundColor;
            ChartHeaderTextColorType = canvas.ChartHeader.TextColorType;
            ChartHeaderTextColor = canvas.ChartHeader.TextColor;
            ChartHeaderBorderColorType = canvas.ChartHeader.BorderColorType;
            ChartHeaderBorderColor = canvas.ChartHeader.BorderColor;
            ChartHeaderBorderSize = canvas.ChartHeader.BorderSize;
            ChartHeaderMargin = canvas.ChartHeader.Margin;
            ChartHeaderPadding = canvas.ChartHeader.Padding;
            ChartHeaderPosition = canvas.ChartHeader.Position;

            //Subtitle
            ChartFooterText = canvas.ChartFooter.WriterArea.GetHistoryStep();
            // The footer is read exactly like the header, from canvas.ChartFooter.
            ChartFooterVisible = canvas.ChartFooter.Visible;
            ChartFooterBackgroundColorType = canvas.ChartFooter.BackgroundColorType;
            ChartFooterBackgroundColor = canvas.ChartFooter.BackgroundColor;
            ChartFooterTextColorType = canvas.ChartFooter.TextColorType;
            ChartFooterTextColor = canvas.ChartFooter.TextColor;
            ChartFooterBorderColorType = canvas.ChartFooter.BorderColorType;
            ChartFooterBorderColor = canvas.ChartFooter.BorderColor;
            ChartFooterBorderSize = canvas.ChartFooter.BorderSize;
            ChartFooterMargin = canvas.ChartFooter.Margin;
            ChartFooterPadding = canvas.ChartFooter.Padding;
            ChartFooterPosition = canvas.ChartFooter.Position;

            //Inner labels
            InnerLabelsData = canvas.InnerLabels.DataWriterArea.GetHistoryStep();
            // The inner labels' two writer-area snapshots come first, followed by every
            // DataLabelsSettings property in declaration order.
            InnerLabelsThreshold = canvas.InnerLabels.ThresholdWriterArea.GetHistoryStep();
            InnerLabelsVisible = canvas.InnerLabels.Visible;
            InnerLabelsTextColorType = canvas.InnerLabels.TextColorType;
            InnerLabelsTextColor = canvas.InnerLabels.TextColor;
            InnerLabelsTextLayout = canvas.InnerLabels.TextLayout;
            InnerLabelsBackgroundColorType = canvas.InnerLabels.BackgroundColorType;
            InnerLabelsBackgroundColor = canvas.InnerLabels.BackgroundColor;
            InnerLabelsPadding = canvas.InnerLabels.Padding;
            InnerLabelsBorderSize = canvas.InnerLabels.BorderSize;
            InnerLabelsBorderColorType = canvas.InnerLabels.BorderColorType;
            InnerLabelsBorderColor = canvas.InnerLabels.BorderColor;
            InnerLabelsLeaderLinesColorType = canvas.InnerLabels.LeaderLinesColorType;
            InnerLabelsLeaderLinesColor = canvas.InnerLabels.LeaderLinesColor;
            InnerLabelsLeaderLinesThickness = canvas.InnerLabels.LeaderLinesThickness;
            InnerLabelsLeaderLinesLandingLength = canvas.InnerLabels.LeaderLinesLandingLength;
            InnerLabelsLeaderLinesOffsetRatio = canvas.InnerLabels.LeaderLinesOffsetRatio;
            InnerLabelsLabelLocationRatio = canvas.InnerLabels.LabelLocationRatio;
            InnerLabelsLabelElevationRatio = canvas.InnerLabels.LabelElevationRatio;
            InnerLabelsVerticalPosition = canvas.InnerLabels.VerticalPosition;

            //outer labels
            OuterLabelsData = canvas.OuterLabels.DataWriterArea.GetHistoryStep();
            // The outer labels are read from canvas.OuterLabels with the same property list as the
            // inner labels.
            OuterLabelsThreshold = canvas.OuterLabels.ThresholdWriterArea.GetHistoryStep();
            OuterLabelsVisible = canvas.OuterLabels.Visible;
            OuterLabelsTextColorType = canvas.OuterLabels.TextColorType;
            OuterLabelsTextColor = canvas.OuterLabels.TextColor;
            OuterLabelsTextLayout = canvas.OuterLabels.TextLayout;
            OuterLabelsBackgroundColorType = canvas.OuterLabels.BackgroundColorType;
            OuterLabelsBackgroundColor = canvas.OuterLabels.BackgroundColor;
            OuterLabelsPadding = canvas.OuterLabels.Padding;
            OuterLabelsBorderSize = canvas.OuterLabels.BorderSize;
            OuterLabelsBorderColorType = canvas.OuterLabels.BorderColorType;
            OuterLabelsBorderColor = canvas.OuterLabels.BorderColor;
            OuterLabelsLeaderLinesColorType = canvas.OuterLabels.LeaderLinesColorType;
            OuterLabelsLeaderLinesColor = canvas.OuterLabels.LeaderLinesColor;
            OuterLabelsLeaderLinesThickness = canvas.OuterLabels.LeaderLinesThickness;
            OuterLabelsLeaderLinesLandingLength = canvas.OuterLabels.LeaderLinesLandingLength;
            OuterLabelsLeaderLinesOffsetRatio = canvas.OuterLabels.LeaderLinesOffsetRatio;
            OuterLabelsLabelLocationRatio = canvas.OuterLabels.LabelLocationRatio;
            OuterLabelsLabelElevationRatio = canvas.OuterLabels.LabelElevationRatio;
            OuterLabelsVerticalPosition = canvas.OuterLabels.VerticalPosition;
        }

        /// <summary>
        /// Writes every stored setting back onto region's canvas, then has the canvas and region
        /// recompute derived state, and ends with base.Apply.
        /// </summary>
        public override void Apply(RegionBase region) {
            // region must be a PieChartRegion; for any other type the as cast yields null and the
            // GetCanvas call throws a NullReferenceException before anything is written.
            PieChartCanvas canvas = (region as PieChartRegion).GetCanvas();
            // Scalar canvas settings are written first, in the same order the constructor read
            // them.
            canvas.PieOrientation2D = this.Orientation2D;
            canvas.PieOrientation3D = this.Orientation3D;
            canvas.PieCentralAngle = this.PieAngle;
            canvas.PieDiameter = this.PieDiameter;
            canvas.PiePaddingRatio = this.PiePaddingRatio;
            canvas.DoughnutHoleRatio = this.DoughnutHoleRatio;
            canvas.PieThicknessRatio = this.PieThicknessRatio;
            canvas.Pie3DShape = Pie3DShape;
            canvas.SeriesHoleRatio = SeriesHoleRatio;
            canvas.SeriesGapRatio = SeriesGapRatio;
            canvas.SeriesInnerIsPie = SeriesInnerIsPie;
            canvas.Border = CanvasBorder;
            canvas.BackgroundColorType = CanvasBgType;
            canvas.BackgroundColor = CanvasBgColor;
            canvas.Theme = Theme;
            canvas.EdgeThickness = EdgeThickness;
            canvas.EdgeColorType = EdgeColorType;
            canvas.FillColorType = FillColorType;
            canvas.FillOpacity = FillOpacity;
            canvas.RimDecorationRatio = RimDecorationRatio;
            canvas.DataThresholdOnPercents = DataThresholdOnPercents;
            canvas.DataThreshold = DataThreshold;
            canvas.LabelsThresholdOnPercents = LabelsThresholdOnPercents;
            canvas.LabelsThreshold = LabelsThreshold;
            canvas.ThresholdSliceColor = ThresholdSliceColor;
            canvas.ThresholdSliceOffset = ThresholdSliceOffset;
            // Both arrays were built with the same outer length, so this test is false only when
            // the snapshot had no series; in that case slice colors and offsets are left as they
            // are.
            if (ThemeColors.Length != 0 && RadialOffsets.Length != 0) {
                // The loops walk the canvas's current series and entries and index the stored
                // arrays with those counts. The canvas must therefore have no more series, and no
                // more entries per series, than at capture time; with 2 stored series and 3 on the
                // canvas, s = 2 goes past ThemeColors and throws IndexOutOfRangeException.
                for (int s = 0; s < canvas.PieSeries.Count; s++) {
                    for (int d = 0; d < canvas.PieSeries[s].DataEntries.Count; d++) {
                        canvas.PieSeries[s].DataEntries[d].ThemeColor = ThemeColors[s][d];
                        canvas.PieSeries[s].DataEntries[d].RadialOffset = RadialOffsets[s][d];
                    }
                }
            }


            //Legend
            canvas.ChartLegend.TextColorType = ChartLegendTextColorType;
            // Legend styling is written before the writer areas are restored.
            canvas.ChartLegend.TextColor = ChartLegendTextColor;
            canvas.ChartLegend.BackgroundColorType  = ChartLegendBackgroundColorType;
            canvas.ChartLegend.BackgroundColor = ChartLegendBackgroundColor;
            canvas.ChartLegend.SymbolSize = ChartLegendSymbolSize;
            canvas.ChartLegend.SymbolShape = ChartLegendSymbolShape;
            canvas.ChartLegend.BorderColorType = ChartLegendBorderColorType;
            canvas.ChartLegend.BorderColor = ChartLegendBorderColor;
            canvas.ChartLegend.BorderSize = ChartLegendBorderSize;
            canvas.ChartLegend.Margin = ChartLegendMargin;
            canvas.ChartLegend.Padding = ChartLegendPadding;
            canvas.ChartLegend.SplitEvery = ChartLegendSplitEvery;
            canvas.ChartLegend.Position = ChartLegendPosition;
            // Visible is set after all other legend properties and before the legend's writer
            // areas are restored.
            canvas.ChartLegend.Visible = ChartLegendVisible;
            // When the canvas's WriterArea compares equal to the legend's data area, the step is
            // applied through canvas.WriterArea; otherwise it goes to the legend's own
            // DataWriterArea.
            if (canvas.WriterArea == canvas.ChartLegend.DataWriterArea) {
                ChartLegendData.Apply(canvas.WriterArea);
            } else {
                ChartLegendData.Apply(canvas.ChartLegend.DataWriterArea);
            }
            // The series and threshold areas below use the same choice between canvas.WriterArea
            // and the legend's own area.
            if (canvas.WriterArea == canvas.ChartLegend.SeriesWriterArea) {
                ChartLegendSeries.Apply(canvas.WriterArea);
            } else {
                ChartLegendSeries.Apply(canvas.ChartLegend.SeriesWriterArea);
            }
            if (canvas.WriterArea == canvas.ChartLegend.ThresholdWriterArea) {
                ChartLegendThreshold.Apply(canvas.WriterArea);
            } else {
                ChartLegendThreshold.Apply(canvas.ChartLegend.ThresholdWriterArea);
            }


            //Title
            canvas.ChartHeader.Visible = ChartHeaderVisible;
            // The header's Visible is written first, then its colors, sizes and position, then its
            // writer area.
            canvas.ChartHeader.BackgroundColorType = ChartHeaderBackgroundColorType;
            canvas.ChartHeader.BackgroundColor = ChartHeaderBackgroundColor;
            canvas.ChartHeader.TextColorType = ChartHeaderTextColorType;
            canvas.ChartHeader.TextColor = ChartHeaderTextColor;
            canvas.ChartHeader.BorderColorType = ChartHeaderBorderColorType;
            canvas.ChartHeader.BorderColor = ChartHeaderBorderColor;
            canvas.ChartHeader.BorderSize = ChartHeaderBorderSize;
            canvas.ChartHeader.Margin = ChartHeaderMargin;
            canvas.ChartHeader.Padding = ChartHeaderPadding;
            canvas.ChartHeader.Position = ChartHeaderPosition;
            // The header's text step is applied through canvas.WriterArea when that equals the
            // header's area, otherwise to ChartHeader.WriterArea.
            if (canvas.WriterArea == canvas.ChartHeader.WriterArea) {
                ChartHeaderText.Apply(canvas.WriterArea);
            } else {
                ChartHeaderText.Apply(canvas.ChartHeader.WriterArea);
            }

            //Subtitle
            canvas.ChartFooter.Visible = ChartFooterVisible;
            // The footer is restored like the header: properties first, then its writer area
            // through the same comparison with canvas.WriterArea.
            canvas.ChartFooter.BackgroundColorType = ChartFooterBackgroundColorType;
            canvas.ChartFooter.BackgroundColor = ChartFooterBackgroundColor;
            canvas.ChartFooter.TextColorType = ChartFooterTextColorType;
            canvas.ChartFooter.TextColor = ChartFooterTextColor;
            canvas.ChartFooter.BorderColorType = ChartFooterBorderColorType;
            canvas.ChartFooter.BorderColor = ChartFooterBorderColor;
            canvas.ChartFooter.BorderSize = ChartFooterBorderSize;
            canvas.ChartFooter.Margin = ChartFooterMargin;
            canvas.ChartFooter.Padding = ChartFooterPadding;
            canvas.ChartFooter.Position = ChartFooterPosition;
            if (canvas.WriterArea == canvas.ChartFooter.WriterArea) {
                ChartFooterText.Apply(canvas.WriterArea);
            } else {
                ChartFooterText.Apply(canvas.ChartFooter.WriterArea);
            }

            //Inner labels
            canvas.InnerLabels.Visible = InnerLabelsVisible;
            // The inner label properties are written one for one from the fields; no value is
            // checked or clamped here.
            canvas.InnerLabels.TextColorType = InnerLabelsTextColorType;
            canvas.InnerLabels.TextColor = InnerLabelsTextColor;
            canvas.InnerLabels.TextLayout = InnerLabelsTextLayout;
            canvas.InnerLabels.BackgroundColorType = InnerLabelsBackgroundColorType;
            canvas.InnerLabels.BackgroundColor = InnerLabelsBackgroundColor;
            canvas.InnerLabels.Padding = InnerLabelsPadding;
            canvas.InnerLabels.BorderSize = InnerLabelsBorderSize;
            canvas.InnerLabels.BorderColorType = InnerLabelsBorderColorType;
            canvas.InnerLabels.BorderColor = InnerLabelsBorderColor;
            canvas.InnerLabels.LeaderLinesColorType = InnerLabelsLeaderLinesColorType;
            canvas.InnerLabels.LeaderLinesColor = InnerLabelsLeaderLinesColor;
            canvas.InnerLabels.LeaderLinesThickness = InnerLabelsLeaderLinesThickness;
            canvas.InnerLabels.LeaderLinesLandingLength = InnerLabelsLeaderLinesLandingLength;
            canvas.InnerLabels.LeaderLinesOffsetRatio = InnerLabelsLeaderLinesOffsetRatio;
            canvas.InnerLabels.LabelLocationRatio = InnerLabelsLabelLocationRatio;
            canvas.InnerLabels.LabelElevationRatio = InnerLabelsLabelElevationRatio;
            canvas.InnerLabels.VerticalPosition = InnerLabelsVerticalPosition;
            // Both inner label writer areas go through the same choice between canvas.WriterArea
            // and the labels' own area, data first and then threshold.
            if (canvas.WriterArea == canvas.InnerLabels.DataWriterArea) {
                InnerLabelsData.Apply(canvas.WriterArea);
            } else {
                InnerLabelsData.Apply(canvas.InnerLabels.DataWriterArea);
            }
            if (canvas.WriterArea == canvas.InnerLabels.ThresholdWriterArea) {
                InnerLabelsThreshold.Apply(canvas.WriterArea);
            } else {
                InnerLabelsThreshold.Apply(canvas.InnerLabels.ThresholdWriterArea);
            }

            //Outer labels
            canvas.OuterLabels.Visible = OuterLabelsVisible;
            // The outer labels are restored in the same sequence as the inner labels.
            canvas.OuterLabels.TextColorType = OuterLabelsTextColorType;
            canvas.OuterLabels.TextColor = OuterLabelsTextColor;
            canvas.OuterLabels.TextLayout = OuterLabelsTextLayout;
            canvas.OuterLabels.BackgroundColorType = OuterLabelsBackgroundColorType;
            canvas.OuterLabels.BackgroundColor = OuterLabelsBackgroundColor;
            canvas.OuterLabels.Padding = OuterLabelsPadding;
            canvas.OuterLabels.BorderSize = OuterLabelsBorderSize;
            canvas.OuterLabels.BorderColorType = OuterLabelsBorderColorType;
            canvas.OuterLabels.BorderColor = OuterLabelsBorderColor;
            canvas.OuterLabels.LeaderLinesColorType = OuterLabelsLeaderLinesColorType;
            canvas.OuterLabels.LeaderLinesColor = OuterLabelsLeaderLinesColor;
            canvas.OuterLabels.LeaderLinesThickness = OuterLabelsLeaderLinesThickness;
            canvas.OuterLabels.LeaderLinesLandingLength = OuterLabelsLeaderLinesLandingLength;
            canvas.OuterLabels.LeaderLinesOffsetRatio = OuterLabelsLeaderLinesOffsetRatio;
            canvas.OuterLabels.LabelLocationRatio = OuterLabelsLabelLocationRatio;
            canvas.OuterLabels.LabelElevationRatio = OuterLabelsLabelElevationRatio;
            canvas.OuterLabels.VerticalPosition = OuterLabelsVerticalPosition;
            // Data and threshold areas are restored by the same comparison with canvas.WriterArea
            // as every other group.
            if (canvas.WriterArea == canvas.OuterLabels.DataWriterArea) {
                OuterLabelsData.Apply(canvas.WriterArea);
            } else {
                OuterLabelsData.Apply(canvas.OuterLabels.DataWriterArea);
            }
            if (canvas.WriterArea == canvas.OuterLabels.ThresholdWriterArea) {
                OuterLabelsThreshold.Apply(canvas.WriterArea);
            } else {
                OuterLabelsThreshold.Apply(canvas.OuterLabels.ThresholdWriterArea);
            }


            // The three recompute calls and UpdateSizes run only after every setting and writer
            // area has been restored, so each one sees the complete restored state rather than a
            // partly written one.
            canvas.UpdatePieSizes();
            // Runs after the thresholds and their percent flags were written above.
            canvas.DataPreprocessing();
            // Runs after Theme and the per-entry ThemeColor values were restored.
            canvas.UpdateSliceColors();
            (region as PieChartRegion).UpdateSizes();
            // The base step is applied last, after all pie-specific state and the region's sizes
            // are in place.
            base.Apply(region);
        }

        /// <summary>
        /// Two steps are equal only when every pie-specific field matches and base.Equals also
        /// holds. Nested writer-area steps are compared with object.Equals, which is true for two
        /// nulls or the same reference, false when only one side is null, and otherwise calls the
        /// first step's Equals.
        /// </summary>
        public override bool Equals(object obj) {
            // Any object that is not a PieChartHistoryStep, including null, fails the cast and
            // compares unequal.
            PieChartHistoryStep other = obj as PieChartHistoryStep;
            if (other == null)
                return false;
            // The || chain stops at the first difference found. Ints, bools, enums and Colors use
            // !=, doubles and floats use boxed object.Equals, the slice arrays use
            // Tools.JaggedArraysEquals, and the base step's Border is checked first. For example,
            // two steps that differ only in PieAngle pass every earlier test and fail on the last
            // line.
            if (
                this.Border != other.Border ||
                Orientation2D != other.Orientation2D ||
                Orientation3D != other.Orientation3D ||
                PieDiameter != other.PieDiameter ||
                !object.Equals(PiePaddingRatio, other.PiePaddingRatio) ||
                !object.Equals(DoughnutHoleRatio, other.DoughnutHoleRatio) ||
                !object.Equals(PieThicknessRatio, other.PieThicknessRatio) ||
                Pie3DShape != other.Pie3DShape ||
                !object.Equals(SeriesHoleRatio, other.SeriesHoleRatio) ||
                !object.Equals(SeriesGapRatio, other.SeriesGapRatio) ||
                SeriesInnerIsPie != other.SeriesInnerIsPie ||
                CanvasBorder != other.CanvasBorder ||
                CanvasBgType != other.CanvasBgType ||
                CanvasBgColor != other.CanvasBgColor ||
                Theme != other.Theme ||
                EdgeThickness != other.EdgeThickness ||
                EdgeColorType != other.EdgeColorType ||
                FillColorType != other.FillColorType ||
                FillOpacity != other.FillOpacity ||
                !object.Equals(RimDecorationRatio, other.RimDecorationRatio) ||
                DataThresholdOnPercents != other.DataThresholdOnPercents ||
                !object.Equals(DataThreshold, other.DataThreshold) ||
                LabelsThresholdOnPercents != other.LabelsThresholdOnPercents ||
                !object.Equals(LabelsThreshold, other.LabelsThreshold) ||
                ThresholdSliceColor != other.ThresholdSliceColor ||
                !object.Equals(ThresholdSliceOffset, other.ThresholdSliceOffset) ||
                !Tools.JaggedArraysEquals(ThemeColors, other.ThemeColors) ||
                !Tools.JaggedArraysEquals(RadialOffsets, other.RadialOffsets) ||

                //Legend
                !object.Equals(ChartLegendData, other.ChartLegendData) ||
                !object.Equals(ChartLegendSeries, other.ChartLegendSeries) ||
                !object.Equals(ChartLegendThreshold, other.ChartLegendThreshold) ||
                ChartLegendVisible != other.ChartLegendVisible ||
                ChartLegendTextColorType != other.ChartLegendTextColorType ||
                ChartLegendTextColor != other.ChartLegendTextColor ||
                ChartLegendBackgroundColorType != other.ChartLegendBackgroundColorType ||
                ChartLegendBackgroundColor != other.ChartLegendBackgroundColor ||
                ChartLegendSymbolSize != other.ChartLegendSymbolSize ||
                ChartLegendSymbolShape != other.ChartLegendSymbolShape ||
                ChartLegendBorderColorType != other.ChartLegendBorderColorType ||
                ChartLegendBorderColor != other.ChartLegendBorderColor ||
                ChartLegendBorderSize != other.ChartLegendBorderSize ||
                ChartLegendMargin != other.ChartLegendMargin ||
                ChartLegendPadding != other.ChartLegendPadding ||
                ChartLegendSplitEvery != other.ChartLegendSplitEvery ||
                ChartLegendPosition != other.ChartLegendPosition ||

                //Title
                !object.Equals(ChartHeaderText, other.ChartHeaderText) ||
                ChartHeaderVisible != other.ChartHeaderVisible ||
                ChartHeaderBackgroundColorType != other.ChartHeaderBackgroundColorType ||
                ChartHeaderBackgroundColor != other.ChartHeaderBackgroundColor ||
                ChartHeaderTextColorType != other.ChartHeaderTextColorType ||
                ChartHeaderTextColor != other.ChartHeaderTextColor ||
                ChartHeaderBorderColorType != other.ChartHeaderBorderColorType ||
                ChartHeaderBorderColor != other.ChartHeaderBorderColor ||
                ChartHeaderBorderSize != other.ChartHeaderBorderSize ||
                ChartHeaderMargin != other.ChartHeaderMargin ||
                ChartHeaderPadding != other.ChartHeaderPadding ||
                ChartHeaderPosition != other.ChartHeaderPosition ||

                //Subtitle
                !object.Equals(ChartFooterText, other.ChartFooterText) ||
                ChartFooterVisible != other.ChartFooterVisible ||
                ChartFooterBackgroundColorType != other.ChartFooterBackgroundColorType ||
                ChartFooterBackgroundColor != other.ChartFooterBackgroundColor ||
                ChartFooterTextColorType != other.ChartFooterTextColorType ||
                ChartFooterTextColor != other.ChartFooterTextColor ||
                ChartFooterBorderColorType != other.ChartFooterBorderColorType ||
                ChartFooterBorderColor != other.ChartFooterBorderColor ||
                ChartFooterBorderSize != other.ChartFooterBorderSize ||
                ChartFooterMargin != other.ChartFooterMargin ||
                ChartFooterPadding != other.ChartFooterPadding ||
                ChartFooterPosition != other.ChartFooterPosition ||

                //Inner labels
                !object.Equals(InnerLabelsData, other.InnerLabelsData) ||
                !object.Equals(InnerLabelsThreshold, other.InnerLabelsThreshold) ||
                InnerLabelsVisible != other.InnerLabelsVisible ||
                InnerLabelsTextColorType != other.InnerLabelsTextColorType ||
                InnerLabelsTextColor != other.InnerLabelsTextColor ||
                InnerLabelsTextLayout != other.InnerLabelsTextLayout ||
                InnerLabelsBackgroundColorType != other.InnerLabelsBackgroundColorType ||
                InnerLabelsBackgroundColor != other.InnerLabelsBackgroundColor ||
                InnerLabelsPadding != other.InnerLabelsPadding ||
                InnerLabelsBorderSize != other.InnerLabelsBorderSize ||
                InnerLabelsBorderColorType != other.InnerLabelsBorderColorType ||
                InnerLabelsBorderColor != other.InnerLabelsBorderColor ||
                InnerLabelsLeaderLinesColorType != other.InnerLabelsLeaderLinesColorType ||
                InnerLabelsLeaderLinesColor != other.InnerLabelsLeaderLinesColor ||
                InnerLabelsLeaderLinesThickness != other.InnerLabelsLeaderLinesThickness ||
                InnerLabelsLeaderLinesLandingLength != other.InnerLabelsLeaderLinesLandingLength ||
                !object.Equals(InnerLabelsLeaderLinesOffsetRatio, other.InnerLabelsLeaderLinesOffsetRatio) ||
                !object.Equals(InnerLabelsLabelLocationRatio, other.InnerLabelsLabelLocationRatio) ||
                !object.Equals(InnerLabelsLabelElevationRatio, other.InnerLabelsLabelElevationRatio) ||
                InnerLabelsVerticalPosition != other.InnerLabelsVerticalPosition ||

                //Outer labels
                !object.Equals(OuterLabelsData, other.OuterLabelsData) ||
                !object.Equals(OuterLabelsThreshold, other.OuterLabelsThreshold) ||
                OuterLabelsVisible != other.OuterLabelsVisible ||
                OuterLabelsTextColorType != other.OuterLabelsTextColorType ||
                OuterLabelsTextColor != other.OuterLabelsTextColor ||
                OuterLabelsTextLayout != other.OuterLabelsTextLayout ||
                OuterLabelsBackgroundColorType != other.OuterLabelsBackgroundColorType ||
                OuterLabelsBackgroundColor != other.OuterLabelsBackgroundColor ||
                OuterLabelsPadding != other.OuterLabelsPadding ||
                OuterLabelsBorderSize != other.OuterLabelsBorderSize ||
                OuterLabelsBorderColorType != other.OuterLabelsBorderColorType ||
                OuterLabelsBorderColor != other.OuterLabelsBorderColor ||
                OuterLabelsLeaderLinesColorType != other.OuterLabelsLeaderLinesColorType ||
                OuterLabelsLeaderLinesColor != other.OuterLabelsLeaderLinesColor ||
                OuterLabelsLeaderLinesThickness != other.OuterLabelsLeaderLinesThickness ||
                OuterLabelsLeaderLinesLandingLength != other.OuterLabelsLeaderLinesLandingLength ||
                !object.Equals(OuterLabelsLeaderLinesOffsetRatio, other.OuterLabelsLeaderLinesOffsetRatio) ||
                !object.Equals(OuterLabelsLabelLocationRatio, other.OuterLabelsLabelLocationRatio) ||
                !object.Equals(OuterLabelsLabelElevationRatio, other.OuterLabelsLabelElevationRatio) ||
                OuterLabelsVerticalPosition != other.OuterLabelsVerticalPosition ||
                
                
                PieAngle != other.PieAngle

            )
                return false;
            // Reached only when every field above matches, so the final answer is whatever the
            // base step's own comparison returns.
            return base.Equals(obj);
        }
        /// <summary>
        /// Returning the base hash keeps the Equals/GetHashCode contract. Any two steps this Equals
        /// calls equal have also passed base.Equals, so they get equal base hashes as long as the
        /// base keeps its own contract.
        /// </summary>
        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

}
