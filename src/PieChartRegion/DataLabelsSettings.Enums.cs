/*
 * Nested option enums for data label settings; the XML stores their member names, written with
 * ToString and read back case-insensitively with Enum.Parse, so renaming a member breaks saved
 * settings.
 */
#region using

using System.Drawing.Drawing2D;
#endregion

namespace PieChartRegion
{
    public partial class DataLabelsSettings
    {
        public enum BackColorTypes
        {
            Transparent,
            Custom,
            Inherit
        }

        /// <summary>
        /// Used for both the label border and the leader lines.
        /// </summary>
        public enum BorderColorTypes
        {
            None,
            Auto,
            Custom,
            Inherit
        }

        public enum ForeColorTypes
        {
            Auto,
            Custom,
            Inherit
        }

        public enum TextLayouts
        {
            Center,
            MirrorInner,
            MirrorOuter,
            Justify
        }

        public enum VerticalPositions
        {
            Top,
            Middle
        }
    }
}
