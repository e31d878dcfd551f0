/*
 * Shows a fixed dialog with statistics for a WriterArea: counts for the whole text, counts for the
 * current selection, and the region's size in pixels, millimetres and inches. The constructor
 * builds the controls, turns the region's glyphs into a string, and fills read-only text boxes
 * using the two private counting helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using SMath.Manager; using SMath.Controls;
using SMath.Drawing;

namespace WriterManager
{
	public class FormStatistics : Form
	{
		#region Fields
		private IContainer components;
		private Label label104;
		private Button button1;
		private Label label105;
		private Label label106;
		private Label label101;
		private Label label102;
		private TabControl tabControl1;
		private TabPage tabPage1;
		private Label label103;
		private TabPage tabPage2;
		private TabPage tabPage3;
		private Label label301;
		private TextBox textBox106;
		private TextBox textBox105;
		private TextBox textBox104;
		private TextBox textBox103;
		private TextBox textBox102;
		private TextBox textBox101;
		private TextBox textBox206;
		private TextBox textBox205;
		private TextBox textBox204;
		private TextBox textBox203;
		private TextBox textBox202;
		private TextBox textBox201;
		private Label label203;
		private Label label201;
		private Label label204;
		private Label label1202;
		private Label label205;
		private Label label206;
		private Label label307;
		private Label label306;
		private TextBox textBox306;
		private TextBox textBox305;
		private Label label305;
		private Label label304;
		private TextBox textBox304;
		private TextBox textBox303;
		private Label label303;
		private Label label302;
		private TextBox textBox302;
		private TextBox textBox301;
		#endregion

		#region Constructor
		public FormStatistics(WriterArea region)
		{
			InitializeComponent();

			// The object replacement character is stripped so embedded objects add nothing to the
			// character or word counts.
			string all = region.GlyphsToString(0, region.Glyphs.Count - 1).Replace("￼", "");
			// A word is any run of non-whitespace characters, so "a  b\nc" counts 3.
			MatchCollection words = Regex.Matches(all, @"[\S]+");

			textBox101.Text = string.Format("{0}", region.Paragraphs.Count);
			textBox102.Text = string.Format("{0}", region.Lines.Count);
			textBox103.Text = string.Format("{0}", CountSentences(all));
			textBox104.Text = string.Format("{0}", words.Count);
			// Newlines are removed before taking the length, so "ab c\nd" gives 5.
			textBox105.Text = string.Format("{0}", all.Replace("\n", "").Length);
			textBox106.Text = string.Format("{0}", CountNonWhitespaces(all));

			// The Selection tab is kept and shown only for a text selection; otherwise it is
			// removed.
			if (region.HasSelection() && !region.IsObjectSelected())
			{
				string text = region.GlyphsToString(region.SelectionStart, region.SelectionEnd).Replace("￼", "");
				words = Regex.Matches(text, @"[\S]+");

				// Paragraph and line counts are inclusive index spans, so a selection from
				// paragraph 2 to paragraph 4 gives 3.
				textBox201.Text = string.Format("{0}", 1 + region.GetParagraphIndex(region.SelectionEnd) - region.GetParagraphIndex(region.SelectionStart));
				textBox202.Text = string.Format("{0}", 1 + region.Glyphs[region.SelectionEnd].Line - region.Glyphs[region.SelectionStart].Line);
				textBox203.Text = string.Format("{0}", CountSentences(text));
				textBox204.Text = string.Format("{0}", words.Count);
				textBox205.Text = string.Format("{0}", text.Replace("\n", "").Length);
				textBox206.Text = string.Format("{0}", CountNonWhitespaces(text));
				
				tabControl1.SelectedTab = tabPage2;
			}
			else
				tabControl1.TabPages.Remove(tabPage2);

			textBox301.Text = string.Format("{0:0}", region.Width);
			textBox302.Text = string.Format("{0:0}", region.Height);
			// Pixels are converted at 96 per inch and 25.4 mm per inch, so a width of 192 shows
			// 50.8 mm and 2.00 in.
			textBox303.Text = string.Format("{0:0.0}", region.Width * 25.4 / 96.0);
			textBox304.Text = string.Format("{0:0.0}", region.Height * 25.4 / 96.0);
			textBox305.Text = string.Format("{0:0.00}", region.Width / 96.0f);
			textBox306.Text = string.Format("{0:0.00}", region.Height / 96.0f);
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Returns the number of characters that are not whitespace; spaces, tabs and newlines are
		/// all skipped, and an empty string gives 0.
		/// </summary>
		private int CountNonWhitespaces(string text)
		{
			int count = 0;
			if (text.Length > 0)
				for (int i = 0; i < text.Length; i++)
				{
					if (!char.IsWhiteSpace(text[i]) && text[i] != '\n')
						count++;
				}

			return count;
		}

		/// <summary>
		/// Counts a sentence at the last character, at '.', '!' or '?' followed by whitespace, and
		/// at a newline not preceded by a newline or terminator. "Hi. Yo\nOk" gives 3. Because the
		/// last-character test is checked first, text[i + 1] is never read past the end.
		/// </summary>
		private int CountSentences(string text)
		{
			int count = 0;
			if (text.Length > 0)
				for (int i = 0; i < text.Length; i++)
				{
					if ((i == text.Length - 1) ||					//	последний символ
						(i > 0 && (text[i] == '.' || text[i] == '!' || text[i] == '?')
							&& (text[i + 1] == '\n' || Char.IsWhiteSpace(text[i + 1])))
						|| (i > 0 && text[i] == '\n' && text[i - 1] != '\n' && text[i - 1] != '.' && text[i - 1] != '!' && text[i - 1] != '?'))
					{
						count++;
					}
				}

			return count;
		}
		#endregion

		#region IDisposable overrides
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The OK button carries DialogResult.OK, so it closes the dialog when it is shown modally.
		/// </summary>
		private void InitializeComponent()
		{
			this.button1 = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.textBox106 = new System.Windows.Forms.TextBox();
			this.textBox105 = new System.Windows.Forms.TextBox();
			this.textBox104 = new System.Windows.Forms.TextBox();
			this.textBox103 = new System.Windows.Forms.TextBox();
			this.textBox102 = new System.Windows.Forms.TextBox();
			this.textBox101 = new System.Windows.Forms.TextBox();
			this.label103 = new System.Windows.Forms.Label();
			this.label101 = new System.Windows.Forms.Label();
			this.label104 = new System.Windows.Forms.Label();
			this.label102 = new System.Windows.Forms.Label();
			this.label105 = new System.Windows.Forms.Label();
			this.label106 = new System.Windows.Forms.Label();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.textBox206 = new System.Windows.Forms.TextBox();
			this.textBox205 = new System.Windows.Forms.TextBox();
			this.textBox204 = new System.Windows.Forms.TextBox();
			this.textBox203 = new System.Windows.Forms.TextBox();
			this.textBox202 = new System.Windows.Forms.TextBox();
			this.textBox201 = new System.Windows.Forms.TextBox();
			this.label203 = new System.Windows.Forms.Label();
			this.label201 = new System.Windows.Forms.Label();
			this.label204 = new System.Windows.Forms.Label();
			this.label1202 = new System.Windows.Forms.Label();
			this.label205 = new System.Windows.Forms.Label();
			this.label206 = new System.Windows.Forms.Label();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.label307 = new System.Windows.Forms.Label();
			this.label306 = new System.Windows.Forms.Label();
			this.textBox306 = new System.Windows.Forms.TextBox();
			this.textBox305 = new System.Windows.Forms.TextBox();
			this.label305 = new System.Windows.Forms.Label();
			this.label304 = new System.Windows.Forms.Label();
			this.textBox304 = new System.Windows.Forms.TextBox();
			this.textBox303 = new System.Windows.Forms.TextBox();
			this.label303 = new System.Windows.Forms.Label();
			this.label302 = new System.Windows.Forms.Label();
			this.textBox302 = new System.Windows.Forms.TextBox();
			this.textBox301 = new System.Windows.Forms.TextBox();
			this.label301 = new System.Windows.Forms.Label();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(272, 203);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 1;
			this.button1.Text = "OK";
			this.button1.UseVisualStyleBackColor = true;
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(359, 197);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.textBox106);
			this.tabPage1.Controls.Add(this.textBox105);
			this.tabPage1.Controls.Add(this.textBox104);
			this.tabPage1.Controls.Add(this.textBox103);
			this.tabPage1.Controls.Add(this.textBox102);
			this.tabPage1.Controls.Add(this.textBox101);
			this.tabPage1.Controls.Add(this.label103);
			this.tabPage1.Controls.Add(this.label101);
			this.tabPage1.Controls.Add(this.label104);
			this.tabPage1.Controls.Add(this.label102);
			this.tabPage1.Controls.Add(this.label105);
			this.tabPage1.Controls.Add(this.label106);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(351, 171);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Text";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// textBox106
			// 
			this.textBox106.Location = new System.Drawing.Point(181, 141);
			this.textBox106.Name = "textBox106";
			this.textBox106.ReadOnly = true;
			this.textBox106.Size = new System.Drawing.Size(161, 20);
			this.textBox106.TabIndex = 11;
			// 
			// textBox105
			// 
			this.textBox105.Location = new System.Drawing.Point(181, 115);
			this.textBox105.Name = "textBox105";
			this.textBox105.ReadOnly = true;
			this.textBox105.Size = new System.Drawing.Size(161, 20);
			this.textBox105.TabIndex = 9;
			// 
			// textBox104
			// 
			this.textBox104.Location = new System.Drawing.Point(181, 89);
			this.textBox104.Name = "textBox104";
			this.textBox104.ReadOnly = true;
			this.textBox104.Size = new System.Drawing.Size(161, 20);
			this.textBox104.TabIndex = 7;
			// 
			// textBox103
			// 
			this.textBox103.Location = new System.Drawing.Point(181, 63);
			this.textBox103.Name = "textBox103";
			this.textBox103.ReadOnly = true;
			this.textBox103.Size = new System.Drawing.Size(161, 20);
			this.textBox103.TabIndex = 5;
			// 
			// textBox102
			// 
			this.textBox102.Location = new System.Drawing.Point(181, 37);
			this.textBox102.Name = "textBox102";
			this.textBox102.ReadOnly = true;
			this.textBox102.Size = new System.Drawing.Size(161, 20);
			this.textBox102.TabIndex = 3;
			// 
			// textBox101
			// 
			this.textBox101.Location = new System.Drawing.Point(181, 11);
			this.textBox101.Name = "textBox101";
			this.textBox101.ReadOnly = true;
			this.textBox101.Size = new System.Drawing.Size(161, 20);
			this.textBox101.TabIndex = 1;
			// 
			// label103
			// 
			this.label103.Location = new System.Drawing.Point(3, 63);
			this.label103.Name = "label103";
			this.label103.Size = new System.Drawing.Size(159, 20);
			this.label103.TabIndex = 4;
			this.label103.Text = "Sentences";
			this.label103.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label101
			// 
			this.label101.Location = new System.Drawing.Point(3, 11);
			this.label101.Name = "label101";
			this.label101.Size = new System.Drawing.Size(159, 20);
			this.label101.TabIndex = 0;
			this.label101.Text = "Paragraphs";
			this.label101.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label104
			// 
			this.label104.Location = new System.Drawing.Point(3, 89);
			this.label104.Name = "label104";
			this.label104.Size = new System.Drawing.Size(159, 20);
			this.label104.TabIndex = 6;
			this.label104.Text = "Words";
			this.label104.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label102
			// 
			this.label102.Location = new System.Drawing.Point(3, 37);
			this.label102.Name = "label102";
			this.label102.Size = new System.Drawing.Size(159, 20);
			this.label102.TabIndex = 2;
			this.label102.Text = "Lines";
			this.label102.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label105
			// 
			this.label105.Location = new System.Drawing.Point(3, 115);
			this.label105.Name = "label105";
			this.label105.Size = new System.Drawing.Size(159, 20);
			this.label105.TabIndex = 8;
			this.label105.Text = "Characters (including spaces)";
			this.label105.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label106
			// 
			this.label106.Location = new System.Drawing.Point(3, 141);
			this.label106.Name = "label106";
			this.label106.Size = new System.Drawing.Size(159, 20);
			this.label106.TabIndex = 10;
			this.label106.Text = "Characters (excluding spaces)";
			this.label106.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.textBox206);
			this.tabPage2.Controls.Add(this.textBox205);
			this.tabPage2.Controls.Add(this.textBox204);
			this.tabPage2.Controls.Add(this.textBox203);
			this.tabPage2.Controls.Add(this.textBox202);
			this.tabPage2.Controls.Add(this.textBox201);
			this.tabPage2.Controls.Add(this.label203);
			this.tabPage2.Controls.Add(this.label201);
			this.tabPage2.Controls.Add(this.label204);
			this.tabPage2.Controls.Add(this.label1202);
			this.tabPage2.Controls.Add(this.label205);
			this.tabPage2.Controls.Add(this.label206);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.Size = new System.Drawing.Size(350, 171);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Selection";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// textBox206
			// 
			this.textBox206.Location = new System.Drawing.Point(181, 141);
			this.textBox206.Name = "textBox206";
			this.textBox206.ReadOnly = true;
			this.textBox206.Size = new System.Drawing.Size(161, 20);
			this.textBox206.TabIndex = 11;
			// 
			// textBox205
			// 
			this.textBox205.Location = new System.Drawing.Point(181, 115);
			this.textBox205.Name = "textBox205";
			this.textBox205.ReadOnly = true;
			this.textBox205.Size = new System.Drawing.Size(161, 20);
			this.textBox205.TabIndex = 9;
			// 
			// textBox204
			// 
			this.textBox204.Location = new System.Drawing.Point(181, 89);
			this.textBox204.Name = "textBox204";
			this.textBox204.ReadOnly = true;
			this.textBox204.Size = new System.Drawing.Size(161, 20);
			this.textBox204.TabIndex = 7;
			// 
			// textBox203
			// 
			this.textBox203.Location = new System.Drawing.Point(181, 63);
			this.textBox203.Name = "textBox203";
			this.textBox203.ReadOnly = true;
			this.textBox203.Size = new System.Drawing.Size(161, 20);
			this.textBox203.TabIndex = 5;
			// 
			// textBox202
			// 
			this.textBox202.Location = new System.Drawing.Point(181, 37);
			this.textBox202.Name = "textBox202";
			this.textBox202.ReadOnly = true;
			this.textBox202.Size = new System.Drawing.Size(161, 20);
			this.textBox202.TabIndex = 3;
			// 
			// textBox201
			// 
			this.textBox201.Location = new System.Drawing.Point(181, 11);
			this.textBox201.Name = "textBox201";
			this.textBox201.ReadOnly = true;
			this.textBox201.Size = new System.Drawing.Size(161, 20);
			this.textBox201.TabIndex = 1;
			// 
			// label203
			// 
			this.label203.Location = new System.Drawing.Point(3, 63);
			this.label203.Name = "label203";
			this.label203.Size = new System.Drawing.Size(159, 20);
			this.label203.TabIndex = 4;
			this.label203.Text = "Sentences";
			this.label203.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label201
			// 
			this.label201.Location = new System.Drawing.Point(3, 11);
			this.label201.Name = "label201";
			this.label201.Size = new System.Drawing.Size(159, 20);
			this.label201.TabIndex = 0;
			this.label201.Text = "Paragraphs";
			this.label201.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label204
			// 
			this.label204.Location = new System.Drawing.Point(3, 89);
			this.label204.Name = "label204";
			this.label204.Size = new System.Drawing.Size(159, 20);
			this.label204.TabIndex = 6;
			this.label204.Text = "Words";
			this.label204.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1202
			// 
			this.label1202.Location = new System.Drawing.Point(3, 37);
			this.label1202.Name = "label1202";
			this.label1202.Size = new System.Drawing.Size(159, 20);
			this.label1202.TabIndex = 2;
			this.label1202.Text = "Lines";
			this.label1202.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label205
			// 
			this.label205.Location = new System.Drawing.Point(3, 115);
			this.label205.Name = "label205";
			this.label205.Size = new System.Drawing.Size(159, 20);
			this.label205.TabIndex = 8;
			this.label205.Text = "Characters (including spaces)";
			this.label205.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label206
			// 
			this.label206.Location = new System.Drawing.Point(3, 141);
			this.label206.Name = "label206";
			this.label206.Size = new System.Drawing.Size(159, 20);
			this.label206.TabIndex = 10;
			this.label206.Text = "Characters (excluding spaces)";
			this.label206.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.label307);
			this.tabPage3.Controls.Add(this.label306);
			this.tabPage3.Controls.Add(this.textBox306);
			this.tabPage3.Controls.Add(this.textBox305);
			this.tabPage3.Controls.Add(this.label305);
			this.tabPage3.Controls.Add(this.label304);
			this.tabPage3.Controls.Add(this.textBox304);
			this.tabPage3.Controls.Add(this.textBox303);
			this.tabPage3.Controls.Add(this.label303);
			this.tabPage3.Controls.Add(this.label302);
			this.tabPage3.Controls.Add(this.textBox302);
			this.tabPage3.Controls.Add(this.textBox301);
			this.tabPage3.Controls.Add(this.label301);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage3.Size = new System.Drawing.Size(350, 171);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "Region";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// label307
			// 
			this.label307.Location = new System.Drawing.Point(317, 63);
			this.label307.Name = "label307";
			this.label307.Size = new System.Drawing.Size(27, 20);
			this.label307.TabIndex = 12;
			this.label307.Text = "in";
			this.label307.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label306
			// 
			this.label306.Location = new System.Drawing.Point(242, 63);
			this.label306.Name = "label306";
			this.label306.Size = new System.Drawing.Size(10, 20);
			this.label306.TabIndex = 10;
			this.label306.Text = "x";
			this.label306.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBox306
			// 
			this.textBox306.Location = new System.Drawing.Point(256, 63);
			this.textBox306.Name = "textBox306";
			this.textBox306.ReadOnly = true;
			this.textBox306.Size = new System.Drawing.Size(56, 20);
			this.textBox306.TabIndex = 11;
			// 
			// textBox305
			// 
			this.textBox305.Location = new System.Drawing.Point(182, 63);
			this.textBox305.Name = "textBox305";
			this.textBox305.ReadOnly = true;
			this.textBox305.Size = new System.Drawing.Size(56, 20);
			this.textBox305.TabIndex = 9;
			// 
			// label305
			// 
			this.label305.Location = new System.Drawing.Point(317, 37);
			this.label305.Name = "label305";
			this.label305.Size = new System.Drawing.Size(27, 20);
			this.label305.TabIndex = 8;
			this.label305.Text = "mm";
			this.label305.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label304
			// 
			this.label304.Location = new System.Drawing.Point(242, 37);
			this.label304.Name = "label304";
			this.label304.Size = new System.Drawing.Size(10, 20);
			this.label304.TabIndex = 6;
			this.label304.Text = "x";
			this.label304.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBox304
			// 
			this.textBox304.Location = new System.Drawing.Point(256, 37);
			this.textBox304.Name = "textBox304";
			this.textBox304.ReadOnly = true;
			this.textBox304.Size = new System.Drawing.Size(56, 20);
			this.textBox304.TabIndex = 7;
			// 
			// textBox303
			// 
			this.textBox303.Location = new System.Drawing.Point(182, 37);
			this.textBox303.Name = "textBox303";
			this.textBox303.ReadOnly = true;
			this.textBox303.Size = new System.Drawing.Size(56, 20);
			this.textBox303.TabIndex = 5;
			// 
			// label303
			// 
			this.label303.Location = new System.Drawing.Point(317, 11);
			this.label303.Name = "label303";
			this.label303.Size = new System.Drawing.Size(27, 20);
			this.label303.TabIndex = 4;
			this.label303.Text = "px";
			this.label303.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label302
			// 
			this.label302.Location = new System.Drawing.Point(242, 11);
			this.label302.Name = "label302";
			this.label302.Size = new System.Drawing.Size(10, 20);
			this.label302.TabIndex = 2;
			this.label302.Text = "x";
			this.label302.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBox302
			// 
			this.textBox302.Location = new System.Drawing.Point(256, 11);
			this.textBox302.Name = "textBox302";
			this.textBox302.ReadOnly = true;
			this.textBox302.Size = new System.Drawing.Size(56, 20);
			this.textBox302.TabIndex = 3;
			// 
			// textBox301
			// 
			this.textBox301.Location = new System.Drawing.Point(182, 11);
			this.textBox301.Name = "textBox301";
			this.textBox301.ReadOnly = true;
			this.textBox301.Size = new System.Drawing.Size(56, 20);
			this.textBox301.TabIndex = 1;
			// 
			// label301
			// 
			this.label301.Location = new System.Drawing.Point(3, 11);
			this.label301.Name = "label301";
			this.label301.Size = new System.Drawing.Size(159, 20);
			this.label301.TabIndex = 0;
			this.label301.Text = "Size";
			this.label301.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// FormStatistics
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(359, 234);
			this.ControlBox = false;
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.button1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FormStatistics";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Statistics";
			this.TopMost = true;
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.tabPage2.ResumeLayout(false);
			this.tabPage2.PerformLayout();
			this.tabPage3.ResumeLayout(false);
			this.tabPage3.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
