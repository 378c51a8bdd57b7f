using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TorreLor.Client.Common
{
    /// <summary>
    /// Window chrome of the borderless forms: shadow, resizing edges, dragging, and a disabled look.
    /// </summary>
    public class RenderHelper
    {
        private const int GCL_STYLE = -26;
        private const int CS_DROPSHADOW = 0x20000;
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_MOVE = 0xF010;
        private const int HTCAPTION = 2;
        private const int HTCLIENT = 1;
        private const int Border = 5;

        [DllImport("user32.dll")]
        private static extern int GetClassLong(IntPtr hwnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetClassLong(IntPtr hwnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll")]
        private static extern bool ReleaseCapture();
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hwnd, int msg, int wParam, int lParam);
        [DllImport("user32.dll")]
        private static extern bool EnableWindow(IntPtr hwnd, bool bEnable);

        /// <summary>
        /// Gives the form's window class a drop shadow.
        /// </summary>
        public static void SetClassLong(Form form)
        {
            SetClassLong(form.Handle, GCL_STYLE, GetClassLong(form.Handle, GCL_STYLE) | CS_DROPSHADOW);
        }

        /// <summary>
        /// Answers WM_NCHITTEST: the outer Border pixels resize the form unless it is maximized; the rest is client area.
        /// </summary>
        public static void WmNcHitTest(ref System.Windows.Forms.Message m, Form form, bool isMax)
        {
            int lp = m.LParam.ToInt32();
            Point p = form.PointToClient(new Point((short)(lp & 0xFFFF), (short)(lp >> 16)));
            int hit = HTCLIENT;
            if (!isMax)
            {
                bool left = p.X <= Border, right = p.X >= form.ClientSize.Width - Border;
                bool top = p.Y <= Border, bottom = p.Y >= form.ClientSize.Height - Border;
                // HTLEFT 10, HTRIGHT 11, HTTOP 12, HTTOPLEFT 13, HTTOPRIGHT 14, HTBOTTOM 15, HTBOTTOMLEFT 16, HTBOTTOMRIGHT 17
                hit = top ? (left ? 13 : right ? 14 : 12) : bottom ? (left ? 16 : right ? 17 : 15) : left ? 10 : right ? 11 : HTCLIENT;
            }
            m.Result = (IntPtr)hit;
        }

        /// <summary>
        /// Starts moving the form as if its caption were dragged.
        /// </summary>
        public static void MoveWindow(Form form)
        {
            ReleaseCapture();
            SendMessage(form.Handle, WM_SYSCOMMAND, SC_MOVE + HTCAPTION, 0);
        }

        /// <summary>
        /// Enables or disables the control's window while keeping its colours.
        /// </summary>
        public static void SetControlEnabled(Control control, bool enabled)
        {
            EnableWindow(control.Handle, enabled);
        }
    }
}
