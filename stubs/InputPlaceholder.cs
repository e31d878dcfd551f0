// Stand-in for the host program's math input placeholder: one line of text that the host
// evaluates (Evaluator) whenever it changes; a region shows it and reads Value or Error.
using System;
using System.Drawing;
using System.Windows.Forms;
using SMath.Manager;

namespace SMath.Controls
{
    /// <summary>
    /// Keeps one line of text with a caret and re-runs Evaluator after every text change
    /// (construction, the Text setter, deletions, inserts and pastes), which sets Value or Error,
    /// raises Evaluated and repaints. Host command strings move the caret, delete text or insert
    /// themselves, and a fixed set of keys is ignored. Copy writes through the Windows Forms
    /// Clipboard, not the clipboard argument.
    /// </summary>
    public class InputPlaceholder : RegionBase
    {
        static readonly Font font = new Font(FontFamily.GenericMonospace, 10f);
        string text = "";
        int caret;

        public InputPlaceholder(SessionProfile sessionProfile) : base(sessionProfile)
        {
            Evaluate();
        }

        public string Text
        {
            get { return text; }
            set { text = value ?? ""; caret = text.Length; Evaluate(); }
        }

        /// <summary>The evaluated value (double, string or object[,]), null on an error.</summary>
        public object Value { get; private set; }
        public string Error { get; private set; }
        /// <summary>Raised after each evaluation.</summary>
        public event EventHandler Evaluated;

        /// <summary>Width the text needs.</summary>
        public int TextWidth { get { return Measure(text) + 12; } }

        void Evaluate()
        {
            try { Value = Evaluator.Evaluate(text); Error = null; }
            catch (EvaluationException e) { Value = null; Error = e.Message; }
            Evaluated?.Invoke(this, EventArgs.Empty);
            Invalidate();
        }

        static int Measure(string s)
        {
            return s.Length == 0 ? 0 : TextRenderer.MeasureText(s, font, Size.Empty, TextFormatFlags.NoPadding).Width;
        }

        public override void OnCommandSend(string command)
        {
            switch (command)
            {
                case "LEFT": caret = System.Math.Max(0, caret - 1); break;
                case "RIGHT": caret = System.Math.Min(text.Length, caret + 1); break;
                case "HOME": caret = 0; break;
                case "END": caret = text.Length; break;
                case "\b":
                    if (caret > 0) { text = text.Remove(--caret, 1); Evaluate(); }
                    return;
                case "DELETE":
                    if (caret < text.Length) { text = text.Remove(caret, 1); Evaluate(); }
                    return;
                case "SELECTALL": case "SLEFT": case "SRIGHT": case "CLEFT": case "CRIGHT":
                case "TAB": case "ENTER": case "\r": case "\n":
                    break;
                default:
                    Insert(command);
                    return;
            }
            Invalidate();
        }

        void Insert(string s)
        {
            text = text.Insert(caret, s);
            caret += s.Length;
            Evaluate();
        }

        public override void OnMouseDown(MouseEventOptions e)
        {
            caret = 0;
            while (caret < text.Length && Measure(text.Substring(0, caret + 1)) + 4 < e.Location.X) caret++;
            Invalidate();
        }

        public override bool Copy(IClipboardManager clipboard)
        {
            if (text.Length == 0) return false;
            Clipboard.SetText(text);
            return true;
        }

        public override bool Paste(IClipboardManager clipboard)
        {
            if (!clipboard.Contains(DataFormats.Text)) return false;
            Insert(((clipboard.GetData(DataFormats.Text) as string) ?? "").Replace("\r", "").Replace("\n", " "));
            return true;
        }

        public override void OnPaint(PaintEventOptions e)
        {
            var g = e.Graphics.Unwrap<System.Drawing.Graphics>();
            var r = new Rectangle(e.ClipRectangle.X, e.ClipRectangle.Y, Size.Width - 1, Size.Height - 1);
            using (var pen = new Pen(Focused ? Color.SteelBlue : Color.LightGray))
                g.DrawRectangle(pen, r);
            TextRenderer.DrawText(g, text, font, new Point(r.X + 4, r.Y + 3), Error == null ? Color.Black : Color.Firebrick, TextFormatFlags.NoPadding);
            if (Focused)
            {
                int x = r.X + 4 + Measure(text.Substring(0, caret));
                g.DrawLine(Pens.Black, x, r.Y + 3, x, r.Bottom - 3);
            }
        }
    }
}
