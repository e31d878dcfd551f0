/*
 * Two modal settings dialogs. FormOptions copies settings from GlobalEnvironment into its controls
 * when it is built, and its handlers adjust dependent controls. It writes everything back only
 * when the caller invokes Save, which ends with GlobalEnvironment.ToXml. Its Debug tab switches
 * the log file on and opens program folders through Process.Start. FormSpacing writes each spacing
 * change straight into the WriterArea it was given and redraws it, so the area shows the result
 * while the dialog is open, and Restore brings back the spacing saved in its constructor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.ComponentModel;
using System.Linq;

using SMath;
using SMath.Manager;
using SMath.Controls;
using SMath.Math.Symbolic;
using SMath.Math.Numeric;

using System.Windows.Forms.Design;
using System.Drawing.Imaging;

using System.Drawing.Design;
using System.Web;

using System.Diagnostics;

using Tuple = SMath.Math.Symbolic.Tuple;

namespace WriterManager {
	/// <summary>
	/// Until Save runs, edited settings live only in the controls, so closing without Save leaves
	/// the globals as they were; the Debug tab's log file actions take effect at once.
	/// </summary>
	public class FormOptions : Form {

		#region Properties

		IContainer components;

		BackgroundWorker BgWorker;

		WriterArea WA;

		ComboBox comboBox102;
		Button button2;
		Button button1;
		ComboBox comboBox101;
		ComboBox comboBox201;

		TabControl tabControl1;
		TabPage tabPage1;
		TabPage tabPage2;
		Label label101;
		Label label102;
		Label label201;
		Label label202;
		TabPage tabPage4;
		Button button401;
		CheckBox checkBox401;
		Button button402;
		Label label401;
		Label label103;
		Button button407;
		Button button408;
		Button button406;
		/// <summary>
		/// Width percent for Custom wrap; ComboBox102SelectedIndexChanged shows it only for index
		/// 2.
		/// </summary>
		NumericUpDownEx numericUpDownEx101;
		Button button405;
		Button button404;
		Button button403;
		Label label1;

		#endregion

		#region Events

		public FormOptions(WriterArea wa) {

			InitializeComponent();

			this.WA = wa;

			// Combo indexes match WrapType values (None, Page, Custom); Save converts back by the
			// same index.
			this.comboBox102.SelectedIndex = (int)GlobalEnvironment.DefaultWrap;
			// Set after comboBox102, whose handler forces "Align to margins" for Page wrap, so the
			// stored value wins when loading.
			this.comboBox101.SelectedIndex = GlobalEnvironment.AlignToMargins ? 1 : 0;
			// The ratio is stored as a fraction and shown as a percent, e.g. 0.75 shows as 75.
			this.numericUpDownEx101.Value = (decimal)(GlobalEnvironment.DefaultWrapRatio * 100d);

			// Hide the warning before selecting the stored mode; that selection matches the
			// current mode, so it never shows the warning.
			label202.Visible = false;
			this.comboBox201.SelectedIndex = GlobalEnvironment.HtmlImgToClipboard == ImageSharingMode.DataURI ? 0 : 1;

			label401.Visible = GlobalEnvironment.PowerModeEnabled;
			// The Debug tab stays hidden unless power mode or the debug log is on; Ctrl+Shift+D on
			// the tabs toggles it.
			if (!GlobalEnvironment.PowerModeEnabled && !GlobalEnvironment.DebugLogEnabled) {
				this.tabControl1.TabPages.Remove(tabPage4);
			}
			// With no log path, the checkbox stays disabled, and CheckBox401CheckedChanged creates
			// no file from an empty path.
			if(String.IsNullOrEmpty(GlobalEnvironment.LogFile)) {
				this.checkBox401.Enabled = false;
				this.button401.Enabled = false;
				this.button402.Enabled = false;
			}
			else if(!File.Exists(GlobalEnvironment.LogFile)) {
				// The path is set but the file is missing: logging can still be switched on, which
				// creates the file, but Open and Clear stay off until then.
				this.button401.Enabled = false;
				this.button402.Enabled = false;
			}
			// Each folder button is turned off when its directory is unset or absent at the moment
			// the dialog opens.
			if(String.IsNullOrEmpty(GlobalEnvironment.DataDirectory) || !Directory.Exists(GlobalEnvironment.DataDirectory)) {
				this.button406.Enabled = false;
			}
			if(String.IsNullOrEmpty(GlobalEnvironment.TempDirectory) || !Directory.Exists(GlobalEnvironment.TempDirectory)) {
				this.button408.Enabled = false;
			}
			if(String.IsNullOrEmpty(GlobalEnvironment.SpellDirectory) || !Directory.Exists(GlobalEnvironment.SpellDirectory)) {
				this.button407.Enabled = false;
			}
			// Location is an empty string for an assembly loaded without a file on disk, which
			// leaves no folder to open.
			if(String.IsNullOrEmpty(Assembly.GetExecutingAssembly().Location)) {
				this.button405.Enabled = false;
			}
			// Checked starts false, so a true value here fires CheckBox401CheckedChanged. Opening
			// the dialog with logging on recreates a missing log file.
			this.checkBox401.Checked = GlobalEnvironment.DebugLogEnabled;

			this.tabControl1.KeyDown += new KeyEventHandler(this.tabControl1_KeyDown);

			this.BgWorker = new BackgroundWorker();
			this.BgWorker.WorkerReportsProgress = true;
		}

		void tabControl1_KeyDown(object sender, KeyEventArgs e) {
			// ModifierKeys must equal exactly Ctrl and Shift; with Alt also held down, the toggle
			// does nothing.
			if (Control.ModifierKeys == (Keys.Shift | Keys.Control) && e.KeyCode == Keys.D) {
				if (tabControl1.TabPages.Contains(tabPage4)) {
					tabControl1.TabPages.Remove(tabPage4);
				}
				else {
					// Add appends, which puts Debug back in its original last place.
					tabControl1.TabPages.Add(tabPage4);
				}
			}
		}

		void ComboBox102SelectedIndexChanged(object sender, EventArgs e) {
			// Index 2 is Custom, the only wrap with a width.
			if (this.comboBox102.SelectedIndex == 2) {
				this.numericUpDownEx101.Visible = true;
				this.label103.Visible = true;
			}
			else {
				this.numericUpDownEx101.Visible = false;
				this.label103.Visible = false;
				if (this.comboBox102.SelectedIndex == 1) {
					// Page wrap forces Align to margins (index 1); the user may change it back
					// afterwards, and Save keeps that choice.
					this.comboBox101.SelectedIndex = 1;
				}
			}
		}

		void ComboBox201SelectedIndexChanged(object sender, EventArgs e) {
			// Index 0 means embedded data URIs and any other index means temporary files, the same
			// mapping Save uses.
			ImageSharingMode imgMode = (comboBox201.SelectedIndex == 0 ? ImageSharingMode.DataURI : ImageSharingMode.TemporaryFile);
			// Warn only when the clipboard already holds writer data copied under a different
			// image mode.
			if (Clipboard.ContainsData("SMath.WriterData") && GlobalEnvironment.HtmlImgToClipboard != imgMode) {
				// Nothing here hides the label again, so once shown it stays until the dialog
				// closes, even if the old mode is reselected.
				label202.Visible = true;
			}
		}

		void CheckBox401CheckedChanged(object sender, EventArgs e) {
			// Unchecking never deletes the log file; this handler only creates the file when it is
			// missing and then enables its buttons.
			if(this.checkBox401.Checked && !String.IsNullOrEmpty(GlobalEnvironment.LogFile) && !File.Exists(GlobalEnvironment.LogFile)) {
				// Close releases the stream that File.Create returns, so the log file is not left
				// locked.
				File.Create(GlobalEnvironment.LogFile).Close();
				this.button401.Enabled = true;
				this.button402.Enabled = true;
			}
		}

		void Button401Click(object sender, EventArgs e) {
			if(!String.IsNullOrEmpty(GlobalEnvironment.LogFile)) {
				// Opens the log with whatever program the shell associates with its file type.
				Process.Start(GlobalEnvironment.LogFile);
			}
		}

		void Button402Click(object sender, EventArgs e) {
			if(!String.IsNullOrEmpty(GlobalEnvironment.LogFile)) {
				// Clears the log by recreating it as an empty file.
				File.Create(GlobalEnvironment.LogFile).Close();
			}
		}

		void Button403Click(object sender, EventArgs e) {
			if(!String.IsNullOrEmpty(GlobalProfile.ApplicationPath)) {
				Process.Start(GlobalProfile.ApplicationPath);
			}
		}

		void Button404Click(object sender, EventArgs e) {
			if(!String.IsNullOrEmpty(GlobalProfile.SettingsDirectory)) {
				// Unlike the other folder buttons, this one is not disabled at open when the
				// extensions folder is missing.
				Process.Start(Path.Combine(GlobalProfile.SettingsDirectory, "extensions"));
			}
		}

		void Button405Click(object sender, EventArgs e) {
			string path = Assembly.GetExecutingAssembly().Location;
			if(!String.IsNullOrEmpty(path)) {
				Process.Start(Path.GetDirectoryName(path));
			}
		}

		void Button406Click(object sender, EventArgs e) {
			if(!String.IsNullOrEmpty(GlobalEnvironment.DataDirectory)) {
				Process.Start(GlobalEnvironment.DataDirectory);
			}
		}

		void Button407Click(object sender, EventArgs e) {
			if(!String.IsNullOrEmpty(GlobalEnvironment.SpellDirectory)) {
				Process.Start(GlobalEnvironment.SpellDirectory);
			}
		}

		void Button408Click(object sender, EventArgs e) {
			if(!String.IsNullOrEmpty(GlobalEnvironment.TempDirectory)) {
				Process.Start(GlobalEnvironment.TempDirectory);
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Combo indexes map back to WrapType by position, and the percent spin value is divided by
		/// 100, so 120 stores 1.2; the ratio is saved even when Wrap is not Custom.
		/// </summary>
		public void Save() {

			GlobalEnvironment.DefaultWrap = (WrapType)Enum.ToObject(typeof(WrapType), this.comboBox102.SelectedIndex);
			GlobalEnvironment.DefaultWrapRatio = (double)(this.numericUpDownEx101.Value / 100m);
			GlobalEnvironment.AlignToMargins = this.comboBox101.SelectedIndex == 1;

			GlobalEnvironment.HtmlImgToClipboard = comboBox201.SelectedIndex == 0 ? ImageSharingMode.DataURI : ImageSharingMode.TemporaryFile;

			GlobalEnvironment.DebugLogEnabled = this.checkBox401.Checked;

			// Save does not take the spell check setting from this dialog; it resets it to the
			// default.
			GlobalEnvironment.SpellCheck = GlobalEnvironment.DefaultSpellCheck;

			// Persist last, after every global above has been set.
			GlobalEnvironment.ToXml();
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Designer Generated Code

		private delegate void Action();

		/// <summary>
		/// Handlers are attached here, so the constructor's later SelectedIndex and Checked
		/// assignments already run them.
		/// </summary>
		void InitializeComponent() {
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.comboBox201 = new System.Windows.Forms.ComboBox();
			this.comboBox101 = new System.Windows.Forms.ComboBox();
			this.comboBox102 = new System.Windows.Forms.ComboBox();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.label103 = new System.Windows.Forms.Label();
			this.numericUpDownEx101 = new NumericUpDownEx();
			this.label101 = new System.Windows.Forms.Label();
			this.label102 = new System.Windows.Forms.Label();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.label202 = new System.Windows.Forms.Label();
			this.label201 = new System.Windows.Forms.Label();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.label1 = new System.Windows.Forms.Label();
			this.button404 = new System.Windows.Forms.Button();
			this.button403 = new System.Windows.Forms.Button();
			this.button405 = new System.Windows.Forms.Button();
			this.button407 = new System.Windows.Forms.Button();
			this.button408 = new System.Windows.Forms.Button();
			this.button406 = new System.Windows.Forms.Button();
			this.label401 = new System.Windows.Forms.Label();
			this.button402 = new System.Windows.Forms.Button();
			this.button401 = new System.Windows.Forms.Button();
			this.checkBox401 = new System.Windows.Forms.CheckBox();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownEx101)).BeginInit();
			this.tabPage2.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(191, 202);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 1;
			this.button1.Text = "OK";
			this.button1.UseVisualStyleBackColor = true;
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(272, 202);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(75, 23);
			this.button2.TabIndex = 2;
			this.button2.Text = "Cancel";
			this.button2.UseVisualStyleBackColor = true;
			// 
			// comboBox201
			// 
			this.comboBox201.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox201.FormattingEnabled = true;
			this.comboBox201.Items.AddRange(new object[] {
			"Embedded data",
			"Temporary files"});
			this.comboBox201.Location = new System.Drawing.Point(178, 6);
			this.comboBox201.Name = "comboBox201";
			this.comboBox201.Size = new System.Drawing.Size(165, 21);
			this.comboBox201.TabIndex = 1;
			this.comboBox201.SelectedIndexChanged += new System.EventHandler(this.ComboBox201SelectedIndexChanged);
			// 
			// comboBox101
			// 
			this.comboBox101.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox101.FormattingEnabled = true;
			this.comboBox101.Items.AddRange(new object[] {
			"Default",
			"Align to margins"});
			this.comboBox101.Location = new System.Drawing.Point(178, 6);
			this.comboBox101.Name = "comboBox101";
			this.comboBox101.Size = new System.Drawing.Size(165, 21);
			this.comboBox101.TabIndex = 1;
			// 
			// comboBox102
			// 
			this.comboBox102.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox102.FormattingEnabled = true;
			this.comboBox102.Items.AddRange(new object[] {
			"None",
			"Page",
			"Custom"});
			this.comboBox102.Location = new System.Drawing.Point(178, 33);
			this.comboBox102.Name = "comboBox102";
			this.comboBox102.Size = new System.Drawing.Size(165, 21);
			this.comboBox102.TabIndex = 2;
			this.comboBox102.SelectedIndexChanged += new System.EventHandler(this.ComboBox102SelectedIndexChanged);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage4);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(359, 196);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.label103);
			this.tabPage1.Controls.Add(this.numericUpDownEx101);
			this.tabPage1.Controls.Add(this.label101);
			this.tabPage1.Controls.Add(this.label102);
			this.tabPage1.Controls.Add(this.comboBox101);
			this.tabPage1.Controls.Add(this.comboBox102);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(351, 170);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "New regions";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// label103
			// 
			this.label103.Location = new System.Drawing.Point(6, 60);
			this.label103.Name = "label103";
			this.label103.Size = new System.Drawing.Size(150, 21);
			this.label103.TabIndex = 0;
			this.label103.Text = "Width";
			this.label103.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label103.Visible = false;
			// 
			// numericUpDownEx101
			// 
			this.numericUpDownEx101.Location = new System.Drawing.Point(178, 60);
			this.numericUpDownEx101.Name = "numericUpDownEx101";
			this.numericUpDownEx101.Size = new System.Drawing.Size(165, 20);
			this.numericUpDownEx101.TabIndex = 3;
			this.numericUpDownEx101.Unit = "%";
			this.numericUpDownEx101.Visible = false;
			// 
			// label101
			// 
			this.label101.Location = new System.Drawing.Point(6, 6);
			this.label101.Name = "label101";
			this.label101.Size = new System.Drawing.Size(150, 21);
			this.label101.TabIndex = 0;
			this.label101.Text = "Position";
			this.label101.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label102
			// 
			this.label102.Location = new System.Drawing.Point(6, 33);
			this.label102.Name = "label102";
			this.label102.Size = new System.Drawing.Size(150, 21);
			this.label102.TabIndex = 0;
			this.label102.Text = "Wrap";
			this.label102.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.label202);
			this.tabPage2.Controls.Add(this.label201);
			this.tabPage2.Controls.Add(this.comboBox201);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.Size = new System.Drawing.Size(351, 170);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Clipboard";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// label202
			// 
			this.label202.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.5F, System.Drawing.FontStyle.Bold);
			this.label202.ForeColor = System.Drawing.Color.Red;
			this.label202.Location = new System.Drawing.Point(10, 33);
			this.label202.Name = "label202";
			this.label202.Size = new System.Drawing.Size(330, 21);
			this.label202.TabIndex = 0;
			this.label202.Text = "changes will be applied to the further COPY actions";
			this.label202.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label201
			// 
			this.label201.Location = new System.Drawing.Point(6, 6);
			this.label201.Name = "label201";
			this.label201.Size = new System.Drawing.Size(150, 21);
			this.label201.TabIndex = 0;
			this.label201.Text = "Share HTML images using";
			this.label201.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.label1);
			this.tabPage4.Controls.Add(this.button404);
			this.tabPage4.Controls.Add(this.button403);
			this.tabPage4.Controls.Add(this.button405);
			this.tabPage4.Controls.Add(this.button407);
			this.tabPage4.Controls.Add(this.button408);
			this.tabPage4.Controls.Add(this.button406);
			this.tabPage4.Controls.Add(this.label401);
			this.tabPage4.Controls.Add(this.button402);
			this.tabPage4.Controls.Add(this.button401);
			this.tabPage4.Controls.Add(this.checkBox401);
			this.tabPage4.Location = new System.Drawing.Point(4, 22);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage4.Size = new System.Drawing.Size(351, 170);
			this.tabPage4.TabIndex = 2;
			this.tabPage4.Text = "Debug";
			this.tabPage4.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 38);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(130, 23);
			this.label1.TabIndex = 10;
			this.label1.Text = "Meaningful directories:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// button404
			// 
			this.button404.CausesValidation = false;
			this.button404.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button404.Location = new System.Drawing.Point(126, 64);
			this.button404.Name = "button404";
			this.button404.Size = new System.Drawing.Size(94, 23);
			this.button404.TabIndex = 5;
			this.button404.Text = "Extensions";
			this.button404.UseVisualStyleBackColor = true;
			this.button404.Click += new System.EventHandler(this.Button404Click);
			// 
			// button403
			// 
			this.button403.CausesValidation = false;
			this.button403.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button403.Location = new System.Drawing.Point(26, 64);
			this.button403.Name = "button403";
			this.button403.Size = new System.Drawing.Size(94, 23);
			this.button403.TabIndex = 4;
			this.button403.Text = "SMath Studio";
			this.button403.UseVisualStyleBackColor = true;
			this.button403.Click += new System.EventHandler(this.Button403Click);
			// 
			// button405
			// 
			this.button405.CausesValidation = false;
			this.button405.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button405.Location = new System.Drawing.Point(226, 64);
			this.button405.Name = "button405";
			this.button405.Size = new System.Drawing.Size(94, 23);
			this.button405.TabIndex = 6;
			this.button405.Text = "Assembly Directory";
			this.button405.UseVisualStyleBackColor = true;
			this.button405.Click += new System.EventHandler(this.Button405Click);
			// 
			// button407
			// 
			this.button407.CausesValidation = false;
			this.button407.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button407.Location = new System.Drawing.Point(126, 93);
			this.button407.Name = "button407";
			this.button407.Size = new System.Drawing.Size(94, 23);
			this.button407.TabIndex = 7;
			this.button407.Text = "SpellCheck Directory";
			this.button407.UseVisualStyleBackColor = true;
			this.button407.Click += new System.EventHandler(this.Button407Click);
			// 
			// button408
			// 
			this.button408.CausesValidation = false;
			this.button408.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button408.Location = new System.Drawing.Point(226, 93);
			this.button408.Name = "button408";
			this.button408.Size = new System.Drawing.Size(94, 23);
			this.button408.TabIndex = 8;
			this.button408.Text = "Temp Directory";
			this.button408.UseVisualStyleBackColor = true;
			this.button408.Click += new System.EventHandler(this.Button408Click);
			// 
			// button406
			// 
			this.button406.CausesValidation = false;
			this.button406.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button406.Location = new System.Drawing.Point(26, 93);
			this.button406.Name = "button406";
			this.button406.Size = new System.Drawing.Size(94, 23);
			this.button406.TabIndex = 7;
			this.button406.Text = "Data Directory";
			this.button406.UseVisualStyleBackColor = true;
			this.button406.Click += new System.EventHandler(this.Button406Click);
			// 
			// label401
			// 
			this.label401.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.5F, System.Drawing.FontStyle.Bold);
			this.label401.ForeColor = System.Drawing.Color.Red;
			this.label401.Location = new System.Drawing.Point(8, 119);
			this.label401.Name = "label401";
			this.label401.Size = new System.Drawing.Size(335, 48);
			this.label401.TabIndex = 0;
			this.label401.Text = "POWER MODE ENABLED";
			this.label401.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// button402
			// 
			this.button402.CausesValidation = false;
			this.button402.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button402.Location = new System.Drawing.Point(281, 6);
			this.button402.Name = "button402";
			this.button402.Size = new System.Drawing.Size(62, 23);
			this.button402.TabIndex = 3;
			this.button402.Text = "CLEAR";
			this.button402.UseVisualStyleBackColor = true;
			this.button402.Click += new System.EventHandler(this.Button402Click);
			// 
			// button401
			// 
			this.button401.CausesValidation = false;
			this.button401.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button401.Location = new System.Drawing.Point(213, 6);
			this.button401.Name = "button401";
			this.button401.Size = new System.Drawing.Size(62, 23);
			this.button401.TabIndex = 2;
			this.button401.Text = "OPEN";
			this.button401.UseVisualStyleBackColor = true;
			this.button401.Click += new System.EventHandler(this.Button401Click);
			// 
			// checkBox401
			// 
			this.checkBox401.Location = new System.Drawing.Point(8, 6);
			this.checkBox401.Name = "checkBox401";
			this.checkBox401.Size = new System.Drawing.Size(92, 21);
			this.checkBox401.TabIndex = 1;
			this.checkBox401.Text = "Enable LOG";
			this.checkBox401.UseVisualStyleBackColor = true;
			this.checkBox401.CheckedChanged += new System.EventHandler(this.CheckBox401CheckedChanged);
			// 
			// FormOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(359, 232);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.button2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormOptions";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Options";
			this.TopMost = true;
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownEx101)).EndInit();
			this.tabPage2.ResumeLayout(false);
			this.tabPage4.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}

	/// <summary>
	/// Edits a WriterArea's line spacing in two modes: Multiple, a factor from 1 in 0.25 steps with
	/// two decimals, and Exactly, whole points from 0.
	/// </summary>
	public class FormSpacing : Form {

		#region Properties

		IContainer components;

		ToolTip toolTip1;
		WriterArea WA;

		ComboBox comboBox1;
		NumericUpDownEx numericUpDownEx1;
		Panel pnlOptions;
		Button button2;
		Button button1;

		/// <summary>
		/// The area's spacing and mode when the dialog opened, put back by Restore.
		/// </summary>
		float LineSpacingBackup;
		bool IsExactLineSpacingBackup;
		#endregion

		#region Events

		public FormSpacing(WriterArea region) {

			InitializeComponent();

			WA = region;

			// Take the backups before setting comboBox1, because that fires
			// ComboBox1SelectedIndexChanged, which sets the spin value and so writes a new spacing
			// into the area.
			LineSpacingBackup = region.LineSpacing;
			IsExactLineSpacingBackup = region.IsExactLineSpacing;

			// SelectedIndex starts at -1, so either 0 or 1 changes it and runs
			// ComboBox1SelectedIndexChanged, which sets up the spin box for the area's mode.
			this.comboBox1.SelectedIndex = region.IsExactLineSpacing ? 1 : 0;
		}

		void PnlOptionsPaint(object sender, PaintEventArgs e) {
			using (Pen pen = new Pen(Color.FromArgb(255, 223, 223, 223)))
				e.Graphics.DrawLine(pen, 0, pnlOptions.Height - 1, pnlOptions.Width, pnlOptions.Height - 1);
			base.OnPaint(e);
		}

		void ComboBox1SelectedIndexChanged(object sender, EventArgs e) {
			if(comboBox1.SelectedIndex == 1) {
				// Set Minimum and Increment before Value so the new value is checked against the
				// new mode's range.
				numericUpDownEx1.Minimum = 0;
				numericUpDownEx1.Increment = 1;
				numericUpDownEx1.DecimalPlaces = 0;
				numericUpDownEx1.Unit = "pt";
				// The area's mode is read before this Value change updates it. Switching from
				// multiple to exact starts at 6 pt instead of turning a line factor into points.
				numericUpDownEx1.Value = WA.IsExactLineSpacing ? (decimal)WA.LineSpacing : 6;
				toolTip1.SetToolTip(numericUpDownEx1, "points");
			}
			else {
				numericUpDownEx1.Minimum = 1;
				numericUpDownEx1.Increment = 0.25M;
				numericUpDownEx1.DecimalPlaces = 2;
				numericUpDownEx1.Unit = "em";
				// Switching from exact back to multiple starts at 1.15 lines instead of reading a
				// point value as a factor.
				numericUpDownEx1.Value = WA.IsExactLineSpacing ? 1.15M : (decimal)WA.LineSpacing;
				toolTip1.SetToolTip(numericUpDownEx1, "lines");
			}
		}

		void NumericUpDown1ValueChanged(object sender, EventArgs e) {
			// Every value change is applied to the area at once as a live preview; Restore puts
			// back the values taken when the dialog opened.
			WA.IsExactLineSpacing = (comboBox1.SelectedIndex == 1);
			WA.LineSpacing = (float)numericUpDownEx1.Value;

			WA.Refresh();
		}

		public void Restore() {
			// Restore resets only the area; the dialog's controls keep whatever was last entered.
			WA.LineSpacing = LineSpacingBackup;
			WA.IsExactLineSpacing = IsExactLineSpacingBackup;

			WA.Refresh();
		}

		#endregion

		#region Dispose

		/// <summary>
		/// components holds toolTip1, so disposing the form also disposes the tooltip.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Designer Generated Code

		/// <summary>
		/// The designer's Value of 2 and empty unit last only until the constructor selects a mode;
		/// ValueChanged is attached after Value is set, so that first 2 never reaches WA.
		/// </summary>
		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.pnlOptions = new System.Windows.Forms.Panel();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.numericUpDownEx1 = new NumericUpDownEx();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.pnlOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownEx1)).BeginInit();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(100, 47);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 7;
			this.button1.Text = "OK";
			this.button1.UseVisualStyleBackColor = true;
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(176, 47);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(75, 23);
			this.button2.TabIndex = 8;
			this.button2.Text = "Cancel";
			this.button2.UseVisualStyleBackColor = true;
			// 
			// pnlOptions
			// 
			this.pnlOptions.BackColor = System.Drawing.SystemColors.Window;
			this.pnlOptions.Controls.Add(this.comboBox1);
			this.pnlOptions.Controls.Add(this.numericUpDownEx1);
			this.pnlOptions.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlOptions.Location = new System.Drawing.Point(0, 0);
			this.pnlOptions.Name = "pnlOptions";
			this.pnlOptions.Size = new System.Drawing.Size(259, 40);
			this.pnlOptions.TabIndex = 6;
			this.pnlOptions.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlOptionsPaint);
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.FormattingEnabled = true;
			this.comboBox1.Items.AddRange(new object[] {
			"Multiple",
			"Exactly"});
			this.comboBox1.Location = new System.Drawing.Point(8, 8);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(120, 21);
			this.comboBox1.TabIndex = 2;
			this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.ComboBox1SelectedIndexChanged);
			// 
			// numericUpDownEx1
			// 
			this.numericUpDownEx1.DecimalPlaces = 2;
			this.numericUpDownEx1.Increment = new decimal(new int[] {
			25,
			0,
			0,
			131072});
			this.numericUpDownEx1.Location = new System.Drawing.Point(132, 9);
			this.numericUpDownEx1.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.numericUpDownEx1.Name = "numericUpDownEx1";
			this.numericUpDownEx1.Size = new System.Drawing.Size(120, 20);
			this.numericUpDownEx1.TabIndex = 1;
			this.numericUpDownEx1.Unit = "";
			this.numericUpDownEx1.Value = new decimal(new int[] {
			2,
			0,
			0,
			0});
			this.numericUpDownEx1.ValueChanged += new System.EventHandler(this.NumericUpDown1ValueChanged);
			// 
			// FormSpacing
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(259, 78);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.pnlOptions);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormSpacing";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Line spacing";
			this.TopMost = true;
			this.pnlOptions.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownEx1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
