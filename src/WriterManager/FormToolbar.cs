/*
 * Runs a floating, always-on-top tool window that shows the formatting of one WriterArea's
 * selection and sends formatting commands back to it. The constructor builds the designer
 * controls, wires the handlers, and builds the two color-picker drop-downs and the symbol
 * drop-down in code. SetWriterArea subscribes to the area's PropertyChanged, so every change
 * except caret blink and cursor calls UpdateToolstrip. UpdateToolstrip enables controls from the
 * area's DisabledStyles mask and loads check states, font name and size from the selection. It
 * raises the ToolstripUpdate flag while it works so the size box does not send the refreshed value
 * back to the area. Almost every action handler ends with FocusParentRegion, which hands keyboard
 * focus back to the document.
 */
#region Using directives

using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;

using SMath.Controls;

#endregion Using directives

namespace WriterManager
{
    /// <summary>
    /// Description of FormWriterToolbar.
    /// </summary>
    public class FormToolbar : Form
    {

        #region Variables

        /// <summary>
        /// Currently set WriterArea
        /// </summary>
        private WriterArea WriterArea;

        /// <summary>
        /// True while the toolstrip is being refreshed from the WriterArea
        /// </summary>
        private bool ToolstripUpdate;

        /// <summary>
        /// Holds designer-created components; Dispose releases it only when called with disposing
        /// true.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ToolStripButton toolStripButton10;
        private ToolStripSplitButton toolStripSplitButtonHighlightColor;
        private ToolStripSplitButton toolStripSplitButtonFontColor;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton toolStripButton6;
        private ToolStripButton toolStripButton5;
        private ToolStripButton toolStripButton9;
        private ToolStripButton toolStripButton8;
        private ToolStripButton toolStripButton7;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton toolStripButton4;
        private ToolStripButton toolStripButton3;
        private ToolStripButton toolStripButton2;
        private ToolStripButton toolStripButton1;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripComboBox toolStripComboBox2;
        /// <summary>
        /// Its items are FontToolStripComboBox.FontItem objects, which ComboBox1_DropDownClosed
        /// reads to get the family to apply.
        /// </summary>
        private FontToolStripComboBox toolStripComboBox1;
        /// <summary>
        /// The Character strip is focused before any drop-down opens and after the combo boxes
        /// close, keeping the caret visible while this top-most window is active.
        /// </summary>
        private ToolStripEx toolStripCharacter;
        private ToolStripDropDownButton toolStripDropDownButtonMore;
        private ToolStripMenuItem toolStripMenuItemSetAsDefault;
        private ToolStripMenuItem toolStripMenuItemToUpper;
        private ToolStripMenuItem toolStripMenuItemToLower;
        private ToolStripMenuItem toolStripMenuItemStatistics;
        private ToolStripEx toolStripObjects;
        private ToolStripButton toolStripButton15;
        private ToolStripButton toolStripButton16;
        private ToolStripEx toolStripFormat;
        private ToolStripButton toolStripButton13;
        private ToolStripButton toolStripButton14;
        private ToolStripEx toolStripParagraph;
        private ToolStripButton toolStripButton11;
        private ToolStripButton toolStripButton12;
        private ToolStripEx toolStripTools;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripDropDownButton toolStripDropDownButtonLineSpacing;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripMenuItem toolStripMenuItem3;
        private ToolStripMenuItem toolStripMenuItem4;
        private ToolStripMenuItem toolStripMenuItem5;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem moreToolStripMenuItem;
        private ToolStripDropDownButton toolStripDropDownButtonSymbol;
        private ToolStripMenuItem toolStripMenuItemCapitalizeEachWord;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem toolStripMenuItemOptions;
        private ToolStripDropDownButton toolStripDropDownButtonChangeCase;
        private ToolStripMenuItem toolStripMenuItemToggleCase;
        private ToolStripMenuItem toolStripMenuItemSentenceCase;
        private ToolStripButton toolStripButtonFind;
        private ToolStripButton toolStripButton17;

        /// <summary>
        /// Defines the avaible font sizes, sorted from the smallest to the greatest.
        /// </summary>
        public List<float> FontSizes = new List<float>(new float[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 });


        /// <summary>
        /// Use to align the items in the toolstriplistbox
        /// </summary>
        private StringFormat SF = new StringFormat();

        /// <summary>
        /// Stores the last setted fontName .. to check if backup is needed if the user delete the text
        /// </summary>
        private string LastFont = String.Empty;

        
        /// <summary>
        /// Colors of colorpicker
        /// </summary>
        public Color[] PickerColors = new Color[] { 

            // gradiente1
            Color.Black,
            Color.FromArgb(0x99, 0x33, 0x00),
            Color.FromArgb(0x33, 0x33, 0x00),
            Color.FromArgb(0x00, 0x33, 0x00),
            Color.FromArgb(0x00, 0x33, 0x66),
            Color.Navy,
            Color.FromArgb(0x33, 0x33, 0x99),
            Color.FromArgb(0x33, 0x33, 0x33),

            // gradiente2
            Color.Maroon,
            Color.FromArgb(0xff, 0x66, 0x00),
            Color.Olive,
            Color.Green,
            Color.Teal,
            Color.Blue,
            Color.FromArgb(0x66, 0x66, 0x99),
            Color.Gray,

            // gradiente3
            Color.Red,
            Color.FromArgb(0xff, 0x99, 0x00),
            Color.FromArgb(0x99, 0xcc, 0x00),
            Color.FromArgb(0x33, 0x99, 0x66),
            Color.FromArgb(0x33, 0xcc, 0xcc),
            Color.FromArgb(0x33, 0x66, 0xff),
            Color.Purple,
            Color.FromArgb(0x99, 0x99, 0x99),


            // gradiente4
            Color.Fuchsia,
            Color.FromArgb(0xff, 0xcc, 0x00),
            Color.Yellow,
            Color.Lime,
            Color.Aqua,
            Color.FromArgb(0x00, 0xcc, 0xff),
            Color.FromArgb(0x99, 0x33, 0x66),
           Color.FromArgb(0xc0, 0xc0, 0xc0),

           // gradiente5
           Color.FromArgb(0xff, 0x99, 0xcc),
           Color.FromArgb(0xff, 0xcc, 0x99),
           Color.FromArgb(0xff, 0xff, 0x99),
           Color.FromArgb(0xcc, 0xff, 0xcc),
           Color.FromArgb(0xcc, 0xff, 0xff),
           Color.FromArgb(0x99, 0xcc, 0xff),
           Color.FromArgb(0xcc, 0x99, 0xff),
           Color.White
        };

        #endregion Variables


        #region Constructor/Destructor

        /// <summary>
        /// Public Constructor with a WriterArea
        /// </summary>
        public FormToolbar(WriterArea region)
        {

            // Must run first, because every statement below uses controls it creates.
            InitializeComponent();

            // SF centers the text of each font-size row vertically in ComboBox2_DrawItem.
            SF.LineAlignment = StringAlignment.Center;

            // The area is set before the color pickers are built, because
            // CreateDropDownColorPicker reads the area's selection as soon as it is called.
            SetWriterArea(region);

            // Loads enabled states, check marks, font name and size from the area's current
            // selection before the window is first shown.
            UpdateToolstrip();

            // On close, the handler unsubscribes from the area and clears
            // GlobalEnvironment.Toolbar.
            FormClosed += new FormClosedEventHandler(FormToolbar_Closed);

            // These items stay in their strips but are hidden, so the strips lay out without them.
            this.toolStripDropDownButtonLineSpacing.Visible = false;
            this.toolStripSeparator5.Visible = false;
            this.toolStripButtonFind.Visible = false;
            this.toolStripDropDownButtonMore.Visible = false;

            #region Toolstrips
            #region Toolstrip Character

            // Buttons 1 to 6 send Bold, Italic, Underline, Strikethrough, Subscript and
            // Superscript to ChangeStyleType.
            this.toolStripButton1.Click += new System.EventHandler(this.ToolStripButton1Click);
            this.toolStripButton2.Click += new System.EventHandler(this.ToolStripButton2Click);
            this.toolStripButton3.Click += new System.EventHandler(this.ToolStripButton3Click);
            this.toolStripButton4.Click += new System.EventHandler(this.ToolStripButton4Click);
            this.toolStripButton5.Click += new System.EventHandler(this.ToolStripButton5Click);
            this.toolStripButton6.Click += new System.EventHandler(this.ToolStripButton6Click);

            // The Tag of each split button is the color its main button applies and paints under
            // its icon. Here it is seeded from the first custom style, with false for foreground
            // and true for highlight.
            CreateDropDownColorPicker(this.toolStripSplitButtonFontColor, false);
            toolStripSplitButtonFontColor.Tag = GlobalEnvironment.CustomStyles[0].FontColor;
            CreateDropDownColorPicker(this.toolStripSplitButtonHighlightColor, true);
            toolStripSplitButtonHighlightColor.Tag = GlobalEnvironment.CustomStyles[0].HighlightColor;


            // * COMBOBOX 1 * fontfamily

            this.toolStripComboBox1.DropDownClosed += new System.EventHandler(this.ComboBox1_DropDownClosed);
            // Enter applies the typed family, and TextUpdate records each user edit in LastFont.
            this.toolStripComboBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ComboBox1_KeyDown);
            this.toolStripComboBox1.TextUpdate += new EventHandler(ComboBox1_TextUpdate);


            // * COMBOBOX 2 * fontsize

            this.toolStripComboBox2.DropDownStyle = ComboBoxStyle.DropDown;
            // OwnerDrawVariable makes the ComboBox raise MeasureItem and DrawItem for each row,
            // giving 20-pixel rows drawn with SF.
            this.toolStripComboBox2.ComboBox.DrawMode = DrawMode.OwnerDrawVariable;
            this.toolStripComboBox2.ComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ComboBox2_DrawItem);
            this.toolStripComboBox2.ComboBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.ComboBox2_MeasureItem);
            this.toolStripComboBox2.ComboBox.FormatString = "N0";
            this.toolStripComboBox2.ComboBox.FormattingEnabled = true;
            // The designer list is replaced with the string form of every entry in FontSizes, so
            // the list and FontSizes start identical; UpdateFontSizeList keeps them in step later.
            this.toolStripComboBox2.Items.Clear();
            for (int i = 0; i < FontSizes.Count; i++)
            {
                this.toolStripComboBox2.Items.Add(FontSizes[i].ToString());
            }
            this.toolStripComboBox2.DropDown += new EventHandler(ComboBox2_DropDown);
            this.toolStripComboBox2.DropDownClosed += new System.EventHandler(this.ComboBox2_DropDownClosed);
            this.toolStripComboBox2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ComboBox2_KeyDown);
            this.toolStripComboBox2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ComboBox2_KeyPress);
            // Sizes are applied while they are typed, through ComboBox2_TextChanged, and not on
            // Enter.
            this.toolStripComboBox2.TextChanged += new System.EventHandler(this.ComboBox2_TextChanged);

            // *************************

            this.WriterArea.GetAlignment();


            #endregion Toolstrip Character


            #region Toolstrip Paragraph


            // Buttons 7 to 10 set left, center, right and justify alignment; buttons 11 and 12
            // increase and decrease the indent.
            this.toolStripButton7.Click += new System.EventHandler(this.ToolStripButton7Click);
            this.toolStripButton8.Click += new System.EventHandler(this.ToolStripButton8Click);
            this.toolStripButton9.Click += new System.EventHandler(this.ToolStripButton9Click);
            this.toolStripButton10.Click += new System.EventHandler(this.ToolStripButton10Click);
            this.toolStripButton11.Click += new System.EventHandler(this.ToolStripButton11Click);
            this.toolStripButton12.Click += new System.EventHandler(this.ToolStripButton12Click);

            #endregion Toolstrip Paragraph


            #region Toolstrip Format

            // Button 13 clears formatting and button 14 switches on format copying in the area.
            this.toolStripButton13.Click += new System.EventHandler(this.ToolStripButton13Click);
            this.toolStripButton14.Click += new System.EventHandler(this.ToolStripButton14Click);

            #endregion Toolstrip Format


            #region Toolstrip Objects

            // Buttons 15 to 17 open the area's hyperlink, math and field dialogs.
            this.toolStripButton15.Click += new System.EventHandler(this.ToolStripButton15Click);
            this.toolStripButton16.Click += new System.EventHandler(this.ToolStripButton16Click);
            this.toolStripButton17.Click += new System.EventHandler(this.ToolStripButton17Click);

            #endregion Toolstrip Objects

            #region Toolstrip Symbols

            // A fresh ToolStripDropDown replaces the default menu so it can use flow layout as a
            // grid of symbol buttons.
            toolStripDropDownButtonSymbol.DropDown = new ToolStripDropDown();
            ToolStripDropDown dropDown = toolStripDropDownButtonSymbol.DropDown;

            int columns = 6;
            int buttonSize = 25;
            // 8 + 25*6 + 5 = 163. SizeFromRows allows 163 - 6 padding = 157 per row; each button
            // takes 25 plus 1 margin = 26, so six fit (156) and the seventh wraps.
            int width = 8 + buttonSize * columns + (columns - 1);

            dropDown.LayoutStyle = ToolStripLayoutStyle.Flow;
            // The width limit forces the flow layout to wrap after six buttons; the height is
            // capped at 400.
            dropDown.MaximumSize = new Size(width, 400);
            dropDown.Padding = new Padding(3);

            // The cast is valid only because LayoutStyle was set to Flow on the line above.
            FlowLayoutSettings flps = (FlowLayoutSettings)dropDown.LayoutSettings;
            flps.FlowDirection = FlowDirection.LeftToRight;
            flps.WrapContents = true;

            // Adds one button per entry in GlobalEnvironment.Symbols: the key is both the button
            // text and the command sent to the area, and the value becomes the tooltip.
            foreach (KeyValuePair<string, string> symbol in GlobalEnvironment.Symbols)
            {
                // add image and set image transparent to images in the explorer
                Bitmap bitmap = new Bitmap(21, 21);

                // AutoSize is off so the fixed 25-by-25 size is kept whatever the symbol's text
                // width.
                ToolStripItem tcItem = new ToolStripButton();
                tcItem.AutoSize = false;
                tcItem.Size = new Size(buttonSize, buttonSize);
                tcItem.Image = bitmap;
                tcItem.Text = symbol.Key;
                tcItem.ToolTipText = symbol.Value;
                tcItem.ImageScaling = ToolStripItemImageScaling.None;
                // Overlay draws the symbol text over the blank 21-pixel bitmap, which keeps a
                // uniform image area in every cell.
                tcItem.TextImageRelation = TextImageRelation.Overlay;
                tcItem.Anchor = AnchorStyles.None;
                tcItem.Padding = new Padding(1);
                tcItem.Margin = new Padding(1, 0, 0, 0);

                // Clicking sends the symbol's key through OnCommandSend and then returns focus to
                // the document.
                tcItem.Click += delegate(object sender, EventArgs e)
                {
                    WriterArea.OnCommandSend(symbol.Key);
                    FocusParentRegion();
                };


                dropDown.Items.Add(tcItem);
            }
            // The separator spans the row, width - 8 = 155 pixels, with 4 pixels above and 3
            // below.
            ToolStripSeparator tssSeparator = new ToolStripSeparator();
            tssSeparator.AutoSize = false;
            tssSeparator.Size = new Size(width - 8, 1);
            tssSeparator.Margin = new Padding(1, 4, 0, 3);

            // Fills only the separator: Mono paints each item clipped to the whole drop-down.
            tssSeparator.Paint += delegate(object sender, PaintEventArgs e)
            {
                e.Graphics.FillRectangle(SystemBrushes.ControlDark, new Rectangle(Point.Empty, tssSeparator.Size));
            };

            dropDown.Items.Add(tssSeparator);
            // The full-width button has a null Tag and acts only through its own Click handler.
            ToolStripItem tsi = new ToolStripButton();
            tsi.AutoSize = false;
            tsi.Size = new Size(width - 8, 22);
            tsi.Margin = new Padding(1);
            tsi.Text = "More symbols...";
            tsi.Tag = null;
            tsi.TextImageRelation = TextImageRelation.Overlay;
            tsi.Anchor = AnchorStyles.None;

            tsi.Click += delegate(object sender, EventArgs e)
            {
                // Starts the operating system's character map program; the toolbar inserts nothing
                // itself in this case.
                Process.Start("charmap");
                FocusParentRegion();
            };

            dropDown.Items.Add(tsi);
            // Called after all items are added, because it measures the rows of the items already
            // present.
            SizeFromRows(dropDown, width);

            this.toolStripDropDownButtonSymbol.DropDownOpening += delegate(object sender, EventArgs e)
            {
                // prevent the disappeaneance of the caret when the topmost window is activated
                toolStripCharacter.Focus();
            };

            #endregion Toolstrip Symbols

            #endregion Toolstrips

        }

        #endregion Constructor/Destructor

        #region Color picker

        /// <summary>
        /// Builds a color split button's drop-down: an optional "None" item when isBackgroundColor
        /// is set, one swatch per PickerColors entry, a separator and "More colors...". Hovering
        /// previews a color through ChangeColor with true, while clicking commits it with false.
        /// DropDownOpening saves the current colors of the selection or object and the caret
        /// prototype into locals captured by the handlers. DropDownClosed puts them back unless a
        /// color was committed.
        /// </summary>
        private void CreateDropDownColorPicker(ToolStripSplitButton tssb, bool isBackgroundColor)
        {
            tssb.DropDown = new ToolStripDropDown();
            ToolStripDropDown tsdd = tssb.DropDown;

            int columns = 8;
            int buttonSize = 19;
            // 8 + 19*8 + 7 = 167. A swatch takes 19 plus 1 margin = 20, so eight fit in 167 - 6 =
            // 161 and the ninth wraps; the 40 colors make five rows.
            int width = 8 + buttonSize * columns + (columns - 1);


            // Starting values only; DropDownOpening reloads them for every non-math selection
            // before a preview can change anything.
            int selStart = WriterArea.SelectionStart;
            int selEnd = WriterArea.SelectionEnd;
            int selLength = WriterArea.SelectionLength;

            // Placeholders until the first opening: one glyph color index of 0, and caret fore and
            // back indices of 0 and 1.
            int[] originalGlyphsColorIndices = new int[1] { 0 };
            int[] originalCaretColorIndices = new int[2] { 0, 1 };
            Color originalObjectColor = Color.Black;


            tsdd.LayoutStyle = ToolStripLayoutStyle.Flow;
            tsdd.MaximumSize = new Size(width, 400);
            tsdd.Padding = new Padding(3);
            // tsdd.Tag tracks the color last hovered or committed. At this call it gets the
            // button's Tag as it is now, and the constructor sets the button's Tag only after this
            // method returns.
            tsdd.Tag = tssb.Tag;

            FlowLayoutSettings flps = (FlowLayoutSettings)tsdd.LayoutSettings;
            flps.FlowDirection = FlowDirection.LeftToRight;
            flps.WrapContents = true;

            // Create and add the items to the dropdown
            if (isBackgroundColor)
            {
                // Transparent item

                ToolStripItem tcItem = new ToolStripButton();
                // The None item is 159 wide plus 2 margin = 161, exactly the row width, so it sits
                // alone on the first row.
                tcItem.AutoSize = false;
                tcItem.Size = new Size(width - 8, 24);
                tcItem.Margin = new Padding(1);

                // Draws a dotted frame and a centered "None" over the normal button rendering,
                // because the item has no image or text of its own.
                tcItem.Paint += delegate(object sender, PaintEventArgs e)
                {
                    using (Pen p = new Pen(Color.Black))
                    using (StringFormat sf = new StringFormat())
                    {
                        sf.Alignment = StringAlignment.Center;
                        sf.LineAlignment = StringAlignment.Center;


                        p.DashStyle = DashStyle.Dot;

                        // Width and height are reduced by 1 so the right and bottom edges of the
                        // frame land inside the content rectangle.
                        e.Graphics.DrawRectangle(p, tcItem.ContentRectangle.X, tcItem.ContentRectangle.Y, tcItem.ContentRectangle.Width - 1, tcItem.ContentRectangle.Height - 1);
                        e.Graphics.DrawString("None", this.Font, Brushes.Black, tcItem.ContentRectangle, sf);
                    }
                };

                // Color.Transparent has alpha 0, so after it is committed the split button's Paint
                // handler draws no color bar.
                tcItem.Tag = Color.Transparent;
                tcItem.TextImageRelation = TextImageRelation.Overlay;
                tcItem.Anchor = AnchorStyles.None;

                // The hover preview passes true as the third argument, which the commit paths pass
                // as false.
                tcItem.MouseHover += delegate(object sender, EventArgs e)
                {
                    tsdd.Tag = Color.Transparent;

                    WriterArea.ChangeColor(Color.Transparent, isBackgroundColor, true);
                };

                tsdd.Items.Add(tcItem);
            }


            // One semi-transparent pen frames every swatch bitmap. It can be disposed after the
            // loop because each bitmap is drawn immediately.
            using (Pen p = new Pen(Color.FromArgb(100, 0, 0, 0), 1))
            {
                foreach (Color color in this.PickerColors)
                {
                    // Create the image
                    Bitmap bitmap = new Bitmap(buttonSize - 4, buttonSize - 4);
                    // The Graphics is disposed after drawing, while the 15-by-15 bitmap stays
                    // alive as the item's image.
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        g.Clear(color);
                        // buttonSize - 5 = 14 places the frame's right and bottom lines on the
                        // last pixel row and column of the 15-pixel bitmap.
                        g.DrawRectangle(p, 0, 0, (buttonSize - 5), (buttonSize - 5));
                    }


                    // Create the item and wire the MouseHover event
                    ToolStripItem tsbItem = new ToolStripButton();
                    tsbItem.AutoSize = false;
                    tsbItem.Size = new Size(buttonSize, buttonSize);
                    tsbItem.Image = bitmap;
                    tsbItem.Text = "";
                    // The Tag carries the swatch's color to the ItemClicked handler, which ignores
                    // items whose Tag is null.
                    tsbItem.Tag = color;
                    tsbItem.ImageScaling = ToolStripItemImageScaling.None;
                    tsbItem.TextImageRelation = TextImageRelation.Overlay;
                    tsbItem.Anchor = AnchorStyles.None;
                    tsbItem.Padding = new Padding(1);
                    tsbItem.Margin = new Padding(1, 0, 0, 0);

                    // Hovering records the color in tsdd.Tag, which makes the close handler
                    // restore the saved colors unless a click commits one.
                    tsbItem.MouseHover += delegate(object sender, EventArgs e)
                    {
                        tsdd.Tag = color;

                        WriterArea.ChangeColor(color, isBackgroundColor, true);
                    };

                    tsdd.Items.Add(tsbItem);
                }
            }

            ToolStripSeparator tssSeparator = new ToolStripSeparator();
            tssSeparator.AutoSize = false;
            tssSeparator.Size = new Size(width - 8, 1);
            tssSeparator.Margin = new Padding(1, 4, 0, 3);

            // Fills only the separator: Mono paints each item clipped to the whole drop-down.
            tssSeparator.Paint += delegate(object sender, PaintEventArgs e)
            {
                e.Graphics.FillRectangle(SystemBrushes.ControlDark, new Rectangle(Point.Empty, tssSeparator.Size));
            };

            tsdd.Items.Add(tssSeparator);
            // Its null Tag keeps ItemClicked from treating it as a swatch; its own Click opens the
            // color dialog.
            ToolStripItem tsi = new ToolStripButton();
            tsi.AutoSize = false;
            tsi.Size = new System.Drawing.Size(width - 8, 22);
            tsi.Margin = new Padding(1);
            tsi.Text = "More colors...";
            tsi.Tag = null;
            tsi.TextImageRelation = TextImageRelation.Overlay;
            tsi.Anchor = AnchorStyles.None;

            tsi.Click += delegate(object sender, EventArgs e)
            {
                // The dialog starts on the split button's current color and allows full custom
                // colors.
                ColorDialog cd = new ColorDialog();
                cd.AllowFullOpen = true;
                cd.FullOpen = true;
                cd.AnyColor = true;
                cd.SolidColorOnly = false;
                cd.Color = (Color)tssb.Tag;

                // On OK, the chosen color becomes the button's Tag, the button repaints with the
                // new bar and the color is applied for good. On Cancel nothing changes, and the
                // dialog is disposed in both cases.
                if (cd.ShowDialog() == DialogResult.OK)
                {
                    tssb.Tag = cd.Color;
                    tssb.Invalidate();

                    this.WriterArea.ChangeColor(cd.Color, isBackgroundColor, false);

                    FocusParentRegion();
                }
                cd.Dispose();
            };

            tsdd.Items.Add(tsi);
            // The minimum size comes from the rows actually laid out, as worked out in
            // SizeFromRows.
            SizeFromRows(tsdd, width);

            // Wire events for the top level object (the dropdown button) 
            // and the DropDown (the split part)
            tsdd.ItemClicked += delegate(object sender, ToolStripItemClickedEventArgs e)
            {
                // Commit: the button's Tag and tsdd.Tag are set to the same object, so the
                // reference check in DropDownClosed finds no preview left to undo.
                if (e.ClickedItem.Tag != null)
                {
                    // Sets Button Image and sets color correctly
                    tssb.Tag = (Color)e.ClickedItem.Tag;
                    tsdd.Tag = tssb.Tag;

                    this.WriterArea.ChangeColor((Color)e.ClickedItem.Tag, isBackgroundColor, false);
                    FocusParentRegion();
                }
            };

            // The main part of the split button applies the color stored in its Tag without
            // opening the drop-down.
            tssb.ButtonClick += delegate(object sender, EventArgs e)
            {
                this.WriterArea.ChangeColor((Color)tssb.Tag, isBackgroundColor, false);
                FocusParentRegion();
            };

            // Draws an 18-by-3 bar at (4,19) under the icon in the stored color, gray when the
            // button is disabled, and nothing when the alpha is 0.
            tssb.Paint += delegate(object sender, PaintEventArgs e)
            {
                if (((Color)tssb.Tag).A > 0)
                {
                    using (Brush b = new SolidBrush(tssb.Enabled ? (Color)tssb.Tag : Color.FromArgb(255, 153, 153, 153)))
                    {
                        RectangleF rl = new RectangleF(4, 19, 18, 3);
                        e.Graphics.FillRectangle(b, rl);
                    }
                }
            };

            // Saves the state that a hover preview may overwrite, so DropDownClosed can put it
            // back.
            tssb.DropDownOpening += delegate(object sender, EventArgs e)
            {
                // prevent the disappeaneance of the caret when the topmost window is activated
                toolStripCharacter.Focus();

                // For a selected math object only its back or text color is saved, read from the
                // glyph at SelectedObject.
                if (this.WriterArea.IsMathSelected())
                {
                    MathRegion region = this.WriterArea.Glyphs[this.WriterArea.SelectedObject].Object as MathRegion;
                    originalObjectColor = isBackgroundColor ? region.BackColor : region.TextColor;
                }
                else
                {
                    // With no selection, the word around the caret, as found by GetWordBounds, is
                    // the range that will be saved and later restored.
                    selStart = WriterArea.SelectionStart;
                    selEnd = WriterArea.SelectionEnd;
                    selLength = WriterArea.SelectionLength;

                    // if selLength == 0
                    if (selLength == 0) this.WriterArea.GetWordBounds(this.WriterArea.CaretIndex, ref selStart, ref selEnd, ref selLength);

                    // One saved index per glyph from selStart. If the range is empty the array is
                    // empty and the restore loops do nothing.
                    originalGlyphsColorIndices = new int[selLength];

                    for (int i = 0; i < selLength; i++)
                        originalGlyphsColorIndices[i] = isBackgroundColor ? this.WriterArea.Glyphs[i + selStart].BackColorIndex : this.WriterArea.Glyphs[i + selStart].ForeColorIndex;
                }

                // The caret prototype's fore and back indices are saved in both branches, at index
                // 0 and 1.
                originalCaretColorIndices = new int[2] { this.WriterArea.CaretPrototype.ForeColorIndex, this.WriterArea.CaretPrototype.BackColorIndex };
            };

            // tsdd.Tag != tssb.Tag compares object references of boxed Colors. A hover stores a
            // new boxed value, so even hovering the current color counts as uncommitted; only the
            // commit in ItemClicked makes the two the same object.
            tssb.DropDownClosed += delegate(object sender, EventArgs e)
            {
                // if the user hasn't choosed a color, remove temp format selection
                if (tsdd.Tag != tssb.Tag)
                {
                    if (this.WriterArea.IsMathSelected())
                    {
                        // A math object gets its saved color back through ChangeColor with false.
                        this.WriterArea.ChangeColor(originalObjectColor, isBackgroundColor, false);
                    }
                    else
                    {
                        // Glyph colors are restored by writing the saved indices straight back
                        // over the same range from selStart.
                        if (isBackgroundColor)
                        {
                            for (int i = 0; i < selLength; i++)
                                this.WriterArea.Glyphs[i + selStart].BackColorIndex = originalGlyphsColorIndices[i];
                        }
                        else
                        {
                            for (int i = 0; i < selLength; i++)
                                this.WriterArea.Glyphs[i + selStart].ForeColorIndex = originalGlyphsColorIndices[i];
                        }
                        // Resets to the one-element placeholder until the next opening saves fresh
                        // values.
                        originalGlyphsColorIndices = new int[1] { 0 };
                    }

                    this.WriterArea.CaretPrototype.ForeColorIndex = originalCaretColorIndices[0];
                    this.WriterArea.CaretPrototype.BackColorIndex = originalCaretColorIndices[1];
                }

                // HideCaret is cleared only for an empty selection, and HideSelection only when no
                // object is selected.
                if (WriterArea.SelectionLength == 0) WriterArea.HideCaret = false;
                if (!WriterArea.IsObjectSelected()) WriterArea.HideSelection = false;

                FocusParentRegion();
            };
        }

        /// <summary>
        /// Sizes a flow-layout drop-down from its rows, as Windows lays it out: Mono keeps one with
        /// a maximum size a single row tall.
        /// </summary>
        private static void SizeFromRows(ToolStripDropDown dropDown, int width)
        {
            // Simulates flow wrapping: an item starts a new row when it would pass width minus
            // horizontal padding, except as the first item of a row. For the highlight picker:
            // None row 26, five swatch rows of 19, separator 8, More row 24, giving 153 + 6
            // padding = 159 high.
            int x = 0, top = 0, row = 0;
            foreach (ToolStripItem item in dropDown.Items)
            {
                Size size = item.Size + item.Margin.Size;
                // The x > 0 check keeps an item wider than the row on its own row instead of
                // producing an empty row before it.
                if (x > 0 && x + size.Width > width - dropDown.Padding.Horizontal)
                {
                    top += row;
                    x = row = 0;
                }
                x += size.Width;
                row = Math.Max(row, size.Height);
            }
            // Only MinimumSize is set; the width is the same value that limits the flow.
            dropDown.MinimumSize = new Size(width, top + row + dropDown.Padding.Vertical);
        }

        #endregion Color picker

        /// <summary>
        /// Focus moves first to the size box, then to the Character strip, and last to the
        /// document, in that order.
        /// </summary>
        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);

            // otherwise after the mathdialog or symbolclick the focus is sent directly to the font combobox
            // rather than the document

            this.toolStripComboBox2.Focus();

            // prevent the disappeaneance of the caret when the topmost window is activated
            toolStripCharacter.Focus();

            FocusParentRegion();
        }

        #region Events

        /// <summary>
        /// Unsubscribing stops the area from calling UpdateToolstrip on a closed form;
        /// GlobalEnvironment.Toolbar is cleared so a new toolbar can be created.
        /// </summary>
        void FormToolbar_Closed(object sender, FormClosedEventArgs e)
        {
            if (this.WriterArea != null)
                this.WriterArea.PropertyChanged -= this.WriterArea_Changed;

            GlobalEnvironment.Toolbar = null;
        }

        /// <summary>
        /// Caret blinks and cursor changes are skipped so the toolbar is not refreshed on every
        /// blink.
        /// </summary>
        void WriterArea_Changed(object sender, PropertyChangedEventArgs e)
        {
            if (!e.PropertyName.Equals("CaretBlink") && !e.PropertyName.Equals("Cursor"))
                UpdateToolstrip();
        }

        #region Toolstrip Character

        /// <summary>
        /// A family is applied only when the selected item is a FontItem; typed text that selects
        /// no item applies nothing.
        /// </summary>
        void ComboBox1_DropDownClosed(object sender, EventArgs e)
        {
            toolStripCharacter.Focus();
            FontToolStripComboBox.FontItem fi = toolStripComboBox1.SelectedItem as FontToolStripComboBox.FontItem;
            if (fi != null)
                this.WriterArea.ChangeFontFamily(fi.Font.FontFamily);

            FocusParentRegion();
        }

        /// <summary>
        /// On Enter, empty text is replaced with LastFont and the close handler's apply path runs.
        /// </summary>
        void ComboBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                if (toolStripComboBox1.Text == String.Empty) toolStripComboBox1.Text = LastFont;
                ComboBox1_DropDownClosed(sender, e);
            }
        }

        /// <summary>
        /// Fires only for user edits, so LastFont follows what the user typed and not values set by
        /// UpdateToolstrip.
        /// </summary>
        void ComboBox1_TextUpdate(object sender, EventArgs e)
        {
            LastFont = toolStripComboBox1.Text;
        }

        /// <summary>
        /// Each row is 20 pixels high and as wide as the combo box.
        /// </summary>
        void ComboBox2_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            e.ItemHeight = 20;
            e.ItemWidth = this.toolStripComboBox2.Width;
        }

        /// <summary>
        /// Selected rows use the highlight text brush over the background drawn by DrawBackground;
        /// other rows use the window text brush.
        /// </summary>
        void ComboBox2_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();

            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                e.Graphics.DrawString(toolStripComboBox2.Items[e.Index].ToString(), Font, SystemBrushes.HighlightText, e.Bounds, SF);
            }
            else
            {
                e.Graphics.DrawString(toolStripComboBox2.Items[e.Index].ToString(), Font, SystemBrushes.WindowText, e.Bounds, SF);
            }
        }

        /// <summary>
        /// When the list opens, the item equal to the typed text is selected so it shows
        /// highlighted.
        /// </summary>
        void ComboBox2_DropDown(object sender, EventArgs e)
        {
            // Prima che appaia il dropdown della combo, setta dalla lista quello indicato a mano dall'utente 
            // ..e quindi se utilizzo setta la dimensione cambiandola manualmente, viene aperto evidenziato l'item corrente
            if (toolStripComboBox2.Text != String.Empty)
                toolStripComboBox2.SelectedItem = toolStripComboBox2.Text;
        }

        void ComboBox2_DropDownClosed(object sender, EventArgs e)
        {
            toolStripCharacter.Focus();
            FocusParentRegion();
        }

        /// <summary>
        /// Enter only moves focus back, because TextChanged has already applied the size.
        /// </summary>
        void ComboBox2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                toolStripCharacter.Focus();
                FocusParentRegion();
            }
        }

        /// <summary>
        /// Keeps digits, control keys such as Backspace, and one decimal separator of the current
        /// culture. With "." as separator, typing "." into "12.5" is dropped because a separator is
        /// already there.
        /// </summary>
        void ComboBox2_KeyPress(object sender, KeyPressEventArgs e)
        {
            char nds = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0];
            bool alreadyDecimal = toolStripComboBox2.Text.IndexOf(nds) > -1;

            if (!Char.IsNumber(e.KeyChar) && !Char.IsControl(e.KeyChar))
                if (alreadyDecimal || e.KeyChar != nds) e.Handled = true;
        }

        /// <summary>
        /// Checks the size text and applies it as it is typed. "0" or ".5" is cleared, "1.2.3"
        /// splits into three parts and is cleared, "12." waits for more input, and "12.5" is added
        /// to the list and sent to ChangeFontSize.
        /// </summary>
        void ComboBox2_TextChanged(object sender, System.EventArgs e)
        {
            char nds = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0];

            #region Prevent incorrect format

            if (toolStripComboBox2.Text.StartsWith("0") ||
                toolStripComboBox2.Text.StartsWith(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator) ||
                toolStripComboBox2.Text.Split(nds).Length - 1 > 1)
            {
                toolStripComboBox2.Text = String.Empty;
                return;
            }
            // Char.IsNumber in KeyPress lets through characters that are not decimal digits, and
            // IsDigit here clears the box for them.
            for (int i = 0; i < toolStripComboBox2.Text.Length; i++)
            {
                if (!Char.IsDigit(toolStripComboBox2.Text[i]) && toolStripComboBox2.Text[i] != nds)
                {
                    toolStripComboBox2.Text = String.Empty;
                    return;
                }
            }

            #endregion Prevent incorrect format

            // A trailing separator means the user is still typing, so nothing is parsed or applied
            // yet.
            if (toolStripComboBox2.Text.EndsWith(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)) return;

            // store before set avoid a sort to move text wire the user is typing
            int index = toolStripComboBox2.Text.Length;
            // The caret position is saved before UpdateFontSizeList rebuilds the items, which can
            // move the text caret. The rebuild also adds a new typed size to the sorted list.
            if (toolStripComboBox2.SelectionLength == 0) index = toolStripComboBox2.SelectionStart;

            // Insert typed fontsize validate and add if not present in the listbox
            UpdateFontSizeList(toolStripComboBox2.Text);

            // While UpdateToolstrip is writing the box, ToolstripUpdate stops the refreshed size
            // from being sent back to the area.
            if (toolStripComboBox2.Text != String.Empty && !ToolstripUpdate) this.WriterArea.ChangeFontSize(float.Parse(toolStripComboBox2.Text, NumberStyles.Float, CultureInfo.CurrentCulture));

            // Puts the caret back where it was, so the user can keep typing after the list is
            // rebuilt.
            toolStripComboBox2.Select(index, 0);
        }

        #endregion Toolstrip Character

        #region Toolstrip Character

        /// <summary>
        /// These handlers only send the style change; the check marks are set only by
        /// UpdateToolstrip.
        /// </summary>
        void ToolStripButton1Click(object sender, EventArgs e)
        {
            this.WriterArea.ChangeStyleType(StyleType.Bold);
            FocusParentRegion();
        }

        void ToolStripButton2Click(object sender, EventArgs e)
        {
            this.WriterArea.ChangeStyleType(StyleType.Italic);
            FocusParentRegion();
        }

        void ToolStripButton3Click(object sender, EventArgs e)
        {
            this.WriterArea.ChangeStyleType(StyleType.Underline);
            FocusParentRegion();
        }
        void ToolStripButton4Click(object sender, EventArgs e)
        {
            this.WriterArea.ChangeStyleType(StyleType.Strikethrough);
            FocusParentRegion();
        }

        void ToolStripButton5Click(object sender, EventArgs e)
        {
            this.WriterArea.ChangeStyleType(StyleType.Subscript);
            FocusParentRegion();
        }

        void ToolStripButton6Click(object sender, EventArgs e)
        {
            this.WriterArea.ChangeStyleType(StyleType.Superscript);
            FocusParentRegion();
        }

        #endregion Toolstrip Character



        #region Toolstrip Paragraph

        /// <summary>
        /// UpdateAlignments runs right away so the four alignment check marks agree with the area's
        /// new alignment.
        /// </summary>
        void ToolStripButton7Click(object sender, EventArgs e)
        {
            this.WriterArea.ChangeAlignment(StyleType.LeftAlignment);
            UpdateAlignments();
            FocusParentRegion();
        }
        void ToolStripButton8Click(object sender, EventArgs e)
        {
            this.WriterArea.ChangeAlignment(StyleType.CenterAlignment);
            UpdateAlignments();
            FocusParentRegion();
        }
        void ToolStripButton9Click(object sender, EventArgs e)
        {
            this.WriterArea.ChangeAlignment(StyleType.RightAlignment);
            UpdateAlignments();
            FocusParentRegion();
        }
        void ToolStripButton10Click(object sender, EventArgs e)
        {
            this.WriterArea.ChangeAlignment(StyleType.JustifyAlignment);
            UpdateAlignments();
            FocusParentRegion();
        }

        #endregion Toolstrip Paragraph



        #region Toolstrip Objects

        /// <summary>
        /// Each opens a dialog owned by the area and then returns focus to the document.
        /// </summary>
        void ToolStripButton15Click(object sender, EventArgs e)
        {
            this.WriterArea.ChangeHyperlinkDialog();
            FocusParentRegion();
        }
        void ToolStripButton16Click(object sender, EventArgs e)
        {
            this.WriterArea.ChangeMathDialog();
            FocusParentRegion();
        }

        void ToolStripButton11Click(object sender, EventArgs e)
        {
            this.WriterArea.IndentIncrease();
            FocusParentRegion();
        }
        void ToolStripButton12Click(object sender, EventArgs e)
        {
            this.WriterArea.IndentDecrease();
            FocusParentRegion();
        }

        #endregion Toolstrip Objects

        #region Toolstrip Format

        /// <summary>
        /// CleanFormat is followed by a full refresh, because every style shown can change at once.
        /// </summary>
        void ToolStripButton13Click(object sender, EventArgs e)
        {
            this.WriterArea.CleanFormat();
            UpdateToolstrip();
            FocusParentRegion();
        }
        /// <summary>
        /// Only sets the area's CopyFormat flag; applying the copied format is up to the area.
        /// </summary>
        void ToolStripButton14Click(object sender, EventArgs e)
        {
            this.WriterArea.CopyFormat = true;
            FocusParentRegion();
        }

        void ToolStripButton17Click(object sender, EventArgs e)
        {
            this.WriterArea.ChangeFieldDialog();
            FocusParentRegion();
        }

        #endregion Toolstrip Format




        void ToolStripButton19Click(object sender, EventArgs e)
        {
            this.WriterArea.SpellCheckDialog();
            FocusParentRegion();
        }
        void ToolStripButton20Click(object sender, EventArgs e)
        {
            this.WriterArea.ThesaurusDialog();
            FocusParentRegion();
        }

        #region Toolstrip Buttons

        /// <summary>
        /// Applies the color stored in the split button's Tag: false means font color and true
        /// means highlight color.
        /// </summary>
        void ToolStripSplitButton1ButtonClick(object sender, EventArgs e)
        {
            this.WriterArea.ChangeColor((Color)toolStripSplitButtonFontColor.Tag, false, false);
            FocusParentRegion();
        }
        void ToolStripSplitButton2ButtonClick(object sender, EventArgs e)
        {
            this.WriterArea.ChangeColor((Color)toolStripSplitButtonHighlightColor.Tag, true, false);
            FocusParentRegion();
        }

        #endregion Toolstrip Buttons



        #region Toolstrip Tools

        #region Toolstrip Tools

        /// <summary>
        /// The case handlers call the matching WriterArea method on its current selection and then
        /// refocus the document.
        /// </summary>
        void ToolStripMenuItemSentenceCaseClick(object sender, EventArgs e)
        {
            this.WriterArea.SentenceCase();
            FocusParentRegion();
        }
        void ToolStripMenuItemToLowerClick(object sender, EventArgs e)
        {
            this.WriterArea.ToLower();
            FocusParentRegion();
        }
        void ToolStripMenuItemToUpperClick(object sender, EventArgs e)
        {
            this.WriterArea.ToUpper();
            FocusParentRegion();
        }
        void ToolStripMenuItemCapitalizeEachWordClick(object sender, EventArgs e)
        {
            this.WriterArea.CapitalizeWords();
            FocusParentRegion();
        }
        void ToolStripMenuItemToggleCaseClick(object sender, EventArgs e)
        {
            this.WriterArea.ToggleCase();
            FocusParentRegion();
        }

        /// <summary>
        /// Shows statistics for this area in a modal dialog, then refocuses the document.
        /// </summary>
        void ToolStripMenuItemStatisticsClick(object sender, EventArgs e)
        {
            FormStatistics form = new FormStatistics(this.WriterArea);
            form.ShowDialog();

            FocusParentRegion();
        }
        /// <summary>
        /// Writes the current settings to XML and reads them straight back into the area.
        /// </summary>
        void ToolStripMenuItemSetAsDefaultClick(object sender, EventArgs e)
        {
            this.WriterArea.SettingsToXml();
            this.WriterArea.SettingsFromXml();
            // prevent the disappeaneance of the caret when the topmost window is activated
            toolStripCharacter.Focus();
            FocusParentRegion();
        }
        /// <summary>
        /// Options are saved only on OK, but the area's spell checking is refreshed either way.
        /// </summary>
        void ToolStripMenuItemOptionsClick(object sender, EventArgs e)
        {
            FormOptions form = new FormOptions(this.WriterArea);
            if (form.ShowDialog() == DialogResult.OK) form.Save();

            this.WriterArea.UpdateSpellCheck();
            FocusParentRegion();
        }

        #endregion Toolstrip Tools

        void ToolStripMenuItem2Click(object sender, EventArgs e) { }
        void ToolStripMenuItem3Click(object sender, EventArgs e) { }
        void ToolStripMenuItem4Click(object sender, EventArgs e) { }
        void ToolStripMenuItem5Click(object sender, EventArgs e) { }
        /// <summary>
        /// Opens spacing settings for the area and calls Restore unless the dialog returns OK.
        /// </summary>
        void MoreToolStripMenuItemClick(object sender, EventArgs e)
        {
            FormSpacing form = new FormSpacing(this.WriterArea);
            if (form.ShowDialog() != DialogResult.OK) form.Restore();

            FocusParentRegion();
        }
        void ToolStripButtonFindClick(object sender, EventArgs e) { }


        #endregion Toolstrip Tools

        #endregion Events

        #region Public functions


        /// <summary>
        /// Sets the WriterArea and subscribes to WriterArea property PropertyChanged event. Passing NULL only unsubscribes from the previous one
        /// </summary>
        public void SetWriterArea(WriterArea region)
        {
            // Setting the same area again does nothing, so the handler is never subscribed twice.
            // Null only removes the old subscription.
            if (this.WriterArea != region)
            {
                if (this.WriterArea != null) this.WriterArea.PropertyChanged -= this.WriterArea_Changed;

                this.WriterArea = region;

                if (region != null) this.WriterArea.PropertyChanged += this.WriterArea_Changed;
            }
        }

        /// <summary>
        /// Refreshes every control from the current area. With no area, all five strips are
        /// disabled and the method returns early.
        /// </summary>
        public void UpdateToolstrip()
        {
            ToolstripUpdate = true;

            if (this.WriterArea == null)
            {
                this.toolStripCharacter.Enabled = false;
                this.toolStripParagraph.Enabled = false;
                this.toolStripFormat.Enabled = false;
                this.toolStripObjects.Enabled = false;
                this.toolStripTools.Enabled = false;
                return;
            }



            #region Enable Or Disable Controls

            // StyleType.Font and the other group values are used as masks. A strip is disabled
            // only when all of its bits are in DisabledStyles. Each control is decided by its own
            // flag, so one enabled again by the next area shows enabled.
            this.toolStripCharacter.Enabled = !((this.WriterArea.DisabledStyles & StyleType.Font) == StyleType.Font);
            this.toolStripComboBox1.Enabled = !((this.WriterArea.DisabledStyles & StyleType.FontFamily) == StyleType.FontFamily);
            this.toolStripComboBox2.Enabled = !((this.WriterArea.DisabledStyles & StyleType.FontSize) == StyleType.FontSize);
            toolStripButton1.Enabled = !((this.WriterArea.DisabledStyles & StyleType.Bold) == StyleType.Bold);
            toolStripButton2.Enabled = !((this.WriterArea.DisabledStyles & StyleType.Italic) == StyleType.Italic);
            toolStripButton3.Enabled = !((this.WriterArea.DisabledStyles & StyleType.Underline) == StyleType.Underline);
            toolStripButton4.Enabled = !((this.WriterArea.DisabledStyles & StyleType.Strikethrough) == StyleType.Strikethrough);
            toolStripButton5.Enabled = !((this.WriterArea.DisabledStyles & StyleType.Subscript) == StyleType.Subscript);
            toolStripButton6.Enabled = !((this.WriterArea.DisabledStyles & StyleType.Superscript) == StyleType.Superscript);
            toolStripSplitButtonFontColor.Enabled = !((this.WriterArea.DisabledStyles & StyleType.ForeColor) == StyleType.ForeColor);
            toolStripSplitButtonHighlightColor.Enabled = !((this.WriterArea.DisabledStyles & StyleType.BackColor) == StyleType.BackColor);

            this.toolStripParagraph.Enabled = !((this.WriterArea.DisabledStyles & StyleType.HorizontalAlignments) == StyleType.HorizontalAlignments);
            toolStripButton7.Enabled = !((this.WriterArea.DisabledStyles & StyleType.LeftAlignment) == StyleType.LeftAlignment);
            toolStripButton8.Enabled = !((this.WriterArea.DisabledStyles & StyleType.CenterAlignment) == StyleType.CenterAlignment);
            toolStripButton9.Enabled = !((this.WriterArea.DisabledStyles & StyleType.RightAlignment) == StyleType.RightAlignment);
            toolStripButton10.Enabled = !((this.WriterArea.DisabledStyles & StyleType.JustifyAlignment) == StyleType.JustifyAlignment);
            // Both indent buttons depend on the single Indent flag.
            toolStripButton11.Enabled = !((this.WriterArea.DisabledStyles & StyleType.Indent) == StyleType.Indent);
            toolStripButton12.Enabled = !((this.WriterArea.DisabledStyles & StyleType.Indent) == StyleType.Indent);




            // CleanFormat && CopyFormat rimangono sempre abilitati
            toolStripFormat.Enabled = true;

            // The Objects strip is disabled only when all the bits of the Objects mask are set;
            // each of its three buttons follows its own flag.
            this.toolStripObjects.Enabled = !((this.WriterArea.DisabledStyles & StyleType.Objects) == StyleType.Objects);
            toolStripButton15.Enabled = !((this.WriterArea.DisabledStyles & StyleType.Hyperlink) == StyleType.Hyperlink);
            toolStripButton16.Enabled = !((this.WriterArea.DisabledStyles & StyleType.Math) == StyleType.Math);
            toolStripButton17.Enabled = !((this.WriterArea.DisabledStyles & StyleType.Field) == StyleType.Field);

            // Le sottovoci del menu sono tutte attive e decidono loro le sezioni abilitate
            toolStripTools.Enabled = true;

            #endregion Enable Or Disable Controls

            #region Set Proper Values

            // The check marks for bold, italic, underline and strikeout come from the selection's
            // Font.
            Font f = this.WriterArea.GetSelectionFont();

            this.toolStripButton1.Checked = f.Bold;
            this.toolStripButton2.Checked = f.Italic;
            this.toolStripButton3.Checked = f.Underline;
            this.toolStripButton4.Checked = f.Strikeout;


            // Subscript and superscript come from the selection's prototype glyph, and both
            // buttons are disabled while math is selected, overriding the mask result above.
            Glyph gli = this.WriterArea.GetSelectionPrototype();
            toolStripButton5.Checked = gli.Subscript;
            toolStripButton5.Enabled = !this.WriterArea.IsMathSelected();
            toolStripButton6.Checked = gli.Superscript;
            toolStripButton6.Enabled = !this.WriterArea.IsMathSelected();



            // IMPORTANTE PER CORRETTO FUNZIONAMENTO
            UpdateAlignments();

            // FindString returns -1 when the name is not in the list, which leaves no font
            // selected.
            this.toolStripComboBox1.ComboBox.SelectedIndex = this.toolStripComboBox1.ComboBox.FindString(f.Name);
            // Setting the text fires TextChanged. With ToolstripUpdate set, nothing is sent to the
            // area, but an odd size such as 10.5 is still added to the list.
            this.toolStripComboBox2.ComboBox.Text = f.SizeInPoints.ToString();


            // Case changes are disabled while math is selected.
            toolStripDropDownButtonChangeCase.Enabled = !this.WriterArea.IsMathSelected();


            #endregion Set Proper Values

            ToolstripUpdate = false;
        }

        /// <summary>
        /// Compares by reference, so it is true only for the exact area set here, or for null when
        /// none is set.
        /// </summary>
        public bool IsSet(WriterArea region) { return this.WriterArea == region; }

        /// <summary>
        /// Detaches from the current area and disables all five strips through the null branch of
        /// UpdateToolstrip.
        /// </summary>
        public void UnsetWriterArea()
        {
            SetWriterArea(null);
            UpdateToolstrip();
        }

        #endregion Public functions

        #region Private functions

        /// <summary>
        /// Set Focus back to parentregion in dotnetbar topmost window forces focus
        /// </summary>
        private void FocusParentRegion()
        {
            // Requires a set WriterArea; focus goes to the area's parent's parent, not to the area
            // itself.
            if (this.WriterArea.Parent != null) this.WriterArea.Parent.Parent.Focus();
        }

        /// <summary>
        /// StyleType.None is shown as left alignment, so one button is always checked for the four
        /// values handled here.
        /// </summary>
        private void UpdateAlignments()
        {
            StyleType st = this.WriterArea.GetAlignment();

            this.toolStripButton7.Checked = (st == StyleType.LeftAlignment || st == StyleType.None);
            this.toolStripButton8.Checked = (st == StyleType.CenterAlignment);
            this.toolStripButton9.Checked = (st == StyleType.RightAlignment);
            this.toolStripButton10.Checked = (st == StyleType.JustifyAlignment);
        }

        #region FontSize List

        /// <summary>
        /// Adds a typed size to FontSizes in sorted order and rebuilds the list. For "13", the
        /// first larger entry is 14 at index 5, so 13 goes there; for "80", nothing is larger, so
        /// it is appended after 72. Text that equals the selected item, or a value already in the
        /// list, changes nothing.
        /// </summary>
        private void UpdateFontSizeList(string inputFontSize)
        {
            if (inputFontSize != String.Empty)
            {
                if (toolStripComboBox2.SelectedItem == null || toolStripComboBox2.SelectedItem.ToString() != inputFontSize)
                {
                    // Added sizes stay in FontSizes for the life of the form and appear in every
                    // later rebuild.
                    float f = 1;

                    try
                    {
                        // Values over 1000 are replaced with "1000". Setting Text fires
                        // TextChanged again, and that call processes 1000 as its own input.
                        f = float.Parse(inputFontSize, NumberStyles.Float, CultureInfo.CurrentCulture);
                        if (f > 1000)
                        {
                            toolStripComboBox2.Text = "1000";
                            return;
                        }
                    }
                    catch { } // not parseable

                    // If parsing fails, f keeps its starting value of 1, and that value is the one
                    // checked and inserted.
                    if (!this.FontSizes.Contains(f))
                    {
                        for (int i = 0; i < this.FontSizes.Count; i++)
                        {
                            if (f < this.FontSizes[i])
                            {
                                this.FontSizes.Insert(i, f);
                                break;
                            }
                        }

                        if (f > this.FontSizes[this.FontSizes.Count - 1])
                        {
                            this.FontSizes.Add(f);
                        }

                        toolStripComboBox2.Items.Clear();
                        for (int i = 0; i < this.FontSizes.Count; i++)
                        {
                            string value = this.FontSizes[i].ToString();
                            toolStripComboBox2.Items.Add(value);

                            // The match is by string, so "12.50" typed does not select the "12.5"
                            // item built from the float.
                            if (value == inputFontSize) toolStripComboBox2.SelectedIndex = i;
                        }
                    }
                }
            }
        }

        #endregion FontSize List

        #endregion Private functions

        #region Dispose

        /// <summary>
        /// SF is disposed on every call, whatever the value of disposing; the designer components
        /// only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.SF.Dispose();

            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion Dispose

        #region Windows Form Designer generated code

        /// <summary>
        /// The Character strip sits at (0,0) and Paragraph at (510,0); Format, Objects and Tools
        /// share the second row at x 0, 68 and 203. The form sizes itself to these strips and stays
        /// top-most as a fixed tool window. Item images are loaded from the form's resources under
        /// each item's name.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormToolbar));
            this.toolStripObjects = new ToolStripEx();
            this.toolStripButton15 = new ToolStripButton();
            this.toolStripButton16 = new ToolStripButton();
            this.toolStripButton17 = new ToolStripButton();
            this.toolStripDropDownButtonSymbol = new ToolStripDropDownButton();
            this.toolStripFormat = new ToolStripEx();
            this.toolStripButton13 = new ToolStripButton();
            this.toolStripButton14 = new ToolStripButton();
            this.toolStripParagraph = new ToolStripEx();
            this.toolStripButton7 = new ToolStripButton();
            this.toolStripButton8 = new ToolStripButton();
            this.toolStripButton9 = new ToolStripButton();
            this.toolStripButton10 = new ToolStripButton();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.toolStripButton11 = new ToolStripButton();
            this.toolStripButton12 = new ToolStripButton();
            this.toolStripSeparator5 = new ToolStripSeparator();
            this.toolStripDropDownButtonLineSpacing = new ToolStripDropDownButton();
            this.toolStripMenuItem2 = new ToolStripMenuItem();
            this.toolStripMenuItem3 = new ToolStripMenuItem();
            this.toolStripMenuItem4 = new ToolStripMenuItem();
            this.toolStripMenuItem5 = new ToolStripMenuItem();
            this.toolStripSeparator6 = new ToolStripSeparator();
            this.moreToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripTools = new ToolStripEx();
            this.toolStripDropDownButtonChangeCase = new ToolStripDropDownButton();
            this.toolStripMenuItemSentenceCase = new ToolStripMenuItem();
            this.toolStripMenuItemToLower = new ToolStripMenuItem();
            this.toolStripMenuItemToUpper = new ToolStripMenuItem();
            this.toolStripMenuItemCapitalizeEachWord = new ToolStripMenuItem();
            this.toolStripMenuItemToggleCase = new ToolStripMenuItem();
            this.toolStripButtonFind = new ToolStripButton();
            this.toolStripDropDownButtonMore = new ToolStripDropDownButton();
            this.toolStripMenuItemSetAsDefault = new ToolStripMenuItem();
            this.toolStripSeparator7 = new ToolStripSeparator();
            this.toolStripMenuItemStatistics = new ToolStripMenuItem();
            this.toolStripSeparator8 = new ToolStripSeparator();
            this.toolStripMenuItemOptions = new ToolStripMenuItem();
            this.toolStripComboBox1 = new FontToolStripComboBox();
            this.toolStripComboBox2 = new ToolStripComboBox();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.toolStripButton1 = new ToolStripButton();
            this.toolStripButton2 = new ToolStripButton();
            this.toolStripButton3 = new ToolStripButton();
            this.toolStripButton4 = new ToolStripButton();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.toolStripButton5 = new ToolStripButton();
            this.toolStripButton6 = new ToolStripButton();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.toolStripSplitButtonFontColor = new ToolStripSplitButton();
            this.toolStripSplitButtonHighlightColor = new ToolStripSplitButton();
            this.toolStripCharacter = new ToolStripEx();
            this.toolStripObjects.SuspendLayout();
            this.toolStripFormat.SuspendLayout();
            this.toolStripParagraph.SuspendLayout();
            this.toolStripTools.SuspendLayout();
            this.toolStripCharacter.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripObjects
            // 
            this.toolStripObjects.ClickThrough = true;
            this.toolStripObjects.Dock = DockStyle.None;
            this.toolStripObjects.Items.AddRange(new ToolStripItem[] {
            this.toolStripButton15,
            this.toolStripButton16,
            this.toolStripButton17,
            this.toolStripDropDownButtonSymbol});
            this.toolStripObjects.Location = new Point(68, 30);
            this.toolStripObjects.Name = "toolStripObjects";
            this.toolStripObjects.Size = new Size(135, 30);
            this.toolStripObjects.TabIndex = 2;
            this.toolStripObjects.Text = "toolStrip2";
            // 
            // toolStripButton15
            // 
            this.toolStripButton15.AutoSize = false;
            this.toolStripButton15.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton15.Image = ((Image)(resources.GetObject("toolStripButton15.Image")));
            this.toolStripButton15.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButton15.ImageTransparentColor = Color.Magenta;
            this.toolStripButton15.Margin = new Padding(1, 1, 0, 2);
            this.toolStripButton15.Name = "toolStripButton15";
            this.toolStripButton15.Size = new Size(27, 27);
            this.toolStripButton15.Text = "[H]";
            this.toolStripButton15.ToolTipText = "Hyperlink\n(CTRL+SHIFT+H)";
            // 
            // toolStripButton16
            // 
            this.toolStripButton16.AutoSize = false;
            this.toolStripButton16.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton16.Image = ((Image)(resources.GetObject("toolStripButton16.Image")));
            this.toolStripButton16.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButton16.ImageTransparentColor = Color.Magenta;
            this.toolStripButton16.Margin = new Padding(1, 1, 0, 2);
            this.toolStripButton16.Name = "toolStripButton16";
            this.toolStripButton16.Size = new Size(27, 27);
            this.toolStripButton16.Text = "[M]";
            this.toolStripButton16.ToolTipText = "Math\n(CTRL+SHIFT+M)";
            // 
            // toolStripButton17
            // 
            this.toolStripButton17.AutoSize = false;
            this.toolStripButton17.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton17.Image = ((Image)(resources.GetObject("toolStripButton17.Image")));
            this.toolStripButton17.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButton17.ImageTransparentColor = Color.Magenta;
            this.toolStripButton17.Margin = new Padding(1, 1, 0, 2);
            this.toolStripButton17.Name = "toolStripButton17";
            this.toolStripButton17.Size = new Size(27, 27);
            this.toolStripButton17.Text = "[F]";
            this.toolStripButton17.ToolTipText = "Field\n(CTRL+SHIFT+X)";
            // 
            // toolStripDropDownButtonSymbol
            // 
            this.toolStripDropDownButtonSymbol.AutoSize = false;
            this.toolStripDropDownButtonSymbol.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButtonSymbol.Image = ((Image)(resources.GetObject("toolStripDropDownButtonSymbol.Image")));
            this.toolStripDropDownButtonSymbol.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripDropDownButtonSymbol.ImageTransparentColor = Color.Magenta;
            this.toolStripDropDownButtonSymbol.Margin = new Padding(1, 1, 0, 2);
            this.toolStripDropDownButtonSymbol.Name = "toolStripDropDownButtonSymbol";
            this.toolStripDropDownButtonSymbol.Size = new Size(38, 27);
            this.toolStripDropDownButtonSymbol.Text = "Ω";
            this.toolStripDropDownButtonSymbol.ToolTipText = "Symbol";
            // 
            // toolStripFormat
            // 
            this.toolStripFormat.ClickThrough = true;
            this.toolStripFormat.Dock = DockStyle.None;
            this.toolStripFormat.Items.AddRange(new ToolStripItem[] {
            this.toolStripButton13,
            this.toolStripButton14});
            this.toolStripFormat.Location = new Point(0, 30);
            this.toolStripFormat.Name = "toolStripFormat";
            this.toolStripFormat.Size = new Size(68, 30);
            this.toolStripFormat.TabIndex = 1;
            this.toolStripFormat.Text = "toolStrip3";
            // 
            // toolStripButton13
            // 
            this.toolStripButton13.AutoSize = false;
            this.toolStripButton13.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton13.Image = ((Image)(resources.GetObject("toolStripButton13.Image")));
            this.toolStripButton13.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButton13.ImageTransparentColor = Color.Magenta;
            this.toolStripButton13.Margin = new Padding(1, 1, 0, 2);
            this.toolStripButton13.Name = "toolStripButton13";
            this.toolStripButton13.Size = new Size(27, 27);
            this.toolStripButton13.Text = "UF";
            this.toolStripButton13.ToolTipText = "Clean format\n(CTRL+SHIFT+U)";
            // 
            // toolStripButton14
            // 
            this.toolStripButton14.AutoSize = false;
            this.toolStripButton14.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton14.Image = ((Image)(resources.GetObject("toolStripButton14.Image")));
            this.toolStripButton14.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButton14.ImageTransparentColor = Color.Magenta;
            this.toolStripButton14.Margin = new Padding(1, 1, 0, 2);
            this.toolStripButton14.Name = "toolStripButton14";
            this.toolStripButton14.Size = new Size(27, 27);
            this.toolStripButton14.Text = "CF";
            this.toolStripButton14.ToolTipText = "Copy format\n(CTRL+SHIFT+F)";
            // 
            // toolStripParagraph
            // 
            this.toolStripParagraph.ClickThrough = true;
            this.toolStripParagraph.Dock = DockStyle.None;
            this.toolStripParagraph.Items.AddRange(new ToolStripItem[] {
            this.toolStripButton7,
            this.toolStripButton8,
            this.toolStripButton9,
            this.toolStripButton10,
            this.toolStripSeparator4,
            this.toolStripButton11,
            this.toolStripButton12,
            this.toolStripSeparator5,
            this.toolStripDropDownButtonLineSpacing});
            this.toolStripParagraph.Location = new Point(510, 0);
            this.toolStripParagraph.Name = "toolStripParagraph";
            this.toolStripParagraph.Size = new Size(231, 30);
            this.toolStripParagraph.TabIndex = 3;
            this.toolStripParagraph.Text = "toolStrip4";
            // 
            // toolStripButton7
            // 
            this.toolStripButton7.AutoSize = false;
            this.toolStripButton7.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton7.Image = ((Image)(resources.GetObject("toolStripButton7.Image")));
            this.toolStripButton7.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButton7.ImageTransparentColor = Color.Magenta;
            this.toolStripButton7.Margin = new Padding(1, 1, 0, 2);
            this.toolStripButton7.Name = "toolStripButton7";
            this.toolStripButton7.Size = new Size(27, 27);
            this.toolStripButton7.Text = "L";
            this.toolStripButton7.ToolTipText = "Align to left\n(CTRL+SHIFT+L)";
            // 
            // toolStripButton8
            // 
            this.toolStripButton8.AutoSize = false;
            this.toolStripButton8.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton8.Image = ((Image)(resources.GetObject("toolStripButton8.Image")));
            this.toolStripButton8.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButton8.ImageTransparentColor = Color.Magenta;
            this.toolStripButton8.Margin = new Padding(1, 1, 0, 2);
            this.toolStripButton8.Name = "toolStripButton8";
            this.toolStripButton8.Size = new Size(27, 27);
            this.toolStripButton8.Text = "C";
            this.toolStripButton8.ToolTipText = "Align to center\n(CTRL+SHIFT+C)";
            // 
            // toolStripButton9
            // 
            this.toolStripButton9.AutoSize = false;
            this.toolStripButton9.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton9.Image = ((Image)(resources.GetObject("toolStripButton9.Image")));
            this.toolStripButton9.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButton9.ImageTransparentColor = Color.Magenta;
            this.toolStripButton9.Margin = new Padding(1, 1, 0, 2);
            this.toolStripButton9.Name = "toolStripButton9";
            this.toolStripButton9.Size = new Size(27, 27);
            this.toolStripButton9.Text = "R";
            this.toolStripButton9.ToolTipText = "Align to right\n(CTRL+SHIFT+R)";
            // 
            // toolStripButton10
            // 
            this.toolStripButton10.AutoSize = false;
            this.toolStripButton10.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton10.Image = ((Image)(resources.GetObject("toolStripButton10.Image")));
            this.toolStripButton10.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButton10.ImageTransparentColor = Color.Magenta;
            this.toolStripButton10.Margin = new Padding(1, 1, 0, 2);
            this.toolStripButton10.Name = "toolStripButton10";
            this.toolStripButton10.Size = new Size(27, 27);
            this.toolStripButton10.Text = "J";
            this.toolStripButton10.ToolTipText = "Justify alignment\n(CTRL+SHIFT+J)";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new Size(6, 30);
            // 
            // toolStripButton11
            // 
            this.toolStripButton11.AutoSize = false;
            this.toolStripButton11.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton11.Image = ((Image)(resources.GetObject("toolStripButton11.Image")));
            this.toolStripButton11.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButton11.ImageTransparentColor = Color.Magenta;
            this.toolStripButton11.Margin = new Padding(1, 1, 0, 2);
            this.toolStripButton11.Name = "toolStripButton11";
            this.toolStripButton11.Size = new Size(27, 27);
            this.toolStripButton11.Text = "-> I";
            this.toolStripButton11.ToolTipText = "Increase indent";
            // 
            // toolStripButton12
            // 
            this.toolStripButton12.AutoSize = false;
            this.toolStripButton12.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton12.Image = ((Image)(resources.GetObject("toolStripButton12.Image")));
            this.toolStripButton12.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButton12.ImageTransparentColor = Color.Magenta;
            this.toolStripButton12.Margin = new Padding(1, 1, 0, 2);
            this.toolStripButton12.Name = "toolStripButton12";
            this.toolStripButton12.Size = new Size(27, 27);
            this.toolStripButton12.Text = "<- I";
            this.toolStripButton12.ToolTipText = "Decrease indent";
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new Size(6, 30);
            // 
            // toolStripDropDownButtonLineSpacing
            // 
            this.toolStripDropDownButtonLineSpacing.AutoSize = false;
            this.toolStripDropDownButtonLineSpacing.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButtonLineSpacing.DropDownItems.AddRange(new ToolStripItem[] {
            this.toolStripMenuItem2,
            this.toolStripMenuItem3,
            this.toolStripMenuItem4,
            this.toolStripMenuItem5,
            this.toolStripSeparator6,
            this.moreToolStripMenuItem});
            this.toolStripDropDownButtonLineSpacing.Enabled = false;
            this.toolStripDropDownButtonLineSpacing.Image = ((Image)(resources.GetObject("toolStripDropDownButtonLineSpacing.Image")));
            this.toolStripDropDownButtonLineSpacing.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripDropDownButtonLineSpacing.ImageTransparentColor = Color.Magenta;
            this.toolStripDropDownButtonLineSpacing.Margin = new Padding(1, 1, 0, 2);
            this.toolStripDropDownButtonLineSpacing.Name = "toolStripDropDownButtonLineSpacing";
            this.toolStripDropDownButtonLineSpacing.Size = new Size(38, 27);
            this.toolStripDropDownButtonLineSpacing.Text = "Line spacing";
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new Size(152, 22);
            this.toolStripMenuItem2.Text = "1";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.ToolStripMenuItem2Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new Size(152, 22);
            this.toolStripMenuItem3.Text = "1.15";
            this.toolStripMenuItem3.Click += new System.EventHandler(this.ToolStripMenuItem3Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new Size(152, 22);
            this.toolStripMenuItem4.Text = "1.5";
            this.toolStripMenuItem4.Click += new System.EventHandler(this.ToolStripMenuItem4Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new Size(152, 22);
            this.toolStripMenuItem5.Text = "2";
            this.toolStripMenuItem5.Click += new System.EventHandler(this.ToolStripMenuItem5Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new Size(149, 6);
            // 
            // moreToolStripMenuItem
            // 
            this.moreToolStripMenuItem.Name = "moreToolStripMenuItem";
            this.moreToolStripMenuItem.Size = new Size(152, 22);
            this.moreToolStripMenuItem.Text = "More...";
            this.moreToolStripMenuItem.Click += new System.EventHandler(this.MoreToolStripMenuItemClick);
            // 
            // toolStripTools
            // 
            this.toolStripTools.ClickThrough = true;
            this.toolStripTools.Dock = DockStyle.None;
            this.toolStripTools.Items.AddRange(new ToolStripItem[] {
            this.toolStripDropDownButtonChangeCase,
            this.toolStripButtonFind,
            this.toolStripDropDownButtonMore});
            this.toolStripTools.Location = new Point(203, 30);
            this.toolStripTools.Name = "toolStripTools";
            this.toolStripTools.Size = new Size(118, 30);
            this.toolStripTools.TabIndex = 4;
            this.toolStripTools.Text = "toolStrip4";
            // 
            // toolStripDropDownButtonChangeCase
            // 
            this.toolStripDropDownButtonChangeCase.AutoSize = false;
            this.toolStripDropDownButtonChangeCase.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButtonChangeCase.DropDownItems.AddRange(new ToolStripItem[] {
            this.toolStripMenuItemSentenceCase,
            this.toolStripMenuItemToLower,
            this.toolStripMenuItemToUpper,
            this.toolStripMenuItemCapitalizeEachWord,
            this.toolStripMenuItemToggleCase});
            this.toolStripDropDownButtonChangeCase.Image = ((Image)(resources.GetObject("toolStripDropDownButtonChangeCase.Image")));
            this.toolStripDropDownButtonChangeCase.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripDropDownButtonChangeCase.ImageTransparentColor = Color.Magenta;
            this.toolStripDropDownButtonChangeCase.Margin = new Padding(1, 1, 0, 2);
            this.toolStripDropDownButtonChangeCase.Name = "toolStripDropDownButtonChangeCase";
            this.toolStripDropDownButtonChangeCase.Size = new Size(38, 27);
            this.toolStripDropDownButtonChangeCase.Text = "Aa";
            this.toolStripDropDownButtonChangeCase.ToolTipText = "Change Case";
            // 
            // toolStripMenuItemSentenceCase
            // 
            this.toolStripMenuItemSentenceCase.Name = "toolStripMenuItemSentenceCase";
            this.toolStripMenuItemSentenceCase.Size = new Size(185, 22);
            this.toolStripMenuItemSentenceCase.Text = "Sentence case.";
            this.toolStripMenuItemSentenceCase.Click += new System.EventHandler(this.ToolStripMenuItemSentenceCaseClick);
            // 
            // toolStripMenuItemToLower
            // 
            this.toolStripMenuItemToLower.Name = "toolStripMenuItemToLower";
            this.toolStripMenuItemToLower.Size = new Size(185, 22);
            this.toolStripMenuItemToLower.Text = "lowercase";
            this.toolStripMenuItemToLower.Click += new System.EventHandler(this.ToolStripMenuItemToLowerClick);
            // 
            // toolStripMenuItemToUpper
            // 
            this.toolStripMenuItemToUpper.Name = "toolStripMenuItemToUpper";
            this.toolStripMenuItemToUpper.Size = new Size(185, 22);
            this.toolStripMenuItemToUpper.Text = "UPPERCASE";
            this.toolStripMenuItemToUpper.Click += new System.EventHandler(this.ToolStripMenuItemToUpperClick);
            // 
            // toolStripMenuItemCapitalizeEachWord
            // 
            this.toolStripMenuItemCapitalizeEachWord.Name = "toolStripMenuItemCapitalizeEachWord";
            this.toolStripMenuItemCapitalizeEachWord.Size = new Size(185, 22);
            this.toolStripMenuItemCapitalizeEachWord.Text = "Capitalize Each Word";
            this.toolStripMenuItemCapitalizeEachWord.Click += new System.EventHandler(this.ToolStripMenuItemCapitalizeEachWordClick);
            // 
            // toolStripMenuItemToggleCase
            // 
            this.toolStripMenuItemToggleCase.Name = "toolStripMenuItemToggleCase";
            this.toolStripMenuItemToggleCase.Size = new Size(185, 22);
            this.toolStripMenuItemToggleCase.Text = "tOGGLE cASE";
            this.toolStripMenuItemToggleCase.Click += new System.EventHandler(this.ToolStripMenuItemToggleCaseClick);
            // 
            // toolStripButtonFind
            // 
            this.toolStripButtonFind.AutoSize = false;
            this.toolStripButtonFind.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonFind.Enabled = false;
            this.toolStripButtonFind.Image = ((Image)(resources.GetObject("toolStripButtonFind.Image")));
            this.toolStripButtonFind.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButtonFind.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonFind.Margin = new Padding(1, 1, 0, 2);
            this.toolStripButtonFind.Name = "toolStripButtonFind";
            this.toolStripButtonFind.Size = new Size(27, 27);
            this.toolStripButtonFind.Text = "F3";
            this.toolStripButtonFind.ToolTipText = "Find...";
            this.toolStripButtonFind.Click += new System.EventHandler(this.ToolStripButtonFindClick);
            // 
            // toolStripDropDownButtonMore
            // 
            this.toolStripDropDownButtonMore.AutoSize = false;
            this.toolStripDropDownButtonMore.BackColor = SystemColors.Control;
            this.toolStripDropDownButtonMore.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButtonMore.DropDownItems.AddRange(new ToolStripItem[] {
            this.toolStripMenuItemSetAsDefault,
            this.toolStripSeparator7,
            this.toolStripMenuItemStatistics,
            this.toolStripSeparator8,
            this.toolStripMenuItemOptions});
            this.toolStripDropDownButtonMore.Enabled = false;
            this.toolStripDropDownButtonMore.Image = ((Image)(resources.GetObject("toolStripDropDownButtonMore.Image")));
            this.toolStripDropDownButtonMore.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripDropDownButtonMore.ImageTransparentColor = Color.Magenta;
            this.toolStripDropDownButtonMore.Margin = new Padding(1, 1, 0, 2);
            this.toolStripDropDownButtonMore.Name = "toolStripDropDownButtonMore";
            this.toolStripDropDownButtonMore.Size = new Size(38, 27);
            this.toolStripDropDownButtonMore.Text = "≡";
            this.toolStripDropDownButtonMore.ToolTipText = "More...";
            // 
            // toolStripMenuItemSetAsDefault
            // 
            this.toolStripMenuItemSetAsDefault.Name = "toolStripMenuItemSetAsDefault";
            this.toolStripMenuItemSetAsDefault.ShortcutKeyDisplayString = "";
            this.toolStripMenuItemSetAsDefault.Size = new Size(205, 22);
            this.toolStripMenuItemSetAsDefault.Text = "Set as default style";
            this.toolStripMenuItemSetAsDefault.Click += new System.EventHandler(this.ToolStripMenuItemSetAsDefaultClick);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new Size(202, 6);
            // 
            // toolStripMenuItemStatistics
            // 
            this.toolStripMenuItemStatistics.Name = "toolStripMenuItemStatistics";
            this.toolStripMenuItemStatistics.ShortcutKeyDisplayString = "CTRL+SHIFT+I";
            this.toolStripMenuItemStatistics.Size = new Size(205, 22);
            this.toolStripMenuItemStatistics.Text = "Statistics";
            this.toolStripMenuItemStatistics.Click += new System.EventHandler(this.ToolStripMenuItemStatisticsClick);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new Size(202, 6);
            // 
            // toolStripMenuItemOptions
            // 
            this.toolStripMenuItemOptions.Name = "toolStripMenuItemOptions";
            this.toolStripMenuItemOptions.Size = new Size(205, 22);
            this.toolStripMenuItemOptions.Text = "Options...";
            this.toolStripMenuItemOptions.Click += new System.EventHandler(this.ToolStripMenuItemOptionsClick);
            // 
            // toolStripComboBox1
            // 
            this.toolStripComboBox1.AutoCompleteMode = AutoCompleteMode.Append;
            this.toolStripComboBox1.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.toolStripComboBox1.DropDownWidth = 160;
            this.toolStripComboBox1.FlatStyle = FlatStyle.Standard;
            this.toolStripComboBox1.Name = "toolStripComboBox1";
            this.toolStripComboBox1.Size = new Size(170, 30);
            this.toolStripComboBox1.ToolTipText = "Font family";
            // 
            // toolStripComboBox2
            // 
            this.toolStripComboBox2.AutoSize = false;
            this.toolStripComboBox2.DropDownWidth = 50;
            this.toolStripComboBox2.FlatStyle = FlatStyle.Standard;
            this.toolStripComboBox2.Items.AddRange(new object[] {
            "8",
            "9",
            "10",
            "11",
            "12",
            "14",
            "16",
            "18",
            "20",
            "22",
            "24",
            "26",
            "28",
            "36",
            "48",
            "72"});
            this.toolStripComboBox2.Name = "toolStripComboBox2";
            this.toolStripComboBox2.Size = new Size(60, 23);
            this.toolStripComboBox2.ToolTipText = "Font size";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(6, 30);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.AutoSize = false;
            this.toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = ((Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButton1.ImageTransparentColor = Color.Magenta;
            this.toolStripButton1.Margin = new Padding(1, 1, 0, 2);
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new Size(27, 27);
            this.toolStripButton1.Text = "B";
            this.toolStripButton1.ToolTipText = "Bold\n(CTRL+B)";
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.AutoSize = false;
            this.toolStripButton2.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton2.Image = ((Image)(resources.GetObject("toolStripButton2.Image")));
            this.toolStripButton2.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButton2.ImageTransparentColor = Color.Magenta;
            this.toolStripButton2.Margin = new Padding(1, 1, 0, 2);
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new Size(27, 27);
            this.toolStripButton2.Text = "I";
            this.toolStripButton2.ToolTipText = "Italic\n(CTRL+I)";
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.AutoSize = false;
            this.toolStripButton3.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton3.Image = ((Image)(resources.GetObject("toolStripButton3.Image")));
            this.toolStripButton3.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButton3.ImageTransparentColor = Color.Magenta;
            this.toolStripButton3.Margin = new Padding(1, 1, 0, 2);
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Size = new Size(27, 27);
            this.toolStripButton3.Text = "U";
            this.toolStripButton3.ToolTipText = "Underline\n(CTRL+U)";
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.AutoSize = false;
            this.toolStripButton4.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton4.Image = ((Image)(resources.GetObject("toolStripButton4.Image")));
            this.toolStripButton4.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButton4.ImageTransparentColor = Color.Magenta;
            this.toolStripButton4.Margin = new Padding(1, 1, 0, 2);
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Size = new Size(27, 27);
            this.toolStripButton4.Text = "S";
            this.toolStripButton4.ToolTipText = "Strikethrough\n(CTRL+R)";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(6, 30);
            // 
            // toolStripButton5
            // 
            this.toolStripButton5.AutoSize = false;
            this.toolStripButton5.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton5.Image = ((Image)(resources.GetObject("toolStripButton5.Image")));
            this.toolStripButton5.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButton5.ImageTransparentColor = Color.Magenta;
            this.toolStripButton5.Margin = new Padding(1, 1, 0, 2);
            this.toolStripButton5.Name = "toolStripButton5";
            this.toolStripButton5.Size = new Size(27, 27);
            this.toolStripButton5.Text = "a^b";
            this.toolStripButton5.ToolTipText = "Subscript\n(CTRL+SHIFT+B)";
            // 
            // toolStripButton6
            // 
            this.toolStripButton6.AutoSize = false;
            this.toolStripButton6.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton6.Image = ((Image)(resources.GetObject("toolStripButton6.Image")));
            this.toolStripButton6.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButton6.ImageTransparentColor = Color.Magenta;
            this.toolStripButton6.Margin = new Padding(1, 1, 0, 2);
            this.toolStripButton6.Name = "toolStripButton6";
            this.toolStripButton6.Size = new Size(27, 27);
            this.toolStripButton6.Text = "a_b";
            this.toolStripButton6.ToolTipText = "Superscript\n(CTRL+SHIFT+T)";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new Size(6, 30);
            // 
            // toolStripSplitButtonFontColor
            // 
            this.toolStripSplitButtonFontColor.AutoSize = false;
            this.toolStripSplitButtonFontColor.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripSplitButtonFontColor.Image = ((Image)(resources.GetObject("toolStripSplitButtonFontColor.Image")));
            this.toolStripSplitButtonFontColor.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripSplitButtonFontColor.ImageTransparentColor = Color.Magenta;
            this.toolStripSplitButtonFontColor.Margin = new Padding(1, 1, 0, 2);
            this.toolStripSplitButtonFontColor.Name = "toolStripSplitButtonFontColor";
            this.toolStripSplitButtonFontColor.Size = new Size(38, 27);
            this.toolStripSplitButtonFontColor.Text = "FC";
            this.toolStripSplitButtonFontColor.ToolTipText = "Font color";
            // 
            // toolStripSplitButtonHighlightColor
            // 
            this.toolStripSplitButtonHighlightColor.AutoSize = false;
            this.toolStripSplitButtonHighlightColor.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripSplitButtonHighlightColor.Image = ((Image)(resources.GetObject("toolStripSplitButtonHighlightColor.Image")));
            this.toolStripSplitButtonHighlightColor.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripSplitButtonHighlightColor.ImageTransparentColor = Color.Magenta;
            this.toolStripSplitButtonHighlightColor.Margin = new Padding(1, 1, 0, 2);
            this.toolStripSplitButtonHighlightColor.Name = "toolStripSplitButtonHighlightColor";
            this.toolStripSplitButtonHighlightColor.Size = new Size(38, 27);
            this.toolStripSplitButtonHighlightColor.Text = "HC";
            this.toolStripSplitButtonHighlightColor.ToolTipText = "Highlight color";
            // 
            // toolStripCharacter
            // 
            this.toolStripCharacter.ClickThrough = true;
            this.toolStripCharacter.Dock = DockStyle.None;
            this.toolStripCharacter.Items.AddRange(new ToolStripItem[] {
            this.toolStripComboBox1,
            this.toolStripComboBox2,
            this.toolStripSeparator1,
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripButton3,
            this.toolStripButton4,
            this.toolStripSeparator2,
            this.toolStripButton5,
            this.toolStripButton6,
            this.toolStripSeparator3,
            this.toolStripSplitButtonFontColor,
            this.toolStripSplitButtonHighlightColor});
            this.toolStripCharacter.Location = new Point(0, 0);
            this.toolStripCharacter.Name = "toolStripCharacter";
            this.toolStripCharacter.Size = new Size(510, 30);
            this.toolStripCharacter.TabIndex = 0;
            this.toolStripCharacter.Text = "toolStripMain";
            // 
            // FormToolbar
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ClientSize = new Size(783, 91);
            this.Controls.Add(this.toolStripTools);
            this.Controls.Add(this.toolStripParagraph);
            this.Controls.Add(this.toolStripFormat);
            this.Controls.Add(this.toolStripObjects);
            this.Controls.Add(this.toolStripCharacter);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormToolbar";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = " Pie Chart";
            this.TopMost = true;
            this.toolStripObjects.ResumeLayout(false);
            this.toolStripObjects.PerformLayout();
            this.toolStripFormat.ResumeLayout(false);
            this.toolStripFormat.PerformLayout();
            this.toolStripParagraph.ResumeLayout(false);
            this.toolStripParagraph.PerformLayout();
            this.toolStripTools.ResumeLayout(false);
            this.toolStripTools.PerformLayout();
            this.toolStripCharacter.ResumeLayout(false);
            this.toolStripCharacter.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Windows Form Designer generated code
    }
}
