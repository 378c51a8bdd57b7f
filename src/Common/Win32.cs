using System;
using System.Runtime.InteropServices;

namespace TorreLor.Client.Common
{
    /// <summary>
    /// user32 calls of the main window: clipboard change notices and finding a window by its title.
    /// </summary>
    public class Win32
    {
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool AddClipboardFormatListener(IntPtr hwnd);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RemoveClipboardFormatListener(IntPtr hwnd);

        /// <summary>
        /// Returns the window's handle, 0 when no window has that class and title.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);
    }
}
