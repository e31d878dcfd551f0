/*
 * Checks the pie chart canvas end to end. Chart builds canvases in the Rainbow theme with labels
 * and legend hidden, reruns one fixed update sequence after each change, renders to a bitmap and
 * counts pixels of exact colours. Slice sizes, holes, rings, hidden slices and the 3-D wall are
 * judged by area ratios and sampled points. The last test checks that a history step snapshots
 * canvas settings and restores them. Tools.Init runs once, before any test in the class.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using SMath.Manager;
using WriterManager;
using Xunit;

namespace PieChartRegion.Tests
{
    /// <summary>Charts built as the plug-in builds them, painted through OnPaint, pixels counted by colour.</summary>
    static class Chart
    {
        /// <summary>
        /// Find gives null if no theme has this name, and Fill would then assign a null Theme.
        /// </summary>
        public static ThemeInfo Rainbow { get { return ChartThemes.Themes.Find(t => t.Name == "Rainbow"); } } // Red, Orange, Yellow, ...

        /// <summary>A canvas with one series per array, in the Rainbow theme, labels and legend off.</summary>
        public static PieChartCanvas Make(params double[][] series)
        {
            var canvas = new PieChartCanvas(new SessionProfile());
            Fill(canvas, series);
            return canvas;
        }

        public static void Fill(PieChartCanvas canvas, params double[][] series)
        {
            canvas.Theme = Rainbow;
            canvas.InnerLabels.Visible = canvas.OuterLabels.Visible = canvas.ChartLegend.Visible = false;
            foreach (double[] values in series)
            {
                // Series are named from the current PieSeries count, so filling a canvas that
                // already has series continues S0, S1, and so on. Color.Empty leaves entries
                // without a user colour, so slices take the theme colours that the first test
                // expects.
                var s = new DataSeries("S" + canvas.PieSeries.Count, null);
                for (int i = 0; i < values.Length; i++) s.AddEntry("E" + i, values[i], Color.Empty);
                canvas.PieSeries.Add(s);
            }
            Update(canvas);
        }

        /// <summary>The order the program uses after new data (GAPS.md §2).</summary>
        public static void Update(PieChartCanvas canvas)
        {
            // Tests call this again after every settings change before they read slices or render.
            // The threshold test shows that merging only takes effect after this call.
            canvas.DataPreprocessing();
            canvas.UpdateThemeColors();
            canvas.UpdateSliceColors();
            canvas.UpdateSizes(false);
        }

        public static Bitmap Render(PieChartCanvas canvas)
        {
            return canvas.DrawToBitmap().Unwrap<Bitmap>();
        }

        /// <summary>Centre of the (2-D) top face in bitmap pixels.</summary>
        public static Point Center(PieChartCanvas c)
        {
            // The bitmap includes the header above the pie. Y adds half of PiePerspectiveDepth
            // rather than half the diameter, so the centre stays right when tilting flattens the
            // top face.
            int header = c.ChartHeader.Visible ? c.ChartHeader.Height : 0;
            return new Point(c.PieLocation.X + c.PieDiameter / 2, header + c.PieLocation.Y + c.PiePerspectiveDepth / 2);
        }

        /// <summary>Pixels of exactly this colour, optionally only inside a box.</summary>
        public static int Count(Bitmap bmp, Color color, Rectangle? box = null)
        {
            // The box is clipped to the bitmap, so a box that runs past an edge cannot make
            // GetPixel throw. Matching is exact ARGB, so anti-aliased edge pixels are not counted,
            // which is why the area checks use ranges.
            Rectangle r = Rectangle.Intersect(box ?? new Rectangle(Point.Empty, bmp.Size), new Rectangle(Point.Empty, bmp.Size));
            int argb = color.ToArgb(), n = 0;
            for (int y = r.Top; y < r.Bottom; y++)
                for (int x = r.Left; x < r.Right; x++)
                    if (bmp.GetPixel(x, y).ToArgb() == argb) n++;
            return n;
        }

        /// <summary>
        /// This compares ARGB because Color equality also compares named state, so Color.Red does
        /// not equal a pixel read back as 255, 0, 0.
        /// </summary>
        public static bool Same(Color a, Color b) { return a.ToArgb() == b.ToArgb(); }

        /// <summary>Texts of the legend's items, in order.</summary>
        public static string[] LegendItems(PieChartCanvas c)
        {
            // This reads a private field by reflection. If the field is renamed, GetField returns
            // null and this line throws NullReferenceException.
            var areas = (WriterArea[])typeof(ChartLegend).GetField("_WriterAreas", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c.ChartLegend);
            return areas.Select(a => a.PlainText).ToArray();
        }
    }

    public class CanvasTests
    {
        static CanvasTests() { Tools.Init(); }

        [Fact]
        public void ThreeEntriesDrawThreeSlicesSizedByTheirValuesInTheThemeColours()
        {
            var c = Chart.Make(new double[] { 50, 30, 20 });
            var bmp = Chart.Render(c);
            int[] n = { Chart.Count(bmp, Color.Red), Chart.Count(bmp, Color.Orange), Chart.Count(bmp, Color.Yellow) };
            double total = n.Sum();
            // With a 100-pixel radius, the full disc is π·100² ≈ 31416 pixels. The lower bound,
            // about 28274, allows for edge pixels lost to anti-aliasing.
            Assert.InRange(total, 0.9 * Math.PI * 100 * 100, Math.PI * 100 * 100);
            // Each share must be within two percentage points of 50/30/20 out of 100.
            Assert.InRange(n[0] / total, 0.48, 0.52);
            Assert.InRange(n[1] / total, 0.28, 0.32);
            Assert.InRange(n[2] / total, 0.18, 0.22);
        }

        [Fact]
        public void DataThresholdMergesSmallEntriesIntoOneSliceListedWithTheThresholdTemplate()
        {
            // The values total 100. With a 0.05 threshold, 3 and 2 fall below 5% and merge into
            // one slice of value 5 with no Entry, and the legend names it with the threshold
            // percentage. An offset of 0 keeps the merged slice inside the 200-pixel box below.
            var c = Chart.Make(new double[] { 50, 30, 15, 3, 2 });
            c.DataThreshold = 0.05;
            c.ThresholdSliceColor = Color.Blue;
            c.ThresholdSliceOffset = 0;
            c.ChartLegend.Visible = true;
            Chart.Update(c);
            var slices = c.PieSeries[0].PieSlices;
            Assert.Equal(4, slices.Count);
            Assert.Null(slices[3].Entry);
            Assert.Equal(5, slices[3].Value);
            Assert.Equal(new[] { "E0", "E1", "E2", "Other (< 5%)" }, Chart.LegendItems(c));

            var bmp = Chart.Render(c);
            // This 200 by 200 box around the centre covers the pie and leaves out the legend, so
            // blue counted inside it belongs to the merged slice only: 5 / 50 = 0.1.
            var pie = new Rectangle(Chart.Center(c).X - 100, Chart.Center(c).Y - 100, 200, 200);
            double red = Chart.Count(bmp, Color.Red, pie), blue = Chart.Count(bmp, Color.Blue, pie);
            Assert.InRange(blue / red, 0.08, 0.12); // 5 : 50
            Assert.True(Chart.Count(bmp, Color.Blue) > blue, "the legend's symbol has the threshold colour");
        }

        [Fact]
        public void DoughnutLeavesItsHoleInTheBackgroundColour()
        {
            var c = Chart.Make(new double[] { 50, 30, 20 });
            // This is the red area of the full pie, taken before the hole is cut.
            int pie = Chart.Count(Chart.Render(c), Color.Red);
            c.DoughnutHoleRatio = 0.5;
            // A dark green background cannot be confused with any Rainbow colour or with the
            // default white.
            c.BackgroundColor = Color.FromArgb(0, 64, 0);
            Chart.Update(c);
            var bmp = Chart.Render(c);
            Point o = Chart.Center(c);
            // The hole radius is 0.5 · 100 = 50, and the 60-pixel square reaches at most 30·√2 ≈
            // 42 from the centre. The whole square therefore lies inside the hole, and all 3600
            // pixels must be background.
            Assert.Equal(60 * 60, Chart.Count(bmp, c.BackgroundColor, new Rectangle(o.X - 30, o.Y - 30, 60, 60)));
            // The ring keeps 1 − 0.5² = 0.75 of the disc area, within ±0.03.
            Assert.InRange(Chart.Count(bmp, Color.Red) / (double)pie, 0.72, 0.78); // 1 - 0.5²
        }

        [Fact]
        public void TwoSeriesDrawTwoConcentricRings()
        {
            var c = Chart.Make(new double[] { 1, 1 }, new double[] { 1, 1 });
            c.PieSeries[0].DataEntries[0].UserColor = Color.Red;
            c.PieSeries[0].DataEntries[1].UserColor = Color.Lime;
            c.PieSeries[1].DataEntries[0].UserColor = Color.Blue;
            c.PieSeries[1].DataEntries[1].UserColor = Color.Yellow;
            // Only the slice colours are recomputed here, because the data is unchanged and no
            // full Update is needed.
            c.UpdateSliceColors();
            var bmp = Chart.Render(c);
            Point o = Chart.Center(c);
            System.Func<int, Color> at = dx => bmp.GetPixel(o.X + dx, o.Y);
            // The first slice runs clockwise from 12 o'clock over the right half; the first series is the inner ring.
            Assert.True(Chart.Same(Color.White, at(0)), "hole");
            // The samples lie 43 and 82 pixels from the centre on the horizontal line, one in each
            // ring. The white centre shows that two series leave a hole even though
            // DoughnutHoleRatio is never set.
            Assert.True(Chart.Same(Color.Red, at(43)));
            Assert.True(Chart.Same(Color.Blue, at(82)));
            Assert.True(Chart.Same(Color.Lime, at(-43)));
            Assert.True(Chart.Same(Color.Yellow, at(-82)));
            // The outer ring spans the same angle at a larger radius, so it covers more pixels.
            Assert.True(Chart.Count(bmp, Color.Blue) > 1.5 * Chart.Count(bmp, Color.Red), "the outer ring is the larger");
        }

        [Fact]
        public void TransparentUserColourHidesTheSliceAndItsLegendItem()
        {
            var c = Chart.Make(new double[] { 30, 30, 40 });
            c.PieSeries[0].DataEntries[1].UserColor = Color.Transparent;
            c.ChartLegend.Visible = true;
            Chart.Update(c);
            Assert.Equal(new[] { "E0", "E2" }, Chart.LegendItems(c));
            var bmp = Chart.Render(c);
            Point o = Chart.Center(c);
            // The hidden slice spans 108°..216° clockwise from 12 o'clock: its middle, 72° below 3 o'clock, shows the background.
            Assert.True(Chart.Same(Color.White, bmp.GetPixel(o.X + (int)(60 * Math.Cos(1.2566)), o.Y + (int)(60 * Math.Sin(1.2566)))));
            var pie = new Rectangle(o.X - 100, o.Y - 100, 200, 200);
            // Orange is the hidden second entry's theme colour, and it must appear nowhere, not
            // even in the legend. The third entry stays yellow, so colours follow the entry index,
            // not the visible slices.
            Assert.Equal(0, Chart.Count(bmp, Color.Orange));
            // The expected ratio is 40 / 30 ≈ 1.33.
            Assert.InRange(Chart.Count(bmp, Color.Yellow, pie) / (double)Chart.Count(bmp, Color.Red, pie), 1.25, 1.42); // 40 : 30
            Assert.True(Chart.Count(bmp, Color.Yellow) > Chart.Count(bmp, Color.Yellow, pie), "the second legend item has the third slice's symbol");
        }

        [Fact]
        public void TiltedPieShowsItsWallBelowTheTopFace()
        {
            var c = Chart.Make(new double[] { 1, 1 });
            // A flat pie draws no wall, so the colour of red darkened by 40 must be absent before
            // tilting.
            Color wall = ChartThemes.Darken(Color.Red, 40);
            Assert.Equal(0, Chart.Count(Chart.Render(c), wall));
            c.PieOrientation3D = 50;
            Chart.Update(c);
            var bmp = Chart.Render(c);
            Point o = Chart.Center(c);
            // Tilting must shrink the top face's height below 140 pixels and give the side wall
            // more than 10 pixels of thickness.
            Assert.True(c.PiePerspectiveDepth < 140 && c.PiePerspectiveThickness > 10);
            // The box runs from the centre down through the lower half of the top face plus the
            // wall thickness, to the right of the centre, where the first (red) slice's front wall
            // lies.
            int below = Chart.Count(bmp, wall, new Rectangle(o.X - 1, o.Y, 102, c.PiePerspectiveDepth / 2 + c.PiePerspectiveThickness + 2));
            // Here 100 is the radius, so the wall must fill at least a third of a band one radius
            // wide and one thickness high.
            Assert.True(below > 100 * c.PiePerspectiveThickness / 3, "front wall under the top face: " + below);
            Assert.InRange(Chart.Count(bmp, wall) - below, 0, 10); // elsewhere only a few anti-aliased edge pixels
            Assert.True(Chart.Same(Color.Red, bmp.GetPixel(o.X + 30, o.Y)), "top face");
        }

        [Fact]
        public void HistoryStepApplyRestoresTheSettingsAndEqualsSaysSo()
        {
            var region = new PieChartRegion(new SessionProfile());
            var c = region.GetCanvas();
            Chart.Fill(c, new double[] { 50, 30, 15, 5 });
            // The step takes its snapshot when it is constructed. Equals compares that snapshot
            // with a fresh one of the same region.
            var step = new PieChartHistoryStep(region);
            Assert.True(step.Equals(new PieChartHistoryStep(region)));

            c.PieOrientation3D = 40;
            // With the values 50, 30, 15 and 5, a 0.2 threshold merges 15 and 5, leaving the three
            // slices checked below.
            c.DataThreshold = 0.2;
            c.ChartLegend.Position = Positions.BottomLeft;
            c.InnerLabels.Visible = true;
            c.EdgeColorType = EdgeColorTypes.Black;
            c.PieSeries[0].DataEntries[0].RadialOffset = 0.2f;
            Chart.Update(c);
            Assert.Equal(3, c.PieSeries[0].PieSlices.Count);
            Assert.False(step.Equals(new PieChartHistoryStep(region)));

            // No Chart.Update follows, yet the slice count returns to 4. Apply therefore reruns
            // the data preprocessing itself.
            step.Apply(region);
            Assert.True(step.Equals(new PieChartHistoryStep(region)));
            Assert.Equal(0, c.PieOrientation3D);
            Assert.Equal(4, c.PieSeries[0].PieSlices.Count);
            Assert.Equal(Positions.TopRight, c.ChartLegend.Position);
            Assert.False(c.InnerLabels.Visible);
            Assert.Equal(0f, c.PieSeries[0].DataEntries[0].RadialOffset);
            // The edge colour is back to red darkened by 60 instead of the Black type set above.
            // Apply therefore also recomputes the slice colours from the restored settings.
            Assert.True(Chart.Same(ChartThemes.Darken(Color.Red, 60), c.PieSeries[0].PieSlices[0].EdgesColor));
        }
    }
}
