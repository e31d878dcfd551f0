/*
 * Tests the rich-text editor used for chart labels by driving a WriterArea the way the host does:
 * one-character commands, key codes with modifiers, mouse events, clipboard calls and the dialogs
 * these open. Each test builds its own area through Area, which can seed it with HTML in a fixed
 * font. The tests then check the results through PlainText, ToHTML, painted pixels, or private
 * controls read by reflection. Dialog tests start a Windows Forms timer before the key that opens
 * the dialog, so that the timer can find and accept the form. The last two tests temporarily
 * change or recreate GlobalEnvironment's static state.
 */
using System;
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
    /// <summary>The rich-text engine as a chart label uses it: keys and commands as the host sends them.</summary>
    public class TextTests
    {
        /// <summary>
        /// Initialising the global environment once before any test is needed because the areas,
        /// toolbar and dialogs below read their settings from it.
        /// </summary>
        static TextTests() { GlobalEnvironment.Init(); }

        /// <summary>
        /// With null the area starts empty; otherwise the fragment is wrapped in an Arial 10pt span
        /// and a div, so every seeded test starts from the same base font.
        /// </summary>
        static WriterArea Area(string html = null)
        {
            var area = new WriterArea(new SessionProfile());
            if (html != null) area.SetWriterData("<span style=\"font-family: 'Arial'; font-size: 10pt\"><div>" + html + "</div></span>");
            return area;
        }

        /// <summary>
        /// Sends each character as its own command string, as the host does per key press, so
        /// typing "ab" makes two OnCommandSend calls.
        /// </summary>
        static void Type(WriterArea area, string text)
        {
            foreach (char c in text) area.OnCommandSend(c.ToString());
        }

        [Fact]
        public void TypingBackspaceAndDeleteChangeTheText()
        {
            var area = Area();
            area.Focused = true;
            Type(area, "Pie chart");
            // "\b" removes the character before the caret, which is at the end after typing, so
            // "Pie chart" becomes "Pie char".
            area.OnCommandSend("\b");
            Assert.Equal("Pie char", area.PlainText);
            area.OnCommandSend("HOME");
            area.OnCommandSend("DELETE");
            Assert.Equal("ie char", area.PlainText);
        }

        [Fact]
        public void CtrlBMakesTheSelectionBoldAndTheHtmlKeepsIt()
        {
            var area = Area();
            area.Focused = true;
            Type(area, "bold");
            area.SelectAll();
            // Key code 66 is the letter B, sent through Keyboard.With with Control, which forms
            // the Ctrl+B shortcut on the selected word.
            Keyboard.With(Keys.Control, () => area.OnKeyDown(new KeyEventOptions(66)));
            string html = area.ToHTML();
            Assert.Contains("<strong>bold</strong>", html);
            // Loading the exported HTML into a fresh area and exporting it again must give
            // identical HTML, so the bold markup survives a round trip.
            var copy = Area();
            copy.SetWriterData(html);
            Assert.Equal(html, copy.ToHTML());
            Assert.Equal("bold", copy.PlainText);
        }

        /// <summary>The rows and the columns that a text paints dark.</summary>
        static Tuple<int[], int[]> Ink(string html)
        {
            // The bitmap is 20 pixels larger than the area and painting starts at (10, 10),
            // leaving a margin so that ink slightly outside the area is still counted. A new
            // Bitmap starts fully transparent, so any pixel with alpha above 128 was painted,
            // whatever its colour. Item1 lists the inked rows and Item2 the inked columns, both
            // ascending.
            var area = Area(html);
            using (var bmp = new Bitmap(area.Size.Width + 20, area.Size.Height + 20))
            {
                using (var g = Graphics.FromImage(bmp))
                    area.OnPaint(new PaintEventOptions(g, new Rectangle(10, 10, bmp.Width, bmp.Height)));
                Func<int, int, bool> dark = (x, y) => bmp.GetPixel(x, y).A > 128;
                return Tuple.Create(Enumerable.Range(0, bmp.Height).Where(y => Enumerable.Range(0, bmp.Width).Any(x => dark(x, y))).ToArray(),
                    Enumerable.Range(0, bmp.Width).Where(x => Enumerable.Range(0, bmp.Height).Any(y => dark(x, y))).ToArray());
            }
        }

        [Fact]
        public void LettersStandApartTheUnderlineLiesUnderThemAndTheStrikeOutThroughThem()
        {
            var plain = Ink("HH");
            int[] columns = plain.Item2;
            // If the inked columns are 3 to 8 and 11 to 16, there are 12 of them but the span is
            // 16 - 3 + 1 = 14, so at least one blank column lies between the two letters.
            Assert.True(columns.Length < columns.Last() - columns.First() + 1, "a blank column between the letters");
            Assert.True(Ink("<span style=\"text-decoration: underline\">HH</span>").Item1.Last() > plain.Item1.Last(), "the line under the letters");
            // A small font and lowercase letters are used so that the strike-out line falls inside
            // rows the letters already cover. The test therefore compares columns, not rows.
            var lower = Ink("<span style=\"font-family: 'DejaVu Sans'; font-size: 8pt\">tea</span>");
            var struck = Ink("<span style=\"font-family: 'DejaVu Sans'; font-size: 8pt; text-decoration: line-through\">tea</span>");
            Assert.Equal(lower.Item1, struck.Item1); // the strike-out lies within the letters' rows
            // The strike-out line bridges the gaps between the letters, so it adds inked columns.
            Assert.True(struck.Item2.Length > lower.Item2.Length, "the strike-out joins the letters");
        }

        [Fact]
        public void ToolbarsColourDropDownShowsAllItsRows()
        {
            var area = Area("colour");
            area.Focused = true;
            using (var toolbar = new FormToolbar(area))
            {
                toolbar.Show();
                // The private split button is read by its field name. If that name no longer
                // exists, GetField returns null and the test fails with an exception, not with an
                // assertion.
                var button = (ToolStripSplitButton)typeof(FormToolbar).GetField("toolStripSplitButtonFontColor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(toolbar);
                button.ShowDropDown();
                // Pumping messages lets the drop-down lay out its items before their bounds are
                // read.
                Application.DoEvents();
                ToolStripItem more = button.DropDown.Items[button.DropDown.Items.Count - 1];
                Assert.Equal("More colors...", more.Text);
                Assert.True(more.Bounds.Bottom <= button.DropDown.Height, "the last row is within the shown drop-down");
                button.DropDown.Close();
            }
        }

        [Fact]
        public void TheToolbarEnablesWhatTheNextAreaAllows()
        {
            var locked = Area("locked");
            locked.DisabledStyles = StyleType.FontFamily;
            locked.Focused = true;
            // Ctrl+Shift+S with font family disabled on this area; the toolbar is then taken from
            // GlobalEnvironment, not created by the test.
            Keyboard.With(Keys.Control | Keys.Shift, () => locked.OnKeyDown(new KeyEventOptions(83))); // Ctrl+Shift+S
            FormToolbar toolbar = GlobalEnvironment.Toolbar;
            try
            {
                var family = (ToolStripItem)typeof(FormToolbar).GetField("toolStripComboBox1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(toolbar);
                Assert.False(family.Enabled);
                var free = Area("free");
                // Focus moves to an area with no disabled styles, and typing in it must let the
                // toolbar enable the font family box again.
                locked.Focused = false;
                free.Focused = true;
                Type(free, "!");
                Assert.True(family.Enabled);
            }
            finally { toolbar.Close(); }
        }

        [Fact]
        public void DateFieldShowsTodayAfterUpdate()
        {
            var area = Area(@"<span class=""object-field"" data-category=""Date/Time"" data-type=""date"" data-format=""yyyy-MM-dd"">#</span>");
            // UpdateFields fills the date field using its data-format, so the text becomes today's
            // date as yyyy-MM-dd in place of the "#" placeholder.
            area.UpdateFields();
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), area.PlainText);
        }

        [Fact]
        public void AFieldSelectedByKeyboardTakesTheFieldCommands()
        {
            var area = Area(@"By <span class=""object-field"" data-category=""Worksheet Info"" data-type=""author"" data-format="""">#</span>");
            area.Focused = true;
            // HOME, then three RIGHT moves past "By ", then SRIGHT extends the selection over the
            // single field glyph.
            foreach (string key in new[] { "HOME", "RIGHT", "RIGHT", "RIGHT", "SRIGHT" }) area.OnCommandSend(key);
            Assert.True(area.IsFieldSelected());
            Assert.True(area.IsFieldSelectedUpdatable());
            // FieldToGlyphs turns the field into ordinary text. Its "#" stays but the object-field
            // span disappears from the HTML.
            area.FieldToGlyphs(); // Make it static
            Assert.Equal("By #", area.PlainText);
            Assert.DoesNotContain("object-field", area.ToHTML());
        }

        [Fact]
        public void FieldDialogsOKWaitsForATypeWhenTheSelectedFieldIsUnknown()
        {
            // The category and type match no known field, so the dialog opened for this field has
            // no type selected.
            var area = Area(@"<span class=""object-field"" data-category=""Gone"" data-type=""gone"" data-format="""">#</span>");
            area.Focused = true;
            area.OnCommandSend("HOME");
            area.OnCommandSend("SRIGHT");
            // If the dialog is shown modally, OnKeyDown only returns after it closes. The timer
            // ticks on the UI thread while the dialog runs, stops itself on the first FormField it
            // sees, clicks OK and closes the form.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms)
                        if (f is FormField)
                        {
                            timer.Stop();
                            ((Button)typeof(FormField).GetField("button1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f)).PerformClick(); // OK
                            f.Close();
                            return;
                        }
                };
                timer.Start();
                Keyboard.With(Keys.Control | Keys.Shift, () => area.OnKeyDown(new KeyEventOptions(88))); // Ctrl+Shift+X
            }
            // Pressing OK without a chosen type leaves the field text unchanged.
            Assert.Equal("#", area.PlainText);
        }

        [Fact]
        public void AnEmptyLinkTargetMakesNoLink()
        {
            var area = Area();
            area.Focused = true;
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms)
                        if (f is FormHyperlink) { timer.Stop(); f.AcceptButton.PerformClick(); return; }
                };
                timer.Start();
                Keyboard.With(Keys.Control | Keys.Shift, () => area.OnKeyDown(new KeyEventOptions(72))); // Ctrl+Shift+H, both boxes empty, OK
            }
            Type(area, "plain");
            Assert.Equal("plain", area.PlainText);
            // Text typed after the empty link dialog must not end up inside an anchor element.
            Assert.DoesNotContain("<a ", area.ToHTML());
        }

        [Fact]
        public void XmlRoundTripRestoresFormattedText()
        {
            var area = Area();
            area.SetWriterData("<span style=\"font-family: 'Arial'; font-size: 10pt; margin-left: 36pt; \"><div><strong>Title</strong> and <em>more</em></div></span>"); // indented
            var sw = new StringWriter();
            // The area writes into an enclosing "text" element because an XmlWriter needs a single
            // root element.
            using (var w = XmlWriter.Create(sw)) { w.WriteStartElement("text"); area.ToXml(w, new FileParsingContext()); w.WriteEndElement(); }
            var back = Area();
            // MoveToContent puts the reader on the "text" element, where FromXml expects to start.
            using (var r = XmlReader.Create(new StringReader(sw.ToString()))) { r.MoveToContent(); back.FromXml(r, new FileParsingContext()); }
            Assert.Equal(area.ToHTML(), back.ToHTML());
            Assert.Equal("Title and more", back.PlainText);
            // The left margin from the outer span must survive the XML trip, not only the bold and
            // italic runs.
            Assert.Contains("margin-left: 36pt", back.ToHTML());
        }

        [Fact]
        public void PastedLinesAndTabsStay()
        {
            var area = Area();
            area.Focused = true;
            // The CRLF pair becomes a single "\n" in PlainText, while the tab is kept.
            Clipboard.SetText("tea\tcoffee\r\njuice");
            Assert.True(area.Paste(new ClipboardManager()));
            Assert.Equal("tea\tcoffee\njuice", area.PlainText);
        }

        [Fact]
        public void MathObjectCopiesAsMathMLWithTheDivisionInsideTheSumAndTheLogBaseAsASubscript()
        {
            var area = Area(@"<img src=""#"" alt=""a+b/2+log(8,2)"" data-style=""font-family: 'Arial'; font-size: 10pt; color: #000000; background-color: Transparent"">");
            // A left click at (8, 6) lands on the image, the first and only item, which selects
            // the math object.
            var click = new MouseEventOptions(new System.Drawing.PointF(8, 6), MouseButtons.Left, 1, 0);
            area.OnMouseDown(click);
            area.OnMouseUp(click);
            Assert.True(area.IsMathSelected());
            Assert.True(area.Copy(new ClipboardManager()));
            // The MathML clipboard format holds a MemoryStream of UTF-16 text, hence
            // Encoding.Unicode.
            var stream = (MemoryStream)Clipboard.GetDataObject().GetData("MathML");
            string mathml = Encoding.Unicode.GetString(stream.ToArray());
            int plus = mathml.IndexOf("<mo>+</mo>"), frac = mathml.IndexOf("<mfrac>");
            // The first "+" must come before the mfrac element, and "b" must lie after the
            // fraction starts. This shows that b/2 is a fraction inside the sum, not a division of
            // the whole sum.
            Assert.True(plus > 0 && frac > plus, mathml);
            Assert.Contains("<mi>b</mi>", mathml.Substring(frac));
            Assert.Contains("<msub><mi>log</mi><mrow><mn>2</mn></mrow></msub>", mathml);

            // Reads the private Glyphs list and casts the first glyph's object to MathRegion.
            // Assert.Same then checks that the clone shares the very same SessionProfile instance,
            // not an equal copy.
            System.Func<WriterArea, MathRegion> math = a => (MathRegion)((System.Collections.Generic.List<Glyph>)typeof(WriterArea).GetField("Glyphs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(a))[0].Object;
            Assert.Same(math(area).SessionProfile, math(area.Clone()).SessionProfile); // the clone's math keeps the session
        }

        [Fact]
        public void StatisticsCountWordsAndSentences()
        {
            // The text has six words and three sentence ends ('.', '!', '?'), matching the
            // expected "3" and "6".
            var area = Area("One two three. Four five! Six?");
            using (var form = new FormStatistics(area))
            {
                System.Func<string, string> box = name => ((TextBox)typeof(FormStatistics).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Text;
                Assert.Equal("3", box("textBox103"));
                Assert.Equal("6", box("textBox104"));
            }
        }

        [Fact]
        public void OptionsDialogOpensWithTheLogOnAndNoLogPath()
        {
            FieldInfo log = typeof(GlobalEnvironment).GetField("LogFile", BindingFlags.NonPublic | BindingFlags.Static);
            FieldInfo on = typeof(GlobalEnvironment).GetField("DebugLogEnabled", BindingFlags.NonPublic | BindingFlags.Static);
            object path = log.GetValue(null);
            // An empty log path together with logging turned on is the state the options dialog
            // must still open in, with its checkbox checked.
            log.SetValue(null, ""); // the data folder could not be made
            on.SetValue(null, true);
            try
            {
                using (var form = new FormOptions(Area()))
                    Assert.True(((CheckBox)typeof(FormOptions).GetField("checkBox401", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Checked);
            }
            finally { log.SetValue(null, path); on.SetValue(null, false); }
        }

        [Fact]
        public void SettingsFilesAreCreatedWithDefaultsAndAWrongPowerModeValueStaysOff()
        {
            var env = typeof(GlobalEnvironment);
            string settings = (string)env.GetField("SettingsFile", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).GetValue(null);
            string styles = (string)env.GetField("StylesFile", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).GetValue(null);
            // Deleting both files makes the next Init create them from defaults.
            File.Delete(settings);
            File.Delete(styles);
            GlobalEnvironment.Init();
            Assert.True(File.Exists(settings) && File.Exists(styles));
            // Replace inserts the develop element before every "<spellcheck". If the file has
            // none, nothing is inserted and only the default value is checked.
            string xml = File.ReadAllText(settings).Replace("<spellcheck", "<develop respect-my-authoritah=\"guess\" /><spellcheck");
            File.WriteAllText(settings, xml);
            GlobalEnvironment.Init();
            Assert.False((bool)env.GetField("PowerModeEnabled", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
        }
    }
}
