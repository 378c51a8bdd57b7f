/*
 * A new-version notice that sits in the bottom-right corner of the screen, owned by the main
 * window, with restart-now and restart-later buttons. The static UpdateState, shared across the
 * app, guards every opening path. ShowForm opens the notice only from None. ActivateForm reopens
 * it only from Show or Hide. HideForm hides it only from Show. Restart-later and the close icon
 * hide the notice and set NextRemind, after which neither ShowForm nor ActivateForm opens it
 * again. All static methods work on the single instance from GetInstance.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using TorreLor.Utils;
using TorreLor.Client.Common;
using System.Reflection;

namespace TorreLor.Client.Forms
{
    /// <summary>   
    ///  版本更新
    /// </summary>
    public partial class FrmUpdate : FrmBaseFormEx
    {
        protected static readonly ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// 获取窗口实例
        /// </summary>
        public static FrmUpdate GetInstance()
        {
            if (_instance == null || _instance.IsDisposed)
            {
                _instance = new FrmUpdate();
            }
            return _instance;
        }
        private static FrmUpdate _instance;
        /// <summary>
        /// Shared state of the notice; it starts as None.
        /// </summary>
        public static UpdateState UpdateState = UpdateState.None;

        /// <summary>
        /// 打开新版本提示窗口
        /// </summary>
        public static void ShowForm()
        {
            if (UpdateState == UpdateState.None)
            {
                OpenForm();
            }
        }

        /// <summary>
        /// 激活窗口
        /// </summary>
        public static void ActivateForm()
        {
            if (UpdateState == UpdateState.Show || UpdateState == UpdateState.Hide)
            {
                OpenForm();
            }
        }

        /// <summary>
        /// 打开新版本提示窗口
        /// </summary>
        private static void OpenForm()
        {
            FrmUpdate frm = FrmUpdate.GetInstance();
            frm.Activate();
            // Setting the main form as Owner keeps the notice above that window. The state becomes
            // Show only after the form is shown.
            frm.Owner = FrmMain.GetInstance();
            frm.Show();
            UpdateState = UpdateState.Show;
        }

        /// <summary>
        /// 隐藏窗口
        /// </summary>
        public static void HideForm()
        {
            if (UpdateState == UpdateState.Show)
            {
                FrmUpdate frmAlert = FrmUpdate.GetInstance();
                // Hide keeps the instance alive, so ActivateForm can show the same form again.
                frmAlert.Hide();
                UpdateState = UpdateState.Hide;
            }
        }

        /// <summary>
        /// 显示位置重设
        /// </summary>
        public static void ChangeLocation()
        {
            if (UpdateState == UpdateState.Show || UpdateState == UpdateState.Hide)
            {
                FrmUpdate frmAlert = FrmUpdate.GetInstance();
                // The position is recomputed even while the form is hidden, so it reappears in the
                // corner.
                frmAlert.SetPostion();
            }
        }

        #region 构造函数

        public FrmUpdate()
        {
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            InitializeComponent();
        }
        #endregion
        bool canMove = false;
        Point mouseOffset = new Point();

        /// <summary>
        /// Wired to both Load and Click, so clicking the form also snaps it back to the corner.
        /// </summary>
        private void FrmUpdate_Load(object sender, EventArgs e)
        {
            SetPostion();
        }

        /// <summary>
        /// 设置窗口位置
        /// </summary>
        private void SetPostion()
        {
            Rectangle screen = Screen.GetWorkingArea(this);

            int width = screen.Width;
            int height = screen.Height;

            // Only the working area's width and height are used. With a 1920x1040 area and a
            // 409x201 form, the form lands at (1511, 839).
            int meLeft = width - this.Width;
            int meTop = height - this.Height;
            this.Location = new Point(meLeft, meTop);
        }

        #region 主窗体事件
        private void FrmAlert_Paint(object sender, PaintEventArgs e)
        {
            Color borderColor = Color.FromArgb(200, 200, 200);
            BaseDraw.DrawBorder(e, this.ClientRectangle, borderColor, 1);
        }

        /// <summary>
        /// 窗体移动
        /// </summary>
        private void panel_title_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                canMove = true;
                mouseOffset.X = e.X;
                mouseOffset.Y = e.Y;
            }
        }

        /// <summary>
        /// 窗体移动
        /// </summary>
        private void panel_title_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                canMove = false;
            }
        }

        /// <summary>
        /// 窗体移动
        /// </summary>
        private void panel_title_MouseMove(object sender, MouseEventArgs e)
        {
            if (canMove)
            {
                Top = MousePosition.Y - mouseOffset.Y; //根据鼠标的坐标点，来推算窗口的坐标，0,0为鼠标现在的坐标
                Left = MousePosition.X - mouseOffset.X;
            }
        }
        #endregion

        private void btnOK_Click(object sender, EventArgs e)
        {
            //退出登录重新上线
            FrmMain.GetInstance().relogin();
        }

        private void btnCancle_Click(object sender, EventArgs e)
        {
            HideForm();
            // HideForm first moves Show to Hide. NextRemind then blocks reopening through both
            // ShowForm and ActivateForm.
            UpdateState = UpdateState.NextRemind;
        }

        private void pb_close_Click(object sender, EventArgs e)
        {
            // The close icon behaves exactly like restart-later.
            HideForm();
            UpdateState = UpdateState.NextRemind;
        }
    }
}
