/*
 * Provides a tool-strip combo box that lists every installed font family able to draw a Regular
 * style, each item drawn in its own face. The items are FontItem objects holding a 12-point Font.
 * MeasureItem sizes each item and keeps the widest width in iDropWidth, and when the list opens
 * SetDropDownWidth widens the drop-down to that width. DrawItem paints the name with the item's
 * font and falls back to the control's font in red, with a log entry, if drawing fails.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.ComponentModel;

namespace WriterManager
{
    [DesignerCategory("code"), ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.All)]
    public class FontToolStripComboBox : ToolStripComboBox
    {
        /// <summary>
        /// Widest item width in pixels measured so far; it only ever grows.
        /// </summary>
        protected int iDropWidth;
        private StringFormat SF = new StringFormat();

        public FontToolStripComboBox()
            : base()
        {
            DropDownStyle = ComboBoxStyle.DropDown;
            // OwnerDrawVariable makes the control raise MeasureItem for each item's size and
            // DrawItem to paint it.
            ComboBox.DrawMode = DrawMode.OwnerDrawVariable;
            SF.Alignment = StringAlignment.Near;
            SF.LineAlignment = StringAlignment.Center;
            SF.FormatFlags = StringFormatFlags.NoWrap;
            this.Items.Clear();

            ComboBox.DropDown += new EventHandler(SetDropDownWidth);
            ComboBox.MeasureItem += new MeasureItemEventHandler(MeasureItem);
            ComboBox.DrawItem += new DrawItemEventHandler(DrawItem);

            GetRegularFonts();
        }

        protected void DrawItem(Object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index > -1)
            {
                // Anything other than a FontItem is shown as a plain red box.
                if (!(this.Items[e.Index] is FontItem))
                {
                    e.Graphics.FillRectangle(Brushes.Red, e.Bounds);
                    return;
                }

                Font font = ((FontItem)Items[e.Index]).Font;
                string text = ((FontItem)Items[e.Index]).ToString();

                try
                {
                    // The selected item uses the highlight text colour so it stays readable on the
                    // selection background.
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                    {
                        e.Graphics.DrawString(text, font, SystemBrushes.HighlightText, e.Bounds, SF);
                    }
                    else
                        e.Graphics.DrawString(text, font, SystemBrushes.WindowText, e.Bounds, SF);
                }
                catch (Exception ex)
                {
                    e.Graphics.DrawString(text, this.Font, Brushes.Red, e.Bounds, SF);
                    GlobalEnvironment.LogInfo("Error while rendering: {0} [Exception: {1}]", text, ex);
                }
            }
        }

        protected void SetDropDownWidth(object sender, EventArgs e)
        {
            ComboBox.DropDownWidth = iDropWidth;
        }

        protected void MeasureItem(object sender, MeasureItemEventArgs e)
        {
            if (e.Index > -1)
            {
                if (!(this.Items[e.Index] is FontItem))
                {
                    this.Items.RemoveAt(e.Index);       // In case of wrong item
                    return;
                }

                string text = ((FontItem)Items[e.Index]).ToString();
                SizeF size;
                using (Graphics g = ComboBox.CreateGraphics())
                    size = g.MeasureString(text + "#", ((FontItem)Items[e.Index]).Font);
                e.ItemWidth = (int)size.Width;
                if (e.ItemWidth > iDropWidth)
                {
                    iDropWidth = e.ItemWidth;
                }
                // Adds 4 pixels of vertical padding; any height above 25 is set to 24, which keeps
                // large fonts from making very tall rows.
                e.ItemHeight = (int)size.Height + 4;
                if (e.ItemHeight > 25)
                    e.ItemHeight = 24;
            }
        }

        /// <summary>
        /// Clears and refills the list; families without a Regular style are skipped, as a Regular
        /// font cannot be made for them.
        /// </summary>
        public void GetRegularFonts()
        {
            this.Items.Clear();
            foreach (FontFamily family in FontFamily.Families)
            {
                if (family.IsStyleAvailable(FontStyle.Regular))
                {
                    this.Items.Add(new FontItem(new Font(family, 12f, FontStyle.Regular)));
                }
            }
        }

        public class FontItem
        {
            public Font Font;

            public FontItem(Font font)
            {
                Font = font;
            }

            public override string ToString()
            {
                return Font.Name;
            }
        }
    }
}
