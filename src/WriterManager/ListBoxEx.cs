namespace WriterManager
{
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// Gets an informatiion about no flickering listbox control.
    /// </summary>
    [DisplayName("ListBox Extended")]
    [Description("Custom ListBox that don't cause flickering opening a ComboBox Menu.")]
    [ToolboxItem(true)]
    public class ListBoxEx : ListBox
    {
        /// <summary>
        /// This is the Windows message id sent to a window just before it loses keyboard focus.
        /// </summary>
        private int WM_KILLFOCUS = 0x0008;
        
        /// <summary>
        /// The message processing method that ignores the WM_KILLFOCUS message.
        /// </summary>
        /// <param name="m">The processing message</param>
        protected override void WndProc(ref Message m)
        {
            // Dropping this message keeps the list from handling focus loss, so an opened
            // drop-down menu doesn't flicker. The list then never runs its own lost-focus
            // handling.
            if (m.Msg != this.WM_KILLFOCUS)
            {
                base.WndProc(ref m);
            }
        }
    }
}
