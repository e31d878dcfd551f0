/*
 * Drives an inserted pie-chart region through the same mouse, key and command calls the host
 * makes, then checks focus, the text area being edited, the context menu, history step names and
 * canvas state. Region builds the chart from typed matrix input and paints it once, because hit
 * tests rely on bounds laid out during painting. Click and DoubleClick replay the host's event
 * order and repaint afterwards, so later hit tests see the new layout. Drag leaves the button down
 * so a test can look at the drag state before release. Private fields such as _WriterAreas,
 * _Rectangles and _InfoTitle are read by reflection to find click targets and what the chart
 * reports.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using SMath.Controls;
using SMath.Manager;
using WriterManager;
using Xunit;

namespace PieChartRegion.Tests
{
    /// <summary>Working on the chart with mouse and keys, sent to the region as the host sends them.</summary>
    public class InteractionTests
    {
        /// <summary>
        /// The one session profile RegionTests also uses, so a WriterArea built here works with the
        /// same profile as the regions.
        /// </summary>
        static readonly SessionProfile Profile = RegionTests.Profile;

        /// <summary>An inserted region with this data typed into its input, painted once (the hit tests need a paint).</summary>
        static PieChartRegion Region(string input = "[\"a\", 3; \"b\", 5; \"c\", 2]")
        {
            // Insert types the input one character at a time; the carriage return is sent after
            // it, as the host sends Enter, and only then is the region painted.
            var region = RegionTests.Insert(input);
            region.OnCommandSend("\r");
            Paint(region);
            return region;
        }

        /// <summary>
        /// Paints into a bitmap and disposes it at once; callers want only what painting lays out,
        /// such as the bounds that hit tests read.
        /// </summary>
        static void Paint(RegionBase r) { r.DrawToBitmap().Dispose(); }

        /// <summary>
        /// Defaults are a left button, one click and no wheel delta; clicks = 2 marks the second
        /// press of a double click.
        /// </summary>
        static MouseEventOptions At(Point p, int clicks = 1, MouseButtons button = MouseButtons.Left, int delta = 0)
        {
            return new MouseEventOptions(p, button, clicks, delta);
        }

        /// <summary>
        /// Down and up at the same point with no move between, so the pair reads as a click and not
        /// a drag; the repaint refreshes bounds after focus changes.
        /// </summary>
        static void Click(RegionBase r, Point p)
        {
            r.OnMouseDown(At(p));
            r.OnMouseUp(At(p));
            Paint(r);
        }

        /// <summary>
        /// Replays the host's double-click order: a full first click, then a second down with
        /// clicks = 2, the double-click event, and the up.
        /// </summary>
        static void DoubleClick(RegionBase r, Point p)
        {
            Click(r, p);
            r.OnMouseDown(At(p, 2));
            r.OnMouseDoubleClick(At(p, 2));
            r.OnMouseUp(At(p, 2));
            Paint(r);
        }

        /// <summary>
        /// Presses at from and moves in four steps that end exactly on to; integer division places
        /// them, e.g. from (10,10) to (50,30) gives (20,15), (30,20), (40,25), (50,30). The button
        /// stays down, so callers send OnMouseUp themselves and can check the drop preview first.
        /// </summary>
        static void Drag(RegionBase r, Point from, Point to)
        {
            r.OnMouseDown(At(from));
            for (int i = 1; i <= 4; i++)
                r.OnMouseMove(At(new Point(from.X + (to.X - from.X) * i / 4, from.Y + (to.Y - from.Y) * i / 4)));
        }

        /// <summary>
        /// Presses and releases one key code, passing the same options object to both events.
        /// </summary>
        static void Key(RegionBase r, int code)
        {
            var e = new KeyEventOptions(code);
            r.OnKeyDown(e);
            r.OnKeyUp(e);
        }

        /// <summary>
        /// Halves are truncated, e.g. the rectangle (10, 20, 7, 5) gives (13, 22).
        /// </summary>
        static Point Middle(Rectangle r) { return new Point(r.X + r.Width / 2, r.Y + r.Height / 2); }

        /// <summary>A point on the chart away from every element and slice.</summary>
        static Point Empty(PieChartCanvas c) { return new Point(2, c.Size.Height - 3); }

        /// <summary>
        /// Reads the canvas's private _InfoTitle, the caption compared with "Tilt" or "Slice
        /// offset" after a key or a drag.
        /// </summary>
        static string Info(PieChartCanvas c)
        {
            return (string)typeof(PieChartCanvas).GetField("_InfoTitle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c);
        }

        /// <summary>
        /// Works on any labels object that has a private _WriterAreas array, such as a series'
        /// OuterLabels, and returns the plain text of each area in order.
        /// </summary>
        static string[] Texts(object labels)
        {
            var areas = (WriterArea[])labels.GetType().GetField("_WriterAreas", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(labels);
            return areas.Select(a => a.PlainText).ToArray();
        }

        /// <summary>
        /// ToXml is called between a start and an end element, so the writer produces a complete
        /// document that tests then search for substrings.
        /// </summary>
        static string Xml(RegionBase r)
        {
            var sb = new StringBuilder();
            using (var w = XmlWriter.Create(sb)) { w.WriteStartElement("piechart"); r.ToXml(w, new FileParsingContext()); w.WriteEndElement(); }
            return sb.ToString();
        }

        /// <summary>
        /// Subscribe before the action under test: steps raised earlier are not recorded, and the
        /// list keeps both the order and any repeats of the names.
        /// </summary>
        static List<string> Steps(RegionBase r)
        {
            var steps = new List<string>();
            r.HistoryStepCreated += (s, e) => steps.Add(((HistoryStepEventArgs)e).Name);
            return steps;
        }

        /// <summary>
        /// Focusing the legend narrows the context menu to Settings; a click on empty space clears
        /// the focus and brings back the region menu.
        /// </summary>
        [Fact]
        public void ClickOnTheLegendFocusesItAndTheMenuOffersSettingsOnly()
        {
            var r = Region();
            var c = r.GetCanvas();
            Click(r, Middle(c.ChartLegend.VisibleBounds));
            Assert.True(r.ObjectsFocused);
            Assert.True(c.ChartLegend.Focused && !c.ChartHeader.Focused && !c.InnerLabels.Focused);
            var menu = RegionTests.Menu(r);
            Assert.Equal(new[] { "Settings..." }, menu.Select(m => m.Text));

            Click(r, Empty(c));
            Assert.False(r.ObjectsFocused);
            Assert.Equal(3, RegionTests.Menu(r).Length); // Export, -, Settings...
        }

        [Fact]
        public void DoubleClickOnALegendItemAfterAHiddenSliceEditsItsOwnTemplate()
        {
            // b's colour is Transparent; the other colour cells are empty strings.
            var r = Region("[\"a\", 50, \"\"; \"b\", 30, \"Transparent\"; \"c\", 15, \"\"; \"d\", 3, \"\"; \"e\", 2, \"\"]");
            var c = r.GetCanvas();
            // 0.05 of the total 100 puts d (3) and e (2) below the threshold; they are grouped,
            // and the hidden b gets no legend item.
            c.DataThreshold = 0.05;
            Chart.Update(c);
            Paint(r);
            var items = (WriterArea[])typeof(ChartLegend).GetField("_WriterAreas", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c.ChartLegend);
            Assert.Equal(3, items.Length); // a, c, the threshold item
            // The first item edits the shared data template, not one of its own.
            DoubleClick(r, Middle(items[0].Bounds));
            Assert.Same(c.ChartLegend.DataWriterArea, r.WriterArea);
            // Ends the first edit before the second double click.
            Click(r, Empty(c));
            // items[2] lies after the hidden b in slice order, yet it must open the threshold
            // template, so this catches an index shifted by a hidden slice.
            DoubleClick(r, Middle(items[2].Bounds));
            Assert.Same(c.ChartLegend.ThresholdWriterArea, r.WriterArea);
        }

        [Fact]
        public void TypingIntoTheFocusedTitleChangesItsTextAndTheSavedXml()
        {
            var r = Region();
            var c = r.GetCanvas();
            var steps = Steps(r);
            Click(r, Middle(c.ChartHeader.VisibleBounds));
            Assert.True(c.ChartHeader.Focused);
            // Each character goes as its own command, as if typed.
            foreach (char ch in "Sales") r.OnCommandSend(ch.ToString());
            Assert.Same(c.ChartHeader.WriterArea, r.WriterArea);
            Assert.Equal("Sales", c.ChartHeader.WriterArea.PlainText);
            var shifted = new KeyEventOptions(68); // Shift+D: its key press types a capital
            // Shift is held only during OnKeyDown; the key stays unhandled so its character can
            // still arrive as typed text.
            Keyboard.With(Keys.Shift, () => r.OnKeyDown(shifted));
            Assert.False(shifted.Handled);
            var bold = new KeyEventOptions(66); // Ctrl+B types nothing
            // With Control held, B is taken by the edit as a shortcut, so Handled becomes true.
            Keyboard.With(Keys.Control, () => r.OnKeyDown(bold));
            Assert.True(bold.Handled);
            // The typed text is already in the saved XML while the editing goes on.
            Assert.Contains("Sales</", Xml(r));

            Click(r, Empty(c)); // ends the editing
            Assert.Null(r.WriterArea);
            // Contains and not Equal: focus changes may raise other steps around "Text".
            Assert.Contains("Text", steps);
            // The header has grown to fit the typed word.
            Assert.True(c.ChartHeader.Width > 40);
        }

        [Fact]
        public void RightClickOutsideTheSelectionActsOnTheFieldUnderIt()
        {
            var r = Region();
            var c = r.GetCanvas();
            // The title holds two fields separated by a space: an author field first, then a date
            // field.
            c.ChartHeader.WriterArea.SetWriterData("<span style=\"font-family: 'Arial'; font-size: 10pt\"><div>" +
                "<span class=\"object-field\" data-category=\"Worksheet Info\" data-type=\"author\" data-format=\"\">#</span> " +
                "<span class=\"object-field\" data-category=\"Date/Time\" data-type=\"date\" data-format=\"yyyy-MM-dd\">2024-01-31</span></div></span>");
            // UpdateSizes and a paint after SetWriterData, so VisibleBounds covers the new
            // content.
            r.UpdateSizes();
            Paint(r);
            Click(r, Middle(c.ChartHeader.VisibleBounds));
            r.OnCommandSend("!"); // edits the title
            r.OnCommandSend("HOME");
            r.OnCommandSend("SRIGHT"); // the author field, by keyboard
            Rectangle b = c.ChartHeader.VisibleBounds;
            // A quarter of the width in from the right edge falls on the second field, outside the
            // keyboard selection on the first.
            Point date = new Point(b.Right - b.Width / 4, b.Y + b.Height / 2);
            r.OnMouseDown(At(date, 1, MouseButtons.Right));
            r.OnMouseUp(At(date, 1, MouseButtons.Right));
            // "Make it static" must act on the field under the right click: the date field is
            // replaced and the selected author field stays.
            RegionTests.Menu(r).First(m => m.Text == "Make it static").Action(new MenuButtonArgs());
            Assert.Contains("data-type=\"author\"", r.WriterArea.ToHTML());
            Assert.DoesNotContain("data-type=\"date\"", r.WriterArea.ToHTML());
        }

        [Fact]
        public void DataValueFieldInTheLabelsTemplateRelabelsEverySliceWithItsOwnValue()
        {
            var r = Region();
            var c = r.GetCanvas();
            // Hiding the inner labels lets a double click inside an outer label rectangle reach
            // only the outer labels.
            c.InnerLabels.Visible = false;
            r.UpdateSizes();
            Paint(r);
            var labels = c.PieSeries[0].OuterLabels;
            // _Rectangles holds one rectangle for each label; [1] is the second label.
            var rect = ((Rectangle[])typeof(SeriesLabels).GetField("_Rectangles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(labels))[1];
            DoubleClick(r, Middle(rect));
            Assert.True(c.OuterLabels.Focused);
            Assert.Same(c.OuterLabels.DataWriterArea, r.WriterArea);

            // The field typed as the host pastes it: copied from another text.
            var source = new WriterArea(Profile);
            // The 0.0 format makes each label show one decimal, e.g. 3 as "3.0".
            source.SetWriterData("<span style=\"\"><div><span class=\"object-field\" data-category=\"Pie Chart\" data-type=\"DataValue\" data-format=\"0.0\">#</span></div></span>");
            source.SelectAll();
            Assert.True(source.Copy(new ClipboardManager()));
            // Selecting all in the edited template makes the paste replace its whole content.
            r.OnCommandSend("SELECTALL");
            Assert.True(r.Paste(new ClipboardManager()));

            // Ending the edit applies the template to every slice.
            Click(r, Empty(c));
            Assert.Null(r.WriterArea);
            // The input values 3, 5 and 2, each in its own label.
            Assert.Equal(new[] { "3.0", "5.0", "2.0" }, Texts(c.PieSeries[0].OuterLabels));
        }

        [Fact]
        public void DoubleClickOnTheThresholdLabelEditsItsTemplateAndAClickInsideTheFrameKeepsIt()
        {
            var r = Region();
            var c = r.GetCanvas();
            c.InnerLabels.Visible = false;
            c.DataThreshold = 0.25; // c (20 %) becomes the threshold slice
            Chart.Update(c);
            r.UpdateSizes();
            Paint(r);
            var rects = (Rectangle[])typeof(SeriesLabels).GetField("_Rectangles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c.PieSeries[0].OuterLabels);
            // The threshold slice's label is the last rectangle.
            DoubleClick(r, Middle(rects[rects.Length - 1]));
            Assert.Same(c.OuterLabels.ThresholdWriterArea, r.WriterArea);
            Rectangle text = r.WriterArea.Bounds;
            // The click lands inside the editing frame but outside the text; it must not end the
            // edit.
            Click(r, new Point(text.X - 1, text.Y - 1)); // on the frame's padding
            Assert.Same(c.OuterLabels.ThresholdWriterArea, r.WriterArea);
        }

        [Fact]
        public void DraggingTheLegendShowsThePreviewAndMovesItOnRelease()
        {
            var r = Region();
            var c = r.GetCanvas();
            var steps = Steps(r);
            Assert.Equal(Positions.TopRight, c.ChartLegend.Position);
            // Five pixels in from the left and five above the footer, if shown: the bottom-left
            // corner of the chart.
            Point to = new Point(5, c.Size.Height - (c.ChartFooter.Visible ? c.ChartFooter.Height : 0) - 5);
            Drag(r, Middle(c.ChartLegend.VisibleBounds), to);
            // The drop target is set while the button is still down.
            Assert.Equal(Positions.BottomLeft, c.ChartLegend.DragDropPosition);
            r.OnMouseUp(At(to));
            Assert.Equal(Positions.BottomLeft, c.ChartLegend.Position);
            Assert.Equal(Positions.None, c.ChartLegend.DragDropPosition);
            // The whole drag makes a single history step; the moves make none.
            Assert.Equal(new[] { "LegendPosition" }, steps);
        }

        [Fact]
        public void GeometryKeyChangesTheTiltShowsItAndUndoRestoresIt()
        {
            var r = Region();
            var c = r.GetCanvas();
            var steps = Steps(r);
            // Taken before any change, so applying it later undoes the tilt.
            HistoryStepBase before = r.GetHistoryStep(); // the host's last step
            // Clearing element focus first, so the key goes to the chart rather than to a focused
            // element.
            Click(r, Empty(c));
            int height = c.Size.Height;
            Key(r, 38); // Up
            // One Up press takes the tilt from 0 to 5.
            Assert.Equal(5, c.PieOrientation3D);
            Assert.Equal("Tilt", Info(c));
            Assert.Equal(new[] { "PieOrientation3D" }, steps);
            // The region's current step now differs from the saved one.
            Assert.False(before.Equals(r.GetHistoryStep()));

            // Applying the earlier step restores the tilt and also the canvas height that followed
            // it.
            before.Apply(r);
            Assert.Equal(0, c.PieOrientation3D);
            Assert.Equal(height, c.Size.Height);
        }

        [Fact]
        public void SliceDraggedOutwardGetsARadialOffset()
        {
            var r = Region();
            var c = r.GetCanvas();
            var steps = Steps(r);
            DataItem slice = c.PieSeries[0].PieSlices[1];
            // CenterPoint and OrientationPoint give the slice's radial axis; along(k) interpolates
            // on it, 0 at the centre point and 1 at the orientation point.
            PointF o = slice.CenterPoint, e = slice.OrientationPoint;
            System.Func<double, Point> along = k => Point.Round(new PointF(o.X + (float)k * (e.X - o.X), o.Y + (float)k * (e.Y - o.Y)));
            // From 0.85 to 1.15 of the way along that axis: the press starts inside the slice and
            // the drag runs straight outward.
            Drag(r, along(0.85), along(1.15));
            r.OnMouseUp(At(along(1.15)));
            // Only the dragged entry gets the offset; entry 0 stays at 0.
            Assert.InRange(slice.Entry.RadialOffset, 0.2f, 0.4f);
            Assert.Equal(0f, c.PieSeries[0].DataEntries[0].RadialOffset);
            Assert.Equal("Slice offset", Info(c));
            Assert.Equal(new[] { "RadialOffset" }, steps);
        }
        [Fact]
        public void ResizingByTheCornerFitsThePieAndDrawsPlaceholdersWhileItLasts()
        {
            var r = Region();
            var c = r.GetCanvas();
            int diameter = c.PieDiameter;
            Size target = new Size(r.Size.Width + 80, r.Size.Height + 80);
            r.Size = target; // the host's corner drag
            // Right after the resize the canvas draws with placeholders.
            Assert.True(c.PerfEnhanceOnResize);
            Assert.True(c.PieDiameter > diameter + 40);
            // The height lands within 10 px of the target.
            Assert.InRange(r.Size.Height, target.Height - 10, target.Height + 10);
            // Waits 600 ms so the next paint ends the placeholder mode.
            System.Threading.Thread.Sleep(600);
            Paint(r);
            Assert.False(c.PerfEnhanceOnResize);
        }
    }
}
