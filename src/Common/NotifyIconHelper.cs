using System.Drawing;
using System.Windows.Forms;

namespace TorreLor.Client.Common
{
    /// <summary>
    /// Where the tray icon is on the screen.
    /// </summary>
    public class NotifyIconHelper
    {
        /// <summary>
        /// The tray reports the icon only through the pointer over it (the caller asks while the pointer is on the icon),
        /// so the icon is the 16-pixel square under the pointer.
        /// </summary>
        public static Rectangle GetIconRect(NotifyIcon icon)
        {
            Point p = Cursor.Position;
            return new Rectangle(p.X - 8, p.Y - 8, 16, 16);
        }
    }
}
