using PieChartRegion.Settings;

namespace PieChartRegion.Settings {
    partial class UserControlThresholds {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.numericUpDownExThresholdData = new WriterManager.NumericUpDownEx();
            this.numericUpDownExOffset = new WriterManager.NumericUpDownEx();
            this.label5 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.comboBoxThresholdData = new System.Windows.Forms.ComboBox();
            this.buttonColor = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.numericUpDownExThresholdLabels = new WriterManager.NumericUpDownEx();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxThresholdLabels = new System.Windows.Forms.ComboBox();
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExThresholdData)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExOffset)).BeginInit();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExThresholdLabels)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.numericUpDownExThresholdData);
            this.groupBox5.Controls.Add(this.numericUpDownExOffset);
            this.groupBox5.Controls.Add(this.label5);
            this.groupBox5.Controls.Add(this.label10);
            this.groupBox5.Controls.Add(this.label9);
            this.groupBox5.Controls.Add(this.comboBoxThresholdData);
            this.groupBox5.Controls.Add(this.buttonColor);
            this.groupBox5.Location = new System.Drawing.Point(3, 3);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(354, 102);
            this.groupBox5.TabIndex = 0;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Data";
            // 
            // numericUpDownExThresholdData
            // 
            this.numericUpDownExThresholdData.Location = new System.Drawing.Point(204, 18);
            this.numericUpDownExThresholdData.Name = "numericUpDownExThresholdData";
            this.numericUpDownExThresholdData.Size = new System.Drawing.Size(56, 20);
            this.numericUpDownExThresholdData.TabIndex = 1;
            this.numericUpDownExThresholdData.Unit = "%";
            this.numericUpDownExThresholdData.ValueChanged += new System.EventHandler(this.NumericUpDownExThresholdDataValueChanged);
            // 
            // numericUpDownExOffset
            // 
            this.numericUpDownExOffset.Location = new System.Drawing.Point(204, 70);
            this.numericUpDownExOffset.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownExOffset.Name = "numericUpDownExOffset";
            this.numericUpDownExOffset.Size = new System.Drawing.Size(144, 20);
            this.numericUpDownExOffset.TabIndex = 4;
            this.numericUpDownExOffset.Unit = "%";
            this.numericUpDownExOffset.ValueChanged += new System.EventHandler(this.NumericUpDownExOffsetValueChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(6, 70);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(158, 20);
            this.label5.TabIndex = 0;
            this.label5.Text = "Slice offset";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(6, 18);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(158, 20);
            this.label10.TabIndex = 0;
            this.label10.Text = "Threshold value";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(6, 44);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(158, 20);
            this.label9.TabIndex = 0;
            this.label9.Text = "Slice color";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxThresholdData
            // 
            this.comboBoxThresholdData.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxThresholdData.FormattingEnabled = true;
            this.comboBoxThresholdData.Items.AddRange(new object[] {
            "On percents",
            "On values"});
            this.comboBoxThresholdData.Location = new System.Drawing.Point(264, 17);
            this.comboBoxThresholdData.Name = "comboBoxThresholdData";
            this.comboBoxThresholdData.Size = new System.Drawing.Size(84, 21);
            this.comboBoxThresholdData.TabIndex = 2;
            this.comboBoxThresholdData.SelectedIndexChanged += new System.EventHandler(this.ComboBoxThresholdDataSelectedIndexChanged);
            // 
            // buttonColor
            // 
            this.buttonColor.BackColor = System.Drawing.Color.Black;
            this.buttonColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonColor.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.buttonColor.Location = new System.Drawing.Point(292, 43);
            this.buttonColor.Name = "buttonColor";
            this.buttonColor.Size = new System.Drawing.Size(56, 21);
            this.buttonColor.TabIndex = 3;
            this.buttonColor.UseVisualStyleBackColor = false;
            this.buttonColor.Click += new System.EventHandler(this.ButtonColorClick);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.numericUpDownExThresholdLabels);
            this.groupBox4.Controls.Add(this.label1);
            this.groupBox4.Controls.Add(this.comboBoxThresholdLabels);
            this.groupBox4.Location = new System.Drawing.Point(3, 111);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(354, 50);
            this.groupBox4.TabIndex = 0;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Labels";
            // 
            // numericUpDownExThresholdLabels
            // 
            this.numericUpDownExThresholdLabels.Location = new System.Drawing.Point(204, 18);
            this.numericUpDownExThresholdLabels.Name = "numericUpDownExThresholdLabels";
            this.numericUpDownExThresholdLabels.Size = new System.Drawing.Size(56, 20);
            this.numericUpDownExThresholdLabels.TabIndex = 1;
            this.numericUpDownExThresholdLabels.Unit = "%";
            this.numericUpDownExThresholdLabels.ValueChanged += new System.EventHandler(this.NumericUpDownExThresholdLabelsValueChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(157, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Threshold value";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxThresholdLabels
            // 
            this.comboBoxThresholdLabels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxThresholdLabels.FormattingEnabled = true;
            this.comboBoxThresholdLabels.Items.AddRange(new object[] {
            "On percents",
            "On values"});
            this.comboBoxThresholdLabels.Location = new System.Drawing.Point(264, 17);
            this.comboBoxThresholdLabels.Name = "comboBoxThresholdLabels";
            this.comboBoxThresholdLabels.Size = new System.Drawing.Size(84, 21);
            this.comboBoxThresholdLabels.TabIndex = 2;
            this.comboBoxThresholdLabels.SelectedIndexChanged += new System.EventHandler(this.ComboBoxThresholdLabelSelectedIndexChanged);
            // 
            // UserControlThresholds
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox4);
            this.Name = "UserControlThresholds";
            this.Size = new System.Drawing.Size(360, 300);
            this.groupBox5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExThresholdData)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExOffset)).EndInit();
            this.groupBox4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExThresholdLabels)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox5;
        private WriterManager.NumericUpDownEx numericUpDownExOffset;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox comboBoxThresholdData;
        private System.Windows.Forms.Button buttonColor;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxThresholdLabels;
        private WriterManager.NumericUpDownEx numericUpDownExThresholdData;
        private WriterManager.NumericUpDownEx numericUpDownExThresholdLabels;
    }
}
