/*
 * Collects the shown text and the target of a hyperlink in a fixed-size modal dialog. The
 * constructor fills both boxes from the caller's values and focuses the text box when no text was
 * given, otherwise the target box. After the dialog closes, the caller reads LinkTag as typed and
 * LinkTarget trimmed. A light gray line under the white options panel separates it from the OK and
 * Cancel buttons.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WriterManager
{
    /// <summary>
    /// Dialog for the shown text and the target of a hyperlink; ChangeHyperlinkDialog reads the
    /// result. An empty target removes the link from the selection.
    /// </summary>
    public class FormHyperlink : Form
    {
        private Button button1;
        private Button button2;
        private Panel pnlOptions;
        private Label label101;
        private TextBox textBox101;
        private Label label102;
        private TextBox textBox102;

        /// <summary>
        /// The text shown for the link.
        /// </summary>
        public string LinkTag
        {
            // Not trimmed, so spaces typed before or after the shown text stay part of it.
            get { return textBox101.Text; }
        }

        /// <summary>
        /// The URL or path the link opens.
        /// </summary>
        public string LinkTarget
        {
            // A target of only whitespace reads back as empty, which counts as removing the link.
            get { return textBox102.Text.Trim(); }
        }

        // fileName is the area's file name; the link target is opened as typed (WriterArea
        // ProcessHyperlink), so it is not used to resolve relative paths.
        public FormHyperlink(string text, string link, string fileName)
        {
            this.InitializeComponent();

            textBox101.Text = text;
            textBox102.Text = link;

            this.ActiveControl = string.IsNullOrEmpty(text) ? textBox101 : textBox102;
        }

        private void PnlOptionsPaint(object sender, PaintEventArgs e)
        {
            // Draws at Height - 1, the panel's last pixel row (y = 109 for the 110-pixel panel),
            // so the line sits just inside its bottom edge.
            e.Graphics.DrawLine(new Pen(Color.FromArgb(255, 223, 223, 223)), 0, pnlOptions.Height - 1, pnlOptions.Width, pnlOptions.Height - 1);

            base.OnPaint(e);
        }

        /// <summary>
        /// AcceptButton and CancelButton let Enter and Esc close the dialog with the OK or Cancel
        /// result.
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new Button();
            this.button2 = new Button();
            this.pnlOptions = new Panel();
            this.label101 = new Label();
            this.textBox101 = new TextBox();
            this.label102 = new Label();
            this.textBox102 = new TextBox();
            this.pnlOptions.SuspendLayout();
            this.SuspendLayout();
            //
            // button1
            //
            this.button1.DialogResult = DialogResult.OK;
            this.button1.Location = new Point(241, 116);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            //
            // button2
            //
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.Location = new Point(317, 116);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            //
            // pnlOptions
            //
            this.pnlOptions.BackColor = SystemColors.Window;
            this.pnlOptions.Controls.Add(this.label101);
            this.pnlOptions.Controls.Add(this.textBox101);
            this.pnlOptions.Controls.Add(this.label102);
            this.pnlOptions.Controls.Add(this.textBox102);
            this.pnlOptions.Dock = DockStyle.Top;
            this.pnlOptions.Location = new Point(0, 0);
            this.pnlOptions.Name = "pnlOptions";
            this.pnlOptions.Size = new Size(399, 110);
            this.pnlOptions.TabIndex = 0;
            this.pnlOptions.Paint += new PaintEventHandler(this.PnlOptionsPaint);
            //
            // label101
            //
            this.label101.Location = new Point(5, 5);
            this.label101.Name = "label101";
            this.label101.Size = new Size(150, 20);
            this.label101.TabIndex = 0;
            this.label101.Text = "Text to display";
            this.label101.TextAlign = ContentAlignment.MiddleLeft;
            //
            // textBox101
            //
            this.textBox101.Location = new Point(8, 28);
            this.textBox101.Name = "textBox101";
            this.textBox101.Size = new Size(383, 20);
            this.textBox101.TabIndex = 1;
            //
            // label102
            //
            this.label102.Location = new Point(5, 55);
            this.label102.Name = "label102";
            this.label102.Size = new Size(150, 20);
            this.label102.TabIndex = 2;
            this.label102.Text = "Address (URL or path)";
            this.label102.TextAlign = ContentAlignment.MiddleLeft;
            //
            // textBox102
            //
            this.textBox102.Location = new Point(8, 78);
            this.textBox102.Name = "textBox102";
            this.textBox102.Size = new Size(383, 20);
            this.textBox102.TabIndex = 3;
            //
            // FormHyperlink
            //
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(399, 145);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.pnlOptions);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormHyperlink";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Hyperlink";
            this.TopMost = true;
            this.pnlOptions.ResumeLayout(false);
            this.pnlOptions.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
