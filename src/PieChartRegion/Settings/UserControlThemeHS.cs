/*
 * Edits hue and saturation of the shared "Custom (monochrome)" theme. The constructor loads the
 * canvas's values if that theme is active and the theme's stored values otherwise. Each spinner
 * change calls UpdateTheme, which changes the shared theme object in place and applies it to the
 * canvas.
 */
using System;
using System.Windows.Forms;

namespace PieChartRegion.Settings
{
    public partial class UserControlThemeHS : UserControl
    {
        PieChartCanvas RegionPreview;
        public ThemeHSL Theme { get; set; }

        public UserControlThemeHS(PieChartCanvas canvas)
        {
            this.InitializeComponent();

            this.RegionPreview = canvas;
            // The control is hidden before the values are set, so the ValueChanged events those
            // assignments raise return early in UpdateTheme.
            this.Visible = false;
            this.Theme = (ThemeHSL)ChartThemes.Themes.Find(x => x.Name == "Custom (monochrome)");

            if (Object.Equals(canvas.Theme, this.Theme))
            {
                this.numericUpDownExHue.Value = (decimal)((ThemeHSL)canvas.Theme).Hue;
                // Saturation is kept as a fraction and shown as a percent, so 0.8 becomes 80.
                this.numericUpDownExSaturation.Value = (decimal)(((ThemeHSL)canvas.Theme).Saturation * 100);
            }
            else
            {
                this.numericUpDownExHue.Value = (decimal)this.Theme.Hue;
                this.numericUpDownExSaturation.Value = (decimal)(this.Theme.Saturation * 100);
            }
        }

        private void numericUpDownExHue_ValueChanged(object sender, EventArgs e)
        {
            UpdateTheme();
        }

        private void numericUpDownExSaturation_ValueChanged(object sender, EventArgs e)
        {
            UpdateTheme();
        }

        void UpdateTheme()
        {
            if (!this.Visible) return;

            // The shared theme instance is changed in place, so the same object in the theme combo
            // box list reflects the new values.
            this.Theme.Hue = (double)(this.numericUpDownExHue.Value);
            this.Theme.Saturation = (double)(this.numericUpDownExSaturation.Value / 100);

            this.RegionPreview.Theme = this.Theme;
            this.RegionPreview.UpdateThemeColors();
            this.RegionPreview.UpdateSliceColors();
            this.RegionPreview.Invalidate();
        }
    }
}
