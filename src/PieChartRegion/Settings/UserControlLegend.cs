/*
 * Provides a settings panel that edits one chart legend in place and shows each change on the
 * chart straight away. The constructor copies the legend's current values into the controls. Each
 * event handler then writes one control's value back to the legend and asks the legend's parent
 * chart to repaint. Changes that alter the legend's size (visibility, position, margin, padding,
 * symbol size, split) also make the layout be recomputed before the repaint. Colour and
 * symbol-shape changes only trigger a repaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WriterManager;

namespace PieChartRegion.Settings
{
    /// <summary>
    /// Defines Legend properties for a Pie Chart
    /// </summary>
    public class UserControlLegend : UserControl
    {
        /// <summary>
        /// The legend being edited. Its Parent is the chart that every handler lays out again and
        /// repaints.
        /// </summary>
        ChartLegend RegionPreview;
        NumericUpDownEx numericUpDownExMargin;
        NumericUpDownEx numericUpDownExPadding;
        ComboBox comboBoxPosition;
        CheckBox checkBoxShow;
        Button buttonTextColor;
        ComboBox comboBoxBgColor;
        ComboBox comboBoxTextColor;
        Button buttonBorderColor;
        Button buttonBgColor;
        GroupBox groupBox1;
        Label label5;
        Label label6;
        Label label4;
        Label label3;
        Label label1;
        Label label2;
        ComboBox comboBoxBorderColor;
        NumericUpDownEx numericUpDownExSplit;
        Label label8;
        NumericUpDownEx numericUpDownExSymbol;
        Label label7;
        ComboBox comboBoxSymbol;
        ToolTip toolTipHints;

        /// <summary>
        /// Creates the panel for the given legend
        /// </summary>
        /// <param name="legend">The legend to edit</param>
        public UserControlLegend(ChartLegend legend)
        {
            InitializeComponent();
            // This must be assigned before any control value is set below, because those
            // assignments can raise the wired-up change events, whose handlers dereference
            // RegionPreview.
            this.RegionPreview = legend;
            // Overrides the designer location (6, 0), lifting the check box three pixels.
            this.checkBoxShow.Location = new Point(6, -3);
            this.checkBoxShow.Checked = legend.Visible;
            // Maps the enum to the combo item order (Top Left = 0 … Bottom Right = 7). Any value
            // not listed, such as a middle-centre position, selects index 2, Top Right.
            switch (legend.Position)
            {
                case Positions.TopLeft:
                    this.comboBoxPosition.SelectedIndex = 0;
                    break;
                case Positions.TopCenter:
                    this.comboBoxPosition.SelectedIndex = 1;
                    break;
                case Positions.TopRight:
                    this.comboBoxPosition.SelectedIndex = 2;
                    break;
                case Positions.MiddleLeft:
                    this.comboBoxPosition.SelectedIndex = 3;
                    break;
                case Positions.MiddleRight:
                    this.comboBoxPosition.SelectedIndex = 4;
                    break;
                case Positions.BottomLeft:
                    this.comboBoxPosition.SelectedIndex = 5;
                    break;
                case Positions.BottomCenter:
                    this.comboBoxPosition.SelectedIndex = 6;
                    break;
                case Positions.BottomRight:
                    this.comboBoxPosition.SelectedIndex = 7;
                    break;
                default:
                    this.comboBoxPosition.SelectedIndex = 2;
                    break;
            }

            // The combo index is the enum's integer value, so item order must follow the enum
            // values: Canvas = 0, Custom = 1.
            this.comboBoxBgColor.SelectedIndex = (Int32)legend.BackgroundColorType;
            this.buttonBgColor.BackColor = legend.BackgroundColor;

            this.comboBoxTextColor.SelectedIndex = (Int32)legend.TextColorType;
            this.buttonTextColor.BackColor = legend.TextColor;

            // Border items are None = 0, Auto = 1, Custom = 2, so Custom sits at index 2 here
            // rather than 1.
            this.comboBoxBorderColor.SelectedIndex = (Int32)legend.BorderColorType;
            this.buttonBorderColor.BackColor = legend.BorderColor;

            // Margin, padding and symbol size have designer minimums of 2, 1 and 3 px.
            this.numericUpDownExMargin.Value = legend.Margin;
            this.numericUpDownExPadding.Value = legend.Padding;

            this.numericUpDownExSymbol.Value = legend.SymbolSize;

            this.comboBoxSymbol.SelectedIndex = (Int32)this.RegionPreview.SymbolShape;

            this.numericUpDownExSplit.Value = legend.SplitEvery;
            // The limit is the series count when there are several series, otherwise the slice
            // count of the only series. For example, 3 series gives 3, and 1 series with 5 slices
            // gives 5. A chart without series gives 0.
            this.numericUpDownExSplit.Maximum = this.RegionPreview.Parent.PieSeries.Count != 1 ? this.RegionPreview.Parent.PieSeries.Count : this.RegionPreview.Parent.PieSeries[0].PieSlices.Count;
        }


        /// <summary>
        /// Enables or disables the whole panel to match legend visibility (a colour button only in
        /// Custom mode), then relays out the chart, since showing or hiding the legend changes the
        /// space left for the pie.
        /// </summary>
        void CheckBoxShowCheckedChanged(object sender, EventArgs e)
        {
            // groupBox1 also contains checkBoxShow, so this loop disables the check box too when
            // it is unchecked.
            foreach (Control ctrl in groupBox1.Controls)
            {
                ctrl.Enabled = checkBoxShow.Checked;
            }

            // Re-enables the check box so the user can turn the legend back on.
            checkBoxShow.Enabled = true;
            // The &= keeps a colour button disabled when the whole panel is off. When the panel is
            // on, it enables the button only while its combo is on Custom (index 1, or 2 for the
            // border).
            this.buttonBgColor.Enabled &= this.comboBoxBgColor.SelectedIndex == 1;
            this.buttonTextColor.Enabled &= this.comboBoxTextColor.SelectedIndex == 1;
            this.buttonBorderColor.Enabled &= this.comboBoxBorderColor.SelectedIndex == 2;

            // The tooltip names the action a click will take, not the current state.
            if (checkBoxShow.Checked)
            {
                this.toolTipHints.SetToolTip(this.checkBoxShow, "Hide");
            }
            else
            {
                this.toolTipHints.SetToolTip(this.checkBoxShow, "Show");
            }

            this.RegionPreview.Visible = checkBoxShow.Checked;
            // The layout is recomputed before Invalidate so the repaint uses the new space around
            // the pie.
            this.RegionPreview.Parent.UpdateSizes(false);
            this.RegionPreview.Parent.Invalidate();
        }


        void ComboBoxPositionSelectedIndexChanged(object sender, EventArgs e)
        {
            // Builds the enum name from the item text by removing spaces, ignoring case. For
            // example, "Bottom Center" becomes "BottomCenter" and parses to
            // Positions.BottomCenter. Item texts must therefore match the enum names.
            this.RegionPreview.Position = (Positions)Enum.Parse(typeof(Positions), this.comboBoxPosition.SelectedItem.ToString().Replace(" ", ""), true);
            this.RegionPreview.Parent.UpdateSizes(false);
            this.RegionPreview.Parent.Invalidate();
        }


        void ComboBoxBgColorSelectedIndexChanged(object sender, EventArgs e)
        {
            // A colour change leaves sizes unchanged, so this only repaints without a layout pass.
            this.RegionPreview.BackgroundColorType = (BackColorTypes)this.comboBoxBgColor.SelectedIndex;
            // The swatch button is usable only for Custom (index 1). Canvas leaves it disabled.
            this.buttonBgColor.Enabled = this.comboBoxBgColor.SelectedIndex == 1;
            this.RegionPreview.Parent.Invalidate();
        }

        void ButtonBgColorClick(object sender, EventArgs e)
        {
            // The button's BackColor serves as both the visible swatch and the dialog's starting
            // colour.
            ColorDialog d = new ColorDialog();
            d.AllowFullOpen = true;
            d.AnyColor = true;
            d.SolidColorOnly = false;
            d.Color = this.buttonBgColor.BackColor;

            // On Cancel, neither the button nor the legend changes.
            if (d.ShowDialog() == DialogResult.OK)
            {
                this.buttonBgColor.BackColor = d.Color;
                this.RegionPreview.BackgroundColor = d.Color;
                this.RegionPreview.Parent.Invalidate();
            }
        }


        void ComboBoxTextColorSelectedIndexChanged(object sender, EventArgs e)
        {
            // Text items are Auto = 0 and Custom = 1. The cast relies on that order.
            this.RegionPreview.TextColorType = (ForeColorTypes)this.comboBoxTextColor.SelectedIndex;
            this.buttonTextColor.Enabled = this.comboBoxTextColor.SelectedIndex == 1;
            this.RegionPreview.Parent.Invalidate();
        }

        void ButtonTextColorClick(object sender, EventArgs e)
        {
            // Same dialog flow as the background colour, applied to the text colour.
            ColorDialog d = new ColorDialog();
            d.AllowFullOpen = true;
            d.AnyColor = true;
            d.SolidColorOnly = false;
            d.Color = this.buttonTextColor.BackColor;

            if (d.ShowDialog() == DialogResult.OK)
            {
                this.buttonTextColor.BackColor = d.Color;
                this.RegionPreview.TextColor = d.Color;
                this.RegionPreview.Parent.Invalidate();
            }
        }


        void ComboBoxBorderColorSelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 2 is Custom, the only border mode that uses the picked colour.
            this.buttonBorderColor.Enabled = this.comboBoxBorderColor.SelectedIndex == 2;
            this.RegionPreview.BorderColorType = (BorderColorTypes)this.comboBoxBorderColor.SelectedIndex;
            this.RegionPreview.Parent.Invalidate();
        }

        void ButtonBorderColorClick(object sender, EventArgs e)
        {
            // Same dialog flow as the background colour, applied to the border colour.
            ColorDialog d = new ColorDialog();
            d.AllowFullOpen = true;
            d.AnyColor = true;
            d.SolidColorOnly = false;
            d.Color = this.buttonBorderColor.BackColor;

            if (d.ShowDialog() == DialogResult.OK)
            {
                this.buttonBorderColor.BackColor = d.Color;
                this.RegionPreview.BorderColor = d.Color;
                this.RegionPreview.Parent.Invalidate();
            }
        }


        void NumericUpDownExMarginValueChanged(object sender, EventArgs e)
        {
            // The legend's own sizes are recomputed first, then the chart lays out around them,
            // then it repaints.
            this.RegionPreview.Margin = (Int32)this.numericUpDownExMargin.Value;
            this.RegionPreview.UpdateGlobalSizes();
            this.RegionPreview.Parent.UpdateSizes(false);
            this.RegionPreview.Parent.Invalidate();
        }


        void NumericUpDownExPaddingValueChanged(object sender, EventArgs e)
        {
            // Padding follows the same three-step refresh as margin.
            this.RegionPreview.Padding = (Int32)this.numericUpDownExPadding.Value;
            this.RegionPreview.UpdateGlobalSizes();
            this.RegionPreview.Parent.UpdateSizes(false);
            this.RegionPreview.Parent.Invalidate();
        }


        void NumericUpDownExSymbolValueChanged(object sender, EventArgs e)
        {
            // Symbol size changes the legend's size, so it needs the full refresh, not just a
            // repaint.
            this.RegionPreview.SymbolSize = (Int32)this.numericUpDownExSymbol.Value;
            this.RegionPreview.UpdateGlobalSizes();
            this.RegionPreview.Parent.UpdateSizes(false);
            this.RegionPreview.Parent.Invalidate();
        }


        void ComboBoxSymbolSelectedIndexChanged(object sender, EventArgs e)
        {
            // Shape items are Circle = 0 and Square = 1. A shape change only repaints.
            this.RegionPreview.SymbolShape = (ChartLegend.SymbolShapes)this.comboBoxSymbol.SelectedIndex;
            this.RegionPreview.Parent.Invalidate();
        }


        void NumericUpDownExSplitValueChanged(object sender, EventArgs e)
        {
            // Per the tooltip, 0 means the legend is not split. The upper limit is set in the
            // constructor.
            this.RegionPreview.SplitEvery = (Int32)numericUpDownExSplit.Value;
            this.RegionPreview.UpdateGlobalSizes();
            this.RegionPreview.Parent.UpdateSizes(false);
            this.RegionPreview.Parent.Invalidate();
        }

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds toolTipHints. The base call disposes the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.numericUpDownExMargin = new WriterManager.NumericUpDownEx();
            this.numericUpDownExPadding = new WriterManager.NumericUpDownEx();
            this.comboBoxPosition = new System.Windows.Forms.ComboBox();
            this.buttonTextColor = new System.Windows.Forms.Button();
            this.comboBoxBgColor = new System.Windows.Forms.ComboBox();
            this.comboBoxTextColor = new System.Windows.Forms.ComboBox();
            this.buttonBorderColor = new System.Windows.Forms.Button();
            this.buttonBgColor = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxSymbol = new System.Windows.Forms.ComboBox();
            this.checkBoxShow = new System.Windows.Forms.CheckBox();
            this.numericUpDownExSplit = new WriterManager.NumericUpDownEx();
            this.label8 = new System.Windows.Forms.Label();
            this.numericUpDownExSymbol = new WriterManager.NumericUpDownEx();
            this.label7 = new System.Windows.Forms.Label();
            this.comboBoxBorderColor = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.toolTipHints = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExMargin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExPadding)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExSplit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExSymbol)).BeginInit();
            this.SuspendLayout();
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
            this.numericUpDownExPadding.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownExPadding.Name = "numericUpDownExPadding";
            this.numericUpDownExPadding.Size = new System.Drawing.Size(144, 20);
            this.numericUpDownExPadding.TabIndex = 10;
            this.numericUpDownExPadding.Unit = "px";
            this.numericUpDownExPadding.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownExPadding.ValueChanged += new System.EventHandler(this.NumericUpDownExPaddingValueChanged);
            // 
            // comboBoxPosition
            // 
            this.comboBoxPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPosition.FormattingEnabled = true;
            this.comboBoxPosition.Items.AddRange(new object[] {
            "Top Left",
            "Top Center",
            "Top Right",
            "Middle Left",
            "Middle Right",
            "Bottom Left",
            "Bottom Center",
            "Bottom Right"});
            this.comboBoxPosition.Location = new System.Drawing.Point(204, 17);
            this.comboBoxPosition.Name = "comboBoxPosition";
            this.comboBoxPosition.Size = new System.Drawing.Size(144, 21);
            this.comboBoxPosition.TabIndex = 2;
            this.comboBoxPosition.SelectedIndexChanged += new System.EventHandler(this.ComboBoxPositionSelectedIndexChanged);
            // 
            // buttonTextColor
            // 
            this.buttonTextColor.BackColor = System.Drawing.Color.White;
            this.buttonTextColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonTextColor.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.buttonTextColor.Location = new System.Drawing.Point(292, 69);
            this.buttonTextColor.Name = "buttonTextColor";
            this.buttonTextColor.Size = new System.Drawing.Size(56, 21);
            this.buttonTextColor.TabIndex = 6;
            this.buttonTextColor.UseVisualStyleBackColor = false;
            this.buttonTextColor.Click += new System.EventHandler(this.ButtonTextColorClick);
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
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.comboBoxSymbol);
            this.groupBox1.Controls.Add(this.checkBoxShow);
            this.groupBox1.Controls.Add(this.numericUpDownExSplit);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.numericUpDownExSymbol);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.comboBoxBorderColor);
            this.groupBox1.Controls.Add(this.comboBoxTextColor);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.numericUpDownExMargin);
            this.groupBox1.Controls.Add(this.buttonTextColor);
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
            this.groupBox1.Size = new System.Drawing.Size(354, 232);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // comboBoxSymbol
            // 
            this.comboBoxSymbol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSymbol.FormattingEnabled = true;
            this.comboBoxSymbol.Items.AddRange(new object[] {
            "Circle",
            "Square"});
            this.comboBoxSymbol.Location = new System.Drawing.Point(264, 173);
            this.comboBoxSymbol.Name = "comboBoxSymbol";
            this.comboBoxSymbol.Size = new System.Drawing.Size(84, 21);
            this.comboBoxSymbol.TabIndex = 12;
            this.comboBoxSymbol.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSymbolSelectedIndexChanged);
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
            this.checkBoxShow.CheckedChanged += new System.EventHandler(this.CheckBoxShowCheckedChanged);
            // 
            // numericUpDownExSplit
            // 
            this.numericUpDownExSplit.Location = new System.Drawing.Point(204, 200);
            this.numericUpDownExSplit.Name = "numericUpDownExSplit";
            this.numericUpDownExSplit.Size = new System.Drawing.Size(144, 20);
            this.numericUpDownExSplit.TabIndex = 13;
            this.toolTipHints.SetToolTip(this.numericUpDownExSplit, "0: don\'t split");
            this.numericUpDownExSplit.Unit = "";
            this.numericUpDownExSplit.ValueChanged += new System.EventHandler(this.NumericUpDownExSplitValueChanged);
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(6, 200);
            this.label8.Name = "label8";
            this.label8.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label8.Size = new System.Drawing.Size(158, 20);
            this.label8.TabIndex = 0;
            this.label8.Text = "Split every";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericUpDownExSymbol
            // 
            this.numericUpDownExSymbol.Location = new System.Drawing.Point(204, 174);
            this.numericUpDownExSymbol.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.numericUpDownExSymbol.Name = "numericUpDownExSymbol";
            this.numericUpDownExSymbol.Size = new System.Drawing.Size(56, 20);
            this.numericUpDownExSymbol.TabIndex = 11;
            this.numericUpDownExSymbol.Unit = "px";
            this.numericUpDownExSymbol.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.numericUpDownExSymbol.ValueChanged += new System.EventHandler(this.NumericUpDownExSymbolValueChanged);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(6, 174);
            this.label7.Name = "label7";
            this.label7.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label7.Size = new System.Drawing.Size(158, 20);
            this.label7.TabIndex = 0;
            this.label7.Text = "Symbol";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(6, 70);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(158, 20);
            this.label3.TabIndex = 0;
            this.label3.Text = "Text color";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
            // UserControlLegend
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "UserControlLegend";
            this.Size = new System.Drawing.Size(360, 300);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExMargin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExPadding)).EndInit();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExSplit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExSymbol)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
