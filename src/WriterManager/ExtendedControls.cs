/*
 * Three WinForms helpers. A numeric box shows its value with a unit suffix, steps by exactly one
 * Increment per wheel notch, and reads the number back out of text that still holds the unit. A
 * plain style record holds font and paragraph settings with fixed defaults. A ToolStrip can act on
 * the same click that activates its inactive form. In the numeric box, typing goes through
 * OnTextChanged, which parses and clamps into Value, while the rewritten text comes from
 * UpdateEditText.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WriterManager
{
    #region NumericUpDownEx Class
    [DisplayName("NumericUpDown Extended")]
    [Description("Custom NumericUpDown with units support and mousewheel increase based on choosen Increment.")]
    [ToolboxItem(true)]
    public class NumericUpDownEx : NumericUpDown
    {
        private string _unit;
        private Dictionary<Keys, string> _allowedUnits;

        [Category("Appearance")]
        [Description("Gets or sets the unit of the value.")]
        public string Unit
        {
            get { return _unit; }
            set
            {
                // The text is rewritten at once, so a new or cleared unit shows without waiting
                // for a value change.
                _unit = value;
                this.UpdateEditText();
            }
        }

        public NumericUpDownEx()
            : base()
        {
            // An empty unit makes UpdateEditText fall back to the base formatting.
            _unit = "";
            _allowedUnits = new Dictionary<Keys, string>();
        }

        protected override void UpdateEditText()
        {
            if (!string.IsNullOrEmpty(this.Unit))
            {
                // The format string is built from DecimalPlaces, so with 2 places, Value 3.5 and
                // Unit "px" the text becomes "3.50 px", formatted in the current culture.
                this.Text = string.Format("{0:F" + this.DecimalPlaces.ToString() + "} {1}", this.Value, this.Unit);
                return;
            }
            base.UpdateEditText();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // The base wheel handler is never called, so one notch moves one Increment; marking
            // the args handled keeps the message from being passed on.
            HandledMouseEventArgs h = e as HandledMouseEventArgs;
            if (h != null) h.Handled = true;

            var val = this.Value;

            // Only the sign of Delta counts, and zero changes nothing. With Value 9, Increment 2
            // and Maximum 10, an upward notch gives 11, which Math.Min clamps to 10 so the Value
            // setter can't throw.
            if (e.Delta > 0)
            {
                val = val + this.Increment;
                this.Value = Math.Min(val, this.Maximum);
            }
            else if (e.Delta < 0)
            {
                val = val - this.Increment;
                this.Value = Math.Max(val, this.Minimum);
            }
        }
        
        protected override void OnTextChanged(EventArgs e)
        {
            decimal tmpValue;
            // The box typed in, while focused: its caret stays where the typing left it when
            // UpdateEditText rewrites the text with the unit.
            TextBoxBase box = this.ActiveControl as TextBoxBase;
            // The caret is read before Value is assigned, because that assignment can replace the
            // text and move it.
            int caret = box == null ? 0 : box.SelectionStart;

            // The pattern takes the first number with an optional minus sign and fraction, so
            // surrounding unit text is skipped: "42 px" yields 42. With no digits, Match returns
            // an empty string, TryParse fails and Value is left unchanged.
            if (decimal.TryParse(Regex.Match(this.Text, @"-?\d+([.,]\d+)?").Value, out tmpValue))
            {
                // Clamped before assignment because setting Value outside Minimum..Maximum throws.
                // A number below Minimum is left as typed, as the next digit may bring it in range
                // (1 on the way to 10); ValidateEditText clamps it once the typing ends.
                if (tmpValue > this.Maximum) tmpValue = this.Maximum;
                if (tmpValue >= this.Minimum)
                {
                    this.Value = tmpValue;
                    // This puts the caret back at the position saved before the text was
                    // rewritten.
                    if (box != null) box.SelectionStart = caret;
                }
            }

            // The base call runs after Value is updated, so TextChanged handlers see the parsed
            // value.
            base.OnTextChanged(e);
        }

        protected override void ValidateEditText()
        {
            // The typing has ended: a number still below Minimum is clamped to it, also where the
            // unit is left in the text ("1 px"), which the base parse can't read.
            decimal tmpValue;
            if (decimal.TryParse(Regex.Match(this.Text, @"-?\d+([.,]\d+)?").Value, out tmpValue) && tmpValue < this.Minimum)
                this.Value = this.Minimum;
            base.ValidateEditText();
        }
    }
    #endregion

    #region Styles Class
    /// <summary>
    /// Style settings are public fields that are stored as given, without checks, so any code
    /// holding the object can change them.
    /// </summary>
    public class Style
    {
        #region Public Properties
        public string Name;
        public string Class;
        public string FontFamily;
        public float FontSize;
        public FontStyle FontStyle;
        public Color FontColor;
        public Color HighlightColor;
        public StyleType VerticalAlign;
        public StyleType HorizontalAlign;
        public float Indent;
        public float LineSpacing;
        public bool IsExactLineSpacing;
        public float SpaceAfter;
        public float SpaceBefore;
        public bool NoSpacingOnSameStyle;
        public string NextStyle;
        public Font Font 
        { 
            get
            {
                // Each read creates a new Font from the current fields. Font is IDisposable and
                // the caller owns each instance.
                return new Font(this.FontFamily, this.FontSize, this.FontStyle);
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Only the name and class come from the caller: Arial 10pt regular black, 1.15 line
        /// spacing, left alignment, no indent or paragraph spacing, and "Normal Text" as the
        /// following style.
        /// </summary>
        public Style(string styleName, string className)
        {
            Name = styleName;
            Class = className;
            FontFamily = "Arial";
            FontSize = 10f;
            FontStyle = FontStyle.Regular;
            FontColor = Color.Black;
            LineSpacing = 1.15f;
            HighlightColor = Color.Transparent;
            VerticalAlign = StyleType.None;
            HorizontalAlign = StyleType.LeftAlignment;
            Indent = 0;
            IsExactLineSpacing = false;
            SpaceBefore = 0f;
            SpaceAfter = 0f;
            NoSpacingOnSameStyle = true;
            NextStyle = "Normal Text";
        }

        /// <summary>
        /// Font family, size, style, colour and line spacing come from the caller; every other
        /// setting gets the fixed value assigned below.
        /// </summary>
        public Style(string styleName, string className, string fontFamily, float fontSize, FontStyle fontStyle, Color fontColor, float lineSpacing)
        {
            Name = styleName;
            Class = className;
            FontFamily = fontFamily;
            FontSize = fontSize;
            FontStyle = fontStyle;
            FontColor = fontColor;
            LineSpacing = lineSpacing;
            HighlightColor = Color.Transparent;
            VerticalAlign = StyleType.None;
            HorizontalAlign = StyleType.LeftAlignment;
            Indent = 0;
            IsExactLineSpacing = false;
            SpaceBefore = 0f;
            SpaceAfter = 0f;
            NoSpacingOnSameStyle = true;
            NextStyle = "Normal";
        }

        /// <summary>
        /// Note the parameter order: spaceAfter comes before spaceBefore. The integer indent is
        /// widened into the float field.
        /// </summary>
        public Style(string styleName, string className, string fontFamily, float fontSize, FontStyle fontStyle, Color fontColor, Color highlightColor, StyleType verticalAlign, StyleType horizontalAlign, int indent, float lineSpacing, bool isExactLineSpacing, float spaceAfter, float spaceBefore, bool noSpacingOnSameStyle, string nextStyle)
        {
            Name = styleName;
            Class = className;
            FontFamily = fontFamily;
            FontSize = fontSize;
            FontStyle = fontStyle;
            FontColor = fontColor;
            HighlightColor = highlightColor;
            VerticalAlign = verticalAlign;
            HorizontalAlign = horizontalAlign;
            Indent = indent;
            LineSpacing = lineSpacing;
            IsExactLineSpacing = isExactLineSpacing;
            SpaceBefore = spaceBefore;
            SpaceAfter = spaceAfter;
            NoSpacingOnSameStyle = noSpacingOnSameStyle;
            NextStyle = nextStyle;
        }
        #endregion
    }
    #endregion

    #region ToolstripEx Class
    /// <summary>
    /// A ToolStrip with click-through activation enabled.
    /// </summary>
    [DisplayName("ToolStrip Extended")]
    [Description("Custom ToolStrip with OnClick behaviour fixed.")]
    [ToolboxItem(true)]
    public class ToolStripEx : ToolStrip
    {
        /// <summary>
        /// Click-through is on by default.
        /// </summary>
        private bool clickThrough = true;

        [Category("Behavior")]
        [Description("Gets or sets whether the ToolStrip honors item clicks when its containing form does not have input focus.")]
        public bool ClickThrough
        {
            get { return this.clickThrough; }
            set { this.clickThrough = value; }
        }

        protected override void WndProc(ref Message m)
        {
            // The base runs first so the activation result it chose can be inspected and
            // overridden.
            base.WndProc(ref m);
            if (clickThrough &&
                m.Msg == NativeConstants.WM_MOUSEACTIVATE &&
                m.Result == (IntPtr)NativeConstants.MA_ACTIVATEANDEAT)
            {
                // When Windows would activate the form and discard the click (MA_ACTIVATEANDEAT),
                // the result is changed to plain activation so the same click also reaches the
                // strip's item.
                m.Result = (IntPtr)NativeConstants.MA_ACTIVATE;
            }
        }
    }
    #endregion

    /// <summary>
    /// These are Win32 values for the mouse-activation message and its return codes, compared
    /// against Message fields in ToolStripEx.WndProc.
    /// </summary>
    internal sealed class NativeConstants
    {
        private NativeConstants() { }
        // From winuser.h

        internal const uint WM_MOUSEACTIVATE = 0x0021;
        internal const uint MA_ACTIVATE = 1;
        internal const uint MA_ACTIVATEANDEAT = 2;
        internal const uint MA_NOACTIVATE = 3;
        internal const uint MA_NOACTIVATEANDEAT = 4;
    }
}
