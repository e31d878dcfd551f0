// Stand-in for the host program: a small worksheet window. It loads the plug-ins from the
// "plugins" folder beside it, builds its Insert menu from them, paints the regions, sends them
// mouse, wheel and keys, shows their context menus and status, keeps an undo stack and saves and
// opens a worksheet in its own plain XML.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using SMath.Controls;
using SMath.Manager;

namespace Host
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            var form = new HostForm();
            Application.ThreadException += (s, e) =>
            {
                Console.Error.WriteLine(e.Exception);
                form.Status(e.Exception.GetType().Name + ": " + e.Exception.Message);
            };
            if (args.Length > 0) form.Open(args[0]);
            Application.Run(form);
        }
    }

    /// <summary>The worksheet: paints the regions and sends them the user's input.</summary>
    class Sheet : Control, IRegionContainer
    {
        public readonly List<RegionBase> Regions = new List<RegionBase>();
        public Dictionary<string, WorksheetInfo> MetaData { get; } = new Dictionary<string, WorksheetInfo>();
        public RegionBase Current;                  // region in focus
        public Point InsertPoint = new Point(20, 20);
        public event Action<RegionBase, Point> ContextMenuRequested;
        public event Action<RegionBase> Resized;
        RegionBase captured, resizing;

        public Sheet()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            BackColor = Color.White;
        }

        void IRegionContainer.Focus() { Focus(); }

        public void SetCurrent(RegionBase r)
        {
            if (Current == r) return;
            if (Current != null) Current.Focused = false;
            Current = r;
            if (r != null) r.Focused = true;
            Invalidate();
        }

        RegionBase At(Point p) { return Regions.LastOrDefault(r => new Rectangle(r.Location, r.Size).Contains(p)); }
        static bool AtCorner(RegionBase r, Point p) { return r != null && Math.Abs(p.X - r.Location.X - r.Size.Width) <= 6 && Math.Abs(p.Y - r.Location.Y - r.Size.Height) <= 6; }
        RegionBase CornerAt(Point p) { return Regions.LastOrDefault(r => AtCorner(r, p)); }
        static MouseEventOptions Local(RegionBase r, MouseEventArgs e) { return new MouseEventOptions(new PointF(e.X - r.Location.X, e.Y - r.Location.Y), e.Button, e.Clicks, e.Delta); }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            for (var r = At(InsertPoint); r != null; r = At(InsertPoint))
                InsertPoint = new Point(InsertPoint.X, r.Location.Y + r.Size.Height + 20);
            g.DrawLine(Pens.Red, InsertPoint.X - 5, InsertPoint.Y, InsertPoint.X + 5, InsertPoint.Y);
            g.DrawLine(Pens.Red, InsertPoint.X, InsertPoint.Y - 5, InsertPoint.X, InsertPoint.Y + 5);
            foreach (var r in Regions)
            {
                var bounds = new Rectangle(r.Location, r.Size);
                g.SetClip(bounds);
                r.OnPaint(new PaintEventOptions(g, bounds));
                g.ResetClip();
                if (r.Border) g.DrawRectangle(Pens.Black, bounds);
                if (r != Current) continue;
                using (var pen = new Pen(Color.Gray) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot })
                    g.DrawRectangle(pen, Rectangle.Inflate(bounds, 2, 2));
                g.FillRectangle(Brushes.Gray, bounds.Right - 3, bounds.Bottom - 3, 6, 6);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            resizing = e.Button == MouseButtons.Left ? CornerAt(e.Location) : null;
            if (resizing != null) { SetCurrent(resizing); return; }
            var r = At(e.Location);
            SetCurrent(r);
            if (r == null)
            {
                if (e.Button == MouseButtons.Left) InsertPoint = e.Location;
                Invalidate();
                return;
            }
            captured = r;
            r.OnMouseDown(Local(r, e));
            if (e.Button == MouseButtons.Right) ContextMenuRequested?.Invoke(r, e.Location);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (resizing != null)
            {
                resizing.Size = new Size(Math.Max(60, e.X - resizing.Location.X), Math.Max(60, e.Y - resizing.Location.Y));
                Invalidate();
                return;
            }
            var r = captured ?? At(e.Location);
            if (AtCorner(Current, e.Location)) Cursor = Cursors.SizeNWSE;
            else if (r == null) Cursor = Cursors.Default;
            else
            {
                var o = Local(r, e);
                r.OnMouseMove(o);
                var c = r.GetCursorType(o);
                Cursor = c == CursorType.Link ? Cursors.Hand : c == CursorType.ArrowMove ? Cursors.SizeAll : Cursors.Default;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (resizing != null) { Resized?.Invoke(resizing); resizing = null; return; }
            captured?.OnMouseUp(Local(captured, e));
            captured = null;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            At(e.Location)?.OnMouseDoubleClick(Local(At(e.Location), e));
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            var r = At(e.Location);
            r?.OnMouseWheel(Local(r, e));
        }

        protected override bool IsInputKey(Keys keyData) { return true; }
        protected override bool IsInputChar(char charCode) { return true; }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (Current == null) return;
            var o = new KeyEventOptions((int)e.KeyCode);
            Current.OnKeyDown(o);
            string cmd = null;
            switch (e.KeyCode)
            {
                case Keys.Back: cmd = "\b"; break;
                case Keys.Delete: cmd = "DELETE"; break;
                case Keys.Enter: cmd = "\r"; break;
                case Keys.Tab: cmd = "TAB"; break;
                case Keys.Left: cmd = e.Control ? "CLEFT" : e.Shift ? "SLEFT" : "LEFT"; break;
                case Keys.Right: cmd = e.Control ? "CRIGHT" : e.Shift ? "SRIGHT" : "RIGHT"; break;
                case Keys.Home: if (!e.Shift) cmd = "HOME"; break;
                case Keys.End: if (!e.Shift) cmd = "END"; break;
                case Keys.A: if (e.Control && !e.Shift) cmd = "SELECTALL"; break;
            }
            if (cmd != null) Current.OnCommandSend(cmd);
            if (o.Handled || cmd != null) e.SuppressKeyPress = true;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (Current != null && !char.IsControl(e.KeyChar)) Current.OnCommandSend(e.KeyChar.ToString());
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            Current?.OnKeyUp(new KeyEventOptions((int)e.KeyCode));
        }
    }

    class HostForm : Form
    {
        readonly SessionProfile profile = new SessionProfile();
        readonly List<IPluginCustomRegion> plugins = new List<IPluginCustomRegion>();
        readonly Dictionary<RegionBase, IPluginCustomRegion> owner = new Dictionary<RegionBase, IPluginCustomRegion>();
        readonly Dictionary<RegionBase, HistoryStepBase> lastStep = new Dictionary<RegionBase, HistoryStepBase>();
        readonly Stack<Tuple<RegionBase, HistoryStepBase, HistoryStepBase>> undo = new Stack<Tuple<RegionBase, HistoryStepBase, HistoryStepBase>>(), redo = new Stack<Tuple<RegionBase, HistoryStepBase, HistoryStepBase>>();
        readonly Sheet sheet = new Sheet { Dock = DockStyle.Fill };
        readonly ToolStripStatusLabel status = new ToolStripStatusLabel("Ready.") { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        readonly IClipboardManager clipboard = new ClipboardManager();
        string fileName;

        public HostForm()
        {
            Text = "Worksheet";
            ClientSize = new Size(1000, 720);
            var menu = new MenuStrip();
            var file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add(new ToolStripMenuItem("&New", null, (s, e) => Clear()));
            file.DropDownItems.Add(new ToolStripMenuItem("&Open...", null, (s, e) => OpenDialog()) { ShortcutKeys = Keys.Control | Keys.O });
            file.DropDownItems.Add(new ToolStripMenuItem("&Save", null, (s, e) => Save(fileName)) { ShortcutKeys = Keys.Control | Keys.S });
            file.DropDownItems.Add(new ToolStripMenuItem("Save &as...", null, (s, e) => Save(null)));
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add(new ToolStripMenuItem("E&xit", null, (s, e) => Close()));
            var edit = new ToolStripMenuItem("&Edit");
            edit.DropDownItems.Add(new ToolStripMenuItem("&Undo", null, (s, e) => Undo(undo, redo, false)) { ShortcutKeys = Keys.Control | Keys.Z });
            edit.DropDownItems.Add(new ToolStripMenuItem("&Redo", null, (s, e) => Undo(redo, undo, true)) { ShortcutKeys = Keys.Control | Keys.Y });
            edit.DropDownItems.Add(new ToolStripSeparator());
            edit.DropDownItems.Add(new ToolStripMenuItem("&Copy", null, (s, e) => Status(sheet.Current != null && sheet.Current.Copy(clipboard) ? "Copied." : "Nothing to copy.")) { ShortcutKeys = Keys.Control | Keys.C });
            edit.DropDownItems.Add(new ToolStripMenuItem("&Paste", null, (s, e) => { if (sheet.Current == null || !sheet.Current.Paste(clipboard)) Status("Nothing to paste."); }) { ShortcutKeys = Keys.Control | Keys.V });
            menu.Items.Add(file);
            menu.Items.Add(edit);
            LoadPlugins(menu);
            var bar = new StatusStrip();
            bar.Items.Add(status);
            Controls.Add(sheet);
            Controls.Add(menu);
            Controls.Add(bar);
            MainMenuStrip = menu;
            menu.MenuDeactivate += (s, e) => BeginInvoke((Action)Refocus);
            sheet.ContextMenuRequested += ShowContextMenu;
            sheet.Resized += Record;
            Clear();
        }

        public void Status(string text) { status.Text = text; }

        /// <summary>Gives the keyboard back to the worksheet after a menu or dialog.</summary>
        void Refocus()
        {
            Activate();
            sheet.Focus();
        }

        /// <summary>Loads every plug-in assembly in plugins/ and puts its menu items into the menu.</summary>
        void LoadPlugins(MenuStrip menu)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins");
            // A plug-in's own dependencies (whatever version they are asked for) come from plugins/.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string path = Path.Combine(dir, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
            foreach (string path in Directory.Exists(dir) ? Directory.GetFiles(dir, "*.dll") : new string[0])
            {
                Type[] types;
                try { types = Assembly.LoadFrom(path).GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                catch { continue; }
                foreach (Type t in types.Where(t => typeof(IPluginCustomRegion).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract))
                {
                    var plugin = (IPluginCustomRegion)Activator.CreateInstance(t);
                    plugin.Initialize();
                    plugins.Add(plugin);
                    foreach (MenuButton b in plugin.GetMenuItems(profile))
                    {
                        var top = menu.Items.OfType<ToolStripMenuItem>().FirstOrDefault(i => i.Text == b.Text);
                        if (top == null) menu.Items.Add(top = new ToolStripMenuItem(b.Text));
                        foreach (MenuButton c in b.Children) top.DropDownItems.Add(MenuItem(c, null, plugin));
                    }
                }
            }
        }

        ToolStripItem MenuItem(MenuButton b, RegionBase region, IPluginCustomRegion plugin)
        {
            if (b.Text == "-") return new ToolStripSeparator();
            var item = new ToolStripMenuItem(b.Text, b.Icon?.Unwrap<Bitmap>()) { Enabled = b.Enabled, Visible = b.Visible };
            foreach (MenuButton c in b.Children) item.DropDownItems.Add(MenuItem(c, region, plugin));
            if (b.Action != null) item.Click += (s, e) => Run(b, region, plugin);
            return item;
        }

        void Run(MenuButton b, RegionBase region, IPluginCustomRegion plugin)
        {
            var args = new MenuButtonArgs { CurrentRegion = region, SessionProfile = profile };
            if (b.SaveFileFilter != null)
                using (var d = new SaveFileDialog { Filter = b.SaveFileFilter })
                {
                    if (d.ShowDialog(this) != DialogResult.OK) return;
                    args.DialogPath = d.FileName;
                }
            b.Action(args);
            if (args.CurrentRegion != null && args.CurrentRegion != region)
            {
                args.CurrentRegion.Location = sheet.InsertPoint;
                Add(args.CurrentRegion, plugin);
                sheet.SetCurrent(args.CurrentRegion);
            }
            Refocus();
            sheet.Invalidate();
        }

        void ShowContextMenu(RegionBase region, Point at)
        {
            var plugin = owner[region];
            var strip = new ContextMenuStrip();
            foreach (MenuButton b in plugin.GetContextMenuItems(new MenuContext(new[] { region }, profile)))
                strip.Items.Add(MenuItem(b, region, plugin));
            strip.Closed += (s, e) => BeginInvoke((Action)Refocus);
            if (strip.Items.Count > 0) strip.Show(sheet, at);
        }

        void Add(RegionBase region, IPluginCustomRegion plugin)
        {
            region.Parent = sheet;
            region.Invalidated += (s, e) => sheet.Invalidate();
            region.StatusChanged += (s, e) => Status(region.Status);
            region.HistoryStepCreated += (s, e) => Record(region);
            sheet.Regions.Add(region);
            owner[region] = plugin;
            lastStep[region] = region.GetHistoryStep();
        }

        /// <summary>Records the region's step unless it equals the last one.</summary>
        void Record(RegionBase region)
        {
            HistoryStepBase last, step = region.GetHistoryStep();
            if (lastStep.TryGetValue(region, out last) && step.Equals(last)) return;
            undo.Push(Tuple.Create(region, last, step));
            redo.Clear();
            lastStep[region] = step;
        }

        void Undo(Stack<Tuple<RegionBase, HistoryStepBase, HistoryStepBase>> from, Stack<Tuple<RegionBase, HistoryStepBase, HistoryStepBase>> to, bool forward)
        {
            if (from.Count == 0) { Status(forward ? "Nothing to redo." : "Nothing to undo."); return; }
            var t = from.Pop();
            var step = forward ? t.Item3 : t.Item2;
            step.Apply(t.Item1);
            lastStep[t.Item1] = step;
            to.Push(t);
            sheet.Invalidate();
            Status(forward ? "Redo." : "Undo.");
        }

        void Clear()
        {
            sheet.SetCurrent(null);
            foreach (var r in sheet.Regions) r.Dispose();
            sheet.Regions.Clear();
            owner.Clear(); lastStep.Clear(); undo.Clear(); redo.Clear();
            sheet.MetaData.Clear();
            sheet.MetaData["ENG"] = new WorksheetInfo("Untitled") { Author = Environment.UserName };
            sheet.InsertPoint = new Point(20, 20);
            fileName = null;
            Text = "Worksheet";
            sheet.Invalidate();
        }

        const string Filter = "Worksheet (*.xml)|*.xml";

        void OpenDialog()
        {
            using (var d = new OpenFileDialog { Filter = Filter })
                if (d.ShowDialog(this) == DialogResult.OK) Open(d.FileName);
        }

        public void Open(string path)
        {
            Clear();
            var context = new FileParsingContext();
            using (var reader = XmlReader.Create(path, new XmlReaderSettings { IgnoreWhitespace = true }))
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element) continue;
                    if (reader.Name == "info")
                        sheet.MetaData[reader.GetAttribute("lang")] = new WorksheetInfo(reader.GetAttribute("title"))
                        {
                            Author = reader.GetAttribute("author"), Company = reader.GetAttribute("company"),
                            Description = reader.GetAttribute("description"), Keywords = reader.GetAttribute("keywords")
                        };
                    var plugin = plugins.FirstOrDefault(p => p.TagName == reader.Name);
                    if (plugin == null) continue;
                    var region = plugin.CreateNew(profile);
                    region.Parent = sheet;
                    region.Location = new Point(int.Parse(reader.GetAttribute("left")), int.Parse(reader.GetAttribute("top")));
                    region.FromXml(reader, context);
                    Add(region, plugin);
                }
            fileName = path;
            Text = "Worksheet - " + Path.GetFileName(path);
            Status("Opened " + path);
        }

        void Save(string path)
        {
            if (path == null)
                using (var d = new SaveFileDialog { Filter = Filter })
                {
                    if (d.ShowDialog(this) != DialogResult.OK) return;
                    path = d.FileName;
                }
            var context = new FileParsingContext();
            using (var w = XmlWriter.Create(path, new XmlWriterSettings { Indent = true }))
            {
                w.WriteStartElement("worksheet");
                w.WriteStartElement("metadata");
                foreach (var m in sheet.MetaData)
                {
                    w.WriteStartElement("info");
                    w.WriteAttributeString("lang", m.Key);
                    w.WriteAttributeString("title", m.Value.Title);
                    w.WriteAttributeString("author", m.Value.Author);
                    w.WriteAttributeString("company", m.Value.Company);
                    w.WriteAttributeString("description", m.Value.Description);
                    w.WriteAttributeString("keywords", m.Value.Keywords);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteStartElement("regions");
                foreach (var r in sheet.Regions)
                {
                    w.WriteStartElement(owner[r].TagName);
                    w.WriteAttributeString("left", r.Location.X.ToString());
                    w.WriteAttributeString("top", r.Location.Y.ToString());
                    r.ToXml(w, context);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
            }
            fileName = path;
            Text = "Worksheet - " + Path.GetFileName(path);
            Status("Saved " + path);
        }
    }
}
