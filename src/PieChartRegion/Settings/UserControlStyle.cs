/*
 * Binds the chart-style settings controls to a PieChartCanvas preview, which is the only state
 * they share. The constructor copies the canvas's current values into the controls, and each
 * handler writes one value back. After writing, a handler runs the recompute step that value needs
 * (theme colors, slice colors, sizes or slice paths) and then calls Invalidate to repaint.
 * panelTheme hosts the two theme editors and shows the one that matches the selected theme.
 * Showing or hiding that panel moves the rows below it through PanelThemeVisibleChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WriterManager;

namespace PieChartRegion.Settings
{
    public partial class UserControlStyle : UserControl
    {
        PieChartCanvas RegionPreview;

        public UserControlStyle(PieChartCanvas canvas)
        {
            this.InitializeComponent();
            // The canvas is stored before any control value is set, because those assignments can
            // raise change handlers that write to RegionPreview.
            this.RegionPreview = canvas;
            // Order matters: comboBoxTheme_SelectedIndexChanged casts Controls[0] to the HS editor
            // and Controls[1] to the SL editor. Both are added before the theme selection below
            // raises that handler.
            this.panelTheme.Controls.Add(new UserControlThemeHS(canvas) { Visible = false });
            this.panelTheme.Controls.Add(new UserControlThemeSL(canvas) { Visible = false });

            this.comboBoxTheme.Items.AddRange(ChartThemes.Themes.ToArray());
            // This assignment raises comboBoxTheme_SelectedIndexChanged. The theme itself is
            // already equal, so the handler only sets editor and panel visibility.
            this.comboBoxTheme.SelectedItem = canvas.Theme;

            // The enum value is used as an index, so the combo items must stay in the same order
            // as the enum members.
            this.comboBoxBorderColorStyle.SelectedIndex = (int)canvas.EdgeColorType;
            this.numericUpDownExBorder.Value = canvas.EdgeThickness;

            this.comboBoxFillColorStyle.SelectedIndex = (int)canvas.FillColorType;
            this.numericUpDownOpacity.Value = canvas.FillOpacity;
            // The ratio is shown as a percent, so 0.05 becomes 5.
            this.numericUpDownExRimSize.Value = (decimal)(canvas.RimDecorationRatio*100);

            this.comboBoxRegionBorder.SelectedIndex = this.RegionPreview.Border ? 0 : 1;

            this.comboBoxRegionBgType.SelectedIndex = (int)canvas.BackgroundColorType;
            buttonRegionBgColor.BackColor = this.RegionPreview.BackgroundColor;
        }

        /// <summary>
        /// Called when panelTheme.Visible is changed
        /// </summary>
        void PanelThemeVisibleChanged()
        {
            // dy is the panel's height below the theme row, less 2. With the designer layout it is
            // (41+52) - (17+21) - 2 = 53, so hiding the panel lifts the rows 53 and shrinks
            // groupBox1 from 204 to 151.
            int dy = panelTheme.Bottom - comboBoxTheme.Bottom - 2;

            if (!panelTheme.Visible) dy = -dy; //hide

            //correct position of others controls
            for (int i = 0; i < groupBox1.Controls.Count; i++)
            {
                // Only controls lying below the theme row are moved (not the panel itself); the
                // theme row stays where it is. Comparing with the panel's top instead fails when
                // scaling leaves the fill type row at or above it.
                if (groupBox1.Controls[i] != panelTheme && groupBox1.Controls[i].Location.Y > comboBoxTheme.Bottom)
                    groupBox1.Controls[i].Location = new Point(
                        groupBox1.Controls[i].Location.X, groupBox1.Controls[i].Location.Y + dy);
            }
            groupBox1.Height += dy;
            // groupBox2 sits below groupBox1, so it moves by the same dy.
            groupBox2.Location = new Point(groupBox2.Location.X, groupBox2.Location.Y + dy);
        }

        private void comboBoxTheme_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This guard skips regenerating colors when the selection is cleared (-1) or the
            // canvas already uses the chosen theme, as happens in the constructor.
            if (this.comboBoxTheme.SelectedIndex > -1 &&
                !Object.Equals(this.RegionPreview.Theme, this.comboBoxTheme.SelectedItem))
            {
                this.RegionPreview.Theme = this.comboBoxTheme.SelectedItem as ThemeInfo;
                this.RegionPreview.UpdateThemeColors();
                this.RegionPreview.UpdateSliceColors();
                this.RegionPreview.Invalidate();
            }

            this.buttonReseed.Visible = (this.comboBoxTheme.SelectedItem is ThemeHSL);

            // The match is by reference against each editor's own theme instance. At most one
            // editor is shown.
            this.panelTheme.Controls[0].Visible =
                this.comboBoxTheme.SelectedItem == ((UserControlThemeHS)this.panelTheme.Controls[0]).Theme;

            this.panelTheme.Controls[1].Visible =
                this.comboBoxTheme.SelectedItem == ((UserControlThemeSL)this.panelTheme.Controls[1]).Theme;

            bool lastvisible = this.panelTheme.Visible;
            this.panelTheme.Visible = ((ThemeInfo)this.comboBoxTheme.SelectedItem).Customizable;

            // PanelThemeVisibleChanged moves controls by a relative dy, so it runs only on a real
            // change; a repeated call would shift them twice.
            if (lastvisible != this.panelTheme.Visible) PanelThemeVisibleChanged();
        }

        #region Chart

        private void buttonReseed_Click(object sender, EventArgs e)
        {
            // Theme and slice colors are rebuilt while the selected theme stays the same.
            this.RegionPreview.UpdateThemeColors();
            this.RegionPreview.UpdateSliceColors();
            this.RegionPreview.Invalidate();
            this.comboBoxTheme.Focus();
        }

        private void comboBoxBorderColorStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.RegionPreview.EdgeColorType = (EdgeColorTypes)this.comboBoxBorderColorStyle.SelectedIndex;
            this.RegionPreview.UpdateSliceColors();
            this.RegionPreview.Invalidate();
        }

        private void numericUpDownExBorder_ValueChanged(object sender, EventArgs e)
        {
            this.RegionPreview.EdgeThickness = (int)this.numericUpDownExBorder.Value;
            // Edge thickness changes sizes, not colors, so UpdateSizes is used instead of
            // UpdateSliceColors.
            this.RegionPreview.UpdateSizes(false);
            this.RegionPreview.Invalidate();
        }

        private void comboBoxFillColorStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.RegionPreview.FillColorType = (FillColorTypes)this.comboBoxFillColorStyle.SelectedIndex;
            this.RegionPreview.UpdateSliceColors();
            this.RegionPreview.Invalidate();
        }

        private void numericUpDownOpacity_ValueChanged(object sender, EventArgs e)
        {
            // The designer limits this value to 0–255.
            this.RegionPreview.FillOpacity = (int)this.numericUpDownOpacity.Value;
            this.RegionPreview.UpdateSliceColors();
            this.RegionPreview.Invalidate();
        }

        private void numericUpDownExRimSize_ValueChanged(object sender, EventArgs e)
        {
            // The percent is divided as a decimal and then narrowed to float, so 5 gives 0.05 and
            // the maximum of 99 gives 0.99. The rim changes geometry, so the slice paths are
            // rebuilt.
            this.RegionPreview.RimDecorationRatio = (float)(this.numericUpDownExRimSize.Value / 100);
            this.RegionPreview.GenerateSlicePaths();
            this.RegionPreview.Invalidate();
        }
        #endregion

        #region Region

        private void comboBoxRegionBorder_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is "Show".
            this.RegionPreview.Border = this.comboBoxRegionBorder.SelectedIndex == 0;
            this.RegionPreview.Invalidate();
        }

        private void comboBoxRegionBgType_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.RegionPreview.BackgroundColorType = (CanvasColorTypes)this.comboBoxRegionBgType.SelectedIndex;
            // Only "Custom" (index 0) enables the color button.
            buttonRegionBgColor.Enabled = this.comboBoxRegionBgType.SelectedIndex == 0;

            this.RegionPreview.Invalidate();
        }

        private void buttonRegionBgColor_Click(object sender, EventArgs e)
        {
            ColorDialog colorDialog = new ColorDialog();

            colorDialog.AllowFullOpen = true;
            colorDialog.AnyColor = true;
            colorDialog.SolidColorOnly = false;
            colorDialog.Color = buttonRegionBgColor.BackColor;

            // On cancel, neither the button color nor the canvas color changes.
            if (colorDialog.ShowDialog() == DialogResult.OK)
            {
                buttonRegionBgColor.BackColor = colorDialog.Color;
                this.RegionPreview.BackgroundColor = colorDialog.Color;
                this.RegionPreview.Invalidate();
            }
            colorDialog.Dispose();
        }
        #endregion Region
    }
}
