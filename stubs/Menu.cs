// Stand-in for the host program's plug-in API: plug-in entry point and menus.
using System;
using System.Collections.Generic;
using SMath.Controls;
using SMath.Drawing;

namespace SMath.Manager
{
    /// <summary>
    /// Entry point of a plug-in that adds a region type.
    /// </summary>
    public interface IPluginCustomRegion : IDisposable
    {
        MenuButton[] GetMenuItems(SessionProfile sessionProfile);
        RegionBase CreateNew(SessionProfile sessionProfile);
        MenuButton[] GetContextMenuItems(MenuContext context);
        string TagName { get; }
        DragAndDropFileType[] DragAndDropFileTypes { get; }
        string[] SupportedClipboardFormats { get; }
        Type RegionType { get; }
        void Initialize();
    }

    public delegate void ButtonAction(MenuButtonArgs args);

    public enum MenuButtonBehavior
    {
        CloseAfterClick
    }

    /// <summary>
    /// Menu item; text "-" is a separator.
    /// </summary>
    public class MenuButton
    {
        public MenuButton(string text)
        {
            Text = text;
        }

        public MenuButton(string text, ButtonAction action)
            : this(text)
        {
            Action = action;
        }

        public string Text { get; }
        public ButtonAction Action { get; }
        public IBitmap Icon { get; set; }
        public MenuButtonBehavior Behavior { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public string SaveFileFilter { get; set; }
        public List<MenuButton> Children { get; } = new List<MenuButton>();

        public void AppendChild(MenuButton child)
        {
            Children.Add(child);
        }

        public void AppendChild(string text, ButtonAction action)
        {
            Children.Add(new MenuButton(text, action));
        }
    }

    /// <summary>
    /// Arguments of a menu action; setting CurrentRegion asks the host to insert it.
    /// </summary>
    public class MenuButtonArgs
    {
        public RegionBase CurrentRegion { get; set; }
        public string DialogPath { get; set; }
        public SessionProfile SessionProfile { get; set; }
    }

    /// <summary>
    /// Context of a context menu request.
    /// </summary>
    public class MenuContext
    {
        public MenuContext(RegionBase[] currentRegions, SessionProfile sessionProfile)
        {
            CurrentRegions = currentRegions;
            SessionProfile = sessionProfile;
        }

        public RegionBase[] CurrentRegions { get; }
        public SessionProfile SessionProfile { get; }
    }

    /// <summary>
    /// File type a plug-in accepts by drag and drop.
    /// </summary>
    public class DragAndDropFileType
    {
    }
}
