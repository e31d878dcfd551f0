// Stand-in for the host program's plug-in API: worksheet regions.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using SMath.Drawing;
using SMath.Manager;

namespace SMath.Controls
{
    /// <summary>
    /// The worksheet holding the regions.
    /// </summary>
    public interface IRegionContainer
    {
        /// <summary>
        /// Worksheet properties by 3-letter language code.
        /// </summary>
        Dictionary<string, WorksheetInfo> MetaData { get; }
        void Focus();
    }

    public enum CursorType
    {
        Normal,
        Link,
        ArrowMove
    }

    public enum RegionSelectionStatus
    {
        NONE,
        PART
    }

    /// <summary>
    /// Name of a requested undo step.
    /// </summary>
    public class HistoryStepEventArgs : EventArgs
    {
        public HistoryStepEventArgs(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Base of all worksheet regions.
    /// </summary>
    public class RegionBase : IDisposable
    {
        Size size;
        bool focused;

        public RegionBase(SessionProfile sessionProfile)
        {
            SessionProfile = sessionProfile;
        }

        public RegionBase(RegionBase other)
            : this(other.SessionProfile)
        {
            size = other.Size;
            Location = other.Location;
            Border = other.Border;
            BackColor = other.BackColor;
            Parent = other.Parent;
        }

        public SessionProfile SessionProfile { get; }
        public virtual Size Size { get { return size; } set { size = value; } }
        public Point Location { get; set; }
        public bool Border { get; set; }
        public Color BackColor { get; set; } = Color.White;
        public IRegionContainer Parent { get; set; }
        public string Status { get; private set; }

        /// <summary>
        /// Set by the host; a change calls OnGotFocus or OnLostFocus.
        /// </summary>
        public bool Focused
        {
            get { return focused; }
            set
            {
                if (value == focused)
                    return;
                focused = value;
                if (value)
                    OnGotFocus();
                else
                    OnLostFocus();
            }
        }

        public event EventHandler Invalidated;
        public event EventHandler StatusChanged;
        public event EventHandler HistoryStepCreated;

        public virtual void OnGotFocus() { }
        public virtual void OnLostFocus() { }

        /// <summary>
        /// Asks the host to repaint the region.
        /// </summary>
        public void Invalidate()
        {
            Invalidated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shows a message in the status bar.
        /// </summary>
        public void ChangeStatus(string text)
        {
            Status = text;
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Asks the host to record an undo step (it calls GetHistoryStep()).
        /// </summary>
        public void CreateHistoryStep(string name)
        {
            HistoryStepCreated?.Invoke(this, new HistoryStepEventArgs(name));
        }

        public virtual HistoryStepBase GetHistoryStep()
        {
            return new HistoryStepBase(this);
        }

        public virtual void OnPaint(PaintEventOptions e) { }

        /// <summary>
        /// Paints the region into a new bitmap of its size.
        /// </summary>
        public virtual IBitmap DrawToBitmap()
        {
            Bitmap bitmap = new Bitmap(System.Math.Max(1, Size.Width), System.Math.Max(1, Size.Height));
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
            {
                g.Clear(BackColor);
                OnPaint(new PaintEventOptions(g, new Rectangle(0, 0, bitmap.Width, bitmap.Height)));
            }
            return SMath.Drawing.Graphics.Specifics.BitmapFromNativeImage(bitmap);
        }

        public virtual void OnMouseDown(MouseEventOptions e) { }
        public virtual void OnMouseUp(MouseEventOptions e) { }
        public virtual void OnMouseMove(MouseEventOptions e) { }
        public virtual void OnMouseDoubleClick(MouseEventOptions e) { }
        public virtual void OnMouseWheel(MouseEventOptions e) { }
        public virtual void OnKeyDown(KeyEventOptions e) { }
        public virtual void OnKeyUp(KeyEventOptions e) { }
        public virtual void OnCommandSend(string command) { }

        public virtual CursorType GetCursorType(MouseEventOptions e)
        {
            return CursorType.Normal;
        }

        public virtual bool Copy(IClipboardManager clipboard)
        {
            return false;
        }

        public virtual bool Paste(IClipboardManager clipboard)
        {
            return false;
        }

        public virtual RegionBase Clone()
        {
            return (RegionBase)MemberwiseClone();
        }

        public virtual void ToXml(XmlWriter writer, FileParsingContext context) { }
        public virtual void FromXml(XmlReader reader, FileParsingContext context) { }
        public virtual void Dispose() { }
    }
}
