/*
 * Makes code that reads Control.ModifierKeys see modifier keys as held, by writing into the key
 * state table of the WinForms X11 driver while an action runs and clearing the entries afterwards.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace PieChartRegion.Tests
{
    /// <summary>Holds modifier keys down as the X11 driver of Mono's WinForms sees them (Control.ModifierKeys).</summary>
    static class Keyboard
    {
        public static void With(Keys modifiers, Action action)
        {
            // Creating and disposing a form makes the driver and its Keyboard object exist before
            // they are read.
            new Form().Dispose(); // starts the driver
            var asm = typeof(Control).Assembly;
            object kb = asm.GetType("System.Windows.Forms.XplatUIX11").GetField("Keyboard", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var table = (byte[])kb.GetType().GetField("key_state_table", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(kb);
            // Writes only the entries of the modifiers asked for; the finally block resets them to
            // 0 even if the action throws.
            Action<byte> set = v => { if ((modifiers & Keys.Control) != 0) table[0x11] = v; if ((modifiers & Keys.Shift) != 0) table[0x10] = v; };
            set(0x80);
            try { action(); }
            finally { set(0); }
        }
    }
}
