/*
 * Runs the dialog where the user picks a field to insert or edit in a WriterArea: a category, a
 * type and a format. The category list joins the global field dictionary's categories with the
 * area's own, and picking one fills the type list from both dictionaries. Picking a type fills the
 * format list with each format and a sample of the text it yields, and the chosen format goes into
 * an editable text box. If the area has an editable field selected, the dialog opens on that
 * field's type and format; after OK, FieldItem gives the result.
 */
using SMath.Math.Symbolic;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace WriterManager
{
    public class FormField : Form
    {
        private WriterArea WA;

        private System.ComponentModel.IContainer components;
        private Button button1;
        private Button button2;
        private Panel pnlOptions;
        private ListBoxEx listBoxEx101;
        private ListBoxEx listBoxEx102;
        private Label label101;
        private TextBox textBox101;
        private Label label102;
        private ComboBox comboBox101;

        /// <summary>
        /// Must be read only while a type is selected; OK is enabled only then. The format is the
        /// text box's content, which may differ from the listed formats for customizable types.
        /// </summary>
        public FieldItem FieldItem
        {
            get { return new FieldItem((listBoxEx101.SelectedItem as FieldDictionaryEntry).Category, (listBoxEx101.SelectedItem as FieldDictionaryEntry).Type, textBox101.Text); }
        }

        public FormField(WriterArea region, string defaultCategory = "")
        {
            this.InitializeComponent();

            WA = region;

            // -

            var categories = new List<string>();
            categories.Add("----- all categories -----");
            categories.AddRange(GlobalEnvironment.FieldDictionary.GetCategories());
            foreach (var category in region.FieldDictionary.GetCategories())
                if (!categories.Contains(category)) categories.Add(category);
            categories.Sort();

            // Setting the data source raises SelectedIndexChanged, which fills the type list, and
            // that in turn fills the format list.
            comboBox101.DataSource = categories;

            // The default category is applied only when no field is selected, or when the selected
            // editable field already belongs to that category, so it never hides the type of the
            // field being edited.
            if (!string.IsNullOrEmpty(defaultCategory) && comboBox101.Items.Contains(defaultCategory))
                if (!WA.IsFieldSelected() || WA.IsFieldSelectedUpdatable() && (WA.Glyphs[WA.SelectionStart].Object as FieldItem).Category.Equals(defaultCategory))
                    comboBox101.SelectedItem = defaultCategory;

            if (WA.IsFieldSelected())
            {
                if (WA.IsFieldSelectedUpdatable())
                    listBoxEx101.SelectedValue = (WA.Glyphs[WA.SelectionStart].Object as FieldItem).ID;
                else
                    listBoxEx101.SelectedIndex = -1;
            }
            else
                textBox101.Text = listBoxEx102.SelectedValue as string;

            this.ActiveControl = listBoxEx101;
            button1.Enabled = listBoxEx101.SelectedIndex > -1;
        }

        private void PnlOptionsPaint(object sender, PaintEventArgs e)
        {
            using (Pen pen = new Pen(Color.FromArgb(255, 223, 223, 223)))
                e.Graphics.DrawLine(pen, 0, pnlOptions.Height - 1, pnlOptions.Width, pnlOptions.Height - 1);

            base.OnPaint(e);
        }

        private void ComboBox101SelectedIndexChanged(object sender, EventArgs e)
        {
            GetFieldTypes();
        }

        /// <summary>
        /// The global dictionary is tried first and the area's second; when neither offers formats
        /// for the type, the format controls are emptied and disabled.
        /// </summary>
        private void ListBox101SelectedIndexChanged(object sender, EventArgs e)
        {
            button1.Enabled = listBoxEx101.SelectedIndex > -1;
            if (!GetTypeFormats(GlobalEnvironment.FieldDictionary) && !GetTypeFormats(WA.FieldDictionary))
            {
                textBox101.Clear();
                textBox101.Enabled = false;
                listBoxEx102.DataSource = null;
                listBoxEx102.Enabled = false;
            }
            // When the chosen type is that of the field being edited, its saved format is restored
            // in place of the default one.
            if (WA.IsFieldSelected() && WA.IsFieldSelectedUpdatable() && listBoxEx101.SelectedValue as string == (WA.Glyphs[WA.SelectionStart].Object as FieldItem).ID)
            {
                listBoxEx102.SelectedValue = (WA.Glyphs[WA.SelectionStart].Object as FieldItem).Format;
                textBox101.Text = (WA.Glyphs[WA.SelectionStart].Object as FieldItem).Format;
            }
        }

        private void ListBox102SelectedIndexChanged(object sender, EventArgs e)
        {
            textBox101.Text = listBoxEx102.SelectedValue as string;
        }

        /// <summary>
        /// Fills the format list only when the selected entry has formats and the given dictionary
        /// holds its category/type pair. Each row keeps the format string as its value and displays
        /// the sample text that dictionary makes for it, "#" if it fails.
        /// </summary>
        private bool GetTypeFormats(FieldDictionary dictionary)
        {
            if (listBoxEx101.SelectedIndex < 0)
                return false;

            var fieldGroup = listBoxEx101.SelectedItem as FieldDictionaryEntry;
            if (fieldGroup.Formats.Length > 0 && dictionary.Exists(fieldGroup))
            {
                var formats = new List<KeyValuePair<string, string>>();
                for (int i = 0; i < fieldGroup.Formats.Length; i++)
                    formats.Add(new KeyValuePair<string, string>(fieldGroup.Formats[i], dictionary.GetValue(fieldGroup.Category, fieldGroup.Type, fieldGroup.Formats[i])));

                listBoxEx102.DataSource = formats;
                listBoxEx102.DisplayMember = "Value";
                listBoxEx102.ValueMember = "Key";
                textBox101.Enabled = true;
                // Non-customizable types keep the box read-only, so only listed formats can be
                // chosen.
                textBox101.ReadOnly = !fieldGroup.Customizable;
                listBoxEx102.Enabled = true;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gathers entries from both dictionaries in the chosen category, or all of them at index
        /// 0, then sorts by ID, so the list runs by type and then by category. A pair present in
        /// both dictionaries appears twice.
        /// </summary>
        private void GetFieldTypes()
        {
            var entries = new List<FieldDictionaryEntry>();

            IEnumerator<FieldDictionaryEntry> e = GlobalEnvironment.FieldDictionary.GetEnumerator();
            while (e.MoveNext())
            {
                if (comboBox101.SelectedIndex == 0 || e.Current.Category == (string)comboBox101.SelectedValue)
                    entries.Add(e.Current);
            }
            e = WA.FieldDictionary.GetEnumerator();
            while (e.MoveNext())
            {
                if (comboBox101.SelectedIndex == 0 || e.Current.Category == (string)comboBox101.SelectedValue)
                    entries.Add(e.Current);
            }

            entries.Sort();
            listBoxEx101.DataSource = entries;
            listBoxEx101.DisplayMember = "Type";
            listBoxEx101.ValueMember = "ID";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed dialog: a top panel holding the category combo and type list on the
        /// left and the format box and list on the right, with OK and Cancel beneath it closing the
        /// dialog with their DialogResult.
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new Button();
            this.button2 = new Button();
            this.pnlOptions = new Panel();
            this.comboBox101 = new ComboBox();
            this.listBoxEx101 = new ListBoxEx();
            this.listBoxEx102 = new ListBoxEx();
            this.label101 = new Label();
            this.textBox101 = new TextBox();
            this.label102 = new Label();
            this.pnlOptions.SuspendLayout();
            this.SuspendLayout();
            //
            // button1
            //
            this.button1.DialogResult = DialogResult.OK;
            this.button1.Enabled = false;
            this.button1.Location = new Point(353, 210);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.TabIndex = 4;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            //
            // button2
            //
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.Location = new Point(429, 210);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 23);
            this.button2.TabIndex = 5;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            //
            // pnlOptions
            //
            this.pnlOptions.BackColor = SystemColors.Window;
            this.pnlOptions.Controls.Add(this.comboBox101);
            this.pnlOptions.Controls.Add(this.listBoxEx101);
            this.pnlOptions.Controls.Add(this.listBoxEx102);
            this.pnlOptions.Controls.Add(this.label101);
            this.pnlOptions.Controls.Add(this.textBox101);
            this.pnlOptions.Controls.Add(this.label102);
            this.pnlOptions.Dock = DockStyle.Top;
            this.pnlOptions.Location = new Point(0, 0);
            this.pnlOptions.Name = "pnlOptions";
            this.pnlOptions.Size = new Size(511, 204);
            this.pnlOptions.TabIndex = 3;
            this.pnlOptions.Paint += new PaintEventHandler(this.PnlOptionsPaint);
            //
            // comboBox101
            //
            this.comboBox101.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox101.FormattingEnabled = true;
            this.comboBox101.Location = new Point(8, 30);
            this.comboBox101.Name = "comboBox101";
            this.comboBox101.Size = new Size(245, 21);
            this.comboBox101.TabIndex = 8;
            this.comboBox101.SelectedIndexChanged += new EventHandler(this.ComboBox101SelectedIndexChanged);
            //
            // listBoxEx101
            //
            this.listBoxEx101.FormattingEnabled = true;
            this.listBoxEx101.Location = new Point(8, 59);
            this.listBoxEx101.Name = "listBox101";
            this.listBoxEx101.Size = new Size(245, 134);
            this.listBoxEx101.TabIndex = 7;
            this.listBoxEx101.SelectedIndexChanged += new EventHandler(this.ListBox101SelectedIndexChanged);
            //
            // listBoxEx102
            //
            this.listBoxEx102.FormattingEnabled = true;
            this.listBoxEx102.Location = new Point(259, 59);
            this.listBoxEx102.Name = "listBox102";
            this.listBoxEx102.Size = new Size(245, 134);
            this.listBoxEx102.TabIndex = 6;
            this.listBoxEx102.SelectedIndexChanged += new EventHandler(this.ListBox102SelectedIndexChanged);
            //
            // label101
            //
            this.label101.Location = new Point(5, 5);
            this.label101.Name = "label101";
            this.label101.Size = new Size(100, 20);
            this.label101.TabIndex = 0;
            this.label101.Text = "Type";
            this.label101.TextAlign = ContentAlignment.MiddleLeft;
            //
            // textBox101
            //
            this.textBox101.Location = new Point(259, 30);
            this.textBox101.Name = "textBox101";
            this.textBox101.Size = new Size(245, 20);
            this.textBox101.TabIndex = 1;
            //
            // label102
            //
            this.label102.Location = new Point(256, 5);
            this.label102.Name = "label102";
            this.label102.Size = new Size(100, 20);
            this.label102.TabIndex = 0;
            this.label102.Text = "Format";
            this.label102.TextAlign = ContentAlignment.MiddleLeft;
            //
            // FormField
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(511, 239);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.pnlOptions);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormField";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Field";
            this.TopMost = true;
            this.pnlOptions.ResumeLayout(false);
            this.pnlOptions.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
