using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace TorreLor.Client.Forms
{
    internal class Utility
    {
        /// <summary>
        /// Win32 tooltip message that sets the maximum tip width in pixels; text wider than this
        /// wraps onto new lines.
        /// </summary>
        private const int TTM_SETMAXTIPWIDTH = 0x00000418;

        [DllImport("User32.dll")]
        private static extern IntPtr SendMessage(HandleRef hwd, int msg, int wParam, int lParam);

        /// <summary>
        /// ToolTip exposes no public window handle, so reflection reads its non-public instance
        /// Handle property.
        /// </summary>
        private static IntPtr GetToolTipHandle(ToolTip toolTip)
        {
            Type t = typeof(ToolTip);
            System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.GetProperty |
                                                   System.Reflection.BindingFlags.Instance |
                                                   System.Reflection.BindingFlags.NonPublic;
            object result = t.InvokeMember("Handle", flags, null, toolTip, null);
            return (IntPtr)result;
        }

        // 设置 ToolTip 的最大宽度
        public static void SetToolTipMaxLength(ToolTip toolTip, int maxLength)
        {
            IntPtr tipHandle = GetToolTipHandle(toolTip);
            // HandleRef keeps toolTip reachable until the native call returns; maxLength is passed
            // as lParam, and the result is ignored.
            SendMessage(new HandleRef(toolTip, tipHandle), TTM_SETMAXTIPWIDTH, 0, maxLength);
        }
    }
}
