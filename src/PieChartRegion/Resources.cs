using System.Drawing;

namespace PieChartRegion
{
    /// <summary>
    /// Images of the plug-in.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// Icon of the Insert menu item: a blank placeholder.
        /// </summary>
        public static Bitmap menu { get; } = new Bitmap(16, 16);
    }
}
