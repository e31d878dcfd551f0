/*
 * A settings panel with two percent boxes edits the saturation and lightness of the theme named
 * "Custom (random)" and pushes each change to a live chart preview. The constructor loads the
 * theme's fractions into the boxes while the control is hidden. Both ValueChanged handlers go
 * through UpdateTheme, which writes the fractions back and redraws the preview only while the
 * control is visible.
 */
using System;
using System.Windows.Forms;

using SMath.Controls;

namespace PieChartRegion.Settings
{
    public partial class UserControlThemeSL : UserControl
    {
        PieChartCanvas RegionPreview;

        public ThemeHSL Theme { get; set; }

        public UserControlThemeSL(PieChartCanvas canvas)
        {
            this.InitializeComponent();

            RegionPreview = canvas;

            // Hiding first makes UpdateTheme return early, so the value assignments below, which
            // raise ValueChanged, do not write back to the theme or the preview.
            this.Visible = false;

            this.Theme = (ThemeHSL)ChartThemes.Themes.Find(x => x.Name == "Custom (random)");

            if (canvas.Theme == this.Theme)
            {
                // The theme holds fractions and the boxes hold percents: a Saturation of 0.75
                // shows as 75.
                this.numericUpDownExSaturation.Value = (decimal)(this.Theme.Saturation * 100);
                this.numericUpDownExLightness.Value = (decimal)(this.Theme.Lightness * 100);
            }
            else
            {
                this.numericUpDownExSaturation.Value = (decimal)(this.Theme.Saturation * 100);
                this.numericUpDownExLightness.Value = (decimal)(this.Theme.Lightness * 100);
            }
        }

        void NumericUpDownExSaturationValueChanged(object sender, EventArgs e)
        {
            this.UpdateTheme();
        }

        void NumericUpDownExLightnessValueChanged(object sender, EventArgs e)
        {
            this.UpdateTheme();
        }

        void UpdateTheme()
        {
            if (!this.Visible) { return; }

            // Percent becomes a fraction, so 40 becomes 0.4; the shared theme object is changed in
            // place and then handed to the preview.
            this.Theme.Saturation = (double)(this.numericUpDownExSaturation.Value / 100);
            this.Theme.Lightness = (double)(this.numericUpDownExLightness.Value / 100);
            this.RegionPreview.Theme = this.Theme;
            this.RegionPreview.UpdateThemeColors();
            this.RegionPreview.UpdateSliceColors();
            this.RegionPreview.Invalidate();
        }
    }
}
