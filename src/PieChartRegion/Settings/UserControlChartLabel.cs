/*
 * Settings panel that edits one ChartLabel live. The constructor copies the label's visibility,
 * horizontal position, colors, margin and padding into the controls. Each change handler writes
 * its value straight back to that same label and calls Invalidate on its Parent so the chart
 * repaints. Changes that alter the label's size also call Parent.UpdateSizes(false) before
 * Invalidate, so layout is recomputed before painting. Combo box indices are cast directly to enum
 * values, so the item order set in InitializeComponent must match the enum declaration order.
 */
using System;
using System.Windows.Forms;
using SMath.Controls;
using WriterManager;

namespace PieChartRegion.Settings
{
    public class UserControlChartLabel : UserControl
    {
        /// <summary>
        /// The label being edited; every handler writes into it and goes through its Parent, so it
        /// must be set before any handler runs.
        /// </summary>
        ChartLabel RegionPreview = null;
        System.ComponentModel.IContainer components;
        private GroupBox groupBox1;
        private ComboBox comboBoxBorderColor;
        private NumericUpDownEx numericUpDownExMargin;
        private NumericUpDownEx numericUpDownExPadding;
        private ComboBox comboBoxPosition;
        private Label label5;
        private Button buttonBorderColor;
        private ComboBox comboBoxBgColor;
        private Button buttonBgColor;
        private Label label6;
        private Label label4;
        private Label label1;
        private Label label2;
        private CheckBox checkBoxShow;
        private ToolTip toolTipHints;
        private ComboBox comboBoxTextColor;
        private Label label3;
        private Button buttonTextColor;

        public UserControlChartLabel(ChartLabel label)
        {
            InitializeComponent();

            // Assigned before the controls are filled below, because setting SelectedIndex,
            // Checked or Value can raise the change handlers, which dereference RegionPreview.
            this.RegionPreview = label;
            // Overrides the designer location of (6, 0), moving the checkbox 3 pixels higher
            // inside groupBox1.
            this.checkBoxShow.Location = new System.Drawing.Point(6, -3);

            checkBoxShow.Checked = label.Visible;
            // Only the horizontal bits are kept: TopRight (0x42) & Horizontal (0x70) gives Right
            // (0x40), so index 2 is selected. A value with no horizontal bit, or with several,
            // falls to Center.
            switch (label.Position & Positions.Horizontal)
            {
                case Positions.Left:
                    comboBoxPosition.SelectedIndex = 0;
                    break;
                case Positions.Center:
                    comboBoxPosition.SelectedIndex = 1;
                    break;
                case Positions.Right:
                    comboBoxPosition.SelectedIndex = 2;
                    break;
                default:
                    comboBoxPosition.SelectedIndex = 1;
                    break;
            }
            // Any type other than Canvas selects the Custom item.
            comboBoxBgColor.SelectedIndex = label.BackgroundColorType == BackColorTypes.Canvas ? 0 : 1;
            buttonBgColor.BackColor = label.BackgroundColor;
            // This cast assumes the items are ordered Auto, Custom, as in ForeColorTypes; the
            // border cast below assumes None, Auto, Custom.
            comboBoxTextColor.SelectedIndex = (int)label.TextColorType;
            buttonTextColor.BackColor = label.TextColor;
            comboBoxBorderColor.SelectedIndex = (int)label.BorderColorType;
            buttonBorderColor.BackColor = label.BorderColor;
            numericUpDownExMargin.Value = label.Margin;
            numericUpDownExPadding.Value = label.Padding;
        }

        /// <summary>
        /// Enables every control in groupBox1 to match the checkbox. checkBoxShow is itself in
        /// groupBox1, so it is re-enabled afterwards to stay clickable.
        /// </summary>
        void CheckBox1CheckedChanged(object sender, EventArgs e)
        {
            foreach(object obj in groupBox1.Controls)
                ((Control)obj).Enabled = checkBoxShow.Checked;
            checkBoxShow.Enabled = true;

            if(checkBoxShow.Checked)	toolTipHints.SetToolTip(checkBoxShow, "Hide");
            else						toolTipHints.SetToolTip(checkBoxShow, "Show");

            RegionPreview.Visible = checkBoxShow.Checked;
            // Showing or hiding the label changes the space it takes, so sizes are updated before
            // the repaint.
            RegionPreview.Parent.UpdateSizes(false);
            RegionPreview.Parent.Invalidate();
        }

        void ComboBoxPositionSelectedIndexChanged(object sender, EventArgs e)
        {
            // The item text, with spaces removed, is parsed case-insensitively into a horizontal
            // flag, and the label's current vertical bits are kept: "Left" with BottomCenter
            // (0x28) gives 0x10 | 0x08 = BottomLeft (0x18).
            RegionPreview.Position = (Positions)Enum.Parse(typeof(Positions), comboBoxPosition.SelectedItem.ToString().Replace(" ", ""), true) | (RegionPreview.Position & Positions.Vertical);
            RegionPreview.Parent.Invalidate();
        }

        void ComboBoxBgColorSelectedIndexChanged(object sender, EventArgs e)
        {
            RegionPreview.BackgroundColorType = (BackColorTypes)comboBoxBgColor.SelectedIndex;
            // The color button works only for Custom (index 1).
            buttonBgColor.Enabled = comboBoxBgColor.SelectedIndex == 1;
            RegionPreview.Parent.Invalidate();
        }

        void ButtonBgColorClick(object sender, EventArgs e)
        {
            // The dialog starts from the button's current color. On Cancel, neither the button nor
            // the label changes.
            var dialog = new ColorDialog();
            dialog.AllowFullOpen = true;    dialog.AnyColor = true;    dialog.SolidColorOnly = false;
            dialog.Color = buttonBgColor.BackColor;

            if(dialog.ShowDialog() == DialogResult.OK)
            {
                buttonBgColor.BackColor		= dialog.Color;
                RegionPreview.BackgroundColor	= dialog.Color;
                RegionPreview.Parent.Invalidate();
            }
        }

        void ComboBoxTextColorSelectedIndexChanged(object sender, EventArgs e)
        {
            RegionPreview.TextColorType = (ForeColorTypes)comboBoxTextColor.SelectedIndex;
            buttonTextColor.Enabled = comboBoxTextColor.SelectedIndex == 1;
            RegionPreview.Parent.Invalidate();
        }

        void ButtonTextColorClick(object sender, EventArgs e)
        {
            var dialog = new ColorDialog();
            dialog.AllowFullOpen = true;    dialog.AnyColor = true;    dialog.SolidColorOnly = false;
            dialog.Color = buttonTextColor.BackColor;

            if(dialog.ShowDialog() == DialogResult.OK)
            {
                buttonTextColor.BackColor = dialog.Color;
                RegionPreview.TextColor = dialog.Color;
                RegionPreview.Parent.Invalidate();
            }
        }

        void ComboBoxBorderColorSelectedIndexChanged(object sender, EventArgs e)
        {
            // Only Custom (index 2) enables the border color button.
            buttonBorderColor.Enabled = comboBoxBorderColor.SelectedIndex == 2;
            RegionPreview.BorderColorType = (BorderColorTypes)comboBoxBorderColor.SelectedIndex;
            RegionPreview.Parent.Invalidate();
        }

        void ButtonBorderColorClick(object sender, EventArgs e)
        {
            var dialog = new ColorDialog();
            dialog.AllowFullOpen = true;    dialog.AnyColor = true;    dialog.SolidColorOnly = false;
            dialog.Color = buttonBorderColor.BackColor;

            if(dialog.ShowDialog() == DialogResult.OK)
            {
                buttonBorderColor.BackColor = dialog.Color;
                RegionPreview.BorderColor = dialog.Color;
                RegionPreview.Parent.Invalidate();
            }
        }

        void NumericUpDownExMarginValueChanged(object sender, EventArgs e)
        {
            // The decimal value is truncated to int. CalculateSize runs first so the parent
            // re-lays out using the label's new size.
            RegionPreview.Margin = (int)numericUpDownExMargin.Value;
            RegionPreview.CalculateSize();
            RegionPreview.Parent.UpdateSizes(false);
            RegionPreview.Parent.Invalidate();
        }

        void NumericUpDownExPaddingValueChanged(object sender, EventArgs e)
        {

            // Follows the same order as margin: store the value, recalculate the label size,
            // update the parent layout, then repaint.
            RegionPreview.Padding = (int)numericUpDownExPadding.Value;
            RegionPreview.CalculateSize();
            RegionPreview.Parent.UpdateSizes(false);
            RegionPreview.Parent.Invalidate();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns toolTipHints, so this disposes it too.
            if(disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires the handlers. The order of the combo items sets the
        /// index-to-enum mapping used above.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxTextColor = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonTextColor = new System.Windows.Forms.Button();
            this.checkBoxShow = new System.Windows.Forms.CheckBox();
            this.comboBoxBorderColor = new System.Windows.Forms.ComboBox();
            this.numericUpDownExMargin = new WriterManager.NumericUpDownEx();
            this.numericUpDownExPadding = new WriterManager.NumericUpDownEx();
            this.comboBoxPosition = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.buttonBorderColor = new System.Windows.Forms.Button();
            this.comboBoxBgColor = new System.Windows.Forms.ComboBox();
            this.buttonBgColor = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.toolTipHints = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExMargin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExPadding)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.comboBoxTextColor);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.buttonTextColor);
            this.groupBox1.Controls.Add(this.checkBoxShow);
            this.groupBox1.Controls.Add(this.comboBoxBorderColor);
            this.groupBox1.Controls.Add(this.numericUpDownExMargin);
            this.groupBox1.Controls.Add(this.numericUpDownExPadding);
            this.groupBox1.Controls.Add(this.comboBoxPosition);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.buttonBorderColor);
            this.groupBox1.Controls.Add(this.comboBoxBgColor);
            this.groupBox1.Controls.Add(this.buttonBgColor);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(354, 180);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // comboBoxTextColor
            // 
            this.comboBoxTextColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTextColor.FormattingEnabled = true;
            this.comboBoxTextColor.Items.AddRange(new object[] {
            "Auto",
            "Custom"});
            this.comboBoxTextColor.Location = new System.Drawing.Point(204, 69);
            this.comboBoxTextColor.Name = "comboBoxTextColor";
            this.comboBoxTextColor.Size = new System.Drawing.Size(84, 21);
            this.comboBoxTextColor.TabIndex = 5;
            this.comboBoxTextColor.SelectedIndexChanged += new System.EventHandler(this.ComboBoxTextColorSelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(6, 70);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(158, 20);
            this.label3.TabIndex = 0;
            this.label3.Text = "Text color";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonTextColor
            // 
            this.buttonTextColor.BackColor = System.Drawing.Color.White;
            this.buttonTextColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonTextColor.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.buttonTextColor.Location = new System.Drawing.Point(292, 69);
            this.buttonTextColor.Name = "buttonTextColor";
            this.buttonTextColor.Size = new System.Drawing.Size(56, 21);
            this.buttonTextColor.TabIndex = 5;
            this.buttonTextColor.UseVisualStyleBackColor = false;
            this.buttonTextColor.Click += new System.EventHandler(this.ButtonTextColorClick);
            // 
            // checkBoxShow
            // 
            this.checkBoxShow.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxShow.Checked = true;
            this.checkBoxShow.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxShow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBoxShow.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.checkBoxShow.Location = new System.Drawing.Point(6, 0);
            this.checkBoxShow.Name = "checkBoxShow";
            this.checkBoxShow.Size = new System.Drawing.Size(24, 20);
            this.checkBoxShow.TabIndex = 1;
            this.toolTipHints.SetToolTip(this.checkBoxShow, "Hide");
            this.checkBoxShow.UseVisualStyleBackColor = true;
            this.checkBoxShow.CheckedChanged += new System.EventHandler(this.CheckBox1CheckedChanged);
            // 
            // comboBoxBorderColor
            // 
            this.comboBoxBorderColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBorderColor.FormattingEnabled = true;
            this.comboBoxBorderColor.Items.AddRange(new object[] {
            "None",
            "Auto",
            "Custom"});
            this.comboBoxBorderColor.Location = new System.Drawing.Point(204, 95);
            this.comboBoxBorderColor.Name = "comboBoxBorderColor";
            this.comboBoxBorderColor.Size = new System.Drawing.Size(84, 21);
            this.comboBoxBorderColor.TabIndex = 7;
            this.comboBoxBorderColor.SelectedIndexChanged += new System.EventHandler(this.ComboBoxBorderColorSelectedIndexChanged);
            // 
            // numericUpDownExMargin
            // 
            this.numericUpDownExMargin.Location = new System.Drawing.Point(204, 122);
            this.numericUpDownExMargin.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numericUpDownExMargin.Name = "numericUpDownExMargin";
            this.numericUpDownExMargin.Size = new System.Drawing.Size(144, 20);
            this.numericUpDownExMargin.TabIndex = 9;
            this.numericUpDownExMargin.Unit = "px";
            this.numericUpDownExMargin.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numericUpDownExMargin.ValueChanged += new System.EventHandler(this.NumericUpDownExMarginValueChanged);
            // 
            // numericUpDownExPadding
            // 
            this.numericUpDownExPadding.Location = new System.Drawing.Point(204, 148);
            this.numericUpDownExPadding.Name = "numericUpDownExPadding";
            this.numericUpDownExPadding.Size = new System.Drawing.Size(144, 20);
            this.numericUpDownExPadding.TabIndex = 10;
            this.numericUpDownExPadding.Unit = "px";
            this.numericUpDownExPadding.ValueChanged += new System.EventHandler(this.NumericUpDownExPaddingValueChanged);
            // 
            // comboBoxPosition
            // 
            this.comboBoxPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPosition.FormattingEnabled = true;
            this.comboBoxPosition.Items.AddRange(new object[] {
            "Left",
            "Center",
            "Right"});
            this.comboBoxPosition.Location = new System.Drawing.Point(204, 17);
            this.comboBoxPosition.Name = "comboBoxPosition";
            this.comboBoxPosition.Size = new System.Drawing.Size(144, 21);
            this.comboBoxPosition.TabIndex = 2;
            this.comboBoxPosition.SelectedIndexChanged += new System.EventHandler(this.ComboBoxPositionSelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(6, 122);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(158, 20);
            this.label5.TabIndex = 0;
            this.label5.Text = "Margin";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonBorderColor
            // 
            this.buttonBorderColor.BackColor = System.Drawing.Color.Black;
            this.buttonBorderColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonBorderColor.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.buttonBorderColor.Location = new System.Drawing.Point(292, 95);
            this.buttonBorderColor.Name = "buttonBorderColor";
            this.buttonBorderColor.Size = new System.Drawing.Size(56, 21);
            this.buttonBorderColor.TabIndex = 8;
            this.buttonBorderColor.UseVisualStyleBackColor = false;
            this.buttonBorderColor.Click += new System.EventHandler(this.ButtonBorderColorClick);
            // 
            // comboBoxBgColor
            // 
            this.comboBoxBgColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBgColor.FormattingEnabled = true;
            this.comboBoxBgColor.Items.AddRange(new object[] {
            "Canvas",
            "Custom"});
            this.comboBoxBgColor.Location = new System.Drawing.Point(204, 43);
            this.comboBoxBgColor.Name = "comboBoxBgColor";
            this.comboBoxBgColor.Size = new System.Drawing.Size(84, 21);
            this.comboBoxBgColor.TabIndex = 3;
            this.comboBoxBgColor.SelectedIndexChanged += new System.EventHandler(this.ComboBoxBgColorSelectedIndexChanged);
            // 
            // buttonBgColor
            // 
            this.buttonBgColor.BackColor = System.Drawing.Color.White;
            this.buttonBgColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonBgColor.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.buttonBgColor.Location = new System.Drawing.Point(292, 43);
            this.buttonBgColor.Name = "buttonBgColor";
            this.buttonBgColor.Size = new System.Drawing.Size(56, 21);
            this.buttonBgColor.TabIndex = 4;
            this.buttonBgColor.UseVisualStyleBackColor = false;
            this.buttonBgColor.Click += new System.EventHandler(this.ButtonBgColorClick);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(6, 148);
            this.label6.Name = "label6";
            this.label6.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label6.Size = new System.Drawing.Size(158, 20);
            this.label6.TabIndex = 0;
            this.label6.Text = "Padding";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(6, 96);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(158, 20);
            this.label4.TabIndex = 0;
            this.label4.Text = "Border color";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(158, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Position";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(6, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(158, 20);
            this.label2.TabIndex = 0;
            this.label2.Text = "Background color";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // UserControlChartLabel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "UserControlChartLabel";
            this.Size = new System.Drawing.Size(360, 300);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExMargin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExPadding)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
