using System;
using System.Runtime.InteropServices;

namespace TorreLor.Client.Util
{
    /// <summary>
    /// Window messages the main window handles.
    /// </summary>
    public class Win32Helper
    {
        public const int WM_COPYDATA = 0x004A;
        public const int WM_HOTKEY = 0x0312;
        public const int WM_CLIPBOARDUPDATE = 0x031D;

        /// <summary>
        /// COPYDATASTRUCT carried by WM_COPYDATA.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CopyDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }
    }
}
