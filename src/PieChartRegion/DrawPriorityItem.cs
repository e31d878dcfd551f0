/*
 * Pairs a series, slice and path index with a depth value so drawing work can be ordered; sorting
 * a list of these puts items in ascending ZIndex order, since comparison uses ZIndex alone.
 */
using System;

namespace PieChartRegion
{
    /// <summary>
    /// Draw priority item
    /// </summary>
    public class DrawPriorityItem : IComparable<DrawPriorityItem>
    {
        public int SeriesIndex;
        public int SliceIndex;
        public int PathsIndex;
        public double ZIndex;

        /// <summary>
        /// SeriesIndex and PathsIndex default to 0 for single-series, single-path callers.
        /// </summary>
        public DrawPriorityItem(int sliceIndex, double zIndex)
        {
            this.SeriesIndex = 0;
            this.SliceIndex = sliceIndex;
            this.PathsIndex = 0;
            this.ZIndex = zIndex;
        }

        public DrawPriorityItem(int sliceIndex, int pathsIndex, double zIndex)
        {
            this.SeriesIndex = 0;
            this.SliceIndex = sliceIndex;
            this.PathsIndex = pathsIndex;
            this.ZIndex = zIndex;
        }

        public DrawPriorityItem(int seriesIndex, int sliceIndex, int pathsIndex, double zIndex)
        {
            this.SeriesIndex = seriesIndex;
            this.SliceIndex = sliceIndex;
            this.PathsIndex = pathsIndex;
            this.ZIndex = zIndex;
        }

        /// <summary>
        /// Index fields are ignored, so items with equal ZIndex compare as 0.
        /// </summary>
        public int CompareTo(DrawPriorityItem dpi)
        {
            return this.ZIndex.CompareTo(dpi.ZIndex);
        }
    }
}
