/*
 * Lays out, paints and hit-tests the data labels of one pie series, using one WriterArea per
 * slice. Init builds a text area for every slice from a field dictionary and a template, then
 * records the largest label size. The Get...Required methods turn that size into the margins the
 * chart must reserve. PaintLabels places each label inside the pie on a filled circle, or outside
 * it as a box that DrawLeaderLines connects to the slice. It also stores the label box that
 * IsLabelVisible later hit-tests. UpdateLabels and UpdateTextLayout work on the existing areas, so
 * Init must have run first.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using SMath.Controls;
using SMath.Manager;
using SMath.Math;
using SMath.Math.Numeric;
using WriterManager;

namespace PieChartRegion
{
    /// <summary>
    /// Holds per-slice label state in parallel arrays indexed by slice position. The arrays are
    /// sized to the slice count of the series at _SeriesIndex and are rebuilt by Init when that
    /// count changes.
    /// </summary>
    public class SeriesLabels
    {
        /// <summary>
        /// Source of every label option; its Parent is the pie canvas that owns the series, the
        /// slices and the perspective thickness used for placement.
        /// </summary>
        private DataLabelsSettings _SliceLabelSettings = null;
        private int _SeriesIndex = 0;

        /// <summary>
        /// One text area per slice, created by Init; the entries are null until then.
        /// </summary>
        private WriterArea[] _WriterAreas = null;
        /// <summary>
        /// Label boxes recorded by the last PaintLabels call for each slice. A default, empty
        /// rectangle means the slice has not been painted, and it never matches a hit test.
        /// </summary>
        private Rectangle[] _Rectangles = null;
        /// <summary>
        /// Side of the pie each label was last painted on: null before the first paint, true when
        /// the label sits to the left. It lets the text be re-aligned only when the side changes.
        /// </summary>
        private bool?[] _LeftOriented = null;

        /// <summary>
        /// Largest text size over all slices, never below 6 pixels.
        /// </summary>
        private int _TextMaxWidth;
        private int _TextMaxHeight;
        /// <summary>
        /// Largest text size plus border and padding on both sides; the layout margins are based on
        /// these values.
        /// </summary>
        private int _MaxLabelWidth;
        private int _MaxLabelHeight;

        public int MaxWidth { get { return _MaxLabelWidth; } }
        public int MaxHeight { get { return _MaxLabelHeight; } }

        /// <summary>
        /// Only allocates the arrays at the current slice count; the writer areas stay null until
        /// Init runs.
        /// </summary>
        public SeriesLabels(DataLabelsSettings labelHolder, int seriesIndex = 0)
        {
            _SliceLabelSettings = labelHolder;
            _SeriesIndex = seriesIndex;
            _Rectangles = new Rectangle[labelHolder.Parent.PieSeries[seriesIndex].PieSlices.Count];
            _WriterAreas = new WriterArea[labelHolder.Parent.PieSeries[seriesIndex].PieSlices.Count];
            _LeftOriented = new bool?[labelHolder.Parent.PieSeries[seriesIndex].PieSlices.Count];
        }

        /// <summary>
        /// Builds the text area for one slice. It registers the fields a template can reference,
        /// then loads the threshold template for a slice without an Entry, or the data template
        /// otherwise. The field lambdas look the slice up through index each time they are
        /// evaluated, so they read its current value and percent.
        /// </summary>
        public WriterArea CreateWriterArea(int index, SessionProfile sessionProfile)
        {
            var series = _SliceLabelSettings.Parent.PieSeries[_SeriesIndex];

            var wa = new WriterArea(sessionProfile);

            var category = "Pie Chart";

            // DataValue formats the raw slice value with a user-chosen number format in the
            // invariant culture.
            wa.FieldDictionary.AddEntry(new FieldDictionaryEntry(
                category,
                "DataValue",
                Tools.NumberFormats,
                true,
                format => series.PieSlices[index].Value
                    .ToString(format, CultureInfo.InvariantCulture)));


            // The inner Format builds a format string such as "{0:0.0}%" from the chosen format,
            // and Percent is a fraction, so a Percent of 0.253 with format "0.0" becomes "25.3%".
            wa.FieldDictionary.AddEntry(new FieldDictionaryEntry(
                category,
                "DataPercent",
                Tools.NumberFormatsPercent,
                true,
                format => string.Format(CultureInfo.InvariantCulture, string.Format("{{0:{0}}}%", format), series.PieSlices[index].Percent * 100)));


            // A slice with no Entry is treated as the threshold slice, so it gets the threshold
            // field and template instead of the tag field.
            if (_SliceLabelSettings.Parent.PieSeries[_SeriesIndex].PieSlices[index].Entry == null)
            {
                // Hidden field with no formats. With DataThresholdOnPercents the stored fraction
                // is shown as a percentage, e.g. a DataThreshold of 0.25 gives "25%"; otherwise
                // the raw number is shown.
                wa.FieldDictionary.AddEntry(new FieldDictionaryEntry(
                    category,
                    "DataThreshold",
                    new string[0],
                    false,
                    format => _SliceLabelSettings.Parent.DataThresholdOnPercents
                        ? $"{_SliceLabelSettings.Parent.DataThreshold * 100d}%"
                        : $"{_SliceLabelSettings.Parent.DataThreshold}"));

                wa.SetWriterData(_SliceLabelSettings.ThresholdWriterArea.ToHTML());
            }
            else
            {
                // Hidden field that shows the entry's Tag, falling back to the one-based slice
                // number, so slice 0 with an empty tag shows "1".
                wa.FieldDictionary.AddEntry(new FieldDictionaryEntry(
                    category,
                    "DataTag",
                    new string[0], //no format list
                    false, // hidden entry
                    format =>
                    {
                        var tag = series.PieSlices[index].Entry.Tag;

                        if (!string.IsNullOrEmpty(tag))
                            return tag;

                        return $"{index + 1}";
                    }));

                wa.SetWriterData(_SliceLabelSettings.DataWriterArea.ToHTML());
            }
            return wa;
        }

        /// <summary>
        /// Rebuilds all per-slice state from the current series. It reallocates the arrays, which
        /// drops recorded rectangles and sides, then creates and measures a text area per slice.
        /// When the canvas has no series it returns early and keeps the old state.
        /// </summary>
        public void Init(SessionProfile sessionProfile)
        {
            if (_SliceLabelSettings.Parent.PieSeries.Count == 0)
                return;

            var sliceCount = _SliceLabelSettings.Parent.PieSeries[_SeriesIndex].PieSlices.Count;

            _Rectangles = new Rectangle[sliceCount];
            _WriterAreas = new WriterArea[sliceCount];
            _LeftOriented = new bool?[sliceCount];

            // Starting at 6 sets the minimum text size, which is also the result when the series
            // has no slices.
            int textWidth = 6;
            int textHeight = 6;

            for (int i = 0; i < sliceCount; i++)
            {
                _WriterAreas[i] = CreateWriterArea(i, sessionProfile);
                textWidth = Math.Max(_WriterAreas[i].Size.Width, textWidth);
                textHeight = Math.Max(_WriterAreas[i].Size.Height, textHeight);
            }
            _TextMaxWidth = textWidth;
            _TextMaxHeight = textHeight;

            // Border and padding surround the text on both sides, e.g. text of 40 by 14 with
            // BorderSize 1 and Padding 2 gives a label of 46 by 20.
            _MaxLabelWidth = textWidth + 2 * (_SliceLabelSettings.BorderSize + _SliceLabelSettings.Padding);
            _MaxLabelHeight = textHeight + 2 * (_SliceLabelSettings.BorderSize + _SliceLabelSettings.Padding);
        }

        /// <summary>
        /// Draws label. Also performs validation of empty or limit cases.
        /// </summary>
        /// <param name="e">A <see cref="PaintEventOptions"/> that contains the event data.</param>
        /// <param name="index">Pie slice index to completed rectangle array.</param>
        public void PaintLabels(PaintEventOptions e, int index)
        {
            var g = e.Graphics.Unwrap<Graphics>();

            var pieCanvas = _SliceLabelSettings.Parent;
            var series = _SliceLabelSettings.Parent.PieSeries[_SeriesIndex];

            // A label is skipped when its slice is at or below the threshold. With
            // ThresholdOnPercents the fraction Percent is compared, so a Threshold of 0.05 hides a
            // slice at 0.03; otherwise the raw Value is compared. A Threshold of 0 or less turns
            // the check off, and a skipped slice keeps whatever rectangle it had before.
            if (pieCanvas.PieSeries.Count == 0 ||
                (_SliceLabelSettings.ThresholdOnPercents && _SliceLabelSettings.Threshold > 0 && series.PieSlices[index].Percent <= _SliceLabelSettings.Threshold) ||
                (!_SliceLabelSettings.ThresholdOnPercents && _SliceLabelSettings.Threshold > 0 && series.PieSlices[index].Value <= _SliceLabelSettings.Threshold) ||
                _WriterAreas.Length == 0)
                return;

            // Saved so the smoothing mode can be put back after the focus frame and the outer box
            // are drawn.
            var oldSmoothingMode = g.SmoothingMode;
            var oldTextRendering = g.TextRenderingHint;

            var center = series.PieSlices[index].CenterPoint;
            var orientation = series.PieSlices[index].OrientationPoint;

            // Stays transparent unless the background type is Custom or Inherit; a filled
            // background also switches text rendering to the system default.
            var backColor = Color.Transparent;

            switch (_SliceLabelSettings.BackgroundColorType)
            {
                case DataLabelsSettings.BackColorTypes.Custom:
                    {
                        backColor = _SliceLabelSettings.BackgroundColor;
                        g.TextRenderingHint = TextRenderingHint.SystemDefault;
                        break;
                    }
                case DataLabelsSettings.BackColorTypes.Inherit:
                    {
                        backColor = series.PieSlices[index].BaseColor;
                        g.TextRenderingHint = TextRenderingHint.SystemDefault;
                        break;
                    }
            }

            var borderColor = Color.Black;
            switch (_SliceLabelSettings.BorderColorType)
            {
                // Auto picks a contrasting border colour from what sits behind the label. For an
                // inner label that is the slice fill, or the label's own background when one is
                // drawn; for an outer label it is the canvas colour.
                case DataLabelsSettings.BorderColorTypes.Auto:
                    {
                        var hintColor = backColor;

                        if (_SliceLabelSettings.LabelLocationRatio < 1)
                            hintColor = _SliceLabelSettings.BackgroundColorType == DataLabelsSettings.BackColorTypes.Transparent
                                ? series.PieSlices[index].FillColor
                                : backColor;
                        else
                            hintColor = pieCanvas.BackgroundColorType == CanvasColorTypes.Transparent
                                ? pieCanvas.BackColor
                                : pieCanvas.BackgroundColor;

                        borderColor = ChartThemes.AutoTextColor(hintColor, 160);
                        break;
                    }
                case DataLabelsSettings.BorderColorTypes.Custom:
                    borderColor = _SliceLabelSettings.BorderColor;
                    break;
                case DataLabelsSettings.BorderColorTypes.Inherit:
                    borderColor = series.PieSlices[index].BaseColor;
                    break;
            }

            // The text colour is chosen on every paint and set on the slice's area before it
            // paints. Auto contrasts with the label background, or with the slice fill or canvas
            // colour when the background is transparent.
            switch (_SliceLabelSettings.TextColorType)
            {
                case DataLabelsSettings.ForeColorTypes.Auto:
                    {
                        var hintColor = backColor;

                        if (_SliceLabelSettings.BackgroundColorType == DataLabelsSettings.BackColorTypes.Transparent)
                            if (_SliceLabelSettings.LabelLocationRatio < 1)
                                hintColor = series.PieSlices[index].FillColor;
                            else
                                hintColor = pieCanvas.BackgroundColorType == CanvasColorTypes.Transparent
                                    ? pieCanvas.BackColor
                                    : pieCanvas.BackgroundColor;

                        _WriterAreas[index].TextColor = ChartThemes.AutoTextColor(hintColor, 160);
                        break;
                    }
                case DataLabelsSettings.ForeColorTypes.Custom:
                    _WriterAreas[index].TextColor = _SliceLabelSettings.TextColor;
                    break;
                case DataLabelsSettings.ForeColorTypes.Inherit:
                    _WriterAreas[index].TextColor = series.PieSlices[index].BaseColor;
                    break;
            }

            // Full label box size for this slice: the text plus border and padding on each side.
            int labelWidth = 2 * (_SliceLabelSettings.BorderSize + _SliceLabelSettings.Padding) + _WriterAreas[index].Width;
            int labelHeight = 2 * (_SliceLabelSettings.BorderSize + _SliceLabelSettings.Padding) + _WriterAreas[index].Height;
            // Orientation is in degrees, and a negative cosine means the slice points into the
            // left half. For example, 120 degrees gives -0.5 and a left-side label.
            bool isLeftOriented = Math.Cos(series.PieSlices[index].Orientation * Math.PI / 180) < 0;

            // On the first paint the side is recorded and the alignment applied. Afterwards the
            // alignment is reapplied only when the side flips under a mirror layout, since only
            // those layouts depend on the side.
            if (_LeftOriented[index] == null)
            {
                _LeftOriented[index] = isLeftOriented;
                UpdateTextLayout(index);
            }
            else if (_LeftOriented[index] != isLeftOriented)
            {
                _LeftOriented[index] = isLeftOriented;
                if (_SliceLabelSettings.TextLayout == DataLabelsSettings.TextLayouts.MirrorInner ||
                    _SliceLabelSettings.TextLayout == DataLabelsSettings.TextLayouts.MirrorOuter)
                    UpdateTextLayout(index);
            }

            // A ratio below 1 places the label inside the pie, centred on a point along the line
            // from the slice centre to its orientation point.
            if (_SliceLabelSettings.LabelLocationRatio < 1)
            {
                //compensate ring thickness
                var ratio = _SliceLabelSettings.LabelLocationRatio;
                // For a ring the ratio is remapped onto the ring's band: 1 stays at the outer edge
                // and 0 lands on the hole's edge. For example, a hole half the box width and a
                // ratio of 0.5 give 1 + 0.5 * -0.5 = 0.75.
                if (series.PieSlices[index].BottomHoleBox != null)
                {
                    ratio = 1 + (1 - series.PieSlices[index].BottomHoleBox.Width / series.PieSlices[index].BottomBox.Width) * (_SliceLabelSettings.LabelLocationRatio - 1);
                }

                // Subtracting half the text size centres the text on the placement point.
                float positionX = center.X + ratio * (orientation.X - center.X) - _WriterAreas[index].Width / 2;
                float positionY = center.Y + ratio * (orientation.Y - center.Y) - _WriterAreas[index].Height / 2;

                positionX += 1;
                positionY += 1;

                if (_SliceLabelSettings.BackgroundColorType != DataLabelsSettings.BackColorTypes.Transparent)
                {
                    // The circle's diameter is the diagonal of the text box, so the circle
                    // encloses all of it; a 30 by 40 text area gives a diameter of 50.
                    var diameter = (float)Math.Sqrt(Math.Pow(_WriterAreas[index].Width, 2) + Math.Pow(_WriterAreas[index].Height, 2));

                    float circleX = center.X + ratio * (orientation.X - center.X) - diameter / 2;
                    float circleY = center.Y + ratio * (orientation.Y - center.Y) - diameter / 2;

                    using (Brush backgroundBrush = new SolidBrush(backColor))
                        g.FillEllipse(backgroundBrush, circleX, circleY, diameter, diameter);

                    // The border ring uses a darker shade of the border colour. It is drawn only
                    // when the border type is not None and the size is positive.
                    if (_SliceLabelSettings.BorderColorType != DataLabelsSettings.BorderColorTypes.None && _SliceLabelSettings.BorderSize > 0)
                        using (Pen borderPen = new Pen(ChartThemes.Darken(borderColor, 30), _SliceLabelSettings.BorderSize))
                        {
                            g.DrawEllipse(borderPen, circleX, circleY, diameter, diameter);
                            g.DrawEllipse(borderPen, circleX, circleY, diameter, diameter);
                        }

                }

                // The stored hit-test box starts border and padding before the text, so it covers
                // the padded label rather than the circle.
                var x = (int)positionX - _SliceLabelSettings.BorderSize - _SliceLabelSettings.Padding;
                var y = (int)positionY - _SliceLabelSettings.BorderSize - _SliceLabelSettings.Padding;

                _Rectangles[index] = new Rectangle(x, y, labelWidth, labelHeight);

                // The area's location is kept relative to the clip rectangle's origin; the
                // placeholder below adds the clip offset back to get canvas coordinates.
                _WriterAreas[index].Location = new Point((int)(positionX - e.ClipRectangle.X), (int)(positionY - e.ClipRectangle.Y));

                // With PerfEnhanceOnResize set, a translucent dark box stands in for the text. The
                // method then returns without painting the text or the focus frame.
                if (_SliceLabelSettings.Parent.PerfEnhanceOnResize)
                {
                    using (Brush backgroundBrush = new SolidBrush(Color.FromArgb(230, 0, 0, 0)))
                        g.FillRectangle(backgroundBrush,
                            e.ClipRectangle.Location.X + _WriterAreas[index].Location.X,
                            e.ClipRectangle.Location.Y + _WriterAreas[index].Location.Y,
                            _WriterAreas[index].Width,
                            _WriterAreas[index].Height);
                    return;
                }
                else
                {
                    _WriterAreas[index].OnPaint(e);
                    // The focus frame is drawn twice, solid white and then dotted black, so the
                    // dots stay visible on any background. It reaches 2 pixels beyond the label
                    // box on the top and left and 1 pixel on the right and bottom.
                    if (_SliceLabelSettings.Focused)
                        using (Pen focusedPen = new Pen(Color.Black, 1))
                        {
                            focusedPen.DashStyle = DashStyle.Dot;
                            var r = new Rectangle(x - 2, y - 2, labelWidth + 3, labelHeight + 3);

                            g.SmoothingMode = SmoothingMode.Default;
                            g.DrawRectangle(Pens.White, r);
                            g.DrawRectangle(focusedPen, r);

                            g.SmoothingMode = oldSmoothingMode;
                        }
                }
            }
            else
            {
                // A ratio of 1 or more places the label outside. The anchor lies on the ray from
                // the slice centre through its orientation point, scaled by LabelLocationRatio.
                int textPositionX = (int)(center.X + _SliceLabelSettings.LabelLocationRatio * (orientation.X - center.X));
                int textPositionY = (int)(center.Y + _SliceLabelSettings.LabelLocationRatio * (orientation.Y - center.Y));

                int positionX = textPositionX;
                int positionY = textPositionY;

                // A left-side label is shifted left by its full width minus one, so that it ends
                // at the anchor instead of starting there.
                if (isLeftOriented)
                    positionX -= 2 * (_SliceLabelSettings.BorderSize + _SliceLabelSettings.Padding) + _WriterAreas[index].Width - 1;

                // The text's bottom edge is placed on the anchor, and Middle moves it down half
                // the text height so the text is centred on it. With a text height of 14, border
                // plus padding of 3 and an anchor at y 100, the box top is 83, or 90 with Middle.
                positionY = positionY - _WriterAreas[index].Height - (_SliceLabelSettings.BorderSize + _SliceLabelSettings.Padding);

                if (_SliceLabelSettings.VerticalPosition == DataLabelsSettings.VerticalPositions.Middle)
                    positionY += (_WriterAreas[index].Height / 2);

                // Beyond the pie edge, or with several series, the label is moved outwards by the
                // landing length and raised by the elevation. DrawLeaderLines repeats this
                // placement.
                if (_SliceLabelSettings.LabelLocationRatio > 1.0f || pieCanvas.PieSeries.Count > 1)
                {
                    positionX += isLeftOriented ? -_SliceLabelSettings.LeaderLinesLandingLength : _SliceLabelSettings.LeaderLinesLandingLength;

                    if (pieCanvas.PieSeries.Count > 1)
                    {
                        // With several series the raise is the perspective thickness times the
                        // elevation ratio, plus the gap between that thickness and this slice's
                        // thickness. For example, 20 and 12 with a ratio of 0.5 give 10 + 8 = 18.
                        var dif = pieCanvas.PiePerspectiveThickness - series.PieSlices[index].Thickness;
                        positionY -= (int)(pieCanvas.PiePerspectiveThickness * _SliceLabelSettings.LabelElevationRatio) + dif;
                    }
                    else
                    {
                        positionY -= (int)(series.PieSlices[index].Thickness * _SliceLabelSettings.LabelElevationRatio);
                    }
                }

                // The stored box is the whole label, border and padding included, matching the
                // drawn rectangle.
                _Rectangles[index] = new Rectangle(positionX, positionY, labelWidth, labelHeight);

                g.SmoothingMode = SmoothingMode.Default;
                if (_SliceLabelSettings.BackgroundColorType != DataLabelsSettings.BackColorTypes.Transparent)
                {
                    using (Brush backgroundBrush = new SolidBrush(backColor))
                        g.FillRectangle(backgroundBrush, positionX, positionY, labelWidth, labelHeight);

                    // Width and height are reduced by one because DrawRectangle draws one pixel
                    // past the given size, which keeps the border inside the label box.
                    if (_SliceLabelSettings.BorderColorType != DataLabelsSettings.BorderColorTypes.None && _SliceLabelSettings.BorderSize > 0)
                        using (Pen borderPen = new Pen(borderColor, _SliceLabelSettings.BorderSize))
                            g.DrawRectangle(borderPen, positionX, positionY, labelWidth - 1, labelHeight - 1);

                }

                g.SmoothingMode = oldSmoothingMode;

                // The text starts inside the border and padding and, as for inner labels, is
                // stored relative to the clip rectangle.
                _WriterAreas[index].Location = new Point(positionX + _SliceLabelSettings.BorderSize + _SliceLabelSettings.Padding - e.ClipRectangle.X,
                                                         positionY + _SliceLabelSettings.BorderSize + _SliceLabelSettings.Padding - e.ClipRectangle.Y);

                if (_SliceLabelSettings.Parent.PerfEnhanceOnResize)
                {
                    using (Brush backgroundBrush = new SolidBrush(Color.FromArgb(230, 0, 0, 0)))
                        g.FillRectangle(backgroundBrush,
                          e.ClipRectangle.Location.X + _WriterAreas[index].Location.X,
                          e.ClipRectangle.Location.Y + _WriterAreas[index].Location.Y,
                          _WriterAreas[index].Width,
                          _WriterAreas[index].Height);
                    return;
                }
                else
                {
                    _WriterAreas[index].OnPaint(e);
                    if (_SliceLabelSettings.Focused)
                        using (Pen focusedPen = new Pen(Color.Black, 1))
                        {
                            focusedPen.DashStyle = DashStyle.Dot;
                            var r = new Rectangle(positionX - 2, positionY - 2, labelWidth + 3, labelHeight + 3);

                            g.SmoothingMode = SmoothingMode.Default;
                            g.DrawRectangle(Pens.White, r);
                            g.DrawRectangle(focusedPen, r);

                            g.SmoothingMode = oldSmoothingMode;
                        }
                }
            }
            // Text rendering is restored here, after either branch has painted the text normally.
            g.TextRenderingHint = oldTextRendering;
        }

        /// <summary>
        /// Draws leader lines if layout settings allows. Also performs validation of empty or limit cases.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> to draw on.</param>
        /// <param name="index">Pie slice index to completed rectangle array.</param>
        public void DrawLeaderLines(Graphics g, int index, bool seriesPatch = false)
        {
            // Draws the line from a slice to its outer label. It recomputes the same anchor,
            // landing and elevation as PaintLabels, so placement changes there must be mirrored
            // here. Inner labels of a single series get no line.
            var pieCanvas = _SliceLabelSettings.Parent;
            var series = _SliceLabelSettings.Parent.PieSeries[_SeriesIndex];

            // Skipped by the same threshold rules as the label itself, and when lines are turned
            // off by colour type None or zero thickness.
            if (pieCanvas.PieSeries.Count == 0 ||
                _SliceLabelSettings.LeaderLinesColorType == DataLabelsSettings.BorderColorTypes.None ||
                _SliceLabelSettings.LeaderLinesThickness == 0 ||
                (_SliceLabelSettings.ThresholdOnPercents && _SliceLabelSettings.Threshold > 0 && series.PieSlices[index].Percent <= _SliceLabelSettings.Threshold) ||
                (!_SliceLabelSettings.ThresholdOnPercents && _SliceLabelSettings.Threshold > 0 && series.PieSlices[index].Value <= _SliceLabelSettings.Threshold) ||
                _WriterAreas.Length == 0)
                return;

            if (_SliceLabelSettings.LabelLocationRatio > 1f || pieCanvas.PieSeries.Count > 1)
            {
                var center = series.PieSlices[index].CenterPoint;
                var orientation = series.PieSlices[index].OrientationPoint;

                int textPositionX = (int)(center.X + _SliceLabelSettings.LabelLocationRatio * (orientation.X - center.X));
                int textPositionY = (int)(center.Y + _SliceLabelSettings.LabelLocationRatio * (orientation.Y - center.Y));

                int landingStartX = textPositionX;
                int landingStartY = textPositionY;

                bool isLeftOriented = Math.Cos(series.PieSlices[index].Orientation * Math.PI / 180) < 0;

                // With the Top position the landing start moves across to the far edge of the
                // text, 3 pixels short of it.
                if (_SliceLabelSettings.VerticalPosition == DataLabelsSettings.VerticalPositions.Top)
                {
                    if (isLeftOriented)
                        landingStartX -= this._SliceLabelSettings.BorderSize + this._SliceLabelSettings.Padding + this._WriterAreas[index].Width - 3;
                    else
                        landingStartX += this._SliceLabelSettings.BorderSize + this._SliceLabelSettings.Padding + this._WriterAreas[index].Width - 3;
                }

                landingStartY -= this._WriterAreas[index].Height / 2 + (this._SliceLabelSettings.BorderSize + this._SliceLabelSettings.Padding);
                landingStartX += isLeftOriented ? -_SliceLabelSettings.LeaderLinesLandingLength : _SliceLabelSettings.LeaderLinesLandingLength;

                // The line starts at the slice's orientation point, on the pie edge.
                float startX = orientation.X;
                float startY = orientation.Y;

                var leaderPath = new GraphicsPath();

                // With several series the line runs vertically from the slice point to the raised
                // anchor height, then horizontally to the landing end.
                if (pieCanvas.PieSeries.Count > 1)
                {
                    var dif = pieCanvas.PiePerspectiveThickness - series.PieSlices[index].Thickness;
                    textPositionY -= (int)(pieCanvas.PiePerspectiveThickness * _SliceLabelSettings.LabelElevationRatio) + dif;
                    landingStartY -= (int)(pieCanvas.PiePerspectiveThickness * _SliceLabelSettings.LabelElevationRatio) + dif;
                    // With seriesPatch the vertical part starts halfway between the slice point
                    // and the anchor. A slice point at y 200 and an anchor at y 100 start it at
                    // 150, so only the upper half is drawn.
                    if (seriesPatch)
                        startY = (int)(((startY + textPositionY) / 2));

                    leaderPath.AddLine((int)startX, (int)startY, (int)startX, textPositionY);
                    leaderPath.AddLine((int)startX, textPositionY, landingStartX, textPositionY);
                }
                else
                {
                    // For a single series the start moves along the ray toward the anchor by
                    // LeaderLinesOffsetRatio: 0 starts at the pie edge and 0.5 halfway to the
                    // anchor.
                    startX = orientation.X + _SliceLabelSettings.LeaderLinesOffsetRatio * (textPositionX - orientation.X);
                    startY = orientation.Y + _SliceLabelSettings.LeaderLinesOffsetRatio * (textPositionY - orientation.Y);

                    if (pieCanvas.PieSeries.Count > 1)
                    {
                        startX = (int)startX;
                        startY = (int)startY;
                    }

                    // The anchor is raised by the slice thickness times the elevation ratio. The
                    // line then slants up to the raised label and runs horizontally to the landing
                    // end.
                    textPositionY -= (int)(series.PieSlices[index].Thickness * _SliceLabelSettings.LabelElevationRatio);
                    landingStartY -= (int)(series.PieSlices[index].Thickness * _SliceLabelSettings.LabelElevationRatio);

                    leaderPath.AddLine(startX, startY, textPositionX, textPositionY);
                    leaderPath.AddLine(textPositionX, textPositionY, landingStartX, textPositionY);
                }

                var color = Color.Black;

                // Auto contrasts with the canvas colour rather than with any slice.
                switch (_SliceLabelSettings.LeaderLinesColorType)
                {
                    case DataLabelsSettings.BorderColorTypes.Auto:
                        {
                            color = ChartThemes.AutoTextColor(pieCanvas.BackgroundColorType == CanvasColorTypes.Transparent
                                ? pieCanvas.BackColor
                                : pieCanvas.BackgroundColor, 160);
                            break;
                        }
                    case DataLabelsSettings.BorderColorTypes.Custom:
                        color = _SliceLabelSettings.LeaderLinesColor;
                        break;
                    case DataLabelsSettings.BorderColorTypes.Inherit:
                        color = series.PieSlices[index].BaseColor;
                        break;
                }

                // The pen is 1 pixel wide; LeaderLinesThickness only decides, above, whether any
                // line is drawn.
                using (Pen forePen = new Pen(color, 1))
                    g.DrawPath(forePen, leaderPath);
                leaderPath.Dispose();
            }
        }

        /// <summary>
        /// Detects <see cref="Rectangle"/> contains point if <see cref="_Rectangles"/> is not empty and point is within rectangle.
        /// </summary>
        /// <param name="index">Pie slice index to completed rectangle array.</param>
        /// <param name="x">Point X coordinate.</param>
        /// <param name="y">Point Y coordinate.</param>
        /// <remarks>Also detects data threshold label click.</remarks>
        public bool IsLabelVisible(int index, int x, int y)
        {
            // Hit-tests the box recorded by the last paint of this slice, so results reflect
            // positions as of that paint. Indices at or past the array length count as a miss.
            // Each call overwrites IsThresholdClicked: it is true only on a hit on the threshold
            // slice, the one with no Entry.
            if (index < _Rectangles.Length && !_Rectangles[index].IsEmpty && _Rectangles[index].Contains(x, y))
            {
                _SliceLabelSettings.IsThresholdClicked = _SliceLabelSettings.Parent.PieSeries[_SeriesIndex].PieSlices[index].Entry == null;
                return true;
            }
            else
            {
                _SliceLabelSettings.IsThresholdClicked = false;
                return false;
            }
        }

        /// <summary>
        /// Gets the width PieChart should allocate for outlined layout if labels ared displayed.
        /// </summary>
        /// <returns>Required width.</returns>
        public int GetLateralWidthRequired()
        {
            if (_SliceLabelSettings.Parent.PieSeries.Count == 0)
                return 0;

            // The side margin for outer labels is the widest label plus the landing length, e.g.
            // 46 + 10 = 56; inner labels of a single series need only the label width.
            var width = _MaxLabelWidth;

            if (_SliceLabelSettings.LabelLocationRatio > 1f || _SliceLabelSettings.Parent.PieSeries.Count > 1)
            {
                width += _SliceLabelSettings.LeaderLinesLandingLength;
            }

            return Math.Max(0, width);
        }

        /// <summary>
        /// Gets the height PieChart should allocate on top for outlined layout if labels ared displayed.
        /// </summary>
        /// <returns>Required height on top.</returns>
        public int GetTopHeightRequired()
        {
            if (_SliceLabelSettings.Parent.PieSeries.Count == 0)
                return 0;

            // Middle labels extend only half their height above the anchor. A height of 20 gives
            // 10, and Math.Round rounds halves to even, so 21 also gives 10.
            var height = _SliceLabelSettings.VerticalPosition == DataLabelsSettings.VerticalPositions.Middle
                ? (int)Math.Round(_MaxLabelHeight / 2f)
                : _MaxLabelHeight;

            // Outer labels are raised by the perspective thickness times the elevation ratio, so
            // 20 * 0.5 adds 10.
            if (_SliceLabelSettings.LabelLocationRatio > 1.0f || _SliceLabelSettings.Parent.PieSeries.Count > 1)
            {
                height += (int)(_SliceLabelSettings.Parent.PiePerspectiveThickness * _SliceLabelSettings.LabelElevationRatio);
            }

            return height;
        }

        /// <summary>
        /// Gets the height PieChart should allocate at bottom for outlined layout if labels ared displayed.
        /// </summary>
        /// <returns>Required height at bottom.</returns>
        public int GetBottomHeightRequired()
        {
            if (_SliceLabelSettings.Parent.PieSeries.Count == 0)
                return 0;

            // Only Middle labels hang below the anchor, by half their height. The perspective
            // thickness and, for outer labels, the raise are subtracted, and the result is clamped
            // at 0. For example, 10 - 20 - 10 gives -20, so nothing is reserved.
            var height = _SliceLabelSettings.VerticalPosition == DataLabelsSettings.VerticalPositions.Middle
                ? (int)Math.Round(_MaxLabelHeight / 2f)
                : 0;

            height -= _SliceLabelSettings.Parent.PiePerspectiveThickness;

            if (_SliceLabelSettings.LabelLocationRatio > 1.0f || _SliceLabelSettings.Parent.PieSeries.Count > 1)
            {
                height -= (int)(_SliceLabelSettings.Parent.PiePerspectiveThickness * _SliceLabelSettings.LabelElevationRatio);
            }

            return Math.Max(0, height);
        }

        /// <summary>
        /// Updates labels data in all slices from template specified by user in property.
        /// Also recalculates size of labels.
        /// </summary>
        public void UpdateLabels()
        {
            // Reloads templates into the existing areas without rebuilding their fields, so Init
            // must have created them.
            string dataString = _SliceLabelSettings.DataWriterArea.ToHTML();

            int textWidth = 6;
            int textHeight = 6;

            for (int i = 0; i < _WriterAreas.Length; i++)
            {
                // The threshold template is used only when DataThreshold is positive and the slice
                // has no Entry. CreateWriterArea instead picks it for any slice without an Entry.
                if (_SliceLabelSettings.Parent.DataThreshold > 0 && _SliceLabelSettings.Parent.PieSeries[_SeriesIndex].PieSlices[i].Entry == null)
                    _WriterAreas[i].SetWriterData(_SliceLabelSettings.ThresholdWriterArea.ToHTML());
                else
                    _WriterAreas[i].SetWriterData(dataString);
                // Alignment is reapplied because new content can change the line count. Before a
                // slice's first paint its side is unknown, and the mirror layouts treat it as
                // right-side.
                UpdateTextLayout(i);
                textWidth = Math.Max(_WriterAreas[i].Size.Width, textWidth);
                textHeight = Math.Max(_WriterAreas[i].Size.Height, textHeight);
            }

            _TextMaxWidth = textWidth;
            _TextMaxHeight = textHeight;

            // Same sizing as Init: the largest text plus border and padding on both sides.
            _MaxLabelWidth = textWidth + 2 * (_SliceLabelSettings.BorderSize + _SliceLabelSettings.Padding);
            _MaxLabelHeight = textHeight + 2 * (_SliceLabelSettings.BorderSize + _SliceLabelSettings.Padding);
        }

        /// <summary>
        /// Apply selected text layout on all label areas.
        /// </summary>
        public void UpdateTextLayout()
        {
            // Reapplies the current TextLayout to every area, using the sides recorded by the last
            // paint.
            for (int i = 0; i < _WriterAreas.Length; i++)
                UpdateTextLayout(i);
        }

        /// <summary>
        /// Apply selected text layout on area of particulal label area.
        /// </summary>
        /// <param name="index">The index of label.</param>
        /// <remarks>Makes effect only in multiline content.</remarks>
        public void UpdateTextLayout(int index)
        {
            // Single-line content is left as it is; alignment only matters for multi-line labels.
            if (_WriterAreas[index].Lines.Count < 2) //no changes for single lined layout
                return;

            // Alignment is applied to the selection here: all text is selected, the old alignment
            // cleared, the new one applied, and the selection then dropped.
            _WriterAreas[index].SelectAll();
            _WriterAreas[index].ChangeAlignment(StyleType.None);

            switch (_SliceLabelSettings.TextLayout)
            {
                case DataLabelsSettings.TextLayouts.Center:
                    _WriterAreas[index].ChangeAlignment(StyleType.CenterAlignment);
                    break;
                case DataLabelsSettings.TextLayouts.Justify:
                    _WriterAreas[index].ChangeAlignment(StyleType.JustifyAlignment);
                    break;
                // MirrorInner aligns left-side labels left and right-side labels right, and
                // MirrorOuter does the opposite. A null side counts as right-side.
                case DataLabelsSettings.TextLayouts.MirrorInner:
                    _WriterAreas[index].ChangeAlignment(_LeftOriented[index] == true ? StyleType.LeftAlignment : StyleType.RightAlignment);
                    break;
                case DataLabelsSettings.TextLayouts.MirrorOuter:
                    _WriterAreas[index].ChangeAlignment(_LeftOriented[index] == true ? StyleType.RightAlignment : StyleType.LeftAlignment);
                    break;
            }

            _WriterAreas[index].SelectNone();
        }
    }
}
