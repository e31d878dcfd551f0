/*
 * Collects one linear math expression as text in a small modal dialog. The constructor preloads
 * the given text and focuses its box, and MathString returns the text unchanged after the dialog
 * closes.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WriterManager
{
    /// <summary>
    /// Dialog for a linear math expression; ChangeMathDialog parses MathString into a math object.
    /// </summary>
    public class FormMath : Form
    {
        private Button button1;
        private Button button2;
        private Panel pnlOptions;
        private Label label101;
        private TextBox textBox101;

        /// <summary>
        /// The expression as typed, in linear input form.
        /// </summary>
        public string MathString
        {
            // Returned untrimmed, so spaces typed around the expression are passed on as well.
            get { return textBox101.Text; }
        }

        public FormMath(string text)
        {
            this.InitializeComponent();

            textBox101.Text = text;

            this.ActiveControl = textBox101;
        }

        private void PnlOptionsPaint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawLine(new Pen(Color.FromArgb(255, 223, 223, 223)), 0, pnlOptions.Height - 1, pnlOptions.Width, pnlOptions.Height - 1);

            base.OnPaint(e);
        }

        /// <summary>
        /// The box uses a monospace font, and Enter and Esc map to OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new Button();
            this.button2 = new Button();
            this.pnlOptions = new Panel();
            this.label101 = new Label();
            this.textBox101 = new TextBox();
            this.pnlOptions.SuspendLayout();
            this.SuspendLayout();
            //
            // button1
            //
            this.button1.DialogResult = DialogResult.OK;
            this.button1.Location = new Point(241, 66);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            //
            // button2
            //
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.Location = new Point(317, 66);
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
            this.pnlOptions.Dock = DockStyle.Top;
            this.pnlOptions.Location = new Point(0, 0);
            this.pnlOptions.Name = "pnlOptions";
            this.pnlOptions.Size = new Size(399, 60);
            this.pnlOptions.TabIndex = 0;
            this.pnlOptions.Paint += new PaintEventHandler(this.PnlOptionsPaint);
            //
            // label101
            //
            this.label101.Location = new Point(5, 5);
            this.label101.Name = "label101";
            this.label101.Size = new Size(150, 20);
            this.label101.TabIndex = 0;
            this.label101.Text = "Expression";
            this.label101.TextAlign = ContentAlignment.MiddleLeft;
            //
            // textBox101
            //
            this.textBox101.Font = new Font(FontFamily.GenericMonospace, 9F);
            this.textBox101.Location = new Point(8, 28);
            this.textBox101.Name = "textBox101";
            this.textBox101.Size = new Size(383, 21);
            this.textBox101.TabIndex = 1;
            //
            // FormMath
            //
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(399, 95);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.pnlOptions);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMath";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Math";
            this.TopMost = true;
            this.pnlOptions.ResumeLayout(false);
            this.pnlOptions.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
