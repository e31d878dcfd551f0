/*
 * Holds one pie slice's data and drawing state: the value and percent passed to the constructor,
 * colors and angles set later through SetColors and SetAngles, and public boxes and per-slice
 * paths that outside code assigns. Dispose releases every SlicePaths entry in the array.
 */
using System;
using System.Drawing;

namespace PieChartRegion
{
    public class DataItem : IDisposable
    {
        public float Orientation2D;   // rotation of the whole chart in the chart's plane (0, 360)
        public int Thickness;
        public PointF CenterPoint;
        public PointF OrientationPoint;
        public RectangleF TopBox;
        public RectangleF BottomBox;
        public RectangleF ShadowBox;
        public RectangleF DecorationBox;
        public RectangleF TopHoleBox;
        public RectangleF BottomHoleBox;
        public RectangleF ShadowHoleBox;
        /// <summary>
        /// Dispose walks this array, so it must be assigned before Dispose is called.
        /// </summary>
        public SlicePaths[] SlicePaths;

        public DataEntry Entry { get; private set; }
        public double Value { get; private set; }
        public double Percent { get; private set; }
        public Color BaseColor { get; private set; }
        public Color FillColor { get; private set; }
        public Color EdgesColor { get; private set; }
        public bool Hidden { get; private set; }

        public float Orientation { get; private set; }  // rotation of the whole chart in the parent canvas's Z=0 plane (0, 360)
        public float StartAngle { get; private set; }   // in the chart's plane: (0, 360)
        public float EndAngle { get; private set; }     // in the chart's plane: (0, 360)
        public float SweepAngle { get; private set; }   // in the chart's plane: (0, 360)

        public DataItem(double sliceValue, double slicePercent, DataEntry parent)
        {
            this.Value = sliceValue;
            this.Percent = slicePercent;
            this.Entry = parent;
        }

        /// <summary>
        /// Stores the four angles exactly as given. Nothing checks that endAngle equals startAngle
        /// plus sweepAngle, so the caller must keep them consistent.
        /// </summary>
        public void SetAngles(float startAngle, float endAngle, float sweepAngle, float orientationAngle)
        {
            this.Orientation = orientationAngle;
            this.StartAngle = startAngle;
            this.EndAngle = endAngle;
            this.SweepAngle = sweepAngle;
        }

        public void SetColors(Color baseColor, Color facesColor, Color edgesColor)
        {
            this.BaseColor = baseColor;
            this.FillColor = facesColor;
            this.EdgesColor = edgesColor;
            // A slice counts as hidden only when its base color equals Color.Transparent. Color
            // equality also compares how the color was created, so an ARGB value with zero alpha
            // does not match.
            this.Hidden = baseColor == Color.Transparent;
        }

        #region IDisposable members

        public void Dispose()
        {
            foreach (SlicePaths sp in SlicePaths)
            {
                sp.Dispose();
            }
        }

        #endregion
    }
}
