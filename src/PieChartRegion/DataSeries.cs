/*
 * Holds the input for one pie chart: a titled list of DataEntry values and the DataItem slices
 * built from them. It also keeps layout figures such as Max, Sum, diameter and perspective depth.
 * Entries come in through AddEntry. InitSlices clears the slice list and the totals, AddPieSlice
 * appends one DataItem per computed slice, and Dispose disposes every slice in that list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PieChartRegion
{
    /// <summary>
    /// One raw input value; the short constructor leaves ThemeColor as Color.Empty and RadialOffset
    /// as 0.
    /// </summary>
    public class DataEntry
    {
        public string Tag { get; set; }
        public double Value { get; set; }
        public Color UserColor { get; set; }
        public Color ThemeColor { get; set; }
        public float RadialOffset { get; set; }

        public DataEntry(string tag, double value, Color color)
        {
            this.Tag = tag;
            this.Value = value;
            this.UserColor = color;
            this.ThemeColor = Color.Empty;
            this.RadialOffset = 0;
        }
        public DataEntry(string tag, double value, Color userColor, Color themeColor, float offset)
        {
            this.Tag = tag;
            this.Value = value;
            this.UserColor = userColor;
            this.ThemeColor = themeColor;
            this.RadialOffset = offset;
        }

        /// <summary>
        /// Copies every field into a new entry; Color is a struct, so the copy shares no colour
        /// state with the original.
        /// </summary>
        public DataEntry Clone()
        {
            return new DataEntry(this.Tag, this.Value, this.UserColor, this.ThemeColor, this.RadialOffset);
        }
    }

    public class DataSeries : IDisposable
    {
        public List<DataEntry> DataEntries { get; private set; }
        public List<DataItem> PieSlices { get; private set; }
        public string Title { get; private set; }

        public ThemeInfo Theme { get; private set; }
        public string UoM { get; internal set; }
        public double Max { get; internal set; }
        public double Sum { get; internal set; }
        public int PieDiameter { get; internal set; }
        public int PiePerspectiveDepth { get; internal set; }
        public SeriesLabels InnerLabels { get; internal set; }
        public SeriesLabels OuterLabels { get; internal set; }

        public DataSeries(string title, ThemeInfo theme)
        {
            // Clear runs first so both lists exist and every other property has a default before
            // title and theme are set.
            this.Clear();
            this.Title = title;
            this.Theme = theme;
        }

        /// <summary>
        /// Copies the scalar totals and a clone of each entry. PieSlices, InnerLabels and
        /// OuterLabels are not copied, so the clone starts with an empty slice list.
        /// </summary>
        public DataSeries Clone()
        {
            var result = new DataSeries(this.Title, this.Theme);
            result.UoM = this.UoM;
            result.Max = this.Max;
            result.Sum = this.Sum;
            result.PieDiameter = this.PieDiameter;
            result.PiePerspectiveDepth = this.PiePerspectiveDepth;
            for (int i = 0; i < this.DataEntries.Count; i++)
                result.DataEntries.Add(this.DataEntries[i].Clone());
            return result;
        }

        public void Dispose()
        {
            for (int i = 0; i < this.PieSlices.Count; i++)
                this.PieSlices[i].Dispose();
        }

        public void AddEntry(string tag, double value, Color color)
        {
            this.DataEntries.Add(new DataEntry(tag, value, color));
        }
        public void AddEntry(string tag, double value, Color userColor, Color themeColor, float offset)
        {
            this.DataEntries.Add(new DataEntry(tag, value, userColor, themeColor, offset));
        }

        public void AddPieSlice(double sliceValue, double slicePercent, DataEntry parent)
        {
            this.PieSlices.Add(new DataItem(sliceValue, slicePercent, parent));
        }

        /// <summary>
        /// Resets only the derived data: DataEntries is kept, the slice list is replaced, and Max
        /// and Sum return to 0.
        /// </summary>
        public void InitSlices()
        {
            this.PieSlices = new List<DataItem>();
            this.Max = 0;
            this.Sum = 0;
        }

        private void Clear()
        {
            this.Title = String.Empty;
            this.Theme = new ThemeInfo();
            this.UoM = String.Empty;
            this.Max = 0;
            this.Sum = 0;
            this.DataEntries = new List<DataEntry>();
            this.PieSlices = new List<DataItem>();
        }
    }
}
