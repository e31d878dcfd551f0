/*
 * Keeps the label settings for a pie chart. Two text templates are held: one for the per-slice
 * data label and one for the threshold label. Each template is a WriterArea whose field dictionary
 * supplies the preview text for its fields, and the style properties start with fixed defaults or
 * are copied from another instance. PaintEditLabel draws the active template inside a bordered box
 * centered in the clip rectangle and records that box for EditRegionContains. FromXml and ToXml
 * round-trip the settings as attributes on the caller's element plus the child elements
 * leaderLine, data and threshold.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Drawing.Drawing2D;
using SMath.Manager;
using SMath.Controls;
using PerCederberg.Dynamic;
using System.Web.UI;
using System.Globalization;
using WriterManager;

namespace PieChartRegion
{
    public class PieLabelsSettings
    {
        public PieChartCanvas Parent;
        public WriterArea DataWriterArea;
        public WriterArea ThresholdWriterArea;
        /// <summary>
        /// Chooses which template PaintEditLabel draws: the threshold area when set, the data area
        /// otherwise.
        /// </summary>
        internal bool IsThresholdClicked;

        public bool Visible { get; set; }

        public ForeColorTypes TextColorType { get; set; }
        public Color TextColor { get; set; }
        public TextLayouts TextLayout { get; set; }

        public BackColorTypes BackgroundColorType { get; set; }
        public Color BackgroundColor { get; set; }
        public int Padding { get; set; }

        public int BorderSize { get; set; }
        public BorderColorTypes BorderColorType { get; set; }
        public Color BorderColor { get; set; }

        public int LeaderLinesThickness { get; set; }
        public BorderColorTypes LeaderLinesColorType { get; set; }
        public Color LeaderLinesColor { get; set; }
        public int LeaderLinesLandingLength { get; set; }
        public float LeaderLinesOffsetRatio { get; set; }

        public float LabelLocationRatio { get; set; }
        public float LabelElevationRatio { get; set; }
        public VerticalPositions VerticalPosition { get; set; }

        public double Threshold { get; set; }
        public bool ThresholdOnPercents { get; set; }

        /// <summary>
        /// Stored relative to the clip rectangle's origin, not in absolute coordinates. It is
        /// written by PaintEditLabel and read by EditRegionContains, so it holds the last painted
        /// box and is empty until the first paint.
        /// </summary>
        Rectangle _EditBounds;
        public bool Focused { get; set; }

        public PieLabelsSettings(PieChartCanvas pieChartCanvas)
        {
            Parent = pieChartCanvas;

            // Both areas get the same category and the same DataValue and DataPercent fields. The
            // data area adds DataTag, and the threshold area adds DataThreshold.
            DataWriterArea = new WriterArea();
            DataWriterArea.Parent = Parent;
            DataWriterArea.Font = new Font("Arial Unicode MS", 9.0F);
            DataWriterArea.DefaultFieldCategory = "Pie Chart";
            // Each entry's lambda returns the preview text for its field. DataTag always returns
            // its own name, whatever the format.
            DataWriterArea.FieldDictionary.AddEntry(new FieldDictionaryEntry("Pie Chart", "DataTag", new string[0], false,
                (format) => { return "DataTag"; }));
            // Formats a fixed constant, not slice data, with the chosen format under the invariant
            // culture, so the preview is the same in every locale.
            DataWriterArea.FieldDictionary.AddEntry(new FieldDictionaryEntry("Pie Chart", "DataValue", Tools.NumberFormats, true,
                (format) => { return (12.3040506070809D).ToString(format, System.Globalization.CultureInfo.InvariantCulture); }));
            // The percent sign is appended after formatting. For example, format F2 yields
            // "12.30%".
            DataWriterArea.FieldDictionary.AddEntry(new FieldDictionaryEntry("Pie Chart", "DataPercent", Tools.NumberFormatsPercent, true,
                (format) => { return string.Format(CultureInfo.InvariantCulture, "{0:" + format + "}%", 12.3040506070809D); }));

            ThresholdWriterArea = new WriterArea();
            ThresholdWriterArea.Parent = Parent;
            ThresholdWriterArea.Font = new Font("Arial Unicode MS", 9.0F);
            ThresholdWriterArea.DefaultFieldCategory = "Pie Chart";
            ThresholdWriterArea.FieldDictionary.AddEntry(new FieldDictionaryEntry("Pie Chart", "DataThreshold", new string[0], false,
                (format) =>
                {
                    // Reads the parent's threshold each time the field is rendered, not when it is
                    // registered. With percents on, the value is multiplied by 100, so 0.05
                    // renders as "5%"; otherwise the value is shown as is. No culture is passed
                    // here, so the current culture applies.
                    return Parent.DataThresholdOnPercents
                        ? string.Format("{0}%", Parent.DataThreshold * 100)
                        : string.Format("{0}", Parent.DataThreshold);
                }));
            ThresholdWriterArea.FieldDictionary.AddEntry(new FieldDictionaryEntry("Pie Chart", "DataValue", Tools.NumberFormats, true,
                (format) => { return (12.3040506070809D).ToString(format, System.Globalization.CultureInfo.InvariantCulture); }));
            ThresholdWriterArea.FieldDictionary.AddEntry(new FieldDictionaryEntry("Pie Chart", "DataPercent", Tools.NumberFormatsPercent, true,
                (format) => { return string.Format(CultureInfo.InvariantCulture, "{0:" + format + "}%", 12.3040506070809D); }));

            // Defaults for a new chart. Ratios are fractions, so 1.0 and 0.4 are saved as "100%"
            // and "40%". Padding and sizes are in pixels.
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

            LabelLocationRatio = 1.0F;
            LabelElevationRatio = 0.4f;
            VerticalPosition = VerticalPositions.Top;

            Focused = false;

            Threshold = 0;
            ThresholdOnPercents = true;
        }

        public PieLabelsSettings(PieLabelsSettings labelsSettings, PieChartCanvas pieChartCanvas)
        {
            Parent = pieChartCanvas;

            // Copies each area from the source and then registers the fields again on the copy.
            // This way the DataThreshold lambda reads this instance's Parent. The font is not set
            // here, unlike in the other constructor.
            DataWriterArea = new WriterArea(labelsSettings.DataWriterArea);
            DataWriterArea.Parent = Parent;
            DataWriterArea.DefaultFieldCategory = "Pie Chart";
            DataWriterArea.FieldDictionary.AddEntry(new FieldDictionaryEntry("Pie Chart", "DataTag", new string[0], false,
                (format) => { return "DataTag"; }));
            DataWriterArea.FieldDictionary.AddEntry(new FieldDictionaryEntry("Pie Chart", "DataValue", Tools.NumberFormats, true,
                (format) => { return (12.3040506070809D).ToString(format, System.Globalization.CultureInfo.InvariantCulture); }));
            DataWriterArea.FieldDictionary.AddEntry(new FieldDictionaryEntry("Pie Chart", "DataPercent", Tools.NumberFormatsPercent, true,
                (format) => { return string.Format(CultureInfo.InvariantCulture, "{0:" + format + "}%", 12.3040506070809D); }));

            ThresholdWriterArea = new WriterArea(labelsSettings.ThresholdWriterArea);
            ThresholdWriterArea.Parent = Parent;
            ThresholdWriterArea.DefaultFieldCategory = "Pie Chart";
            ThresholdWriterArea.FieldDictionary.AddEntry(new FieldDictionaryEntry("Pie Chart", "DataThreshold", new string[0], false,
                (format) =>
                {
                    return Parent.DataThresholdOnPercents
                        ? string.Format("{0}%", Parent.DataThreshold * 100)
                        : string.Format("{0}", Parent.DataThreshold);
                }));
            ThresholdWriterArea.FieldDictionary.AddEntry(new FieldDictionaryEntry("Pie Chart", "DataValue", Tools.NumberFormats, true,
                (format) => { return (12.3040506070809D).ToString(format, System.Globalization.CultureInfo.InvariantCulture); }));
            ThresholdWriterArea.FieldDictionary.AddEntry(new FieldDictionaryEntry("Pie Chart", "DataPercent", Tools.NumberFormatsPercent, true,
                (format) => { return string.Format(CultureInfo.InvariantCulture, "{0:" + format + "}%", 12.3040506070809D); }));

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
            // Every style property is copied from the source. Focused is reset to false below, so
            // a copy never starts focused.
            LeaderLinesOffsetRatio = (float)labelsSettings.LeaderLinesOffsetRatio;

            LabelLocationRatio = (float)labelsSettings.LabelLocationRatio;
            LabelElevationRatio = (float)labelsSettings.LabelElevationRatio;
            VerticalPosition = labelsSettings.VerticalPosition;

            Threshold = labelsSettings.Threshold;
            ThresholdOnPercents = labelsSettings.ThresholdOnPercents;

            Focused = false;
        }

        public void PaintEditLabel(PaintEventArgs e)
        {
            // With no series there is nothing to label, so neither the box nor the edit bounds are
            // drawn or updated.
            if (Parent.PieSeries.Count == 0)
                return;

            WriterArea writerArea = IsThresholdClicked ? ThresholdWriterArea : DataWriterArea;

            // Centers the text area in the clip rectangle and grows the box by border plus padding
            // on each side. Example: a 200x100 clip at (0,0), a 100x20 area, border 1 and padding
            // 3 give xOffset 50 and yOffset 40, a 108x28 box at (46,36), and text drawn at
            // (50,40).
            int xOffset = (e.ClipRectangle.Width - writerArea.Width) / 2;
            int yOffset = (e.ClipRectangle.Height - writerArea.Height) / 2;
            int width = 2 * (this.BorderSize + Padding) + writerArea.Width;
            int height = 2 * (this.BorderSize + Padding) + writerArea.Height;

            int x = e.ClipRectangle.Location.X + xOffset - Padding - this.BorderSize;
            int y = e.ClipRectangle.Location.Y + yOffset - Padding - this.BorderSize;

            _EditBounds = new Rectangle(xOffset - Padding - this.BorderSize, yOffset - Padding - this.BorderSize, width, height);
            // The box is always white with a black border, whatever BackgroundColor and
            // BorderColor are set to.
            e.Graphics.FillRectangle(Brushes.White, x, y, width, height);
            using (Pen pen = new Pen(Color.Black, this.BorderSize))
                e.Graphics.DrawRectangle(pen, x, y, width - 1, height - 1);

            // The location must be set before OnPaint so the text lands inside the box just drawn.
            writerArea.Location = new Point(xOffset, yOffset);
            writerArea.OnPaint(e);

            // The focus cue is a dotted black rectangle over a solid white one, 2 pixels outside
            // the box. For the example above it is drawn at (44,34), 111x31.
            if (this.Focused)
            {
                using (Pen pen = new Pen(Color.Black, 1))
                {
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    Rectangle innerRect = new Rectangle(x - 2, y - 2, width + 3, height + 3);
                    e.Graphics.DrawRectangle(Pens.White, innerRect);
                    e.Graphics.DrawRectangle(pen, innerRect);
                }
            }
        }

        /// <summary>
        /// Checks only the data area's focus, together with the bounds from the last PaintEditLabel
        /// call.
        /// </summary>
        public bool EditRegionContains(int x, int y)
        {
            return DataWriterArea.Focused && _EditBounds.Contains(x, y);
        }

        /// <summary>
        /// Expects the reader to be on the settings element. Attributes are read first, and then
        /// child elements are read until the closing threshold tag. Percent attributes are stripped
        /// of "%" and divided by 100, so "40%" becomes 0.4. A missing attribute makes the parse
        /// calls throw.
        /// </summary>
        public void FromXml(XmlTextReader reader)
        {
            this.Visible = Convert.ToBoolean(reader.GetAttribute("visible"));
            this.LabelLocationRatio = float.Parse(reader.GetAttribute("location").TrimEnd('%'), NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture) / 100f;
            this.TextColorType = (ForeColorTypes)Enum.Parse(typeof(ForeColorTypes), reader.GetAttribute("textColorType"), true);
            this.TextColor = ColorTranslator.FromHtml(reader.GetAttribute("textColor"));
            this.TextLayout = (TextLayouts)Enum.Parse(typeof(TextLayouts), reader.GetAttribute("textLayout"), true);
            this.BackgroundColorType = (BackColorTypes)Enum.Parse(typeof(BackColorTypes), reader.GetAttribute("bgColorType"), true);
            this.BackgroundColor = ColorTranslator.FromHtml(reader.GetAttribute("bgColor"));
            // Splits a value such as "1px Black Auto" on spaces into size, color and color type,
            // in the order ToXml writes them.
            string[] border = reader.GetAttribute("border").Split(' ');
            this.BorderSize = int.Parse(border[0].Replace("px", ""));
            this.BorderColor = ColorTranslator.FromHtml(border[1]);
            this.BorderColorType = (BorderColorTypes)Enum.Parse(typeof(BorderColorTypes), border[2], true);
            this.Padding = int.Parse(reader.GetAttribute("padding").Replace("px", ""));
            this.VerticalPosition = (VerticalPositions)Enum.Parse(typeof(VerticalPositions), reader.GetAttribute("verticalPosition"), true);
            this.LabelElevationRatio = float.Parse(reader.GetAttribute("elevation").TrimEnd('%'), NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture) / 100f;

            // The loop ends at the threshold end tag, which ToXml always writes last. The
            // leaderLine element is optional: when it is absent, the leader-line properties keep
            // their current values.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "leaderLine")
                    {
                        this.LeaderLinesThickness = int.Parse(reader.GetAttribute("thickness").Replace("px", ""));
                        this.LeaderLinesColorType = (BorderColorTypes)Enum.Parse(typeof(BorderColorTypes), reader.GetAttribute("colorType"), true);
                        this.LeaderLinesColor = ColorTranslator.FromHtml(reader.GetAttribute("color"));
                        this.LeaderLinesLandingLength = int.Parse(reader.GetAttribute("landing").Replace("px", ""));
                        this.LeaderLinesOffsetRatio = float.Parse(reader.GetAttribute("offset").TrimEnd('%'), NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture) / 100f;
                    }
                    else if (reader.Name == "data")
                    {
                        // After each area reads its XML, UpdateFields is called on it.
                        this.DataWriterArea.FromXml(reader);
                        this.DataWriterArea.UpdateFields();
                    }
                    else if (reader.Name == "threshold")
                    {
                        this.ThresholdWriterArea.FromXml(reader);
                        this.ThresholdWriterArea.UpdateFields();
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "threshold")
                    break;
            }

        }

        /// <summary>
        /// Writes attributes onto an element the caller has already opened, so the call must come
        /// before any child content. The caller also closes the element afterwards.
        /// </summary>
        public void ToXml(XmlTextWriter writer)
        {
            writer.WriteAttributeString("visible", this.Visible.ToString().ToLowerInvariant());
            writer.WriteAttributeString("location", string.Format(CultureInfo.InvariantCulture, "{0}%", this.LabelLocationRatio * 100));
            writer.WriteAttributeString("textColorType", this.TextColorType.ToString());
            writer.WriteAttributeString("textColor", ColorTranslator.ToHtml(this.TextColor));
            writer.WriteAttributeString("textLayout", this.TextLayout.ToString());
            writer.WriteAttributeString("bgColorType", this.BackgroundColorType.ToString());
            writer.WriteAttributeString("bgColor", ColorTranslator.ToHtml(this.BackgroundColor));
            writer.WriteAttributeString("border", string.Format(CultureInfo.InvariantCulture, "{0}px {1} {2}", this.BorderSize, ColorTranslator.ToHtml(this.BorderColor), this.BorderColorType));
            // Written as a plain number. FromXml still removes any "px" suffix, so both forms read
            // back.
            writer.WriteAttributeString("padding", Padding.ToString());
            writer.WriteAttributeString("verticalPosition", this.VerticalPosition.ToString());
            writer.WriteAttributeString("elevation", string.Format(CultureInfo.InvariantCulture, "{0}%", this.LabelElevationRatio * 100));
            // Leader-line settings are saved only when LabelLocationRatio is at least 1. For
            // smaller ratios they are left out of the file and are not restored on load.
            if (LabelLocationRatio >= 1)
            {
                writer.WriteStartElement("leaderLine");
                writer.WriteAttributeString("thickness", string.Format(CultureInfo.InvariantCulture, "{0}px", this.LeaderLinesThickness));
                writer.WriteAttributeString("colorType", this.LeaderLinesColorType.ToString());
                writer.WriteAttributeString("color", ColorTranslator.ToHtml(this.LeaderLinesColor));
                writer.WriteAttributeString("landing", string.Format(CultureInfo.InvariantCulture, "{0}px", LeaderLinesLandingLength));
                writer.WriteAttributeString("offset", string.Format(CultureInfo.InvariantCulture, "{0}%", LeaderLinesOffsetRatio * 100));
                writer.WriteEndElement();
            }
            writer.WriteStartElement("data");
            this.DataWriterArea.ToXml(writer);
            writer.WriteEndElement();
            // Threshold must stay the last child element, because FromXml stops reading at its end
            // tag.
            writer.WriteStartElement("threshold");
            this.ThresholdWriterArea.ToXml(writer);
            writer.WriteEndElement();
        }


        /// <summary>
        /// ToXml saves these enums by member name, and FromXml parses them case-insensitively.
        /// Renaming a member therefore changes the saved format, while reordering members does not.
        /// </summary>
        public enum TextLayouts : int { Center, MirrorInner, MirrorOuter, Justify }
        public enum ForeColorTypes : int { Auto, Custom, Inherit }
        public enum BackColorTypes : int { Transparent, Custom, Inherit }
        public enum BorderColorTypes : int { None, Auto, Custom, Inherit }
        public enum VerticalPositions : int { Top, Middle }
    }
}
