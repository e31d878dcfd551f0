/*
 * Draws a checked toolbar button as a highlight-coloured outline with a light translucent fill,
 * passes other buttons to the professional renderer, and never draws the toolbar border.
 */
namespace System.Windows.Forms{
    public class ToolstripRendererEx : ToolStripProfessionalRenderer{
        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e){
            var button = e.Item as ToolStripButton;
            if (button != null && button.Checked){
                var graph = e.Graphics;
                graph.DrawRectangle(Drawing.SystemPens.Highlight,
                                    new Drawing.Rectangle(0, 0, e.Item.Size.Width - 1, e.Item.Size.Height - 1));
                // The fill sits 2 pixels inside the outline; the outline uses size minus 1 so its
                // right and bottom edges stay inside the item.
                var brush = new Drawing.SolidBrush(Drawing.Color.FromArgb(70, Drawing.SystemColors.MenuHighlight));
                graph.FillRectangle(brush, new Drawing.Rectangle(2, 2, e.Item.Size.Width - 4, e.Item.Size.Height - 4));
                brush.Dispose();
            } else
                base.OnRenderButtonBackground(e);
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e){
            //do nothing
        }
    }
}
