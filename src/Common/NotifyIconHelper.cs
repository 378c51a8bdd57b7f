using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace TorreLor.Client.Common
{
    /// <summary>
    /// Where the tray icon is on the screen.
    /// </summary>
    public class NotifyIconHelper
    {
        /// <summary>
        /// Mono shows the icon in a window of its own (the NotifyIcon's field "window"), docked in the tray: its place on the screen.
        /// </summary>
        public static Rectangle GetIconRect(NotifyIcon icon)
        {
            Control window = (Control)typeof(NotifyIcon).GetField("window", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(icon);
            return window.RectangleToScreen(window.ClientRectangle);
        }
    }
}
