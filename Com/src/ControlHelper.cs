using System;
using System.Drawing;
using System.Windows.Forms;

internal static class ControlHelper
{
    /// <summary>
    /// Runs the action once, on the UI thread, after the delay; not at all once the control is
    /// disposed.
    /// </summary>
    public static void InvokeLater(Control control, int milliseconds, Action action)
    {
        Timer timer = new Timer();
        timer.Interval = milliseconds;
        timer.Tick += (sender, e) =>
        {
            timer.Dispose();
            if (!control.IsDisposed)
                action();
        };
        timer.Start();
    }

    /// <summary>
    /// Sets the text, shortened from the end until it fits maxWidth, with an ellipsis after a
    /// shortened text when ellipsis is set. Returns the width of the text that was set.
    /// </summary>
    public static float SetFittedText(Label label, string text, float maxWidth, bool ellipsis)
    {
        using (Graphics graphics = label.CreateGraphics())
        {
            string fitted = text;
            float width = graphics.MeasureString(fitted, label.Font).Width;
            for (int length = text.Length - 1; width > maxWidth && length > 0; length--)
            {
                fitted = text.Substring(0, length) + (ellipsis ? "..." : string.Empty);
                width = graphics.MeasureString(fitted, label.Font).Width;
            }
            label.Text = fitted;
            return width;
        }
    }
}
