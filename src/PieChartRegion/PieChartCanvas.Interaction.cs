using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using SMath.Controls;
using SMath.Manager;
using WriterManager;

namespace PieChartRegion
{
    /// <summary>
    /// Working on the chart by mouse and keyboard (README, "Working on the chart"); points are
    /// canvas-local, as the region forwards them.
    /// <para>Mouse: a click focuses the legend, title, subtitle, outer or inner labels under it, or
    /// none on empty chart space. A double click edits the title or subtitle in place, or the
    /// legend's or labels' template in a box (the series template with several series, the
    /// threshold template when its item or label was hit, else the data template); typing into a
    /// focused title or subtitle edits it too. While a text is edited, mouse, keys, commands, Copy
    /// and Paste go to it; a click elsewhere or losing the focus ends the editing and rebuilds the
    /// legend and labels from the templates. Dragging the legend, title or subtitle moves it to
    /// another position; dragging a slice moves it out of the pie; Ctrl+drag anywhere rotates the pie.
    /// Wheel: rotate; Ctrl+wheel: tilt; Shift+wheel: hole; wheel over the legend: wrap it.</para>
    /// <para>Keys, with the chart focused and nothing edited: Left/Right rotate, Up/Down tilt,
    /// Ctrl+Up/Down thickness, PageUp/PageDown central angle, +/- hole (with several series the
    /// innermost ring's hole), Ctrl and +/- gap between rings, S 3-D shape of the rings, P
    /// innermost ring as a full pie, W/Shift+W wrap the legend every n items.</para>
    /// Each change is shown with ShowInfo and recorded as an undo step.
    /// </summary>
    public partial class PieChartCanvas
    {
        private const int DragDistance = 3, AngleStep = 5, CentralAngleStep = 15, MinCentralAngle = 30, ResizeIdleTime = 400;
        private const double HoleStep = 0.05, MaxHole = 0.9, GapStep = 0.01, MaxGap = 0.2, ThicknessStep = 0.02, MaxThickness = 0.5;

        /// <summary>The element whose text or template is in WriterArea.</summary>
        private object _EditedElement;
        private int _EditThread;
        /// <summary>The left button went down in the edited text: moves and release go to it.</summary>
        private bool _TextMouse;
        private bool _MousePressed, _Dragging, _Rotating;
        private Point _MouseDownAt;
        /// <summary>Legend, title or subtitle being dragged.</summary>
        private object _DragElement;
        private DataItem _DragSlice;
        private float _DragOffset;
        private int _DragOrientation;
        private double _DragAngle;
        private System.Timers.Timer _ResizeTimer;
        private volatile bool _ResizeIdle;

        /// <summary>The canvas's size may have changed (the region lays itself out again).</summary>
        public event EventHandler LayoutChanged;

        #region Focus and editing

        /// <summary>Focuses one element (legend, header, footer, inner or outer labels), or none.</summary>
        private void FocusElement(object element)
        {
            this.ChartLegend.Focused = element == this.ChartLegend;
            this.ChartHeader.Focused = element == this.ChartHeader;
            this.ChartFooter.Focused = element == this.ChartFooter;
            this.InnerLabels.Focused = element == this.InnerLabels;
            this.OuterLabels.Focused = element == this.OuterLabels;
        }

        /// <summary>
        /// The element at a point, topmost first: legend, subtitle, title, outer and inner labels.
        /// The legend's and labels' hit tests also note whether the threshold item was hit.
        /// </summary>
        private object ElementAt(Point p)
        {
            bool data = this.PieSeries.Count > 0 && this.PieSeries[0].PieSlices.Count > 0;
            if (this.ChartLegend.Visible && data && this.ChartLegend.Contains(p.X, p.Y))
                return this.ChartLegend;
            if (this.ChartFooter.Visible && this.ChartFooter.VisibleBounds.Contains(p))
                return this.ChartFooter;
            if (this.ChartHeader.Visible && this.ChartHeader.VisibleBounds.Contains(p))
                return this.ChartHeader;
            foreach (DataLabelsSettings labels in new[] { this.OuterLabels, this.InnerLabels })
                if (labels.Visible)
                    foreach (DataSeries series in this.PieSeries)
                    {
                        SeriesLabels seriesLabels = labels == this.InnerLabels ? series.InnerLabels : series.OuterLabels;
                        for (int i = 0; seriesLabels != null && i < series.PieSlices.Count; i++)
                            if (IsDrawn(series.PieSlices[i]) && seriesLabels.IsLabelVisible(i, p.X, p.Y))
                                return labels;
                    }
            return null;
        }

        /// <summary>The slice drawn topmost at a point (shadows aside), or null.</summary>
        private DataItem SliceAt(Point p)
        {
            for (int n = this._DrawItems.Count - 1; n >= 0; n--)
            {
                DrawPriorityItem item = this._DrawItems[n];
                if (item.PathsIndex % PathKinds == Shadow || item.SeriesIndex >= this.PieSeries.Count ||
                    item.SliceIndex >= this.PieSeries[item.SeriesIndex].PieSlices.Count)
                    continue;
                DataItem slice = this.PieSeries[item.SeriesIndex].PieSlices[item.SliceIndex];
                if (!IsDrawn(slice))
                    continue;
                SlicePaths paths = slice.SlicePaths[item.PathsIndex / PathKinds];
                GraphicsPath[] byKind = { paths.ShadowPath, paths.BottomPath, paths.OuterHiddenPath, paths.InnerHiddenPath, paths.StartPath,
                    paths.EndPath, paths.OuterVisiblePath, paths.InnerVisiblePath, paths.TopPath, paths.DecorationPath };
                if (byKind[item.PathsIndex % PathKinds].IsVisible(p))
                    return slice;
            }
            return null;
        }

        /// <summary>
        /// Starts editing an element's text: the title's or subtitle's own, else the legend's or
        /// labels' template that their PaintEditLabel shows.
        /// </summary>
        private void BeginEdit(object element)
        {
            EndEdit();
            WriterArea area = null;
            if (element is ChartLabel)
                area = ((ChartLabel)element).WriterArea;
            else if (element == this.ChartLegend && this.PieSeries.Count > 0)
                area = this.PieSeries.Count > 1 ? this.ChartLegend.SeriesWriterArea :
                    this.ChartLegend.IsThresholdClicked ? this.ChartLegend.ThresholdWriterArea : this.ChartLegend.DataWriterArea;
            else if (element is DataLabelsSettings && this.PieSeries.Count > 0)
            {
                DataLabelsSettings labels = (DataLabelsSettings)element;
                area = labels.IsThresholdClicked ? labels.ThresholdWriterArea : labels.DataWriterArea;
            }
            if (area == null)
                return;
            FocusElement(element);
            this._EditedElement = element;
            this._EditThread = Thread.CurrentThread.ManagedThreadId;
            this.WriterArea = area;
            area.PropertyChanged += EditedTextChanged;
            area.Focused = true;
            Invalidate();
        }

        /// <summary>
        /// Ends the editing: the legend and labels are rebuilt from their templates, the sizes
        /// updated, and the texts recorded as an undo step (the host drops it if nothing changed).
        /// </summary>
        private void EndEdit()
        {
            WriterArea area = this.WriterArea;
            if (area == null)
                return;
            area.PropertyChanged -= EditedTextChanged;
            this.WriterArea = null;
            this._EditedElement = null;
            this._TextMouse = false;
            area.Focused = false;
            UpdateSizes(false);
            CreateHistoryStep("Text");
            Invalidate();
        }

        /// <summary>
        /// Repaints on every change of the edited text (caret blinks come from a timer thread); a
        /// title or subtitle that changes its size lays the chart out again.
        /// </summary>
        private void EditedTextChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((e.PropertyName == "Size" || e.PropertyName == "Text") && sender == this.WriterArea &&
                this._EditedElement is ChartLabel && Thread.CurrentThread.ManagedThreadId == this._EditThread)
                UpdateSizes(true);
            Invalidate();
        }

        /// <summary>Whether a point is on the edited text: the title in place, or the template's edit box.</summary>
        private bool InEditedText(Point p)
        {
            if (this._EditedElement is ChartLabel)
                return ((ChartLabel)this._EditedElement).VisibleBounds.Contains(p);
            if (this._EditedElement == this.ChartLegend)
                return this.ChartLegend.EditRegionContains(p.X, p.Y);
            return ((DataLabelsSettings)this._EditedElement).EditRegionContains(p.X, p.Y);
        }

        /// <summary>Called by OnPaint after the legend: the template's edit box; the end of a resize.</summary>
        private void PaintInteraction(PaintEventOptions e)
        {
            if (this._EditedElement == this.ChartLegend)
                this.ChartLegend.PaintEditLabel(e);
            else if (this._EditedElement is DataLabelsSettings)
                ((DataLabelsSettings)this._EditedElement).PaintEditLabel(e);
            // Cleared here, on the painting thread, so the helpers never see it change halfway.
            if (this.PerfEnhanceOnResize && this._ResizeIdle)
            {
                this.PerfEnhanceOnResize = false;
                Invalidate();
            }
        }

        private void OnLayoutChanged()
        {
            EventHandler handler = LayoutChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public override void OnLostFocus()
        {
            EndEdit();
            FocusElement(null);
            this._MousePressed = this._Dragging = false;
            Invalidate();
        }

        #endregion

        #region Mouse

        public override void OnMouseDown(MouseEventOptions e)
        {
            Point p = Point.Truncate(e.Location);
            if (this.WriterArea != null)
            {
                if (InEditedText(p))
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        this._TextMouse = true;
                        this.WriterArea.OnMouseDown(e);
                    }
                    else
                    {
                        // A right click inside the selection keeps it for the context menu;
                        // elsewhere it selects the math, field or link under it. The hit test
                        // clears the selected object, which is kept.
                        WriterArea area = this.WriterArea;
                        int selected = area.SelectedObject;
                        int index = area.GetGlyphFromPointer(p.X - area.Location.X, p.Y - area.Location.Y);
                        area.SelectedObject = selected;
                        if (!area.HasSelection() || index < area.SelectionStart || index >= area.SelectionEnd)
                        {
                            area.OnMouseDown(e);
                            area.OnMouseUp(e);
                        }
                    }
                    return;
                }
                EndEdit();
            }

            object element = ElementAt(p);
            FocusElement(element);
            this._MousePressed = e.Button == MouseButtons.Left;
            this._Dragging = this._Rotating = false;
            this._MouseDownAt = p;
            this._DragElement = element == this.ChartLegend || element is ChartLabel ? element : null;
            this._DragSlice = null;
            if (this._MousePressed && Control.ModifierKeys == Keys.Control)
            {
                this._DragElement = null;
                this._Rotating = true;
                this._DragOrientation = this.PieOrientation2D;
                this._DragAngle = AngleAt(p);
            }
            else if (this._MousePressed && element == null)
            {
                DataItem slice = SliceAt(p);
                if (slice != null && slice.SweepAngle < 359.99f)
                {
                    this._DragSlice = slice;
                    this._DragOffset = slice.Entry == null ? this.ThresholdSliceOffset : slice.Entry.RadialOffset;
                }
            }
            Invalidate();
        }

        public override void OnMouseMove(MouseEventOptions e)
        {
            Point p = Point.Truncate(e.Location);
            if (this.WriterArea != null && (this._TextMouse || !this._MousePressed))
            {
                this.WriterArea.OnMouseMove(e);
                return;
            }
            if (!this._MousePressed || (!this._Dragging &&
                Math.Abs(p.X - this._MouseDownAt.X) <= DragDistance && Math.Abs(p.Y - this._MouseDownAt.Y) <= DragDistance))
                return;
            this._Dragging = true;

            if (this._DragElement == this.ChartLegend)
                this.ChartLegend.DragDropPosition = LegendPositionAt(p);
            else if (this._DragElement is ChartLabel)
            {
                ChartLabel label = (ChartLabel)this._DragElement;
                label.DragDropPosition = (label.Position & Positions.Vertical) | HorizontalAt(p.X);
            }
            else if (this._DragSlice != null)
            {
                // The outward part of the move, measured in the pie's plane, as a ratio of the radius.
                double mid = (this._DragSlice.StartAngle + this._DragSlice.SweepAngle / 2) * Math.PI / 180;
                double cos = Math.Max(0.2, Math.Cos(Tilt));
                double outward = (p.X - this._MouseDownAt.X) * Math.Cos(mid) + (p.Y - this._MouseDownAt.Y) / cos * Math.Sin(mid);
                float offset = (float)Math.Round(Math.Max(0, Math.Min(1, this._DragOffset + outward / (this.PieDiameter / 2.0))), 2);
                if (this._DragSlice.Entry == null)
                    this.ThresholdSliceOffset = offset;
                else
                    this._DragSlice.Entry.RadialOffset = offset;
                GenerateSlicePaths();
                ShowInfo("Slice offset", string.Format(CultureInfo.InvariantCulture, "{0}: {1:0} %",
                    this._DragSlice.Entry == null ? "Threshold slice" : this._DragSlice.Entry.Tag, offset * 100));
            }
            else if (this._Rotating)
            {
                this.PieOrientation2D = Tools.NormalizeAngle(this._DragOrientation + (int)Math.Round(AngleAt(p) - this._DragAngle)) % 360;
                GenerateSlicePaths();
                ShowInfo("Rotation", Degrees(this.PieOrientation2D));
            }
            Invalidate();
        }

        public override void OnMouseUp(MouseEventOptions e)
        {
            if (this._TextMouse)
            {
                this._TextMouse = false;
                if (this.WriterArea != null)
                    this.WriterArea.OnMouseUp(e);
                return;
            }
            bool dragged = this._Dragging;
            this._MousePressed = this._Dragging = false;
            if (!dragged)
                return;

            if (this._DragElement == this.ChartLegend)
                DropLegend();
            else if (this._DragElement is ChartLabel)
                DropLabel((ChartLabel)this._DragElement);
            else if (this._DragSlice != null || this._Rotating)
            {
                Relayout(); // room for the moved slice or the turned labels
                CreateHistoryStep(this._Rotating ? "PieOrientation2D" : "RadialOffset");
            }
            this._DragElement = null;
            this._DragSlice = null;
            this._Rotating = false;
            Invalidate();
        }

        public override void OnMouseDoubleClick(MouseEventOptions e)
        {
            // In the edited text the text area makes its own double clicks (word selection).
            if (e.Button != MouseButtons.Left || this.WriterArea != null)
                return;
            this._MousePressed = this._Dragging = false;
            BeginEdit(ElementAt(Point.Truncate(e.Location)));
            if (this.WriterArea == null)
                return;
            if (this._EditedElement is ChartLabel)
            {
                // The caret goes where the title was clicked.
                this.WriterArea.OnMouseDown(e);
                this.WriterArea.OnMouseUp(e);
            }
            else
                this.WriterArea.MoveCaretToEnd();
        }

        public override void OnMouseWheel(MouseEventOptions e)
        {
            if (!this.Focused || e.Delta == 0)
                return;
            int notches = e.Delta / 120 != 0 ? e.Delta / 120 : Math.Sign(e.Delta);
            Keys modifiers = Control.ModifierKeys;
            if (this.ChartLegend.Visible && this.PieSeries.Count > 0 && this.ChartLegend.VisibleBounds.Contains(Point.Truncate(e.Location)))
                WrapLegend(notches);
            else if (modifiers == Keys.Control)
                Tilt3D(notches);
            else if (modifiers == Keys.Shift)
                Hole(notches);
            else
                Rotate(notches);
        }

        public override CursorType GetCursorType(MouseEventOptions e)
        {
            if (this._Dragging && (this._DragElement != null || this._DragSlice != null))
                return CursorType.ArrowMove;
            return this.WriterArea != null ? this.WriterArea.GetCursorType(e) : CursorType.Normal;
        }

        /// <summary>The legend's position for a point: the third of the chart's width and height it is in (not the middle).</summary>
        private Positions LegendPositionAt(Point p)
        {
            int top = this.ChartHeader.Visible ? this.ChartHeader.Height : 0;
            int height = this.Size.Height - top - (this.ChartFooter.Visible ? this.ChartFooter.Height : 0);
            Positions vertical = p.Y < top + height / 3 ? Positions.Top : p.Y >= top + 2 * height / 3 ? Positions.Bottom : Positions.Middle;
            Positions horizontal = HorizontalAt(p.X);
            if (vertical == Positions.Middle && horizontal == Positions.Center)
                horizontal = p.X < this.Size.Width / 2 ? Positions.Left : Positions.Right;
            return vertical | horizontal;
        }

        private Positions HorizontalAt(int x)
        {
            return x < this.Size.Width / 3 ? Positions.Left : x >= 2 * this.Size.Width / 3 ? Positions.Right : Positions.Center;
        }

        private void DropLegend()
        {
            Positions target = this.ChartLegend.DragDropPosition;
            this.ChartLegend.DragDropPosition = Positions.None;
            if (target == Positions.None || target == this.ChartLegend.Position)
                return;
            this.ChartLegend.Position = target;
            Relayout();
            CreateHistoryStep("LegendPosition");
        }

        private void DropLabel(ChartLabel label)
        {
            Positions target = label.DragDropPosition;
            label.DragDropPosition = Positions.None;
            if (target == Positions.None || target == label.Position)
                return;
            label.Position = target;
            Relayout();
            CreateHistoryStep(label == this.ChartHeader ? "HeaderPosition" : "FooterPosition");
        }

        /// <summary>Angle of a point around the pie's centre, in the pie's plane (degrees).</summary>
        private double AngleAt(Point p)
        {
            float radius = this.PieDiameter / 2f;
            int header = this.ChartHeader.Visible ? this.ChartHeader.Height : 0;
            double cos = Math.Max(0.2, Math.Cos(Tilt));
            double cx = this.PieLocation.X + radius, cy = header + this.PieLocation.Y + this.PiePerspectiveDepth / 2.0;
            return Math.Atan2((p.Y - cy) / cos, p.X - cx) * 180 / Math.PI;
        }

        #endregion

        #region Keys, commands, clipboard

        private static readonly string[] CommandNames = { "SELECTALL", "HOME", "END", "SLEFT", "SRIGHT", "CLEFT", "CRIGHT", "LEFT", "RIGHT", "\b", "DELETE", "\r", "ENTER", "TAB" };

        public override void OnKeyDown(KeyEventOptions e)
        {
            Keys modifiers = Control.ModifierKeys;
            if (this.WriterArea != null)
            {
                this.WriterArea.OnKeyDown(e);
                // It marks every key with a modifier handled; with Shift alone the key still types
                // a character (OnCommandSend).
                if (modifiers == Keys.Shift)
                    e.Handled = false;
                return;
            }
            int key = e.KeyCode;
            // Keys that type text belong to a focused title or subtitle (OnCommandSend).
            bool printable = key == 32 || (key >= 48 && key <= 90) || (key >= 96 && key <= 111) || key >= 186;
            if ((this.ChartHeader.Focused || this.ChartFooter.Focused) && printable && (modifiers & Keys.Control) == 0)
                return;
            bool ctrl = (modifiers & Keys.Control) != 0; // + is Shift+= on many keyboards
            switch (key)
            {
                case 37: case 39: Rotate(key == 39 ? 1 : -1); break;                  // Left, Right
                case 38: case 40:                                                       // Up, Down
                    if (ctrl) Thickness(key == 38 ? 1 : -1); else Tilt3D(key == 38 ? 1 : -1);
                    break;
                case 33: case 34: CentralAngle(key == 33 ? 1 : -1); break;            // PageUp, PageDown
                case 107: case 187: case 109: case 189:                                 // +, -
                    int step = key == 107 || key == 187 ? 1 : -1;
                    if (ctrl) Gap(step); else Hole(step);
                    break;
                case 83: Shape(); break;                                                // S
                case 80: InnerIsPie(); break;                                           // P
                case 87: WrapLegend(modifiers == Keys.Shift ? -1 : 1); break;           // W
                default: return;
            }
            e.Handled = true;
        }

        public override void OnKeyUp(KeyEventOptions e)
        {
            if (this.WriterArea != null)
                this.WriterArea.OnKeyUp(e);
        }

        public override void OnCommandSend(string command)
        {
            if (this.WriterArea == null)
            {
                // Typing into a focused title or subtitle edits it, from its end.
                ChartLabel label = this.ChartHeader.Focused ? this.ChartHeader : this.ChartFooter.Focused ? this.ChartFooter : null;
                if (label == null || Array.IndexOf(CommandNames, command) >= 0)
                    return;
                BeginEdit(label);
                this.WriterArea.MoveCaretToEnd();
            }
            this.WriterArea.OnCommandSend(command);
        }

        public override bool Copy(IClipboardManager clipboard)
        {
            return this.WriterArea != null && this.WriterArea.Copy(clipboard);
        }

        public override bool Paste(IClipboardManager clipboard)
        {
            return this.WriterArea != null && this.WriterArea.Paste(clipboard);
        }

        #endregion

        #region Geometry

        /// <summary>After a geometry change: lay out again, show it, record it.</summary>
        private void Changed(string step, string title, string message)
        {
            Relayout();
            ShowInfo(title, message);
            CreateHistoryStep(step);
        }

        private void Relayout()
        {
            UpdateSizes(true);
            Invalidate();
        }

        private void Rotate(int steps)
        {
            this.PieOrientation2D = Tools.NormalizeAngle(this.PieOrientation2D + steps * AngleStep) % 360;
            Changed("PieOrientation2D", "Rotation", Degrees(this.PieOrientation2D));
        }

        private void Tilt3D(int steps)
        {
            this.PieOrientation3D = (int)Math.Max(0, Math.Min(MaxTilt, this.PieOrientation3D + steps * AngleStep));
            Changed("PieOrientation3D", "Tilt", Degrees(this.PieOrientation3D));
        }

        private void CentralAngle(int steps)
        {
            this.PieCentralAngle = Math.Max(MinCentralAngle, Math.Min(360, this.PieCentralAngle + steps * CentralAngleStep));
            Changed("PieCentralAngle", "Central angle", Degrees(this.PieCentralAngle));
        }

        private void Thickness(int steps)
        {
            this.PieThicknessRatio = Step(this.PieThicknessRatio, steps * ThicknessStep, MaxThickness);
            Changed("PieThicknessRatio", "Thickness", Percent(this.PieThicknessRatio));
        }

        /// <summary>The doughnut's hole; with several series the innermost ring's.</summary>
        private void Hole(int steps)
        {
            if (this.PieSeries.Count > 1)
            {
                this.SeriesHoleRatio = Step(this.SeriesHoleRatio, steps * HoleStep, MaxHole);
                Changed("SeriesHoleRatio", "Ring hole", Percent(this.SeriesHoleRatio));
            }
            else
            {
                this.DoughnutHoleRatio = Step(this.DoughnutHoleRatio, steps * HoleStep, MaxHole);
                Changed("DoughnutHoleRatio", "Doughnut hole", Percent(this.DoughnutHoleRatio));
            }
        }

        private void Gap(int steps)
        {
            this.SeriesGapRatio = Step(this.SeriesGapRatio, steps * GapStep, MaxGap);
            Changed("SeriesGapRatio", "Ring gap", Percent(this.SeriesGapRatio));
        }

        private void Shape()
        {
            this.Pie3DShape = Tools.NextEnum(this.Pie3DShape);
            Changed("Pie3DShape", "3-D shape", this.Pie3DShape.ToString());
        }

        private void InnerIsPie()
        {
            this.SeriesInnerIsPie = !this.SeriesInnerIsPie;
            Changed("SeriesInnerIsPie", "Innermost ring", this.SeriesInnerIsPie ? "Full pie" : "Ring");
        }

        /// <summary>Legend items per row or column; WrapSplitEvery wraps the value round and shows it.</summary>
        private void WrapLegend(int steps)
        {
            this.ChartLegend.SplitEvery += steps;
            this.ChartLegend.WrapSplitEvery();
            Relayout();
            CreateHistoryStep("SplitEvery");
        }

        private static double Step(double value, double step, double max)
        {
            return Math.Round(Math.Max(0, Math.Min(max, value + step)), 2);
        }

        private static string Degrees(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture) + "\u00b0";
        }

        private static string Percent(double ratio)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0} %", ratio * 100);
        }

        #endregion

        #region Resizing

        /// <summary>
        /// Resizing by the region's corner: the pie's diameter is fitted so the chart takes the
        /// given size, drawn with placeholders (PerfEnhanceOnResize) until the size stays put.
        /// </summary>
        public void ResizeTo(Size size)
        {
            this.PerfEnhanceOnResize = true;
            this._ResizeIdle = false;
            for (int i = 0; i < 4; i++)
            {
                int change = Math.Min(size.Width - this.Size.Width, size.Height - this.Size.Height);
                int diameter = Math.Max(40, this.PieDiameter + change);
                if (diameter == this.PieDiameter)
                    break;
                this.PieDiameter = diameter;
                UpdateSizes(true);
            }
            if (this._ResizeTimer == null)
            {
                this._ResizeTimer = new System.Timers.Timer(ResizeIdleTime) { AutoReset = false };
                this._ResizeTimer.Elapsed += (sender, args) => { this._ResizeIdle = true; Invalidate(); };
            }
            this._ResizeTimer.Stop();
            this._ResizeTimer.Start();
        }

        #endregion
    }
}
