using PieChartRegion.Settings;

namespace PieChartRegion.Settings {
    partial class UserControlThemeSL {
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
            this.label38 = new System.Windows.Forms.Label();
            this.numericUpDownExLightness = new WriterManager.NumericUpDownEx();
            this.label40 = new System.Windows.Forms.Label();
            this.numericUpDownExSaturation = new WriterManager.NumericUpDownEx();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExLightness)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExSaturation)).BeginInit();
            this.SuspendLayout();
            // 
            // label38
            // 
            this.label38.Location = new System.Drawing.Point(0, 2);
            this.label38.Name = "label38";
            this.label38.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label38.Size = new System.Drawing.Size(75, 20);
            this.label38.TabIndex = 0;
            this.label38.Text = "Saturation";
            this.label38.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericUpDownExLightness
            // 
            this.numericUpDownExLightness.Location = new System.Drawing.Point(90, 27);
            this.numericUpDownExLightness.Name = "numericUpDownExLightness";
            this.numericUpDownExLightness.Size = new System.Drawing.Size(56, 20);
            this.numericUpDownExLightness.TabIndex = 2;
            this.numericUpDownExLightness.Unit = "%";
            this.numericUpDownExLightness.Value = new decimal(new int[] {
            75,
            0,
            0,
            0});
            this.numericUpDownExLightness.ValueChanged += new System.EventHandler(this.NumericUpDownExLightnessValueChanged);
            // 
            // label40
            // 
            this.label40.Location = new System.Drawing.Point(0, 26);
            this.label40.Name = "label40";
            this.label40.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label40.Size = new System.Drawing.Size(75, 20);
            this.label40.TabIndex = 0;
            this.label40.Text = "Lightness";
            this.label40.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericUpDownExSaturation
            // 
            this.numericUpDownExSaturation.Location = new System.Drawing.Point(90, 3);
            this.numericUpDownExSaturation.Name = "numericUpDownExSaturation";
            this.numericUpDownExSaturation.Size = new System.Drawing.Size(56, 20);
            this.numericUpDownExSaturation.TabIndex = 1;
            this.numericUpDownExSaturation.Unit = "%";
            this.numericUpDownExSaturation.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownExSaturation.ValueChanged += new System.EventHandler(this.NumericUpDownExSaturationValueChanged);
            // 
            // UserControlThemeSL
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.numericUpDownExSaturation);
            this.Controls.Add(this.label38);
            this.Controls.Add(this.numericUpDownExLightness);
            this.Controls.Add(this.label40);
            this.Name = "UserControlThemeSL";
            this.Size = new System.Drawing.Size(146, 52);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExLightness)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExSaturation)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label38;
        private WriterManager.NumericUpDownEx numericUpDownExLightness;
        private System.Windows.Forms.Label label40;
        private WriterManager.NumericUpDownEx numericUpDownExSaturation;
    }
}
