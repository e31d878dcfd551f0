/*
 * Paints the panel as a horizontal hue spectrum at full saturation and half lightness, inset two
 * pixels inside a dark frame.
 */
using System.Drawing;
using PieChartRegion;

namespace System.Windows.Forms
{
	public class ColorPicker : Panel
	{
		/// <summary>
		/// Designer needed constructor
		/// </summary>
		public ColorPicker()
		{
		}

		public double Value;
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			int sw = this.DisplayRectangle.Width - 4;
			int ix = this.DisplayRectangle.X + 2;
			for(int i = ix; i < this.DisplayRectangle.Right-2; i++)
			{
				// Hue runs from 0 to 360 across the inner columns; for a 104-pixel-wide display,
				// sw is 100, so column 0 gets 0 and column 99 gets 360.
				double h = (double)(i-ix)/(sw-1)*360;
				using(Pen p = new Pen(ChartThemes.ColorFromHSL(h, 1, 0.5)))
					e.Graphics.DrawLine(p, i, this.DisplayRectangle.Top+2, i, this.DisplayRectangle.Bottom-2);
			}
			// The frame is drawn after the strips so it sits on top of them.
			e.Graphics.DrawRectangle(SystemPens.ControlDark,
				this.DisplayRectangle.X + 1,this.DisplayRectangle.Y + 1,
				this.DisplayRectangle.Width - 3,this.DisplayRectangle.Height - 3);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
		}

	}
}
