using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using SMath.Drawing;
using SMath.Manager;
using System.Xml;
using System.Windows.Forms;
using WriterManager;

namespace PieChartRegion
{
    /// <summary>
    /// Chart legend object
    /// </summary>
    public class ChartLabel : IDisposable
    {
        public PieChartCanvas Parent;                                 // Holds reference to chart control
        public WriterManager.WriterArea WriterArea;                   // Writer area

        private int _Width;                                             // Calculated label width
        private int _Height;                                            // Calculated label height
        private int _LocX;
        private int _LocY;

        /// <summary>Gets or sets whether the label should be visible or not.</summary>
        public bool Visible { get; set; }                               // Whether the label should be visible
        /// <summary>Gets or sets label margin.</summary>
        public int Margin { get; set; }                                 // Label margin
        /// <summary>
        /// Gets or sets label padding.
        /// </summary>
        public int Padding { get; set; }                                // Label padding
        /// <summary>
        /// Gets or sets label background color type, determins whether the background color should inherit chart backround color or use custom background color.
        /// </summary>
        public BackColorTypes BackgroundColorType { get; set; }         // Background color type
        /// <summary>
        /// Gets or sets label background color, this value has an effect when legendBackgroundColorType is set to custom.
        /// </summary>
        public Color BackgroundColor { get; set; }                      // Background color
        /// <summary>
        /// Gets or sets label text color type, determits whether the text color should be auto colored according to label background color, or use custom text color.
        /// </summary>
        public ForeColorTypes TextColorType { get; set; }               // Text color type
        /// <summary>
        /// Gets or sets label text color, this value has an effect when legendTextColorType is set to custom.
        /// </summary>
        public Color TextColor { get; set; }                            // Text color
        /// <summary>
        /// Gets or sets label border color type, determits whether the label should display border or not.
        /// </summary>
        public BorderColorTypes BorderColorType { get; set; }           // Border color type
        /// <summary>
        /// Gets or sets label border color.
        /// </summary>
        public Color BorderColor { get; set; }                          // Border color
        /// <summary>
        /// Gets or sets label border size.
        /// </summary>
        public int BorderSize { get; set; }                             // Border size
        /// <summary>
        /// Gets or sets label location in the chart control, when the position is set to MiddleCenter the left-top corner of the label will be positioned at the center of the pie's top face.
        /// </summary>
        public Positions Position { get; set; }                         // Label location
        /// <summary>
        /// Gets or sets drag and drop position.
        /// </summary>
        public Positions DragDropPosition { get; set; }                 // Drag and drop position
        /// <summary>
        /// Gets or sets whether the label object is focused or not.
        /// </summary>
        public bool Focused { get; set; }
        /// <summary>
        /// Gets label size, size includes label margin.
        /// </summary>
        public Size Size { get { return new Size(_Width, _Height); } }              // Size
        /// <summary>
        /// Gets label width.
        /// </summary>
        public int Width { get { return _Width; } }                     // Label width
        /// <summary>
        /// Gets label height.
        /// </summary>
        public int Height { get { return _Height; } }                   // Label height
        /// <summary>
        /// Gets label's left-top corner location.
        /// </summary>
        public Point Location { get { return new Point(_LocX, _LocY); } }           // Label top-left corner location
        /// <summary>
        /// Gets the label visible bounds, label visible bounds does not include label margin.
        /// </summary>
        public Rectangle VisibleBounds { get { return new Rectangle(_LocX + this.Margin, _LocY + this.Margin, _Width - (2 * this.Margin), _Height - (2 * this.Margin)); } }   // Label visible bounds

        /// <summary>
        /// Initialize a new chart label.
        /// </summary>
        /// <param name="pieChartCanvas">Pei Chart region Canvas</param>
        public ChartLabel(PieChartCanvas pieChartCanvas)
        {
            this.Parent = pieChartCanvas;
            this.Visible = true;
            // The text area takes the session profile from the parent canvas, so Parent must be
            // set before this line.
            this.WriterArea = new WriterManager.WriterArea(this.Parent.Profile);
            this.WriterArea.Parent = pieChartCanvas;
            this.WriterArea.DefaultFieldCategory = "Pie Chart";
            this.WriterArea.Font = new Font("Arial", 9, FontStyle.Bold);
            this.BackgroundColorType = BackColorTypes.Canvas;
            this.BackgroundColor = Color.White;
            this.TextColorType = ForeColorTypes.Auto;
            this.TextColor = Color.Black;
            this.BorderColorType = BorderColorTypes.None;
            this.BorderColor = Color.Black;
            this.BorderSize = 1;
            this.Margin = 5;
            this.Padding = 3;
            this.Position = Positions.TopCenter;
            this.Focused = false;
        }

        /// <summary>
        /// Initialize a new chart label based on another chart label.
        /// </summary>
        /// <param name="chartLabel">Chart label</param>
        /// <param name="pieChartCanvas">Pie Chart region Canvas</param>
        public ChartLabel(ChartLabel chartLabel, PieChartCanvas pieChartCanvas)
        {
            this.Parent = pieChartCanvas;
            this.Visible = chartLabel.Visible;
            // The text area is copied, then re-parented to the new canvas. Focused and
            // DragDropPosition are not taken from the source.
            this.WriterArea = new WriterManager.WriterArea(chartLabel.WriterArea);
            this.WriterArea.Parent = pieChartCanvas;
            this.WriterArea.DefaultFieldCategory = "Pie Chart";
            this.BackgroundColorType = chartLabel.BackgroundColorType;
            this.BackgroundColor = chartLabel.BackgroundColor;
            this.TextColorType = chartLabel.TextColorType;
            this.TextColor = chartLabel.TextColor;
            this.BorderColorType = chartLabel.BorderColorType;
            this.BorderColor = chartLabel.BorderColor;
            this.BorderSize = chartLabel.BorderSize;
            this.Margin = chartLabel.Margin;
            this.Padding = chartLabel.Padding;
            this.Position = chartLabel.Position;
            this.Focused = false;
        }


        /// <summary>
        /// Dispose and comeplete any actions needed before releasing the object for the garbage collector, also disposes any objects inside the legend object.
        /// </summary>
        public void Dispose()
        {
            WriterArea.Dispose();
        }


        /// <summary>
        /// Calculates label size.
        /// </summary>
        public void CalculateSize()
        {
            // The cached size wraps the text area with padding, border and margin on both sides.
            // For example, text of 100x20 with padding 3, border 1 and margin 5 gives 118x38. Call
            // this again after the text changes, because OnPaint and VisibleBounds read only these
            // cached values.
            _Width = WriterArea.Width + (2 * (Padding + BorderSize + Margin));
            _Height = WriterArea.Height + (2 * (Padding + BorderSize + Margin));
        }


        /// <summary>
        /// Paint label.
        /// </summary>
        /// <param name="e">Paint event container</param>
        public void OnPaint(PaintEventOptions e)
        {
            // Painting starts at the clip rectangle origin. The final position is converted back
            // to clip-relative _LocX/_LocY further down.
            float x = e.ClipRectangle.Location.X;
            float y = e.ClipRectangle.Location.Y;

            // Calculate y
            if ((Position & Positions.Vertical) == Positions.Bottom)
                y += e.ClipRectangle.Height - _Height;
            else if ((Position & Positions.Vertical) == Positions.Middle)
                y += ((e.ClipRectangle.Height - _Height) / 2f);


            // Draw drag and drop position
            if (Parent.PerfEnhanceOnResize)
                DragDropPosition = Position;
            // While PerfEnhanceOnResize is set, only a dark placeholder at Position is drawn. The
            // method then returns before the background, text and border are drawn.
            if (DragDropPosition != Positions.None)
            {
                // The placeholder is the visible bounds grown by 4 px on every side. For example,
                // width 118 with margin 5 gives 118 - 10 + 8 = 116.
                int w = _Width - (2 * Margin) + 8;
                int h = _Height - (2 * Margin) + 8 ;
                int dx = (int)(x + Margin - 4);
                int dy = (int)(y + Margin -4);

                // The placeholder takes its horizontal alignment from DragDropPosition, but its y
                // value still comes from Position above.
                if ((DragDropPosition & Positions.Horizontal) == Positions.Center)
                    dx += (int)((e.ClipRectangle.Width - _Width) / 2f);
                else if ((DragDropPosition & Positions.Horizontal) == Positions.Right)
                    dx += e.ClipRectangle.Width - _Width;

                ColorBrush ddpBrush = new ColorBrush(Color.FromArgb(230, 0, 0, 0));
                e.Graphics.FillRectangle(ddpBrush, dx, dy, w, h);
            }
            if (Parent.PerfEnhanceOnResize)
            {
                // This is cleared so that the resize placeholder is not drawn again on the next
                // normal paint.
                DragDropPosition = Positions.None;
                return;
            }

            // Calculate padding x
            if (Position == Positions.MiddleCenter)
            {
                // MiddleCenter overrides both coordinates. The label is centred across the pie and
                // within its perspective depth, then shifted down by the header height when the
                // header is visible.
                x = e.ClipRectangle.Location.X + Parent.PieLocation.X + (Parent.PieDiameter - _Width) / 2;
                y = e.ClipRectangle.Location.Y + Parent.PieLocation.Y + (Parent.PiePerspectiveDepth - _Height) / 2 + (Parent.ChartHeader.Visible ? Parent.ChartHeader.Height : 0);
            }
            else if ((Position & Positions.Horizontal) == Positions.Center)
            {
                x += (e.ClipRectangle.Width - _Width) / 2f;
            }
            else if ((Position & Positions.Horizontal) == Positions.Right)
                x += e.ClipRectangle.Width - _Width;

            // Creating rectangle
            Rectangle backgroundRectangle = new Rectangle((int)x + Margin + BorderSize / 2, (int)y + Margin + BorderSize / 2, _Width - (2 * Margin + BorderSize), _Height - (2 * Margin + BorderSize));

            // Draw background
            Color bgColor = (BackgroundColorType == BackColorTypes.Custom ? BackgroundColor : Parent.BackgroundColor);
            ColorBrush backgroundBrush = new ColorBrush(bgColor);
            // The fill is one pixel wider and taller than the rectangle, so it reaches the right
            // and bottom edge that DrawRectangle strokes.
            e.Graphics.FillRectangle(backgroundBrush, backgroundRectangle.X, backgroundRectangle.Y, backgroundRectangle.Width + 1, backgroundRectangle.Height + 1);

            // Draw text
            Color textColor = this.TextColor;
            if (TextColorType == ForeColorTypes.Auto)
                textColor = ChartThemes.AutoTextColor(bgColor, 160);
            // The location is stored relative to the clip origin, so Location and VisibleBounds do
            // not depend on where the chart is painted.
            _LocX = (int)(x - e.ClipRectangle.Location.X);
            _LocY = (int)(y - e.ClipRectangle.Location.Y);

            WriterArea.TextColor = textColor;
            // The text starts inside margin, border and padding, the same breakdown that
            // CalculateSize uses.
            WriterArea.Location = new Point(_LocX + Margin + BorderSize + Padding, _LocY + Margin + BorderSize + Padding);
            WriterArea.OnPaint(e);

            // Draw border
            if (BorderColorType != BorderColorTypes.None && BorderSize > 0)
            {
                Color borderColor = BorderColor;
                // The Auto border uses the same contrast rule as Auto text, with threshold 160
                // against the background colour.
                if (BorderColorType == BorderColorTypes.Auto)
                    borderColor = ChartThemes.AutoTextColor(bgColor, 160);
                ColorPen borderPen = new ColorPen(borderColor, BorderSize);
                e.Graphics.DrawRectangle(borderPen, backgroundRectangle);
            }

            // Draw selection
            if (Focused)
            {
                ColorPen borderPen = new ColorPen(Color.Black, 1);
                borderPen.DashStyle = StrokeStyle.Dash;

                // The focus frame sits 2 px outside the visible bounds. The -1 keeps the right and
                // bottom strokes inside that grown area.
                RectangleF selectionRectangle = new RectangleF(x + Margin - 2, y + Margin - 2, _Width - (2 * Margin) + 4 - 1, _Height - (2 * Margin) + 4 - 1);
                // A solid white line goes under the dashed black one, so the dashes show on any
                // background.
                e.Graphics.DrawRectangle(ColorPens.White, selectionRectangle.X, selectionRectangle.Y, selectionRectangle.Width, selectionRectangle.Height);
                e.Graphics.DrawRectangle(borderPen, selectionRectangle.X, selectionRectangle.Y, selectionRectangle.Width, selectionRectangle.Height);
            }
        }


        /// <summary>
        /// Load label from XML.
        /// </summary>
        /// <param name="reader">XML reader</param>
        public void FromXml(XmlReader reader)
        {
            // There are no defaults. A missing enum or size attribute makes Enum.Parse, or Replace
            // before int.Parse, throw. Enum names are matched case-insensitively.
            this.Visible = Convert.ToBoolean(reader.GetAttribute("visible"));
            this.Position = (Positions)Enum.Parse(typeof(Positions), reader.GetAttribute("position"), true);
            this.TextColorType = (ForeColorTypes)Enum.Parse(typeof(ForeColorTypes), reader.GetAttribute("textColorType"), true);
            this.TextColor = ColorTranslator.FromHtml(reader.GetAttribute("textColor"));
            this.BackgroundColorType = (BackColorTypes)Enum.Parse(typeof(BackColorTypes), reader.GetAttribute("bgColorType"), true);
            this.BackgroundColor = ColorTranslator.FromHtml(reader.GetAttribute("bgColor"));
            this.BorderColorType = (BorderColorTypes)Enum.Parse(typeof(BorderColorTypes), reader.GetAttribute("borderColorType"), true);
            this.BorderColor = ColorTranslator.FromHtml(reader.GetAttribute("borderColor"));
            // The "px" suffix is stripped, so both "3px" and "3" load. ToXml writes borderSize
            // with the suffix but margin and padding without it.
            this.BorderSize = int.Parse(reader.GetAttribute("borderSize").Replace("px", ""));
            this.Margin = int.Parse(reader.GetAttribute("margin").Replace("px", ""));
            this.Padding = int.Parse(reader.GetAttribute("padding").Replace("px", ""));

            // The element name is kept so the loop stops at this element's own end tag and leaves
            // the following siblings unread.
            string element = reader.Name;

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "text")
                    {
                        WriterArea.FromXml(reader, null);
                        WriterArea.UpdateFields();
                        // The size is recalculated after the text loads and its fields update,
                        // because it depends on the text area dimensions.
                        CalculateSize();
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == element)
                    break;
            }
        }


        /// <summary>
        /// Exports the chart as XML.
        /// </summary>
        /// <param name="writer">XML writer</param>
        public void ToXml(XmlWriter writer)
        {
            // Attribute names and formats must stay in step with FromXml.
            writer.WriteAttributeString("visible", this.Visible.ToString().ToLowerInvariant());
            writer.WriteAttributeString("position", this.Position.ToString());
            writer.WriteAttributeString("textColorType", this.TextColorType.ToString());
            writer.WriteAttributeString("textColor", ColorTranslator.ToHtml(this.TextColor));
            writer.WriteAttributeString("bgColorType", this.BackgroundColorType.ToString());
            writer.WriteAttributeString("bgColor", ColorTranslator.ToHtml(this.BackgroundColor));
            writer.WriteAttributeString("borderColorType", this.BorderColorType.ToString());
            writer.WriteAttributeString("borderColor", ColorTranslator.ToHtml(this.BorderColor));
            writer.WriteAttributeString("borderSize", string.Format("{0}px", BorderSize));
            writer.WriteAttributeString("margin", Margin.ToString());
            writer.WriteAttributeString("padding", Padding.ToString());

            writer.WriteStartElement("text");
            WriterArea.ToXml(writer, null);
            writer.WriteEndElement();
        }
    }

}
