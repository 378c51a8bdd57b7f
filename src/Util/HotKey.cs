using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TorreLor.Client.Util
{
    /// <summary>
    /// 热键类
    /// </summary>
    public class HotKey
    {
        /// <summary>
        /// Flags combine with |, e.g. Ctrl | Alt = 3. The values are passed as fsModifiers to
        /// RegisterHotKey.
        /// </summary>
        [Flags]
        public enum KeyModifiers
        {
            None = 0,
            Alt = 0x0001,
            Ctrl = 0x0002,
            Shift = 0x0004,
            WindowsKey = 0x0008
        }

        //如果函数执行成功，返回值不为0。
        //如果函数执行失败，返回值为0。要得到扩展错误信息，调用GetLastError。
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(
              IntPtr hWnd,                //要定义热键的窗口的句柄
              int id,                     //定义热键ID（不能与其它ID重复）           
              KeyModifiers fsModifiers,   //标识键是否在经按 ALT、CTRL、SHIFT、WIN 中的一个或多个的同时按下
              Keys vk                     //定义热键的内容
              );

        /// <summary>
        /// hWnd and id must match the pair given to RegisterHotKey. Returns false on failure, with
        /// details available via GetLastError.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(
              IntPtr hWnd,//要取消热键的窗口的句柄
              int id      //要取消热键的ID
              );
    }
}
