using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Web;
using System.Text.RegularExpressions;
using System.Diagnostics;
using SMath.Controls;
using SMath.Drawing;
using SMath.Manager;
using SMath.Math.Symbolic;
using System.Timers;
using Timer = System.Timers.Timer;

namespace WriterManager
{
    /// <summary>
    /// Implements INotifyPropertyChanged so the hosting region learns of each change by name (Text,
    /// Style, Size, CaretBlink and others), and IDisposable to release the font table and both
    /// timers.
    /// </summary>
    public class WriterArea : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Local field table whose entries read author, company, description, keywords and title
        /// from the worksheet metadata. Lookups try GlobalEnvironment.FieldDictionary first and
        /// fall back to this table, and a value of "#" means the item has no value.
        /// </summary>
        public FieldDictionary FieldDictionary;
        /// <summary>
        /// Category handed to the field dialog as its initial choice.
        /// </summary>
        public string DefaultFieldCategory;
        /// <summary>
        /// Hosting region; GetWorksheetInfo reads Parent.Parent.MetaData, so the built-in fields
        /// need Parent to be set.
        /// </summary>
        public RegionBase Parent { get; set; }

        /// <summary>
        /// Content as one glyph per text element, newline, tab, math region or field. The list
        /// always ends with a terminator glyph whose text is "[-]", so an empty area has Count 1
        /// and caret positions run from 0 to Count - 1. The terminator and each newline also carry
        /// the style that an empty line is measured with.
        /// </summary>
        internal List<Glyph> Glyphs;
        /// <summary>
        /// One entry per paragraph. FirstGlyph and LastGlyph are inclusive, and LastGlyph is the
        /// paragraph's newline or the terminator. Width includes the indent in pixels and MinWidth
        /// is the widest single glyph; UpdateParagraphs rebuilds these entries.
        /// </summary>
        internal List<LineMetrics> Paragraphs;
        /// <summary>
        /// Display lines produced by Wrap; Parent is the index of the owning paragraph. With
        /// WrapWidth 0 each line is a clone of its paragraph. UpdateLines writes each glyph's Line
        /// index from this list.
        /// </summary>
        internal List<LineMetrics> Lines;
        /// <summary>
        /// Font table referenced by Glyph.FontIndex. Index 0 is the area's main font and Clear
        /// never removes it. New entries go through GetFontTypeIndex, so equal fonts share one
        /// index.
        /// </summary>
        internal List<FontType> FontTypes;
        /// <summary>
        /// Hyperlink targets referenced by Glyph.LinkIndex, with -1 meaning no link. Adding a
        /// target that is already present reuses its entry, and Clear resets the list.
        /// </summary>
        internal List<string> Hyperlinks;
        /// <summary>
        /// Color table referenced by the glyph color indices: 0 is text, 1 is highlight, 2 is
        /// hyperlink, and GetColorIndex appends any further colors. Clear trims the table back to
        /// the first three.
        /// </summary>
        internal List<Color> Colors;

        /// <summary>
        /// The caret sits before Glyphs[CaretIndex]. CaretLine caches Glyphs[CaretIndex].Line and
        /// must be refreshed after every caret move and every reflow.
        /// </summary>
        internal int CaretIndex;
        internal int CaretLine;
        /// <summary>
        /// Selection anchor: keyboard and mouse extension keep it fixed while the other end of the
        /// selection moves.
        /// </summary>
        internal int SelectionPivot;
        /// <summary>
        /// The selection is the half-open range [SelectionStart, SelectionEnd). Every routine that
        /// sets the start or end recomputes SelectionLength = SelectionEnd - SelectionStart, and
        /// SelectNone sets all of them to 0.
        /// </summary>
        internal int SelectionLength;
        internal int SelectionStart;
        internal int SelectionEnd;
        /// <summary>
        /// Index of the math or field glyph whose drawn box was hit by the last press, as set by
        /// GetGlyphFromPointer, or -1 when no object is selected.
        /// </summary>
        internal int SelectedObject;
        /// <summary>
        /// Set when the caret style is changed while nothing is selected. UpdatePrototypeStyle then
        /// keeps the prototype once instead of reading it from the neighbouring glyph, and
        /// UpdateParagraphs counts the prototype font in the first paragraph's height.
        /// </summary>
        internal bool CaretHasCustomStyle;
        /// <summary>
        /// Format-painter mode, set by Ctrl+Shift+F. While it is set, UpdatePrototypeStyle stops
        /// following the caret so the captured style survives the click, and the next mouse up
        /// applies that style.
        /// </summary>
        internal bool CopyFormat;
        /// <summary>
        /// True while a press that started inside the selection or on an object is held. Mouse
        /// moves then carry the caret as a drop point, and mouse up moves the selected glyphs to
        /// it.
        /// </summary>
        internal bool DragText;
        internal bool HideCaret;
        internal bool HideSelection;
        internal bool MouseDown;
        /// <summary>
        /// Set by UpdateSizes when the inner size changes. The next OnWriterAreaChanged reports
        /// "Size" instead of its own name and clears the flag.
        /// </summary>
        internal bool SizeChanged;
        /// <summary>
        /// Style template for new text: glyphs from StringToGlyphs and inserted newlines and tabs
        /// copy it. Its font index, colors, link index and script flags follow the caret through
        /// UpdatePrototypeStyle.
        /// </summary>
        internal Glyph CaretPrototype;
        internal SessionProfile SessionProfile;

        /// <summary>
        /// Hyperlink under the pointer. It holds a link index over linked text, -1 over nothing
        /// linkable, and -2 while unfocused or outside the bounds. Ctrl together with a value above
        /// -1 gives the hand cursor and draws the link in red.
        /// </summary>
        private int HoverTarget;
        /// <summary>
        /// Double-click window: a press enables it and its Elapsed handler stops it 300 ms later,
        /// so a second press while it is still enabled counts as a double click.
        /// </summary>
        private Timer DoubleClick;
        /// <summary>
        /// Toggles CaretBlinkVisible every 600 ms. Key presses stop it so the caret stays visible
        /// while typing, and key release starts it again.
        /// </summary>
        private Timer CaretBlink;
        private bool CaretBlinkVisible;
        private bool GreekWriting;
        /// <summary>
        /// Cache of the last text read or written through PlainText; the setter compares new values
        /// against it to skip work.
        /// </summary>
        private string _PlainText;
        private bool _Focused;
        /// <summary>
        /// Smallest usable wrap width. Wrap recomputes it as the widest single glyph plus that
        /// paragraph's indent, with a floor of 10 px, so a line is never narrower than one glyph.
        /// </summary>
        private int MinWidth;
        private string _CurrentLanguage;
        /// <summary>
        /// Glyph position whose paragraph is passed to UpdateSpellCheck later rather than right
        /// after typing; the position is read at the end of OnCommandSend and on mouse down.
        /// </summary>
        private int _SpellCheckPlaceholder;


        /// <summary>
        /// Main font of the area, stored as FontTypes[0]. Setting a different font replaces that
        /// entry, remeasures every glyph and reflows all paragraphs, so every glyph with FontIndex
        /// 0 follows the new font.
        /// </summary>
        public Font Font
        {
            get { return FontTypes[0].MainFont.Font; }
            set
            {
                if (value != FontTypes[0].MainFont.Font)
                {
                    GlobalEnvironment.LogInfo(@"> Main Font Changed");
                    FontTypes[0] = new FontType(value);
                    UpdateGlyphsSizes();
                    UpdateParagraphs();
                }
            }
        }
        public Color BackColor { get; set; }
        /// <summary>
        /// Color slots 0, 1 and 2 back these three properties. Glyph indices keep pointing at the
        /// same slots, so changing a slot recolors every glyph that uses it without touching the
        /// glyphs themselves.
        /// </summary>
        public Color TextColor
        {
            get { return Colors[0]; }
            set
            {
                if (value != Colors[0])
                {
                    Colors[0] = value;
                    OnWriterAreaChanged("ColorChanged");
                }
            }
        }
        public Color HighlightColor
        {
            get { return Colors[1]; }
            set
            {
                if (value != Colors[1])
                {
                    Colors[1] = value;
                    OnWriterAreaChanged("ColorChanged");
                }
            }
        }
        public Color HyperlinkColor
        {
            get { return Colors[2]; }
            set
            {
                if (value != Colors[2])
                {
                    Colors[2] = value;
                    OnWriterAreaChanged("ColorChanged");
                }
            }
        }
        public Color SelectColor { get; set; }
        public StyleType Alignments { get; set; }
        public float Indent { get; set; }
        public bool Multiline { get; set; }
        public bool ReadOnly { get; set; }
        public bool DisableOuterClicks { get; set; }
        public bool DisableSpellCheck { get; set; }
        public StyleType DisabledStyles { get; set; }
        public RotateFlipType RotateFlip { get; set; }

        /// <summary>
        /// Assignments go through OnFocusChanged, which handles blinking, toolbar binding and link
        /// activation; the backing field changes only there.
        /// </summary>
        public bool Focused { get { return _Focused; } set { OnFocusChanged(value); } }
        public Point Location { get; set; }
        public int PaddingTop { get; set; }
        public int PaddingLeft { get; set; }
        public int PaddingBottom { get; set; }
        public int PaddingRight { get; set; }
        /// <summary>
        /// Rotated drawing swaps width and height: the RotateFlipType values with odd numbers are
        /// the 90 and 270 degree turns. The swap applies only while unfocused, because OnPaint
        /// draws rotated only then; while editing, the area is laid out unrotated.
        /// </summary>
        public Size Size 
        {
            get { return (RotateFlip != RotateFlipType.RotateNoneFlipNone && !Focused && ((int)RotateFlip % 2 != 0) ? new Size(BaseSize.Height, BaseSize.Width) : BaseSize); }
        }
        public int Width { get { return Size.Width; } }
        public int Height { get { return Size.Height; } }
        public Rectangle Bounds { get { return new Rectangle(Location, Size); } }
        /// <summary>
        /// Outer size including padding; BaseInnerSize is the text block alone. Only UpdateSizes
        /// sets either of them.
        /// </summary>
        public Size BaseSize { get; private set; }
        public Size BaseInnerSize { get; private set; }
        /// <summary>
        /// When IsExactLineSpacing is false this multiplies each line's height, so 1.15 means 115
        /// %. When it is true, the value is a number of points added to each line.
        /// </summary>
        public float LineSpacing { get; set; }
        public bool IsExactLineSpacing { get; set; }
        /// <summary>
        /// Extra pixels between lines, added after each line's spaced height both in drawing and in
        /// hit-testing.
        /// </summary>
        public int LineGapPx { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// Pixel width to wrap at. A value of 0 turns wrapping off, and the area then grows to fit
        /// its longest paragraph.
        /// </summary>
        public int WrapWidth { get; set; }
        /// <summary>
        /// Reading rebuilds the text from every glyph, with newlines as line breaks and math as its
        /// expression text, and refreshes the cache. Writing a value that differs from the cache
        /// clears the area and inserts the text in the main style; an empty string leaves only the
        /// terminator.
        /// </summary>
        public string PlainText
        {
            get
            {
                _PlainText = ToString(0, Glyphs.Count - 1);
                return _PlainText;
            }
            set
            {
                if (value != _PlainText)
                {
                    GlobalEnvironment.LogInfo(@"> PlainText");
                    Clear();
                    if (value != string.Empty)
                    {
                        InsertPlainText(value);
                    }
                    _PlainText = value;
                }
            }
        }
        /// <summary>
        /// Changing the language reinitializes spell checking and notifies "Language". The language
        /// also decides which worksheet metadata the built-in fields read.
        /// </summary>
        public string CurrentLanguage
        {
            get { return _CurrentLanguage; }
            set
            {
                if (value != _CurrentLanguage)
                {
                    _CurrentLanguage = value;
                    InitSpellCheck();
                    UpdateSpellCheck();
                    OnWriterAreaChanged("Language");
                }
            }
        }

        /// <summary>
        /// Tab stop spacing in points. Layout converts it to pixels and moves each tab to the next
        /// multiple of that width.
        /// </summary>
        public float TabWidth = 36;

        /// <summary>
        /// Builds an empty area with default layout and then applies the global custom style.
        /// FontTypes and Colors are created before Init and Clear because Clear trims Colors to
        /// three entries and keeps FontTypes[0].
        /// </summary>
        public WriterArea(SessionProfile sessionProfile)
        {
            GlobalEnvironment.LogInfo(@"> WriterArea()");
            SessionProfile = sessionProfile;

            PaddingTop = 0;
            PaddingLeft = 2;
            PaddingBottom = 0;
            PaddingRight = 2;

            WrapWidth = 0;

            FontTypes = new List<FontType>();
            FontTypes.Add(new FontType(new Font("Arial", 10, FontStyle.Regular)));
            BackColor = Color.Transparent;
            SelectColor = Color.FromArgb(70, 51, 153, 255);

            Colors = new List<Color>();
            Colors.Add(Color.Black);                  // 0
            Colors.Add(Color.Transparent);            // 1
            Colors.Add(Color.DarkBlue);               // 2

            Alignments = StyleType.LeftAlignment;
            Indent = 0;

            DisabledStyles = StyleType.None;
            DisableOuterClicks = false;
            DisableSpellCheck = false;

            LineSpacing = 1.15f;
            IsExactLineSpacing = false;
            LineGapPx = 0;

            Multiline = true;
            RotateFlip = RotateFlipType.RotateNoneFlipNone;
            ReadOnly = false;

            // Init must run before Clear because it sets up the timers and the field dictionary.
            // Clear then creates the glyph list with its terminator, and UpdateParagraphs builds
            // the first paragraph, line and size, which SettingsFromXml needs when it restyles the
            // empty area.
            Init();
            Clear();
            UpdateParagraphs();

            SettingsFromXml();
        }
        /// <summary>
        /// Copy constructor. Layout settings are copied directly, then the content is rebuilt by
        /// serializing the source with ToHTML and parsing the result back. The copy therefore gets
        /// its own glyphs, math regions, font table and color table instead of sharing the
        /// source's.
        /// </summary>
        public WriterArea(WriterArea region)
        {
            GlobalEnvironment.LogInfo(@"> WriterArea(clone)");
            SessionProfile = region.SessionProfile;
            PaddingTop = region.PaddingTop;
            PaddingLeft = region.PaddingLeft;
            PaddingBottom = region.PaddingBottom;
            PaddingRight = region.PaddingRight;

            WrapWidth = region.WrapWidth;

            FontTypes = new List<FontType>();
            // Only the main font and the three fixed colors are copied here; the parse in
            // SetWriterData adds any further fonts and colors the content uses.
            for (int i = 0; i < 1; i++)
            {
                FontTypes.Add(region.FontTypes[i].Clone());
            }
            BackColor = region.BackColor;
            SelectColor = region.SelectColor;

            Colors = new List<Color>();
            for (int i = 0; i < 3; i++)
            {
                Colors.Add(region.Colors[i]);
            }

            Alignments = region.Alignments;
            Indent = (int)region.Indent;

            DisabledStyles = region.DisabledStyles;
            DisableOuterClicks = region.DisableOuterClicks;

            LineSpacing = region.LineSpacing;
            IsExactLineSpacing = region.IsExactLineSpacing;
            LineGapPx = region.LineGapPx;

            Multiline = region.Multiline;
            RotateFlip = region.RotateFlip;
            ReadOnly = region.ReadOnly;

            FileName = region.FileName;

            Init();

            SetWriterData(region.ToHTML());
        }

        public WriterArea Clone()
        {
            return new WriterArea(this);
        }

        /// <summary>
        /// Resets interaction state and creates the field dictionary and both timers; both
        /// constructors call it.
        /// </summary>
        void Init()
        {
            FieldDictionary = new FieldDictionary(); 
            // Each built-in field reads the current worksheet info when its value is requested,
            // not when it is registered, so edited metadata shows up on the next field update. The
            // format argument is ignored.
            FieldDictionary.AddEntry(new FieldDictionaryEntry("Worksheet Info", "author", new string[0], false, delegate(string format) { return GetWorksheetInfo().Author; }));
            FieldDictionary.AddEntry(new FieldDictionaryEntry("Worksheet Info", "company", new string[0], false, delegate(string format) { return GetWorksheetInfo().Company; }));
            FieldDictionary.AddEntry(new FieldDictionaryEntry("Worksheet Info", "description", new string[0], false, delegate(string format) { return GetWorksheetInfo().Description; }));
            FieldDictionary.AddEntry(new FieldDictionaryEntry("Worksheet Info", "keywords", new string[0], false, delegate(string format) { return GetWorksheetInfo().Keywords; }));
            FieldDictionary.AddEntry(new FieldDictionaryEntry("Worksheet Info", "title", new string[0], false, delegate(string format) { return GetWorksheetInfo().Title; }));

            // Goes through OnFocusChanged while unfocused, which only stores false. That path
            // touches no timer, which matters because the timers are created below.
            Focused = false;

            CaretIndex = 0;
            CaretLine = 0;
            CaretHasCustomStyle = false;
            CopyFormat = false;
            HideCaret = false;
            HideSelection = false;
            HoverTarget = -1;
            SizeChanged = false;
            GreekWriting = false;

            // Without a synchronizing object, System.Timers.Timer raises Elapsed on a thread-pool
            // thread. The handlers either stop the timer or flip the blink flag and notify.
            DoubleClick = new Timer();
            DoubleClick.Interval = 300;
            DoubleClick.Elapsed += new ElapsedEventHandler(DoubleClickElapsed);

            CaretBlink = new Timer();
            CaretBlink.Interval = 600;
            CaretBlinkVisible = true;
            CaretBlink.Elapsed += new ElapsedEventHandler(BlinkElapsed);
        }
        ~WriterArea()
        {
            Dispose();
        }
        /// <summary>
        /// Disposes every font in the table and both timers; glyph objects such as math regions are
        /// not touched here.
        /// </summary>
        public void Dispose()
        {
            foreach (FontType font in FontTypes)
            {
                font.Dispose();
            }
            DoubleClick.Dispose();
            CaretBlink.Dispose();
        }

        /// <summary>
        /// Paints the area at its Location inside the clip rectangle. While unfocused, the caret is
        /// hidden, hover is reset to -2 and format painting ends.
        /// </summary>
        public void OnPaint(PaintEventOptions e)
        {
            if (!Focused)
            {
                HideCaret = true;
                HoverTarget = -2;
                CopyFormat = false;
            }

            float X = e.ClipRectangle.X + Location.X;
            float Y = e.ClipRectangle.Y + Location.Y;

            // Rotation applies only while unfocused. The area is drawn unrotated into an opaque
            // bitmap, the background color is made transparent again, and the bitmap is rotated
            // and drawn. A transparent BackColor is painted as white first so MakeTransparent has
            // a concrete color to remove.
            if (RotateFlip != RotateFlipType.RotateNoneFlipNone && !Focused)
            {

                Bitmap bmp = new Bitmap(BaseSize.Width, BaseSize.Height);
                Color bg = (BackColor == Color.Transparent ? Color.White : BackColor);

                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(bg);
                    Draw(g, 0, 0);
                }
                bmp.MakeTransparent(bg);
                bmp.RotateFlip(RotateFlip);

                e.Graphics.DrawImage(global::SMath.Drawing.Graphics.Specifics.BitmapFromNativeImage<Bitmap>(bmp), X, Y);
                bmp.Dispose();
            }
            else
            {
                // Unrotated drawing goes straight to the unwrapped native graphics object.
                Draw(e.Graphics.Unwrap<Graphics>(), X, Y);
            }
        }
        /// <summary>
        /// Handles commands from the host. Named commands are SELECTALL, HOME, END, LEFT, RIGHT,
        /// SLEFT, SRIGHT, CLEFT, CRIGHT, DELETE and TAB, plus "\b" and Shift with Enter; any other
        /// string is typed text. Each edit changes Glyphs, reflows the affected paragraphs with the
        /// right glyph shift, and notifies with a name that says what changed.
        /// </summary>
        public void OnCommandSend(string value)
        {
            GlobalEnvironment.LogInfo(@"> OnCommandSend");
            string propertyName = "CommandSent";

            if (value.Equals("SELECTALL"))
            {
                SelectAll();
            }

            else if (value.Equals("HOME"))
            {
                HideCaret = false;
                // Moves to the first glyph of the caret's display line; with wrapping this is the
                // start of the wrapped line, not of the paragraph.
                MoveCaretToIndex(Lines[CaretLine].FirstGlyph);
                SelectNone();
            }

            else if (value.Equals("END"))
            {
                HideCaret = false;
                MoveCaretToIndex(Lines[CaretLine].LastGlyph);
                SelectNone();
            }

            else if (value.Equals("SLEFT"))
            {
                // Shift+Left moves one end of the selection one glyph left while the pivot stays
                // put. If the pivot is the end, the selection grows leftwards by moving its start;
                // otherwise the end moves back toward the pivot. Example: caret 5 with no
                // selection gives 5..5 from InitSelection, then start 4, and another press gives
                // 3..5. With pivot 5 and selection 5..8, the end becomes 7.
                if (SelectionLength == 0)
                {
                    InitSelection();
                }
                if (SelectionPivot == SelectionEnd)
                {
                    SelectionStart = (CaretIndex > 0 ? CaretIndex - 1 : 0);
                }
                else
                {
                    SelectionEnd = (CaretIndex > 0 ? CaretIndex - 1 : 0);
                }
                SelectionLength = SelectionEnd - SelectionStart;
                // MoveCaretToIndex clamps its argument, so at position 0 the caret stays at 0; the
                // selection start was clamped the same way above.
                MoveCaretToIndex(CaretIndex - 1);
            }

            else if (value.Equals("SRIGHT"))
            {
                // Mirror of Shift+Left. With the pivot at the start the end grows; otherwise the
                // start moves right toward the pivot. Both ends are capped at the terminator
                // position Count - 1.
                if (SelectionLength == 0)
                {
                    InitSelection();
                }
                if (SelectionPivot == SelectionStart)
                {
                    SelectionEnd = (CaretIndex < Glyphs.Count - 1 ? CaretIndex + 1 : Glyphs.Count - 1);
                }
                else
                {
                    SelectionStart = (CaretIndex < Glyphs.Count - 1 ? CaretIndex + 1 : Glyphs.Count - 1);
                }
                SelectionLength = SelectionEnd - SelectionStart;
                MoveCaretToIndex(CaretIndex + 1);
            }

            else if (value.Equals("CLEFT"))
            {
                // Ctrl+Left drops the selection and walks back from the glyph before the caret to
                // the start of the current or previous word.
                SelectNone();
                int i = CaretIndex - 1;
                for (; i > 0; i--)
                {
                    bool letterOrDigit = Char.IsLetterOrDigit(Glyphs[i].Text[0]);
                    bool previousLetterOrDigit = Char.IsLetterOrDigit(Glyphs[i - 1].Text[0]);
                    // Stops at a word start: at a newline boundary, at a letter or digit that
                    // follows whitespace or any non-alphanumeric glyph, or at punctuation right
                    // after a letter or digit. Example in "foo bar" with caret 7: i runs 6, 5, 4
                    // and stops at 4 ("b" after a space), so the caret lands before "bar". The
                    // loop never tests i = 0 and ends there when it finds no stop.
                    if (Glyphs[i].IsNewLine || Glyphs[i - 1].IsNewLine || Glyphs[i - 1].IsWhiteSpace && letterOrDigit || !previousLetterOrDigit && letterOrDigit || previousLetterOrDigit && !letterOrDigit && !Glyphs[i].IsWhiteSpace)
                    {
                        break;
                    }
                }
                MoveCaretToIndex(i);
            }

            else if (value.Equals("CRIGHT"))
            {
                // Ctrl+Right uses the same word-start test going forward, ending at the next word
                // start or at the terminator. Example in "foo bar" with caret 0: i runs 1, 2, 3 (a
                // space after a letter is not a stop) and stops at 4.
                SelectNone();
                int i = CaretIndex;
                for (; i < Glyphs.Count - 1; )
                {
                    i++;
                    bool letterOrDigit = Char.IsLetterOrDigit(Glyphs[i].Text[0]);
                    bool previousLetterOrDigit = Char.IsLetterOrDigit(Glyphs[i - 1].Text[0]);
                    if (Glyphs[i].IsNewLine || Glyphs[i - 1].IsNewLine || Glyphs[i - 1].IsWhiteSpace && letterOrDigit || !previousLetterOrDigit && letterOrDigit || previousLetterOrDigit && !letterOrDigit && !Glyphs[i].IsWhiteSpace)
                    {
                        break;
                    }
                }
                MoveCaretToIndex(i);
            }

            else
            {
                // The remaining commands either move the caret (LEFT, RIGHT) or edit text; when a
                // selection exists, the edit replaces the selected glyphs.
                HideCaret = false;
                if (SelectionLength != 0)
                {
                    if (value.Equals("LEFT"))
                    {
                        // Left or Right with a selection collapses it to its start or its end
                        // instead of moving one glyph.
                        MoveCaretToIndex(SelectionStart);
                        SelectNone();
                    }
                    else if (value.Equals("RIGHT"))
                    {
                        MoveCaretToIndex(SelectionEnd);
                        SelectNone();
                    }
                    else
                    {
                        // A read-only area still allows the navigation handled above but ignores
                        // every edit.
                        if (ReadOnly)
                        {
                            return;
                        }
                        // Paragraph indices are read from the glyphs' Line values before the list
                        // changes. After a removal or insertion those values are stale until
                        // UpdateParagraphs runs UpdateLines.
                        int oldParagraphStart = Lines[Glyphs[SelectionStart].Line].Parent;
                        int oldParagraphEnd = Lines[Glyphs[SelectionEnd].Line].Parent;
                        int oldGlyphsCount = SelectionLength;

                        if (value.Equals("\b") || value.Equals("DELETE"))
                        {
                            // Removing the range shifts every later paragraph by -SelectionLength.
                            // UpdateParagraphs rebuilds the first through the last touched
                            // paragraph, and they become one paragraph when the range spanned
                            // newlines.
                            Glyphs.RemoveRange(SelectionStart, SelectionLength);
                            CaretIndex = SelectionStart;
                            SelectNone();
                            UpdateParagraphs(oldParagraphStart, oldParagraphEnd, -oldGlyphsCount);
                            UpdateSpellCheck(oldParagraphStart, oldParagraphStart);
                            propertyName = "Text";
                        }
                        else if (Control.ModifierKeys == Keys.Shift && (value.Equals("\r") || value.Equals("ENTER")))
                        {
                            if (Multiline)
                            {
                                Glyphs.RemoveRange(SelectionStart, SelectionLength);
                                // The new newline takes the caret prototype's style, so the new
                                // line starts at the caret's height. The net glyph shift is 1
                                // minus the removed count; replacing 4 glyphs gives -3.
                                Glyphs.Insert(SelectionStart, new Glyph("\n", CaretPrototype));
                                CaretIndex = SelectionStart + 1;
                                SelectNone();
                                UpdateParagraphs(oldParagraphStart, oldParagraphEnd, 1 - oldGlyphsCount);
                                UpdateSpellCheck(oldParagraphStart, oldParagraphStart);
                                propertyName = "Text";
                            }
                        }
                        else if (value.Equals("TAB"))
                        {
                            Glyphs.RemoveRange(SelectionStart, SelectionLength);
                            // Replacing the selection with a tab uses the same shift rule.
                            // UpdateParagraphs later sets the tab's width from the tab stops.
                            Glyphs.Insert(SelectionStart, new Glyph("\t", CaretPrototype));
                            CaretIndex = SelectionStart + 1;
                            SelectNone();
                            UpdateParagraphs(oldParagraphStart, oldParagraphEnd, 1 - oldGlyphsCount);
                            UpdateSpellCheck(oldParagraphStart, oldParagraphStart);
                            propertyName = "Text";
                        }
                        else
                        {
                            // In Greek mode, which Ctrl+G toggles when there is no word or
                            // selection, a single typed character found in
                            // GlobalEnvironment.GreekSwapMap is replaced by its mapped character
                            // before insertion.
                            if (GreekWriting && value.Length == 1 && GlobalEnvironment.GreekSwapMap.ContainsKey(value[0]))
                            {
                                value = GlobalEnvironment.GreekSwapMap[value[0]].ToString();
                            }
                            // InsertPlainText goes through InsertGlyphs, which removes the
                            // selection and reflows, so no separate removal or UpdateParagraphs
                            // call is needed here. A bare "\r" becomes a newline glyph there when
                            // Multiline is on.
                            InsertPlainText(value);
                            // UpdateSpellCheck is called for the paragraph right away when a glyph
                            // beside the caret is marked as failed, when a letter is typed
                            // directly before another letter, or when a non-letter follows a
                            // letter. Otherwise only the caret position is stored for later.
                            if (GlobalEnvironment.SpellCheck && !DisableSpellCheck)
                            {
                                if (Glyphs[CaretIndex].SpellCheckFailed || Glyphs[CaretIndex - 1].SpellCheckFailed ||
                                   (CaretIndex < Glyphs.Count - 1 && value.Length == 1 && Char.IsLetterOrDigit(value[0]) && Glyphs[CaretIndex].Object == null && Char.IsLetterOrDigit(Glyphs[CaretIndex].Text[0])) ||
                                   (CaretIndex > 1 && value.Length == 1 && Glyphs[CaretIndex - 2].Object == null && Char.IsLetterOrDigit(Glyphs[CaretIndex - 2].Text[0]) && !Char.IsLetterOrDigit(value[0])))
                                {
                                    UpdateSpellCheck(oldParagraphStart, oldParagraphStart);
                                }
                                else
                                {
                                    _SpellCheckPlaceholder = CaretIndex;
                                }
                            }
                            // Typing returns here and skips the CaretLine refresh and the flush at
                            // the end, because InsertGlyphs already placed the caret.
                            OnWriterAreaChanged("Text");
                            return;
                        }
                        // Glyph.Line values are valid again after the reflow, so CaretLine can be
                        // read from the caret glyph.
                        CaretLine = Glyphs[CaretIndex].Line;
                    }
                }
                else
                {
                    if (value.Equals("LEFT"))
                    {
                        // Plain Left and Right change CaretIndex directly and clamp it to 0..Count
                        // - 1; CaretLine and the prototype are refreshed further down.
                        CaretIndex--;
                        if (CaretIndex < 1)
                        {
                            CaretIndex = 0;
                        }
                        propertyName = "arrows";
                    }
                    else if (value.Equals("RIGHT"))
                    {
                        CaretIndex++;
                        if (CaretIndex >= Glyphs.Count - 1)
                        {
                            CaretIndex = Glyphs.Count - 1;
                        }
                        propertyName = "arrows";
                    }
                    else
                    {
                        if (ReadOnly)
                        {
                            return;
                        }
                        // With no selection the edit touches the caret's paragraph, possibly
                        // merged with a neighbour. Both indices are captured before the list
                        // changes.
                        int oldParagraph = Lines[Glyphs[CaretIndex].Line].Parent;
                        int oldNextParagraph = oldParagraph;

                        if (value.Equals("\b"))
                        {
                            // Backspace at position 0 has nothing to remove.
                            if (CaretIndex == 0)
                            {
                                return;
                            }
                            int operationIndex = CaretIndex - 1;
                            // Deleting a newline joins this paragraph to the previous one, so the
                            // rebuilt range starts one paragraph earlier. Example: with the caret
                            // at the start of paragraph 3, paragraphs 2 and 3 are rebuilt as one
                            // and later paragraphs shift back by one glyph.
                            if (Glyphs[operationIndex].IsNewLine)
                            {
                                Glyphs.RemoveAt(operationIndex);
                                CaretIndex--;
                                UpdateParagraphs(oldParagraph - 1, oldNextParagraph, -1);
                            }
                            else if (CaretIndex == Glyphs.Count - 1 || Glyphs[operationIndex].IsMath || Glyphs[operationIndex].IsField || Glyphs[operationIndex].Text.Length < 2)
                            {
                                // Whole-glyph removal applies at the end of the text, to math and
                                // field objects, and to glyphs holding a single character.
                                Glyphs.RemoveAt(operationIndex);
                                CaretIndex--;
                                UpdateParagraphs(oldParagraph, oldNextParagraph, -1);
                            }
                            else
                            {
                                // A glyph holding several characters, such as a base letter with a
                                // combining mark, loses only its last character. The glyph count
                                // and paragraph bounds stay the same, so the shift is 0.
                                Glyphs[operationIndex].Text = Glyphs[operationIndex].Text.Substring(0, Glyphs[operationIndex].Text.Length - 1);
                                UpdateParagraphs(oldParagraph, oldNextParagraph, 0);
                            }
                            UpdateSpellCheck(GetParagraphIndex(CaretIndex), GetParagraphIndex(CaretIndex));
                            propertyName = "Text";
                        }
                        else if (value.Equals("DELETE"))
                        {
                            // Delete at the terminator has nothing after it to remove.
                            if (CaretIndex == Glyphs.Count - 1)
                            {
                                return;
                            }
                            // Deleting a newline pulls the next paragraph into this one, so the
                            // rebuilt range covers both.
                            if (Glyphs[CaretIndex].IsNewLine)
                            {
                                oldNextParagraph++;
                            }
                            Glyphs.RemoveAt(CaretIndex);
                            UpdateParagraphs(oldParagraph, oldNextParagraph, -1);
                            UpdateSpellCheck(oldParagraph, oldParagraph);
                            propertyName = "Text";
                        }
                        else if (Control.ModifierKeys == Keys.Shift && (value.Equals("\r") || value.Equals("ENTER")))
                        {
                            if (Multiline)
                            {
                                // Shift+Enter splits the paragraph. One glyph is inserted, so the
                                // shift is +1, and UpdateParagraphs ends the old paragraph at the
                                // new newline and starts a new one after it.
                                Glyphs.Insert(CaretIndex, new Glyph("\n", CaretPrototype));
                                CaretIndex++;
                                UpdateParagraphs(oldParagraph, oldNextParagraph, 1);
                                UpdateSpellCheck(oldParagraph, oldParagraph + 1);
                                propertyName = "Text";
                            }
                        }
                        else if (value.Equals("TAB"))
                        {
                            Glyphs.Insert(CaretIndex, new Glyph("\t", CaretPrototype));
                            CaretIndex++;
                            UpdateParagraphs(oldParagraph, oldNextParagraph, 1);
                            UpdateSpellCheck(oldParagraph, oldNextParagraph);
                            propertyName = "Text";
                        }
                        else
                        {
                            if (GreekWriting && value.Length == 1 && GlobalEnvironment.GreekSwapMap.ContainsKey(value[0]))
                            {
                                value = GlobalEnvironment.GreekSwapMap[value[0]].ToString();
                            }
                            InsertPlainText(value);
                            if (GlobalEnvironment.SpellCheck && !DisableSpellCheck)
                            {
                                if (Glyphs[CaretIndex].SpellCheckFailed || Glyphs[CaretIndex - 1].SpellCheckFailed ||
                                   (CaretIndex < Glyphs.Count - 1 && value.Length == 1 && Char.IsLetterOrDigit(value[0]) && Glyphs[CaretIndex].Object == null && Char.IsLetterOrDigit(Glyphs[CaretIndex].Text[0])) ||
                                   (CaretIndex > 1 && value.Length == 1 && Glyphs[CaretIndex - 2].Object == null && Char.IsLetterOrDigit(Glyphs[CaretIndex - 2].Text[0]) && !Char.IsLetterOrDigit(value[0])))
                                {
                                    UpdateSpellCheck(oldParagraph, oldNextParagraph);
                                }
                                else
                                {
                                    _SpellCheckPlaceholder = CaretIndex;
                                }
                            }
                            OnWriterAreaChanged("Text");
                            return;
                        }
                    }
                    // Runs after arrows and single-glyph edits. The prototype follows the new
                    // caret position, so the next typed glyph takes its neighbour's style.
                    CaretLine = Glyphs[CaretIndex].Line;
                    UpdatePrototypeStyle();
                }
            }

            // Passes the paragraph of the stored position to UpdateSpellCheck.
            if (_SpellCheckPlaceholder > -1)
            {
                UpdateSpellCheck(GetParagraphIndex(_SpellCheckPlaceholder));
            }
            // propertyName is "CommandSent" for selection and word-move commands, "arrows" for
            // plain arrows and "Text" for edits. OnWriterAreaChanged may still replace it with
            // "Size".
            OnWriterAreaChanged(propertyName);
        }
        /// <summary>
        /// Dispatches formatting and selection hotkeys by modifier combination and key code. Plain
        /// keys only stop the caret blink so the caret stays solid while typing; the text itself
        /// arrives through OnCommandSend.
        /// </summary>
        public void OnKeyDown(KeyEventOptions e)
        {
            // Any modifier marks the key as handled so the host does not also process the chord.
            if (Control.ModifierKeys != Keys.None)
            {
                e.Handled = true;
            }
            bool outputHandled = false;

            if (Control.ModifierKeys == Keys.Control)
            {
                // A read-only area ignores every Ctrl chord, including Ctrl+G and Ctrl+T.
                if (ReadOnly)
                {
                    return;
                }
                if (e.KeyCode == 66 && (DisabledStyles & StyleType.Bold) != StyleType.Bold) // Ctrl + B
                {
                    ChangeStyleType(StyleType.Bold);
                }
                else if (e.KeyCode == 73 && (DisabledStyles & StyleType.Italic) != StyleType.Italic) // Ctrl + I
                {
                    ChangeStyleType(StyleType.Italic);
                }
                else if (e.KeyCode == 85 && (DisabledStyles & StyleType.Underline) != StyleType.Underline) // Ctrl + U
                {
                    ChangeStyleType(StyleType.Underline);
                }
                else if (e.KeyCode == 82 && (DisabledStyles & StyleType.Strikethrough) != StyleType.Strikethrough) // Ctrl + R
                {
                    ChangeStyleType(StyleType.Strikethrough);
                }
                else if (e.KeyCode == 71) // Ctrl + G
                {
                    ChangeGreek();
                }
                else if (e.KeyCode == 84) // Ctrl + T
                {
                    OnCommandSend("TAB");
                }
                else if (e.KeyCode == 17 && HoverTarget > -1) // Ctrl
                {
                    // Pressing Ctrl over a link only asks the host to refresh the cursor;
                    // GetCursor then returns the hand.
                    OnWriterAreaChanged("Cursor");
                }
            }
            else if (Control.ModifierKeys == Keys.Shift)
            {
                if (e.KeyCode == 36) // Shift + Home
                {
                    // Shift+Home selects from the start of the line holding the selection start up
                    // to the pivot. The end is reset to the pivot, so a selection that had grown
                    // to the right of the pivot keeps only its left part.
                    if (SelectionLength == 0)
                    {
                        InitSelection();
                    }
                    SelectionEnd = SelectionPivot;
                    SelectionStart = Lines[Glyphs[SelectionStart].Line].FirstGlyph;
                    SelectionLength = SelectionEnd - SelectionStart;
                    MoveCaretToIndex(SelectionStart);
                    outputHandled = true;
                }
                else if (e.KeyCode == 35) // Shift + End
                {
                    if (SelectionLength == 0)
                    {
                        InitSelection();
                    }
                    SelectionStart = SelectionPivot;
                    // Shift+End selects from the pivot to the last glyph of the line holding the
                    // selection end.
                    SelectionEnd = Lines[Glyphs[SelectionEnd].Line].LastGlyph;
                    SelectionLength = SelectionEnd - SelectionStart;
                    MoveCaretToIndex(SelectionEnd);
                    outputHandled = true;
                }
                else if (e.KeyCode == 38) // Shift + Arrow Up
                {
                    if (SelectionLength == 0)
                    {
                        InitSelection();
                    }
                    SelectionEnd = SelectionPivot;
                    SelectionStart = Lines[Math.Max(Glyphs[SelectionStart].Line - 1, 0)].FirstGlyph;
                    SelectionLength = SelectionEnd - SelectionStart;
                    MoveCaretToIndex(SelectionStart);
                    outputHandled = true;
                }
                else if (e.KeyCode == 40) // Shift + Arrow Down
                {
                    if (SelectionLength == 0)
                    {
                        InitSelection();
                    }
                    SelectionStart = SelectionPivot;
                    // Shift+Down extends the end to the last glyph of the next line, capped at the
                    // last line.
                    SelectionEnd = Lines[Math.Min(Glyphs[SelectionEnd].Line + 1, Lines.Count - 1)].LastGlyph;
                    SelectionLength = SelectionEnd - SelectionStart;
                    MoveCaretToIndex(SelectionEnd);
                    outputHandled = true;
                }
                else if (e.KeyCode == 118) // Shift + F7
                {
                    ToggleSpellCheck();
                    outputHandled = true;
                }
            }
            else if (Control.ModifierKeys == (Keys.Shift | Keys.Control))
            {
                if (ReadOnly)
                {
                    return;
                }
                if (e.KeyCode == 66 && (DisabledStyles & StyleType.Subscript) != StyleType.Subscript) // Ctrl + Shift + B
                {
                    ChangeStyleType(StyleType.Subscript);
                }
                else if (e.KeyCode == 84 && (DisabledStyles & StyleType.Superscript) != StyleType.Superscript) // Ctrl + Shift + T
                {
                    ChangeStyleType(StyleType.Superscript);
                }
                else if (e.KeyCode == 76 && (DisabledStyles & StyleType.LeftAlignment) != StyleType.LeftAlignment) // Ctrl + Shift + L
                {
                    ChangeAlignment(StyleType.LeftAlignment);
                }
                else if (e.KeyCode == 67 && (DisabledStyles & StyleType.CenterAlignment) != StyleType.CenterAlignment) // Ctrl + Shift + C
                {
                    ChangeAlignment(StyleType.CenterAlignment);
                }
                else if (e.KeyCode == 82 && (DisabledStyles & StyleType.RightAlignment) != StyleType.RightAlignment) // Ctrl + Shift + R
                {
                    ChangeAlignment(StyleType.RightAlignment);
                }
                else if (e.KeyCode == 74 && (DisabledStyles & StyleType.JustifyAlignment) != StyleType.JustifyAlignment) // Ctrl + Shift + J
                {
                    ChangeAlignment(StyleType.JustifyAlignment);
                }
                else if (e.KeyCode == 72 && (DisabledStyles & StyleType.Hyperlink) != StyleType.Hyperlink) // Ctrl + Shift + H
                {
                    ChangeHyperlinkDialog();
                }
                else if (e.KeyCode == 77 && (DisabledStyles & StyleType.Math) != StyleType.Math) // Ctrl + Shift + M
                {
                    ChangeMathDialog();
                }
                else if (e.KeyCode == 88 && (DisabledStyles & StyleType.Field) != StyleType.Field) // Ctrl + Shift + X
                {
                    ChangeFieldDialog();
                }
                else if (e.KeyCode == 85) // Ctrl + Shift + U
                {
                    // Clears the formatting of the selection or of the word at the caret, and is
                    // reported as a hotkey change.
                    CleanFormat();
                    outputHandled = true;
                }
                else if (e.KeyCode == 70) // Ctrl + Shift + F
                {
                    // Arms the format painter. The prototype stays frozen until the next mouse up
                    // calls CopyPrototypeFormat.
                    CopyFormat = true;
                }
                else if (e.KeyCode == 73) // Ctrl + Shift + I
                {
                    FormStatistics statisticsForm = new FormStatistics(this);
                    statisticsForm.ShowDialog();
                }
                else if (e.KeyCode == 83 && DisabledStyles != StyleType.All) // Ctrl + Shift + S
                {
                    // The formatting toolbar is a single window created on first use and then
                    // bound to whichever area is focused.
                    if (GlobalEnvironment.Toolbar == null)
                    {
                        GlobalEnvironment.Toolbar = new FormToolbar(this);
                    }
                    if (!GlobalEnvironment.Toolbar.Visible)
                    {
                        GlobalEnvironment.Toolbar.SetWriterArea(this);
                        GlobalEnvironment.Toolbar.Show();
                    }
                    outputHandled = true;
                }
            }
            else if (e.KeyCode == 118) // F7
            {
                SpellCheckDialog();
            }
            else
            {
                // Any plain key stops blinking so the caret is drawn while typing; OnKeyUp starts
                // the blink again.
                CaretBlink.Stop();
                CaretBlinkVisible = true;
            }

            if (outputHandled)
            {
                OnWriterAreaChanged("Hotkeys");
            }
        }
        public void OnKeyUp(KeyEventOptions e)
        {
            // Restarts blinking after a key. Releasing Ctrl also asks for a cursor refresh so the
            // hand cursor over links goes away.
            CaretBlink.Start();
            if (e.KeyCode == 17) // Ctrl
            {
                OnWriterAreaChanged("Cursor");
            }
        }
        /// <summary>
        /// Handles a press: focuses the area or unfocuses it on an outer click, places the caret,
        /// detects double clicks through the DoubleClick timer, and prepares a selection, an object
        /// selection or a text drag for the following moves and the release.
        /// </summary>
        public void OnMouseDown(MouseEventOptions e)
        {
            // Calls UpdateSpellCheck for the paragraph of the stored position before the caret
            // moves away.
            if (_SpellCheckPlaceholder > -1)
            {
                int p = GetParagraphIndex(_SpellCheckPlaceholder);
                UpdateSpellCheck(p, p);
            }
            // With DisableOuterClicks set, a press outside Bounds only unfocuses the area.
            if (DisableOuterClicks && !Bounds.Contains((int)e.Location.X, (int)e.Location.Y))
            {
                Focused = false;
                OnWriterAreaChanged("MouseDown");
            }
            else
            {
                Focused = true;
                MouseDown = true;
                HideCaret = false;
                DragText = false;
                HideSelection = false;
                CaretBlink.Stop();
                CaretBlinkVisible = true;

                // A press at exactly (1, 1) moves the caret to the end of the text and skips the
                // rest of the handling.
                if (e.Location.X == 1 && e.Location.Y == 1)
                {
                    MoveCaretToEnd();
                    return;
                }

                // Pointer coordinates are made relative to the area before hit-testing.
                MoveCaretToPointer((int)(e.Location.X - Location.X), (int)(e.Location.Y - Location.Y));

                // MoveCaretToPointer places the caret at the nearest glyph boundary.
                // GetGlyphFromPointer returns the glyph under the pointer and sets SelectedObject
                // when that glyph is a math or field object whose box contains the point. The
                // previous object index is saved first so a repeated click on the same object can
                // be detected.
                int newIndex = CaretIndex;
                int oldObject = SelectedObject;
                int clickedIndex = GetGlyphFromPointer((int)(e.Location.X - Location.X), (int)(e.Location.Y - Location.Y));
                bool clickedObject = (SelectedObject != -1);

                // If the timer is still enabled, this is the second press of a double click.
                if (DoubleClick.Enabled)
                {
                    if (clickedObject)
                    {
                        HideCaret = true;
                        HideSelection = true;
                        // Double-clicking the same object opens its editor dialog, then places the
                        // caret just after the object and drops the object selection.
                        if (SelectedObject == oldObject)
                        {
                            if (Glyphs[clickedIndex].IsMath)
                            {
                                ChangeMathDialog();
                            }
                            else if (Glyphs[clickedIndex].IsField)
                            {
                                ChangeFieldDialog();
                            }
                            SelectNone();
                            CaretIndex = clickedIndex + 1;
                            CaretLine = Glyphs[CaretIndex].Line;
                            SelectedObject = -1;
                            HideCaret = false;
                            MouseDown = false;
                        }
                        else
                        {
                            // A second press on a different object counts as a first click on it
                            // and re-arms the window.
                            DoubleClick.Enabled = true;
                        }
                        OnWriterAreaChanged("DoubleClickSelect");
                    }
                    else if (Glyphs.Count > 1)
                    {
                        // A double click on text selects the word, tab or whitespace run under the
                        // caret.
                        DoubleClickSelect();
                    }
                }
                else
                {
                    // A first press arms the double-click window.
                    DoubleClick.Enabled = true;

                    if (clickedObject)
                    {
                        DragText = true;
                        HideCaret = true;
                        // A click on an object selects only that glyph and starts a possible drag;
                        // the hidden selection is drawn as the object's dotted frame. The existing
                        // selection is kept instead when the object lies inside it and was not the
                        // object selected before, and the whole selection is then dragged.
                        if (SelectionLength == 0 || oldObject == SelectedObject || clickedIndex < SelectionStart || clickedIndex >= SelectionEnd)
                        {
                            SelectionStart = clickedIndex;
                            SelectionEnd = clickedIndex + 1;
                            CaretIndex = SelectionEnd;
                            SelectionLength = 1;
                            HideSelection = true;
                            UpdatePrototypeStyle();
                        }
                    }
                    else
                    {
                        if (oldObject != -1)
                        {
                            SelectNone();
                        }
                        // When the hover state was reset to -2, a click on plain text in a focused
                        // area records that glyph's link index as the hover target. OnFocusChanged
                        // opens it when focus leaves while Ctrl is held.
                        if (_Focused && Glyphs[clickedIndex].Object == null && HoverTarget == -2 && Hyperlinks.Count > 0 &&
                            clickedIndex != Lines[Glyphs[clickedIndex].Line].LastGlyph)
                        {
                            HoverTarget = Glyphs[clickedIndex].LinkIndex;
                        }
                        // A press inside the current selection starts a text drag; anywhere else,
                        // a new empty selection anchored at the caret begins.
                        if (SelectionLength != 0 && newIndex >= SelectionStart && newIndex <= SelectionEnd)
                        {
                            DragText = true;
                        }
                        else
                        {
                            InitSelection();
                        }
                    }
                    OnWriterAreaChanged("MouseDown");
                }
            }
        }
        /// <summary>
        /// Ends a press. It applies the format painter if armed, or finishes a text drag by moving
        /// the selected glyphs to the caret position. The caret blink always restarts.
        /// </summary>
        public void OnMouseUp(MouseEventOptions e)
        {
            MouseDown = false;
            if (CopyFormat)
            {
                CopyPrototypeFormat();
            }
            else if (DragText)
            {
                DragText = false;
                // Drop before the selection: the range is removed first and then inserted at
                // CaretIndex, which is unaffected because it lies before the removed range.
                // Example: selection [6, 9) with caret 2 moves the glyphs to [2, 5), selects them
                // and puts the caret after them.
                if (CaretIndex < SelectionStart)
                {
                    // Paragraph indices are read before the move, from the drop point to the
                    // selection end.
                    int firstParagraph = GetParagraphIndex(CaretIndex);
                    int lastParagraph = GetParagraphIndex(SelectionEnd);

                    List<Glyph> range = Glyphs.GetRange(SelectionStart, SelectionLength);
                    Glyphs.RemoveRange(SelectionStart, SelectionLength);
                    Glyphs.InsertRange(CaretIndex, range);

                    UpdateParagraphs(firstParagraph, lastParagraph, 0);
                    UpdateSpellCheck(firstParagraph, lastParagraph);
                    SelectionEnd = CaretIndex + SelectionLength;
                    SelectionStart = CaretIndex;
                    SelectionPivot = SelectionEnd;
                    CaretIndex = SelectionEnd;
                    CaretLine = Glyphs[CaretIndex].Line;
                    HideCaret = true;
                }
                else if (CaretIndex > SelectionEnd)
                {
                    // Drop after the selection: the copy is inserted at the caret first, while
                    // CaretIndex is still valid, and the original range is removed afterwards,
                    // which shifts the copy left by SelectionLength. Example: selection [2, 5)
                    // with caret 10 ends up at [7, 10), since SelectionStart becomes 10 + 2 - 5.
                    int firstParagraph = GetParagraphIndex(SelectionStart);
                    int lastParagraph = GetParagraphIndex(CaretIndex);

                    List<Glyph> range = Glyphs.GetRange(SelectionStart, SelectionLength);
                    Glyphs.InsertRange(CaretIndex, range);
                    Glyphs.RemoveRange(SelectionStart, SelectionLength);

                    UpdateParagraphs(firstParagraph, lastParagraph, 0);
                    UpdateSpellCheck(firstParagraph, lastParagraph);
                    SelectionStart = CaretIndex + SelectionStart - SelectionEnd;
                    SelectionEnd = CaretIndex;
                    SelectionPivot = SelectionEnd;
                    CaretIndex = SelectionEnd;
                    CaretLine = Glyphs[CaretIndex].Line;
                    HideCaret = true;
                }
                else
                {
                    // A drop inside the selection acts as a plain click: the selection is dropped
                    // and the caret shown.
                    SelectNone();
                    HideCaret = false;
                }
                // A moved object stays selected at its new index, which is the glyph just before
                // the caret. A click on an object that was not moved shows the object frame again.
                if (SelectedObject > -1)
                {
                    if (HideCaret)
                    {
                        SelectedObject = CaretIndex - 1;
                    }
                    else
                    {
                        HideCaret = true;
                        HideSelection = true;
                        SelectionStart = SelectedObject;
                        SelectionEnd = SelectedObject + 1;
                        SelectionLength = 1;
                    }
                }
                OnWriterAreaChanged("MouseUp");
            }
            CaretBlink.Start();
        }
        /// <summary>
        /// While the button is down, the caret follows the pointer and, unless text is being
        /// dragged, the selection spans the pivot and the caret. While the button is up, only the
        /// hyperlink under the pointer is tracked.
        /// </summary>
        public void OnMouseMove(MouseEventOptions e)
        {
            if (MouseDown)
            {
                MoveCaretToPointer((int)e.Location.X - Location.X, (int)e.Location.Y - Location.Y);
                if (!DragText)
                {
                    // The selection always runs from the smaller to the larger of pivot and caret.
                    // Example: pivot 8 and caret 3 give [3, 8) with length 5.
                    int d = CaretIndex - SelectionPivot;
                    if (d < 0)
                    {
                        SelectionStart = CaretIndex;
                        SelectionEnd = SelectionPivot;
                        SelectionLength = -d;
                    }
                    else
                    {
                        SelectionStart = SelectionPivot;
                        SelectionEnd = CaretIndex;
                        SelectionLength = d;
                    }
                }
                HoverTarget = -1;
                OnWriterAreaChanged("MouseMove");
            }
            else if (Hyperlinks.Count > 0 && SelectedObject == -1)
            {
                // The target is -2 outside the bounds, -1 over an object or a line's end glyph,
                // and otherwise the glyph's link index. A change is reported so the host can
                // redraw the hover color.
                int paintTarget = -2;
                if (Bounds.Contains((int)e.Location.X, (int)e.Location.Y))
                {
                    int ind = GetGlyphFromPointer((int)e.Location.X - Location.X, (int)e.Location.Y - Location.Y);
                    paintTarget = (Glyphs[ind].Object != null || ind == Lines[Glyphs[ind].Line].LastGlyph ? -1 : Glyphs[ind].LinkIndex);
                }
                if (paintTarget != HoverTarget)
                {
                    HoverTarget = paintTarget;
                    OnWriterAreaChanged("TargetChanged");
                }                
            }
        }
        /// <summary>
        /// Copies the selection to the system clipboard in several formats: Unicode text, the
        /// area's own WriterData markup that Paste reads back, and either MathML plus an image when
        /// a math object is selected or an HTML clipboard fragment otherwise. Returns false when
        /// nothing is selected.
        /// </summary>
        public bool Copy(IClipboardManager clipboard)
        {
            if (SelectionLength != 0)
            {
                DataObject dataObject = new DataObject();
                string selection = GetSelection();
                dataObject.SetData(DataFormats.UnicodeText, selection);
                dataObject.SetText(selection);

                // externalUse embeds math regions as images, as temp files or base64 depending on
                // the global setting. Paste ignores the image and rebuilds math from the alt text
                // and the data-style attribute.
                string htmlWriterData = ToHTML(SelectionStart, SelectionEnd, true);
                dataObject.SetData("SMath.WriterData", false, htmlWriterData);

                if (SelectedObject > -1 && Glyphs[SelectedObject].IsMath)
                {
                    MathRegion math = (Glyphs[SelectedObject].Object as MathRegion);
                    StringBuilder sb = new StringBuilder();
                    // The leading "#" reserves the first UTF-16 character. Its two bytes are
                    // overwritten below with the byte-order mark, since Encoding.Unicode.GetBytes
                    // writes none.
                    sb.Append("#");
                    sb.AppendLine(@"<?xml version=""1.0"" encoding=""utf-16""?>");
                    sb.AppendLine(@"<math xmlns=""http://www.w3.org/1998/Math/MathML"">");
                    sb.AppendLine(string.Format(@"<!-- {0} -->", math.ToString()));
                    sb.AppendLine(MathML.ToMathML(math.Terms));
                    sb.Append(@"</math>");
                    byte[] data = Encoding.Unicode.GetBytes(sb.ToString());
                    data[0] = 0xFF; data[1] = 0xFE; // BOM
                    MemoryStream mathStream = new MemoryStream(data);
                    // The same stream object is registered under both MathML format names.
                    dataObject.SetData("MathML", mathStream);
                    dataObject.SetData("MathML Presentation", mathStream);

                    dataObject.SetImage(math.DrawToBitmap().Unwrap<Bitmap>());
                }
                else
                {
                    Encoding u8Encoding = Encoding.UTF8;
                    // The HTML clipboard format starts with a header of byte offsets into the
                    // UTF-8 payload. The offsets are zero-padded to six digits, so formatting the
                    // header with zeros gives its final byte length, 89, before the real values
                    // are known.
                    string genericHeader = "Version:0.9\r\nStartHTML:{0:000000}\r\nEndHTML:{1:000000}\r\nStartFragment:{2:000000}\r\nEndFragment:{3:000000}\r\n";
                    string dataHeader = String.Format(genericHeader, 0, 0, 0, 0);
                    string dataPrefix = "<!DOCTYPE html>\r\n<html>\r\n" +
                        "<head>\r\n" +
                        "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + u8Encoding.WebName + "\">\r\n" +
                        "<title>WriterData</title>\r\n" +
                        "<meta name=\"generator\" content=\"WriterManager\">" +
                        "</head>\r\n<body>\r\n<!--StartFragment-->";
                    string dataPostfix = "<!--EndFragment-->\r\n</body>\r\n</html>\r\n";
                    int hSize = u8Encoding.GetByteCount(dataHeader);
                    int prefixSize = u8Encoding.GetByteCount(dataPrefix);
                    int htmlSize = u8Encoding.GetByteCount(htmlWriterData);
                    int postfixSize = u8Encoding.GetByteCount(dataPostfix);
                    // Offsets are byte positions in the UTF-8 text. StartHTML follows the header,
                    // StartFragment follows the prefix, EndFragment follows the markup and EndHTML
                    // is the end. Example: header 89, prefix 200, markup 50 and postfix 40 give
                    // StartHTML 89, EndHTML 379, StartFragment 289 and EndFragment 339.
                    string htmlFragment = String.Format(genericHeader, 
                            hSize, 
                            hSize + prefixSize + htmlSize + postfixSize, 
                            hSize + prefixSize, 
                            hSize + prefixSize + htmlSize)
                        + dataPrefix + htmlWriterData + dataPostfix;
                    byte[] utf8 = u8Encoding.GetBytes(htmlFragment);
                    dataObject.SetData(DataFormats.Html, new MemoryStream(utf8));
                }

                // The second argument asks the clipboard to keep the data after the application
                // exits.
                Clipboard.SetDataObject(dataObject, true);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Inserts clipboard content at the caret, replacing any selection. The area's own markup
        /// is preferred, but only when no style is disabled; otherwise Unicode text is used, then
        /// ANSI text. Returns false when the area is read-only or nothing usable is found.
        /// </summary>
        public bool Paste(IClipboardManager clipboard)
        {
            if (ReadOnly)
            {
                return false;
            }
            if (DisabledStyles == StyleType.None && clipboard.Contains("SMath.WriterData"))
            {
                // Parsed markup is inserted as styled glyphs; parsing may add fonts, colors and
                // hyperlinks to this area's tables.
                if (Clipboard.GetData("SMath.WriterData") is string html)
                {
                    InsertGlyphs(FromWriterDataToGlyphs(html));
                    SelectNone();
                    OnWriterAreaChanged("Text");
                    return true;
                }
            }
            else if (clipboard.Contains(DataFormats.UnicodeText))
            {
                if (clipboard.GetData(DataFormats.UnicodeText) is string text)
                {
                    // Plain text takes the caret prototype's style through InsertText.
                    InsertText(text);
                    return true;
                }
            }
            else if (clipboard.Contains(DataFormats.Text))
            {
                if (clipboard.GetData(DataFormats.Text) is string text)
                {
                    InsertText(text);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Loads content from a file element whose content is a CDATA section of WriterData markup.
        /// When the reader is on the element start, it is first moved to the content.
        /// </summary>
        public void FromXml(XmlReader reader, FileParsingContext parsingContext)
        {
            GlobalEnvironment.LogInfo(@"> FromXML");
            if (reader.NodeType == XmlNodeType.Element)
            {
                reader.Read();
            }
            if (reader.NodeType == XmlNodeType.CDATA)
            {
                SetWriterData(reader.Value);
            }
        }
        /// <summary>
        /// Writes the whole content as WriterData markup inside CDATA, the form FromXml reads.
        /// </summary>
        public void ToXml(XmlWriter writer, FileParsingContext parsingContext)
        {
            GlobalEnvironment.LogInfo(@"> ToXML");
            writer.WriteCData(ToHTML());
        }

        /// <summary>
        /// Returns a link cursor while Ctrl is held over a hyperlink, a move cursor while text is
        /// being dragged, and the normal cursor otherwise. GetCursor maps the same rules to Windows
        /// Forms cursors.
        /// </summary>
        public CursorType GetCursorType(MouseEventOptions e)
        {
            if (Control.ModifierKeys == Keys.Control && HoverTarget > -1)
            {
                return CursorType.Link;
            }
            else if (MouseDown && DragText)
            {
                return CursorType.ArrowMove;
            }
            return CursorType.Normal;
        }
        public Cursor GetCursor()
        {
            if (Control.ModifierKeys == Keys.Control && HoverTarget > -1)
            {
                return Cursors.Hand;
            }
            else if (MouseDown && DragText)
            {
                return Cursors.Arrow;
            }
            return Cursors.IBeam;
        }

        public RegionSelectionStatus GetSelectionStatus()
        {
            if (SelectionLength > 0)
            {
                return RegionSelectionStatus.PART;
            }
            return RegionSelectionStatus.NONE;
        }

        public bool HasSelection()
        {
            return (SelectionStart != SelectionEnd);
        }

        /// <summary>
        /// Only the terminator glyph is present, so the area is empty.
        /// </summary>
        public bool IsEmpty()
        {
            return Glyphs.Count < 2;
        }

        public bool IsObjectSelected()
        {
            return SelectedObject > -1;
        }

        public bool IsMathSelected()
        {
            return (SelectionLength == 1 && Glyphs[SelectionStart].IsMath);
        }

        public bool IsFieldSelected()
        {
            return (SelectionLength == 1 && Glyphs[SelectionStart].IsField);
        }

        /// <summary>
        /// A field is updatable when it is the one selected glyph and its item is known to the
        /// global or the local field dictionary.
        /// </summary>
        public bool IsFieldSelectedUpdatable()
        {
            return (IsFieldSelected() && (GlobalEnvironment.FieldDictionary.Exists(Glyphs[SelectionStart].Object as FieldItem) ||
                FieldDictionary.Exists(Glyphs[SelectionStart].Object as FieldItem)));
        }

        /// <summary>
        /// True when the caret glyph has a link, or when the first and last selected glyphs carry
        /// the same link.
        /// </summary>
        public bool IsLinkSelected()
        {
            return (SelectionLength == 0 && Glyphs[CaretIndex].LinkIndex > -1 ||
                SelectionLength > 0 && Glyphs[SelectionStart].LinkIndex > -1 && Glyphs[SelectionStart].LinkIndex == Glyphs[SelectionEnd - 1].LinkIndex);
        }

        public bool IsLinkOnTarget()
        {
            return Control.ModifierKeys == Keys.Control && HoverTarget > -1;
        }

        public bool IsSpellCheckAvailable()
        {
            return false;
        }

        /// <summary>
        /// Selects [start, end), puts the caret at end and hides it. Does nothing on an empty area,
        /// and the indices are not clamped.
        /// </summary>
        public void Select(int start, int end)
        {
            if (Glyphs.Count > 1)
            {
                SelectionStart = start;
                SelectionEnd = end;
                SelectionLength = end - start;
                SelectionPivot = start;
                CaretIndex = end;
                CaretLine = Glyphs[CaretIndex].Line;
                HideCaret = true;
                UpdatePrototypeStyle();
            }
        }

        /// <summary>
        /// Selects every glyph before the terminator.
        /// </summary>
        public void SelectAll()
        {
            if (Glyphs.Count > 1)
            {
                SelectionStart = 0;
                SelectionEnd = Glyphs.Count - 1;
                SelectionLength = Glyphs.Count - 1;
                SelectionPivot = 0;
                HideCaret = true;
                MoveCaretToEnd();
            }
        }

        /// <summary>
        /// Collapses to an empty selection at 0; CaretIndex is left unchanged.
        /// </summary>
        public void SelectNone()
        {
            SelectionPivot = 0;
            SelectionStart = 0;
            SelectionEnd = 0;
            SelectionLength = 0;
        }

        /// <summary>
        /// Calls UpdateSpellCheck for the paragraph being left, then moves the caret to the clamped
        /// position 0..Count - 1 and updates CaretLine and the prototype style. Example: -1 gives 0
        /// and Count gives the terminator position.
        /// </summary>
        public void MoveCaretToIndex(int glyphIndex)
        {
            UpdateSpellCheck(GetParagraphIndex(CaretIndex));

            if (glyphIndex < 1)
            {
                CaretIndex = 0;
            }
            else if (glyphIndex > Glyphs.Count - 1)
            {
                CaretIndex = Glyphs.Count - 1;
            }
            else
            {
                CaretIndex = glyphIndex;
            }
            CaretLine = Glyphs[CaretIndex].Line;
            UpdatePrototypeStyle();
        }

        public void MoveCaretToStart()
        {
            CaretIndex = 0;
            CaretLine = 0;
            UpdatePrototypeStyle();
        }

        /// <summary>
        /// Relies on the last line ending at the terminator.
        /// </summary>
        public void MoveCaretToEnd()
        {
            CaretIndex = Glyphs.Count - 1;
            CaretLine = Lines.Count - 1;
            UpdatePrototypeStyle();
        }

        /// <summary>
        /// Replaces all content with parsed WriterData markup; null or empty data leaves an empty
        /// area. Reports "Size" because the layout usually changes.
        /// </summary>
        public void SetWriterData(string writerData)
        {
            GlobalEnvironment.LogInfo(@"> SetWriterData");
            Clear();

            if (!string.IsNullOrEmpty(writerData))
            {
                // Because Clear has just emptied the area, the parse also adopts the markup's main
                // style: font 0, colors 0 and 1, alignment, indent and line spacing.
                List<Glyph> glyphs = FromWriterDataToGlyphs(writerData);
                InsertGlyphs(glyphs);
            }
            else
            {
                UpdateParagraphs();
            }

            UpdateSpellCheck();
            OnWriterAreaChanged("Size");
        }

        /// <summary>
        /// Inserts plain text at the caret or over the selection, then calls UpdateSpellCheck from
        /// the paragraph where the insert began to the one holding the caret afterwards.
        /// </summary>
        public void InsertText(string text)
        {
            int oldParagraphStart = GetParagraphIndex(SelectionLength > 0 ? SelectionStart : CaretIndex);
            InsertPlainText(text);
            SelectNone();
            int oldParagraphEnd = GetParagraphIndex(CaretIndex);
            UpdateSpellCheck(oldParagraphStart, oldParagraphEnd);
            OnWriterAreaChanged("Text");
        }

        public override string ToString()
        {
            return (SelectionLength > 0 ? ToString(SelectionStart, SelectionEnd) : ToString(0, Glyphs.Count - 1));
        }
        public string ToHTML()
        {
            GlobalEnvironment.LogInfo(@"> ToHTML(0)");
            return ToHTML(0, Glyphs.Count - 1);
        }
        /// <summary>
        /// Refreshes field values: only the selected field when one is selected and its item is
        /// known, otherwise every field glyph. Each changed glyph is remeasured, then all
        /// paragraphs are reflowed.
        /// </summary>
        public void UpdateFields()
        {
            bool updated = false;
            bool updatedSelection = false;
            if(IsFieldSelected())
            {
                if (IsFieldSelectedUpdatable())
                {
                    UpdateField(SelectionStart);
                    updated = true;
                    updatedSelection = true;
                }
            }
            else
            {
                for (int i = 0; i < Glyphs.Count; i++)
                {
                    if (Glyphs[i].IsField)
                    {
                        UpdateField(i);
                        updated = true;
                    }
                }
            }
            if (updated)
            {
                UpdateParagraphs();
                if (updatedSelection)
                {
                    OnWriterAreaChanged("Text");
                }
            }
        }
        /// <summary>
        /// Turns the selected field into ordinary text. Its current value is inserted as plain
        /// glyphs, which replaces the selected field glyph.
        /// </summary>
        public void FieldToGlyphs()
        {
            if(IsFieldSelected())
            {
                InsertPlainText(Glyphs[SelectionStart].Text);
                OnWriterAreaChanged("Text");
            }
        }

        /// <summary>
        /// Builds underlined glyphs in the hyperlink color for the text, registers the target as a
        /// new hyperlink and inserts the glyphs at the caret. It returns without change for empty
        /// text and for an area that already has content.
        /// </summary>
        public void CreateLink(string text, string hyperlink)
        {
            if (string.IsNullOrEmpty(text) || Glyphs.Count > 1)
            {
                return;
            }

            Font oldFont = GetSelectionFont();
            FontType newFont = new FontType(new Font(oldFont.FontFamily, oldFont.SizeInPoints, FontStyle.Underline));
            int fontType = GetFontTypeIndex(newFont);

            // Line endings become "\n", and a single-line area keeps only the text before the
            // first break.
            text = text.Replace("\r\n", "\n").Replace("\r", "\n");
            if (!Multiline && text.Contains("\n"))
            {
                text = text.Substring(0, text.IndexOf('\n'));
            }

            List<Glyph> textGlyphs = StringToGlyphs(text);

            // The last glyph from StringToGlyphs is the style carrier that InsertGlyphs consumes,
            // so it is left unstyled and text after the link keeps the caret style. LinkIndex is
            // Hyperlinks.Count because the target is appended right after.
            for (int i = 0; i < textGlyphs.Count - 1; i++)
            {
                textGlyphs[i].LinkIndex = Hyperlinks.Count;
                textGlyphs[i].FontIndex = fontType;
                textGlyphs[i].ForeColorIndex = 2;
            }
            Hyperlinks.Add(hyperlink);
            InsertGlyphs(textGlyphs);
        }

        public void InitSpellCheck()
        {
        }

        public void UpdateSpellCheck()
        {
        }

        public void DisposeSpellCheck()
        {
        }

        public void ToggleSpellCheck()
        {
        }

        public WriterAreaHistoryStep GetHistoryStep()
        {
            return new WriterAreaHistoryStep(this);
        }

        void UpdateSpellCheck(int paragraph)
        {
            UpdateSpellCheck(paragraph, paragraph);
        }

        void UpdateSpellCheck(int firstParagraph, int lastParagraph)
        {
        }

        /// <summary>
        /// Adds a carrier terminator after a single glyph, because InsertGlyphs always consumes its
        /// last element as the style source; exactly the given glyph is inserted.
        /// </summary>
        void InsertGlyph(Glyph glyph)
        {
            List<Glyph> glyphs = new List<Glyph> { glyph, new Glyph("[-]", CaretPrototype) };
            InsertGlyphs(glyphs);
        }

        /// <summary>
        /// Inserts a glyph list at the caret, replacing any selection. The list's last element is
        /// never inserted; it only carries the style given to the end-of-line glyph at the
        /// insertion point. Afterwards the caret follows the new glyphs, the new glyphs are
        /// measured, and the touched paragraphs are reflowed with the net glyph shift.
        /// </summary>
        void InsertGlyphs(List<Glyph> glyphs)
        {
            GlobalEnvironment.LogInfo(@"> InsertGlyphs");

            // A list holding only the carrier inserts nothing.
            if (glyphs.Count > 1)
            {
                int index = (SelectionLength != 0 ? SelectionStart : CaretIndex);

                int firstParagraph = 0, lastParagraph = 0, selectionLength = SelectionLength;

                // Paragraph bounds come from the glyph lines before the insert, since they are
                // stale once the list changes.
                if (Paragraphs.Count > 0)
                {
                    firstParagraph = (SelectionLength > 0 ? GetParagraphIndex(SelectionStart) : GetParagraphIndex(CaretIndex));
                    lastParagraph = (SelectionLength > 0 ? GetParagraphIndex(SelectionEnd) : GetParagraphIndex(CaretIndex));
                }

                // A combining element at the start of the insert is merged into the preceding text
                // glyph; that glyph is removed and comes back as part of the new glyph. Example:
                // inserting a combining accent after "e" yields one glyph holding "e" and the
                // accent at the same index.
                if (index > 0 && glyphs[0].IsCombining && !Glyphs[index - 1].IsNewLine && !Glyphs[index - 1].IsMath && !Glyphs[index - 1].IsField)
                {
                    glyphs[0].Text = Glyphs[index - 1].Text + glyphs[0].Text;
                    index--;
                    Glyphs.RemoveAt(index);
                }

                // The selected glyphs are removed before inserting, and their count is subtracted
                // in the paragraph shift.
                if (selectionLength > 0)
                {
                    Glyphs.RemoveRange(index, selectionLength);
                }

                // A single-line area cuts the list at its first newline but keeps the carrier as
                // the last element.
                if (!Multiline)
                {
                    List<Glyph> oneLineGlyphs = new List<Glyph>();
                    foreach(Glyph glyph in glyphs)
                    {
                        if (glyph.IsNewLine)
                        {
                            oneLineGlyphs.Add(glyphs[glyphs.Count - 1]); // FINAL NEWLINE GLYPH HAS THE CARET STYLE
                            break;
                        }
                        oneLineGlyphs.Add(glyph);
                    }
                    glyphs = oneLineGlyphs;
                }

                // Inserting at the terminator or at a newline restyles that glyph from the
                // carrier, so the line end, and any empty line it stands for, shows the inserted
                // text's style.
                if (index == Glyphs.Count - 1)
                { 
                    Glyphs[index] = new Glyph("[-]", glyphs[glyphs.Count - 1]);
                }
                else if (Glyphs[index].IsNewLine)
                {
                    Glyphs[index] = new Glyph("\n", glyphs[glyphs.Count - 1]);
                }

                glyphs.RemoveAt(glyphs.Count - 1);
                SelectNone();
                // The caret ends after the inserted glyphs. Example: inserting "ab" (a, b and the
                // carrier) at caret 3 with no selection puts the caret at 5 and shifts later
                // paragraphs by +2.
                CaretIndex = index + glyphs.Count;
                HideCaret = false;

                Glyphs.InsertRange(index, glyphs);

                GlobalEnvironment.LogInfo(@"I - {0} {1}", index, index + glyphs.Count - 1);
                // Only the new glyphs are measured; existing widths stay valid.
                UpdateGlyphsSizes(index, index + glyphs.Count - 1);
                GlobalEnvironment.LogInfo(@"J");
                UpdateParagraphs(firstParagraph, lastParagraph, glyphs.Count - selectionLength);
                GlobalEnvironment.LogInfo(@"K");
            }
        }

        /// <summary>
        /// Normalizes line endings, cuts single-line input at the first break, and inserts the text
        /// in the caret prototype's style. Null or empty text does nothing.
        /// </summary>
        void InsertPlainText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            text = text.Replace("\r\n", "\n").Replace("\r", "\n");
            if (!Multiline && text.Contains("\n"))
            {
                text = text.Substring(0, text.IndexOf('\n'));
            }

            List<Glyph> glyphs = StringToGlyphs(text);

            InsertGlyphs(glyphs);
        }

        /// <summary>
        /// Splits text into text elements, so surrogate pairs and base-plus-combining sequences
        /// each become one glyph. Control characters other than newline and tab are dropped, and a
        /// carrier terminator is appended for InsertGlyphs.
        /// </summary>
        List<Glyph> StringToGlyphs(string text)
        {
            List<Glyph> glyphs = new List<Glyph>();
            TextElementEnumerator enumerator = StringInfo.GetTextElementEnumerator(text);

            while (enumerator.MoveNext())
            {
                string glyph = enumerator.GetTextElement();
                if (!Char.IsControl(glyph[0]) || glyph == "\n" || glyph == "\t")
                {
                    glyphs.Add(new Glyph(glyph, CaretPrototype));
                }
            }
            glyphs.Add(new Glyph("[-]", CaretPrototype));

            return glyphs;
        }

        /// <summary>
        /// Selects the word around the caret for a double click, limited to the caret's line, and
        /// puts the caret at the selection end.
        /// </summary>
        void DoubleClickSelect()
        {
            // A tab is selected on its own.
            if (Glyphs[CaretIndex].Text.Equals("\t"))
            {
                SelectionStart = CaretIndex;
                SelectionEnd = CaretIndex + 1;
                SelectionLength = 1;
                SelectionPivot = CaretIndex;
                HideCaret = true;
                return;
            }

            // Backward scan: alpha starts true unless the caret is on whitespace, and a word
            // character sets it. The first separator seen once alpha is set stops the scan, so
            // starting on a space the scan crosses the space run and the word before it.
            int start = CaretIndex;
            bool alpha = !Char.IsWhiteSpace(Glyphs[start].Text[0]);

            for (; start > Lines[CaretLine].FirstGlyph; start--)
            {
                char c = Glyphs[start - 1].Text[0];
                if (Char.IsWhiteSpace(c) || Char.IsPunctuation(c) || Char.IsSeparator(c) || Char.IsSymbol(c))
                {
                    if (alpha)
                    {
                        break;
                    }
                }
                else
                {
                    alpha = true;
                }
            }

            // Forward scan over word characters and then a run of trailing spaces. It stops at a
            // tab, at punctuation, separators or symbols, or at the first non-space after a space.
            // Example in "foo bar" with caret 1: start goes to 0 and end stops at 4, selecting
            // "foo ".
            int end = CaretIndex;
            bool whiteSpace = false;

            for (; end < Lines[CaretLine].LastGlyph; end++)
            {
                char c = Glyphs[end].Text[0];
                if (Char.IsWhiteSpace(c))
                {
                    if (Glyphs[end].Text.Equals("\t"))
                    {
                        break;
                    }
                    whiteSpace = true;
                }
                else if (whiteSpace || Char.IsPunctuation(c) || Char.IsSeparator(c) || Char.IsSymbol(c))
                {
                    break;
                }
            }

            // When both scans stop at once, for example on a punctuation mark, that single glyph
            // is selected.
            if (end == start && end < Lines[CaretLine].LastGlyph)
            {
                end++;
            }
            SelectionStart = start;
            SelectionEnd = end;
            SelectionLength = end - start;
            SelectionPivot = start;
            CaretIndex = end;
            CaretLine = Glyphs[CaretIndex].Line;
            if (SelectionLength > 0)
            {
                HideCaret = true;
            }
            OnWriterAreaChanged("DoubleClickSelect");
        }

        /// <summary>
        /// Returns a glyph's size in pixels. Line ends, tabs and the terminator get zero width and
        /// the font height; tab width is set later from the tab stops. Math uses the region's size,
        /// fields are laid out in a temporary WriterArea with the glyph's style, and text is
        /// measured with GDI+.
        /// </summary>
        Size MeasureGlyphSize(Graphics g, int glyphIndex)
        {
            // Subscript and superscript glyphs use the smaller child font of their font type.
            FontMetrics fontMetrics = (Glyphs[glyphIndex].Subscript || Glyphs[glyphIndex].Superscript ? FontTypes[Glyphs[glyphIndex].FontIndex].ChildFont : FontTypes[Glyphs[glyphIndex].FontIndex].MainFont);

            if (glyphIndex == Glyphs.Count - 1 || Glyphs[glyphIndex].IsNewLine || Glyphs[glyphIndex].Text.Equals("\t"))
            {
                return new Size(0, fontMetrics.Font.Height);
            }
            else if (Glyphs[glyphIndex].IsMath)
            {
                return (Glyphs[glyphIndex].Object as MathRegion).Size;
            }
            else if (Glyphs[glyphIndex].IsField)
            {
                // The temporary area renders the field value. For subscript and superscript it
                // gets the child font size and no vertical alignment, since the caller positions
                // the field itself.
                WriterArea writerArea = new WriterArea(SessionProfile);
                Style style = GetStyle(glyphIndex);
                if (Glyphs[glyphIndex].Subscript || Glyphs[glyphIndex].Superscript)
                {
                    style.FontSize = FontTypes[Glyphs[glyphIndex].FontIndex].ChildFont.Font.SizeInPoints;
                    style.VerticalAlign = StyleType.None;
                }
                writerArea.SetMainStyle(style);
                writerArea.PlainText = Glyphs[glyphIndex].Text;
                Size size = writerArea.Size;
                writerArea.Dispose();
                return size;
            }
            else
            {
                using (StringFormat stringFormat = new StringFormat())
                {
                    // Trailing spaces must count, otherwise a space glyph would measure zero wide.
                    stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                    CharacterRange[] charRange = { new CharacterRange(0, Glyphs[glyphIndex].Text.Length) };
                    Region[] regionArray = new Region[1];
                    stringFormat.SetMeasurableCharacterRanges(charRange);
                    // The layout box is sized from the text plus one extra character so the
                    // measured range fits. The width is the right edge of the range minus the
                    // font's width correction, never below 0.
                    RectangleF rectf = new RectangleF(new PointF(0, 0), g.MeasureString(Glyphs[glyphIndex].Text + "#", fontMetrics.Font));
                    regionArray = g.MeasureCharacterRanges(Glyphs[glyphIndex].Text, fontMetrics.Font, rectf, stringFormat);
                    RectangleF rect = regionArray[0].GetBounds(g);
                    regionArray[0].Dispose();
                    return new Size(Math.Max(0, (int)rect.Right - fontMetrics.WidthCorrection), fontMetrics.Font.Height);
                }
            }
        }
        void UpdateGlyphSize(int index)
        {
            UpdateGlyphsSizes(index, index);
        }
        void UpdateGlyphsSizes()
        {
            UpdateGlyphsSizes(0, Glyphs.Count - 1);
        }
        /// <summary>
        /// Remeasures glyphs first..last inclusive using graphics from a throwaway 1 x 1 bitmap.
        /// Callers pass the edited range and reflow afterwards.
        /// </summary>
        void UpdateGlyphsSizes(int first, int last)
        {
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                for (int gl = first; gl <= last; gl++)
                {
                    Size sz = MeasureGlyphSize(g, gl);
                    Glyphs[gl].Width = sz.Width;
                    Glyphs[gl].Height = sz.Height;
                }
            }
        }
        /// <summary>
        /// Sets a field glyph's text from the global dictionary, then from the local one. "#" from
        /// both means the item is unknown and the glyph stays unchanged. The glyph is remeasured
        /// but paragraphs are not reflowed here.
        /// </summary>
        void UpdateField(int index)
        {
            if (!Glyphs[index].IsField)
            {
                return;
            }

            string value = GlobalEnvironment.FieldDictionary.GetValue(Glyphs[index].Object as FieldItem);
            if(value.Equals("#"))
            {
                value = FieldDictionary.GetValue(Glyphs[index].Object as FieldItem);
            }
            if(value.Equals("#"))
            {
                return;
            }
            
            Glyphs[index].Text = value;
            UpdateGlyphSize(index);
        }
        /// <summary>
        /// Rebuilds paragraph metrics for paragraphs firstParagraph..lastParagraph after an edit
        /// that changed the glyph count by glyphsShift, then re-wraps and resizes. Paragraphs
        /// before the range are kept as they are, paragraphs after it are kept with their glyph
        /// ranges shifted, and the rebuilt range may yield more or fewer paragraphs than it
        /// replaced.
        /// </summary>
        void UpdateParagraphs(int firstParagraph, int lastParagraph, int glyphsShift)
        {
            GlobalEnvironment.LogInfo(@"> UpdateParagraphs");
            
            // The rebuilt glyph range is the old range adjusted by the shift. Example: deleting
            // one glyph from paragraph 2 of 4, which ran over glyphs 10..20, rebuilds glyphs
            // 10..19 and moves paragraphs 3 and 4 back by one. With no paragraphs yet, as on the
            // first layout, the whole list is processed.
            int first = 0, last = Glyphs.Count - 1;
            if (Paragraphs.Count > 0)
            {
                first = Paragraphs[firstParagraph].FirstGlyph;
                last = Paragraphs[lastParagraph].LastGlyph + glyphsShift;
            }

            List<LineMetrics> newParagraphs = new List<LineMetrics>();
            for (int i = 0; i < firstParagraph; i++)
            {
                newParagraphs.Add(Paragraphs[i]);
            }

            int paragraph = firstParagraph;
            // Ascent and descent start from the first glyph's font and grow to the tallest glyph
            // in the paragraph.
            int paragraphAscent = FontTypes[Glyphs[first].FontIndex].MainFont.Ascent;
            int paragraphDescent = FontTypes[Glyphs[first].FontIndex].MainFont.Font.Height - FontTypes[Glyphs[first].FontIndex].MainFont.Ascent;
            // The first rebuilt paragraph takes its indent and alignment from the existing
            // paragraph, or from the first glyph on the first layout. Later paragraphs read them
            // from the glyph that starts them.
            int paragraphIndent = GlobalEnvironment.PointsToPixels(Paragraphs.Count == 0 ? Glyphs[0].ParagraphIndent : Paragraphs[firstParagraph].Indent);
            int tabWidth = GlobalEnvironment.PointsToPixels(TabWidth);

            // A caret style set with nothing selected is not in any glyph yet, so its font is
            // counted in the height to give the caret room.
            if (Focused && CaretHasCustomStyle)
            {
                paragraphAscent =  Math.Max(paragraphAscent, FontTypes[CaretPrototype.FontIndex].MainFont.Ascent);
                paragraphDescent = Math.Max(paragraphDescent, FontTypes[CaretPrototype.FontIndex].MainFont.Font.Height - FontTypes[CaretPrototype.FontIndex].MainFont.Ascent);
            }

            LineMetrics newParagraph = new LineMetrics(first);
            newParagraph.Alignment = (Paragraphs.Count == 0 ? Glyphs[0].ParagraphAlignment : Paragraphs[firstParagraph].Alignment);
            newParagraph.Indent = GlobalEnvironment.PixelsToPoints(paragraphIndent);

            for (int i = first; i <= last; i++)
            {
                // Every glyph records its paragraph's alignment and indent; later paragraphs and
                // the serializer read them back.
                Glyphs[i].ParagraphAlignment = newParagraph.Alignment;
                Glyphs[i].ParagraphIndent = newParagraph.Indent;

                // A newline or the terminator closes the paragraph. An empty paragraph, whose end
                // glyph is the first glyph or follows a newline, takes its height from the end
                // glyph's font; this is why line-end glyphs carry styles.
                if (Glyphs[i].IsNewLine || i == Glyphs.Count - 1)
                {
                    if (i == 0 || Glyphs[i - 1].IsNewLine)
                    {
                        FontMetrics fontMetrics = FontTypes[Glyphs[i].FontIndex].MainFont;
                        paragraphAscent = fontMetrics.Ascent;
                        paragraphDescent = fontMetrics.Font.Height - fontMetrics.Ascent;
                    }
                    // Width accumulates from the indent in pixels, so it includes the indent; Wrap
                    // compares it with the wrap width.
                    newParagraph.Width = paragraphIndent;
                    newParagraph.Height = paragraphAscent + paragraphDescent;
                    newParagraph.Ascent = paragraphAscent;
                    newParagraph.LastGlyph = i;
                    newParagraphs.Add(newParagraph);

                    // A new paragraph starts only while glyphs remain in the rebuilt range, so the
                    // end glyph of the last rebuilt paragraph is the range end.
                    if (i < last)
                    {
                        paragraph++;
                        newParagraph = new LineMetrics(i + 1);
                        newParagraph.Alignment = Glyphs[i + 1].ParagraphAlignment;
                        newParagraph.Indent = Glyphs[i + 1].ParagraphIndent;
                        paragraphIndent = GlobalEnvironment.PointsToPixels(newParagraph.Indent);
                        paragraphAscent = 0;
                        paragraphDescent = 0;
                    }
                }
                else
                {
                    FontMetrics fontMetrics = FontTypes[Glyphs[i].FontIndex].MainFont;
                    paragraphAscent = Math.Max(paragraphAscent, fontMetrics.Ascent);
                    paragraphDescent = Math.Max(paragraphDescent, fontMetrics.Font.Height - fontMetrics.Ascent);
                    Glyphs[i].LeftPadding = 0;
                    Glyphs[i].RightPadding = 0;

                    // Math sits with its middle half a cap height above the baseline. Its ascent
                    // is therefore Middle + CapHeight / 2 and the rest of its height goes below;
                    // Draw uses the same placement.
                    if (Glyphs[i].IsMath)
                    {
                        MathRegion mathRegion = (MathRegion)Glyphs[i].Object;
                        int ascent = mathRegion.Middle + FontTypes[Glyphs[i].FontIndex].MainFont.CapHeight / 2;
                        paragraphAscent = Math.Max(paragraphAscent, ascent);
                        paragraphDescent = Math.Max(paragraphDescent, mathRegion.Size.Height - ascent);
                    }
                    else
                    {
                        // A tab advances to the next tab stop after the current x, or one stop
                        // further when fewer than 3 px would remain. Example with 48 px stops: at
                        // x 50 the tab is 46 wide and ends at 96; at x 95 it would be 1 wide, so
                        // it goes to 144 and is 49 wide. Tabs do not count toward MinWidth.
                        if (Glyphs[i].Text.Equals("\t"))
                        {
                            int x = RoundUp(paragraphIndent, tabWidth);
                            if (x - paragraphIndent < 3)
                            {
                                x += tabWidth;
                            }
                            Glyphs[i].Width = x - paragraphIndent;
                            newParagraph.Whitespaces++;
                            paragraphIndent = x;
                            continue;
                        }

                        // Italic glyphs get padding from the font's width correction. The left
                        // side gets -1/3 where italic starts. The right side gets the full
                        // correction at a paragraph end, 2/3 where upright text follows, and a
                        // further +1/5 before a superscript or -1/4 before a subscript. Example: a
                        // correction of 6 gives left -2 and right 4 before upright text.
                        if (FontTypes[Glyphs[i].FontIndex].MainFont.Font.Italic)
                        {
                            if (i > 0 && !FontTypes[Glyphs[i - 1].FontIndex].MainFont.Font.Italic)
                            {
                                if (Glyphs[i].Superscript || Glyphs[i].Subscript)
                                {
                                    Glyphs[i].LeftPadding = -FontTypes[Glyphs[i].FontIndex].ChildFont.WidthCorrection / 3;
                                }
                                else
                                {
                                    Glyphs[i].LeftPadding = -FontTypes[Glyphs[i].FontIndex].MainFont.WidthCorrection / 3;
                                }
                            }

                            if (Glyphs[i + 1].IsNewLine || i + 1 == Glyphs.Count - 1)
                            {
                                if (Glyphs[i].Superscript || Glyphs[i].Subscript)
                                {
                                    Glyphs[i].RightPadding = FontTypes[Glyphs[i].FontIndex].ChildFont.WidthCorrection;
                                }
                                else
                                {
                                    Glyphs[i].RightPadding = FontTypes[Glyphs[i].FontIndex].MainFont.WidthCorrection;
                                }
                            }
                            else if (!FontTypes[Glyphs[i + 1].FontIndex].MainFont.Font.Italic)
                            {
                                if (Glyphs[i].Superscript || Glyphs[i].Subscript)
                                {
                                    Glyphs[i].RightPadding = FontTypes[Glyphs[i].FontIndex].ChildFont.WidthCorrection * 2 / 3;
                                }
                                else
                                {
                                    Glyphs[i].RightPadding = FontTypes[Glyphs[i].FontIndex].MainFont.WidthCorrection * 2 / 3;
                                }
                            }

                            if (!Glyphs[i].Subscript && !Glyphs[i].Superscript)
                            {
                                if (Glyphs[i + 1].Superscript)
                                {
                                    if (Glyphs[i].Superscript || Glyphs[i].Subscript)
                                    {
                                        Glyphs[i].RightPadding += FontTypes[Glyphs[i].FontIndex].ChildFont.WidthCorrection / 5;
                                    }
                                    else
                                    {
                                        Glyphs[i].RightPadding += FontTypes[Glyphs[i].FontIndex].MainFont.WidthCorrection / 5;
                                    }
                                }
                                else if (Glyphs[i + 1].Subscript)
                                {
                                    if (Glyphs[i].Superscript || Glyphs[i].Subscript)
                                    {
                                        Glyphs[i].RightPadding -= FontTypes[Glyphs[i].FontIndex].ChildFont.WidthCorrection / 4;
                                    }
                                    else
                                    {
                                        Glyphs[i].RightPadding -= FontTypes[Glyphs[i].FontIndex].MainFont.WidthCorrection / 4;
                                    }
                                }
                            }
                        }

                        // The whitespace count is used for justification in UpdateLines.
                        if (Glyphs[i].IsWhiteSpace)
                        {
                            newParagraph.Whitespaces++;
                        }
                    }

                    // MinWidth is the widest single glyph including its padding; Wrap uses it as
                    // the smallest usable width.
                    int width = Glyphs[i].Width + Glyphs[i].LeftPadding + Glyphs[i].RightPadding;
                    if (width > newParagraph.MinWidth)
                    {
                        newParagraph.MinWidth = width;
                    }
                    paragraphIndent += width;
                }
            }

            // newCount is the index of the last rebuilt paragraph, read before the untouched tail
            // paragraphs are appended.
            int newCount = newParagraphs.Count - 1;
            // Tail paragraphs keep their LineMetrics objects and only move by the glyph shift.
            for (int i = lastParagraph + 1; i < Paragraphs.Count; i++)
            {
                if (glyphsShift != 0)
                {
                    Paragraphs[i].FirstGlyph += glyphsShift;
                    Paragraphs[i].LastGlyph += glyphsShift;
                }
                newParagraphs.Add(Paragraphs[i]);
            }
            // With wrapping, existing lines are reused for untouched paragraphs. Tail lines get
            // their Parent moved by the change in paragraph count and their glyph ranges shifted.
            // Lines of merged paragraphs inside the range are pointed at firstParagraph, and Wrap
            // replaces them. The loop runs from the last line and stops at the first line at or
            // before firstParagraph.
            if (WrapWidth > 0)
            {
                int parShift = newCount - lastParagraph;
                for (int i = Lines.Count - 1; i > -1; i--)
                {
                    if (Lines[i].Parent > lastParagraph)
                    {
                        Lines[i].Parent += parShift;
                        Lines[i].FirstGlyph += glyphsShift;
                        Lines[i].LastGlyph += glyphsShift;
                    }
                    else if (Lines[i].Parent > firstParagraph)
                    {
                        Lines[i].Parent = firstParagraph;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            Paragraphs = newParagraphs;
            // Only the rebuilt range is re-wrapped. UpdateSizes then recomputes the area size and,
            // through UpdateLines, every glyph's Line, which GetParagraphIndex needs.
            Wrap(firstParagraph, newCount);
            UpdateSizes();
        }
        /// <summary>
        /// Reflows the paragraphs that contain two glyph positions, with no glyph shift; used after
        /// style or text changes that keep the glyph count.
        /// </summary>
        void UpdateParagraphs(int firstGlyph, int lastGlyph)
        {
            GlobalEnvironment.LogInfo(@"> UpdateParagraphs(2)");

            int first = GetParagraphIndex(firstGlyph);
            int last = GetParagraphIndex(lastGlyph);
            UpdateParagraphs(first, last, 0);
        }
        /// <summary>
        /// Full reflow of all paragraphs with no shift.
        /// </summary>
        void UpdateParagraphs()
        {
            GlobalEnvironment.LogInfo(@"> UpdateParagraphs(0)");

            UpdateParagraphs(0, Paragraphs.Count - 1, 0);
        }

        /// <summary>
        /// Splits paragraphs into display lines no wider than WrapWidth. Paragraphs outside
        /// first..last keep their existing lines, and paragraphs that fit become one cloned line.
        /// Wider paragraphs break at the last whitespace that fits or, when there is none, before
        /// the glyph that overflows.
        /// </summary>
        void Wrap(int firstParagraph, int lastParagraph)
        {
            GlobalEnvironment.LogInfo(@"> Wrap");

            // Without wrapping every paragraph is one line, and all lines are rebuilt whatever the
            // range.
            if (WrapWidth == 0)
            {
                Lines = new List<LineMetrics>();
                for (int i = 0; i < Paragraphs.Count; i++)
                {
                    Lines.Add(Paragraphs[i].Clone());
                    Lines[i].Parent = i;
                }
                return;
            }

            List<LineMetrics> newLines = new List<LineMetrics>();

            // The usable width is at least the widest glyph plus its paragraph indent, and at
            // least 10 px, so one glyph always fits and the break loop advances.
            MinWidth = 10;
            for (int i = 0; i < Paragraphs.Count; i++)
            {
                if (Paragraphs[i].MinWidth != 0)
                {
                    MinWidth = Math.Max(GlobalEnvironment.PointsToPixels(Paragraphs[i].Indent) + Paragraphs[i].MinWidth, MinWidth);
                }
            }
            int width = Math.Max(WrapWidth, MinWidth);
            int tabWidth = GlobalEnvironment.PointsToPixels(TabWidth);

            for (int i = 0; i < Paragraphs.Count; i++)
            {
                // Untouched paragraphs reuse their lines, whose indices UpdateParagraphs has
                // already shifted.
                if (i < firstParagraph || i > lastParagraph)
                {
                    for (int j = 0; j < Lines.Count; j++)
                    {
                        if (Lines[j].Parent == i)
                        {
                            newLines.Add(Lines[j]);
                        }
                    }
                }
                else if (Paragraphs[i].Width > width)
                {
                    int index = Paragraphs[i].FirstGlyph;
                    LineMetrics newLine = new LineMetrics(index) { Parent = i, Alignment = Paragraphs[i].Alignment};
                    newLine.Width = GlobalEnvironment.PointsToPixels(Paragraphs[i].Indent);

                    // The *WhiteSpace variables hold the line's state right after the last
                    // whitespace, so a break can rewind to that point.
                    int lineHeight = 0;
                    int lastWhiteSpace = 0;
                    int widthWhiteSpace = 0;
                    int heightWhiteSpace = 0;
                    int ascentWhiteSpace = 0;
                    int whiteSpaceWhiteSpace = 0;
                    int count = index;
                    int check = 0;

                    for (; index <= Paragraphs[i].LastGlyph; )
                    {
                        int myWidth = Glyphs[index].Width + Glyphs[index].LeftPadding + Glyphs[index].RightPadding;

                        // A tab's width depends on where it falls on this line, so it is
                        // recomputed from the line's current x and stored when the tab fits.
                        if (Glyphs[index].Text.Equals("\t"))
                        {
                            int x = RoundUp(newLine.Width, tabWidth);
                            if (x - newLine.Width < 3)
                            {
                                x += tabWidth;
                            }
                            myWidth = x - newLine.Width;
                        }

                        // On overflow the line breaks after the last whitespace if there is one,
                        // restoring the width, height, ascent and space count saved there. Without
                        // one, the line ends before the current glyph, which then starts the next
                        // line. An overflowing tab stays at the end of the current line.
                        if (newLine.Width + myWidth > width)
                        {
                            if (lastWhiteSpace > 0)
                            {
                                index = lastWhiteSpace;
                                newLine.Width = widthWhiteSpace;
                                newLine.Height = heightWhiteSpace;
                                newLine.Ascent = ascentWhiteSpace;
                                newLine.Whitespaces = whiteSpaceWhiteSpace;
                            }
                            else if (!Glyphs[index].Text.Equals("\t"))
                            {
                                index--;
                                newLine.Height = newLine.Ascent + lineHeight;
                            }
                            // The next line starts right after the break glyph, at the paragraph
                            // indent; index++ below moves to that glyph.
                            newLine.LastGlyph = index;
                            newLines.Add(newLine);
                            newLine = new LineMetrics(index + 1) { Parent = i, Alignment = Paragraphs[i].Alignment };
                            newLine.Width = GlobalEnvironment.PointsToPixels(Paragraphs[i].Indent);

                            lineHeight = 0;
                            lastWhiteSpace = 0;
                            widthWhiteSpace = 0;
                            whiteSpaceWhiteSpace = 0;
                        }
                        else
                        {
                            // The glyph fits: the line is extended and its ascent and descent
                            // updated.
                            newLine.Width += myWidth;

                            FontMetrics fontMetrics = FontTypes[Glyphs[index].FontIndex].MainFont;
                            newLine.Ascent = Math.Max(newLine.Ascent, fontMetrics.Ascent);
                            lineHeight = Math.Max(lineHeight, fontMetrics.Font.Height - fontMetrics.Ascent);

                            if (Glyphs[index].IsWhiteSpace)
                            {
                                newLine.Whitespaces++;
                                if (Glyphs[index].Text.Equals("\t"))
                                {
                                    Glyphs[index].Width = myWidth;
                                }

                                // Whitespace at glyph 0 is not recorded because lastWhiteSpace 0
                                // stands for no whitespace seen.
                                if (index > 0)
                                {
                                    lastWhiteSpace = index;
                                    widthWhiteSpace = newLine.Width;
                                    heightWhiteSpace = newLine.Ascent + lineHeight;
                                    ascentWhiteSpace = newLine.Ascent;
                                    whiteSpaceWhiteSpace = newLine.Whitespaces;
                                }
                            }
                        }

                        // Guards against a break that never advances: if index returns to the same
                        // value more than three times in a row, an exception is thrown instead of
                        // looping.
                        index++;
                        if (index == count)
                        {
                            check ++;
                            if (check > 3)
                            {
                                throw new Exception("INFINITE LOOP FOUND - please investigate!!!\n\nPress CONTINUE to try to save the file as ANOTHER file.");
                            }
                        }
                        else
                        {
                            count = index;
                            check = 0;
                        }
                    }
                    // The paragraph's last line ends at the paragraph's end glyph.
                    newLine.LastGlyph = index - 1;
                    newLine.Height = newLine.Ascent + lineHeight;
                    newLines.Add(newLine);
                }
                else
                {
                    LineMetrics newLine = Paragraphs[i].Clone();
                    newLine.Parent = i;
                    newLines.Add(newLine);
                }
            }
            Lines = newLines;
        }

        /// <summary>
        /// Positions every line of paragraphs first..last for its alignment, writes each glyph's
        /// Line index and paragraph style, and spreads justification padding. It reads
        /// BaseInnerSize, so it runs after the size is known.
        /// </summary>
        void UpdateLines(int firstParagraph, int lastParagraph)
        {
            GlobalEnvironment.LogInfo(@"> UpdateLinesAlignment");

            for (int i = 0; i < Lines.Count; i++)
            {
                if (Lines[i].Parent >= firstParagraph && Lines[i].Parent <= lastParagraph)
                {
                    int horizontalPosition = GlobalEnvironment.PointsToPixels(Paragraphs[Lines[i].Parent].Indent);
                    int whitespaces = 0;
                    int extra = 0;

                    // Line Width includes the indent, so right alignment adds the inner width
                    // minus the line width to the indent, which puts the text's right edge at the
                    // inner width. Example: inner 300, indent 20 and text 100 (line width 120)
                    // give a position of 200. Center alignment adds half that difference.
                    if ((Paragraphs[Lines[i].Parent].Alignment & StyleType.HorizontalAlignments) == StyleType.RightAlignment)
                    {
                        horizontalPosition += BaseInnerSize.Width - Lines[i].Width;
                    }
                    else if ((Paragraphs[Lines[i].Parent].Alignment & StyleType.HorizontalAlignments) == StyleType.CenterAlignment)
                    {
                        horizontalPosition += (BaseInnerSize.Width - Lines[i].Width) / 2;
                    }
                    else if ((Paragraphs[Lines[i].Parent].Alignment & StyleType.HorizontalAlignments) == StyleType.JustifyAlignment)
                    {
                        if (Lines[i].Whitespaces > 0)
                        {
                            // Justify spreads the spare width over the line's whitespace: each
                            // whitespace glyph gets the quotient, and the first ones get one more
                            // pixel each from the remainder. Example: 20 spare pixels over 3
                            // spaces give 7, 7 and 6.
                            whitespaces = (BaseInnerSize.Width - Lines[i].Width) / Lines[i].Whitespaces; 
                            extra = (BaseInnerSize.Width - Lines[i].Width) % Lines[i].Whitespaces; 
                        }
                        else
                        {
                            whitespaces = 0; 
                            extra = 0; 
                        }
                    }

                    Lines[i].HorizontalPosition = horizontalPosition;
                    // Only lines wider than 80 % of the inner width are stretched, so short lines
                    // such as a paragraph's last line stay packed.
                    int justificationLimit = (int)(BaseInnerSize.Width * 0.8);

                    for (int j = Lines[i].FirstGlyph; j <= Lines[i].LastGlyph; j++)
                    {
                        // Glyph.Line is assigned here; GetParagraphIndex and CaretLine depend on
                        // it.
                        Glyphs[j].Line = i;
                        Glyphs[j].ParagraphAlignment = Paragraphs[Lines[i].Parent].Alignment;
                        Glyphs[j].ParagraphIndent = Paragraphs[Lines[i].Parent].Indent;
                        Glyphs[j].JustifyPadding = 0;
                        if (whitespaces > 0 || extra > 0)
                        {
                            if (Lines[i].Width > justificationLimit && Glyphs[j].IsWhiteSpace && !Glyphs[j].IsNewLine)
                            {
                                Glyphs[j].JustifyPadding = whitespaces;
                                if (extra > 0)
                                {
                                    Glyphs[j].JustifyPadding++;
                                    extra--;
                                }
                            }
                        }
                    }
                }
            }
            CaretLine = Glyphs[CaretIndex].Line;
            UpdatePrototypeStyle();
        }

        /// <summary>
        /// Paints the area at (X, Y) in passes: background, glyph highlight boxes, glyph text and
        /// objects, the selection overlay, then the caret. Each pass walks the glyphs advancing x
        /// by width and padding, and moves to the next line when a glyph ends the current one,
        /// matching the layout from UpdateLines.
        /// </summary>
        void Draw(Graphics g, float X, float Y)
        {
            if (BackColor.A > 0)
            {
                using (Brush brush = new SolidBrush(BackColor))
                {
                    g.FillRectangle(brush, X, Y, BaseSize.Width, BaseSize.Height);
                }
            }
            X += PaddingLeft;
            Y += PaddingTop;

            // While the area is focused and the caret's paragraph is indented, the indent area is
            // shaded and edged with a dotted line.
            if (Focused && Paragraphs[GetParagraphIndex(CaretIndex)].Indent > 0)
            {
                using (Brush brush = new SolidBrush(Color.FromArgb(255, 230, 230, 230)))
                using (Pen pen = new Pen(Color.Black))
                {
                    int indent = GlobalEnvironment.PointsToPixels(Paragraphs[GetParagraphIndex(CaretIndex)].Indent);
                    g.FillRectangle(brush, new RectangleF(X - 1, Y, indent, BaseInnerSize.Height));
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    float i = X - 2 + indent;
                    g.DrawLine(pen, i, Y, i, Y + BaseInnerSize.Height);
                }
            }
            float myX = X + Lines[0].HorizontalPosition;
            float myY = Y;
            int line = 0;

            // First pass: highlight colors, hovered links and, while focused, field boxes are
            // filled before any text so they never cover neighbouring glyphs. Field boxes are gray
            // when the field is known and pink when it is not.
            for (int i = 0; i < Glyphs.Count - 1; i++)
            {
                if (Glyphs[i].IsMath)
                {
                    myX += Glyphs[i].Width;
                }
                else if (!Glyphs[i].IsNewLine)
                {
                    myX += Glyphs[i].LeftPadding;
                    FontMetrics fontMetrics = (Glyphs[i].Subscript || Glyphs[i].Superscript ? FontTypes[Glyphs[i].FontIndex].ChildFont : FontTypes[Glyphs[i].FontIndex].MainFont);
                    bool target = (Focused && HoverTarget > -1 && Glyphs[i].LinkIndex == HoverTarget);

                    if (Colors[Glyphs[i].BackColorIndex].A > 0 || target || (Glyphs[i].IsField && Focused))
                    {
                        // Offset of the glyph's top within the line: line ascent minus font ascent
                        // aligns the baselines. Subscripts drop by the descent difference and
                        // superscripts rise by the ascent difference. Example: line ascent 14,
                        // child ascent 8 and main ascent 12 put a superscript's top 14 - 8 - 4 = 2
                        // px down.
                        int deltaY = Lines[line].Ascent - fontMetrics.Ascent;
                        if (Glyphs[i].Subscript)
                        {
                            deltaY += FontTypes[Glyphs[i].FontIndex].MainFont.Descent - FontTypes[Glyphs[i].FontIndex].ChildFont.Descent;
                        }
                        else if (Glyphs[i].Superscript)
                        {
                            deltaY -= FontTypes[Glyphs[i].FontIndex].MainFont.Ascent - FontTypes[Glyphs[i].FontIndex].ChildFont.Ascent;
                        }
                        // Italic boxes are widened by the width correction so slanted text stays
                        // covered, and justified lines add the glyph's justification padding.
                        int extra = 0;
                        if (FontTypes[Glyphs[i].FontIndex].MainFont.Font.Italic)
                        {
                            if (Glyphs[i].Subscript || Glyphs[i].Superscript)
                            {
                                extra = FontTypes[Glyphs[i].FontIndex].ChildFont.WidthCorrection;
                            }
                            else
                            {
                                extra = FontTypes[Glyphs[i].FontIndex].MainFont.WidthCorrection;
                            }
                        }
                        if ((Paragraphs[Lines[Glyphs[i].Line].Parent].Alignment & StyleType.HorizontalAlignments) == StyleType.JustifyAlignment)
                        {
                            extra += Glyphs[i].JustifyPadding;
                        }
                        Color color;
                        if (target)
                        {
                            color = Color.FromArgb(255, 240, 240);
                        }
                        else if (Glyphs[i].IsField && Focused)
                        {
                            color = (GlobalEnvironment.FieldDictionary.Exists(Glyphs[i].Object as FieldItem) || FieldDictionary.Exists(Glyphs[i].Object as FieldItem) ? Color.FromArgb(230, 230, 230) : Color.FromArgb(255, 230, 230));
                        }
                        else
                        {
                            color = Colors[Glyphs[i].BackColorIndex];
                        }
                        using (Brush brush = new SolidBrush(color))
                        {
                            g.FillRectangle(brush, myX, myY + deltaY, Glyphs[i].Width + extra, Glyphs[i].Height);
                        }
                    }
                    myX += Glyphs[i].Width + Glyphs[i].RightPadding;
                    if ((Paragraphs[Lines[Glyphs[i].Line].Parent].Alignment & StyleType.HorizontalAlignments) == StyleType.JustifyAlignment)
                    {
                        myX += Glyphs[i].JustifyPadding;
                    }
                }
                // Moving to the next line adds the spaced line height plus LineGapPx, as the
                // hit-testing code does.
                if (i == Lines[line].LastGlyph)
                {
                    myY += Lines[line].HeightWithSpacing + LineGapPx;
                    line++;
                    myX = X + Lines[line].HorizontalPosition;
                }
            }

            myX = X + Lines[0].HorizontalPosition;
            myY = Y;
            line = 0;

            // Spell underlines are drawn only while focused, with spell checking switched on and
            // available.
            bool spell = (Focused && GlobalEnvironment.SpellCheck && !DisableSpellCheck && IsSpellCheckAvailable());

            for (int i = 0; i < Glyphs.Count - 1; i++)
            {
                if (Glyphs[i].IsMath)
                {
                    FontMetrics fontMetrics = FontTypes[Glyphs[i].FontIndex].MainFont;
                    MathRegion mathRegion = (Glyphs[i].Object as MathRegion);
                    float mathX = myX + 2;
                    // The math region is placed with its middle half a cap height above the line's
                    // baseline, the same placement UpdateParagraphs uses for its ascent. The 2 px
                    // offsets match the hit box in GetGlyphFromPointer.
                    float mathY = myY + Lines[line].Ascent - mathRegion.Middle - fontMetrics.CapHeight / 2 + 2;
                    mathRegion.DrawToBitmap(global::SMath.Drawing.Graphics.Specifics.GraphicsFromNativeCanvas<Graphics>(g), new Point((int)mathX, (int)mathY));
                    mathRegion.Dispose();
                    // A selected math object gets a white rectangle with a dotted black rectangle
                    // on top instead of the selection fill.
                    if (SelectedObject == i && SelectionLength == 1)
                    {
                        g.DrawRectangle(Pens.White, mathX, mathY, mathRegion.BaseSize.Width - 5, mathRegion.BaseSize.Height - 5);
                        using (Pen pen = new Pen(Color.Black))
                        {
                            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            g.DrawRectangle(pen, mathX, mathY, mathRegion.BaseSize.Width - 5, mathRegion.BaseSize.Height - 5);
                        }
                    }
                    myX += Glyphs[i].Width;
                }
                else if (!Glyphs[i].IsNewLine)
                {
                    myX += Glyphs[i].LeftPadding;
                    if ((Paragraphs[Lines[Glyphs[i].Line].Parent].Alignment & StyleType.HorizontalAlignments) == StyleType.JustifyAlignment)
                    {
                        myX += Glyphs[i].JustifyPadding;
                    }
                    FontMetrics fontMetrics = (Glyphs[i].Subscript || Glyphs[i].Superscript ? FontTypes[Glyphs[i].FontIndex].ChildFont : FontTypes[Glyphs[i].FontIndex].MainFont);
                    int deltaY = Lines[line].Ascent - fontMetrics.Ascent;
                    if (Glyphs[i].Subscript)
                    {
                        deltaY += FontTypes[Glyphs[i].FontIndex].MainFont.Descent - FontTypes[Glyphs[i].FontIndex].ChildFont.Descent;
                    }
                    else if (Glyphs[i].Superscript)
                    {
                        deltaY -= FontTypes[Glyphs[i].FontIndex].MainFont.Ascent - FontTypes[Glyphs[i].FontIndex].ChildFont.Ascent;
                    }
                    // Field values are drawn by a temporary WriterArea in the glyph's style,
                    // created and disposed on every paint.
                    if (Glyphs[i].IsField)
                    {
                        WriterArea writerArea = new WriterArea(SessionProfile);
                        Style style = GetStyle(i);
                        if (Glyphs[i].Subscript || Glyphs[i].Superscript)
                        {
                            style.FontSize = FontTypes[Glyphs[i].FontIndex].ChildFont.Font.SizeInPoints;
                            style.VerticalAlign = StyleType.None;
                        }
                        writerArea.SetMainStyle(style);
                        writerArea.PlainText = Glyphs[i].Text;
                        writerArea.Draw(g, myX, myY + deltaY);
                        writerArea.Dispose();
                        if (Focused && SelectedObject == i && SelectionLength == 1)
                        {
                            g.DrawRectangle(Pens.White, myX - 1, myY + deltaY - 1, Glyphs[i].Width + Glyphs[i].RightPadding, Glyphs[i].Height + 1);
                            using (Pen pen = new Pen(Color.Black))
                            {
                                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                                g.DrawRectangle(pen, myX - 1, myY + deltaY - 1, Glyphs[i].Width + Glyphs[i].RightPadding, Glyphs[i].Height + 1);
                            }
                        }
                    }
                    else
                    {
                        // A hovered link is drawn in red; other glyphs use their foreground color
                        // index.
                        bool target = (Focused && HoverTarget > -1 && Glyphs[i].LinkIndex == HoverTarget);
                        using (Brush brush = new SolidBrush(target ? Color.Red : Colors[Glyphs[i].ForeColorIndex]))
                        {
                            g.DrawString(Glyphs[i].Text, fontMetrics.Font, brush, myX, myY + deltaY, StringFormat.GenericTypographic);

                            // Underline and strikeout are drawn as separate lines at the font
                            // metrics' positions and reach over the right padding.
                            if (fontMetrics.Font.Underline)
                            {
                                using (Pen pen = new Pen(target ? Color.Red : Colors[Glyphs[i].ForeColorIndex], fontMetrics.UnderlineThickness))
                                {
                                    float textY = myY + deltaY + fontMetrics.UnderlineLocation;
                                    g.DrawLine(pen, myX - 1, textY, myX + Glyphs[i].Width + Glyphs[i].RightPadding - 1, textY);
                                }
                            }
                            if (fontMetrics.Font.Strikeout)
                            {
                                using (Pen pen = new Pen(target ? Color.Red : Colors[Glyphs[i].ForeColorIndex], fontMetrics.StrikeoutThickness))
                                {
                                    float textY = myY + deltaY + fontMetrics.StrikeoutLocation;
                                    g.DrawLine(pen, myX - 1, textY, myX + Glyphs[i].Width + Glyphs[i].RightPadding - 1, textY);
                                }
                            }
                            // Glyphs marked as failing the spell check get a wavy red line: x is
                            // aligned to even pixels, and pixels where x mod 4 is 1 or 2 are drawn
                            // one pixel lower.
                            if (spell && !Glyphs[i].IsWhiteSpace && Glyphs[i].SpellCheckFailed)
                            {
                                float x = myX;
                                if (x % 2 != 0) // Odd number
                                {
                                    x--;
                                }
                                float xx = myX + Glyphs[i].Width + Glyphs[i].RightPadding;
                                if (xx % 2 != 0) // Odd number
                                {
                                    xx++;
                                }
                                float y = myY + deltaY + fontMetrics.UnderlineLocation;
                                for (float myXX = x; myXX < xx; myXX++)
                                {
                                    int z = ((myXX % 4 == 1 || myXX % 4 == 2) ? 1 : 0);
                                    g.FillRectangle(Brushes.Red, myXX, y + z, 1, 1);
                                }
                            }
                        }
                    }
                    myX += Glyphs[i].Width + Glyphs[i].RightPadding;
                }
                if (i == Lines[line].LastGlyph)
                {
                    myY += Lines[line].HeightWithSpacing + LineGapPx;
                    line++;
                    myX = X + Lines[line].HorizontalPosition;
                }
            }

            // Selection overlay: walks the glyphs up to the selection end and fills each selected
            // glyph's box over the full spaced line height. Strips of up to 4 px of padding are
            // also filled at the text start when the selection starts at 0, at each right line
            // edge passed, and at the next line's left edge when the selection continues.
            if (Focused && !HideSelection && SelectionLength > 0)
            {
                using (Brush brush = new SolidBrush(SelectColor))
                {
                    myY = Y;
                    myX = X + Lines[0].HorizontalPosition;
                    line = 0;
                    int paddingStart = Math.Min(4, PaddingLeft);
                    int paddingEnd = Math.Min(4, PaddingRight);

                    if (SelectionStart == 0)
                    {
                        g.FillRectangle(brush, myX - paddingStart, myY, paddingStart, Lines[0].HeightWithSpacing);
                    }
                    for (int i = 0; i < SelectionEnd; i++)
                    {
                        if (!Glyphs[i].IsNewLine)
                        {
                            int x = Glyphs[i].Width + Glyphs[i].LeftPadding + Glyphs[i].RightPadding;
                            if ((Paragraphs[Lines[Glyphs[i].Line].Parent].Alignment & StyleType.HorizontalAlignments) == StyleType.JustifyAlignment)
                            {
                                x += Glyphs[i].JustifyPadding;
                            }
                            if (i >= SelectionStart)
                            {
                                g.FillRectangle(brush, myX, myY, x, Lines[line].HeightWithSpacing);
                            }
                            myX += x;
                        }
                        if (i == Lines[line].LastGlyph)
                        {
                            if (i >= SelectionStart)
                            {
                                g.FillRectangle(brush, myX, myY, paddingEnd, Lines[line].HeightWithSpacing);
                            }
                            myY += Lines[line].HeightWithSpacing + LineGapPx;
                            line++;
                            myX = X + Lines[line].HorizontalPosition;
                            if (i + 1 >= SelectionStart)
                            {
                                g.FillRectangle(brush, myX - paddingStart, myY, paddingStart, Lines[line].HeightWithSpacing);
                            }
                        }
                    }
                }
            }
            // The caret is not drawn in the blink-off phase or while the format painter is armed.
            if (Focused && CaretBlinkVisible && !CopyFormat)
            {
                DrawCaret(g, X, Y);
            }
        }
        /// <summary>
        /// Draws the caret as a vertical line in the prototype's color. It is hidden while
        /// HideCaret is set or a selection exists, unless a drag is in progress.
        /// </summary>
        void DrawCaret(Graphics g, float x, float y)
        {
            if (HideCaret || SelectionLength != 0 && !DragText)
            {
                return;
            }
            // y becomes the top of the caret line: the sum of the spaced heights and gaps of the
            // earlier lines.
            for (int i = 0; i < CaretLine; i++)
            {
                y += Lines[i].HeightWithSpacing + LineGapPx;
            }
            float myX = x + Lines[CaretLine].HorizontalPosition;

            // On a line holding only its end glyph, the caret stays at the line's horizontal
            // position.
            if (Lines[CaretLine].FirstGlyph != Lines[CaretLine].LastGlyph)
            {
                for (int i = Lines[CaretLine].FirstGlyph; i < CaretIndex; i++)
                {
                    myX += Glyphs[i].Width + Glyphs[i].LeftPadding + Glyphs[i].RightPadding;
                    if((Paragraphs[Lines[Glyphs[i].Line].Parent].Alignment & StyleType.HorizontalAlignments) == StyleType.JustifyAlignment)
                    {
                        myX += Glyphs[i].JustifyPadding;
                    }
                }
            }
            // The caret is drawn one pixel left of the glyph boundary, and italic fonts move it
            // one pixel right again.
            myX--;
            bool subscript = CaretPrototype.Subscript;
            bool superscript = CaretPrototype.Superscript;
            FontMetrics fontMetrics = (subscript || superscript ? FontTypes[CaretPrototype.FontIndex].ChildFont : FontTypes[CaretPrototype.FontIndex].MainFont);
            int italicCorrection = (fontMetrics.Font.Italic ? 1 : 0);
            int myY = Lines[CaretLine].Ascent - fontMetrics.Ascent;
            if (subscript)
            {
                myY += FontTypes[CaretPrototype.FontIndex].MainFont.Descent - FontTypes[CaretPrototype.FontIndex].ChildFont.Descent;
            }
            else if (superscript)
            {
                myY -= FontTypes[CaretPrototype.FontIndex].MainFont.Ascent - FontTypes[CaretPrototype.FontIndex].ChildFont.Ascent;
            }
            // The pen is 2 px wide for fonts of 20 points or more and 1 px below that. The caret
            // is as tall as the font's line spacing and uses the same baseline and script offsets
            // as text.
            using (Pen pen = new Pen(Colors[CaretPrototype.ForeColorIndex], fontMetrics.Font.SizeInPoints < 20 ? 1 : 2))
            {
                g.DrawLine(pen, myX + italicCorrection, y + myY, myX + italicCorrection, y + myY + fontMetrics.LineSpacing - 1);
            }
        }

        /// <summary>
        /// Places the caret at the glyph boundary nearest to a point relative to the area, and
        /// updates CaretLine and the prototype.
        /// </summary>
        void MoveCaretToPointer(int x, int y)
        {
            y -= PaddingTop;
            HideCaret = false;
            int ypage = Lines[0].HeightWithSpacing + LineGapPx / 2;

            int line = 0;
            while (line < Lines.Count - 1)
            {
                if (ypage > y)
                {
                    break;
                }
                line++;
                ypage += Lines[line].HeightWithSpacing + LineGapPx;
            }

            // An empty line holds only its end glyph, so the caret goes there.
            if (Lines[line].FirstGlyph == Lines[line].LastGlyph)
            {
                CaretIndex = Lines[line].FirstGlyph;
                CaretLine = Glyphs[CaretIndex].Line;
                UpdatePrototypeStyle();
                return;
            }

            x -= PaddingLeft + Lines[line].HorizontalPosition;

            int index = Lines[line].FirstGlyph;
            // xpage is the left edge and width the right edge of the current glyph, and the caret
            // goes before the glyph when x is left of its middle. Example with glyphs 10 px wide:
            // x 4 is below (10 + 1) / 2 and keeps the first position; x 7 moves on, and the next
            // middle is (20 + 10) / 2 = 15.
            int xpage = 1;
            int width = Glyphs[index].Width + Glyphs[index].LeftPadding + Glyphs[index].RightPadding;

            if ((Paragraphs[Lines[line].Parent].Alignment & StyleType.HorizontalAlignments) == StyleType.JustifyAlignment)
            {
                width += Glyphs[index].JustifyPadding;
            }

            // The scan stops before the line's newline or terminator, so the caret can land at
            // most on that end glyph, after the last visible glyph. On a wrapped line that ends
            // elsewhere, the last glyph is included.
            int look = Lines[line].LastGlyph;
            if (Glyphs[look].IsNewLine || look == Glyphs.Count - 1)
            {
                look--;
            }

            while (index <= look)
            {
                if (x < (width + xpage) / 2)
                {
                    break;
                }
                index++;
                xpage = width;
                width += Glyphs[index].Width + Glyphs[index].LeftPadding + Glyphs[index].RightPadding;
                if ((Paragraphs[Lines[line].Parent].Alignment & StyleType.HorizontalAlignments) == StyleType.JustifyAlignment)
                {
                    width += Glyphs[index].JustifyPadding;
                }
            }
            CaretIndex = index;
            CaretLine = line;
            UpdatePrototypeStyle();
        }
        /// <summary>
        /// Returns the glyph under a point relative to the area, using the same line search as
        /// MoveCaretToPointer. During a press it also decides whether an object was hit:
        /// SelectedObject becomes that glyph's index only when the point lies inside the object's
        /// drawn box, and -1 otherwise.
        /// </summary>
        internal int GetGlyphFromPointer(int x, int y)
        {
            SelectedObject = -1;
            y -= PaddingTop;
            int ypage = Lines[0].HeightWithSpacing + LineGapPx / 2;

            int line = 0;
            while (line < Lines.Count - 1)
            {
                if (ypage > y)
                {
                    break;
                }
                line++;
                ypage += Lines[line].HeightWithSpacing + LineGapPx;
            }
            if (Lines[line].FirstGlyph == Lines[line].LastGlyph)
            {
                return Lines[line].FirstGlyph;
            }
            // x is shifted one pixel less than in MoveCaretToPointer. The result is the first
            // glyph whose right edge lies beyond x, capped at the line's last glyph.
            x -= PaddingLeft - 1 + Lines[line].HorizontalPosition;
            int index = Lines[line].FirstGlyph;
            int width = Glyphs[index].Width + Glyphs[index].LeftPadding + Glyphs[index].RightPadding;
            if ((Paragraphs[Lines[line].Parent].Alignment & StyleType.HorizontalAlignments) == StyleType.JustifyAlignment)
            {
                width += Glyphs[index].JustifyPadding;
            }

            while (index < Lines[line].LastGlyph)
            {
                if (x < width)
                {
                    break;
                }
                index++;
                width += Glyphs[index].Width + Glyphs[index].LeftPadding + Glyphs[index].RightPadding;
                if ((Paragraphs[Lines[line].Parent].Alignment & StyleType.HorizontalAlignments) == StyleType.JustifyAlignment)
                {
                    width += Glyphs[index].JustifyPadding;
                }
            }
            if (Glyphs[index].Object != null && MouseDown)
            {
                if (Glyphs[index].IsMath)
                {
                    FontMetrics fontMetrics = FontTypes[Glyphs[index].FontIndex].MainFont;
                    MathRegion mathRegion = (Glyphs[index].Object as MathRegion);
                    // Rebuilds the math box from the offsets Draw uses: the glyph's left edge plus
                    // 2, and a top placed against the line's baseline, with the box 4 px smaller
                    // than the region in each direction.
                    int mathX = width + 2 - (Glyphs[index].Width + Glyphs[index].LeftPadding + Glyphs[index].RightPadding);
                    if ((Paragraphs[Lines[line].Parent].Alignment & StyleType.HorizontalAlignments) == StyleType.JustifyAlignment)
                    {
                        mathX -= Glyphs[index].JustifyPadding;
                    }
                    int mathY = ypage + Lines[line].Ascent - mathRegion.Middle - fontMetrics.CapHeight / 2 + 2 - (Lines[line].HeightWithSpacing + LineGapPx);
                    Rectangle rectangle = new Rectangle(mathX, mathY, mathRegion.BaseSize.Width - 4, mathRegion.BaseSize.Height - 4);
                    SelectedObject = (rectangle.Contains(x, y) ? index : -1);
                    mathRegion.Dispose();
                }
                else if (Glyphs[index].IsField)
                {
                    // Field box: the glyph's left edge and the line top plus the text's vertical
                    // offset, grown by 1 px on every side.
                    int fieldX = width - (Glyphs[index].Width + Glyphs[index].LeftPadding + Glyphs[index].RightPadding);
                    if ((Paragraphs[Lines[line].Parent].Alignment & StyleType.HorizontalAlignments) == StyleType.JustifyAlignment)
                    {
                        fieldX -= Glyphs[index].JustifyPadding;
                    }
                    int fieldY = ypage - (Lines[line].HeightWithSpacing + LineGapPx);
                    FontMetrics fontMetrics = (Glyphs[index].Subscript || Glyphs[index].Superscript ? FontTypes[Glyphs[index].FontIndex].ChildFont : FontTypes[Glyphs[index].FontIndex].MainFont);
                    int deltaY = Lines[line].Ascent - fontMetrics.Ascent;
                    if (Glyphs[index].Subscript)
                    {
                        deltaY += FontTypes[Glyphs[index].FontIndex].MainFont.Descent - FontTypes[Glyphs[index].FontIndex].ChildFont.Descent;
                    }
                    else if (Glyphs[index].Superscript)
                    {
                        deltaY -= FontTypes[Glyphs[index].FontIndex].MainFont.Ascent - FontTypes[Glyphs[index].FontIndex].ChildFont.Ascent;
                    }
                    Rectangle rectangle = new Rectangle(fieldX - 1, fieldY + deltaY - 1, Glyphs[index].Width + 2, Glyphs[index].Height + 2);
                    SelectedObject = (rectangle.Contains(x, y) ? index : -1);
                }
            }
            return index;
        }
        /// <summary>
        /// Starts an empty selection anchored at the caret; extension code then moves one end away
        /// from this pivot.
        /// </summary>
        void InitSelection()
        {
            int newPivot = CaretIndex;
            SelectionPivot = newPivot;
            SelectionStart = newPivot;
            SelectionEnd = newPivot;
            SelectionLength = 0;
        }

        void ProcessHyperlink()
        {
            try
            {
                string target = Hyperlinks[HoverTarget];
                if (target.StartsWith("file:///"))
                {
                    target = target.Substring(8);
                }
                target = Environment.ExpandEnvironmentVariables(target);
                Process.Start(target);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Serializes glyphs [start, end) as WriterData markup. An outer span carries the area's
        /// main style, one div per paragraph is styled only where it differs from that style, and
        /// inline tags open and close as the glyph style changes. A stack of open tags keeps the
        /// nesting valid. An empty range gives an empty string.
        /// </summary>
        string ToHTML(int start, int end, bool externalUse = false)
        {
            GlobalEnvironment.LogInfo(@"> ToHTML");

            Stack<string> tags = new Stack<string>();
            StringBuilder sb = new StringBuilder();

            if (start >= end)
            {
                return string.Empty;
            }

            // mainGlyph stands for the area's default style. caretGlyph, the previous glyph,
            // starts equal to it, so the first glyph opens tags only for its differences.
            Glyph mainGlyph = new Glyph("", 0, 0, 1, Alignments, Indent);

            StringBuilder mainStyle = new StringBuilder();
            // The outer span carries the full main style, with invariant culture keeping decimal
            // points in sizes. FromWriterDataToGlyphs reads this span back as the default style,
            // and for an empty target area as the area's own style.
            mainStyle.AppendFormat(CultureInfo.InvariantCulture, "font-family: '{0}'; font-size: {1}pt; ", FontTypes[0].FontFamily, FontTypes[0].SizeInPoints);
            mainStyle.AppendFormat(CultureInfo.InvariantCulture, "font-weight: {0}; ", FontTypes[0].Bold ? "bold" : "normal");
            mainStyle.AppendFormat(CultureInfo.InvariantCulture, "font-style: {0}; ", FontTypes[0].Italic ? "italic" : "normal");
            StringBuilder mainDecoration = new StringBuilder();
            if (FontTypes[0].Underline)
            {
                mainDecoration.Append(" underline");
            }
            if (FontTypes[0].Strikethrough)
            {
                mainDecoration.Append(" line-through");
            }
            if (mainDecoration.Length > 0)
            {
                mainStyle.AppendFormat(@"text-decoration:{0}; ", mainDecoration);
            }
            mainStyle.AppendFormat(@"color: {0}; ", ColorTranslator.ToHtml(Colors[0]));
            mainStyle.AppendFormat(@"background-color: {0}; ", ColorTranslator.ToHtml(Colors[1]));

            if ((Alignments & StyleType.VerticalAlignments) != StyleType.None)
            {
                if ((Alignments & StyleType.VerticalAlignments) == StyleType.Subscript)
                {
                    mainStyle.Append(@"vertical-align: sub; ");
                }
                else if ((Alignments & StyleType.VerticalAlignments) == StyleType.Superscript)
                {
                    mainStyle.Append(@"vertical-align: super; ");
                }
                else
                {
                    mainStyle.Append(@"vertical-align: baseline; ");
                }
            }
            if ((Alignments & StyleType.HorizontalAlignments) != StyleType.None)
            {
                // Alignment names are the enum name without "Alignment", in lower case, such as
                // "center".
                mainStyle.AppendFormat(CultureInfo.InvariantCulture, @"text-align: {0}; ", (Alignments & StyleType.HorizontalAlignments).ToString().Replace(@"Alignment", @"").ToLowerInvariant());
            }
            if (Indent > 0)
            {
                mainStyle.AppendFormat(CultureInfo.InvariantCulture, @"margin-left: {0}pt; ", Indent);
            }
            // Exact spacing is written in points and proportional spacing as a percentage: 1.15
            // becomes 115%, which the parser divides by 100 again.
            if (IsExactLineSpacing)
            {
                mainStyle.AppendFormat(CultureInfo.InvariantCulture, @"line-height: {0}pt", LineSpacing);
            }
            else
            {
                mainStyle.AppendFormat(CultureInfo.InvariantCulture, @"line-height: {0}%", LineSpacing * 100);
            }

            sb.AppendLine(string.Format(@"<span style=""{0}"">", mainStyle));
            tags.Push(@"span");

            // The first div states only how the starting paragraph differs from the main style.
            // styleDiv collects "; name: value" pairs, and the leading "; " is removed when it is
            // written.
            StringBuilder styleDiv = new StringBuilder();
            if (Paragraphs[GetParagraphIndex(start)].Alignment != (Alignments & StyleType.HorizontalAlignments))
            {
                styleDiv.AppendFormat(CultureInfo.InvariantCulture, @"; text-align: {0}", Paragraphs[GetParagraphIndex(start)].Alignment.ToString().Replace(@"Alignment", @"").ToLowerInvariant());
            }
            if (Paragraphs[GetParagraphIndex(start)].Indent != Indent)
            {
                styleDiv.AppendFormat(CultureInfo.InvariantCulture, @"; margin-left: {0}pt", Paragraphs[GetParagraphIndex(start)].Indent);
            }
            // An empty paragraph has no text to carry its font, so the font, colors and script of
            // its newline are written on the div itself.
            if (Glyphs[start].IsNewLine)
            {
                if (FontTypes[Glyphs[start].FontIndex].FontFamily != FontTypes[0].FontFamily)
                {
                    styleDiv.AppendFormat(CultureInfo.InvariantCulture, @"; font-family: '{0}'", FontTypes[Glyphs[start].FontIndex].FontFamily);
                }
                if (FontTypes[Glyphs[start].FontIndex].SizeInPoints != FontTypes[0].SizeInPoints)
                {
                    styleDiv.AppendFormat(CultureInfo.InvariantCulture, @"; font-size: {0}pt", FontTypes[Glyphs[start].FontIndex].SizeInPoints);
                }
                if (FontTypes[Glyphs[start].FontIndex].Bold != FontTypes[0].Bold)
                {
                    styleDiv.AppendFormat(CultureInfo.InvariantCulture, @"; font-weight: {0}", FontTypes[Glyphs[start].FontIndex].Bold ? "bold" : "normal");
                }
                if (FontTypes[Glyphs[start].FontIndex].Italic != FontTypes[0].Italic)
                {
                    styleDiv.AppendFormat(CultureInfo.InvariantCulture, @"; font-style: {0}", FontTypes[Glyphs[start].FontIndex].Italic ? "italic" : "normal");
                }
                if (FontTypes[Glyphs[start].FontIndex].Underline != FontTypes[0].Underline || FontTypes[Glyphs[start].FontIndex].Strikethrough != FontTypes[0].Strikethrough)
                {
                    mainDecoration = new StringBuilder();
                    if (FontTypes[Glyphs[start].FontIndex].Underline)
                    {
                        mainDecoration.Append(" underline");
                    }
                    if (FontTypes[Glyphs[start].FontIndex].Strikethrough)
                    {
                        mainDecoration.Append(" line-through");
                    }
                    // text-decoration none is written when the main style has a decoration but
                    // this line end has neither.
                    if (mainDecoration.Length == 0)
                    {
                        mainDecoration.Append(" none");
                    }
                    styleDiv.AppendFormat(@"; text-decoration:{0}", mainDecoration);
                }
                if (Glyphs[start].ForeColorIndex != 0)
                {
                    styleDiv.AppendFormat(CultureInfo.InvariantCulture, @"; color: {0}", ColorTranslator.ToHtml(Colors[Glyphs[start].ForeColorIndex]));
                }
                if (Glyphs[start].BackColorIndex != 1)
                {
                    styleDiv.AppendFormat(CultureInfo.InvariantCulture, @"; background-color: {0}", ColorTranslator.ToHtml(Colors[Glyphs[start].BackColorIndex]));
                }
                if (Glyphs[start].Subscript != ((Alignments & StyleType.VerticalAlignments) == StyleType.Subscript) || Glyphs[start].Superscript != ((Alignments & StyleType.VerticalAlignments) == StyleType.Superscript))
                {
                    if (Glyphs[start].Subscript)
                    {
                        styleDiv.Append(@"; vertical-align: sub");
                    }
                    else if (Glyphs[start].Superscript)
                    {
                        styleDiv.Append(@"; vertical-align: super");
                    }
                    else
                    {
                        styleDiv.Append(@"; vertical-align: baseline");
                    }
                }
            }
            if (styleDiv.Length > 0)
            {
                sb.AppendFormat(@"<div style=""{0}"">", styleDiv.Remove(0, 2));
            }
            else
            {
                sb.AppendFormat(@"<div>");
            }
            tags.Push(@"div");

            Glyph caretGlyph = mainGlyph.Clone();

            // An empty paragraph gets &nbsp; so its div is not empty; the parser skips exactly
            // this text.
            if (Glyphs[start].IsNewLine)
            {
                sb.Append(@"&nbsp;");
            }
            else if (mainGlyph.LinkIndex != -1)
            {
                string tag = string.Format(@"a href=""{0}""", HttpUtility.HtmlEncode(Hyperlinks[mainGlyph.LinkIndex]));
                sb.AppendFormat(@"<{0}>", tag);
                tags.Push(tag);
            }
            int imgCount = 0;

            for (int i = start; i < end; i++)
            {
                // A newline closes every inline tag and the paragraph's div, then opens the next
                // paragraph's div. Inline styles restart from the main style in the next
                // paragraph.
                if (Glyphs[i].IsNewLine)
                {
                    while (tags.Count > 0)
                    {
                        string tagName = tags.Pop();
                        sb.AppendFormat(@"</{0}>", tagName.Split(' ')[0]);
                        if (tagName.Equals(@"div"))
                        {
                            break;
                        }
                    }

                    sb.AppendLine();

                    styleDiv = new StringBuilder();
                    if (Paragraphs[GetParagraphIndex(i + 1)].Alignment != (Alignments & StyleType.HorizontalAlignments))
                    {
                        styleDiv.AppendFormat(CultureInfo.InvariantCulture, @"; text-align: {0}", Paragraphs[GetParagraphIndex(i + 1)].Alignment.ToString().Replace(@"Alignment", @"").ToLowerInvariant());
                    }
                    if (Paragraphs[GetParagraphIndex(i + 1)].Indent != Indent)
                    {
                        styleDiv.AppendFormat(CultureInfo.InvariantCulture, @"; margin-left: {0}pt", Paragraphs[GetParagraphIndex(i + 1)].Indent);
                    }
                    // Font details go on the div only when the next paragraph is empty, that is
                    // when the next glyph is a newline or the terminator.
                    if (Glyphs[i + 1].IsNewLine || i + 1 == Glyphs.Count - 1)
                    {
                        if (FontTypes[Glyphs[i + 1].FontIndex].FontFamily != FontTypes[0].FontFamily)
                        {
                            styleDiv.AppendFormat(CultureInfo.InvariantCulture, @"; font-family: '{0}'", FontTypes[Glyphs[i + 1].FontIndex].FontFamily);
                        }
                        if (FontTypes[Glyphs[i + 1].FontIndex].SizeInPoints != FontTypes[0].SizeInPoints)
                        {
                            styleDiv.AppendFormat(CultureInfo.InvariantCulture, @"; font-size: {0}pt", FontTypes[Glyphs[i + 1].FontIndex].SizeInPoints);
                        }
                        if (FontTypes[Glyphs[i + 1].FontIndex].Bold != FontTypes[0].Bold)
                        {
                            styleDiv.AppendFormat(CultureInfo.InvariantCulture, @"; font-weight: {0}", FontTypes[Glyphs[i + 1].FontIndex].Bold ? "bold" : "normal");
                        }
                        if (FontTypes[Glyphs[i + 1].FontIndex].Italic != FontTypes[0].Italic)
                        {
                            styleDiv.AppendFormat(CultureInfo.InvariantCulture, @"; font-style: {0}", FontTypes[Glyphs[i + 1].FontIndex].Italic ? "italic" : "normal");
                        }
                        if (FontTypes[Glyphs[i + 1].FontIndex].Underline != FontTypes[0].Underline || FontTypes[Glyphs[i + 1].FontIndex].Strikethrough != FontTypes[0].Strikethrough)
                        {
                            mainDecoration = new StringBuilder();
                            if (FontTypes[Glyphs[i + 1].FontIndex].Underline)
                            {
                                mainDecoration.Append(" underline");
                            }
                            if (FontTypes[Glyphs[i + 1].FontIndex].Strikethrough)
                            {
                                mainDecoration.Append(" line-through");
                            }
                            if (mainDecoration.Length == 0)
                            {
                                mainDecoration.Append(" none");
                            }
                            styleDiv.AppendFormat(@"; text-decoration:{0}", mainDecoration);
                        }
                        if (Glyphs[i + 1].ForeColorIndex != 0)
                        {
                            styleDiv.AppendFormat(CultureInfo.InvariantCulture, @"; color: {0}", ColorTranslator.ToHtml(Colors[Glyphs[i + 1].ForeColorIndex]));
                        }
                        if (Glyphs[i + 1].BackColorIndex != 1)
                        {
                            styleDiv.AppendFormat(CultureInfo.InvariantCulture, @"; background-color: {0}", ColorTranslator.ToHtml(Colors[Glyphs[i + 1].BackColorIndex]));
                        }
                        if (Glyphs[i + 1].Subscript != ((Alignments & StyleType.VerticalAlignments) == StyleType.Subscript) || Glyphs[i + 1].Superscript != ((Alignments & StyleType.VerticalAlignments) == StyleType.Superscript))
                        {
                            if (Glyphs[i + 1].Subscript)
                            {
                                styleDiv.Append(@"; vertical-align: sub");
                            }
                            else if (Glyphs[i + 1].Superscript)
                            {
                                styleDiv.Append(@"; vertical-align: super");
                            }
                            else
                            {
                                styleDiv.Append(@"; vertical-align: baseline");
                            }
                        }
                    }
                    if (styleDiv.Length > 0)
                    {
                        sb.AppendFormat(@"<div style=""{0}"">", styleDiv.Remove(0, 2));
                    }
                    else
                    {
                        sb.AppendFormat(@"<div>");
                    }
                    tags.Push(@"div");

                    if (!Glyphs[i + 1].IsNewLine && i + 1 != Glyphs.Count - 1)
                    {
                        if (mainGlyph.LinkIndex != -1)
                        {
                            string tag = string.Format(@"a href=""{0}""", HttpUtility.HtmlEncode(Hyperlinks[mainGlyph.LinkIndex]));
                            sb.AppendFormat(@"<{0}>", tag);
                            tags.Push(tag);
                        }
                    }
                    else
                    {
                        sb.Append(@"&nbsp;");
                    }

                    caretGlyph = mainGlyph.Clone();
                }
                else
                {
                    // Compares this glyph with the previous one and collects the tags to close and
                    // to open. Each tag string is also its stack entry, so closing matches on the
                    // full text.
                    List<string> closingTags = new List<string>();
                    List<string> openingTags = new List<string>();

                    if (Glyphs[i].LinkIndex != caretGlyph.LinkIndex)
                    {
                        if (caretGlyph.LinkIndex != -1)
                        {
                            string tag = string.Format(@"a href=""{0}""", HttpUtility.HtmlEncode(Hyperlinks[caretGlyph.LinkIndex]));
                            closingTags.Add(tag);
                        }
                        if (Glyphs[i].LinkIndex != -1)
                        {
                            string tag = string.Format(@"a href=""{0}""", HttpUtility.HtmlEncode(Hyperlinks[Glyphs[i].LinkIndex]));
                            openingTags.Add(tag);
                        }
                    }
                    // sub and sup tags are used only when the main style is not already subscript
                    // or superscript; otherwise a baseline span marks glyphs that leave the main
                    // vertical alignment.
                    if (Glyphs[i].Subscript != caretGlyph.Subscript && !mainGlyph.Subscript)
                    {
                        if (caretGlyph.Subscript)
                        {
                            closingTags.Add(@"sub");
                        }
                        else
                        {
                            openingTags.Add(@"sub");
                        }
                    }
                    if (Glyphs[i].Superscript != caretGlyph.Superscript && !mainGlyph.Superscript)
                    {
                        if (caretGlyph.Superscript)
                        {
                            closingTags.Add(@"sup");
                        }
                        else
                        {
                            openingTags.Add(@"sup");
                        }
                    }
                    if (mainGlyph.Subscript || mainGlyph.Superscript)
                    {
                        bool caretOnBaseline = !caretGlyph.Subscript && !caretGlyph.Superscript;
                        bool glyphOnBaseline = !Glyphs[i].Subscript && !Glyphs[i].Superscript;
                        if (caretOnBaseline != glyphOnBaseline)
                        {
                            if (glyphOnBaseline)
                            {
                                openingTags.Add(@"span style=""vertical-align: baseline""");
                            }
                            else
                            {
                                closingTags.Add(@"span style=""vertical-align: baseline""");
                            }
                        }
                    }
                    // Font differences are written relative to the main font. A family or size
                    // span is needed only when the value differs from the main one, so going back
                    // to the main value just closes the span.
                    if (Glyphs[i].FontIndex != caretGlyph.FontIndex)
                    {
                        FontType glyphFont = FontTypes[Glyphs[i].FontIndex];
                        FontType caretFont = FontTypes[caretGlyph.FontIndex];
                        if (glyphFont.FontFamily != caretFont.FontFamily)
                        {
                            if (caretFont.FontFamily != FontTypes[0].FontFamily)
                            {
                                string tag = string.Format(@"span style=""font-family: '{0}'""", caretFont.FontFamily);
                                closingTags.Add(tag);
                            }
                            if (glyphFont.FontFamily != FontTypes[0].FontFamily)
                            {
                                string tag = string.Format(@"span style=""font-family: '{0}'""", glyphFont.FontFamily);
                                openingTags.Add(tag);
                            }
                        }
                        if (glyphFont.SizeInPoints != caretFont.SizeInPoints)
                        {
                            if (caretFont.SizeInPoints != FontTypes[0].SizeInPoints)
                            {
                                string tag = string.Format(CultureInfo.InvariantCulture, @"span style=""font-size: {0}pt""", caretFont.SizeInPoints);
                                closingTags.Add(tag);
                            }
                            if (glyphFont.SizeInPoints != FontTypes[0].SizeInPoints)
                            {
                                string tag = string.Format(CultureInfo.InvariantCulture, @"span style=""font-size: {0}pt""", glyphFont.SizeInPoints);
                                openingTags.Add(tag);
                            }
                        }
                        // Bold uses strong when the main font is not bold, and a font-weight
                        // normal span when it is; italic follows the same pattern with em.
                        if (glyphFont.Bold != caretFont.Bold)
                        {
                            if (FontTypes[0].Bold)
                            {
                                string tag = @"span style=""font-weight: normal""";
                                if (glyphFont.Bold)
                                {
                                    closingTags.Add(tag);
                                }
                                else
                                {
                                    openingTags.Add(tag);
                                }
                            }
                            else
                            {
                                string tag = @"strong";
                                if (caretFont.Bold)
                                {
                                    closingTags.Add(tag);
                                }
                                else
                                {
                                    openingTags.Add(tag);
                                }
                            }
                        }
                        if (glyphFont.Italic != caretFont.Italic)
                        {
                            if (FontTypes[0].Italic)
                            {
                                string tag = @"span style=""font-style: normal""";
                                if (glyphFont.Italic)
                                {
                                    closingTags.Add(tag);
                                }
                                else
                                {
                                    openingTags.Add(tag);
                                }
                            }
                            else
                            {
                                string tag = @"em";
                                if (caretFont.Italic)
                                {
                                    closingTags.Add(tag);
                                }
                                else
                                {
                                    openingTags.Add(tag);
                                }
                            }
                        }
                        // Underline and strikethrough share text-decoration. When the main font
                        // has a decoration, the code picks between a none span and re-adding the
                        // other decoration so the combined result stays right.
                        if (glyphFont.Underline != caretFont.Underline)
                        {
                            if (FontTypes[0].Underline)
                            {
                                string tag = @"span style=""text-decoration: none""";
                                if (glyphFont.Underline)
                                {
                                    if (FontTypes[0].Strikethrough && !glyphFont.Strikethrough)
                                    {
                                        openingTags.Add(@"span style=""text-decoration: underline""");
                                    }
                                    else
                                    {
                                        closingTags.Add(tag);
                                        if (caretFont.Strikethrough && glyphFont.Strikethrough)
                                        {
                                            closingTags.Add(@"span style=""text-decoration: line-through""");
                                        }
                                    }
                                }
                                else
                                {
                                    if (FontTypes[0].Strikethrough && !caretFont.Strikethrough)
                                    {
                                        closingTags.Add(@"span style=""text-decoration: underline""");
                                    }
                                    else
                                    {
                                        openingTags.Add(tag);
                                        if (caretFont.Strikethrough && glyphFont.Strikethrough)
                                        {
                                            openingTags.Add(@"span style=""text-decoration: line-through""");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                string tag = @"span style=""text-decoration: underline""";
                                if (caretFont.Underline)
                                {
                                    closingTags.Add(tag);
                                }
                                else
                                {
                                    openingTags.Add(tag);
                                }
                            }
                        }
                        if (glyphFont.Strikethrough != caretFont.Strikethrough)
                        {
                            if (FontTypes[0].Strikethrough)
                            {
                                string tag = @"span style=""text-decoration: none""";
                                if (glyphFont.Strikethrough)
                                {
                                    if (FontTypes[0].Underline && !glyphFont.Underline)
                                    {
                                        openingTags.Add(@"span style=""text-decoration: line-through""");
                                    }
                                    else if (!FontTypes[0].Underline || caretFont.Underline)
                                    {
                                        closingTags.Add(tag);
                                        if (caretFont.Underline && glyphFont.Underline)
                                        {
                                            closingTags.Add(@"span style=""text-decoration: underline""");
                                        }
                                    }
                                }
                                else
                                {
                                    if (FontTypes[0].Underline && !caretFont.Underline)
                                    {
                                        closingTags.Add(@"span style=""text-decoration: line-through""");
                                    }
                                    else if (!FontTypes[0].Underline || glyphFont.Underline)
                                    {
                                        openingTags.Add(tag);
                                        if (caretFont.Underline && glyphFont.Underline)
                                        {
                                            openingTags.Add(@"span style=""text-decoration: underline""");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                string tag = @"span style=""text-decoration: line-through""";
                                if (caretFont.Strikethrough)
                                {
                                    closingTags.Add(tag);
                                }
                                else
                                {
                                    openingTags.Add(tag);
                                }
                            }
                        }
                    }
                    if (Glyphs[i].ForeColorIndex != caretGlyph.ForeColorIndex)
                    {
                        if (caretGlyph.ForeColorIndex != 0)
                        {
                            string tag = string.Format(@"span style=""color: {0}""", ColorTranslator.ToHtml(Colors[caretGlyph.ForeColorIndex]));
                            closingTags.Add(tag);
                        }
                        if (Glyphs[i].ForeColorIndex != 0)
                        {
                            string tag = string.Format(@"span style=""color: {0}""", ColorTranslator.ToHtml(Colors[Glyphs[i].ForeColorIndex]));
                            openingTags.Add(tag);
                        }
                    }
                    if (Glyphs[i].BackColorIndex != caretGlyph.BackColorIndex)
                    {
                        if (caretGlyph.BackColorIndex != 1)
                        {
                            string tag = string.Format(@"span style=""background-color: {0}""", ColorTranslator.ToHtml(Colors[caretGlyph.BackColorIndex]));
                            closingTags.Add(tag);
                        }
                        if (Glyphs[i].BackColorIndex != 1)
                        {
                            string tag = string.Format(@"span style=""background-color: {0}""", ColorTranslator.ToHtml(Colors[Glyphs[i].BackColorIndex]));
                            openingTags.Add(tag);
                        }
                    }
                    // Closing pops the stack until every requested tag is closed, and tags popped
                    // on the way that were not requested are opened again afterwards. Example:
                    // with the stack span, div, strong, em and bold ending, em is popped and
                    // queued to reopen, then strong is popped as requested, giving
                    // </em></strong><em>.
                    if (closingTags.Count > 0)
                    {
                        while (closingTags.Count > 0)
                        {
                            string tagName = tags.Pop();
                            sb.AppendFormat(@"</{0}>", tagName.Split(' ')[0]);
                            int k = closingTags.IndexOf(tagName);
                            if (k > -1)
                            {
                                closingTags.RemoveAt(k);
                            }
                            else
                            {
                                openingTags.Add(tagName);
                            }
                        }
                    }
                    if (openingTags.Count > 0)
                    {
                        foreach (string tag in openingTags)
                        {
                            sb.AppendFormat(@"<{0}>", tag);
                            tags.Push(tag);
                        }
                    }
                    // A math region is written as an img tag whose alt holds the expression text
                    // and whose data-style holds its font and colors, which is all the parser
                    // needs to rebuild it.
                    if (Glyphs[i].IsMath)
                    {
                        MathRegion mathRegion = (MathRegion)Glyphs[i].Object;
                        StringBuilder styleSpan = new StringBuilder();
                        if ((mathRegion.Font.Style & FontfaceStyle.Italic) == FontfaceStyle.Italic)
                        {
                            styleSpan.Append(" font-style: italic;");
                        }
                        if ((mathRegion.Font.Style & FontfaceStyle.Bold) == FontfaceStyle.Bold)
                        {
                            styleSpan.Append(" font-weight: bold;");
                        }
                        if ((mathRegion.Font.Style & FontfaceStyle.Underline) == FontfaceStyle.Underline ||
                            (mathRegion.Font.Style & FontfaceStyle.Strikethrough) == FontfaceStyle.Strikethrough)
                        {
                            styleSpan.Append(" text-decoration:");
                            if ((mathRegion.Font.Style & FontfaceStyle.Underline) == FontfaceStyle.Underline)
                            {
                                styleSpan.Append(" underline");
                            }
                            if ((mathRegion.Font.Style & FontfaceStyle.Strikethrough) == FontfaceStyle.Strikethrough)
                            {
                                styleSpan.Append(" line-through");
                            }
                            styleSpan.Append(";");
                        }
                        string mathStyle = string.Format(CultureInfo.InvariantCulture, @"font-family: '{0}'; font-size: {1}pt;{2} color: {3}; background-color: {4}",
                            mathRegion.Font.FontFamily.Name,
                            mathRegion.Font.Size,
                            styleSpan.ToString(),
                            ColorTranslator.ToHtml(mathRegion.TextColor),
                            ColorTranslator.ToHtml(mathRegion.BackColor));
                        // For clipboard use the rendered image is embedded, as a numbered temp PNG
                        // or as base64 PNG according to the global setting; for storage src is
                        // only "#".
                        if (externalUse)
                        {
                            using (IBitmap mathBitmap = mathRegion.DrawToBitmap())
                            {
                                if (GlobalEnvironment.HtmlImgToClipboard == ImageSharingMode.TemporaryFile)
                                {
                                    imgCount++;
                                    sb.AppendFormat(CultureInfo.InvariantCulture, @"<img src=""file:///{0}"" width=""{1}px"" height=""{2}px"" alt=""{3}"" data-style=""{4}"">",
                                        ImageToTemp(mathBitmap, imgCount.ToString("D3")).Replace('\\', '/'),
                                        mathBitmap.Width,
                                        mathBitmap.Height,
                                        HttpUtility.HtmlEncode(mathRegion.ToString()),
                                        mathStyle);
                                }
                                else
                                {
                                    sb.AppendFormat(CultureInfo.InvariantCulture, @"<img src=""data:image/png;base64,{0}"" width=""{1}px"" height=""{2}px"" alt=""{3}"" data-style=""{4}"">",
                                        ImageToBase64(mathBitmap, ImageFormat.Png),
                                        mathBitmap.Width,
                                        mathBitmap.Height,
                                        HttpUtility.HtmlEncode(mathRegion.ToString()),
                                        mathStyle);
                                }
                            }
                        }
                        else
                        {
                            sb.AppendFormat(CultureInfo.InvariantCulture, @"<img src=""#"" alt=""{0}"" data-style=""{1}"">",
                                HttpUtility.HtmlEncode(mathRegion.ToString()),
                                mathStyle);
                        }
                    }
                    else if (Glyphs[i].IsField)
                    {
                        // A field becomes a span with class object-field and data attributes for
                        // category, type and format, holding the current text as a fallback value.
                        sb.AppendFormat(CultureInfo.InvariantCulture, @"<span class=""object-field"" data-category=""{1}"" data-type=""{2}"" data-format=""{3}"">{0}</span>",
                            HttpUtility.HtmlEncode(Glyphs[i].Text),
                            HttpUtility.HtmlEncode((Glyphs[i].Object as FieldItem).Category),
                            HttpUtility.HtmlEncode((Glyphs[i].Object as FieldItem).Type),
                            HttpUtility.HtmlEncode((Glyphs[i].Object as FieldItem).Format));
                    }
                    else
                    {
                        // Text is HTML-encoded, so "<" and ">" never appear raw in text and the
                        // parser's split on "<" stays aligned with the tags.
                        sb.Append(HttpUtility.HtmlEncode(Glyphs[i].Text));
                    }
                    caretGlyph = Glyphs[i];
                }
            }
            // Whatever is still open, including the last div and the outer span, is closed at the
            // end.
            while (tags.Count > 0)
            {
                string tagName = tags.Pop();
                sb.AppendFormat(@"</{0}>", tagName.Split(' ')[0]);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Parses WriterData markup into a glyph list that ends with a carrier terminator, ready
        /// for InsertGlyphs. The markup is split at "&lt;", a stack holds one style prototype per
        /// open tag, and text after each tag becomes glyphs in the style on top of the stack. Fonts
        /// are collected in a local table and copied into FontTypes only when a glyph uses them;
        /// colors and hyperlinks go straight into this area's tables.
        /// </summary>
        List<Glyph> FromWriterDataToGlyphs(string html)
        {
            GlobalEnvironment.LogInfo(@"> WriterDataToGlyphs");

            if (string.IsNullOrEmpty(html))
            {
                return new List<Glyph>();
            }

            // Line breaks in the markup are dropped; paragraphs come only from div tags.
            html = html.Replace("\r", "").Replace("\n", "");

            Stack<Glyph> caretGlyphs = new Stack<Glyph>();
            List<Glyph> newGlyphs = new List<Glyph>();
            List<FontType> fontTypes = new List<FontType>();
            // Each segment is one tag plus any text after its ">". Example: <span
            // style=".."><div>ab<strong>c</strong></div></span> gives the segments span, div>ab,
            // strong>c, /strong>, /div> and /span>.
            string[] tags = html.Split(new char[] { '<' }, StringSplitOptions.RemoveEmptyEntries);

            // The first segment must be the outer span; any other markup throws.
            if (!tags[0].StartsWith(@"span ", StringComparison.InvariantCultureIgnoreCase))
            {
                throw new Exception(@"Invalid WriterData");
            }

            Dictionary<string, string> tagProperties = ParseTag(tags[0].Split('>')[0]);

            // Defaults come from the area's main font and colors 0 and 1, then the outer span's
            // style overrides them.
            string fontFamily = FontTypes[0].FontFamily;
            float sizeInPoints = FontTypes[0].SizeInPoints;
            StyleType fontStyle = FontTypes[0].GetFontStyle();
            int foreColorIndex = 0;
            int backColorIndex = 1;
            StyleType paragraphAlignment = StyleType.None;
            float paragraphIndent = 0;

            if (tagProperties.ContainsKey(@"style"))
            {
                Dictionary<string, string> styles = ParseStyle(tagProperties[@"style"]);

                if (styles.ContainsKey("font-family"))
                {
                    fontFamily = styles["font-family"].Trim('\'');
                }
                if (styles.ContainsKey("font-size"))
                {
                    sizeInPoints = float.Parse(styles["font-size"].Replace("pt", ""), NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                // Any of weight, style or decoration resets the font style to exactly the listed
                // values.
                if (styles.ContainsKey("font-weight") || styles.ContainsKey("font-style") || styles.ContainsKey("text-decoration"))
                {
                    fontStyle = StyleType.None;
                    if (styles.ContainsKey("font-weight") && styles["font-weight"].IndexOf("bold", StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        fontStyle |= StyleType.Bold;
                    }
                    if (styles.ContainsKey("font-style") && styles["font-style"].IndexOf("italic", StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        fontStyle |= StyleType.Italic;
                    }
                    if (styles.ContainsKey("text-decoration"))
                    {
                        if (styles["text-decoration"].IndexOf("underline", StringComparison.InvariantCultureIgnoreCase) != -1)
                        {
                            fontStyle |= StyleType.Underline;
                        }
                        if (styles["text-decoration"].IndexOf("line-through", StringComparison.InvariantCultureIgnoreCase) != -1)
                        {
                            fontStyle |= StyleType.Strikethrough;
                        }
                    }
                }
                if (styles.ContainsKey("color"))
                {
                    foreColorIndex = GetColorIndex(ColorTranslator.FromHtml(styles["color"].Trim(' ')));
                }
                if (styles.ContainsKey("background-color"))
                {
                    backColorIndex = GetColorIndex(ColorTranslator.FromHtml(styles["background-color"].Trim(' ')));
                }
                // text-align keeps the vertical bits and replaces the horizontal ones; the
                // vertical-align branch below does the reverse.
                if (styles.ContainsKey("text-align"))
                {
                    paragraphAlignment &= StyleType.VerticalAlignments;
                    string value = styles["text-align"];
                    if (value.IndexOf("left", StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        paragraphAlignment |= StyleType.LeftAlignment;
                    }
                    else if (value.IndexOf("center", StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        paragraphAlignment |= StyleType.CenterAlignment;
                    }
                    else if (value.IndexOf("right", StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        paragraphAlignment |= StyleType.RightAlignment;
                    }
                    else if (value.IndexOf("justify", StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        paragraphAlignment |= StyleType.JustifyAlignment;
                    }
                    else
                    {
                        paragraphAlignment |= StyleType.None;
                    }
                }
                if (styles.ContainsKey("vertical-align"))
                {
                    paragraphAlignment &= StyleType.HorizontalAlignments;
                    if (styles["vertical-align"].IndexOf("sub", StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        paragraphAlignment |= StyleType.Subscript;
                    }
                    else if (styles["vertical-align"].IndexOf("sup", StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        paragraphAlignment |= StyleType.Superscript;
                    }
                }
                if (styles.ContainsKey("margin-left"))
                {
                    paragraphIndent = float.Parse(styles["margin-left"].Replace("pt", ""), NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                // Parsing into an empty area makes the outer span the area's own main style: line
                // spacing, font 0, colors 0 and 1, alignment and indent. The parsed colors are
                // copied into slots 0 and 1, and the indices are reset to those slots.
                if (Glyphs.Count == 1)
                {
                    if (styles.ContainsKey("line-height"))
                    {
                        string value = styles["line-height"];
                        if (value.Contains("pt"))
                        {
                            IsExactLineSpacing = true;
                            LineSpacing = float.Parse(value.Replace("pt", ""), NumberStyles.Float, CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            IsExactLineSpacing = false;
                            // Percentages are divided by 100, so "115%" gives 1.15.
                            LineSpacing = float.Parse(value.TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture) / 100;
                        }
                    }
                    FontTypes[0] = new FontType(fontFamily, sizeInPoints, fontStyle);
                    Colors[0] = Colors[foreColorIndex];
                    foreColorIndex = 0;
                    Colors[1] = Colors[backColorIndex];
                    backColorIndex = 1;
                    Alignments = paragraphAlignment;
                    Indent = paragraphIndent;
                }
            }

            fontTypes.Add(new FontType(fontFamily, sizeInPoints, fontStyle));
            // Bottom of the stack: the main style prototype, using local font 0.
            caretGlyphs.Push(new Glyph("", 0, foreColorIndex, backColorIndex, paragraphAlignment, paragraphIndent));

            // The last two segments are not processed. For markup that ends with the outer div and
            // span closing tags, this keeps the last paragraph from gaining a newline glyph, and
            // the terminator below takes its style from the stack.
            for (int i = 1; i < tags.Length - 2; i++)
            {
                // Working copy of the current style: each opening tag pushes a modified copy and
                // each closing tag pops.
                Glyph caretGlyph = caretGlyphs.Peek().Clone();

                if (tags[i].StartsWith("/"))
                {
                    // Closing a div ends a paragraph with a newline glyph in the div's style, with
                    // the font mapped from the local table into FontTypes. A single-line area
                    // stops at the first paragraph end.
                    if (tags[i].Equals("/div>"))
                    {
                        if (!Multiline)
                        {
                            break;
                        }
                        int typeIndex = FontTypes.IndexOf(fontTypes[caretGlyph.FontIndex]);
                        if (typeIndex == -1)
                        {
                            FontTypes.Add(fontTypes[caretGlyph.FontIndex].Clone());
                            typeIndex = FontTypes.Count - 1;
                        }
                        newGlyphs.Add(new Glyph("\n", caretGlyph) { FontIndex = typeIndex });
                    }
                    caretGlyphs.Pop();
                }
                else if (tags[i].StartsWith(@"div", StringComparison.InvariantCultureIgnoreCase))
                {
                    // A styled div sets the paragraph's alignment and indent and its line-end
                    // style, starting from the outer span's values rather than from the enclosing
                    // tag.
                    Dictionary<string, string> tagDivProperties = ParseTag(tags[i].Split('>')[0]);
                    if (tagDivProperties.ContainsKey(@"style"))
                    {
                        Dictionary<string, string> tagDivStyles = ParseStyle(tagDivProperties[@"style"]);
                        StyleType caretDivAlignment = paragraphAlignment & StyleType.HorizontalAlignments;

                        if (tagDivStyles.ContainsKey(@"text-align"))
                        {
                            string value = tagDivStyles[@"text-align"];
                            if (value.IndexOf("left", StringComparison.InvariantCultureIgnoreCase) != -1)
                            {
                                caretDivAlignment = StyleType.LeftAlignment;
                            }
                            else if (value.IndexOf("center", StringComparison.InvariantCultureIgnoreCase) != -1)
                            {
                                caretDivAlignment = StyleType.CenterAlignment;
                            }
                            else if (value.IndexOf("right", StringComparison.InvariantCultureIgnoreCase) != -1)
                            {
                                caretDivAlignment = StyleType.RightAlignment;
                            }
                            else if (value.IndexOf("justify", StringComparison.InvariantCultureIgnoreCase) != -1)
                            {
                                caretDivAlignment = StyleType.JustifyAlignment;
                            }
                            else
                            {
                                caretDivAlignment = StyleType.None;
                            }
                        }

                        float caretDivIndent = paragraphIndent;
                        if (tagDivStyles.ContainsKey(@"margin-left"))
                        {
                            caretDivIndent = float.Parse(tagDivStyles["margin-left"].Replace("pt", ""), NumberStyles.Float, CultureInfo.InvariantCulture);
                        }

                        string caretDivFontFamily = fontTypes[0].FontFamily;
                        if (tagDivStyles.ContainsKey("font-family"))
                        {
                            caretDivFontFamily = tagDivStyles["font-family"].Trim('\'');
                        }
                        float caretDivSizeInPoints = fontTypes[0].SizeInPoints;
                        if (tagDivStyles.ContainsKey("font-size"))
                        {
                            caretDivSizeInPoints = float.Parse(tagDivStyles["font-size"].Replace("pt", ""), NumberStyles.Float, CultureInfo.InvariantCulture);
                        }

                        FontStyle caretDivFontStyle = fontTypes[0].MainFont.Font.Style;
                        if (tagDivStyles.ContainsKey("font-style"))
                        {
                            if (tagDivStyles["font-style"].IndexOf("italic", StringComparison.InvariantCultureIgnoreCase) != -1)
                            {
                                caretDivFontStyle |= FontStyle.Italic;
                            }
                            else
                            {
                                caretDivFontStyle &= ~FontStyle.Italic;
                            }
                        }
                        if (tagDivStyles.ContainsKey("font-weight"))
                        {
                            if (tagDivStyles["font-weight"].IndexOf("bold", StringComparison.InvariantCultureIgnoreCase) != -1)
                            {
                                caretDivFontStyle |= FontStyle.Bold;
                            }
                            else
                            {
                                caretDivFontStyle &= ~FontStyle.Bold;
                            }
                        }
                        if (tagDivStyles.ContainsKey("text-decoration"))
                        {
                            if (tagDivStyles["text-decoration"].IndexOf("none", StringComparison.InvariantCultureIgnoreCase) != -1)
                            {
                                caretDivFontStyle &= ~FontStyle.Underline;
                                caretDivFontStyle &= ~FontStyle.Strikeout;
                            }
                            else
                            {
                                if (tagDivStyles["text-decoration"].IndexOf("underline", StringComparison.InvariantCultureIgnoreCase) != -1)
                                {
                                    caretDivFontStyle |= FontStyle.Underline;
                                }
                                if (tagDivStyles["text-decoration"].IndexOf("line-through", StringComparison.InvariantCultureIgnoreCase) != -1)
                                {
                                    caretDivFontStyle |= FontStyle.Strikeout;
                                }
                            }
                        }

                        // The local table is searched for an equal font; when one exists, the new
                        // one is disposed and the existing index is used.
                        FontType fontType = new FontType(new Font(caretDivFontFamily, caretDivSizeInPoints, caretDivFontStyle));
                        int caretDivFontType = fontTypes.IndexOf(fontType);
                        if (caretDivFontType == -1)
                        {
                            fontTypes.Add(fontType);
                            caretDivFontType = fontTypes.Count - 1;
                        }
                        else
                        {
                            fontType.Dispose();
                        }

                        int caretDivForeColorIndex = foreColorIndex;
                        if (tagDivStyles.ContainsKey("color"))
                        {
                            Color caretDivForeColor = ColorTranslator.FromHtml(tagDivStyles["color"].Trim(' '));
                            caretDivForeColorIndex = GetColorIndex(caretDivForeColor);
                        }
                        int caretDivBackColorIndex = backColorIndex;
                        if (tagDivStyles.ContainsKey("background-color"))
                        {
                            Color caretDivBackColor = ColorTranslator.FromHtml(tagDivStyles["background-color"].Trim(' '));
                            caretDivBackColorIndex = GetColorIndex(caretDivBackColor);
                        }

                        bool caretDivSubscript = ((paragraphAlignment & StyleType.Subscript) == StyleType.Subscript);
                        bool caretDivSuperscript = ((paragraphAlignment & StyleType.Superscript) == StyleType.Superscript);

                        if (tagDivStyles.ContainsKey("vertical-align"))
                        {
                            caretDivSubscript = false;
                            caretDivSuperscript = false;
                            if (tagDivStyles["vertical-align"].IndexOf("sub", StringComparison.InvariantCultureIgnoreCase) != -1)
                            {
                                caretDivSubscript = true;
                            }
                            else if (tagDivStyles["vertical-align"].IndexOf("sup", StringComparison.InvariantCultureIgnoreCase) != -1)
                            {
                                caretDivSuperscript = true;
                            }
                        }
                        caretGlyphs.Push(new Glyph(@"", caretGlyph)
                        {
                            FontIndex = caretDivFontType,
                            ForeColorIndex = caretDivForeColorIndex,
                            BackColorIndex = caretDivBackColorIndex,
                            Subscript = caretDivSubscript,
                            Superscript = caretDivSuperscript,
                            ParagraphAlignment = caretDivAlignment,
                            ParagraphIndent = caretDivIndent
                        });
                    }
                    else
                    {
                        // A div without style goes back to the main style.
                        caretGlyphs.Push(new Glyph(@"", 0, foreColorIndex, backColorIndex, paragraphAlignment, paragraphIndent));
                    }


                }
                else if (tags[i].StartsWith("span ", StringComparison.InvariantCultureIgnoreCase))
                {
                    string[] tagForSplit = tags[i].Split(new char[] { '>' }, StringSplitOptions.None);
                    Dictionary<string, string> tagSpanProperties = ParseTag(tagForSplit[0]);

                    // A field span is recognized only when its text is followed directly by the
                    // closing span. Its value comes from the global dictionary, then the local
                    // one, then the stored text.
                    if (tagSpanProperties.ContainsKey(@"class") && tagSpanProperties[@"class"].Equals(@"object-field", StringComparison.InvariantCultureIgnoreCase) && tags[i + 1].StartsWith("/span>", StringComparison.InvariantCultureIgnoreCase))
                    {
                        FieldItem fieldItem = new FieldItem(HttpUtility.HtmlDecode(tagSpanProperties[@"data-category"]), HttpUtility.HtmlDecode(tagSpanProperties[@"data-type"]), HttpUtility.HtmlDecode(tagSpanProperties[@"data-format"]));
                        string fieldValue = GlobalEnvironment.FieldDictionary.GetValue(fieldItem);
                        if (fieldValue.Equals("#"))
                        {
                            fieldValue = FieldDictionary.GetValue(fieldItem);
                        }
                        if (fieldValue.Equals("#") && !string.IsNullOrEmpty(tagForSplit[1]))
                        {
                            fieldValue = HttpUtility.HtmlDecode(tagForSplit[1]);
                        }
                        Glyph item = new Glyph(fieldValue, caretGlyph)
                        {
                            IsField = true
                        };
                        item.Object = fieldItem;
                        // Fields and math never carry vertical alignment bits in their paragraph
                        // alignment.
                        item.ParagraphAlignment &= ~StyleType.VerticalAlignments;
                        int typeIndex = FontTypes.IndexOf(fontTypes[item.FontIndex]);
                        if (typeIndex == -1)
                        {
                            FontTypes.Add(fontTypes[item.FontIndex].Clone());
                            typeIndex = FontTypes.Count - 1;
                        }
                        item.FontIndex = typeIndex;
                        newGlyphs.Add(item);
                        // A placeholder is pushed so the following closing span pops it, and
                        // continue skips the text step, so the field text is not added again as
                        // glyphs.
                        caretGlyphs.Push(new Glyph(@"", caretGlyph));
                        continue;
                    }

                    // Other spans must have a style attribute. Font changes start from the current
                    // font and change only the listed properties.
                    Dictionary<string, string> tagSpanStyles = ParseStyle(tagSpanProperties[@"style"]);

                    int caretSpanFontType = caretGlyph.FontIndex;
                    if (tagSpanStyles.ContainsKey("font-family") || tagSpanStyles.ContainsKey("font-size") || tagSpanStyles.ContainsKey("font-weight")
                        || tagSpanStyles.ContainsKey("font-style") || tagSpanStyles.ContainsKey("text-decoration"))
                    {
                        string caretSpanFontFamily = fontTypes[caretGlyph.FontIndex].FontFamily;
                        if (tagSpanStyles.ContainsKey("font-family"))
                        {
                            caretSpanFontFamily = tagSpanStyles["font-family"].Trim('\'');
                        }
                        float caretSpanSizeInPoints = fontTypes[caretGlyph.FontIndex].SizeInPoints;
                        if (tagSpanStyles.ContainsKey("font-size"))
                        {
                            caretSpanSizeInPoints = float.Parse(tagSpanStyles["font-size"].Replace("pt", ""), NumberStyles.Float, CultureInfo.InvariantCulture);
                        }

                        FontStyle caretSpanFontStyle = fontTypes[caretGlyph.FontIndex].MainFont.Font.Style;
                        if (tagSpanStyles.ContainsKey("font-style"))
                        {
                            if (tagSpanStyles["font-style"].IndexOf("italic", StringComparison.InvariantCultureIgnoreCase) != -1)
                            {
                                caretSpanFontStyle |= FontStyle.Italic;
                            }
                            else
                            {
                                caretSpanFontStyle &= ~FontStyle.Italic;
                            }
                        }
                        if (tagSpanStyles.ContainsKey("font-weight"))
                        {
                            if (tagSpanStyles["font-weight"].IndexOf("bold", StringComparison.InvariantCultureIgnoreCase) != -1)
                            {
                                caretSpanFontStyle |= FontStyle.Bold;
                            }
                            else
                            {
                                caretSpanFontStyle &= ~FontStyle.Bold;
                            }
                        }
                        if (tagSpanStyles.ContainsKey("text-decoration"))
                        {
                            if (tagSpanStyles["text-decoration"].IndexOf("none", StringComparison.InvariantCultureIgnoreCase) != -1)
                            {
                                caretSpanFontStyle &= ~FontStyle.Underline;
                                caretSpanFontStyle &= ~FontStyle.Strikeout;
                            }
                            else
                            {
                                if (tagSpanStyles["text-decoration"].IndexOf("underline", StringComparison.InvariantCultureIgnoreCase) != -1)
                                {
                                    caretSpanFontStyle |= FontStyle.Underline;
                                }
                                if (tagSpanStyles["text-decoration"].IndexOf("line-through", StringComparison.InvariantCultureIgnoreCase) != -1)
                                {
                                    caretSpanFontStyle |= FontStyle.Strikeout;
                                }
                            }
                        }

                        FontType spanFontType = new FontType(new Font(caretSpanFontFamily, caretSpanSizeInPoints, caretSpanFontStyle));
                        caretSpanFontType = fontTypes.IndexOf(spanFontType);
                        if (caretSpanFontType == -1)
                        {
                            fontTypes.Add(spanFontType);
                            caretSpanFontType = fontTypes.Count - 1;
                        }
                        else
                        {
                            spanFontType.Dispose();
                        }
                    }

                    int caretSpanForeColorIndex = caretGlyph.ForeColorIndex;
                    if (tagSpanStyles.ContainsKey("color"))
                    {
                        Color caretSpanForeColor = ColorTranslator.FromHtml(tagSpanStyles["color"].Trim(' '));
                        caretSpanForeColorIndex = GetColorIndex(caretSpanForeColor);
                    }
                    int caretSpanBackColorIndex = caretGlyph.BackColorIndex;
                    if (tagSpanStyles.ContainsKey("background-color"))
                    {
                        Color caretSpanBackColor = ColorTranslator.FromHtml(tagSpanStyles["background-color"].Trim(' '));
                        caretSpanBackColorIndex = GetColorIndex(caretSpanBackColor);
                    }
                    bool caretSpanSubscript = caretGlyph.Subscript;
                    bool caretSpanSuperscript = caretGlyph.Superscript;

                    if (tagSpanStyles.ContainsKey("vertical-align"))
                    {
                        caretSpanSubscript = false;
                        caretSpanSuperscript = false;
                        if (tagSpanStyles["vertical-align"].IndexOf("sub", StringComparison.InvariantCultureIgnoreCase) != -1)
                        {
                            caretSpanSubscript = true;
                        }
                        else if (tagSpanStyles["vertical-align"].IndexOf("sup", StringComparison.InvariantCultureIgnoreCase) != -1)
                        {
                            caretSpanSuperscript = true;
                        }
                    }
                    caretGlyphs.Push(new Glyph(@"", caretGlyph)
                    {
                        FontIndex = caretSpanFontType,
                        ForeColorIndex = caretSpanForeColorIndex,
                        BackColorIndex = caretSpanBackColorIndex,
                        Subscript = caretSpanSubscript,
                        Superscript = caretSpanSuperscript
                    });
                }
                else if (tags[i].StartsWith("strong", StringComparison.InvariantCultureIgnoreCase))
                {
                    // strong and em add bold or italic to the current font; sub and sup set one
                    // script flag and clear the other.
                    Font baseFont = fontTypes[caretGlyph.FontIndex].MainFont.Font;
                    FontType fontType = new FontType(new Font(baseFont, FontStyle.Bold | baseFont.Style));
                    int typeIndex = fontTypes.IndexOf(fontType);
                    if (typeIndex == -1)
                    {
                        fontTypes.Add(fontType);
                        typeIndex = fontTypes.Count - 1;
                    }
                    else
                    {
                        fontType.Dispose();
                    }
                    caretGlyphs.Push(new Glyph(@"", caretGlyph) { FontIndex = typeIndex });
                }
                else if (tags[i].StartsWith("em", StringComparison.InvariantCultureIgnoreCase))
                {
                    Font baseFont = fontTypes[caretGlyph.FontIndex].MainFont.Font;
                    FontType fontType = new FontType(new Font(baseFont, FontStyle.Italic | baseFont.Style));
                    int typeIndex = fontTypes.IndexOf(fontType);
                    if (typeIndex == -1)
                    {
                        fontTypes.Add(fontType);
                        typeIndex = fontTypes.Count - 1;
                    }
                    else
                    {
                        fontType.Dispose();
                    }
                    caretGlyphs.Push(new Glyph(@"", caretGlyph) { FontIndex = typeIndex });
                }
                else if (tags[i].StartsWith("sub", StringComparison.InvariantCultureIgnoreCase))
                {
                    caretGlyphs.Push(new Glyph(@"", caretGlyph) { Subscript = true, Superscript = false });
                }
                else if (tags[i].StartsWith("sup", StringComparison.InvariantCultureIgnoreCase))
                {
                    caretGlyphs.Push(new Glyph(@"", caretGlyph) { Subscript = false, Superscript = true });
                }
                else if (tags[i].StartsWith("a ", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Link targets are decoded and shared through the Hyperlinks table.
                    Dictionary<string, string> tagLinkProperties = ParseTag(tags[i].Split('>')[0]);
                    if (tagLinkProperties.ContainsKey(@"href"))
                    {
                        string href = HttpUtility.HtmlDecode(tagLinkProperties[@"href"]);
                        int linkIndex = Hyperlinks.IndexOf(href);
                        if (linkIndex == -1)
                        {
                            Hyperlinks.Add(href);
                            linkIndex = Hyperlinks.Count - 1;
                        }
                        caretGlyphs.Push(new Glyph(@"", caretGlyph) { LinkIndex = linkIndex });
                    }
                }
                else if (tags[i].StartsWith("img ", StringComparison.InvariantCultureIgnoreCase))
                {
                    Dictionary<string, string> tagImgProperties = ParseTag(tags[i].Split('>')[0]);
                    if (tagImgProperties.ContainsKey(@"alt") && tagImgProperties.ContainsKey(@"data-style"))
                    {
                        // A math image becomes a "#" glyph holding a new MathRegion built from
                        // data-style (colors, font family, size and style) and from the alt
                        // expression; the image itself is ignored.
                        Glyph caretImgGlyph = new Glyph("#", caretGlyph);
                        caretImgGlyph.ParagraphAlignment &= ~StyleType.VerticalAlignments;
                        int typeIndex = FontTypes.IndexOf(fontTypes[caretImgGlyph.FontIndex]);
                        if (typeIndex == -1)
                        {
                            FontTypes.Add(fontTypes[caretImgGlyph.FontIndex].Clone());
                            typeIndex = FontTypes.Count - 1;
                        }
                        caretImgGlyph.FontIndex = typeIndex;

                        Dictionary<string, string> styles = ParseStyle(tagImgProperties[@"data-style"]);
                        FontStyle imgStyle = FontStyle.Regular;
                        if (styles.ContainsKey("font-weight") && styles["font-weight"].IndexOf("bold", StringComparison.InvariantCultureIgnoreCase) != -1)
                        {
                            imgStyle |= FontStyle.Bold;
                        }
                        if (styles.ContainsKey("font-style") && styles["font-style"].IndexOf("italic", StringComparison.InvariantCultureIgnoreCase) != -1)
                        {
                            imgStyle |= FontStyle.Italic;
                        }
                        if (styles.ContainsKey("text-decoration"))
                        {
                            if (styles["text-decoration"].IndexOf("underline", StringComparison.InvariantCultureIgnoreCase) != -1)
                            {
                                imgStyle |= FontStyle.Underline;
                            }
                            if (styles["text-decoration"].IndexOf("line-through", StringComparison.InvariantCultureIgnoreCase) != -1)
                            {
                                imgStyle |= FontStyle.Strikeout;
                            }
                        }

                        MathRegion mathRegion = new MathRegion(SessionProfile);
                        mathRegion.Optimization = OptimizationType.No_Optimization;
                        mathRegion.TextColor = ColorTranslator.FromHtml(styles["color"].Trim(' '));
                        mathRegion.BackColor = ColorTranslator.FromHtml(styles["background-color"].Trim(' '));
                        mathRegion.Font = new FontInfo(styles["font-family"].Trim('\''), float.Parse(styles["font-size"].Replace("pt", ""), NumberStyles.Float, CultureInfo.InvariantCulture), imgStyle);
                        try
                        {
                            // The expression text is converted from the standard decimal symbol
                            // and argument separator to the current ones before parsing.
                            mathRegion.Terms = TermsConverter.ToTerms(Converter.CorrectExpressionString(HttpUtility.HtmlDecode(tagImgProperties[@"alt"]),
                                GlobalProfile.DecimalSymbolStandard, GlobalParams.DecimalSymbol,
                                GlobalProfile.ArgumentsSeparatorStandard, GlobalParams.ArgumentsSeparator));
                            mathRegion.PrePainter();
                        }
                        catch
                        {
                            // An expression that cannot be parsed becomes a single "#" term marked
                            // as the error term, so the glyph still loads.
                            mathRegion.Terms = new Term[] { new Term("#", TermType.Id, 0) };
                            mathRegion.ErrorTerm = 0;
                            mathRegion.PrePainter();
                        }
                        caretImgGlyph.IsMath = true;
                        caretImgGlyph.Object = mathRegion;
                        newGlyphs.Add(caretImgGlyph);
                    }
                }
                else
                {
                    // An unknown tag pushes a placeholder prototype in the main style, so its
                    // closing tag has something to pop.
                    caretGlyphs.Push(new Glyph(@"[UNHANDLED]", 0, foreColorIndex, backColorIndex, paragraphAlignment, paragraphIndent));
                }

                // A segment that does not end in ">" has text after its tag. The style is read
                // from the stack again, so text after a closing tag gets the enclosing style.
                if (tags[i][tags[i].Length - 1] != '>')
                {
                    caretGlyph = caretGlyphs.Peek().Clone();
                    string itemEx = tags[i].Split(new char[] { '>' }, StringSplitOptions.None)[1];
                    // &nbsp; on its own marks an empty paragraph and adds nothing. Other text is
                    // decoded and split into text elements as typed text is, but control
                    // characters are kept.
                    if (!itemEx.Equals("&nbsp;"))
                    {
                        itemEx = HttpUtility.HtmlDecode(itemEx);
                        int typeIndex = FontTypes.IndexOf(fontTypes[caretGlyph.FontIndex]);
                        if (typeIndex == -1)
                        {
                            FontTypes.Add(fontTypes[caretGlyph.FontIndex].Clone());
                            typeIndex = FontTypes.Count - 1;
                        }
                        caretGlyph.FontIndex = typeIndex;
                        List<Glyph> exGlyphs = new List<Glyph>();
                        for (TextElementEnumerator enumerator = StringInfo.GetTextElementEnumerator(itemEx); enumerator.MoveNext();)
                        {
                            string glyph = enumerator.GetTextElement();
                            exGlyphs.Add(new Glyph(glyph, caretGlyph));
                        }
                        newGlyphs.AddRange(exGlyphs);
                    }
                }
            }
            // The terminator takes the style left on top of the stack, and InsertGlyphs passes
            // that style to the line end at the insertion point.
            Glyph lastGlyph = caretGlyphs.Peek().Clone();
            int lastTypeIndex = FontTypes.IndexOf(fontTypes[lastGlyph.FontIndex]);
            if (lastTypeIndex == -1)
            {
                FontTypes.Add(fontTypes[lastGlyph.FontIndex].Clone());
                lastTypeIndex = FontTypes.Count - 1;
            }
            lastGlyph.FontIndex = lastTypeIndex;
            newGlyphs.Add(new Glyph("[-]", lastGlyph));
            // The local fonts are disposed because every one a glyph uses was cloned into
            // FontTypes.
            for (int i = 0; i < fontTypes.Count; i++)
            {
                fontTypes[i].Dispose();
            }
            return newGlyphs;
        }

        /// <summary>
        /// Reads name="value" attributes from inside a tag into a dictionary with lower-case names;
        /// a repeated name keeps its last value. Values cannot contain a quote or "&gt;", which
        /// HTML encoding of the written values guarantees.
        /// </summary>
        Dictionary<string, string> ParseTag(string tag)
        {
            Regex myRegex = new Regex("\\s+([a-z]+[a-z0-9-]*)=\"([^\">]*)\"", RegexOptions.IgnoreCase);
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            foreach (Match match in myRegex.Matches(tag))
            {
                CaptureCollection keyMatches = match.Groups[1].Captures;
                CaptureCollection valueMatches = match.Groups[2].Captures;

                for (int j = 0; j < keyMatches.Count; j++)
                {
                    dictionary[keyMatches[j].Value.ToLowerInvariant()] = valueMatches[j].Value;
                }
            }
            return dictionary;
        }
        /// <summary>
        /// Reads "name: value" declarations separated by semicolons. Names are lower-cased and
        /// values kept as written, so callers trim quotes and units themselves.
        /// </summary>
        Dictionary<string, string> ParseStyle(string style)
        {
            Regex myRegex = new Regex("([a-z]+[a-z-]*):\\s*([^;]*);?", RegexOptions.IgnoreCase);
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            foreach (Match match in myRegex.Matches(style))
            {
                CaptureCollection keyMatches = match.Groups[1].Captures;
                CaptureCollection valueMatches = match.Groups[2].Captures;

                for (int j = 0; j < keyMatches.Count; j++)
                {
                    dictionary[keyMatches[j].Value.ToLowerInvariant()] = valueMatches[j].Value;
                }
            }
            return dictionary;
        }
        /// <summary>
        /// Returns the index of an equal color in Colors and appends the color when it is missing;
        /// the table only grows until Clear.
        /// </summary>
        int GetColorIndex(Color color)
        {
            int colorIndex = Colors.IndexOf(color);
            if (colorIndex == -1)
            {
                Colors.Add(color);
                colorIndex = Colors.Count - 1;
            }
            return colorIndex;
        }
        /// <summary>
        /// Returns the index of an equal font in FontTypes. The call takes ownership of the
        /// argument, adding it when new or disposing it when an equal entry exists, so callers must
        /// not use it afterwards.
        /// </summary>
        int GetFontTypeIndex(FontType fontType)
        {
            int fontTypeIndex = FontTypes.IndexOf(fontType);
            if (fontTypeIndex < 0)
            {
                FontTypes.Add(fontType);
                fontTypeIndex = FontTypes.Count - 1;
            }
            else
            {
                fontType.Dispose();
            }
            return fontTypeIndex;
        }

        /// <summary>
        /// Rounds number up to a multiple of multiplier, for tab stops; a zero multiplier gives 0.
        /// Example: 50 and 48 give 96, and 96 and 48 stay 96.
        /// </summary>
        int RoundUp(int number, int multiplier)
        {
            if (multiplier == 0)
            {
                return 0;
            }
            return (number + multiplier - 1) / multiplier * multiplier;
        }
        string ColorToHTML(Color color)
        {
            if (color.A == 0)
            {
                return "transparent";
            }
            else
            {
                return string.Format(@"#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
            }
        }
        /// <summary>
        /// Returns the bitmap's PNG bytes as base64, for inline img data.
        /// </summary>
        string ImageToBase64(IBitmap image, ImageFormat format)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                image.Unwrap<Bitmap>().Save(stream, format);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
        /// <summary>
        /// Saves the bitmap as name.png in the global temp directory and returns the path; a later
        /// save with the same name replaces the file.
        /// </summary>
        string ImageToTemp(IBitmap image, string name)
        {
            string filename = Path.Combine(GlobalEnvironment.TempDirectory, string.Format(@"{0}.png", name));
            image.Unwrap<Bitmap>().Save(filename, ImageFormat.Png);
            return filename;
        }
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, e);
        }
        /// <summary>
        /// Raises PropertyChanged. After a size change, the next notification is reported once as
        /// "Size" instead of its own name.
        /// </summary>
        internal void OnWriterAreaChanged(string propertyName)
        {
            if (SizeChanged)
            {
                propertyName = "Size";
                SizeChanged = false;
            }
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Looks up worksheet metadata for the fields: first the area's language, then the global
        /// three-letter language, then "ENG". When none exists, or the parent has no parent, an
        /// empty info is returned; Parent itself must be set.
        /// </summary>
        WorksheetInfo GetWorksheetInfo()
        {
            if (Parent.Parent != null)
            {
                Dictionary<string, WorksheetInfo> WorksheetInfoDictionary = Parent.Parent.MetaData;
                try
                {
                    return WorksheetInfoDictionary[CurrentLanguage];
                }
                catch
                {
                    try
                    {
                        return WorksheetInfoDictionary[GlobalParams.CurLang3Letter];
                    }
                    catch
                    {
                        try
                        {
                            return WorksheetInfoDictionary[@"ENG"];
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return new WorksheetInfo(@"");
        }

        /// <summary>
        /// For a selected math object, a new Font built from the region is returned and the caller
        /// owns it. Otherwise the caret font from FontTypes is returned; it belongs to the table
        /// and must not be disposed.
        /// </summary>
        internal Font GetSelectionFont()
        {
            if (SelectedObject > -1 && Glyphs[SelectedObject].IsMath)
            {
                MathRegion mathRegion = Glyphs[SelectedObject].Object as MathRegion;
                return new Font(mathRegion.Font.Name, mathRegion.Font.Size, mathRegion.Font.Style);
            }
            return FontTypes[CaretPrototype.FontIndex].MainFont.Font;
        }

        /// <summary>
        /// For a selected math object, returns a prototype using the region's font and colors
        /// registered in this area's tables; otherwise returns the caret prototype itself.
        /// </summary>
        internal Glyph GetSelectionPrototype()
        {
            if (SelectedObject > -1 && Glyphs[SelectedObject].IsMath)
            {
                MathRegion mathRegion = Glyphs[SelectedObject].Object as MathRegion;
                int FontTypeIndex = GetFontTypeIndex(new FontType(new Font(mathRegion.Font.Name, mathRegion.Font.Size, mathRegion.Font.Style)));
                int ForeColorIndex = GetColorIndex(mathRegion.TextColor);
                int BackColorIndex = GetColorIndex(mathRegion.BackColor);
                return new Glyph("", FontTypeIndex, ForeColorIndex, BackColorIndex, CaretPrototype.ParagraphAlignment, CaretPrototype.ParagraphIndent);
            }
            return CaretPrototype;
        }
        internal Color GetColor(int i)
        {
            return Colors[i];
        }
        /// <summary>
        /// Finds a glyph's paragraph through its Line and that line's Parent. The result is valid
        /// only since the last reflow, so code that edits Glyphs reads it before changing the list.
        /// </summary>
        internal int GetParagraphIndex(int glyphIndex)
        {
            return Lines[Glyphs[glyphIndex].Line].Parent;
        }

        /// <summary>
        /// When the position lies inside a word, with letters or digits on both sides, it widens to
        /// the whole word as [start, end) and sets length; otherwise the reference values are left
        /// unchanged. Example: in "hello", index 2 gives 0, 5 and 5, while at index 0 or 5 nothing
        /// changes.
        /// </summary>
        internal void GetWordBounds(int index, ref int start, ref int end, ref int length)
        {
            if (index > 0 && index < Glyphs.Count - 1 && Char.IsLetterOrDigit(Glyphs[index - 1].Text[0]) && Char.IsLetterOrDigit(Glyphs[index].Text[0]))
            {
                start = index - 1;
                while (start > 0)
                {
                    if (!Char.IsLetterOrDigit(Glyphs[start - 1].Text[0]))
                    {
                        break;
                    }
                    start--;
                }

                end = index;
                while (end < Glyphs.Count - 1)
                {
                    if (!Char.IsLetterOrDigit(Glyphs[end].Text[0]))
                    {
                        break;
                    }
                    end++;
                }
                length = end - start;
            }
        }
        internal void GetHyperlinkBounds(int index, ref int start, ref int end, ref int length)
        {
            if (index > 0 && index < Glyphs.Count)
            {
                bool pivotEx = (Glyphs[index - 1].LinkIndex > -1 || Glyphs[index].LinkIndex > -1);
                if (pivotEx || !Char.IsWhiteSpace(Glyphs[index].Text[0]))
                {
                    start = index;
                    while (start > 0)
                    {
                        if ((pivotEx && Glyphs[start - 1].LinkIndex < 0) || (!pivotEx && (Char.IsWhiteSpace(Glyphs[start - 1].Text[0]) || Glyphs[start - 1].LinkIndex > -1)))
                        {
                            break;
                        }
                        start--;
                    }

                    end = index;
                    while (end < Glyphs.Count - 1)
                    {
                        if ((pivotEx && Glyphs[end].LinkIndex < 0) || (!pivotEx && (Char.IsWhiteSpace(Glyphs[end].Text[0]) || Glyphs[end].LinkIndex > -1)))
                        {
                            break;
                        }
                        end++;
                    }
                    length = end - start;
                }
            }
        }


        internal void ChangeFontFamily(FontFamily fontFamily)
        {
            int start = SelectionStart;
            int end = SelectionEnd;
            int length = SelectionLength;

            if (SelectionLength == 0)
            {
                GetWordBounds(CaretIndex, ref start, ref end, ref length);
            }

            if (length == 0)
            {
                Font oldFont = FontTypes[CaretPrototype.FontIndex].MainFont.Font;
                if (oldFont.FontFamily != fontFamily)
                {
                    FontType newFont = new FontType(new Font(fontFamily, oldFont.SizeInPoints, oldFont.Style));
                    CaretPrototype.FontIndex = GetFontTypeIndex(newFont);
                    CaretHasCustomStyle = true;
                    if (CaretIndex == Lines[CaretLine].LastGlyph)
                    {
                        Glyphs[CaretIndex].FontIndex = CaretPrototype.FontIndex;
                    }
                    UpdateParagraphs(CaretIndex, CaretIndex);
                }
            }
            else
            {
                if (SelectedObject == start && Glyphs[start].IsMath)
                {
                    MathRegion mathRegion = Glyphs[start].Object as MathRegion;
                    if (mathRegion.Font.FontFamily.Name != fontFamily.Name)
                    {
                        mathRegion.Font = new FontInfo(fontFamily.Name, mathRegion.Font.Size, mathRegion.Font.Style);
                        mathRegion.PrePainter();
                    }
                }
                else
                {
                    for (int i = start; i < end; i++)
                    {
                        Font oldFont = FontTypes[Glyphs[i].FontIndex].MainFont.Font;
                        if (oldFont.FontFamily != fontFamily)
                        {
                            FontType newFont = new FontType(new Font(fontFamily, oldFont.SizeInPoints, oldFont.Style));
                            Glyphs[i].FontIndex = GetFontTypeIndex(newFont);
                        }
                    }
                }

                UpdatePrototypeStyle();
                UpdateGlyphsSizes(start, end);
                UpdateParagraphs(start, end);
            }

            OnWriterAreaChanged("Style");
        }

        internal void ChangeFontSize(float sizeInPoints)
        {
            int start = SelectionStart;
            int end = SelectionEnd;
            int length = SelectionLength;

            if (SelectionLength == 0)
            {
                GetWordBounds(CaretIndex, ref start, ref end, ref length);
            }

            if (length == 0)
            {
                Font oldFont = FontTypes[CaretPrototype.FontIndex].MainFont.Font;
                if (oldFont.SizeInPoints != sizeInPoints)
                {
                    FontType newFont = new FontType(new Font(oldFont.FontFamily, sizeInPoints, oldFont.Style));
                    CaretPrototype.FontIndex = GetFontTypeIndex(newFont);
                    CaretHasCustomStyle = true;
                    if (CaretIndex == Lines[CaretLine].LastGlyph)
                    {
                        Glyphs[CaretIndex].FontIndex = CaretPrototype.FontIndex;
                    }
                    UpdateParagraphs(CaretIndex, CaretIndex);
                }
            }
            else
            {
                if (SelectedObject == start && Glyphs[start].IsMath)
                {
                    MathRegion mathRegion = Glyphs[start].Object as MathRegion;
                    if (mathRegion.Font.Size != sizeInPoints)
                    {
                        mathRegion.Font = new FontInfo(mathRegion.Font.FontFamily.Name, sizeInPoints, mathRegion.Font.Style);
                        mathRegion.PrePainter();
                    }
                }
                else
                {
                    for (int i = start; i < end; i++)
                    {
                        Font oldFont = FontTypes[Glyphs[i].FontIndex].MainFont.Font;
                        if (oldFont.SizeInPoints != sizeInPoints)
                        {
                            FontType newFont = new FontType(new Font(oldFont.FontFamily, sizeInPoints, oldFont.Style));
                            Glyphs[i].FontIndex = GetFontTypeIndex(newFont);
                        }
                    }
                }

                UpdatePrototypeStyle();
                UpdateGlyphsSizes(start, end);
                UpdateParagraphs(start, end);
            }

            OnWriterAreaChanged("Style");
        }

        internal void ChangeStyleType(StyleType styleType)
        {
            if (SelectedObject != CaretIndex || (!Glyphs[CaretIndex].IsMath && !Glyphs[CaretIndex].IsField))
            {
                if ((styleType & StyleType.Decorations) != StyleType.None)
                {
                    Font oldFont = FontTypes[CaretPrototype.FontIndex].MainFont.Font;
                    FontStyle newStyle = oldFont.Style;

                    if ((styleType & StyleType.Bold) == StyleType.Bold)
                    {
                        newStyle ^= FontStyle.Bold;
                    }
                    else if ((styleType & StyleType.Italic) == StyleType.Italic)
                    {
                        newStyle ^= FontStyle.Italic;
                    }
                    else if ((styleType & StyleType.Underline) == StyleType.Underline)
                    {
                        newStyle ^= FontStyle.Underline;
                    }
                    else if ((styleType & StyleType.Strikethrough) == StyleType.Strikethrough)
                    {
                        newStyle ^= FontStyle.Strikeout;
                    }

                    FontType newFont = new FontType(new Font(oldFont, newStyle));
                    CaretPrototype.FontIndex = GetFontTypeIndex(newFont);
                }
                else if ((styleType & StyleType.Subscript) == StyleType.Subscript)
                {
                    CaretPrototype.Subscript = !CaretPrototype.Subscript;
                    CaretPrototype.Superscript = false;
                }
                else if ((styleType & StyleType.Superscript) == StyleType.Superscript)
                {
                    CaretPrototype.Superscript = !CaretPrototype.Superscript;
                    CaretPrototype.Subscript = false;
                }
            }

            int start = SelectionStart;
            int end = SelectionEnd;
            int length = SelectionLength;

            if (SelectionLength == 0)
            {
                GetWordBounds(CaretIndex, ref start, ref end, ref length);
            }

            if (length == 0)
            {
                if (CaretIndex == Lines[CaretLine].LastGlyph)
                {
                    Glyphs[CaretIndex].InheritStyle(CaretPrototype);
                }
                OnWriterAreaChanged("CaretStyleChanged");
            }
            else
            {
                if (SelectedObject == start && Glyphs[start].IsMath)
                {
                    MathRegion mathRegion = Glyphs[start].Object as MathRegion;
                    FontfaceStyle Style = mathRegion.Font.Style;
                    if ((styleType & StyleType.Bold) == StyleType.Bold)
                    {
                        Style = ((mathRegion.Font.Style & FontfaceStyle.Bold) == FontfaceStyle.Bold ? Style & ~FontfaceStyle.Bold : Style | FontfaceStyle.Bold);
                    }
                    else if ((styleType & StyleType.Italic) == StyleType.Italic)
                    {
                        Style = ((mathRegion.Font.Style & FontfaceStyle.Italic) == FontfaceStyle.Italic ? Style & ~FontfaceStyle.Italic : Style | FontfaceStyle.Italic);
                    }
                    else if ((styleType & StyleType.Underline) == StyleType.Underline)
                    {
                        Style = ((mathRegion.Font.Style & FontfaceStyle.Underline) == FontfaceStyle.Underline ? Style & ~FontfaceStyle.Underline : Style | FontfaceStyle.Underline);
                    }
                    else if ((styleType & StyleType.Strikethrough) == StyleType.Strikethrough)
                    {
                        Style = ((mathRegion.Font.Style & FontfaceStyle.Strikethrough) == FontfaceStyle.Strikethrough ? Style & ~FontfaceStyle.Strikethrough : Style | FontfaceStyle.Strikethrough);
                    }

                    mathRegion.Font = new FontInfo(mathRegion.Font, Style);
                    mathRegion.PrePainter();
                }
                else
                {
                    FontType styleFont = FontTypes[CaretPrototype.FontIndex];
                    for (int i = start; i < end; i++)
                    {
                        if ((styleType & StyleType.Decorations) != StyleType.None)
                        {
                            Font oldFont = FontTypes[Glyphs[i].FontIndex].MainFont.Font;
                            FontStyle newStyle = oldFont.Style;
                            if ((styleType & StyleType.Bold) == StyleType.Bold)
                            {
                                newStyle = (styleFont.MainFont.Font.Bold ? newStyle | FontStyle.Bold : newStyle & ~FontStyle.Bold);
                            }
                            else if ((styleType & StyleType.Italic) == StyleType.Italic)
                            {
                                newStyle = (styleFont.MainFont.Font.Italic ? newStyle | FontStyle.Italic : newStyle & ~FontStyle.Italic);
                            }
                            else if ((styleType & StyleType.Underline) == StyleType.Underline)
                            {
                                newStyle = (styleFont.MainFont.Font.Underline ? newStyle | FontStyle.Underline : newStyle & ~FontStyle.Underline);
                            }
                            else if ((styleType & StyleType.Strikethrough) == StyleType.Strikethrough)
                            {
                                newStyle = (styleFont.MainFont.Font.Strikeout ? newStyle | FontStyle.Strikeout : newStyle & ~FontStyle.Strikeout);
                            }
                            FontType newFont = new FontType(new Font(oldFont, newStyle));
                            Glyphs[i].FontIndex = GetFontTypeIndex(newFont);
                        }
                        else if ((styleType & StyleType.Subscript) == StyleType.Subscript)
                        {
                            if (!Glyphs[i].IsMath)
                            {
                                Glyphs[i].Subscript = CaretPrototype.Subscript;
                                Glyphs[i].Superscript = false;
                            }
                        }
                        else if ((styleType & StyleType.Superscript) == StyleType.Superscript)
                        {
                            if (!Glyphs[i].IsMath)
                            {
                                Glyphs[i].Superscript = CaretPrototype.Superscript;
                                Glyphs[i].Subscript = false;
                            }
                        }
                    }
                }

                UpdateGlyphsSizes(start, end);
                UpdateParagraphs(start, end);
                OnWriterAreaChanged("Style");
            }
        }

        internal void ChangeAlignment(StyleType alignment)
        {
            int start = Lines[Glyphs[CaretIndex].Line].Parent;
            int end = Lines[Glyphs[CaretIndex].Line].Parent;
            if (SelectionLength > 0)
            {
                start = Lines[Glyphs[SelectionStart].Line].Parent;
                end = Lines[Glyphs[SelectionEnd].Line].Parent;
            }

            StyleType oldAlignment = Paragraphs[start].Alignment & StyleType.HorizontalAlignments;

            for (int i = start; i <= end; i++)
            {
                StyleType oldAlignmentEx = Paragraphs[i].Alignment;
                if (oldAlignment == alignment)
                {
                    oldAlignmentEx &= ~StyleType.HorizontalAlignments;
                    oldAlignmentEx |= (Alignments & StyleType.HorizontalAlignments);
                }
                else
                {
                    oldAlignmentEx &= ~StyleType.HorizontalAlignments;
                    oldAlignmentEx |= alignment;
                }
                Paragraphs[i].Alignment = oldAlignmentEx;
            }

            if (Glyphs.Count == 1)
            {
                Alignments = Paragraphs[0].Alignment;
            }
            if (CaretIndex == Lines[CaretLine].LastGlyph)
            {
                Glyphs[CaretIndex].ParagraphAlignment = (Paragraphs[end].Alignment & StyleType.HorizontalAlignments);
            }
            CaretHasCustomStyle = true;
            UpdateLines(start, end);
            OnWriterAreaChanged("Style");
        }

        internal void ChangeLineSpacing(float lineSpacing, bool exactLineSpacing, float spacingAfter, float spacingBefore)
        {
        }

        internal void ChangeColor(Color color, bool isBackground, bool isPreview)
        {
            int start = SelectionStart;
            int end = SelectionEnd;
            int length = SelectionLength;

            if (SelectionLength == 0)
            {
                GetWordBounds(CaretIndex, ref start, ref end, ref length);
            }

            if (isPreview && length > 0)
            {
                HideCaret = true;
                HideSelection = true;
            }

            int colorIndex = GetColorIndex(color);

            if (isBackground)
            {
                CaretPrototype.BackColorIndex = colorIndex;
            }
            else
            {
                CaretPrototype.ForeColorIndex = colorIndex;
            }

            if (length != 0)
            {
                for (int i = start; i < end; i++)
                {
                    if (Glyphs[i].IsMath && SelectedObject == i)
                    {
                        MathRegion region = (MathRegion)Glyphs[i].Object;
                        if (isBackground)
                        {
                            region.BackColor = color;
                        }
                        else
                        {
                            region.TextColor = color;
                        }
                    }
                    else
                    {
                        if (isBackground)
                        {
                            Glyphs[i].BackColorIndex = colorIndex;
                        }
                        else
                        {
                            Glyphs[i].ForeColorIndex = colorIndex;
                        }
                    }
                }
            }
            if (CaretIndex == Lines[CaretLine].LastGlyph)
            {
                Glyphs[CaretIndex].ForeColorIndex = CaretPrototype.ForeColorIndex;
                Glyphs[CaretIndex].BackColorIndex = CaretPrototype.BackColorIndex;
            }
            OnWriterAreaChanged("Style");
        }

        internal void ChangeGreek()
        {
            int start = SelectionStart;
            int end = SelectionEnd;
            int length = SelectionLength;

            if (SelectionLength == 0)
            {
                GetWordBounds(CaretIndex, ref start, ref end, ref length);
            }

            if (length != 0)
            {
                for (int i = start; i < end; i++)
                {
                    if (!string.IsNullOrEmpty(Glyphs[i].Text) && GlobalEnvironment.GreekSwapMap.ContainsKey(Glyphs[i].Text[0]))
                    {
                        StringBuilder values = new StringBuilder(Glyphs[i].Text);
                        values[0] = GlobalEnvironment.GreekSwapMap[Glyphs[i].Text[0]];
                        Glyphs[i].Text = values.ToString();
                    }
                }

                UpdateGlyphsSizes(start, end);
                UpdateParagraphs(start, end);
                OnWriterAreaChanged("Text");
            }
            else
            {
                GreekWriting = !GreekWriting;
            }
        }

        internal void ChangeHyperlinkDialog()
        {
            int oldLength = SelectionLength;
            bool oldHideCaret = HideCaret;

            if (SelectionLength == 0)
            {
                int start = 0, end = 0, length = 0;
                GetHyperlinkBounds(CaretIndex, ref start, ref end, ref length);
                if (length > 0)
                {
                    SelectionStart = start;
                    SelectionEnd = end;
                    SelectionLength = length;
                    HideCaret = true;
                }
            }
            else
            {
                HideCaret = true;
            }

            OnWriterAreaChanged("Select");

            string text = GetSelection();
            string hyperlink = string.Empty;
            if (Glyphs[SelectionStart].LinkIndex > -1)
            {
                hyperlink = Hyperlinks[Glyphs[SelectionStart].LinkIndex];
            }

            FormHyperlink form = new FormHyperlink(text, hyperlink, FileName);
            if (form.ShowDialog() == DialogResult.OK)
            {
                text = form.LinkTag;
                hyperlink = form.LinkTarget;

                if (string.IsNullOrEmpty(hyperlink))
                {
                    for (int i = SelectionStart; i < SelectionEnd; i++)
                    {
                        Font oldFont = FontTypes[Glyphs[i].FontIndex].MainFont.Font;
                        FontType newFont = new FontType(new Font(oldFont.FontFamily, oldFont.SizeInPoints, oldFont.Style & ~FontStyle.Underline));
                        Glyphs[i].FontIndex = GetFontTypeIndex(newFont);
                        Glyphs[i].LinkIndex = -1;
                        Glyphs[i].ForeColorIndex = 0;
                    }
                    HideCaret = false;
                }
                else
                {
                    Font oldFont = GetSelectionFont();
                    FontType newFont = new FontType(new Font(oldFont.FontFamily, oldFont.SizeInPoints, FontStyle.Underline));
                    CaretPrototype.FontIndex = GetFontTypeIndex(newFont);
                    CaretPrototype.ForeColorIndex = 2;

                    int linkIndex = Hyperlinks.IndexOf(hyperlink);
                    if (linkIndex < 0)
                    {
                        Hyperlinks.Add(hyperlink);
                        linkIndex = Hyperlinks.Count - 1;
                    }
                    CaretPrototype.LinkIndex = linkIndex;


                    if(string.IsNullOrEmpty(text))
                    {
                        text = hyperlink;
                    }
                    InsertPlainText(text);
                }
                SelectNone();
            }
            else
            {
                if (oldLength == 0)
                {
                    SelectNone();
                }
                HideCaret = oldHideCaret;
            }
            OnWriterAreaChanged("Hyperlink");
            CaretBlink.Start();
        }

        internal void ChangeMathDialog()
        {
            string textEx = string.Empty;
            FontInfo fontInfo = new FontInfo(FontFamily.GenericMonospace.Name, FontTypes[Glyphs[CaretIndex].FontIndex].MainFont.Font.Size, FontfaceStyle.Regular);
            Color backColor = Color.Transparent;
            Color textColor = Color.Black;
            if (IsMathSelected())
            {
                MathRegion mathRegion = (MathRegion)Glyphs[SelectionStart].Object;
                textEx = mathRegion.ToString();
                fontInfo = mathRegion.Font;
                backColor = mathRegion.BackColor;
                textColor = mathRegion.TextColor;
            }
            else if (SelectionLength > 0)
            {
                textEx = GetSelection();
            }

            FormMath form = new FormMath(textEx);
            if (form.ShowDialog() == DialogResult.OK)
            {
                Glyph exGlyph = new Glyph("#", CaretPrototype);
                MathRegion newRegion = new MathRegion(SessionProfile);
                newRegion.Optimization = OptimizationType.No_Optimization;
                newRegion.BackColor = backColor;
                newRegion.TextColor = textColor;
                newRegion.Font = fontInfo;
                try
                {
                    newRegion.Terms = TermsConverter.ToTerms(Converter.CorrectExpressionString(form.MathString,
                        GlobalProfile.DecimalSymbolStandard, GlobalParams.DecimalSymbol,
                        GlobalProfile.ArgumentsSeparatorStandard, GlobalParams.ArgumentsSeparator));
                    newRegion.PrePainter();
                }
                catch
                {
                    newRegion.Terms = new Term[] { new Term("#", TermType.Id, 0) };
                    newRegion.ErrorTerm = 0;
                    newRegion.PrePainter();
                }
                exGlyph.IsMath = true;
                exGlyph.Object = newRegion;
                InsertGlyph(exGlyph);
            }
            OnWriterAreaChanged("Math");
            CaretBlink.Start();
        }

        internal void ChangeFieldDialog()
        {
            FormField form = new FormField(this, DefaultFieldCategory);
            if (form.ShowDialog() == DialogResult.OK)
            {
                Glyph exGlyph = new Glyph("#", CaretPrototype)
                {
                    IsField = true
                };

                if (GlobalEnvironment.FieldDictionary.Exists(form.FieldItem))
                {
                    exGlyph.Text = GlobalEnvironment.FieldDictionary.GetValue(form.FieldItem);
                }
                else
                {
                    exGlyph.Text = FieldDictionary.GetValue(form.FieldItem);
                }
                exGlyph.Object = form.FieldItem;
                InsertGlyph(exGlyph);
            }
            OnWriterAreaChanged("Field");
            CaretBlink.Start();
        }

        internal void SpellCheckDialog()
        {
        }

        internal void ThesaurusDialog()
        {
        }

        internal void Clear()
        {
            GlobalEnvironment.LogInfo(@"> Clear");
            _PlainText = string.Empty;
            Colors.RemoveRange(3, Colors.Count - 3);
            if (FontTypes != null && FontTypes.Count > 1)
            {
                for (int i = FontTypes.Count - 1; i > 0; i--)
                {
                    FontTypes[i].Dispose();
                    FontTypes.RemoveAt(i);
                }
            }
            Hyperlinks = new List<string>();
            Paragraphs = new List<LineMetrics>();
            Lines = new List<LineMetrics>();
            Glyphs = new List<Glyph>();
            Glyphs.Add(new Glyph("[-]", 0, 0, 1, Alignments, Indent));
            CaretPrototype = new Glyph(Glyphs[0]);
            CaretIndex = 0;
            CaretLine = 0;
            HideCaret = false;
            SelectedObject = -1;
            SelectNone();
        }

        internal void CleanFormat()
        {
            int start = SelectionStart;
            int end = SelectionEnd;
            int length = SelectionLength;

            if (SelectionLength == 0)
            {
                GetWordBounds(CaretIndex, ref start, ref end, ref length);
            }

            if (length == 0)
            {
                CaretPrototype = new Glyph("", 0, 0, 1, Alignments, Indent);
                if (CaretIndex == Lines[CaretLine].LastGlyph)
                {
                    Glyphs[CaretIndex] = new Glyph("\n", 0, 0, 1, Alignments, Indent);
                }
                UpdateParagraphs(CaretIndex, CaretIndex);
            }
            else if (SelectedObject > -1 && SelectionLength == 1)
            {
                if (Glyphs[SelectedObject].IsMath)
                {
                    MathRegion mathRegion = Glyphs[SelectedObject].Object as MathRegion;
                    mathRegion.Font = new FontInfo(FontFamily.GenericMonospace.Name, 10, FontfaceStyle.Regular);
                    mathRegion.TextColor = Color.Black;
                    mathRegion.BackColor = Color.Transparent;
                    mathRegion.PrePainter();
                }
                UpdateGlyphsSizes(start, end);
                UpdateParagraphs(start, end);
                UpdatePrototypeStyle();
            }
            else
            {
                ChangeAlignment(Alignments);
                Glyph newGlyph = new Glyph("", 0, 0, 1, Alignments, Indent);
                for (int i = start; i < end; i++)
                {
                    Glyphs[i].InheritStyle(newGlyph);
                }
                UpdateGlyphsSizes(start, end);
                UpdateParagraphs(start, end);
                UpdatePrototypeStyle();
            }
            OnWriterAreaChanged("Style");
        }

        internal void CopyPrototypeFormat()
        {
            if (!CopyFormat)
            {
                return;
            }
            CopyFormat = false;

            int start = SelectionStart;
            int end = SelectionEnd;
            int length = SelectionLength;

            if (SelectionLength == 0)
            {
                GetWordBounds(CaretIndex, ref start, ref end, ref length);
            }

            if (length == 0)
            {
                UpdatePrototypeStyle();
            }
            else
            {
                if (SelectedObject > -1 && SelectionLength == 1)
                {
                    if (Glyphs[SelectedObject].IsMath)
                    {
                        MathRegion selectedMath = Glyphs[SelectedObject].Object as MathRegion;
                        if (CaretPrototype.IsMath)
                        {
                            MathRegion copiedMath = CaretPrototype.Object as MathRegion;
                            selectedMath.Font = new FontInfo(copiedMath.Font.Name, copiedMath.Font.Size, copiedMath.Font.Style);
                            selectedMath.TextColor = copiedMath.TextColor;
                            selectedMath.BackColor = copiedMath.BackColor;
                        }
                        else
                        {
                            Font copiedFont = FontTypes[CaretPrototype.FontIndex].MainFont.Font;
                            selectedMath.Font = new FontInfo(copiedFont.Name, copiedFont.Size, copiedFont.Style);
                            selectedMath.TextColor = GetColor(CaretPrototype.ForeColorIndex);
                            selectedMath.BackColor = GetColor(CaretPrototype.BackColorIndex);
                        }
                        selectedMath.PrePainter();
                    }
                }
                else
                {
                    for (int i = start; i < end; i++)
                    {
                        Glyphs[i].InheritStyle(CaretPrototype);
                    }
                }

                UpdateGlyphsSizes(start, end);
                UpdateParagraphs(start, end);
                UpdatePrototypeStyle();
                SelectNone();
            }
            OnWriterAreaChanged("Style");
        }

        internal void UpdatePrototypeStyle()
        {
            GlobalEnvironment.LogInfo(@"> UpdatePrototypeStyle");

            if (CopyFormat)
            {
                return;
            }
            if (!Focused)
            {
                CaretPrototype = new Glyph(Glyphs[0]);
                return;
            }
            int styleIndex = (CaretIndex == 0 ? 0 : CaretIndex - 1);
            if (CaretIndex == Lines[CaretLine].FirstGlyph)
            {
                styleIndex = CaretIndex;
            }

            if (!CaretHasCustomStyle)
            {
                if (Glyphs[styleIndex].LinkIndex > -1 && Glyphs[CaretIndex].LinkIndex == -1 || SelectionLength > 0 && CaretIndex == SelectionStart)
                {
                    CaretPrototype = new Glyph(Glyphs[CaretIndex]);
                }
                else
                {
                    CaretPrototype = new Glyph(Glyphs[styleIndex]);
                }
            }
            else
            {
                CaretHasCustomStyle = false;
            }

            if (SelectionLength > 0)
            {
                if (Glyphs[SelectionEnd].IsNewLine || SelectionEnd == Glyphs.Count - 1)
                {
                    Glyphs[SelectionEnd].InheritStyle(Glyphs[SelectionStart]);
                }
            }
            else if (Glyphs[CaretIndex].IsNewLine || CaretIndex == Glyphs.Count - 1)
            {
                if (CaretIndex > 0 && !Glyphs[CaretIndex - 1].IsNewLine)
                {
                    Glyphs[CaretIndex].InheritStyle(Glyphs[CaretIndex - 1]);
                }
                else
                {
                    Glyphs[CaretIndex].InheritStyle(CaretPrototype);
                }
            }
        }

        internal void UpdateSizes()
        {
            GlobalEnvironment.LogInfo(@"> UpdateSizes");
            int width = 0, height = 0;

            float lineSpacing = IsExactLineSpacing ? GlobalEnvironment.PointsToPixels(LineSpacing) : LineSpacing;
            for (int i = 0; i < Lines.Count - 1; i++)
            {
                width = Math.Max(width, Lines[i].Width);
                Lines[i].HeightWithSpacing = (IsExactLineSpacing ? Lines[i].Height + (int)lineSpacing : (int)(Lines[i].Height * lineSpacing));
                height += Lines[i].HeightWithSpacing + LineGapPx;
            }
            width = Math.Max(width, Lines[Lines.Count - 1].Width);
            Lines[Lines.Count - 1].HeightWithSpacing = Lines[Lines.Count - 1].Height;
            height += Lines[Lines.Count - 1].Height;
            if (WrapWidth != 0)
            {
                width = Math.Max(WrapWidth, MinWidth);
            }
            int correction = (Glyphs.Count > 1 ? 0 : (FontTypes[CaretPrototype.FontIndex].SizeInPoints < 20 ? -1 : -2));
            Size newInnerSize = new Size(width, height);
            Size newSize = new Size(width + PaddingLeft + PaddingRight + correction, height + PaddingTop + PaddingBottom);
            if (newInnerSize != BaseInnerSize)
            {
                BaseSize = newSize;
                BaseInnerSize = newInnerSize;
                SizeChanged = true;
            }
            UpdateLines(0, Paragraphs.Count - 1);
        }

        internal void Refresh()
        {
            Refresh(false);
            OnWriterAreaChanged("Style");
        }

        internal void Refresh(bool wrap)
        {
            GlobalEnvironment.LogInfo(@"> Refresh");
            if (wrap)
            {
                Wrap();
            }
            UpdateSizes();
            OnWriterAreaChanged("Style");
        }

        internal string GetSelection()
        {
            return ToString(SelectionStart, SelectionEnd);
        }

        internal StyleType GetAlignment()
        {
            StyleType horizontalAlignments = StyleType.None;
            int start = Lines[Glyphs[CaretIndex].Line].Parent;
            int end = Lines[Glyphs[CaretIndex].Line].Parent;
            if (SelectionLength > 0)
            {
                start = Lines[Glyphs[SelectionStart].Line].Parent;
                end = Lines[Glyphs[SelectionEnd].Line].Parent;
            }

            for (int i = start; i <= end; i++)
            {
                horizontalAlignments |= (Paragraphs[i].Alignment & StyleType.HorizontalAlignments);
            }
            return horizontalAlignments;
        }

        internal void Wrap()
        {
            GlobalEnvironment.LogInfo(@"> Wrap(0)");
            Wrap(0, Paragraphs.Count - 1);
        }

        internal void IndentIncrease()
        {
            int start = GetParagraphIndex(CaretIndex);
            int end = start;
            if (SelectionLength > 0)
            {
                start = GetParagraphIndex(SelectionStart);
                end = GetParagraphIndex(SelectionEnd);
            }
            int tabWidth = GlobalEnvironment.PointsToPixels(TabWidth);
            for (int i = start; i <= end; i++)
            {
                Paragraphs[i].Indent += TabWidth;
                Paragraphs[i].Width += tabWidth;
                for (int j = Paragraphs[i].FirstGlyph; j < Paragraphs[i].LastGlyph; j++)
                {
                    Glyphs[j].ParagraphIndent = Paragraphs[i].Indent;
                }
                for (int j = Glyphs[Paragraphs[i].FirstGlyph].Line; j <= Glyphs[Paragraphs[i].LastGlyph].Line; j++)
                {
                    Lines[j].Indent += TabWidth;
                    Lines[j].Width += tabWidth;
                }
            }
            UpdatePrototypeStyle();
            UpdateSizes();
            OnWriterAreaChanged("Text");
        }

        internal void IndentDecrease()
        {
            int start = GetParagraphIndex(CaretIndex);
            int end = start;
            if (SelectionLength > 0)
            {
                start = GetParagraphIndex(SelectionStart);
                end = GetParagraphIndex(SelectionEnd);
            }
            GlobalEnvironment.PointsToPixels(TabWidth);
            for (int i = start; i <= end; i++)
            {
                if (Paragraphs[i].Indent > 0)
                {
                    float tabWidth = Math.Min(TabWidth, Paragraphs[i].Indent);
                    Paragraphs[i].Indent -= tabWidth;
                    Paragraphs[i].Width -= GlobalEnvironment.PointsToPixels(tabWidth);
                    for (int j = Paragraphs[i].FirstGlyph; j < Paragraphs[i].LastGlyph; j++)
                    {
                        Glyphs[j].ParagraphIndent = Paragraphs[i].Indent;
                    }
                    for (int j = Glyphs[Paragraphs[i].FirstGlyph].Line; j <= Glyphs[Paragraphs[i].LastGlyph].Line; j++)
                    {
                        Lines[j].Indent -= tabWidth;
                        Lines[j].Width -= GlobalEnvironment.PointsToPixels(tabWidth);
                    }
                }
            }
            UpdatePrototypeStyle();
            UpdateSizes();
            OnWriterAreaChanged("Text");
        }

        internal void ToUpper()
        {
            int start = SelectionStart;
            int end = SelectionEnd;
            int length = SelectionLength;

            if (SelectionLength == 0)
            {
                GetWordBounds(CaretIndex, ref start, ref end, ref length);
            }

            if (length != 0)
            {
                for (int i = start; i < end; i++)
                {
                    if (Glyphs[i].Object == null && !Glyphs[i].IsWhiteSpace)
                    {
                        Glyphs[i].Text = Glyphs[i].Text.ToUpperInvariant();
                    }
                }

                UpdateGlyphsSizes(start, end);
                UpdateParagraphs(start, end);
                OnWriterAreaChanged("Text");
            }
        }
        internal void ToLower()
        {
            int start = SelectionStart;
            int end = SelectionEnd;
            int length = SelectionLength;

            if (SelectionLength == 0)
            {
                GetWordBounds(CaretIndex, ref start, ref end, ref length);
            }

            if (length != 0)
            {
                for (int i = start; i < end; i++)
                {
                    if (Glyphs[i].Object == null && !Glyphs[i].IsWhiteSpace)
                    {
                        Glyphs[i].Text = Glyphs[i].Text.ToLowerInvariant();
                    }
                }

                UpdateGlyphsSizes(start, end);
                UpdateParagraphs(start, end);
                OnWriterAreaChanged("Text");
            }
        }

        internal void CapitalizeWords()
        {
            int start = SelectionStart;
            int end = SelectionEnd;
            int length = SelectionLength;

            if (SelectionLength == 0)
            {
                GetWordBounds(CaretIndex, ref start, ref end, ref length);
            }

            if (length != 0)
            {
                for (int i = start; i < end; i++)
                {
                    if (Glyphs[i].Object == null && !Glyphs[i].IsWhiteSpace)
                    {
                        if (i == 0 || Glyphs[i - 1].IsWhiteSpace)
                        {
                            Glyphs[i].Text = Glyphs[i].Text.ToUpperInvariant();
                        }
                        else
                        {
                            Glyphs[i].Text = Glyphs[i].Text.ToLowerInvariant();
                        }
                    }
                }

                UpdateGlyphsSizes(start, end);
                UpdateParagraphs(start, end);
                OnWriterAreaChanged("Text");
            }
        }

        internal void SentenceCase()
        {
            int start = SelectionStart;
            int end = SelectionEnd;
            int length = SelectionLength;

            if (SelectionLength == 0)
            {
                GetWordBounds(CaretIndex, ref start, ref end, ref length);
            }

            if (length != 0)
            {
                for (int i = start; i < end; i++)
                {
                    if (Glyphs[i].Object == null && !Glyphs[i].IsWhiteSpace)
                    {
                        if (i == 0 || Glyphs[i - 1].IsNewLine || (i > 1 && (Glyphs[i - 2].Text.Equals(".") || Glyphs[i - 2].Text.Equals("!") || Glyphs[i - 2].Text.Equals("?"))))
                        {
                            Glyphs[i].Text = Glyphs[i].Text.ToUpperInvariant();
                        }
                        else
                        {
                            Glyphs[i].Text = Glyphs[i].Text.ToLowerInvariant();
                        }
                    }
                }

                UpdateGlyphsSizes(start, end);
                UpdateParagraphs(start, end);
                OnWriterAreaChanged("Text");
            }
        }

        internal void ToggleCase()
        {
            int start = SelectionStart;
            int end = SelectionEnd;
            int length = SelectionLength;

            if (SelectionLength == 0)
            {
                GetWordBounds(CaretIndex, ref start, ref end, ref length);
            }

            if (length != 0)
            {
                for (int i = start; i < end; i++)
                {
                    if (Glyphs[i].Object == null && !Glyphs[i].IsWhiteSpace)
                    {
                        StringBuilder values = new StringBuilder(Glyphs[i].Text);
                        for (int j = 0; j < values.Length; j++)
                        {
                            if (char.IsLower(values[j]))
                            {
                                values[j] = char.ToUpperInvariant(values[j]);
                            }
                            else
                            {
                                values[j] = char.ToLowerInvariant(values[j]);
                            }
                        }
                        Glyphs[i].Text = values.ToString();
                    }
                }

                UpdateGlyphsSizes(start, end);
                UpdateParagraphs(start, end);
                OnWriterAreaChanged("Text");
            }
        }

        internal string ToString(int start, int end)
        {
            if (start == end)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            for (int i = start; i < end; i++)
            {
                if (Glyphs[i].IsNewLine)
                {
                    sb.AppendLine();
                }
                else if (Glyphs[i].IsMath)
                {
                    sb.Append(((MathRegion)Glyphs[i].Object).ToString());
                }
                else
                {
                    sb.Append(Glyphs[i].Text);
                }
            }
            return sb.ToString();
        }

        internal string GlyphsToString(int start, int end)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = start; i < end; i++)
            {
                if (Glyphs[i].Object != null)
                {
                    sb.Append(@"￼");
                }
                else
                {
                    sb.Append(Glyphs[i].Text[0]);
                }
            }
            return sb.ToString();
        }

        internal void SettingsToXml()
        {
            GlobalEnvironment.CustomStyles[0].FontFamily = FontTypes[CaretPrototype.FontIndex].FontFamily;
            GlobalEnvironment.CustomStyles[0].FontSize = FontTypes[CaretPrototype.FontIndex].SizeInPoints;
            GlobalEnvironment.CustomStyles[0].FontStyle = FontStyle.Regular;
            if (FontTypes[CaretPrototype.FontIndex].Bold)
            {
                GlobalEnvironment.CustomStyles[0].FontStyle |= FontStyle.Bold;
            }
            if (FontTypes[CaretPrototype.FontIndex].Italic)
            {
                GlobalEnvironment.CustomStyles[0].FontStyle |= FontStyle.Italic;
            }
            if (FontTypes[CaretPrototype.FontIndex].Underline)
            {
                GlobalEnvironment.CustomStyles[0].FontStyle |= FontStyle.Underline;
            }
            if (FontTypes[CaretPrototype.FontIndex].Strikethrough)
            {
                GlobalEnvironment.CustomStyles[0].FontStyle |= FontStyle.Strikeout;
            }
            if (CaretPrototype.Subscript)
            {
                GlobalEnvironment.CustomStyles[0].VerticalAlign = StyleType.Subscript;
            }
            else if (CaretPrototype.Superscript)
            {
                GlobalEnvironment.CustomStyles[0].VerticalAlign = StyleType.Superscript;
            }
            else
            {
                GlobalEnvironment.CustomStyles[0].VerticalAlign = StyleType.None;
            }
            GlobalEnvironment.CustomStyles[0].FontColor = Colors[CaretPrototype.ForeColorIndex];
            GlobalEnvironment.CustomStyles[0].HighlightColor = Colors[CaretPrototype.BackColorIndex];
            GlobalEnvironment.CustomStyles[0].HorizontalAlign = StyleType.LeftAlignment;
            if ((Paragraphs[GetParagraphIndex(CaretIndex)].Alignment & StyleType.HorizontalAlignments) == StyleType.CenterAlignment)
            {
                GlobalEnvironment.CustomStyles[0].HorizontalAlign = StyleType.CenterAlignment;
            }
            else if ((Paragraphs[GetParagraphIndex(CaretIndex)].Alignment & StyleType.HorizontalAlignments) == StyleType.RightAlignment)
            {
                GlobalEnvironment.CustomStyles[0].HorizontalAlign = StyleType.RightAlignment;
            }
            else if ((Paragraphs[GetParagraphIndex(CaretIndex)].Alignment & StyleType.HorizontalAlignments) == StyleType.JustifyAlignment)
            {
                GlobalEnvironment.CustomStyles[0].HorizontalAlign = StyleType.JustifyAlignment;
            }
            GlobalEnvironment.CustomStyles[0].Indent = CaretPrototype.ParagraphIndent;
            GlobalEnvironment.CustomStyles[0].LineSpacing = LineSpacing;
            GlobalEnvironment.CustomStyles[0].IsExactLineSpacing = IsExactLineSpacing;
            GlobalEnvironment.ToXml();
        }

        internal void SettingsFromXml()
        {
            SetMainStyle(GlobalEnvironment.CustomStyles[0]);
        }

        internal void SetMainStyle(Style style)
        {
            BackColor = style.HighlightColor;
            FontTypes[0].Dispose();
            FontTypes[0] = new FontType(style.Font);
            Colors[0] = style.FontColor;
            Colors[1] = style.HighlightColor;
            Alignments = style.HorizontalAlign | style.VerticalAlign;
            Indent = style.Indent;

            if (Glyphs.Count == 1)
            {
                Glyphs[0] = new Glyph("[-]", 0, 0, 1, Alignments, Indent);
                Paragraphs[0].Alignment = style.HorizontalAlign;
                Paragraphs[0].Indent = Indent;
            }
            LineSpacing = style.LineSpacing;
            IsExactLineSpacing = style.IsExactLineSpacing;
            UpdatePrototypeStyle();
            UpdateParagraphs();
        }
        internal Style GetStyle(int glyphIndex)
        {
            Style style = new Style(@"", @"");
            style.FontColor = Colors[Glyphs[glyphIndex].ForeColorIndex];
            style.FontFamily = FontTypes[Glyphs[glyphIndex].FontIndex].FontFamily;
            style.FontSize = FontTypes[Glyphs[glyphIndex].FontIndex].SizeInPoints;
            style.FontStyle = FontTypes[Glyphs[glyphIndex].FontIndex].MainFont.Font.Style;
            style.HighlightColor = Colors[Glyphs[glyphIndex].BackColorIndex];
            style.HorizontalAlign = Glyphs[glyphIndex].ParagraphAlignment;
            style.Indent = Glyphs[glyphIndex].ParagraphIndent;
            style.IsExactLineSpacing = IsExactLineSpacing;
            style.LineSpacing = LineSpacing;
            if (Glyphs[glyphIndex].Subscript)
            {
                style.VerticalAlign = StyleType.Subscript;
            }
            else if (Glyphs[glyphIndex].Superscript)
            {
                style.VerticalAlign = StyleType.Superscript;
            }
            else
            {
                style.VerticalAlign = StyleType.None;
            }
            return style;
        }

        void OnFocusChanged(bool focused)
        {
            if (_Focused && !focused)
            {
                _Focused = false;
                CaretBlink.Stop();
                SelectedObject = -1;
                if (Control.ModifierKeys == Keys.Control && HoverTarget > -1)
                {
                    ProcessHyperlink();
                }
                SelectNone();
                if (CaretHasCustomStyle)
                {
                    CaretHasCustomStyle = false;
                    UpdateParagraphs(CaretIndex, CaretIndex);
                }
                if (GlobalEnvironment.Toolbar != null && GlobalEnvironment.Toolbar.IsSet(this))
                {
                    GlobalEnvironment.Toolbar.UnsetWriterArea();
                }
            }
            else if (!_Focused && focused)
            {
                CaretBlink.Start();
                HideCaret = false;
                _Focused = true;
                InitSpellCheck();
                UpdateSpellCheck();

                if (GlobalEnvironment.Toolbar != null)
                {
                    GlobalEnvironment.Toolbar.SetWriterArea(this);
                }
            }
            else
            {
                _Focused = focused;
            }
        }

        void DoubleClickElapsed(object myObject, EventArgs myEventArgs)
        {
            DoubleClick.Stop();
        }
        void BlinkElapsed(object myObject, EventArgs myEventArgs)
        {
            CaretBlinkVisible = !CaretBlinkVisible;
            OnWriterAreaChanged("CaretBlink");
        }
    }
}
