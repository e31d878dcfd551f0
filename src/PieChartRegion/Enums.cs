namespace PieChartRegion
{
    using System;

    /// <summary>
    /// Represent types of a chart label background color.
    /// </summary>
	public enum BackColorTypes
    {
        /// <summary>
        /// Background color is equal to a color (or brush) of a canvas.
        /// </summary>
        Canvas,

        /// <summary>
        /// You can choose a color on your own.
        /// </summary>
        Custom
    }

    /// <summary>
    /// Represent types of a chart label border color.
    /// </summary>
    public enum BorderColorTypes
    {
        /// <summary>
        /// A border of a chart label is not visible.
        /// </summary>
        None,

        /// <summary>
        /// A border color is a border color of a canvas.
        /// </summary>
        Auto,

        /// <summary>
        /// You can choose a color on your own.
        /// </summary>
        Custom
    }

    /// <summary>
    /// Represent types of a pie chart canvas color.
    /// </summary>
    public enum CanvasColorTypes
    {
        /// <summary>
        /// You can choose a color on your own.
        /// </summary>
        Custom,
        
        /// <summary>
        /// A color is transparent.
        /// </summary>
        Transparent
    }

    /// <summary>
    /// Represent types of an item edge color.
    /// </summary>
    public enum EdgeColorTypes
    {
        /// <summary>
        /// The color of an item edge is equal to the color of a corresponding item fill.
        /// </summary>
        Inherit,

        /// <summary>
        /// The color of an item edge is a darker than the color of a corresponding item fill.
        /// </summary>
        Darker,

        /// <summary>
        /// The color of an item edge is a brighter than the color of a corresponding item fill.
        /// </summary>
        Brighter,

        /// <summary>
        /// The color of an item edge is equal to the black.
        /// </summary>
        Black,

        /// <summary>
        /// The color of an item edge is equal to the white.
        /// </summary>
        White
    }

    /// <summary>
    /// Represent types of an item fill color.
    /// </summary>
    public enum FillColorTypes
    {
        /// <summary>
        /// The color of an item fill is a brighter/darker than previous item fill (in a cycle).
        /// </summary>
        Inherit,

        /// <summary>
        /// The color of an item fill is equal to the black.
        /// </summary>
        Black,

        /// <summary>
        /// The color of an item fill is equal to the white.
        /// </summary>
        White
    }

    /// <summary>
    /// Represent types of a chart label fore color.
    /// </summary>
    public enum ForeColorTypes
    {
        /// <summary>
        /// Fore color is calculated automatically.
        /// </summary>
        Auto,

        /// <summary>
        /// You can choose a color on your own.
        /// </summary>
        Custom
    }

    /// <summary>
    /// Represent position of a chart label, chart legend or chart caption.
    /// </summary>
    [Flags]
    public enum Positions
    {
        /// <summary>
        /// Position is unknown or undefined.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Flag of a top position.
        /// </summary>
        Top = 0x02,

        /// <summary>
        /// Flag of a middle position.
        /// </summary>
        Middle = 0x04,

        /// <summary>
        /// Flag of a bottom position.
        /// </summary>
        Bottom = 0x08,

        /// <summary>
        /// Flag of a left position.
        /// </summary>
        Left = 0x10,

        /// <summary>
        /// Flag of a center position.
        /// </summary>
        Center = 0x20,

        /// <summary>
        /// Flag of a right position.
        /// </summary>
        Right = 0x40,

        /// <summary>
        /// Top-left position.
        /// </summary>
        TopLeft = 0x12,

        /// <summary>
        /// Top-center position.
        /// </summary>
        TopCenter = 0x22,

        /// <summary>
        /// Top-right position.
        /// </summary>
        TopRight = 0x42,

        /// <summary>
        /// Middle-left position.
        /// </summary>
        MiddleLeft = 0x14,

        /// <summary>
        /// Middle-center position.
        /// </summary>
        MiddleCenter = 0x24,

        /// <summary>
        /// Middle-right position.
        /// </summary>
        MiddleRight = 0x44,
        
        /// <summary>
        /// Bottom-left position.
        /// </summary>
        BottomLeft = 0x18,

        /// <summary>
        /// Bottom-center position.
        /// </summary>
        BottomCenter = 0x28,

        /// <summary>
        /// Bottom-right position.
        /// </summary>
        BottomRight = 0x48,

        /// <summary>
        /// Horizontal flags.
        /// </summary>
        Horizontal = Left | Center | Right, 

        /// <summary>
        /// Vertical flags.
        /// </summary>
        Vertical = Top | Middle | Bottom
    }

    /// <summary>
    /// Represent visibility of a chart label, chart legend or chart caption item.
    /// </summary>
    public enum Visibility
    {
        /// <summary>
        /// Is not visible.
        /// </summary>
        None,
        
        /// <summary>
        /// Is visible.
        /// </summary>
        Visible, 

        /// <summary>
        /// Is hidden.
        /// </summary>
        Hidden
    }  
}
