/*
 * Hosts a pie chart and the math input that feeds it as one worksheet region. SetData parses the
 * input's evaluated value through ReadSeries and ReadEntries into DataSeries, which replace the
 * canvas's series. Entries at unchanged positions keep their colour and offset, and on an error
 * the old series stay while a message box is painted in the chart's place. Layout starts at the
 * canvas: UpdateSizes lays out the chart, and its LayoutChanged event calls LayOut to stack the
 * input below it. Mouse, key and clipboard events go to whichever part holds the pointer or
 * keyboard, and input edits become undo steps through Commit and InputHistoryStep.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

using SMath.Controls;
using SMath.Manager;
using SMath.Drawing;

using WriterManager;

namespace PieChartRegion
{
    /// <summary>
    /// Worksheet region: the chart (a PieChartCanvas) with the math input of its data below it.
    /// The host evaluates the input; the value is a matrix of rows [value], [tag, value] or
    /// [tag, value, colour], or, for several series, of rows [series title, such a matrix].
    /// </summary>
    public class PieChartRegion : RegionBase
    {
        /// <summary>
        /// Gap is the vertical space in pixels between chart and input, InputHeight the input's
        /// fixed height; LayOut and the Size setter both use them, so each undoes the other.
        /// </summary>
        const int Gap = 4, InputHeight = 22;
        /// <summary>
        /// Numbers are written and parsed with the invariant culture, so saved files and numeric
        /// tags read the same on every machine.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        PieChartCanvas canvas;
        InputPlaceholder input;
        /// <summary>Canvas or input: the part that has the keyboard.</summary>
        RegionBase focusedPart;
        /// <summary>Part that got the last mouse-down; it gets the moves until the mouse-up.</summary>
        RegionBase mousePart;
        /// <summary>Input text of the last undo step.</summary>
        string committedInput = "";

        /// <summary>-1 when the input evaluated to valid data, else 0 (evaluation error) or 1 (data error).</summary>
        public int ErrorId { get; private set; }
        /// <summary>
        /// The message shown in place of the chart; null when ErrorId is -1.
        /// </summary>
        public string ErrorMessage { get; private set; }

        public PieChartRegion(SessionProfile sessionProfile) : base(sessionProfile)
        {
            Init();
        }

        /// <summary>
        /// Copies by writing the source region to XML under a piechart element and reading that
        /// back, so the copy gets its own canvas, input and entries from Init.
        /// </summary>
        public PieChartRegion(PieChartRegion region) : base(region)
        {
            Init();
            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text))
            {
                writer.WriteStartElement("piechart");
                region.ToXml(writer, null);
                writer.WriteEndElement();
            }
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                // MoveToContent leaves the reader on the piechart element, whose name FromXml
                // keeps to know where its loop ends.
                reader.MoveToContent();
                FromXml(reader, null);
            }
        }

        void Init()
        {
            canvas = new PieChartCanvas(SessionProfile);
            // Parent is copied here and again before each use (GetCanvas, painting, focus,
            // mouse-down, XML), so the canvas follows the region's current Parent.
            canvas.Parent = Parent;
            canvas.Invalidated += (s, e) => Invalidate();
            // Every canvas layout change re-stacks the region; this is how UpdateSizes reaches
            // LayOut.
            canvas.LayoutChanged += (s, e) => LayOut();
            canvas.StatusChanged += (s, e) => ChangeStatus(canvas.Status);
            // History steps raised by the canvas are recorded for the region under the name the
            // canvas gives.
            canvas.HistoryStepCreated += (s, e) => CreateHistoryStep(((HistoryStepEventArgs)e).Name);
            input = new InputPlaceholder(SessionProfile);
            input.Invalidated += (s, e) => Invalidate();
            // Each evaluation of the input rebuilds the chart data.
            input.Evaluated += (s, e) => SetData();
            // Builds the chart once from the input's state at construction, so ErrorId and
            // ErrorMessage are set before the first paint.
            SetData();
        }

        public PieChartCanvas GetCanvas()
        {
            canvas.Parent = Parent;
            return canvas;
        }

        /// <summary>The text area being edited in the chart, else null.</summary>
        public WriterArea WriterArea
        {
            // Goes through GetCanvas so the canvas has the current Parent first.
            get { return GetCanvas().WriterArea; }
        }

        public bool ObjectsFocused
        {
            get
            {
                return canvas.ChartLegend.Focused || canvas.ChartHeader.Focused || canvas.ChartFooter.Focused ||
                    canvas.InnerLabels.Focused || canvas.OuterLabels.Focused;
            }
        }

        public override HistoryStepBase GetHistoryStep()
        {
            // Besides what PieChartHistoryStep keeps, the step captures the input text and a clone
            // of the series.
            return new InputHistoryStep(this);
        }

        #region Data

        /// <summary>
        /// Builds the series from the evaluated input and lays the chart out again; entries at the
        /// places of earlier ones keep their theme colour and offset. On an error the old series stay.
        /// </summary>
        void SetData()
        {
            List<DataSeries> series = null;
            // A non-null input.Error means evaluation failed: ErrorId becomes 0 and ReadSeries is
            // skipped, so series stays null.
            ErrorMessage = input.Error;
            ErrorId = ErrorMessage == null ? -1 : 0;
            if (ErrorMessage == null)
                try { series = ReadSeries(input.Value); }
                catch (FormatException e) { ErrorMessage = e.Message; ErrorId = 1; }
            if (series != null)
            {
                // Carries colour and offset over by position: if series 0 had 3 entries and now
                // has 5, entries 0 to 2 keep theirs and 3 to 4 are left for DataPreprocessing.
                // Series or entries beyond the old counts are not touched.
                for (int s = 0; s < series.Count && s < canvas.PieSeries.Count; s++)
                    for (int d = 0; d < series[s].DataEntries.Count && d < canvas.PieSeries[s].DataEntries.Count; d++)
                    {
                        series[s].DataEntries[d].ThemeColor = canvas.PieSeries[s].DataEntries[d].ThemeColor;
                        series[s].DataEntries[d].RadialOffset = canvas.PieSeries[s].DataEntries[d].RadialOffset;
                    }
                // Replaced only after the whole input has parsed, so a failure partway leaves the
                // old series on the canvas.
                canvas.PieSeries.Clear();
                canvas.PieSeries.AddRange(series);
                canvas.UpdatePieSizes();
                canvas.DataPreprocessing(); // theme colours of new entries
                canvas.UpdateSliceColors();
            }
            // Runs on success and on error alike; on error the chart area is sized by ChartSize,
            // which grows to fit the message.
            UpdateSizes();
            Invalidate();
        }

        List<DataSeries> ReadSeries(object value)
        {
            // Anything but a matrix, such as a scalar, a string or a null value, is rejected.
            var m = value as object[,];
            if (m == null)
                throw new FormatException("The data must be a matrix of rows [value], [tag, value] or [tag, value, colour].");
            var result = new List<DataSeries>();
            // Several series only when the matrix has two columns and every row's second cell is
            // itself a matrix; [tag, value] rows fail at their first numeric value and are read as
            // one series.
            bool several = m.GetLength(1) == 2;
            for (int r = 0; r < m.GetLength(0) && several; r++)
                several = m[r, 1] is object[,];
            if (!several)
                result.Add(ReadEntries(m, new DataSeries(string.Empty, canvas.Theme), ""));
            else
                for (int r = 0; r < m.GetLength(0); r++)
                {
                    string title = Text(m[r, 0]);
                    // Each message gets the series title as prefix, for example Series "Sales":
                    // the value in row 3 is negative.
                    result.Add(ReadEntries((object[,])m[r, 1], new DataSeries(title, canvas.Theme), string.Format("Series \"{0}\": ", title)));
                }
            return result;
        }

        DataSeries ReadEntries(object[,] m, DataSeries series, string where)
        {
            // The column count decides the row form: 1 is [value] tagged by its row number, 2 is
            // [tag, value], 3 adds a colour.
            int columns = m.GetLength(1);
            if (columns > 3)
                throw Fail(where, string.Format("a row has {0} cells; a row is [value], [tag, value] or [tag, value, colour].", columns));
            double sum = 0;
            for (int r = 0; r < m.GetLength(0); r++)
            {
                // The value sits in column 0 for single-column rows and in column 1 otherwise.
                object cell = m[r, columns == 1 ? 0 : 1];
                // Only a double passes; a string or nested matrix in the value column is a data
                // error. Row numbers in messages are 1-based.
                if (!(cell is double))
                    throw Fail(where, string.Format("the value in row {0} is not a number.", r + 1));
                double value = (double)cell;
                if (value < 0)
                    throw Fail(where, string.Format("the value in row {0} is negative.", r + 1));
                Color color = Color.Empty;
                // A colour cell that isn't a string makes the cast throw inside the try, so it
                // gets the same message as a bad colour name.
                if (columns == 3 && !"".Equals(m[r, 2])) // "" keeps the theme colour
                    try { color = Tools.ColorFromHtml((string)m[r, 2]); }
                    catch { throw Fail(where, string.Format("the colour in row {0} is not a colour name, #RRGGBB or #AARRGGBB.", r + 1)); }
                // Row 1 of a one-column matrix gets the tag 1; a numeric tag 2.5 becomes the text
                // 2.5 through Text.
                series.AddEntry(columns == 1 ? (r + 1).ToString(Inv) : Text(m[r, 0]), value, color);
                sum += value;
            }
            // Zero values are allowed in single rows but not in total; a matrix with no rows also
            // ends here, since its sum stays 0.
            if (sum <= 0)
                throw Fail(where, "the values add up to zero.");
            return series;
        }

        static FormatException Fail(string where, string message)
        {
            // With a prefix the message keeps its lower-case start; without one its first letter
            // is raised, so the values add up to zero. becomes The values add up to zero.
            return new FormatException(where.Length > 0 ? where + message : char.ToUpperInvariant(message[0]) + message.Substring(1));
        }

        static string Text(object cell)
        {
            // Tag cells become text: a number in invariant form, a string as it is, anything else,
            // such as a nested matrix, as [matrix].
            return cell is double ? ((double)cell).ToString(Inv) : cell as string ?? "[matrix]";
        }

        #endregion

        #region Layout and painting

        /// <summary>Size of the chart, or of the error message in its place.</summary>
        Size ChartSize
        {
            get
            {
                Size size = canvas.Size;
                // While an error shows, the area is at least 300 by 120 so the message has room; a
                // 200 by 100 canvas then reserves 300 by 120.
                return ErrorId == -1 ? size : new Size(Math.Max(size.Width, 300), Math.Max(size.Height, 120));
            }
        }

        /// <summary>
        /// Lays out the chart, then (through its LayoutChanged) the region: the chart on top, the
        /// input below it.
        /// </summary>
        public void UpdateSizes()
        {
            canvas.UpdateSizes(false);
        }

        /// <summary>
        /// The region around the laid-out chart.
        /// </summary>
        void LayOut()
        {
            Size chart = ChartSize;
            // The region is as wide as the wider of chart and input text. Example: a 400 by 300
            // chart and 500-wide input text put the input at y 304, 500 by 22, in a region of 500
            // by 326.
            int width = Math.Max(chart.Width, input.TextWidth);
            input.Location = new Point(0, chart.Height + Gap);
            input.Size = new Size(width, InputHeight);
            base.Size = new Size(width, input.Location.Y + InputHeight);
        }

        /// <summary>
        /// Setting it (resizing by the corner) fits the pie to the new size; the chart draws
        /// placeholders while the resizing lasts.
        /// </summary>
        public override Size Size
        {
            get { return base.Size; }
            set
            {
                // The chart gets the new size minus gap and input strip: 500 by 326 gives a 500 by
                // 300 chart, the reverse of LayOut's example.
                canvas.ResizeTo(new Size(value.Width, value.Height - Gap - InputHeight));
                // LayOut derives base.Size from the chart as it now is, so the stored size is what
                // the chart took, not necessarily value.
                LayOut();
                Invalidate();
            }
        }

        public override void OnPaint(PaintEventOptions e)
        {
            canvas.Parent = Parent;
            // Drawing uses GDI+, so the wrapped graphics is unwrapped to System.Drawing.Graphics.
            Graphics g = e.Graphics.Unwrap<Graphics>();
            Rectangle r = e.ClipRectangle;
            // The clip rectangle's corner serves as the region's origin: the chart is drawn at it,
            // the input offset by its own location.
            PaintChart(g, r.Location);
            input.OnPaint(new PaintEventOptions(g, new Rectangle(r.X + input.Location.X, r.Y + input.Location.Y, input.Size.Width, input.Size.Height)));
        }

        void PaintChart(Graphics g, Point at)
        {
            Size size = ChartSize;
            if (ErrorId == -1)
            {
                canvas.OnPaint(new PaintEventOptions(g, new Rectangle(at, size)));
                return;
            }
            // The box spans the wider of chart area and input; one pixel is taken off each size
            // because DrawRectangle draws one pixel past width and height.
            var box = new Rectangle(at.X, at.Y, Math.Max(size.Width, input.Size.Width) - 1, size.Height - 1);
            g.FillRectangle(Brushes.White, box);
            g.DrawRectangle(Pens.LightGray, box);
            // The message is centred both ways, 8 pixels inside the box; font and format are
            // disposed afterwards.
            using (var font = new Font(FontFamily.GenericSansSerif, 9f))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                g.DrawString(ErrorMessage, font, Brushes.Firebrick, Rectangle.Inflate(box, -8, -8), format);
        }

        /// <summary>
        /// The chart alone, without the input.
        /// </summary>
        public override IBitmap DrawToBitmap()
        {
            canvas.Parent = Parent;
            Size size = ChartSize;
            // A Bitmap can't be zero in either dimension, so each is at least 1.
            var bitmap = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // Pixels the chart leaves unpainted take the region's background instead of the
                // new bitmap's empty pixels.
                g.Clear(BackColor);
                PaintChart(g, Point.Empty);
            }
            return SMath.Drawing.Graphics.Specifics.BitmapFromNativeImage(bitmap);
        }

        #endregion

        #region Mouse and keys

        RegionBase PartAt(PointF location)
        {
            // Everything above the input's top edge, the gap included, belongs to the canvas.
            return location.Y >= input.Location.Y ? (RegionBase)input : canvas;
        }

        static MouseEventOptions ToPart(RegionBase part, MouseEventOptions e)
        {
            // Moves the point into the part's coordinates; button, clicks and wheel delta pass
            // through unchanged.
            return new MouseEventOptions(new PointF(e.Location.X - part.Location.X, e.Location.Y - part.Location.Y), e.Button, e.Clicks, e.Delta);
        }

        void Focus(RegionBase part)
        {
            // Focusing the same part again does nothing, so there is no extra Commit or repaint.
            if (focusedPart == part) return;
            if (focusedPart != null) focusedPart.Focused = false;
            // Leaving the input, for the canvas or for outside the region, turns its edit into an
            // undo step.
            if (focusedPart == input) Commit();
            focusedPart = part;
            if (part != null) part.Focused = true;
            Invalidate();
        }

        /// <summary>An edited input becomes one undo step when it loses the keyboard or gets Enter.</summary>
        void Commit()
        {
            // Nothing is recorded when the text equals what the last step held, for example after
            // typing and deleting the same characters.
            if (input.Text == committedInput) return;
            committedInput = input.Text;
            CreateHistoryStep("Input");
        }

        public override void OnGotFocus()
        {
            canvas.Parent = Parent;
            // Keyboard focus coming from the worksheet always lands on the input first.
            Focus(input);
        }

        public override void OnLostFocus()
        {
            // Clears both parts' focus and commits a pending input edit.
            Focus(null);
        }

        public override void OnMouseDown(MouseEventOptions e)
        {
            canvas.Parent = Parent;
            // The pressed part is captured for the following moves and the mouse-up, and it also
            // gets the keyboard.
            mousePart = PartAt(e.Location);
            Focus(mousePart);
            mousePart.OnMouseDown(ToPart(mousePart, e));
        }

        public override void OnMouseUp(MouseEventOptions e)
        {
            // A mouse-up with no recorded mouse-down falls back to the part under the pointer; the
            // capture ends here either way.
            RegionBase part = mousePart ?? PartAt(e.Location);
            mousePart = null;
            part.OnMouseUp(ToPart(part, e));
        }

        public override void OnMouseMove(MouseEventOptions e)
        {
            // While a button is held, moves go to the captured part even after the pointer crosses
            // into the other one; otherwise they go to the part under it.
            RegionBase part = mousePart ?? PartAt(e.Location);
            part.OnMouseMove(ToPart(part, e));
        }

        public override void OnMouseDoubleClick(MouseEventOptions e)
        {
            // Double-clicks, like wheel turns, always go to the part under the pointer, never the
            // captured one.
            RegionBase part = PartAt(e.Location);
            part.OnMouseDoubleClick(ToPart(part, e));
        }

        public override void OnMouseWheel(MouseEventOptions e)
        {
            RegionBase part = PartAt(e.Location);
            part.OnMouseWheel(ToPart(part, e));
        }

        public override CursorType GetCursorType(MouseEventOptions e)
        {
            // The cursor follows the same capture rule as moves.
            RegionBase part = mousePart ?? PartAt(e.Location);
            return part.GetCursorType(ToPart(part, e));
        }

        /// <summary>
        /// With no part focused, keys go to the input.
        /// </summary>
        public override void OnKeyDown(KeyEventOptions e)
        {
            (focusedPart ?? input).OnKeyDown(e);
        }

        public override void OnKeyUp(KeyEventOptions e)
        {
            (focusedPart ?? input).OnKeyUp(e);
        }

        public override void OnCommandSend(string command)
        {
            // Enter in the input ends the edit as an undo step and is not passed on; every other
            // command goes to the focused part, or to the input when none has focus.
            if ((focusedPart ?? input) == input && (command == "\r" || command == "ENTER"))
                Commit();
            else
                (focusedPart ?? input).OnCommandSend(command);
        }

        public override bool Copy(IClipboardManager clipboard)
        {
            // Clipboard actions follow the keyboard: the focused part, else the input.
            return (focusedPart ?? input).Copy(clipboard);
        }

        public override bool Paste(IClipboardManager clipboard)
        {
            return (focusedPart ?? input).Paste(clipboard);
        }

        #endregion

        public override RegionBase Clone()
        {
            return new PieChartRegion(this);
        }

        #region Xml

        public override void FromXml(XmlReader reader, FileParsingContext parsingContext)
        {
            canvas.Parent = Parent;
            // Missing number or enum attributes make Parse throw, while Convert.ToBoolean of a
            // null attribute gives false.
            Border = Convert.ToBoolean(reader.GetAttribute("border"));
            canvas.Border = Convert.ToBoolean(reader.GetAttribute("canvasBorder"));
            canvas.PieOrientation2D = int.Parse(reader.GetAttribute("orientation2D"), Inv);
            canvas.PieOrientation3D = int.Parse(reader.GetAttribute("orientation3D"), Inv);
            canvas.PieCentralAngle = int.Parse(reader.GetAttribute("centralAngle"), Inv);
            canvas.PieDiameter = int.Parse(reader.GetAttribute("diameter"), Inv);
            canvas.PiePaddingRatio = double.Parse(reader.GetAttribute("padding"), Inv);
            canvas.DoughnutHoleRatio = double.Parse(reader.GetAttribute("hole"), Inv);
            canvas.PieThicknessRatio = double.Parse(reader.GetAttribute("thickness"), Inv);
            // Enum names are matched without regard to case; they are the names ToXml writes.
            canvas.Pie3DShape = (PieChartCanvas.Pie3DShapes)Enum.Parse(typeof(PieChartCanvas.Pie3DShapes), reader.GetAttribute("shape3D"), true);
            canvas.SeriesHoleRatio = double.Parse(reader.GetAttribute("seriesHole"), Inv);
            canvas.SeriesGapRatio = double.Parse(reader.GetAttribute("seriesGap"), Inv);
            canvas.SeriesInnerIsPie = Convert.ToBoolean(reader.GetAttribute("seriesInnerIsPie"));
            canvas.BackgroundColorType = (CanvasColorTypes)Enum.Parse(typeof(CanvasColorTypes), reader.GetAttribute("bgColorType"), true);
            canvas.BackgroundColor = Tools.ColorFromHtml(reader.GetAttribute("bgColor"));
            // The parsed theme is swapped for the session's own instance when the list holds an
            // equal one.
            canvas.Theme = SharedTheme(ChartThemes.Deserialize(reader.GetAttribute("theme")));
            canvas.EdgeThickness = int.Parse(reader.GetAttribute("edgeThickness"), Inv);
            canvas.EdgeColorType = (EdgeColorTypes)Enum.Parse(typeof(EdgeColorTypes), reader.GetAttribute("edgeColorType"), true);
            canvas.FillColorType = (FillColorTypes)Enum.Parse(typeof(FillColorTypes), reader.GetAttribute("fillColorType"), true);
            canvas.FillOpacity = int.Parse(reader.GetAttribute("fillOpacity"), Inv);
            canvas.RimDecorationRatio = float.Parse(reader.GetAttribute("rim"), Inv);
            canvas.DataThreshold = double.Parse(reader.GetAttribute("dataThreshold"), Inv);
            canvas.DataThresholdOnPercents = Convert.ToBoolean(reader.GetAttribute("dataThresholdOnPercents"));
            canvas.LabelsThreshold = double.Parse(reader.GetAttribute("labelsThreshold"), Inv);
            canvas.LabelsThresholdOnPercents = Convert.ToBoolean(reader.GetAttribute("labelsThresholdOnPercents"));
            canvas.ThresholdSliceColor = Tools.ColorFromHtml(reader.GetAttribute("thresholdColor"));
            canvas.ThresholdSliceOffset = float.Parse(reader.GetAttribute("thresholdOffset"), Inv);

            // The input comes first: its series are built before their colours are read.
            string element = reader.Name;
            // series counts entries elements from -1, so the first one is series 0; entry counts
            // entry elements inside the current one.
            int series = -1, entry = 0;
            // Reads children until the end tag named like the element the reader started on;
            // elements of other names are passed over.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                    switch (reader.Name)
                    {
                        case "input":
                            // committedInput is set too, so a loaded text is not recorded as an
                            // edit by the next Commit.
                            input.Text = committedInput = reader.ReadString();
                            break;
                        case "entries":
                            series++;
                            entry = 0;
                            break;
                        case "entry":
                            // Saved entries match the built series by position; those beyond the
                            // current counts are skipped but still counted.
                            if (series < canvas.PieSeries.Count && entry < canvas.PieSeries[series].DataEntries.Count)
                            {
                                canvas.PieSeries[series].DataEntries[entry].ThemeColor = Tools.ColorFromHtml(reader.GetAttribute("color"));
                                canvas.PieSeries[series].DataEntries[entry].RadialOffset = float.Parse(reader.GetAttribute("offset"), Inv);
                            }
                            entry++;
                            break;
                        case "legend": canvas.ChartLegend.FromXml(reader); break;
                        case "header": canvas.ChartHeader.FromXml(reader); break;
                        case "footer": canvas.ChartFooter.FromXml(reader); break;
                        case "innerLabels": canvas.InnerLabels.FromXml(reader); break;
                        case "outerLabels": canvas.OuterLabels.FromXml(reader); break;
                    }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == element)
                    break;
            }
            // The entries may have brought new colours and offsets, so pie sizes and slice colours
            // are recomputed before the region is laid out again.
            canvas.UpdatePieSizes();
            canvas.DataPreprocessing();
            canvas.UpdateSliceColors();
            UpdateSizes();
            Invalidate();
        }

        /// <summary>
        /// The session's theme of that name (the settings page picks from that list); the
        /// parameters read for a custom theme go into it.
        /// </summary>
        static ThemeInfo SharedTheme(ThemeInfo theme)
        {
            // Looks the theme up with the list's own equality; a theme not in the list is kept as
            // parsed.
            int i = ChartThemes.Themes.IndexOf(theme);
            if (i < 0) return theme;
            var read = theme as ThemeHSL;
            var shared = ChartThemes.Themes[i] as ThemeHSL;
            // Only a customizable HSL theme takes the saved hue, saturation and lightness; the
            // shared instance changes, so every chart holding it sees them.
            if (read != null && shared != null && shared.Customizable)
            {
                shared.Hue = read.Hue;
                shared.Saturation = read.Saturation;
                shared.Lightness = read.Lightness;
            }
            // Returns the list's instance, not the parsed one.
            return ChartThemes.Themes[i];
        }

        public override void ToXml(XmlWriter writer, FileParsingContext parsingContext)
        {
            // Booleans are written lower-case and enums by name, matching what FromXml parses.
            writer.WriteAttributeString("border", Border.ToString().ToLowerInvariant());
            writer.WriteAttributeString("canvasBorder", canvas.Border.ToString().ToLowerInvariant());
            writer.WriteAttributeString("orientation2D", canvas.PieOrientation2D.ToString(Inv));
            writer.WriteAttributeString("orientation3D", canvas.PieOrientation3D.ToString(Inv));
            writer.WriteAttributeString("centralAngle", canvas.PieCentralAngle.ToString(Inv));
            writer.WriteAttributeString("diameter", canvas.PieDiameter.ToString(Inv));
            // The R format keeps enough digits that double.Parse and float.Parse give back the
            // same value.
            writer.WriteAttributeString("padding", canvas.PiePaddingRatio.ToString("R", Inv));
            writer.WriteAttributeString("hole", canvas.DoughnutHoleRatio.ToString("R", Inv));
            writer.WriteAttributeString("thickness", canvas.PieThicknessRatio.ToString("R", Inv));
            writer.WriteAttributeString("shape3D", canvas.Pie3DShape.ToString());
            writer.WriteAttributeString("seriesHole", canvas.SeriesHoleRatio.ToString("R", Inv));
            writer.WriteAttributeString("seriesGap", canvas.SeriesGapRatio.ToString("R", Inv));
            writer.WriteAttributeString("seriesInnerIsPie", canvas.SeriesInnerIsPie.ToString().ToLowerInvariant());
            writer.WriteAttributeString("bgColorType", canvas.BackgroundColorType.ToString());
            writer.WriteAttributeString("bgColor", Tools.ColorToHtml(canvas.BackgroundColor));
            writer.WriteAttributeString("theme", canvas.Theme.Serialize());
            writer.WriteAttributeString("edgeThickness", canvas.EdgeThickness.ToString(Inv));
            writer.WriteAttributeString("edgeColorType", canvas.EdgeColorType.ToString());
            writer.WriteAttributeString("fillColorType", canvas.FillColorType.ToString());
            writer.WriteAttributeString("fillOpacity", canvas.FillOpacity.ToString(Inv));
            writer.WriteAttributeString("rim", canvas.RimDecorationRatio.ToString("R", Inv));
            writer.WriteAttributeString("dataThreshold", canvas.DataThreshold.ToString("R", Inv));
            writer.WriteAttributeString("dataThresholdOnPercents", canvas.DataThresholdOnPercents.ToString().ToLowerInvariant());
            writer.WriteAttributeString("labelsThreshold", canvas.LabelsThreshold.ToString("R", Inv));
            writer.WriteAttributeString("labelsThresholdOnPercents", canvas.LabelsThresholdOnPercents.ToString().ToLowerInvariant());
            writer.WriteAttributeString("thresholdColor", Tools.ColorToHtml(canvas.ThresholdSliceColor));
            writer.WriteAttributeString("thresholdOffset", canvas.ThresholdSliceOffset.ToString("R", Inv));

            // The input precedes the entries so FromXml sets the text before it reads the colours.
            // Only theme colour and offset are saved per entry; values and tags come back from the
            // input.
            writer.WriteElementString("input", input.Text);
            foreach (DataSeries s in canvas.PieSeries)
            {
                writer.WriteStartElement("entries");
                foreach (DataEntry d in s.DataEntries)
                {
                    writer.WriteStartElement("entry");
                    writer.WriteAttributeString("color", Tools.ColorToHtml(d.ThemeColor));
                    writer.WriteAttributeString("offset", d.RadialOffset.ToString("R", Inv));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            // Each text part writes its own content into an element of its name; FromXml reads
            // them back under the same names.
            writer.WriteStartElement("legend");
            canvas.ChartLegend.ToXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("header");
            canvas.ChartHeader.ToXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("footer");
            canvas.ChartFooter.ToXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("innerLabels");
            canvas.InnerLabels.ToXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("outerLabels");
            canvas.OuterLabels.ToXml(writer);
            writer.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// A PieChartHistoryStep that also keeps the input and the entries built from it, so it is
        /// applied to the data it was taken with.
        /// </summary>
        class InputHistoryStep : PieChartHistoryStep
        {
            /// <summary>
            /// Input text and series at the time of the step; the series are clones, so later edits
            /// of the canvas don't reach them.
            /// </summary>
            readonly string input;
            readonly List<DataSeries> series;

            public InputHistoryStep(PieChartRegion region) : base(region)
            {
                input = region.input.Text;
                series = region.canvas.PieSeries.ConvertAll(s => s.Clone());
            }

            public override void Apply(RegionBase region)
            {
                var pie = (PieChartRegion)region;
                // The text is set only when it differs, together with committedInput, so applying
                // the step does not itself count as an edit.
                if (pie.input.Text != input)
                    pie.input.Text = pie.committedInput = input;
                pie.canvas.PieSeries.Clear();
                // Cloned again on each apply, so the step's list is never the canvas's own and the
                // step can be applied more than once.
                pie.canvas.PieSeries.AddRange(series.ConvertAll(s => s.Clone()));
                // The series go in before base.Apply, so whatever the base step restores acts on
                // the step's series.
                base.Apply(region);
            }

            public override bool Equals(object obj)
            {
                var other = obj as InputHistoryStep;
                // Two steps are equal only with the same input text and equal base state; the
                // series are not compared.
                return other != null && other.input == input && base.Equals(obj);
            }

            public override int GetHashCode()
            {
                // Hashes by the base only; this agrees with Equals, which also requires base
                // equality.
                return base.GetHashCode();
            }
        }
    }
}
