// Stand-in for the host program's plug-in API: a math expression shown as linear text.
using System;
using System.Drawing;
using SMath.Drawing;
using SMath.Manager;

namespace SMath.Controls
{
    /// <summary>
    /// Math expression region: draws its terms as linear text in its font.
    /// </summary>
    public class MathRegion : RegionBase
    {
        const int Padding = 2;
        Size measured;
        int middle;

        public MathRegion(SessionProfile sessionProfile)
            : base(sessionProfile)
        {
            Terms = new Term[0];
            Font = new FontInfo(FontFamily.GenericMonospace.Name, 10, FontfaceStyle.Regular);
            TextColor = Color.Black;
            ErrorTerm = -1;
        }

        public Term[] Terms { get; set; }
        public OptimizationType Optimization { get; set; }
        public FontInfo Font { get; set; }
        public Color TextColor { get; set; }

        /// <summary>
        /// Index of the faulty term, -1 if none; with one the text is red.
        /// </summary>
        public int ErrorTerm { get; set; }

        /// <summary>
        /// Size measured by PrePainter(), padding included.
        /// </summary>
        public override Size Size { get { return measured; } }
        public Size BaseSize { get { return measured; } }

        /// <summary>
        /// Distance from the top to the middle of the capitals, set by PrePainter().
        /// </summary>
        public int Middle { get { return middle; } }

        /// <summary>
        /// Measures the expression with the current terms and font.
        /// </summary>
        public void PrePainter()
        {
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
            using (System.Drawing.Font font = CreateFont())
            {
                SizeF text = g.MeasureString(Linear(Terms), font, PointF.Empty, StringFormat.GenericTypographic);
                float em = font.SizeInPoints * g.DpiY / 72f;
                float ascent = em * font.FontFamily.GetCellAscent(font.Style) / font.FontFamily.GetEmHeight(font.Style);
                measured = new Size((int)System.Math.Ceiling(text.Width) + 2 * Padding,
                    (int)System.Math.Ceiling(System.Math.Max(text.Height, font.GetHeight(g))) + 2 * Padding);
                middle = Padding + (int)System.Math.Round(ascent - 0.35f * em);
            }
        }

        /// <summary>
        /// Draws the expression with its top-left corner at location.
        /// </summary>
        public void DrawToBitmap(IGraphics graphics, Point location)
        {
            System.Drawing.Graphics g = graphics.Unwrap<System.Drawing.Graphics>();
            if (BackColor.A > 0)
                using (Brush back = new SolidBrush(BackColor))
                    g.FillRectangle(back, location.X, location.Y, measured.Width, measured.Height);
            using (System.Drawing.Font font = CreateFont())
            using (Brush brush = new SolidBrush(ErrorTerm >= 0 ? Color.Red : TextColor))
                g.DrawString(Linear(Terms), font, brush, location.X + Padding, location.Y + Padding, StringFormat.GenericTypographic);
        }

        public override void OnPaint(PaintEventOptions e)
        {
            DrawToBitmap(e.Graphics, e.ClipRectangle.Location);
        }

        /// <summary>
        /// Linear text in the standard number format, readable by TermsConverter.ToTerms.
        /// </summary>
        public override string ToString()
        {
            return Converter.CorrectExpressionString(Linear(Terms), GlobalParams.DecimalSymbol, GlobalProfile.DecimalSymbolStandard,
                GlobalParams.ArgumentsSeparator, GlobalProfile.ArgumentsSeparatorStandard);
        }

        System.Drawing.Font CreateFont()
        {
            try
            {
                return new System.Drawing.Font(Font.Name, Font.Size, Font.Style);
            }
            catch (ArgumentException)
            {
                return new System.Drawing.Font(FontFamily.GenericMonospace, Font.Size, Font.Style);
            }
        }

        /// <summary>
        /// Linear text of postfix terms (root last), in the current number format.
        /// </summary>
        static string Linear(Term[] terms)
        {
            if (terms == null || terms.Length == 0)
                return string.Empty;
            Term root = terms[terms.Length - 1];
            int used = 0;
            string[] args = Array.ConvertAll(Expression.Split(terms, terms.Length - 1, ref used), Linear);
            if (root.Type == TermType.Function)
                return root.Text + "(" + string.Join(GlobalParams.ArgumentsSeparator.ToString(), args) + ")";
            if (root.Type == TermType.Group && args.Length == 1)
                return "(" + args[0] + ")";
            if (root.Type == TermType.Operator && args.Length == 1)
                return root.Text + args[0];
            if (root.Type == TermType.Operator && args.Length > 1)
                return string.Join(root.Text, args);
            return root.Text;
        }
    }
}
