/*
 * Opens the settings dialog on a canvas and drives its pages as a user would, setting Value,
 * SelectedIndex or Checked on controls, or clicking buttons, all found in private fields by
 * reflection; it then checks the canvas properties and the rendered pixels. Page selects a tab
 * before returning that page from its menu item's Tag, so each page is shown while edited. Live
 * wraps each change and requires at least one Invalidated event from the canvas, which shows the
 * dialog edits the live chart. PickColor answers the modal ColorDialog from a timer that clicks
 * its OK button.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PieChartRegion.Settings;
using SMath.Manager;
using Xunit;

namespace PieChartRegion.Tests
{
    /// <summary>The settings dialog on a chart with data, its page controls driven as a user would.</summary>
    public class SettingsTests
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Runs once, before the first test of this class.
        /// </summary>
        static SettingsTests() { Tools.Init(); }

        static FormSettings Open(PieChartCanvas canvas)
        {
            var form = new FormSettings(canvas);
            form.Show(); // the theme panels act only while shown
            // Processes pending messages, so the shown form and its pages have handled them before
            // the test touches a control.
            Application.DoEvents();
            return form;
        }

        static ToolStripItemCollection Menu(FormSettings form)
        {
            // The items of the vertical menu's tool strip; separators are items too, so indexes
            // count them, e.g. Legend is at 3, not 2.
            return ((VerticalMenu)typeof(FormSettings).GetField("verticalMenu", Private).GetValue(form)).MenuToolStrip.Items;
        }

        static UserControl Page(FormSettings form, int index)
        {
            // Selecting first makes the page visible; each menu item keeps its page in Tag.
            form.SelectTab(index);
            return (UserControl)Menu(form)[index].Tag;
        }

        static T Ctl<T>(object page, string name)
        {
            // A wrong field name makes GetField return null and the GetValue call throw.
            return (T)page.GetType().GetField(name, Private).GetValue(page);
        }

        /// <summary>Runs a change and checks that it asks for a repaint of the live chart.</summary>
        static void Live(PieChartCanvas canvas, Action change)
        {
            // The handler is removed in finally, so a failing change does not leave it counting
            // for later calls.
            int repaints = 0;
            EventHandler count = (s, e) => repaints++;
            canvas.Invalidated += count;
            try { change(); }
            finally { canvas.Invalidated -= count; }
            Assert.True(repaints > 0, "the chart is repainted");
        }

        /// <summary>Clicks a colour button and answers its ColorDialog with OK on the colour given.</summary>
        static void PickColor(Button button, Color color)
        {
            button.BackColor = color; // the dialog opens on the button's colour
            // PerformClick blocks while the modal colour dialog runs, and the timer keeps ticking;
            // each tick looks for an open form whose private owner field holds a ColorDialog,
            // stops itself and clicks that dialog's OK button.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms)
                    {
                        // Forms without that field give null through ?. and are skipped.
                        var dialog = f.GetType().GetField("owner", Private)?.GetValue(f) as ColorDialog;
                        if (dialog == null) continue;
                        timer.Stop();
                        ((Button)typeof(ColorDialog).GetField("okButton", Private).GetValue(dialog)).PerformClick();
                        return;
                    }
                };
                timer.Start();
                // Returns once the dialog closes; the using block then disposes the timer.
                button.PerformClick();
            }
        }

        /// <summary>
        /// Fill colours of the first series' slices, in slice order.
        /// </summary>
        static Color[] Fills(PieChartCanvas c) { return c.PieSeries[0].PieSlices.Select(s => s.FillColor).ToArray(); }

        /// <summary>
        /// Straight-line distance in pixels.
        /// </summary>
        static double Distance(PointF a, Point b) { return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y)); }

        [Fact]
        public void MenuHoldsThePagesInImplementersOrderAndSelectTabShowsOne()
        {
            var c = Chart.Make(new double[] { 50, 30, 20 });
            using (var form = Open(c))
            {
                var items = Menu(form);
                // Separators appear as empty strings.
                Assert.Equal(new[] { "Style", "Thresholds", "", "Legend", "Title", "Subtitle", "Inner labels", "Outer labels" },
                    items.Cast<ToolStripItem>().Select(i => i is ToolStripSeparator ? "" : i.Text).ToArray());
                Assert.True(((UserControl)items[0].Tag).Visible, "Style is shown first");
                // Each page's private RegionPreview shows what it edits: the whole canvas for
                // Style and Thresholds, one chart element for each of the others.
                Func<int, string, object> edits = (i, field) => items[i].Tag.GetType().GetField(field, Private).GetValue(items[i].Tag);
                Assert.Same(c, edits(0, "RegionPreview"));
                Assert.Same(c, edits(1, "RegionPreview"));
                Assert.Same(c.ChartLegend, edits(3, "RegionPreview"));
                Assert.Same(c.ChartHeader, edits(4, "RegionPreview"));
                Assert.Same(c.ChartFooter, edits(5, "RegionPreview"));
                Assert.Same(c.InnerLabels, edits(6, "RegionPreview"));
                Assert.Same(c.OuterLabels, edits(7, "RegionPreview"));

                form.SelectTab(6);
                // Only page 6 is visible after SelectTab; the separator at 2 has no page in its
                // Tag.
                Assert.Equal(new[] { 6 }, Enumerable.Range(0, 8).Where(i => items[i].Tag is UserControl && ((UserControl)items[i].Tag).Visible).ToArray());
                Assert.True(((ToolStripButton)items[6]).Checked);

                ((VerticalMenu)items[0].Owner.Parent).ButtonsHeight = 40; // the buttons already there follow
                Assert.All(items.OfType<ToolStripButton>(), b => Assert.Equal(40, b.Height));
            }
            new FormSettings(new PieChartCanvas(new SessionProfile())).Dispose(); // a chart without data opens too
        }

        [Fact]
        public void StylePageRestylesTheLiveChart()
        {
            var c = Chart.Make(new double[] { 50, 30, 20 });
            // The custom themes are shared objects in ChartThemes.Themes, and this test changes
            // them; their values are saved here and put back in finally.
            var mono = (ThemeHSL)ChartThemes.Themes.Find(t => t.Name == "Custom (monochrome)");
            var random = (ThemeHSL)ChartThemes.Themes.Find(t => t.Name == "Custom (random)");
            double hue = mono.Hue, saturation = mono.Saturation, lightness = random.Lightness;
            using (var form = Open(c))
                try
                {
                    var page = Page(form, 0);
                    var theme = Ctl<ComboBox>(page, "comboBoxTheme");
                    var panel = Ctl<Panel>(page, "panelTheme");

                    Live(c, () => theme.SelectedItem = ChartThemes.Themes.Find(t => t.Name == "Color wheel"));
                    // Compared as ARGB values, because Color equality also compares names and the
                    // fills are not named colours.
                    Assert.Equal(new[] { Color.Red, Color.Lime, Color.Blue }.Select(x => x.ToArgb()), Fills(c).Select(x => x.ToArgb()));

                    Live(c, () => theme.SelectedItem = mono);
                    // The monochrome theme shows the first sub-panel, the one with the hue
                    // control, and hides the second.
                    Assert.True(panel.Visible && panel.Controls[0].Visible && !panel.Controls[1].Visible);
                    Assert.False(panel.Bounds.IntersectsWith(Ctl<ComboBox>(page, "comboBoxFillColorStyle").Bounds), "the theme panel leaves the fill type visible");
                    Live(c, () => Ctl<NumericUpDown>(panel.Controls[0], "numericUpDownExHue").Value = 240);
                    // Hue 240 gives each fill a hue within 5 degrees of 240.
                    Assert.All(Fills(c), f => Assert.InRange(f.GetHue(), 235, 245));

                    Live(c, () => theme.SelectedItem = random);
                    Assert.True(panel.Controls[1].Visible && !panel.Controls[0].Visible);
                    Live(c, () => Ctl<NumericUpDown>(panel.Controls[1], "numericUpDownExLightness").Value = 20);
                    // Lightness 20 gives each fill a brightness of about 0.2.
                    Assert.All(Fills(c), f => Assert.InRange(f.GetBrightness(), 0.18, 0.22));
                    Color[] before = Fills(c);
                    // Reseeding the random theme must change the colours.
                    Live(c, () => Ctl<Button>(page, "buttonReseed").PerformClick());
                    Assert.NotEqual(before, Fills(c));

                    Live(c, () => Ctl<ComboBox>(page, "comboBoxBorderColorStyle").SelectedIndex = (int)EdgeColorTypes.Black);
                    Assert.All(c.PieSeries[0].PieSlices, s => Assert.True(Chart.Same(Color.Black, s.EdgesColor)));
                    // The black pixel count with the default edge width, the base for the
                    // thicker-edge check.
                    int thin = Chart.Count(Chart.Render(c), Color.Black);
                    Live(c, () => Ctl<NumericUpDown>(page, "numericUpDownExBorder").Value = 4);
                    Assert.True(Chart.Count(Chart.Render(c), Color.Black) > 2 * thin, "thicker edges");

                    // The rim colour is the first fill brightened by 50; there must be none of it
                    // before a rim size is set.
                    Color rim = ChartThemes.Brighten(c.PieSeries[0].PieSlices[0].FillColor, 50);
                    Assert.Equal(0, Chart.Count(Chart.Render(c), rim));
                    Live(c, () => Ctl<NumericUpDown>(page, "numericUpDownExRimSize").Value = 20);
                    Assert.True(Chart.Count(Chart.Render(c), rim) > 500, "rim band");

                    // Opacity 128 goes into each fill's alpha; the White fill type then keeps that
                    // alpha.
                    Live(c, () => Ctl<NumericUpDown>(page, "numericUpDownOpacity").Value = 128);
                    Assert.All(Fills(c), f => Assert.Equal(128, f.A));
                    Live(c, () => Ctl<ComboBox>(page, "comboBoxFillColorStyle").SelectedIndex = (int)FillColorTypes.White);
                    Assert.All(Fills(c), f => Assert.Equal(Color.FromArgb(128, Color.White).ToArgb(), f.ToArgb()));

                    // Border style 0 and a dark green background: pixel (5,5) shows the
                    // background, and (0,5), on the edge, must differ from it.
                    Live(c, () => Ctl<ComboBox>(page, "comboBoxRegionBorder").SelectedIndex = 0);
                    Live(c, () => PickColor(Ctl<Button>(page, "buttonRegionBgColor"), Color.FromArgb(0, 64, 0)));
                    var bmp = Chart.Render(c);
                    Assert.True(Chart.Same(Color.FromArgb(0, 64, 0), bmp.GetPixel(5, 5)), "background");
                    Assert.False(Chart.Same(bmp.GetPixel(5, 5), bmp.GetPixel(0, 5)), "border");
                }
                finally
                {
                    mono.Hue = hue; mono.Saturation = saturation; random.Lightness = lightness; // shared theme objects
                }
        }

        [Fact]
        public void ThresholdsPageRegroupsSlicesAndHidesSmallLabels()
        {
            // The values sum to 100, so each value is also its percentage.
            var c = Chart.Make(new double[] { 50, 30, 15, 3, 2 });
            c.InnerLabels.Visible = true;
            // Magenta label backgrounds make the inner labels countable in the render.
            c.InnerLabels.BackgroundColorType = DataLabelsSettings.BackColorTypes.Custom;
            c.InnerLabels.BackgroundColor = Color.Magenta;
            Chart.Update(c);
            using (var form = Open(c))
            {
                var page = Page(form, 1);
                var slices = c.PieSeries[0].PieSlices;
                var data = Ctl<NumericUpDown>(page, "numericUpDownExThresholdData");
                // 5 in percent mode becomes 0.05; 3 and 2 merge into one slice of 5 that has no
                // entry of its own.
                Live(c, () => data.Value = 5);
                Assert.Equal(0.05, c.DataThreshold, 6);
                Assert.Equal(new double[] { 50, 30, 15, 5 }, c.PieSeries[0].PieSlices.Select(s => s.Value));
                Assert.Null(c.PieSeries[0].PieSlices[3].Entry);
                // Index 1 switches to absolute values and keeps the number 5 as the threshold.
                Live(c, () => Ctl<ComboBox>(page, "comboBoxThresholdData").SelectedIndex = 1);
                Assert.Equal(5, c.DataThreshold, 6);
                // At 20, the slices 15, 3 and 2 merge into one of 20, leaving 50, 30, 20.
                Live(c, () => data.Value = 20);
                Assert.Equal(new double[] { 50, 30, 20 }, c.PieSeries[0].PieSlices.Select(s => s.Value));

                // The merged slice, now at index 2, takes the picked colour.
                Live(c, () => PickColor(Ctl<Button>(page, "buttonColor"), Color.Blue));
                Assert.True(Chart.Same(Color.Blue, c.PieSeries[0].PieSlices[2].FillColor));
                Assert.True(Chart.Count(Chart.Render(c), Color.Blue) > 3000, "merged slice in its colour");
                // The offset moves only the merged slice; the first slice's centre stays on the
                // pie centre.
                Live(c, () => Ctl<NumericUpDown>(page, "numericUpDownExOffset").Value = 50);
                Assert.InRange(Distance(c.PieSeries[0].PieSlices[2].CenterPoint, Chart.Center(c)), 49, 51); // half the radius out
                Assert.InRange(Distance(c.PieSeries[0].PieSlices[0].CenterPoint, Chart.Center(c)), 0, 1);
                // The canvas bounds grow to hold the pulled-out slice.
                Assert.True(new Rectangle(Point.Empty, c.Size).Contains(Rectangle.Round(c.PieSeries[0].PieSlices[2].TopBox)), "the chart makes room for it");

                var labels = Ctl<NumericUpDown>(page, "numericUpDownExThresholdLabels");
                int all = Chart.Count(Chart.Render(c), Color.Magenta);
                Live(c, () => labels.Value = 30); // percent: the 30 % and 20 % slices lose their labels
                Assert.Equal(0.3, c.InnerLabels.Threshold, 6);
                int one = Chart.Count(Chart.Render(c), Color.Magenta);
                // Fewer labels mean fewer magenta pixels: at least one, at most half the first
                // count.
                Assert.InRange(one, 1, all / 2);
                // Index 1 is the value mode; the outer labels no longer threshold on percents
                // either.
                Live(c, () => Ctl<ComboBox>(page, "comboBoxThresholdLabels").SelectedIndex = 1);
                Assert.False(c.OuterLabels.ThresholdOnPercents);
                Live(c, () => labels.Value = 50); // value: every slice is at most 50
                // No magenta at all: even the slice of 50 loses its label, so a value equal to the
                // threshold is hidden too.
                Assert.Equal(0, Chart.Count(Chart.Render(c), Color.Magenta));
            }
        }

        [Fact]
        public void ThresholdsOverAHundredSwitchedToPercentsBecomeTheHundredPercentShown()
        {
            var c = Chart.Make(new double[] { 50, 30, 20 });
            // Both thresholds start as absolute values above 100.
            c.DataThresholdOnPercents = c.LabelsThresholdOnPercents = false;
            c.DataThreshold = 250;
            c.LabelsThreshold = 150;
            Chart.Update(c);
            using (var form = Open(c))
            {
                var page = Page(form, 1);
                // Switching both to percents caps the spinners at 100, e.g. 250 and 150 each
                // become 100 %, stored on the canvas as 1.
                Ctl<ComboBox>(page, "comboBoxThresholdData").SelectedIndex = 0;
                Ctl<ComboBox>(page, "comboBoxThresholdLabels").SelectedIndex = 0;
                Assert.Equal(100, Ctl<NumericUpDown>(page, "numericUpDownExThresholdData").Value);
                Assert.Equal(1, c.DataThreshold, 6);
                Assert.Equal(100, Ctl<NumericUpDown>(page, "numericUpDownExThresholdLabels").Value);
                Assert.Equal(1, c.InnerLabels.Threshold, 6);
            }
        }

        [Fact]
        public void LegendPageShowsPlacesShapesSizesAndSplitsTheLegend()
        {
            var c = Chart.Make(new double[] { 50, 30, 20 });
            c.ChartLegend.Visible = true;
            Chart.Update(c);
            using (var form = Open(c))
            {
                var page = Page(form, 3);
                int wide = c.Size.Width;
                // Hiding the legend frees more than 40 px of width; showing it again restores the
                // exact width.
                Live(c, () => Ctl<CheckBox>(page, "checkBoxShow").Checked = false);
                Assert.False(c.ChartLegend.Visible);
                Assert.True(c.Size.Width < wide - 40, "the legend's room is freed");
                Live(c, () => Ctl<CheckBox>(page, "checkBoxShow").Checked = true);
                Assert.Equal(wide, c.Size.Width);

                int high = c.Size.Height;
                // Index 6 is BottomCenter, which trades width for height.
                Live(c, () => Ctl<ComboBox>(page, "comboBoxPosition").SelectedIndex = 6);
                Assert.Equal(Positions.BottomCenter, c.ChartLegend.Position);
                Assert.True(c.Size.Width < wide && c.Size.Height > high, "legend under the pie");

                Point o = Chart.Center(c);
                // A 200 px box around the pie centre; red pixels outside it are counted as the
                // legend symbol.
                var pie = new Rectangle(o.X - 100, o.Y - 100, 200, 200);
                Func<int> symbol = () => { var bmp = Chart.Render(c); return Chart.Count(bmp, Color.Red) - Chart.Count(bmp, Color.Red, pie); };
                int circle = symbol();
                Live(c, () => Ctl<ComboBox>(page, "comboBoxSymbol").SelectedIndex = 1);
                Assert.Equal(ChartLegend.SymbolShapes.Square, c.ChartLegend.SymbolShape);
                int square = symbol();
                Assert.True(square > circle, "a square covers more than its circle");
                Live(c, () => Ctl<NumericUpDown>(page, "numericUpDownExSymbol").Value = 20);
                Assert.InRange(symbol(), 3 * square, 6 * square); // about 18² red pixels against 8²

                int rowWidth = c.ChartLegend.Width, rowHeight = c.ChartLegend.Height;
                Live(c, () => Ctl<NumericUpDown>(page, "numericUpDownExSplit").Value = 1);
                // Split 1 puts one item on each row: the legend gets narrower than half its width
                // and taller than twice its height.
                Assert.True(c.ChartLegend.Width < rowWidth / 2 && c.ChartLegend.Height > 2 * rowHeight, "one item per row");
            }
        }

        [Fact]
        public void TitleAndSubtitlePagesPlaceColourFrameAndSpaceTheirOwnLabel()
        {
            var c = Chart.Make(new double[] { 50, 30, 20 });
            c.ChartHeader.WriterArea.InsertText("Fruit sales");
            c.ChartFooter.WriterArea.InsertText("2024");
            Chart.Update(c);
            // Background and frame colours used nowhere else in the chart, so their pixels can be
            // counted.
            Color back = Color.FromArgb(240, 230, 140), frame = Color.FromArgb(148, 0, 211);
            using (var form = Open(c))
            {
                var page = Page(form, 4);
                // Each colour combo is set before its button, so the colour picked next is the one
                // used.
                Live(c, () => Ctl<ComboBox>(page, "comboBoxBgColor").SelectedIndex = 1);
                Live(c, () => PickColor(Ctl<Button>(page, "buttonBgColor"), back));
                Live(c, () => Ctl<ComboBox>(page, "comboBoxTextColor").SelectedIndex = 1);
                Live(c, () => PickColor(Ctl<Button>(page, "buttonTextColor"), Color.Navy));
                Live(c, () => Ctl<ComboBox>(page, "comboBoxBorderColor").SelectedIndex = 2);
                Live(c, () => PickColor(Ctl<Button>(page, "buttonBorderColor"), frame));
                Assert.Equal(ForeColorTypes.Custom, c.ChartHeader.TextColorType);
                Assert.True(Chart.Same(Color.Navy, c.ChartHeader.TextColor));
                var bmp = Chart.Render(c);
                // The band across the top of the chart, as tall as the header.
                var band = new Rectangle(0, 0, c.Size.Width, c.ChartHeader.Height);
                Assert.True(Chart.Count(bmp, back, band) > 200 && Chart.Count(bmp, frame, band) > 50 && Chart.Count(bmp, Color.Navy, band) > 10);

                // Mean x of background-coloured pixels in the header band, as a fraction of the
                // width: about 0.5 when the title is centred.
                Func<double> middle = () =>
                {
                    var b = Chart.Render(c);
                    var xs = Enumerable.Range(0, b.Width).Where(x => Enumerable.Range(0, c.ChartHeader.Height).Any(y => Chart.Same(back, b.GetPixel(x, y)))).ToArray();
                    return xs.Average() / b.Width;
                };
                Assert.InRange(middle(), 0.4, 0.6);
                // Index 0 is TopLeft; index 2 puts the title at the right.
                Live(c, () => Ctl<ComboBox>(page, "comboBoxPosition").SelectedIndex = 0);
                Assert.Equal(Positions.TopLeft, c.ChartHeader.Position);
                Assert.InRange(middle(), 0, 0.25);
                Live(c, () => Ctl<ComboBox>(page, "comboBoxPosition").SelectedIndex = 2);
                Assert.InRange(middle(), 0.75, 1);

                int header = c.ChartHeader.Height, footer = c.ChartFooter.Height, height = c.Size.Height;
                // The margin is added above and below, so +10 adds 20 to the header height.
                Live(c, () => Ctl<NumericUpDown>(page, "numericUpDownExMargin").Value = c.ChartHeader.Margin + 10);
                Assert.Equal(header + 20, c.ChartHeader.Height);
                // The subtitle page has its own margin; changing it leaves the header alone.
                Live(c, () => Ctl<NumericUpDown>(Page(form, 5), "numericUpDownExMargin").Value = c.ChartFooter.Margin + 10);
                Assert.Equal(footer + 20, c.ChartFooter.Height);
                Assert.Equal(header + 20, c.ChartHeader.Height);
                // Each label grew by 20, so the chart grows by 40.
                Assert.Equal(height + 40, c.Size.Height);
                Live(c, () => Ctl<CheckBox>(Page(form, 5), "checkBoxShow").Checked = false);
                // Hiding the subtitle removes its whole new height, footer + 20, so height + 40
                // becomes height + 20 - footer.
                Assert.Equal(height + 20 - footer, c.Size.Height);
            }
        }

        [Fact]
        public void InnerAndOuterLabelPagesMoveColourAndLeadTheLabels()
        {
            var c = Chart.Make(new double[] { 50, 30, 20 });
            using (var form = Open(c))
            {
                var inner = Page(form, 6);
                Live(c, () => Ctl<CheckBox>(inner, "checkBoxShow").Checked = true);
                Assert.True(c.InnerLabels.Visible);
                Live(c, () => Ctl<ComboBox>(inner, "comboBoxBgColor").SelectedIndex = 1);
                // Magenta label backgrounds make the label positions measurable.
                Live(c, () => PickColor(Ctl<Button>(inner, "buttonBgColor"), Color.Magenta));
                Live(c, () => Ctl<ComboBox>(inner, "comboBoxTextColor").SelectedIndex = 1);
                Live(c, () => PickColor(Ctl<Button>(inner, "buttonTextColor"), Color.Navy));
                Assert.True(Chart.Same(Color.Navy, c.InnerLabels.TextColor));
                // Index 3 of the layout combo is Justify.
                Live(c, () => Ctl<ComboBox>(inner, "comboBoxTextLayout").SelectedIndex = 3);
                Assert.Equal(DataLabelsSettings.TextLayouts.Justify, c.InnerLabels.TextLayout);

                Point o = Chart.Center(c);
                // Mean distance of magenta pixels from the pie centre: how far out the labels sit.
                Func<double> reach = () =>
                {
                    var b = Chart.Render(c);
                    var d = Enumerable.Range(0, b.Width * b.Height).Where(i => Chart.Same(Color.Magenta, b.GetPixel(i % b.Width, i / b.Width)))
                        .Select(i => Distance(new PointF(i % b.Width, i / b.Width), o)).ToArray();
                    Assert.NotEmpty(d);
                    return d.Average();
                };
                double far = reach();
                Live(c, () => Ctl<NumericUpDown>(inner, "numericUpDownExLocation").Value = 30);
                Assert.Equal(0.3f, c.InnerLabels.LabelLocationRatio, 3);
                Assert.InRange(reach(), 0.35 * far, 0.65 * far); // from 60 % to 30 % of the radius

                var outer = Page(form, 7);
                Live(c, () => Ctl<CheckBox>(outer, "checkBoxShow").Checked = true);
                Size size = c.Size;
                // For outer labels the spinner counts past the rim: 40 gives a ratio of 1.4.
                Live(c, () => Ctl<NumericUpDown>(outer, "numericUpDownExLocation").Value = 40);
                Assert.Equal(1.4f, c.OuterLabels.LabelLocationRatio, 3);
                Assert.True(c.Size.Width > size.Width + 60 && c.Size.Height > size.Height + 60, "room for labels further out");
                // Leader line style 2 with a lime colour; style 0 later turns the lines off.
                Live(c, () => Ctl<ComboBox>(outer, "comboBoxLeaderLine").SelectedIndex = 2);
                Live(c, () => PickColor(Ctl<Button>(outer, "buttonLeaderLine"), Color.Lime));
                int lines = Chart.Count(Chart.Render(c), Color.Lime);
                Assert.True(lines > 20, "leader lines in their colour");
                // Longer landing segments add more than 40 lime pixels.
                Live(c, () => Ctl<NumericUpDown>(outer, "numericUpDownExLanding").Value = c.OuterLabels.LeaderLinesLandingLength + 20);
                Assert.True(Chart.Count(Chart.Render(c), Color.Lime) > lines + 40, "longer landings");
                Live(c, () => Ctl<ComboBox>(outer, "comboBoxLeaderLine").SelectedIndex = 0);
                Assert.Equal(0, Chart.Count(Chart.Render(c), Color.Lime));
            }
        }

        [Fact]
        public void TheRegionTakesTheChartsNewSizeFromThePages()
        {
            var region = RegionTests.Insert("[\"tea\", 5; \"coffee\", 7; \"juice\", 3; \"water\", 9; \"milk\", 1]");
            var c = region.GetCanvas();
            // below is the room under the chart, where the input sits; the region must keep it
            // when the chart grows.
            int below = region.Size.Height - c.Size.Height, high = c.Size.Height;
            using (var form = Open(c))
            {
                // Legend under the pie with two items per row makes the chart taller; the form
                // closes at the end of the using block, before the sizes are checked.
                Ctl<ComboBox>(Page(form, 3), "comboBoxPosition").SelectedIndex = 6;
                Ctl<NumericUpDown>(Page(form, 3), "numericUpDownExSplit").Value = 2;
            }
            Assert.True(c.Size.Height > high, "the legend under the pie");
            Assert.Equal(below, region.Size.Height - c.Size.Height); // the input stays under the chart
            Assert.True(region.Size.Width >= c.Size.Width);
        }

        [Fact]
        public void DigitsTypedIntoASpinnerWithAUnitStayInOrder()
        {
            var c = Chart.Make(new double[] { 50, 30, 20 });
            c.ChartLegend.Visible = true; // the page's controls are enabled
            using (var form = Open(c))
            {
                var margin = Ctl<NumericUpDown>(Page(form, 3), "numericUpDownExMargin");
                margin.Focus();
                // The spinner's inner text box takes the typed digits.
                var box = (TextBoxBase)margin.ActiveControl;
                box.SelectAll();
                // Replacing the selection with 4 and then 5 types "45", and the spinner shows its
                // " px" unit after it.
                box.SelectedText = "4";
                box.SelectedText = "5";
                Assert.Equal(45, margin.Value);
                Assert.Equal("45 px", margin.Text);

                box.SelectAll(); // the minimum is 2: "1" stays as typed until the "0" follows
                box.SelectedText = "1";
                box.SelectedText = "0";
                Assert.Equal("10 px", margin.Text);
                box.Select(0, 2); // "10" of "10 px"
                box.SelectedText = "1";
                // ValidateEditText is private to UpDownBase; calling it ends the typing, and "1",
                // under the minimum of 2, becomes 2.
                typeof(UpDownBase).GetMethod("ValidateEditText", Private).Invoke(margin, null); // the typing ends
                Assert.Equal(2, margin.Value);
                Assert.Equal("2 px", margin.Text);
            }
        }

        [Fact]
        public void CancelAppliesTheStepTakenBeforeTheDialogAndRestoresTheChart()
        {
            // A region built directly, without the plugin, and filled by Chart.Fill.
            var region = new PieChartRegion(new SessionProfile());
            var c = region.GetCanvas();
            Chart.Fill(c, new double[] { 50, 30, 15, 5 });
            c.ChartLegend.Visible = c.InnerLabels.Visible = true;
            Chart.Update(c);
            var before = Chart.Render(c);
            // A snapshot of the region's state before the dialog opens.
            var step = new PieChartHistoryStep(region);

            DialogResult result;
            using (var form = new FormSettings(c))
            using (var timer = new Timer { Interval = 50 })
            {
                // ShowDialog blocks, so the timer makes the changes from inside the modal loop and
                // then presses Cancel.
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    Ctl<ComboBox>(Page(form, 0), "comboBoxTheme").SelectedItem = ChartThemes.Themes.Find(t => t.Name == "Color wheel");
                    // 20 % merges 15 and 5 into one slice of 20, leaving three slices.
                    Ctl<NumericUpDown>(Page(form, 1), "numericUpDownExThresholdData").Value = 20;
                    Ctl<ComboBox>(Page(form, 3), "comboBoxPosition").SelectedIndex = 5;
                    Ctl<CheckBox>(Page(form, 3), "checkBoxShow").Checked = false;
                    Ctl<NumericUpDown>(Page(form, 4), "numericUpDownExMargin").Value = 20;
                    Ctl<NumericUpDown>(Page(form, 6), "numericUpDownExLocation").Value = 90;
                    Ctl<Button>(form, "buttonCancel").PerformClick();
                };
                timer.Start();
                result = form.ShowDialog();
            }
            Assert.Equal(DialogResult.Cancel, result);
            // After Cancel the changes are still on the canvas; the dialog does not undo them
            // itself.
            Assert.Equal(3, c.PieSeries[0].PieSlices.Count);
            Assert.False(step.Equals(new PieChartHistoryStep(region)));

            // Applying the snapshot restores the state, and every pixel of the new render must
            // equal the one taken before.
            step.Apply(region);
            Assert.True(step.Equals(new PieChartHistoryStep(region)));
            var after = Chart.Render(c);
            Assert.Equal(before.Size, after.Size);
            Assert.Equal(0, Enumerable.Range(0, before.Width * before.Height).Count(i => before.GetPixel(i % before.Width, i / before.Width) != after.GetPixel(i % before.Width, i / before.Width)));
        }
    }
}
