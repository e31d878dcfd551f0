/*
 * Builds a settings dialog that lists chart editing pages in a left-hand menu and stacks the pages
 * themselves in a right-hand panel. The constructor clears the menu, then adds each page and its
 * menu button in order, and finally selects the first item. The OK and Cancel buttons only set
 * DialogResult, and Cancel is also the form's CancelButton, so Escape closes the dialog the same
 * way.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PieChartRegion.Settings
{
    /// <summary>
    /// Settings dialog of a chart: a vertical menu on the left, one page per item on the right.
    /// The pages write to the chart at once; the caller records a history step on OK and applies
    /// its snapshot on Cancel.
    /// </summary>
    public class FormSettings : Form
    {
        VerticalMenu verticalMenu;
        Panel panelPages;
        Button buttonOK;
        Button buttonCancel;

        public FormSettings(PieChartCanvas canvas)
        {
            InitializeComponent();

            // The menu creates four demo buttons; the indexes below are those SelectTab receives
            // (the separator counts as index 2).
            this.verticalMenu.MenuToolStrip.Items.Clear();
            AddPage("Style", new UserControlStyle(canvas));
            AddPage("Thresholds", new UserControlThresholds(canvas));
            // Because of this separator, Legend gets index 3 and Outer labels index 8.
            this.verticalMenu.MenuToolStrip.Items.Add(new ToolStripSeparator());
            AddPage("Legend", new UserControlLegend(canvas.ChartLegend));
            // Title and Subtitle reuse one page type for different chart parts, and the two data
            // label pages below do the same.
            AddPage("Title", new UserControlChartLabel(canvas.ChartHeader));
            AddPage("Subtitle", new UserControlChartLabel(canvas.ChartFooter));
            AddPage("Inner labels", new UserControlDataLabel(canvas.InnerLabels));
            AddPage("Outer labels", new UserControlDataLabel(canvas.OuterLabels));

            SelectTab(0);
        }

        void AddPage(string text, UserControl page)
        {
            // Every page sits at the panel's origin, so the pages overlap.
            page.Location = new Point(0, 0);
            page.Visible = false;
            page.Enabled = false;
            this.panelPages.Controls.Add(page);
            // The button's Tag is the only link between a menu item and its page.
            this.verticalMenu.MenuToolStrip.Items.Add(new ToolStripButton(text) { Tag = page });
        }

        /// <summary>
        /// Shows the page of the menu item at index; separators count as items.
        /// </summary>
        public void SelectTab(int index)
        {
            this.verticalMenu.SelectMenuItem(index);
        }

        void InitializeComponent()
        {
            this.verticalMenu = new VerticalMenu();
            this.panelPages = new Panel();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            //
            // verticalMenu
            //
            this.verticalMenu.Location = new Point(6, 6);
            this.verticalMenu.Name = "verticalMenu";
            this.verticalMenu.Size = new Size(120, 300);
            this.verticalMenu.TabIndex = 0;
            //
            // panelPages
            //
            this.panelPages.Location = new Point(132, 6);
            this.panelPages.Name = "panelPages";
            this.panelPages.Size = new Size(360, 300);
            this.panelPages.TabIndex = 1;
            //
            // buttonOK
            //
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(336, 312);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            //
            // buttonCancel
            //
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(417, 312);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            //
            // FormSettings
            //
            this.CancelButton = this.buttonCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(498, 341);
            this.Controls.Add(this.verticalMenu);
            this.Controls.Add(this.panelPages);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSettings";
            this.ShowInTaskbar = false;
            this.Text = "Settings";
            this.ResumeLayout(false);
        }
    }
}
