// Stand-in for the host program's plug-in API: session, events, clipboard, history, settings.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SMath.Controls;
using SMath.Drawing;

namespace SMath.Manager
{
    /// <summary>
    /// The current session: language strings.
    /// </summary>
    public class SessionProfile
    {
        public SessionProfile()
        {
            CurrentLanguage = new Language();
        }

        public Language CurrentLanguage { get; }
    }

    /// <summary>
    /// Interface strings of a language, by index.
    /// </summary>
    public class Language
    {
        public Language()
        {
            StringsGUI = new string[152];
            for (int i = 0; i < StringsGUI.Length; i++)
                StringsGUI[i] = string.Empty;
            StringsGUI[76] = "Export";
            StringsGUI[151] = "Insert";
        }

        public string[] StringsGUI { get; }
    }

    /// <summary>
    /// Paint request: the canvas and where the region's origin lies on it.
    /// </summary>
    public class PaintEventOptions
    {
        public PaintEventOptions(System.Drawing.Graphics g, Rectangle clipRectangle)
        {
            Graphics = SMath.Drawing.Graphics.Specifics.GraphicsFromNativeCanvas(g);
            ClipRectangle = clipRectangle;
        }

        public IGraphics Graphics { get; }
        public Rectangle ClipRectangle { get; }
    }

    /// <summary>
    /// Mouse event in region-local coordinates.
    /// </summary>
    public class MouseEventOptions
    {
        public MouseEventOptions(PointF location, MouseButtons button, int clicks, int delta)
        {
            Location = location;
            Button = button;
            Clicks = clicks;
            Delta = delta;
        }

        public PointF Location { get; }
        public MouseButtons Button { get; }
        public int Clicks { get; }
        public int Delta { get; }
    }

    /// <summary>
    /// Key event with the Windows virtual-key code.
    /// </summary>
    public class KeyEventOptions
    {
        public KeyEventOptions(int keyCode)
        {
            KeyCode = keyCode;
        }

        public int KeyCode { get; }
        public bool Handled { get; set; }
    }

    /// <summary>
    /// Clipboard access given to regions.
    /// </summary>
    public interface IClipboardManager
    {
        bool Contains(string format);
        object GetData(string format);
    }

    /// <summary>
    /// Clipboard manager over the Windows Forms clipboard.
    /// </summary>
    public class ClipboardManager : IClipboardManager
    {
        public bool Contains(string format)
        {
            return Clipboard.ContainsData(format);
        }

        public object GetData(string format)
        {
            return Clipboard.GetData(format);
        }
    }

    /// <summary>
    /// State of a file being read or written.
    /// </summary>
    public class FileParsingContext
    {
    }

    /// <summary>
    /// Undo step: records the region's border.
    /// </summary>
    public class HistoryStepBase
    {
        public HistoryStepBase(RegionBase region)
        {
            Border = region.Border;
        }

        public bool Border { get; }

        /// <summary>
        /// Restores the recorded state and repaints the region.
        /// </summary>
        public virtual void Apply(RegionBase region)
        {
            region.Border = Border;
            region.Invalidate();
        }

        public override bool Equals(object obj)
        {
            HistoryStepBase other = obj as HistoryStepBase;
            return other != null && other.GetType() == GetType() && other.Border == Border;
        }

        public override int GetHashCode()
        {
            return Border.GetHashCode();
        }
    }

    /// <summary>
    /// Worksheet properties in one language.
    /// </summary>
    public class WorksheetInfo
    {
        public WorksheetInfo(string title)
        {
            Title = title;
        }

        public string Author { get; set; } = string.Empty;
        public string Company { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string Keywords { get; set; } = string.Empty;
        public string Title { get; set; }
    }

    /// <summary>
    /// Program-wide settings.
    /// </summary>
    public static class GlobalProfile
    {
        /// <summary>
        /// Folder of the stand-in assembly, with a trailing separator.
        /// </summary>
        public static string ApplicationPath
        {
            get { return Path.GetDirectoryName(typeof(GlobalProfile).Assembly.Location) + Path.DirectorySeparatorChar; }
        }

        /// <summary>
        /// Writable user settings folder (created on first use).
        /// </summary>
        public static string SettingsDirectory
        {
            get
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PluginHost");
                try { Directory.CreateDirectory(path); } catch { }
                return path;
            }
        }

        public static char DecimalSymbolStandard { get { return '.'; } }
        public static char ArgumentsSeparatorStandard { get { return ','; } }
    }

    /// <summary>
    /// Current number format and language.
    /// </summary>
    public static class GlobalParams
    {
        public static char DecimalSymbol { get { return '.'; } }
        public static char ArgumentsSeparator { get { return ','; } }
        public static string CurLang3Letter { get { return "ENG"; } }
    }

    public static class Common { }
    public static class GraphToolkit { }
    public static class MathInput { }
    public static class Primitive { }
    public static class Resources { }
}
