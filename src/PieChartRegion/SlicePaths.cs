/*
 * Bundles the GraphicsPath objects that outline one pie slice's surfaces, together with the
 * visibility of its start and end faces. The constructor creates every path empty and sets both
 * visibilities to None, so none of the paths is ever null. Dispose disposes all ten paths, and
 * DataItem.Dispose calls it for each slice.
 */
using System.Drawing.Drawing2D;

namespace PieChartRegion
{
    public class SlicePaths
    {
        public GraphicsPath BottomPath { get; set; }
        public GraphicsPath TopPath { get; set; }
        /// <summary>
        /// Filled by outside code. When neither face has been assigned a visibility, both stay
        /// Visibility.None from the constructor.
        /// </summary>
        public GraphicsPath StartPath { get; set; }    // for drawing the start surface at an angle
        public GraphicsPath EndPath { get; set; }      // for drawing the end surface at an angle
        public GraphicsPath OuterHiddenPath { get; set; }
        public GraphicsPath OuterVisiblePath { get; set; }
        public GraphicsPath ShadowPath { get; set; }
        public GraphicsPath InnerHiddenPath { get; set; }
        public GraphicsPath InnerVisiblePath { get; set; }
        public GraphicsPath DecorationPath { get; set; }

        public Visibility StartPathVisibility { get; set; }
        public Visibility EndPathVisibility { get; set; }

        public SlicePaths()
        {
            this.BottomPath = new GraphicsPath();
            this.TopPath = new GraphicsPath();
            this.StartPath = new GraphicsPath();
            this.EndPath = new GraphicsPath();
            this.InnerHiddenPath = new GraphicsPath();
            this.InnerVisiblePath = new GraphicsPath();
            this.OuterHiddenPath = new GraphicsPath();
            this.OuterVisiblePath = new GraphicsPath();
            this.ShadowPath = new GraphicsPath();
            this.DecorationPath = new GraphicsPath();

            this.StartPathVisibility = Visibility.None;
            this.EndPathVisibility = Visibility.None;
        }

        /// <summary>
        /// Disposes every path but does not set the properties to null. Using a path after this
        /// call fails.
        /// </summary>
        public void Dispose()
        {
            this.BottomPath.Dispose();
            this.TopPath.Dispose();
            this.StartPath.Dispose();
            this.EndPath.Dispose();
            this.InnerHiddenPath.Dispose();
            this.InnerVisiblePath.Dispose();
            this.OuterHiddenPath.Dispose();
            this.OuterVisiblePath.Dispose();
            this.ShadowPath.Dispose();
            this.DecorationPath.Dispose();
        }
    }
}
