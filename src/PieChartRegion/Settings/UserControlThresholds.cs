/*
 * A settings panel edits the chart preview's data threshold, threshold-slice color and offset, and
 * label threshold. Each threshold has a number box and a mode combo: in percent mode the box shows
 * a percent and the canvas stores a fraction, while in value mode both hold the raw number. The
 * constructor loads the canvas state, setting each combo before its number. Every handler writes
 * straight into the canvas, reruns only the canvas steps that the change touches, and then
 * invalidates it.
 */
using System;
using System.Windows.Forms;

using SMath.Controls;

namespace PieChartRegion.Settings
{
    public partial class UserControlThresholds : UserControl
    {
        PieChartCanvas RegionPreview;

        public UserControlThresholds(PieChartCanvas canvas)
        {
            this.InitializeComponent();

            this.RegionPreview = canvas;

            // Each combo is set before its number, so its handler has already set Unit and Maximum
            // for the mode; that handler finds the canvas mode unchanged and converts nothing.
            if (canvas.DataThresholdOnPercents)
            {
                this.comboBoxThresholdData.SelectedIndex = 0;
                // A stored fraction of 0.05 shows as 5 %; assigning Value can raise ValueChanged,
                // which writes the same threshold back and reruns the data chain.
                this.numericUpDownExThresholdData.Value = (decimal)(canvas.DataThreshold * 100);
            }
            else
            {
                this.comboBoxThresholdData.SelectedIndex = 1;
                this.numericUpDownExThresholdData.Value = (decimal)canvas.DataThreshold;
            }

            this.numericUpDownExOffset.Value = (decimal)(this.RegionPreview.ThresholdSliceOffset * 100);

            this.buttonColor.BackColor = canvas.ThresholdSliceColor;

            if (canvas.LabelsThresholdOnPercents)
            {
                this.comboBoxThresholdLabels.SelectedIndex = 0;
                this.numericUpDownExThresholdLabels.Value = (decimal)(canvas.LabelsThreshold * 100);
            }
            else
            {
                this.comboBoxThresholdLabels.SelectedIndex = 1;
                this.numericUpDownExThresholdLabels.Value = (decimal)canvas.LabelsThreshold;
            }
        }

        void NumericUpDownExThresholdDataValueChanged(object sender, EventArgs e)
        {
            // Percent mode stores a fraction, so 5 becomes 0.05; value mode stores the number as
            // typed.
            if (this.comboBoxThresholdData.SelectedIndex == 0)
            {
                this.RegionPreview.DataThreshold = (double)(this.numericUpDownExThresholdData.Value / 100);
            }
            else
            {
                this.RegionPreview.DataThreshold = (double)this.numericUpDownExThresholdData.Value;
            }

            // The data threshold feeds preprocessing, so the full chain reruns in order:
            // preprocessing, slice paths, slice colors and sizes, then a repaint.
            this.RegionPreview.DataPreprocessing();
            this.RegionPreview.GenerateSlicePaths();
            this.RegionPreview.UpdateSliceColors();
            this.RegionPreview.UpdateSizes(false);
            this.RegionPreview.Invalidate();
        }

        void ComboBoxThresholdDataSelectedIndexChanged(object sender, EventArgs e)
        {
            // The canvas is recomputed only when its mode really changes; reselecting the current
            // mode, as the constructor does, leaves the canvas untouched.
            bool refresh = false;

            if (this.comboBoxThresholdData.SelectedIndex == 0)
            {
                this.numericUpDownExThresholdData.Unit = "%";
                if (!this.RegionPreview.DataThresholdOnPercents)
                {
                    this.RegionPreview.DataThresholdOnPercents = true;
                    // The number box keeps showing the same figure across the switch, so the
                    // stored threshold is rescaled to match: 5 in value mode becomes 0.05 in
                    // percent mode.
                    this.RegionPreview.DataThreshold /= 100;
                    refresh = true;
                }
                this.numericUpDownExThresholdData.Maximum = 100;
            }
            else
            {
                this.numericUpDownExThresholdData.Unit = "";
                this.numericUpDownExThresholdData.Maximum = decimal.MaxValue;
                if (this.RegionPreview.DataThresholdOnPercents)
                {
                    this.RegionPreview.DataThresholdOnPercents = false;
                    // This is the reverse of the percent case, so 0.05 becomes 5; Maximum is
                    // lifted just before, so raw values above 100 can be entered.
                    this.RegionPreview.DataThreshold *= 100;
                    refresh = true;
                }
            }

            if (refresh)
            {
                this.RegionPreview.DataPreprocessing();
                this.RegionPreview.GenerateSlicePaths();
                this.RegionPreview.UpdateSliceColors();
                this.RegionPreview.UpdateSizes(false);
                this.RegionPreview.Invalidate();
            }
        }

        void ButtonColorClick(object sender, EventArgs e)
        {
            // The dialog opens on the current button color; on Cancel nothing changes.
            System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();
            dialog.AllowFullOpen = true;
            dialog.AnyColor = true;
            dialog.SolidColorOnly = false;
            dialog.Color = this.buttonColor.BackColor;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.buttonColor.BackColor = dialog.Color;

                this.RegionPreview.ThresholdSliceColor = dialog.Color;
                // Only the slice colors are recomputed; data, paths and sizes stay as they are.
                this.RegionPreview.UpdateSliceColors();
                this.RegionPreview.Invalidate();
            }
            dialog.Dispose();
        }

        /// <summary>
        /// For example, 250 becomes 2.5. Up to 1000 is allowed. The grouping and the colours stay;
        /// the layout is redone, since the chart makes room for the moved slice.
        /// </summary>
        void NumericUpDownExOffsetValueChanged(object sender, EventArgs e)
        {
            this.RegionPreview.ThresholdSliceOffset = (float)(this.numericUpDownExOffset.Value / 100);
            this.RegionPreview.UpdateSizes(false); // room for the moved slice, then its paths
            this.RegionPreview.Invalidate();
        }

        void NumericUpDownExThresholdLabelsValueChanged(object sender, EventArgs e)
        {
            // The same percent-or-raw rule as for the data threshold applies: 20 becomes 0.2 in
            // percent mode.
            if (this.comboBoxThresholdLabels.SelectedIndex == 0)
            {
                this.RegionPreview.LabelsThreshold = (double)(this.numericUpDownExThresholdLabels.Value / 100);
            }
            else
            {
                this.RegionPreview.LabelsThreshold = (double)this.numericUpDownExThresholdLabels.Value;
            }

            // apply it also to inner and outer labels

            this.RegionPreview.InnerLabels.Threshold = this.RegionPreview.LabelsThreshold;
            // Both the number and its mode are copied, so inner and outer labels stay in step with
            // the canvas setting.
            this.RegionPreview.InnerLabels.ThresholdOnPercents = this.RegionPreview.LabelsThresholdOnPercents;
            this.RegionPreview.OuterLabels.Threshold = this.RegionPreview.LabelsThreshold;
            this.RegionPreview.OuterLabels.ThresholdOnPercents = this.RegionPreview.LabelsThresholdOnPercents;

            // No preprocessing or layout runs here; a label-threshold change only leads to a
            // repaint.
            this.RegionPreview.Invalidate();
        }

        void ComboBoxThresholdLabelSelectedIndexChanged(object sender, EventArgs e)
        {
            // The threshold is rescaled as for the data threshold (0.2 becomes 20 and back), but
            // nothing is recomputed, and the converted value is not copied to InnerLabels or
            // OuterLabels here; that copy happens only in the value handler.
            if (this.comboBoxThresholdLabels.SelectedIndex == 0)
            {
                this.numericUpDownExThresholdLabels.Unit = "%";
                if (!this.RegionPreview.LabelsThresholdOnPercents)
                {
                    this.RegionPreview.LabelsThresholdOnPercents = true;
                    this.RegionPreview.LabelsThreshold /= 100;
                }
                this.numericUpDownExThresholdLabels.Maximum = 100;
            }
            else
            {
                this.numericUpDownExThresholdLabels.Unit = "";
                this.numericUpDownExThresholdLabels.Maximum = decimal.MaxValue;
                if (this.RegionPreview.LabelsThresholdOnPercents)
                {
                    this.RegionPreview.LabelsThresholdOnPercents = false;
                    this.RegionPreview.LabelsThreshold *= 100;
                }
            }
            this.RegionPreview.Invalidate();
        }
    }
}
