/*
 * Tests the region as the host reaches it through the plugin's Implementer: insertion from the
 * plugin menu, typed input, the context menu and its Export actions, the XML round trip and error
 * reporting. One Implementer, initialized once, and one SessionProfile are shared by every test,
 * and the other test classes reach them through Insert, Menu and Profile. Drawing is checked by
 * rendering the region to a bitmap and counting or comparing its pixels.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using SMath.Controls;
using SMath.Manager;
using Xunit;

namespace PieChartRegion.Tests
{
    /// <summary>The region through Implementer, as the host calls it.</summary>
    public class RegionTests
    {
        internal static readonly SessionProfile Profile = new SessionProfile();
        internal static readonly Implementer Plugin = new Implementer();
        /// <summary>
        /// Runs once, before Plugin is first used; the other test classes also trigger it when they
        /// call Insert or Menu.
        /// </summary>
        static RegionTests() { Plugin.Initialize(); }

        /// <summary>Insert > Pie / doughnut, then the input typed into the new region.</summary>
        internal static PieChartRegion Insert(string input = null)
        {
            var args = new MenuButtonArgs { SessionProfile = Profile };
            // The first child of the first plugin menu is the insert command; its action puts the
            // new region into args.CurrentRegion.
            Plugin.GetMenuItems(Profile)[0].Children[0].Action(args);
            var region = (PieChartRegion)args.CurrentRegion;
            // Focused, as a region is after insertion, before the input is typed.
            region.Focused = true;
            // A null input types nothing, leaving the region with empty input.
            foreach (char c in input ?? "") region.OnCommandSend(c.ToString());
            return region;
        }

        /// <summary>
        /// The context menu for a selection holding only this region.
        /// </summary>
        internal static MenuButton[] Menu(RegionBase r) { return Plugin.GetContextMenuItems(new MenuContext(new[] { r }, Profile)); }

        /// <summary>
        /// Returns the last Status raised while the action runs, or null if none was; the handler
        /// is removed afterwards so later actions are not recorded.
        /// </summary>
        static string Click(MenuButton item, RegionBase r, string path = null)
        {
            string status = null;
            EventHandler h = (s, e) => status = r.Status;
            r.StatusChanged += h;
            item.Action(new MenuButtonArgs { CurrentRegion = r, DialogPath = path, SessionProfile = Profile });
            r.StatusChanged -= h;
            return status;
        }

        /// <summary>
        /// Unwraps the drawn image into a Bitmap for pixel reads.
        /// </summary>
        static Bitmap Bmp(RegionBase r) { return r.DrawToBitmap().Unwrap<Bitmap>(); }

        [Fact]
        public void InsertGivesARegionThatDrawsOneSlicePerRow()
        {
            var r = Insert("[\"a\", 5, \"Red\"; \"b\", 3, \"Lime\"; \"c\", 2, \"Blue\"]");
            // -1 means no error; the error tests assert the opposite.
            Assert.Equal(-1, r.ErrorId);
            Assert.Equal(3, r.GetCanvas().PieSeries[0].PieSlices.Count);
            var bmp = Bmp(r);
            int[] n = { Chart.Count(bmp, Color.Red), Chart.Count(bmp, Color.Lime), Chart.Count(bmp, Color.Blue) };
            Assert.All(n, x => Assert.True(x > 1000));
            Assert.InRange((double)n[0] / n[2], 2, 3); // 5 : 2, less the labels
        }

        [Fact]
        public void TwoSeriesDrawTwoRingsWithTheirTitlesInTheLegend()
        {
            // Each row is a series title with its own data matrix; the second series gives values
            // only.
            var r = Insert("[\"2023\", [\"a\", 1; \"b\", 2]; \"2024\", [3; 4; 5]]");
            var c = r.GetCanvas();
            Assert.Equal(new[] { 2, 3 }, c.PieSeries.Select(s => s.PieSlices.Count));
            Assert.Equal(new[] { "2023", "2024" }, Chart.LegendItems(c));
            var bmp = Bmp(r);
            // Every slice of both rings must show its fill colour somewhere in the render.
            Assert.All(c.PieSeries.SelectMany(s => s.PieSlices), s => Assert.True(Chart.Count(bmp, s.FillColor) > 100));
        }

        [Fact]
        public void ChangedSettingsComeBackFromXml()
        {
            // 0.2 of the total 10.2 is about 2 %, so it falls under the 5 % threshold set below.
            var r = Insert("[\"a\", 5; \"b\", 3; \"c\", 2; \"d\", 0.2]");
            var c = r.GetCanvas();
            c.Theme = Chart.Rainbow;
            c.UpdateThemeColors();
            c.DoughnutHoleRatio = 0.4;
            c.EdgeColorType = EdgeColorTypes.Black;
            c.DataThreshold = 0.05;
            c.ChartLegend.Position = Positions.BottomCenter;
            c.ChartHeader.WriterArea.SetWriterData("<span style=\"font-family: 'Arial'; font-size: 12pt\"><div>Sales</div></span>");
            c.OuterLabels.Visible = false;
            c.PieSeries[0].DataEntries[1].RadialOffset = 0.2f;
            // Called after the data and colour settings change, so the canvas reflects them before
            // it is saved.
            c.DataPreprocessing();
            c.UpdateSliceColors();
            r.UpdateSizes();

            var xml = new StringBuilder();
            using (var w = XmlWriter.Create(xml))
            {
                w.WriteStartElement(Plugin.TagName);
                r.ToXml(w, new FileParsingContext());
                w.WriteEndElement();
            }
            // A fresh region from the plugin, filled only from the XML.
            var read = (PieChartRegion)Plugin.CreateNew(Profile);
            using (var reader = XmlReader.Create(new StringReader(xml.ToString())))
            {
                // Moves the reader onto the wrapper element, where FromXml starts.
                reader.MoveToContent();
                read.FromXml(reader, new FileParsingContext());
            }
            // Equal history steps mean equal saved state; every pixel of the two renders must
            // match as well.
            Assert.Equal(r.GetHistoryStep(), read.GetHistoryStep());
            Bitmap a = Bmp(r), b = Bmp(read);
            Assert.Equal(a.Size, b.Size);
            for (int y = 0; y < a.Height; y++)
                for (int x = 0; x < a.Width; x++)
                    Assert.Equal(a.GetPixel(x, y), b.GetPixel(x, y));
        }

        [Fact]
        public void SaveAsWritesTheFormatOfTheExtensionOrReportsTheFailure()
        {
            var r = Insert("[1; 2; 3]");
            // Export's first child is Save as; DialogPath gives the file name a dialog would
            // return.
            MenuButton save = Menu(r)[0].Children[0];
            Assert.NotNull(save.SaveFileFilter);
            var formats = new[] { ImageFormat.Png, ImageFormat.Bmp, ImageFormat.Gif, ImageFormat.Jpeg };
            foreach (var f in new[] { "png", "bmp", "gif", "jpg" }.Zip(formats, Tuple.Create))
            {
                string path = Path.Combine(Path.GetTempPath(), "chart." + f.Item1);
                // Deleted first, so the file read back is the one just written.
                File.Delete(path);
                Assert.Equal("Image exported successfully.", Click(save, r, path));
                using (var img = Image.FromFile(path))
                    Assert.Equal(f.Item2.Guid, img.RawFormat.Guid);
            }
            // A folder that doesn't exist makes the save fail, and the status then starts with the
            // failure text.
            Assert.StartsWith("Export failed: ", Click(save, r, "/no/such/folder/chart.png"));
        }

        [Fact]
        public void CopyToClipboardPutsTheBitmapThere()
        {
            var r = Insert("[1; 2; 3]");
            Clipboard.Clear();
            Assert.False(Clipboard.ContainsImage());
            // Export's second child copies the chart to the clipboard.
            Assert.Equal("Data sent to clipboard (image).", Click(Menu(r)[0].Children[1], r));
            Assert.True(Clipboard.ContainsImage()); // Mono's clipboard does not give its own image back
        }

        [Fact]
        public void ContextMenuIsEmptyInErrorAndOffersExportAndSettingsWithData()
        {
            var r = Insert();
            // With no input the region is in error and offers no menu items.
            Assert.Empty(Menu(r));
            // The whole matrix sent as one command acts like typing it.
            r.OnCommandSend("[1; 2]");
            MenuButton[] menu = Menu(r);
            Assert.Equal(new[] { "Export", "-", "Settings..." }, menu.Select(m => m.Text));
            Assert.Equal(new[] { "Save as...", "Copy to clipboard" }, menu[0].Children.Select(m => m.Text));
        }

        [Theory]
        [InlineData("[\"a\", 1; \"b\", lots]", "'lots' is not defined.")]
        [InlineData("[\"a\", 1; \"b\", \"2\"]", "The value in row 2 is not a number.")]
        [InlineData("[1, 2; 3]", "The rows of a matrix must have the same number of cells.")]
        [InlineData("[\"a\", 1, \"nocolour\"]", "The colour in row 1 is not a colour name, #RRGGBB or #AARRGGBB.")]
        [InlineData("", "The input is empty.")]
        public void AMistakeInTheInputIsAnErrorWithItsMessage(string input, string message)
        {
            var r = Insert(input);
            // Any value but -1 is an error.
            Assert.NotEqual(-1, r.ErrorId);
            Assert.Equal(message, r.ErrorMessage);
            Bitmap bmp = Bmp(r);
            // A pixel whose red exceeds its green by more than 80.
            Assert.Contains(Enumerable.Range(0, bmp.Width * bmp.Height).Select(i => bmp.GetPixel(i % bmp.Width, i / bmp.Width)), p => p.R > p.G + 80); // the message in red
        }
    }
}
