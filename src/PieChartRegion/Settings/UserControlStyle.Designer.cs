namespace PieChartRegion.Settings
{
    partial class UserControlStyle
    {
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserControlStyle));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.numericUpDownExBorder = new WriterManager.NumericUpDownEx();
            this.buttonReseed = new System.Windows.Forms.Button();
            this.numericUpDownExRimSize = new WriterManager.NumericUpDownEx();
            this.label5 = new System.Windows.Forms.Label();
            this.panelTheme = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.numericUpDownOpacity = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxFillColorStyle = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxTheme = new System.Windows.Forms.ComboBox();
            this.comboBoxBorderColorStyle = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBoxRegionBgType = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.buttonRegionBgColor = new System.Windows.Forms.Button();
            this.comboBoxRegionBorder = new System.Windows.Forms.ComboBox();
            this.toolTipHints = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExBorder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExRimSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownOpacity)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.numericUpDownExBorder);
            this.groupBox1.Controls.Add(this.buttonReseed);
            this.groupBox1.Controls.Add(this.numericUpDownExRimSize);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.panelTheme);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.numericUpDownOpacity);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.comboBoxFillColorStyle);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.comboBoxTheme);
            this.groupBox1.Controls.Add(this.comboBoxBorderColorStyle);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(354, 204);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Chart";
            // 
            // numericUpDownExBorder
            // 
            this.numericUpDownExBorder.Location = new System.Drawing.Point(204, 148);
            this.numericUpDownExBorder.Name = "numericUpDownExBorder";
            this.numericUpDownExBorder.Size = new System.Drawing.Size(56, 20);
            this.numericUpDownExBorder.TabIndex = 6;
            this.numericUpDownExBorder.Unit = "px";
            this.numericUpDownExBorder.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDownExBorder.ValueChanged += new System.EventHandler(this.numericUpDownExBorder_ValueChanged);
            // 
            // buttonReseed
            // 
            this.buttonReseed.CausesValidation = false;
            this.buttonReseed.Image = ((System.Drawing.Image)(resources.GetObject("buttonReseed.Image")));
            this.buttonReseed.Location = new System.Drawing.Point(174, 16);
            this.buttonReseed.Name = "buttonReseed";
            this.buttonReseed.Size = new System.Drawing.Size(27, 23);
            this.buttonReseed.TabIndex = 2;
            this.toolTipHints.SetToolTip(this.buttonReseed, "Reseed colors");
            this.buttonReseed.UseVisualStyleBackColor = true;
            this.buttonReseed.Click += new System.EventHandler(this.buttonReseed_Click);
            // 
            // numericUpDownExRimSize
            // 
            this.numericUpDownExRimSize.Location = new System.Drawing.Point(204, 174);
            this.numericUpDownExRimSize.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numericUpDownExRimSize.Name = "numericUpDownExRimSize";
            this.numericUpDownExRimSize.Size = new System.Drawing.Size(144, 20);
            this.numericUpDownExRimSize.TabIndex = 8;
            this.numericUpDownExRimSize.Unit = "%";
            this.numericUpDownExRimSize.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDownExRimSize.ValueChanged += new System.EventHandler(this.numericUpDownExRimSize_ValueChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(6, 173);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(158, 20);
            this.label5.TabIndex = 0;
            this.label5.Text = "Rim size";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelTheme
            // 
            this.panelTheme.Location = new System.Drawing.Point(202, 41);
            this.panelTheme.Name = "panelTheme";
            this.panelTheme.Size = new System.Drawing.Size(146, 52);
            this.panelTheme.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(6, 147);
            this.label4.Name = "label4";
            this.label4.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label4.Size = new System.Drawing.Size(158, 20);
            this.label4.TabIndex = 0;
            this.label4.Text = "Border";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericUpDownOpacity
            // 
            this.numericUpDownOpacity.Location = new System.Drawing.Point(204, 121);
            this.numericUpDownOpacity.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownOpacity.Name = "numericUpDownOpacity";
            this.numericUpDownOpacity.Size = new System.Drawing.Size(144, 20);
            this.numericUpDownOpacity.TabIndex = 5;
            this.numericUpDownOpacity.Value = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownOpacity.ValueChanged += new System.EventHandler(this.numericUpDownOpacity_ValueChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(6, 95);
            this.label2.Name = "label2";
            this.label2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label2.Size = new System.Drawing.Size(158, 20);
            this.label2.TabIndex = 0;
            this.label2.Text = "Fill type";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxFillColorStyle
            // 
            this.comboBoxFillColorStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFillColorStyle.FormattingEnabled = true;
            this.comboBoxFillColorStyle.Items.AddRange(new object[] {
            "Inherit color",
            "Black",
            "White"});
            this.comboBoxFillColorStyle.Location = new System.Drawing.Point(204, 95);
            this.comboBoxFillColorStyle.Name = "comboBoxFillColorStyle";
            this.comboBoxFillColorStyle.Size = new System.Drawing.Size(144, 21);
            this.comboBoxFillColorStyle.TabIndex = 4;
            this.comboBoxFillColorStyle.SelectedIndexChanged += new System.EventHandler(this.comboBoxFillColorStyle_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(6, 121);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(158, 20);
            this.label3.TabIndex = 0;
            this.label3.Text = "Fill opacity";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxTheme
            // 
            this.comboBoxTheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTheme.FormattingEnabled = true;
            this.comboBoxTheme.Location = new System.Drawing.Point(204, 17);
            this.comboBoxTheme.Name = "comboBoxTheme";
            this.comboBoxTheme.Size = new System.Drawing.Size(144, 21);
            this.comboBoxTheme.TabIndex = 1;
            this.comboBoxTheme.SelectedIndexChanged += new System.EventHandler(this.comboBoxTheme_SelectedIndexChanged);
            // 
            // comboBoxBorderColorStyle
            // 
            this.comboBoxBorderColorStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBorderColorStyle.FormattingEnabled = true;
            this.comboBoxBorderColorStyle.Items.AddRange(new object[] {
            "Inherit color",
            "Darker",
            "Brighter",
            "Black",
            "White"});
            this.comboBoxBorderColorStyle.Location = new System.Drawing.Point(264, 147);
            this.comboBoxBorderColorStyle.Name = "comboBoxBorderColorStyle";
            this.comboBoxBorderColorStyle.Size = new System.Drawing.Size(84, 21);
            this.comboBoxBorderColorStyle.TabIndex = 7;
            this.comboBoxBorderColorStyle.SelectedIndexChanged += new System.EventHandler(this.comboBoxBorderColorStyle_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 18);
            this.label1.Name = "label1";
            this.label1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label1.Size = new System.Drawing.Size(158, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Theme";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.comboBoxRegionBgType);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.buttonRegionBgColor);
            this.groupBox2.Controls.Add(this.comboBoxRegionBorder);
            this.groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.groupBox2.Location = new System.Drawing.Point(3, 213);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(354, 77);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Region";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(6, 18);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(158, 20);
            this.label6.TabIndex = 0;
            this.label6.Text = "Border";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxRegionBgType
            // 
            this.comboBoxRegionBgType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRegionBgType.Enabled = false;
            this.comboBoxRegionBgType.FormattingEnabled = true;
            this.comboBoxRegionBgType.Items.AddRange(new object[] {
            "Custom",
            "Transparent"});
            this.comboBoxRegionBgType.Location = new System.Drawing.Point(204, 44);
            this.comboBoxRegionBgType.Name = "comboBoxRegionBgType";
            this.comboBoxRegionBgType.Size = new System.Drawing.Size(84, 21);
            this.comboBoxRegionBgType.TabIndex = 2;
            this.comboBoxRegionBgType.Visible = false;
            this.comboBoxRegionBgType.SelectedIndexChanged += new System.EventHandler(this.comboBoxRegionBgType_SelectedIndexChanged);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(6, 44);
            this.label7.Name = "label7";
            this.label7.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label7.Size = new System.Drawing.Size(158, 20);
            this.label7.TabIndex = 0;
            this.label7.Text = "Background";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonRegionBgColor
            // 
            this.buttonRegionBgColor.BackColor = System.Drawing.Color.White;
            this.buttonRegionBgColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonRegionBgColor.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.buttonRegionBgColor.Location = new System.Drawing.Point(292, 44);
            this.buttonRegionBgColor.Name = "buttonRegionBgColor";
            this.buttonRegionBgColor.Size = new System.Drawing.Size(56, 21);
            this.buttonRegionBgColor.TabIndex = 3;
            this.buttonRegionBgColor.UseVisualStyleBackColor = false;
            this.buttonRegionBgColor.Click += new System.EventHandler(this.buttonRegionBgColor_Click);
            // 
            // comboBoxRegionBorder
            // 
            this.comboBoxRegionBorder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRegionBorder.FormattingEnabled = true;
            this.comboBoxRegionBorder.Items.AddRange(new object[] {
            "Show",
            "Hide"});
            this.comboBoxRegionBorder.Location = new System.Drawing.Point(204, 17);
            this.comboBoxRegionBorder.Name = "comboBoxRegionBorder";
            this.comboBoxRegionBorder.Size = new System.Drawing.Size(144, 21);
            this.comboBoxRegionBorder.TabIndex = 1;
            this.comboBoxRegionBorder.SelectedIndexChanged += new System.EventHandler(this.comboBoxRegionBorder_SelectedIndexChanged);
            // 
            // UserControlStyle
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Name = "UserControlStyle";
            this.Size = new System.Drawing.Size(360, 300);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExBorder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExRimSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownOpacity)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox comboBoxTheme;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxBorderColorStyle;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown numericUpDownOpacity;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBoxFillColorStyle;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox comboBoxRegionBgType;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button buttonRegionBgColor;
        private System.Windows.Forms.ComboBox comboBoxRegionBorder;
        private System.Windows.Forms.Panel panelTheme;
        private WriterManager.NumericUpDownEx numericUpDownExRimSize;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button buttonReseed;
        private System.Windows.Forms.ToolTip toolTipHints;
        private WriterManager.NumericUpDownEx numericUpDownExBorder;
    }
}
