#region using

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using System.Globalization;
using System.Xml.Serialization;

using SMath.Manager;
using SMath.Drawing;

#endregion

namespace PieChartRegion
{
    public partial class DataLabelsSettings
    {
        /// <summary>
        /// The owning canvas. The threshold field reads its DataThreshold and
        /// DataThresholdOnPercents through this reference.
        /// </summary>
        public PieChartCanvas Parent;

        /// <summary>
        /// Editable template text for slice labels.
        /// </summary>
        public WriterManager.WriterArea DataWriterArea;

        /// <summary>
        /// Editable template text for the threshold label. PaintEditLabel shows this area instead
        /// of DataWriterArea while IsThresholdClicked is set.
        /// </summary>
        public WriterManager.WriterArea ThresholdWriterArea;

        internal bool IsThresholdClicked = false;

        /// <summary>
        /// Edit frame in coordinates relative to the clip rectangle. It is set only by
        /// PaintEditLabel and read by EditRegionContains.
        /// </summary>
        private Rectangle _EditBounds;

        /// <summary>
        /// Data Labels are embedded, data callouts that give explicit information about an area of the pie chart. Enable Data Labels to add descriptive elements to the area such as graphical elements or text descriptions for the grouping area.
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// The color of the text in the data labels.
        /// </summary>
        public ForeColorTypes TextColorType { get; set; } // Data Labels Text Layout Forecolor

        /// <summary>
        /// The color of the text
        /// </summary>
        public Color TextColor { get; set; } // Data Labels Text Layout Forecolor

        /// <summary>
        /// The label layout type for text fitting in the grouping area.
        /// </summary>
        public TextLayouts TextLayout { get; set; } // Data Callouts Position

        /// <summary>
        /// The if data callouts are on, you can either make them have filled background or transparent background.
        /// </summary>
        public BackColorTypes BackgroundColorType { get; set; } // Data Callouts View BackColor

        /// <summary>
        /// The color used to fill the area.
        /// </summary>
        public Color BackgroundColor { get; set; } // Data Callouts View BackColor

        /// <summary>
        /// The amount of pixels space between the text and the data labels borders
        /// 
        /// </summary>
        public int Padding { get; set; } // Data Callouts View Border Padding

        /// <summary>
        /// The thickness (in pixels) of the border if data callouts are single lined.
        /// </summary>
        public int BorderSize { get; set; } // Data Callouts View Border BorderSize

        /// <summary>
        /// The border style if the data labels are single lined
        /// </summary>
        public BorderColorTypes BorderColorType { get; set; }

        /// <summary>
        /// The color of lines used to draw a border.
        /// </summary>
        public Color BorderColor { get; set; } // Data Callouts View Border (Transparent | #AARRGGBB | Inherit)

        /// <summary>
        /// Denotes the thickness of the lines in the leader line between the pie chart group area and their data
        /// callout label.
        /// </summary>
        public int LeaderLinesThickness { get; set; } // Data Callouts Leader line Thickness

        /// <summary>
        /// Holds the style in which to draw the left leader line. A leader line is a line that goes from a label that is
        /// outside of a grouping area to the grouping area itself.
        /// </summary>
        public BorderColorTypes LeaderLinesColorType { get; set; } // Data Callouts Leader line Color

        /// <summary>
        /// Holds the color of the left leader line. The left leader line is the line that is drawn when the label is placed
        /// to the left of the annotated area.
        /// </summary>
        public Color LeaderLinesColor { get; set; } // Data Callouts Leader line Color

        /// <summary>
        /// Holds line segment that meets pie chart callout text
        /// </summary>
        public int LeaderLinesLandingLength { get; set; } // Data Callouts Leaderline Landing

        /// <summary>
        /// Gets or sets the ratio from the normalized radius in which the leader lines are placed.
        /// </summary>
        public float LeaderLinesOffsetRatio { get; set; }

        /// <summary>
        /// Gets the the normalized ratio in which the label is placed. A value of one means that the callout is placed on the edge of the pie chart, values beyond one are placed further away.
        /// </summary>
        public float LabelLocationRatio { get; set; } // Data Callouts Location

        /// <summary>
        /// Gets or sets the ratio of the elevation of the label from the center of the pie.
        /// </summary>
        public float LabelElevationRatio { get; set; } // Data Callouts Elevation

        /// <summary>
        /// Vertical position of the data callouts.
        /// </summary>
        public VerticalPositions VerticalPosition { get; set; }

        /// <summary>
        /// Threshold - minimum values on which data labels will appear
        /// </summary>
        public double Threshold { get; set; } // PieChart.DataThreshold

        /// <summary>
        /// Determines that data threshold mean data values or a percents.
        /// </summary>
        public bool ThresholdOnPercents { get; set; } // PieChart.DataThresholdOnPercents

        /// <summary>  Focus indicator  </summary>
        public bool Focused { get; set; }

        #region Construction

        public DataLabelsSettings(PieChartCanvas pieChartCanvas)
        {
            Parent = pieChartCanvas;

            // Both writer areas are set up the same way, except that only the threshold area has a
            // DataThreshold field.
            DataWriterArea = new WriterManager.WriterArea(Parent.Profile);
            DataWriterArea.Parent = Parent;
            DataWriterArea.Font = new Font("Arial", 9);

            DataWriterArea.DefaultFieldCategory = "Pie Chart";

            DataWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataTag", new string[] { }, false, (format) => { return "DataTag"; }));
            // The field formatters return a fixed sample number, used to preview each format in
            // the editor.
            DataWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataValue", Tools.NumberFormats, true, (format) => { return 12.3040506070809.ToString(format, System.Globalization.CultureInfo.InvariantCulture); }));
            DataWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataPercent", Tools.NumberFormatsPercent, true, (format) => { return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:" + format + "}%", 12.304050607080901); }));

            ThresholdWriterArea = new WriterManager.WriterArea(Parent.Profile);
            ThresholdWriterArea.Parent = Parent;
            ThresholdWriterArea.Font = new Font("Arial", 9);

            ThresholdWriterArea.DefaultFieldCategory = "Pie Chart";

            // In percent mode the threshold is shown multiplied by 100. For example, 0.05 is shown
            // as 5%.
            ThresholdWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataThreshold", new string[] { }, false, (format) => { return Parent.DataThresholdOnPercents ? String.Format("{0}%", Parent.DataThreshold * 100) : String.Format("{0}", Parent.DataThreshold); }));
            ThresholdWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataValue", Tools.NumberFormats, true, (format) => { return 12.3040506070809.ToString(format, System.Globalization.CultureInfo.InvariantCulture); }));
            ThresholdWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataPercent", Tools.NumberFormatsPercent, true, (format) => { return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:" + format + "}%", 12.304050607080901); }));

            Visible = true;
            TextColorType = ForeColorTypes.Auto;
            TextColor = Color.Black;
            TextLayout = TextLayouts.MirrorOuter;
            BackgroundColorType = BackColorTypes.Transparent;
            BackgroundColor = Color.White;
            Padding = 3;
            BorderSize = 1;
            BorderColorType = BorderColorTypes.Auto;
            BorderColor = Color.Black;
            LeaderLinesColorType = BorderColorTypes.Auto;
            LeaderLinesColor = Color.Black;
            LeaderLinesThickness = 1;
            LeaderLinesLandingLength = 10;
            LeaderLinesOffsetRatio = 0.3f;
            LabelLocationRatio = 1.00f;
            LabelElevationRatio = 0.40f;
            VerticalPosition = VerticalPositions.Top;
            Focused = false;
            Threshold = 0;
            ThresholdOnPercents = true;
        }

        /// <summary>
        /// Copy constructor. The writer areas are copied from the source, then re-parented to the
        /// new canvas and given their field dictionaries again.
        /// </summary>
        public DataLabelsSettings(DataLabelsSettings labelsSettings, PieChartCanvas pieChartCanvas)
        {
            Parent = pieChartCanvas;
            // No font is set here, unlike the main constructor.
            DataWriterArea = new WriterManager.WriterArea(labelsSettings.DataWriterArea);
            DataWriterArea.Parent = Parent;

            DataWriterArea.DefaultFieldCategory = "Pie Chart";

            DataWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataTag", new string[] { }, false, (format) => { return "DataTag"; }));
            DataWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataValue", Tools.NumberFormats, true, (format) => { return 12.3040506070809.ToString(format, System.Globalization.CultureInfo.InvariantCulture); }));
            DataWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataPercent", Tools.NumberFormatsPercent, true, (format) => { return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:" + format + "}%", 12.304050607080901); }));


            ThresholdWriterArea = new WriterManager.WriterArea(labelsSettings.ThresholdWriterArea);
            ThresholdWriterArea.Parent = Parent;

            ThresholdWriterArea.DefaultFieldCategory = "Pie Chart";

            ThresholdWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataThreshold", new string[] { }, false, (format) => { return Parent.DataThresholdOnPercents ? String.Format("{0}%", Parent.DataThreshold * 100) : String.Format("{0}", Parent.DataThreshold); }));
            ThresholdWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataValue", Tools.NumberFormats, true, (format) => { return 12.3040506070809.ToString(format, System.Globalization.CultureInfo.InvariantCulture); }));
            ThresholdWriterArea.FieldDictionary.AddEntry(new WriterManager.FieldDictionaryEntry("Pie Chart", "DataPercent", Tools.NumberFormatsPercent, true, (format) => { return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:" + format + "}%", 12.304050607080901); }));

            Visible = labelsSettings.Visible;
            TextColorType = labelsSettings.TextColorType;
            TextColor = labelsSettings.TextColor;
            TextLayout = labelsSettings.TextLayout;
            BackgroundColorType = labelsSettings.BackgroundColorType;
            BackgroundColor = labelsSettings.BackgroundColor;
            Padding = labelsSettings.Padding;
            BorderSize = labelsSettings.BorderSize;
            BorderColorType = labelsSettings.BorderColorType;
            BorderColor = labelsSettings.BorderColor;
            LeaderLinesColorType = labelsSettings.LeaderLinesColorType;
            LeaderLinesColor = labelsSettings.LeaderLinesColor;
            LeaderLinesThickness = labelsSettings.LeaderLinesThickness;
            LeaderLinesLandingLength = labelsSettings.LeaderLinesLandingLength;
            LeaderLinesOffsetRatio = labelsSettings.LeaderLinesOffsetRatio;
            LabelLocationRatio = labelsSettings.LabelLocationRatio;
            LabelElevationRatio = labelsSettings.LabelElevationRatio;
            VerticalPosition = labelsSettings.VerticalPosition;
            Threshold = labelsSettings.Threshold;
            ThresholdOnPercents = labelsSettings.ThresholdOnPercents;
            // Focus is never copied; a copy always starts unfocused.
            Focused = false;
        }
        #endregion

        #region Drawing methods

        public void PaintEditLabel(PaintEventOptions e)
        {
            // The editor is drawn only when there is at least one series.
            if (Parent.PieSeries.Count == 0) return; // No data

            WriterManager.WriterArea editWriterArea = IsThresholdClicked ? ThresholdWriterArea : DataWriterArea;

            // Centers the text in the clip rectangle. The border and padding are added around it,
            // on each side.
            int x = Convert.ToInt32((e.ClipRectangle.Width - editWriterArea.Width) / 2);
            int y = Convert.ToInt32((e.ClipRectangle.Height - editWriterArea.Height) / 2);

            // Example: BorderSize 1 and Padding 3 around text 50 wide gives a frame 2*(1+3)+50 =
            // 58 wide.
            int width = (2 * (BorderSize + Padding) + editWriterArea.Width);
            int height = (2 * (BorderSize + Padding) + editWriterArea.Height);

            float left = e.ClipRectangle.Location.X + x - Padding - BorderSize;
            float top = e.ClipRectangle.Location.Y + y - Padding - BorderSize;

            // Stored without the clip origin, unlike left and top, so hit tests use
            // coordinates relative to the clip rectangle.
            _EditBounds = new Rectangle(x - Padding - BorderSize, y - Padding - BorderSize, width, height);

            e.Graphics.FillRectangle(ColorBrushes.White, left, top, width, height);
            ColorPen EditBorderPen = new ColorPen(Color.Black, BorderSize);
            // Width and height are reduced by 1 so the outline stays inside the filled area.
            e.Graphics.DrawRectangle(EditBorderPen, left, top, width - 1, height - 1);

            editWriterArea.Location = new Point(x, y);
            editWriterArea.OnPaint(e);

            if (Focused)
            {
                ColorPen EditLabelFocusedPen = new ColorPen(Color.Black, 1);
                EditLabelFocusedPen.DashStyle = StrokeStyle.Dash;
                // A white solid pass is drawn first, then the dash over it, so the gaps in the
                // dash read as white on any background.
                RectangleF FocusRect = new RectangleF(left - 2, top - 2, width + 3, height + 3);
                e.Graphics.DrawRectangle(ColorPens.White, FocusRect.X, FocusRect.Y, FocusRect.Width, FocusRect.Height);
                e.Graphics.DrawRectangle(EditLabelFocusedPen, FocusRect.X, FocusRect.Y, FocusRect.Width, FocusRect.Height);
            }
        }

        #endregion

        #region Test methods

        public bool EditRegionContains(int x, int y)
        {
            // A hit counts only while the data or threshold writer area has focus.
            return (DataWriterArea.Focused || ThresholdWriterArea.Focused) && _EditBounds.Contains(x, y);
        }

        #endregion


        #region Xml members
        public void FromXml(XmlReader reader)
        {
            Visible = Convert.ToBoolean(reader.GetAttribute("visible"));
            // Percent strings are read with the invariant culture. For example, "100%" gives 1.0;
            // this mirrors ToXml.
            LabelLocationRatio = float.Parse(reader.GetAttribute("location").TrimEnd(new char[] { '%' }), NumberStyles.Float, CultureInfo.InvariantCulture) / 100f;

            TextColorType = (ForeColorTypes)Enum.Parse(typeof(ForeColorTypes), reader.GetAttribute("textColorType"), true);
            TextColor = System.Drawing.ColorTranslator.FromHtml(reader.GetAttribute("textColor"));
            TextLayout = (TextLayouts)Enum.Parse(typeof(TextLayouts), reader.GetAttribute("textLayout"), true);

            BackgroundColorType = (BackColorTypes)Enum.Parse(typeof(BackColorTypes), reader.GetAttribute("bgColorType"), true);
            BackgroundColor = System.Drawing.ColorTranslator.FromHtml(reader.GetAttribute("bgColor"));

            // The border attribute must be "<n>px <color> <type>". A missing part throws
            // IndexOutOfRange.
            string[] border = reader.GetAttribute("border").Split(new char[] { ' ' });
            BorderSize = int.Parse(border[0].Replace("px", ""));
            BorderColor = System.Drawing.ColorTranslator.FromHtml(border[1]);
            BorderColorType = (BorderColorTypes)Enum.Parse(typeof(BorderColorTypes), border[2], true);

            Padding = int.Parse(reader.GetAttribute("padding").Replace("px", ""));
            VerticalPosition = (VerticalPositions)Enum.Parse(typeof(VerticalPositions), reader.GetAttribute("verticalPosition"), true);
            LabelElevationRatio = float.Parse(reader.GetAttribute("elevation").TrimEnd(new char[] { '%' }), NumberStyles.Float, CultureInfo.InvariantCulture) / 100;

            // Reads child elements until </threshold>. ToXml always writes threshold last, so it
            // ends the settings block.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Both spellings of the leader line tag are accepted.
                    if (reader.Name == "leaderLine" || reader.Name == "leaderline")
                    {
                        LeaderLinesThickness = int.Parse(reader.GetAttribute("thickness").Replace("px", ""));
                        LeaderLinesColorType = (BorderColorTypes)Enum.Parse(typeof(BorderColorTypes), reader.GetAttribute("colorType"), true);
                        LeaderLinesColor = System.Drawing.ColorTranslator.FromHtml(reader.GetAttribute("color"));
                        LeaderLinesLandingLength = int.Parse(reader.GetAttribute("landing").Replace("px", ""));
                        // When no leaderLine element is present, the leader line properties keep
                        // their current values.
                        LeaderLinesOffsetRatio = float.Parse(reader.GetAttribute("offset").TrimEnd(new char[] { '%' }), NumberStyles.Float, CultureInfo.InvariantCulture) / 100;
                    }

                    else if (reader.Name == "data")
                    {
                        DataWriterArea.FromXml(reader, null);
                        DataWriterArea.UpdateFields();
                    }

                    else if (reader.Name == "threshold")
                    {
                        ThresholdWriterArea.FromXml(reader, null);
                        ThresholdWriterArea.UpdateFields();
                    }
                }

                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "threshold")
                {
                    break;
                }
            }
        }

        public void ToXml(XmlWriter writer)
        {
            writer.WriteAttributeString("visible", Visible.ToString().ToLowerInvariant());
            // The ratio is stored as a percent. For example, 1.0 is written as "100%".
            writer.WriteAttributeString("location", string.Format(CultureInfo.InvariantCulture, "{0}%", LabelLocationRatio*100f));

            writer.WriteAttributeString("textColorType", TextColorType.ToString());
            // Plain ToHtml drops alpha, so these colors round-trip without transparency.
            writer.WriteAttributeString("textColor", System.Drawing.ColorTranslator.ToHtml(TextColor));
            writer.WriteAttributeString("textLayout", TextLayout.ToString());

            writer.WriteAttributeString("bgColorType", BackgroundColorType.ToString());
            writer.WriteAttributeString("bgColor", System.Drawing.ColorTranslator.ToHtml(BackgroundColor));

            writer.WriteAttributeString("border", string.Format(CultureInfo.InvariantCulture, "{0}px {1} {2}", BorderSize, System.Drawing.ColorTranslator.ToHtml(BorderColor), BorderColorType));
            // Written without "px". FromXml's Replace("px", "") accepts both forms.
            writer.WriteAttributeString("padding", Padding.ToString());
            writer.WriteAttributeString("verticalPosition", VerticalPosition.ToString());
            writer.WriteAttributeString("elevation", string.Format(CultureInfo.InvariantCulture, "{0}%", LabelElevationRatio*100f));
            // The leader line is saved only when labels sit on or outside the pie edge (ratio of 1
            // or more).
            if (LabelLocationRatio >= 1f) // LeaderLine
            {
                writer.WriteStartElement("leaderLine");
                writer.WriteAttributeString("thickness", string.Format(CultureInfo.InvariantCulture, "{0}px", LeaderLinesThickness));
                writer.WriteAttributeString("colorType", LeaderLinesColorType.ToString());
                writer.WriteAttributeString("color", System.Drawing.ColorTranslator.ToHtml(LeaderLinesColor));
                writer.WriteAttributeString("landing", string.Format(CultureInfo.InvariantCulture, "{0}px", LeaderLinesLandingLength));
                writer.WriteAttributeString("offset", string.Format(CultureInfo.InvariantCulture, "{0}%", LeaderLinesOffsetRatio*100f));
                writer.WriteEndElement();
            }

            writer.WriteStartElement("data");
            DataWriterArea.ToXml(writer, null);
            writer.WriteEndElement();
            // Must stay the last element, because FromXml stops reading at its end tag.
            writer.WriteStartElement("threshold");
            ThresholdWriterArea.ToXml(writer, null);
            writer.WriteEndElement();
        }

        #endregion
    }
}
