/*
 * Measures a font in pixels at 96 DPI for text layout: ascent, descent, line spacing, underline
 * and strike-out positions, and a width correction. Vertical sizes come from the family's design
 * metrics, scaled from design units to pixels. Line positions are found by drawing the lines into
 * a one-pixel-wide bitmap and reading which rows of column 0 carry ink. FontType pairs a main font
 * with a smaller child font, each measured this way, and takes its style, equality and hash from
 * the main font.
 */
using System.Drawing;

namespace WriterManager
{
    /// <summary>
    /// All values are worked out once, in the constructor, and stay fixed afterwards.
    /// </summary>
    public class FontMetrics
    {
        // --- Properties ------------------------------------------------------

        public Font Font { get; private set; }

        public int LineSpacing { get; private set; }
        public int Ascent { get; private set; }
        public int Descent { get; private set; }
        public int CellHeight { get; private set; }
        public int CapHeight { get; private set; }

        /// <summary>
        /// Location values are the row of the middle of the line, counted from the top of the
        /// text's layout box.
        /// </summary>
        public int UnderlineLocation { get; private set; }
        public int UnderlineThickness { get; private set; }
        public int StrikeoutLocation { get; private set; }
        public int StrikeoutThickness { get; private set; }

        public int WidthCorrection { get; private set; }

        // --- Constructors ----------------------------------------------------

        private FontMetrics()
        {
        }

        /// <summary>
        /// Maps each StyleType flag to its FontStyle counterpart and then measures the new font.
        /// </summary>
        public FontMetrics(string familyName, float emSizeInPoints, StyleType styleType)
        {
            var fontStyle = FontStyle.Regular;
            if ((styleType & StyleType.Bold) == StyleType.Bold)
                fontStyle |= FontStyle.Bold;
            if ((styleType & StyleType.Italic) == StyleType.Italic)
                fontStyle |= FontStyle.Italic;
            if ((styleType & StyleType.Underline) == StyleType.Underline)
                fontStyle |= FontStyle.Underline;
            if ((styleType & StyleType.Strikethrough) == StyleType.Strikethrough)
                fontStyle |= FontStyle.Strikeout;

            Font = new Font(familyName, emSizeInPoints, fontStyle);

            GetFontMetrics();
        }

        public FontMetrics(Font font)
        {
            Font = font;

            GetFontMetrics();
        }

        // --- Local methods ---------------------------------------------------

        private void GetFontMetrics()
        {
            // Turns design units into pixels: points per em unit times 96/72; for 12 pt and an em
            // height of 2048 the factor is 12 / 2048 × 1.3333 ≈ 0.0078, so a cell ascent of 1854
            // gives round(14.48) = 14.
            double factor = Font.SizeInPoints / Font.FontFamily.GetEmHeight(Font.Style) * 96.0f / 72.0f;

            Ascent = (int)System.Math.Round(Font.FontFamily.GetCellAscent(Font.Style) * factor);
            // Descent is truncated, while Ascent is rounded and LineSpacing rounded up, so
            // CellHeight can come out one pixel less than the scaled ascent plus descent.
            Descent = (int)(Font.FontFamily.GetCellDescent(Font.Style) * factor);
            CellHeight = Ascent + Descent;
            LineSpacing = (int)System.Math.Ceiling(Font.FontFamily.GetLineSpacing(Font.Style) * factor);

            CapHeight = Font.Height;

            // The bitmap is one pixel wide and 10 pixels taller than the font, so only column 0 is
            // read and lines low in the cell still land inside it.
            using (Bitmap image = new Bitmap(1, Font.Height + 10))
            {
                using (Graphics g = Graphics.FromImage(image))
                {
                    // Underline

                    FontStyle underlineStyle = Font.Style;
                    underlineStyle &= ~FontStyle.Strikeout;
                    underlineStyle |= FontStyle.Underline;
                    // Drawn at x = −2 × Font.Height, so column 0 falls in the run of spaces
                    // between the two "#" glyphs, where the only ink is the underline itself.
                    using (Font underlineFont = new Font(Font, underlineStyle))
                        g.DrawString("#          #", underlineFont, Brushes.Red,
                            0.0f - 2 * Font.Height, 0.0f, StringFormat.GenericTypographic);

                    // Strikeout

                    FontStyle strikeoutStyle = Font.Style;
                    strikeoutStyle &= ~FontStyle.Underline;
                    strikeoutStyle |= FontStyle.Strikeout;
                    // Same text and position in blue, so the strike-out can be told apart from the
                    // red underline in the same column.
                    using (Font strikeoutFont = new Font(Font, strikeoutStyle))
                        g.DrawString("#          #", strikeoutFont, Brushes.Blue,
                            0.0f - 2 * Font.Height, 0.0f, StringFormat.GenericTypographic);

                    // Measures

                    int underlineLocation = -1;
                    int underlineThickness = 0;
                    int strikeoutLocation = -1;
                    int strikeoutThickness = 0;

                    // Each row with full red adds to the underline thickness and each row with
                    // full blue to the strike-out thickness; the first such row is where the line
                    // starts.
                    for (int h = 0; h < image.Height; h++)
                    {
                        Color color = image.GetPixel(0, h);
                        if (color.R == 255)     // red
                        {
                            underlineThickness++;
                            if (underlineLocation == -1)
                                underlineLocation = h;
                        }
                        if (color.B == 255)     // blue
                        {
                            strikeoutThickness++;
                            if (strikeoutLocation == -1)
                                strikeoutLocation = h;
                        }
                    }

                    // libgdiplus draws no underline with some fonts and sizes: the line of
                    // underscores, drawn the same way, stands in for it.
                    if (underlineLocation == -1)
                        using (Font underlineFont = new Font(Font, underlineStyle))
                            MeasureLine(image, g, "____________", underlineFont,
                                0.0f - 2 * Font.Height, ref underlineLocation, ref underlineThickness);

                    // Nor a strike-out: a hyphen, drawn the same way with column 0 through its
                    // middle, stands in for it.
                    if (strikeoutLocation == -1)
                    {
                        // Centres the hyphen on column 0 by shifting it left by half its
                        // typographic width.
                        Font strikeoutFont = new Font(Font, strikeoutStyle);
                        MeasureLine(image, g, "-", strikeoutFont,
                            -g.MeasureString("-", strikeoutFont, PointF.Empty, StringFormat.GenericTypographic).Width / 2,
                            ref strikeoutLocation, ref strikeoutThickness);
                        strikeoutFont.Dispose();
                    }

                    // The padding the graphics adds before a measured string, which
                    // MeasureGlyphSize takes off each glyph: a sixth of an em with Windows' GDI+,
                    // none with libgdiplus.
                    using (StringFormat format = new StringFormat())
                    {
                        format.SetMeasurableCharacterRanges(new[] { new CharacterRange(0, 1) });
                        // The left edge of the first character's bounds is the padding before it;
                        // it is rounded to whole pixels.
                        RectangleF bounds = g.MeasureCharacterRanges("#", Font, new RectangleF(0, 0, 1000, 1000), format)[0].GetBounds(g);
                        WidthCorrection = (int)System.Math.Round(bounds.Left);
                    }

                    // Moves from the top row to the middle row: a line starting at row 17 and 2
                    // rows thick gives 17 + 1 = 18.
                    UnderlineLocation = underlineLocation + underlineThickness / 2;
                    UnderlineThickness = underlineThickness;
                    StrikeoutLocation = strikeoutLocation + strikeoutThickness / 2;
                    StrikeoutThickness = strikeoutThickness;
                }
            }
        }

        // Draws the text alone at x and counts the rows its ink takes in column 0: the first is
        // the top of the line and the count its thickness.
        private static void MeasureLine(Bitmap image, Graphics g, string text, Font font, float x, ref int location, ref int thickness)
        {
            // Clearing removes the earlier red and blue drawing, so only this text's ink is
            // counted.
            g.Clear(Color.Transparent);
            g.DrawString(text, font, Brushes.Black, x, 0.0f, StringFormat.GenericTypographic);
            for (int h = 0; h < image.Height; h++)
            {
                if (image.GetPixel(0, h).A > 0)
                {
                    thickness++;
                    if (location == -1)
                        location = h;
                }
            }
        }

        /// <summary>
        /// Copies the measured values without drawing anything again; only the Font is duplicated.
        /// </summary>
        public FontMetrics Clone()
        {
            return new FontMetrics
            {
                Font = (Font)Font.Clone(),
                LineSpacing = LineSpacing,
                Ascent = Ascent,
                Descent = Descent,
                CellHeight = CellHeight,
                CapHeight = CapHeight,
                UnderlineLocation = UnderlineLocation,
                UnderlineThickness = UnderlineThickness,
                StrikeoutLocation = StrikeoutLocation,
                StrikeoutThickness = StrikeoutThickness,
                WidthCorrection = WidthCorrection
            };
        }

        public override string ToString()
        {
            return this.Font.ToString();
        }

        /// <summary>
        /// Two metrics are equal when their fonts are equal; the measured values are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            var font = obj as FontMetrics;
            if (font == null)
                return false;

            return object.Equals(Font, font.Font);
        }

        public override int GetHashCode()
        {
            return Font.GetHashCode();
        }
    }

    /// <summary>
    /// A font pair for layout: MainFont for ordinary text and ChildFont at the main size divided by
    /// 1.6, for example 12 pt and 7.5 pt.
    /// </summary>
    public class FontType
    {
        // --- Properties ------------------------------------------------------

        public FontMetrics MainFont { get; private set; }
        public FontMetrics ChildFont { get; private set; }

        public string FontFamily { get { return this.MainFont.Font.FontFamily.Name; } }
        public float SizeInPoints { get { return this.MainFont.Font.SizeInPoints; } }

        public bool Bold { get { return MainFont.Font.Bold; } }
        public bool Italic { get { return MainFont.Font.Italic; } }
        public bool Underline { get { return MainFont.Font.Underline; } }
        public bool Strikethrough { get { return MainFont.Font.Strikeout; } }

        // --- Constructors ----------------------------------------------------

        private FontType()
        {
        }

        public FontType(Font font)
        {
            MainFont = new FontMetrics(font);
            ChildFont = new FontMetrics(new Font(font.FontFamily, font.SizeInPoints / 1.6f, font.Style));
        }

        public FontType(string familyName, float emSizeInPoints, StyleType styleType)
        {
            MainFont = new FontMetrics(familyName, emSizeInPoints, styleType);
            ChildFont = new FontMetrics(familyName, emSizeInPoints / 1.6f, styleType);
        }

        // --- Public methods --------------------------------------------------

        public StyleType GetFontStyle()
        {
            StyleType style = StyleType.None;
            if (MainFont.Font.Bold)
                style |= StyleType.Bold;
            if (MainFont.Font.Italic)
                style |= StyleType.Italic;
            if (MainFont.Font.Underline)
                style |= StyleType.Underline;
            if (MainFont.Font.Strikeout)
                style |= StyleType.Strikethrough;

            return style;
        }

        /// <summary>
        /// Disposes both fonts; the measured values stay readable, but the Font-based properties
        /// cannot be used afterwards.
        /// </summary>
        public void Dispose()
        {
            this.MainFont.Font.Dispose();
            this.ChildFont.Font.Dispose();
        }

        /// <summary>
        /// Deep copy: each FontMetrics and its Font is cloned, so disposing the copy leaves this
        /// instance's fonts usable.
        /// </summary>
        public FontType Clone()
        {
            return new FontType
            {
                MainFont = MainFont.Clone(),
                ChildFont = ChildFont.Clone()
            };
        }

        // --- Overrides -------------------------------------------------------

        public override string ToString()
        {
            return this.MainFont.ToString();
        }

        public override bool Equals(object obj)
        {
            var font = obj as FontType;
            if (font == null)
                return false;

            return object.Equals(MainFont, font.MainFont);
        }

        public override int GetHashCode()
        {
            return MainFont.GetHashCode();
        }
    }
}
