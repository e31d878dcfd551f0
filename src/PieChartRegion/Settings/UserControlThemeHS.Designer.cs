namespace PieChartRegion.Settings
{
    partial class UserControlThemeHS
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
            this.label1 = new System.Windows.Forms.Label();
            this.numericUpDownExHue = new WriterManager.NumericUpDownEx();
            this.numericUpDownExSaturation = new WriterManager.NumericUpDownEx();
            this.label40 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExHue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExSaturation)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 2);
            this.label1.Name = "label1";
            this.label1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label1.Size = new System.Drawing.Size(75, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Hue";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericUpDownExHue
            // 
            this.numericUpDownExHue.Location = new System.Drawing.Point(90, 3);
            this.numericUpDownExHue.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.numericUpDownExHue.Name = "numericUpDownExHue";
            this.numericUpDownExHue.Size = new System.Drawing.Size(56, 20);
            this.numericUpDownExHue.TabIndex = 1;
            this.numericUpDownExHue.Unit = "";
            this.numericUpDownExHue.Value = new decimal(new int[] {
            80,
            0,
            0,
            0});
            this.numericUpDownExHue.ValueChanged += new System.EventHandler(this.numericUpDownExHue_ValueChanged);
            // 
            // numericUpDownExSaturation
            // 
            this.numericUpDownExSaturation.Location = new System.Drawing.Point(90, 27);
            this.numericUpDownExSaturation.Name = "numericUpDownExSaturation";
            this.numericUpDownExSaturation.Size = new System.Drawing.Size(56, 20);
            this.numericUpDownExSaturation.TabIndex = 2;
            this.numericUpDownExSaturation.Unit = "%";
            this.numericUpDownExSaturation.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownExSaturation.ValueChanged += new System.EventHandler(this.numericUpDownExSaturation_ValueChanged);
            // 
            // label40
            // 
            this.label40.Location = new System.Drawing.Point(0, 26);
            this.label40.Name = "label40";
            this.label40.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label40.Size = new System.Drawing.Size(75, 20);
            this.label40.TabIndex = 0;
            this.label40.Text = "Saturation";
            this.label40.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // UserControlThemeHS
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.numericUpDownExSaturation);
            this.Controls.Add(this.label40);
            this.Controls.Add(this.numericUpDownExHue);
            this.Controls.Add(this.label1);
            this.Name = "UserControlThemeHue";
            this.Size = new System.Drawing.Size(146, 52);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExHue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExSaturation)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private WriterManager.NumericUpDownEx numericUpDownExHue;
        private WriterManager.NumericUpDownEx numericUpDownExSaturation;
        private System.Windows.Forms.Label label40;
    }
}
