using System;
using System.Drawing;
using System.Windows.Forms;



namespace WriterManager
{
    #region global enum

    #region StyleType

    /// <summary>
    /// Describes the types of enumeration style.
    /// </summary>
    [Flags]
    public enum StyleType
    {
        /// <summary>
        /// Text style.
        /// </summary>
        None = 0x0000,

        /// <summary>
        /// Font style.
        /// </summary>
        FontFamily = 0x0001,

        /// <summary>
        /// Font style.
        /// </summary>
        FontSize = 0x0002,

        /// <summary>
        /// Decoration style.
        /// </summary>
        Bold = 0x0004,

        /// <summary>
        /// Decoration style.
        /// </summary>
        Italic = 0x0008,

        /// <summary>
        /// Decoration style.
        /// </summary>
        Underline = 0x0010,

        /// <summary>
        /// Decoration style.
        /// </summary>
        Strikethrough = 0x0020,

        /// <summary>
        /// Alignment style.
        /// </summary>
        Subscript = 0x0040,

        /// <summary>
        /// Alignment style.
        /// </summary>
        Superscript = 0x0080,

        /// <summary>
        /// Colors style.
        /// </summary>
        ForeColor = 0x0100,

        /// <summary>
        /// Colors style.
        /// </summary>
        BackColor = 0x0200,

        /// <summary>
        /// Alignment style.
        /// </summary>
        LeftAlignment = 0x0400,

        /// <summary>
        /// Alignment style.
        /// </summary>
        CenterAlignment = 0x0800,

        /// <summary>
        /// Alignment style.
        /// </summary>
        RightAlignment = 0x1000,

        /// <summary>
        /// Alignment style.
        /// </summary>
        JustifyAlignment = 0x2000,

        /// <summary>
        /// Indent.
        /// </summary>
        Indent = 0x4000,

        /// <summary>
        /// Hyperlink.
        /// </summary>
        Hyperlink = 0x8000,

        /// <summary>
        /// Inline math.
        /// </summary>
        Math = 0x10000,

        /// <summary>
        /// Math field.
        /// </summary>
        Field = 0x20000,

        /// <summary>
        /// Group masks built from the single flags above; testing a style against a mask tells
        /// whether any flag of that group is set.
        /// </summary>
        Font = FontFamily | FontSize,
        Decorations = Bold | Italic | Underline | Strikethrough,
        /// <summary>
        /// Subscript and superscript are kept in their own group, apart from the paragraph
        /// alignments below.
        /// </summary>
        VerticalAlignments = Subscript | Superscript,
        HorizontalAlignments = LeftAlignment | CenterAlignment | RightAlignment | JustifyAlignment,
        Colors = ForeColor | BackColor,
        Objects = Hyperlink | Math | Field,
        /// <summary>
        /// All covers every single flag except None; a new flag must be added to a group or to this
        /// line to be included.
        /// </summary>
        All = Font | Decorations | VerticalAlignments | HorizontalAlignments | Colors | Indent | Objects
    }

    #endregion

    #region ImageAllocationMode

    /// <summary>
    /// Defines the type of adding images to document markup.
    /// </summary>
    public enum ImageSharingMode
    {
        /// <summary>
        /// Represently a image as data urn.
        /// </summary>
        DataURI,

        /// <summary>
        /// Save image to temp file.
        /// </summary>
        TemporaryFile
    }

    #endregion

    #region PageWrapType

    /// <summary>
    /// Describe type wrapping different from default.
    /// </summary>
    public enum WrapType
    {
        /// <summary>
        /// NoWrap.
        /// </summary>
        None,

        /// <summary>
        /// WrapFromPage.
        /// </summary>
        Page,

        /// <summary>
        /// WrapFromCustom Width.
        /// </summary>
        Custom
    }

    #endregion

    #endregion
}
