/*
 * Provides a scrolling side menu: a Panel hosting one vertically stacked ToolStrip whose buttons
 * act as a single-choice group. Checking a button, by click or by SelectMenuItem, unchecks the
 * others. A UserControl stored in the checked button's Tag is shown, enabled and focused, while
 * those of unchecked buttons are hidden and disabled. Added items get common styling and height,
 * and their widths track the panel's client width. The designer adds an Add Button verb, keeps
 * buttons in step with component removal and lets clicks reach buttons at design time.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms.Design;

namespace System.Windows.Forms{
    [DisplayName("Vertical Menu"), Description("Custom Toolstrip with ability to check one button at once and scroll items."), Designer(typeof (VerticalMenuDesigner)), ToolboxItem(true)]
    public class VerticalMenu : Panel{
        /// <summary>
        /// Public field: the designer adds and removes items through it, and every item added to
        /// its Items passes through MenuToolStrip_ItemAdded.
        /// </summary>
        public ToolStrip MenuToolStrip;

        public VerticalMenu(){
            //initialize control settings
            BorderStyle = BorderStyle.None;
            AutoScroll = true;
            AutoSize = false;
            ButtonsHeight = 30;

            //initialize basic toolstrip settings
            MenuToolStrip = new ToolStrip{
                                             Name = "toolStripMenu",
                                             Location = new Point(0, 0),
                                             Dock = DockStyle.Top,
                                             LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow,
                                             GripStyle = ToolStripGripStyle.Hidden,
                                             RenderMode = ToolStripRenderMode.Professional,
                                             ShowItemToolTips = false,
                                             Padding = new Padding(2, 1, 2, 0),
                                             BackColor = Color.White
                                         };
            // Subscribed before the first Items.Add, so the four demo buttons below are also
            // styled, sized and wired to button_Click.
            MenuToolStrip.ItemAdded += MenuToolStrip_ItemAdded;

            //add some buttons to demonstrate how the menu works
            MenuToolStrip.Items.Add(new ToolStripButton());
            MenuToolStrip.Items.Add(new ToolStripButton());
            MenuToolStrip.Items.Add(new ToolStripButton());
            MenuToolStrip.Items.Add(new ToolStripButton());
            MenuToolStrip.TabIndex = 0;
            MenuToolStrip.Renderer = new ToolstripRendererEx();
            Controls.Add(MenuToolStrip);
            // Changing the size triggers OnSizeChanged, so without a scrollbar the items become
            // 120 - 4 = 116 pixels wide.
            Size = new Size(120, 150);
            //present the buttons in design time as well
            if (DesignMode)
                Refresh();
        }

        private int _ButtonsHeight;

        [Category("Appearance"), Description("Gets or sets the height of the buttons.")]
        public int ButtonsHeight{
            get { return _ButtonsHeight; }
            set{
                // Applies the new height to every current item; items added later get it in
                // MenuToolStrip_ItemAdded.
                _ButtonsHeight = value;
                // The constructor sets the height before the toolstrip exists.
                if (MenuToolStrip != null)
                    foreach (ToolStripItem item in MenuToolStrip.Items)
                        item.Height = value;
            }
        }

        //when the user control is resized, the buttons will follow
        protected override void OnSizeChanged(EventArgs e){
            base.OnSizeChanged(e);
            UpdateItems();
        }

        /// <summary>
        /// Styles each new button as a left-aligned, image-then-text row and hooks it to the
        /// single-choice click handler; non-button items only get the height. An empty text is
        /// filled from the item count after the add, so the first demo button reads "Menu Item #1".
        /// </summary>
        private void MenuToolStrip_ItemAdded(object sender, ToolStripItemEventArgs e){
            if (e.Item is ToolStripButton){
                var button = e.Item as ToolStripButton;
                button.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                button.ImageScaling = ToolStripItemImageScaling.None;
                button.ImageAlign = ContentAlignment.MiddleLeft;
                button.TextImageRelation = TextImageRelation.ImageBeforeText;
                button.TextAlign = ContentAlignment.MiddleLeft;
                if (string.IsNullOrEmpty(e.Item.Text))
                    button.Text = "Menu Item #" + MenuToolStrip.Items.Count;
                button.Margin = new Padding(0, 1, 0, 0);
                // AutoSize off, so the Height set here and the Width set in UpdateItems are kept.
                button.AutoSize = false;
                button.Click += button_Click;
            }
            e.Item.Height = ButtonsHeight;
            UpdateItems();
        }

        private void UpdateItems(){
            // Subtracts the strip's 2-pixel left and right padding so items fit the panel's client
            // width.
            int width = ClientSize.Width - 4;
            for (int i = 0; i < MenuToolStrip.Items.Count; i++)
                MenuToolStrip.Items[i].Width = width;
        }

        /// <summary>
        /// Clicking the already checked button changes nothing. Otherwise every button is unchecked
        /// with its Tag control hidden and disabled, then only the clicked one is checked and its
        /// control enabled, shown and focused.
        /// </summary>
        private void button_Click(object sender, EventArgs e){
            if (!(sender is ToolStripButton) || ((ToolStripButton) sender).Checked)
                return;
            for (int i = 0; i < MenuToolStrip.Items.Count; i++)
                if (MenuToolStrip.Items[i] is ToolStripButton){
                    ((ToolStripButton) MenuToolStrip.Items[i]).Checked = false;
                    if (MenuToolStrip.Items[i].Tag is UserControl){
                        ((UserControl) MenuToolStrip.Items[i].Tag).Visible = false;
                        ((UserControl) MenuToolStrip.Items[i].Tag).Enabled = false;
                    }
                }
            ((ToolStripButton) sender).Checked = true;
            if (((ToolStripButton) sender).Tag is UserControl){
                ((UserControl) ((ToolStripButton) sender).Tag).Enabled = true;
                ((UserControl) ((ToolStripButton) sender).Tag).Visible = true;
                ((UserControl) ((ToolStripButton) sender).Tag).Focus();
            }
        }

        /// <summary>
        /// The index is clamped into range: with four items, -3 selects 0 and 10 selects 3. Unlike
        /// a click, it re-applies the state even when that button is already checked. If the item
        /// at that index is not a button, every button ends up unchecked.
        /// </summary>
        public void SelectMenuItem(int index){
            index = index < 0 ? 0 : index < MenuToolStrip.Items.Count ? index : MenuToolStrip.Items.Count - 1;
            for (int i = 0; i < MenuToolStrip.Items.Count; i++)
                if (MenuToolStrip.Items[i] is ToolStripButton){
                    if (i == index){
                        ((ToolStripButton) MenuToolStrip.Items[i]).Checked = true;
                        if (MenuToolStrip.Items[i].Tag is UserControl){
                            ((UserControl) MenuToolStrip.Items[i].Tag).Enabled = true;
                            ((UserControl) MenuToolStrip.Items[i].Tag).Visible = true;
                            ((UserControl) MenuToolStrip.Items[i].Tag).Focus();
                        }
                    } else{
                        ((ToolStripButton) MenuToolStrip.Items[i]).Checked = false;
                        if (MenuToolStrip.Items[i].Tag is UserControl){
                            ((UserControl) MenuToolStrip.Items[i].Tag).Visible = false;
                            ((UserControl) MenuToolStrip.Items[i].Tag).Enabled = false;
                        }
                    }
                }
        }
    }

    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    internal class VerticalMenuDesigner : ControlDesigner{
        private VerticalMenu MyControl;

        public override void Initialize(IComponent component){
            base.Initialize(component);
            // Keeps the control for the verb, removal and hit-test handlers; the two subscriptions
            // below are undone in Dispose.
            MyControl = (VerticalMenu) component;
            var selectionService = (ISelectionService) GetService(
                typeof (ISelectionService));
            var componentChangeService = (IComponentChangeService) GetService(
                typeof (IComponentChangeService));
            selectionService.SelectionChanged += OnSelectionChanged;
            componentChangeService.ComponentRemoving += OnComponentRemoving;
        }

        /// <summary>
        /// Reports the toolstrip items as belonging to the control, so the designer treats the
        /// buttons as part of it.
        /// </summary>
        public override Collections.ICollection AssociatedComponents{
            get { return MyControl.MenuToolStrip.Items; }
        }

        public override DesignerVerbCollection Verbs{
            get{
                return new DesignerVerbCollection{
                                                                            new DesignerVerb(
                                                                                "&Add Button", OnAddButton)
                                                                        };
            }
        }

        private void OnSelectionChanged(object sender, EventArgs e){
        }

        /// <summary>
        /// Creates the button through the designer host so it is sited like any designed component.
        /// The Items change sits in a transaction with changing and changed notifications, so it
        /// can be undone as one step.
        /// </summary>
        private void OnAddButton(object sender, EventArgs e){
            var host = (IDesignerHost) GetService(typeof (IDesignerHost));
            var change = (IComponentChangeService) GetService(
                typeof (IComponentChangeService));
            DesignerTransaction tx = host.CreateTransaction("Add Item");
            var button = (ToolStripButton) host.CreateComponent(typeof (ToolStripButton));
            change.OnComponentChanging(MyControl, null);
            MyControl.MenuToolStrip.Items.Add(button);
            change.OnComponentChanged(MyControl, null, null, null);
            tx.Commit();
        }

        /// <summary>
        /// A removed button is taken out of Items with change notifications. When the menu itself
        /// is removed, each item is removed and destroyed, walking backward so removals don't shift
        /// the indices still to visit.
        /// </summary>
        private void OnComponentRemoving(object sender, ComponentEventArgs e){
            var change = (IComponentChangeService) GetService(
                typeof (IComponentChangeService));
            var host = (IDesignerHost) GetService(typeof (IDesignerHost));
            if (e.Component is ToolStripButton){
                var button = (ToolStripButton) e.Component;
                if (MyControl.MenuToolStrip.Items.Contains(button)){
                    change.OnComponentChanging(MyControl, null);
                    MyControl.MenuToolStrip.Items.Remove(button);
                    change.OnComponentChanged(MyControl, null, null, null);
                }
            } else if (e.Component == MyControl){
                //we are getting deleted
                for (int i = MyControl.MenuToolStrip.Items.Count - 1; i >= 0; i--){
                    ToolStripItem item = MyControl.MenuToolStrip.Items[i];
                    change.OnComponentChanging(MyControl, null);
                    MyControl.MenuToolStrip.Items.Remove(item);
                    host.DestroyComponent(item);
                    change.OnComponentChanged(MyControl, null, null, null);
                }
            }
        }

        /// <summary>
        /// Returning true passes the mouse to the control at design time so a button can be
        /// clicked. This happens only while the menu has focus and the screen point, converted to
        /// client coordinates, falls inside an item's bounds.
        /// </summary>
        protected override bool GetHitTest(Drawing.Point point){
            if (!MyControl.Focused)
                return false;
            //iterate all buttons to see if they are being hit
            point = MyControl.PointToClient(point);
            foreach (ToolStripItem item in MyControl.MenuToolStrip.Items){
                Drawing.Rectangle rect = item.Bounds;
                if (rect.Contains(point))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up the two services again and detaches the handlers attached in Initialize before
        /// the base cleanup.
        /// </summary>
        protected override void Dispose(bool disposing){
            var selectionService = (ISelectionService) GetService(
                typeof (ISelectionService));
            var componentChangeService = (IComponentChangeService) GetService(
                typeof (IComponentChangeService));
            selectionService.SelectionChanged -= OnSelectionChanged;
            componentChangeService.ComponentRemoving -= OnComponentRemoving;
            base.Dispose(disposing);
        }
    }
}
