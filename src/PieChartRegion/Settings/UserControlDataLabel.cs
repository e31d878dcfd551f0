/*
 * Edits one DataLabelsSettings object in a WinForms panel and previews every change live. The
 * constructor copies the settings into the controls, then each control's handler writes its value
 * back and redraws RegionPreview.Parent, calling UpdateSizes(false) first when the change can move
 * or resize labels. A LabelLocationRatio below 1 selects inner-label mode: the first spinner reads
 * "Location", every control below the text-layout combo is hidden, and the group shrinks. At 1 or
 * above, the spinner reads "Offset" and the leader-line and elevation fields stay in use. Colour
 * buttons are enabled only while their combo selects its "Custom" entry.
 */
namespace PieChartRegion.Settings {
	public class UserControlDataLabel : System.Windows.Forms.UserControl {
		/// <summary>
		/// The settings object passed to the constructor; every handler writes to it and redraws
		/// its Parent.
		/// </summary>
		private DataLabelsSettings RegionPreview;

		public UserControlDataLabel(DataLabelsSettings labels) {
			InitializeComponent();
			RegionPreview = labels;
			// Moves the checkbox 3 pixels above the designer's Y of 0, onto the group box's top
			// edge.
			checkBoxShow.Location = new System.Drawing.Point(6, -3);
			// The designer leaves the box checked, so a false Visible raises
			// CheckBox1CheckedChanged here, which disables the group and calls UpdateSizes.
			checkBoxShow.Checked = labels.Visible;
			// Inner mode shows the ratio as a percent: 0.6 becomes 60, within 0 to 100.
			if (labels.LabelLocationRatio < 1f) {
				numericUpDownExLocation.Minimum = decimal.Zero;
				numericUpDownExLocation.Maximum = new decimal(100);
				numericUpDownExLocation.Value = (decimal)(labels.LabelLocationRatio * 100f);
				label1.Text = "Location";
				// From the designer layout, the elevation spinner bottom is 249+20=269 and the
				// combo bottom is 121+21=142, so the delta is 127 and the group shrinks from 281
				// to 154.
				int heightDelta = numericUpDownExElevation.Bottom - comboBoxTextLayout.Bottom;
				for (int i = 0; i < groupBox1.Controls.Count; i++) {
					// Hides every control whose top lies below the text-layout combo: vertical
					// position, the leader-line rows, anchor and elevation. The checkbox, now at Y
					// -3, stays visible.
					if (groupBox1.Controls[i].Location.Y > comboBoxTextLayout.Bottom) {
						groupBox1.Controls[i].Visible = false;
					}
				}
				groupBox1.Height -= heightDelta;
			} else {
				numericUpDownExLocation.Minimum = decimal.Zero;
				numericUpDownExLocation.Maximum = new decimal(1000);
				// Outer mode shows only the part above 1: a ratio of 1.25 becomes 25, and the
				// maximum of 1000 allows ratios up to 11.
				numericUpDownExLocation.Value = (decimal)((labels.LabelLocationRatio - 1f) * 100f);
				label1.Text = "Offset";
			}
			// Each SelectedIndex assignment raises its SelectedIndexChanged handler when the index
			// changes; the handler writes the same value back and updates the colour buttons'
			// Enabled state.
			comboBoxBgColor.SelectedIndex = (int)labels.BackgroundColorType;
			buttonBgColor.BackColor = labels.BackgroundColor;
			comboBoxTextColor.SelectedIndex = (int)labels.TextColorType;
			buttonTextColor.BackColor = labels.TextColor;
			comboBoxBorderColor.SelectedIndex = (int)labels.BorderColorType;
			buttonBorderColor.BackColor = labels.BorderColor;
			comboBoxTextLayout.SelectedIndex = (int)labels.TextLayout;
			// Inner labels skip the outer-only fields, which keep their designer values while
			// hidden.
			if (labels.LabelLocationRatio < 1f) {
				return;
			}
			comboBoxVerticalPosition.SelectedIndex = (int)labels.VerticalPosition;
			comboBoxLeaderLine.SelectedIndex = (int)labels.LeaderLinesColorType;
			buttonLeaderLine.BackColor = labels.LeaderLinesColor;
			numericUpDownExLanding.Value = labels.LeaderLinesLandingLength;
			// Ratios are shown as percents, so 0.3 becomes 30.
			numericUpDownExAnchor.Value = (decimal)(labels.LeaderLinesOffsetRatio * 100f);
			numericUpDownExElevation.Value = (decimal)(labels.LabelElevationRatio * 100f);
		}

		/// <summary>
		/// Enables or disables the whole group (a colour button or the border combo only where its
		/// combo allows it), writes Visible and re-lays out the chart.
		/// </summary>
		private void CheckBox1CheckedChanged(object sender, System.EventArgs e) {
			foreach (System.Windows.Forms.Control control in groupBox1.Controls) {
				control.Enabled = checkBoxShow.Checked;
			}
			// checkBoxShow sits inside groupBox1, so the loop above also disabled it; re-enabling
			// it lets the user switch the labels back on.
			checkBoxShow.Enabled = true;
			// The &= keeps each button off while the group is off, and also turns it off when its
			// combo is not on "Custom" (index 1 for background and text, index 2 for border and
			// leader line).
			buttonBgColor.Enabled &= comboBoxBgColor.SelectedIndex == 1;
			comboBoxBorderColor.Enabled &= comboBoxBgColor.SelectedIndex > 0;
			buttonBorderColor.Enabled &= comboBoxBgColor.SelectedIndex > 0 && comboBoxBorderColor.SelectedIndex == 2;
			buttonTextColor.Enabled &= comboBoxTextColor.SelectedIndex == 1;
			buttonLeaderLine.Enabled &= comboBoxLeaderLine.SelectedIndex == 2;
			if (checkBoxShow.Checked) {
				toolTipHints.SetToolTip(checkBoxShow, "Hide");
			} else {
				toolTipHints.SetToolTip(checkBoxShow, "Show");
			}
			RegionPreview.Visible = checkBoxShow.Checked;
			// Visibility changes the space the labels take, so sizes are recomputed before the
			// repaint.
			RegionPreview.Parent.UpdateSizes(false);
			RegionPreview.Parent.Invalidate();
		}

		private void NumericUpDownExLocationValueChanged(object sender, System.EventArgs e) {
			if (RegionPreview.LabelLocationRatio < 1f) {
				// Capping at 0.99 keeps the ratio below 1, so the mode tests elsewhere still see
				// inner mode: 100 gives 0.99, not 1.0.
				RegionPreview.LabelLocationRatio = (float)System.Math.Min(0.99, (double)numericUpDownExLocation.Value / 100d);
				RegionPreview.Parent.Invalidate();
				return;
			}
			// Outer mode adds 1, so 25 gives 1.25; with Minimum 0 the ratio never drops below 1.
			RegionPreview.LabelLocationRatio = (float)(decimal.One + numericUpDownExLocation.Value / new decimal(100));
			RegionPreview.Parent.UpdateSizes(false);
			RegionPreview.Parent.Invalidate();
		}

		private void ComboBoxBgColorSelectedIndexChanged(object sender, System.EventArgs e) {
			// Index 0 ("Transparent") disables the border combo and button; only index 1
			// ("Custom") enables the colour button. The cast assumes the item order matches the
			// BackColorTypes values.
			buttonBgColor.Enabled = comboBoxBgColor.SelectedIndex == 1;
			comboBoxBorderColor.Enabled = comboBoxBgColor.SelectedIndex > 0;
			buttonBorderColor.Enabled = comboBoxBgColor.SelectedIndex > 0 && comboBoxBorderColor.SelectedIndex == 2;
			RegionPreview.BackgroundColorType = (DataLabelsSettings.BackColorTypes)comboBoxBgColor.SelectedIndex;
			RegionPreview.Parent.Invalidate();
		}

		private void ButtonBgColorClick(object sender, System.EventArgs e) {
			// The dialog opens on the button's colour, so the button's BackColor also serves as
			// the stored swatch; Cancel leaves everything unchanged.
			System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();
			dialog.AllowFullOpen = true;
			dialog.AnyColor = true;
			dialog.SolidColorOnly = false;
			dialog.Color = buttonBgColor.BackColor;
			if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
				buttonBgColor.BackColor = dialog.Color;
				RegionPreview.BackgroundColor = dialog.Color;
				RegionPreview.Parent.Invalidate();
			}
		}

		private void ComboBoxTextColorSelectedIndexChanged(object sender, System.EventArgs e) {
			// Only index 1 ("Custom") enables the text colour button.
			buttonTextColor.Enabled = comboBoxTextColor.SelectedIndex == 1;
			RegionPreview.TextColorType = (DataLabelsSettings.ForeColorTypes)comboBoxTextColor.SelectedIndex;
			RegionPreview.Parent.Invalidate();
		}

		private void ButtonTextColorClick(object sender, System.EventArgs e) {
			System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();
			dialog.AllowFullOpen = true;
			dialog.AnyColor = true;
			dialog.SolidColorOnly = false;
			dialog.Color = buttonTextColor.BackColor;
			if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
				buttonTextColor.BackColor = dialog.Color;
				RegionPreview.TextColor = dialog.Color;
				RegionPreview.Parent.Invalidate();
			}
		}

		private void ComboBoxBorderColorSelectedIndexChanged(object sender, System.EventArgs e) {
			// The border colour button needs both a custom border (index 2) and a non-transparent
			// background.
			buttonBorderColor.Enabled = comboBoxBorderColor.SelectedIndex == 2 && comboBoxBgColor.SelectedIndex > 0;
			RegionPreview.BorderColorType = (DataLabelsSettings.BorderColorTypes)comboBoxBorderColor.SelectedIndex;
			RegionPreview.Parent.Invalidate();
		}

		private void ButtonBorderColorClick(object sender, System.EventArgs e) {
			System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();
			dialog.AllowFullOpen = true;
			dialog.AnyColor = true;
			dialog.SolidColorOnly = false;
			dialog.Color = buttonBorderColor.BackColor;
			if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
				buttonBorderColor.BackColor = dialog.Color;
				RegionPreview.BorderColor = dialog.Color;
				RegionPreview.Parent.Invalidate();
			}
		}

		private void ComboBoxTextLayoutSelectedIndexChanged(object sender, System.EventArgs e) {
			RegionPreview.TextLayout = (DataLabelsSettings.TextLayouts)comboBoxTextLayout.SelectedIndex;
			// Refreshes only the label collection the current mode uses, for each series in
			// PieSeries; with no series, only the redraw happens.
			if (RegionPreview.LabelLocationRatio < 1f) {
				for (int i = 0; i < RegionPreview.Parent.PieSeries.Count; i++) {
					RegionPreview.Parent.PieSeries[i].InnerLabels.UpdateTextLayout();
				}
			} else {
				for (int i = 0; i < RegionPreview.Parent.PieSeries.Count; i++) {
					RegionPreview.Parent.PieSeries[i].OuterLabels.UpdateTextLayout();
				}
			}
			RegionPreview.Parent.Invalidate();
		}

		private void ComboBoxVerticalPositionSelectedIndexChanged(object sender, System.EventArgs e) {
			// Vertical position has no effect on inner labels, whose control is hidden.
			if (RegionPreview.LabelLocationRatio < 1f) {
				return;
			}
			RegionPreview.VerticalPosition = (DataLabelsSettings.VerticalPositions)comboBoxVerticalPosition.SelectedIndex;
			RegionPreview.Parent.UpdateSizes(false);
			RegionPreview.Parent.Invalidate();
		}

		private void ComboBoxLeaderLineSelectedIndexChanged(object sender, System.EventArgs e) {
			if (RegionPreview.LabelLocationRatio < 1f) {
				return;
			}
			// Index 2 ("Custom") is the only entry that enables the leader-line colour button.
			buttonLeaderLine.Enabled = comboBoxLeaderLine.SelectedIndex == 2;
			RegionPreview.LeaderLinesColorType = (DataLabelsSettings.BorderColorTypes)comboBoxLeaderLine.SelectedIndex;
			RegionPreview.Parent.Invalidate();
		}

		private void ButtonLeaderLineClick(object sender, System.EventArgs e) {
			// Leader-line colour applies to outer labels only, so the click is ignored in inner
			// mode.
			if (RegionPreview.LabelLocationRatio < 1f) {
				return;
			}
			System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();
			dialog.AllowFullOpen = true;
			dialog.AnyColor = true;
			dialog.SolidColorOnly = false;
			dialog.Color = buttonLeaderLine.BackColor;
			if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
				buttonLeaderLine.BackColor = dialog.Color;
				RegionPreview.LeaderLinesColor = dialog.Color;
				RegionPreview.Parent.Invalidate();
			}
		}

		private void NumericUpDownExLandingValueChanged(object sender, System.EventArgs e) {
			// Landing length is in pixels; the decimal is truncated to an int.
			RegionPreview.LeaderLinesLandingLength = (int)numericUpDownExLanding.Value;
			RegionPreview.Parent.UpdateSizes(false);
			RegionPreview.Parent.Invalidate();
		}

		private void NumericUpDownExAnchorValueChanged(object sender, System.EventArgs e) {
			// The spinner steps by 5, so each click moves the ratio by 0.05. This handler only
			// repaints, whereas landing and elevation also recompute sizes.
			RegionPreview.LeaderLinesOffsetRatio = (float)(numericUpDownExAnchor.Value / new decimal(100));
			RegionPreview.Parent.Invalidate();
		}

		private void NumericUpDownExElevationValueChanged(object sender, System.EventArgs e) {
			// Elevation runs from 0 to 1000 percent, giving a ratio from 0 to 10.
			RegionPreview.LabelElevationRatio = (float)(numericUpDownExElevation.Value / new decimal(100));
			RegionPreview.Parent.UpdateSizes(false);
			RegionPreview.Parent.Invalidate();
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			// components owns the tooltip, so disposing it releases the hints.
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
			this.components = new System.ComponentModel.Container();
			this.comboBoxLeaderLine = new System.Windows.Forms.ComboBox();
			this.buttonLeaderLine = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.numericUpDownExAnchor = new WriterManager.NumericUpDownEx();
			this.label9 = new System.Windows.Forms.Label();
			this.numericUpDownExLanding = new WriterManager.NumericUpDownEx();
			this.comboBoxVerticalPosition = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.numericUpDownExLocation = new WriterManager.NumericUpDownEx();
			this.comboBoxTextLayout = new System.Windows.Forms.ComboBox();
			this.buttonBgColor = new System.Windows.Forms.Button();
			this.comboBoxBorderColor = new System.Windows.Forms.ComboBox();
			this.comboBoxTextColor = new System.Windows.Forms.ComboBox();
			this.buttonBorderColor = new System.Windows.Forms.Button();
			this.comboBoxBgColor = new System.Windows.Forms.ComboBox();
			this.buttonTextColor = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label10 = new System.Windows.Forms.Label();
			this.numericUpDownExElevation = new WriterManager.NumericUpDownEx();
			this.label8 = new System.Windows.Forms.Label();
			this.checkBoxShow = new System.Windows.Forms.CheckBox();
			this.toolTipHints = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownExAnchor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownExLanding)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownExLocation)).BeginInit();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownExElevation)).BeginInit();
			this.SuspendLayout();
			// 
			// comboBoxLeaderLine
			// 
			this.comboBoxLeaderLine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxLeaderLine.FormattingEnabled = true;
			this.comboBoxLeaderLine.Items.AddRange(new object[] {
            "None",
            "Auto",
            "Custom",
            "Inherit"});
			this.comboBoxLeaderLine.Location = new System.Drawing.Point(204, 173);
			this.comboBoxLeaderLine.Name = "comboBoxLeaderLine";
			this.comboBoxLeaderLine.Size = new System.Drawing.Size(84, 21);
			this.comboBoxLeaderLine.TabIndex = 11;
			this.comboBoxLeaderLine.SelectedIndexChanged += new System.EventHandler(this.ComboBoxLeaderLineSelectedIndexChanged);
			// 
			// buttonLeaderLine
			// 
			this.buttonLeaderLine.BackColor = System.Drawing.Color.Black;
			this.buttonLeaderLine.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonLeaderLine.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.buttonLeaderLine.Location = new System.Drawing.Point(292, 173);
			this.buttonLeaderLine.Name = "buttonLeaderLine";
			this.buttonLeaderLine.Size = new System.Drawing.Size(56, 21);
			this.buttonLeaderLine.TabIndex = 12;
			this.buttonLeaderLine.UseVisualStyleBackColor = false;
			this.buttonLeaderLine.Click += new System.EventHandler(this.ButtonLeaderLineClick);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(6, 174);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(100, 20);
			this.label7.TabIndex = 0;
			this.label7.Text = "Leader line color";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numericUpDownExAnchor
			// 
			this.numericUpDownExAnchor.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.numericUpDownExAnchor.Location = new System.Drawing.Point(204, 224);
			this.numericUpDownExAnchor.Name = "numericUpDownExAnchor";
			this.numericUpDownExAnchor.Size = new System.Drawing.Size(144, 20);
			this.numericUpDownExAnchor.TabIndex = 14;
			this.numericUpDownExAnchor.Unit = "%";
			this.numericUpDownExAnchor.ValueChanged += new System.EventHandler(this.NumericUpDownExAnchorValueChanged);
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(6, 226);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(100, 20);
			this.label9.TabIndex = 0;
			this.label9.Text = "Anchor offset";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numericUpDownExLanding
			// 
			this.numericUpDownExLanding.Location = new System.Drawing.Point(204, 199);
			this.numericUpDownExLanding.Name = "numericUpDownExLanding";
			this.numericUpDownExLanding.Size = new System.Drawing.Size(144, 20);
			this.numericUpDownExLanding.TabIndex = 13;
			this.numericUpDownExLanding.Unit = "px";
			this.numericUpDownExLanding.ValueChanged += new System.EventHandler(this.NumericUpDownExLandingValueChanged);
			// 
			// comboBoxVerticalPosition
			// 
			this.comboBoxVerticalPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxVerticalPosition.FormattingEnabled = true;
			this.comboBoxVerticalPosition.Items.AddRange(new object[] {
            "Top",
            "Middle"});
			this.comboBoxVerticalPosition.Location = new System.Drawing.Point(204, 147);
			this.comboBoxVerticalPosition.Name = "comboBoxVerticalPosition";
			this.comboBoxVerticalPosition.Size = new System.Drawing.Size(144, 21);
			this.comboBoxVerticalPosition.TabIndex = 10;
			this.comboBoxVerticalPosition.SelectedIndexChanged += new System.EventHandler(this.ComboBoxVerticalPositionSelectedIndexChanged);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(6, 148);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(100, 20);
			this.label6.TabIndex = 0;
			this.label6.Text = "Vertical position";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numericUpDownExLocation
			// 
			this.numericUpDownExLocation.Location = new System.Drawing.Point(204, 18);
			this.numericUpDownExLocation.Name = "numericUpDownExLocation";
			this.numericUpDownExLocation.Size = new System.Drawing.Size(144, 20);
			this.numericUpDownExLocation.TabIndex = 2;
			this.numericUpDownExLocation.Unit = "%";
			this.numericUpDownExLocation.ValueChanged += new System.EventHandler(this.NumericUpDownExLocationValueChanged);
			// 
			// comboBoxTextLayout
			// 
			this.comboBoxTextLayout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxTextLayout.FormattingEnabled = true;
			this.comboBoxTextLayout.Items.AddRange(new object[] {
            "Center",
            "Mirror (inner)",
            "Mirror (outer)",
            "Justify"});
			this.comboBoxTextLayout.Location = new System.Drawing.Point(204, 121);
			this.comboBoxTextLayout.Name = "comboBoxTextLayout";
			this.comboBoxTextLayout.Size = new System.Drawing.Size(144, 21);
			this.comboBoxTextLayout.TabIndex = 9;
			this.comboBoxTextLayout.SelectedIndexChanged += new System.EventHandler(this.ComboBoxTextLayoutSelectedIndexChanged);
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
			// comboBoxBorderColor
			// 
			this.comboBoxBorderColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxBorderColor.FormattingEnabled = true;
			this.comboBoxBorderColor.Items.AddRange(new object[] {
            "None",
            "Auto",
            "Custom",
            "Inherit"});
			this.comboBoxBorderColor.Location = new System.Drawing.Point(204, 95);
			this.comboBoxBorderColor.Name = "comboBoxBorderColor";
			this.comboBoxBorderColor.Size = new System.Drawing.Size(84, 21);
			this.comboBoxBorderColor.TabIndex = 7;
			this.comboBoxBorderColor.SelectedIndexChanged += new System.EventHandler(this.ComboBoxBorderColorSelectedIndexChanged);
			// 
			// comboBoxTextColor
			// 
			this.comboBoxTextColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxTextColor.FormattingEnabled = true;
			this.comboBoxTextColor.Items.AddRange(new object[] {
            "Auto",
            "Custom",
            "Inherit"});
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
			// comboBoxBgColor
			// 
			this.comboBoxBgColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxBgColor.FormattingEnabled = true;
			this.comboBoxBgColor.Items.AddRange(new object[] {
            "Transparent",
            "Custom",
            "Inherit"});
			this.comboBoxBgColor.Location = new System.Drawing.Point(204, 43);
			this.comboBoxBgColor.Name = "comboBoxBgColor";
			this.comboBoxBgColor.Size = new System.Drawing.Size(84, 21);
			this.comboBoxBgColor.TabIndex = 3;
			this.comboBoxBgColor.SelectedIndexChanged += new System.EventHandler(this.ComboBoxBgColorSelectedIndexChanged);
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
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(6, 96);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(100, 20);
			this.label4.TabIndex = 0;
			this.label4.Text = "Border color";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(6, 70);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 20);
			this.label3.TabIndex = 0;
			this.label3.Text = "Text color";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(6, 44);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 20);
			this.label2.TabIndex = 0;
			this.label2.Text = "Background color";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(6, 122);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(100, 20);
			this.label5.TabIndex = 0;
			this.label5.Text = "Multiline text";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(6, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Location";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.numericUpDownExElevation);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.checkBoxShow);
			this.groupBox1.Controls.Add(this.comboBoxLeaderLine);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Controls.Add(this.buttonLeaderLine);
			this.groupBox1.Controls.Add(this.numericUpDownExAnchor);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.numericUpDownExLanding);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.comboBoxVerticalPosition);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.numericUpDownExLocation);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.comboBoxTextLayout);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.buttonBgColor);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.comboBoxBorderColor);
			this.groupBox1.Controls.Add(this.buttonTextColor);
			this.groupBox1.Controls.Add(this.comboBoxTextColor);
			this.groupBox1.Controls.Add(this.comboBoxBgColor);
			this.groupBox1.Controls.Add(this.buttonBorderColor);
			this.groupBox1.Location = new System.Drawing.Point(3, 3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(354, 281);
			this.groupBox1.TabIndex = 413;
			this.groupBox1.TabStop = false;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(6, 252);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(100, 20);
			this.label10.TabIndex = 0;
			this.label10.Text = "Elevation";
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numericUpDownExElevation
			// 
			this.numericUpDownExElevation.Location = new System.Drawing.Point(204, 249);
			this.numericUpDownExElevation.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.numericUpDownExElevation.Name = "numericUpDownExElevation";
			this.numericUpDownExElevation.Size = new System.Drawing.Size(144, 20);
			this.numericUpDownExElevation.TabIndex = 15;
			this.numericUpDownExElevation.Unit = "%";
			this.numericUpDownExElevation.ValueChanged += new System.EventHandler(this.NumericUpDownExElevationValueChanged);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(6, 200);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(82, 20);
			this.label8.TabIndex = 0;
			this.label8.Text = "Landing width";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
			// UserControlDataLabel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Name = "UserControlDataLabel";
			this.Size = new System.Drawing.Size(360, 300);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownExAnchor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownExLanding)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownExLocation)).EndInit();
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownExElevation)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.ComboBox comboBoxLeaderLine;
		private System.Windows.Forms.Button buttonLeaderLine;
		private System.Windows.Forms.Label label7;
		private WriterManager.NumericUpDownEx numericUpDownExAnchor;
		private System.Windows.Forms.Label label9;
		private WriterManager.NumericUpDownEx numericUpDownExLanding;
		private System.Windows.Forms.ComboBox comboBoxVerticalPosition;
		private System.Windows.Forms.Label label6;
		/// <summary>
		/// Shows the inner location percent or the outer offset percent, depending on the mode
		/// fixed in the constructor.
		/// </summary>
		private WriterManager.NumericUpDownEx numericUpDownExLocation;
		private System.Windows.Forms.ComboBox comboBoxTextLayout;
		private System.Windows.Forms.Button buttonBgColor;
		private System.Windows.Forms.ComboBox comboBoxBorderColor;
		private System.Windows.Forms.ComboBox comboBoxTextColor;
		private System.Windows.Forms.Button buttonBorderColor;
		private System.Windows.Forms.ComboBox comboBoxBgColor;
		private System.Windows.Forms.Button buttonTextColor;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox checkBoxShow;
		private System.Windows.Forms.ToolTip toolTipHints;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label10;
		private WriterManager.NumericUpDownEx numericUpDownExElevation;
	}
}
