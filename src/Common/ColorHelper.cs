/*
 * Holds shared static colors for borders, backgrounds and buttons; the fields are writable, so
 * reassigning one affects all later readers.
 */
using System.Drawing;

namespace TorreLor.Client.Common
{
    /// <summary>
    /// 颜色管理器.
    /// </summary>
    public class ColorHelper
    {
        /*渐变蓝*/
        public static Color BorderColor = Color.FromArgb(221, 229, 239);
        public static Color BackColor = Color.FromArgb(247, 249, 253);
        public static Color ButtonColor = Color.FromArgb(8, 160, 241);
        
    }
}
