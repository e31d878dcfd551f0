namespace WriterManager
{
	using System;
	using System.Globalization;

	/// <summary>
	/// Class to manage objects glyph
	/// </summary>
	[Serializable]
	public class Glyph
	{
		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		public string Text { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Glyph"/> is subscript.
		/// </summary>
		/// <value>
		///   <c>true</c> if subscript; otherwise, <c>false</c>.
		/// </value>
		public bool Subscript { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Glyph"/> is superscript.
		/// </summary>
		/// <value>
		///   <c>true</c> if superscript; otherwise, <c>false</c>.
		/// </value>
		public bool Superscript { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether this instance is math.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is math; otherwise, <c>false</c>.
		/// </value>
		public bool IsMath { get; set; }
		
		/// <summary>
		/// Gets a value indicating whether this instance is a NewLine.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is new line; otherwise, <c>false</c>.
		/// </value>
		public bool IsNewLine { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this instance is a whitespace.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is a whitespace; otherwise, <c>false</c>.
		/// </value>
		public bool IsWhiteSpace { get; private set; }
		/// <summary>
		/// Gets a value indicating whether this instance is combining.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is combining; otherwise, <c>false</c>.
		/// </value>
		public bool IsCombining { get; private set; }
		/// <summary>
		/// Gets or sets a value indicating whether this instance is field.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is field; otherwise, <c>false</c>.
		/// </value>
		public bool IsField { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether [spell check failed].
		/// </summary>
		/// <value><c>true</c> if [spell check failed]; otherwise, <c>false</c>.</value>
		public bool SpellCheckFailed { get; set; }
		/// <summary>
		/// Gets or sets the index of the font.
		/// </summary>
		/// <value>The index of the font.</value>
		public int FontIndex { get; set; }
		/// <summary>
		/// Gets or sets the index of the link.
		/// </summary>
		/// <value>The index of the link.</value>
		public int LinkIndex { get; set; }
		/// <summary>
		/// Gets or sets the index of the back color.
		/// </summary>
		/// <value>The index of the back color.</value>
		public int BackColorIndex { get; set; }
		/// <summary>
		/// Gets or sets the index of the fore color.
		/// </summary>
		/// <value>The index of the fore color.</value>
		public int ForeColorIndex { get; set; }
		/// <summary>
		/// Gets or sets the width.
		/// </summary>
		/// <value>The width.</value>
		public int Width { get; set; }
		/// <summary>
		/// Gets or sets the height.
		/// </summary>
		/// <value>The height.</value>
		public int Height { get; set; }
		/// <summary>
		/// Gets or sets the left padding.
		/// </summary>
		/// <value>The left padding.</value>
		public int LeftPadding { get; set; }
		/// <summary>
		/// Gets or sets the justify padding.
		/// </summary>
		/// <value>The justify padding.</value>
		public int JustifyPadding { get; set; }
		/// <summary>
		/// Gets or sets the right padding.
		/// </summary>
		/// <value>The right padding.</value>
		public int RightPadding { get; set; }
		/// <summary>
		/// Gets or sets the line.
		/// </summary>
		/// <value>The line.</value>
		public int Line { get; set; }
		/// <summary>
		/// Gets or sets the object.
		/// </summary>
		/// <value>The object.</value>
		public object Object { get; set; }
		/// <summary>
		/// Gets or sets the paragraph alignment.
		/// </summary>
		/// <value>
		/// The paragraph alignment.
		/// </value>
		public StyleType ParagraphAlignment { get; set; }
		/// <summary>
		/// Gets or sets the paragraph indent.
		/// </summary>
		/// <value>
		/// The paragraph indent.
		/// </value>
		public float ParagraphIndent { get; set; }

		/// <summary>
		/// Prevents a default instance of the <see cref="Glyph"/> class from being created.
		/// </summary>
		Glyph()
		{
		}

		/// <summary>
		/// Only for write a char, use prototype to default param
		/// </summary>
		/// <param name="text">The text.</param>
		public Glyph(string text)
		{
			this.Text = text;
			this.Subscript = false;
			this.Superscript = false;
			this.FontIndex = 0;
			this.ForeColorIndex = 0;
			// The back color starts at palette index 1 while the fore color starts at 0. Style
			// indices point into tables held elsewhere, not into colors.
			this.BackColorIndex = 1;
			this.LeftPadding = 0;
			this.RightPadding = 0;
			this.JustifyPadding = 0;
			// -1 is the no-link value, which keeps it distinct from a real link at index 0.
			this.LinkIndex = -1;
			// Text must not be null here or in the other text constructors, because Equals, Length
			// and the concatenation below all read it.
			this.IsNewLine = text.Equals("\n");
			this.IsWhiteSpace = text.Length == 1 && char.IsWhiteSpace(text[0]);
			this.IsCombining = StringInfo.ParseCombiningCharacters("o" + text).Length == 1;
			this.IsMath = false;
			this.IsField = false;
			this.SpellCheckFailed = false;
			this.ParagraphAlignment = StyleType.None;
			this.ParagraphIndent = 0;
		}
		
		/// <summary>
		/// Empty glyph that takes the style of a prototype
		/// </summary>
		/// <param name="glyphPrototype">The glyph prototype.</param>
		public Glyph(Glyph glyphPrototype)
		{
			// This is a styled placeholder with no text. With Width 0 it takes no horizontal room,
			// but copying Height keeps the line as tall as the prototype.
			this.Text = string.Empty;
			this.Subscript = glyphPrototype.Subscript;
			this.Superscript = glyphPrototype.Superscript;
			this.FontIndex = glyphPrototype.FontIndex;
			this.ForeColorIndex = glyphPrototype.ForeColorIndex;
			this.BackColorIndex = glyphPrototype.BackColorIndex;
			this.Width = 0;
			this.Height = glyphPrototype.Height;
			this.LeftPadding = 0;
			this.RightPadding = 0;
			this.JustifyPadding = 0;
			this.LinkIndex = glyphPrototype.LinkIndex;
			// The prototype's Object reference is shared, not copied, so both glyphs point at the
			// same instance.
			this.Object = glyphPrototype.Object;
			// The derived flags are set false outright because there is no text to classify.
			this.IsNewLine = false;
			this.IsWhiteSpace = false;
			this.IsCombining = false;
			// IsMath and IsField are never inherited from a prototype, so a new glyph always
			// starts as plain text.
			this.IsMath = false;
			this.IsField = false;
			this.SpellCheckFailed = glyphPrototype.SpellCheckFailed;
			this.ParagraphAlignment = glyphPrototype.ParagraphAlignment;
			this.ParagraphIndent = glyphPrototype.ParagraphIndent;
		}


		/// <summary>
		/// Only for write a char, with prototype
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="glyphPrototype">The prototype.</param>
		public Glyph(string text, Glyph glyphPrototype)
		{
			this.Text = text;
			this.Subscript = glyphPrototype.Subscript;
			this.Superscript = glyphPrototype.Superscript;
			this.FontIndex = glyphPrototype.FontIndex;
			this.ForeColorIndex = glyphPrototype.ForeColorIndex;
			this.BackColorIndex = glyphPrototype.BackColorIndex;
			// Width and padding are reset because they are layout results that must be measured
			// again for the new text.
			this.Width = 0;
			this.Height = glyphPrototype.Height;
			this.LeftPadding = 0;
			this.RightPadding = 0;
			this.JustifyPadding = 0;
			this.LinkIndex = glyphPrototype.LinkIndex;
			// Unlike the prototype-only constructor, this one never carries over the prototype's
			// Object.
			this.Object = null;
			this.IsNewLine = text.Equals("\n");
			this.IsWhiteSpace = text.Length == 1 && char.IsWhiteSpace(text[0]);
			// This uses the same combining test as the text-only constructor, so every glyph built
			// from text is classified the same way.
			this.IsCombining = StringInfo.ParseCombiningCharacters("o" + text).Length == 1;
			this.IsMath = false;
			this.IsField = false;
			this.SpellCheckFailed = glyphPrototype.SpellCheckFailed;
			this.ParagraphAlignment = glyphPrototype.ParagraphAlignment;
			this.ParagraphIndent = glyphPrototype.ParagraphIndent;
		}

		/// <summary>
		/// Only for write a char, use all param
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="fontIndex">Index of the font.</param>
		/// <param name="foreColor">Color of the fore.</param>
		/// <param name="backColor">Color of the back.</param>
		/// <param name="alignments">The script and paragraph alignments.</param>
		/// <param name="indent">The paragraph indent.</param>
		public Glyph(string text, int fontIndex, int foreColor, int backColor, StyleType alignments, float indent)
		{
			this.Text = text;
			// The alignments argument packs script and paragraph bits together. For example,
			// Subscript | a horizontal alignment sets Subscript true here and keeps only the
			// alignment bit below.
			this.Subscript = (alignments & StyleType.Subscript) == StyleType.Subscript;
			this.Superscript = (alignments & StyleType.Superscript) == StyleType.Superscript;
			this.FontIndex = fontIndex;
			this.ForeColorIndex = foreColor;
			this.BackColorIndex = backColor;
			this.LeftPadding = 0;
			this.RightPadding = 0;
			this.JustifyPadding = 0;
			// Glyphs built from explicit style arguments start unlinked and without a spell check
			// mark.
			this.LinkIndex = -1;
			this.IsNewLine = text.Equals("\n");
			this.IsWhiteSpace = text.Length == 1 && char.IsWhiteSpace(text[0]);
			this.IsCombining = StringInfo.ParseCombiningCharacters("o" + text).Length == 1;
			this.IsMath = false;
			this.IsField = false;
			this.SpellCheckFailed = false;
			// Only the horizontal alignment bits are kept for the paragraph, so the script bits
			// never leak into ParagraphAlignment.
			this.ParagraphAlignment = (alignments & StyleType.HorizontalAlignments);
			this.ParagraphIndent = indent;
		}
		
		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns>Cloned Glyph</returns>
		public Glyph Clone()
		{
			// The private constructor is used so the derived flags with private setters are copied
			// as stored rather than recomputed from Text. Object is shared by reference, not
			// duplicated.
			return new Glyph()
			{
				Text = this.Text,
				Subscript = this.Subscript,
				Superscript = this.Superscript,
				FontIndex = this.FontIndex,
				LinkIndex = this.LinkIndex,
				ForeColorIndex = this.ForeColorIndex,
				BackColorIndex = this.BackColorIndex,
				Width = this.Width,
				Height = this.Height,
				LeftPadding = this.LeftPadding,
				RightPadding = this.RightPadding,
				JustifyPadding = this.JustifyPadding,
				Line = this.Line,
				Object = this.Object,
				IsNewLine = this.IsNewLine,
				IsWhiteSpace = this.IsWhiteSpace,
				IsCombining = this.IsCombining,
				IsMath = this.IsMath,
				IsField = this.IsField,
				SpellCheckFailed = this.SpellCheckFailed,
				ParagraphAlignment = this.ParagraphAlignment,
				ParagraphIndent = this.ParagraphIndent
			};
		}

		/// <summary>
		/// Inherit the visual properties from another glyph
		/// </summary>
		/// <param name="glyphPrototype">The other glyph</param>
		public void InheritStyle(Glyph glyphPrototype)
		{
			// Only the visual style is taken over. Text, size, padding, Line, Object and the
			// IsMath, IsField and derived flags stay as they were.
			this.Subscript = glyphPrototype.Subscript;
			this.Superscript = glyphPrototype.Superscript;
			this.FontIndex = glyphPrototype.FontIndex;
			this.ForeColorIndex = glyphPrototype.ForeColorIndex;
			this.BackColorIndex = glyphPrototype.BackColorIndex;
			this.LinkIndex = glyphPrototype.LinkIndex;
			this.SpellCheckFailed = glyphPrototype.SpellCheckFailed;
			this.ParagraphAlignment = glyphPrototype.ParagraphAlignment;
			this.ParagraphIndent = glyphPrototype.ParagraphIndent;
		}
		
		
		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="obj">The <see cref="object"/> to compare with the current object.</param>
		/// <returns>
		/// True if the specified object is equal to the current object; otherwise, false.
		/// </returns>
		public override bool Equals(object obj)
		{
			Glyph other = obj as Glyph;
			if (other == null)
				return false;
			
			// Equality covers text, style and layout values, including Width, Height, padding and
			// Line. A glyph therefore stops equaling its copy once layout changes it.
			// SpellCheckFailed and the derived flags take no part in the comparison.
			return this.Text == other.Text &&
				this.Subscript == other.Subscript &&
				this.Superscript == other.Superscript &&
				this.IsMath == other.IsMath &&
				this.IsField == other.IsField &&
				this.ParagraphAlignment == other.ParagraphAlignment &&
				this.ParagraphIndent == other.ParagraphIndent &&
				this.FontIndex == other.FontIndex &&
				this.LinkIndex == other.LinkIndex &&
				this.BackColorIndex == other.BackColorIndex &&
				this.ForeColorIndex == other.ForeColorIndex &&
				this.Width == other.Width &&
				this.Height == other.Height &&
				this.LeftPadding == other.LeftPadding &&
				this.JustifyPadding == other.JustifyPadding &&
				this.RightPadding == other.RightPadding &&
				this.Line == other.Line &&
				object.Equals(this.Object, other.Object);
		}
		
		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="int"/> that represents the hash code of this object.
		/// </returns>
		public override int GetHashCode()
		{
			return (this.Text ?? string.Empty).GetHashCode() ^ this.FontIndex;
		}
	}

	/// <summary>
	/// Class for manage metrics into lines of the GlyhpRender class
	/// </summary>
	[Serializable]
	public class LineMetrics
	{
		/// <summary>
		/// Gets or sets the width.
		/// </summary>
		/// <value>The width.</value>
		public int Width { get; set; }
		/// <summary>
		/// Gets or sets the height.
		/// </summary>
		/// <value>The height.</value>
		public int Height { get; set; }
		/// <summary>
		/// Gets or sets the height with spacing.
		/// </summary>
		/// <value>The height with spacing.</value>
		public int HeightWithSpacing { get; set; }
		/// <summary>
		/// Gets or sets the ascent.
		/// </summary>
		/// <value>The ascent.</value>
		public int Ascent { get; set; }
		/// <summary>
		/// Gets or sets the first glyph.
		/// </summary>
		/// <value>The first glyph.</value>
		public int FirstGlyph { get; set; }
		/// <summary>
		/// Gets or sets the last glyph.
		/// </summary>
		/// <value>The last glyph.</value>
		public int LastGlyph { get; set; }
		/// <summary>
		/// Gets or sets the parent.
		/// </summary>
		/// <value>The parent.</value>
		public int Parent { get; set; }
		/// <summary>
		/// Gets or sets the alignment.
		/// </summary>
		/// <value>The alignment.</value>
		public StyleType Alignment { get; set; }
		/// <summary>
		/// Gets or sets the indent.
		/// </summary>
		/// <value>The indent.</value>
		public float Indent { get; set; }
		/// <summary>
		/// Gets or sets the horizontal position.
		/// </summary>
		/// <value>The horizontal position.</value>
		public int HorizontalPosition { get; set; }
		/// <summary>
		/// Gets or sets the whitespaces.
		/// </summary>
		/// <value>The whitespaces.</value>
		public int Whitespaces { get; set; }
		/// <summary>
		/// Gets or sets the minimum width.
		/// </summary>
		/// <value>The minimum width.</value>
		public int MinWidth { get; set; }

		/// <summary>
		/// Prevents a default instance of the <see cref="LineMetrics"/> class from being created.
		/// </summary>
		LineMetrics()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LineMetrics"/> class.
		/// </summary>
		/// <param name="firstGlyph">The first glyph.</param>
		public LineMetrics(int firstGlyph)
		{
			// FirstGlyph is an index into the glyph sequence that the line starts at.
			this.FirstGlyph = firstGlyph;
			// LastGlyph stays 0 and the metrics stay zero until layout fills them in.
			this.LastGlyph = 0;
			// -1 marks a line with no parent line.
			this.Parent = -1;
			this.Whitespaces = 0;
			this.Width = 0;
			this.MinWidth = 0;
			this.Indent = 0;
			this.Height = 0;
			this.HeightWithSpacing = 0;
			this.Ascent = 0;
			this.HorizontalPosition = 0;
			// With StyleType.None the line has no alignment of its own until layout assigns one.
			this.Alignment = StyleType.None;
		}

		/// <summary>
		/// Clones the specified line.
		/// </summary>
		/// <returns>Cloned LineMetrics</returns>
		public LineMetrics Clone()
		{
			// The private constructor lets Clone set every member directly, including FirstGlyph,
			// without going through the layout defaults.
			return new LineMetrics()
			{
				Width = this.Width,
				MinWidth = this.MinWidth,
				Indent = this.Indent,
				Height = this.Height,
				HeightWithSpacing = this.HeightWithSpacing,
				Ascent = this.Ascent,
				FirstGlyph = this.FirstGlyph,
				LastGlyph = this.LastGlyph,
				Parent = this.Parent,
				HorizontalPosition = this.HorizontalPosition,
				Whitespaces = this.Whitespaces,
				Alignment = this.Alignment
			};
		}

		///<summary>
		///Determines whether the specified object is equal to the current object.
		///</summary>
		///<returns>
		///true if the specified object  equals the current object; otherwise, false.
		///</returns>
		///<param name="obj">The object to compare with the current object. </param>
		public override bool Equals(object obj)
		{
			LineMetrics other = obj as LineMetrics;
			if (other == null)
				return false;

			// All stored members take part, so two lines are equal only if both their glyph range
			// and their measured layout match.
			return this.Width == other.Width &&
				this.Height == other.Height &&
				this.HeightWithSpacing == other.HeightWithSpacing &&
				this.Indent == other.Indent &&
				this.Ascent == other.Ascent &&
				this.FirstGlyph == other.FirstGlyph &&
				this.LastGlyph == other.LastGlyph &&
				this.Parent == other.Parent &&
				this.HorizontalPosition == other.HorizontalPosition &&
				this.Whitespaces == other.Whitespaces &&
				this.MinWidth == other.MinWidth &&
				this.Alignment == other.Alignment;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			return this.FirstGlyph ^ (this.LastGlyph << 16);
		}
	}
}
