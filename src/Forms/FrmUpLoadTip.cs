/*
 * A prompt for uploads whose file name already exists in the cloud, offering three answers: upload
 * under a new name (Yes), add the upload as a new version of the existing file (No), or cancel
 * (Cancel). Callers take the shared instance from GetInstance, fill its text with SetTipCount and
 * SetNewFile, then read DialogResult and Always. SetNewFile stores whether a new version is
 * allowed, and that flag together with HasLockFile decides whether ticking the checkbox disables
 * the new-version option.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TorreLor.Client.UC;
using TorreLor.Utils;
using TorreLor.Client.Common;
using System.Reflection;

namespace TorreLor.Client.Forms
{
    /// <summary>
    /// 上传重名文件提示
    /// </summary>
    public partial class FrmUpLoadTip : FrmBaseFormEx
    {
        /// <summary>
        /// Returns one shared form and creates a fresh one only when none exists yet or the
        /// previous one has been disposed.
        /// </summary>
        public static FrmUpLoadTip GetInstance()
        {
            if (_instance == null || _instance.IsDisposed)
            {
                _instance = new FrmUpLoadTip();
            }
            return _instance;
        }
        private static FrmUpLoadTip _instance;
        private DialogResult preResult;
        public FrmUpLoadTip()
        {
            // Double buffering and full repaint on resize are set before the controls are built,
            // so the border drawn in the Paint handler is redrawn whole.
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            InitializeComponent();
        }
        /// <summary>
        /// Drag state: set on left mouse down and cleared on left mouse up.
        /// </summary>
        bool canMove = false;
        Point mouseOffset = new Point();
        protected static readonly ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());
        bool hasLockFile = false;



        ToolTip tooltip = new ToolTip();

        /// <summary>
        /// Copy of the last canNewVersion given to SetNewFile, read by the checkbox handler.
        /// </summary>
        bool CanNewVersion = false;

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
                // The offset is the cursor position inside the grabbed control. MouseMove
                // subtracts it from the screen cursor, so grabbing at (30,10) with the cursor at
                // screen (500,300) puts the form at Left 470, Top 290.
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

        private void pb_close_Click(object sender, EventArgs e)
        {
         
        }
        /// <summary>
        /// 是 上传并重命名
        /// </summary>
        private void btnNewFile_Click(object sender, EventArgs e)
        {
            // When the form is shown with ShowDialog, setting DialogResult closes it and returns
            // this value to the caller.
            DialogResult = DialogResult.Yes;
        }

        /// <summary>
        /// 否 增加为新版本
        /// </summary>
        private void btnNewVersion_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.No;

        }

        /// <summary>
        /// 取消上传
        /// </summary>
        private void btnCancle_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// 是否应用于所有
        /// </summary>
        public bool Always
        {
            get
            {
                return cbAlways.Checked;
            }
        }
        /// <summary>
        /// Stored only for callers; nothing in this form reads it.
        /// </summary>
        public DialogResult PreResult { get => preResult; set => preResult = value; }
        public bool HasLockFile { get => hasLockFile; set => hasLockFile = value; }

        /// <summary>
        /// 设置提示文字
        /// </summary>
        /// <param name="count"></param>
        public void SetTipCount(int count = 0, int lockCount = 0)
        {
            var tip = string.Format("检测到本次上传的{0}个文件在云协作中已经有重名文件。", count);
            // The locked-file sentence is appended only when lockCount is positive.
            if (lockCount > 0)
            {
                tip += string.Format("其中{0}个重名文件处于锁定状态，锁定状态下不可上传新版本。", lockCount);
            }

            lblTipCount.Text = tip;
        }

        /// <summary>
        /// 设置新文件选项
        /// </summary>
        public void SetNewFile(string fileName, string newFileName, bool canNewVersion)
        {
            // Names over 28 characters are cut to the first 12 characters, six dots and the last
            // 14, which is 32 characters. For a 40-character name that keeps indices 0–11 and
            // 26–39, and the full name goes into the tooltip.
            if (fileName.Length > 28)
            {
                var front = fileName.Substring(0, 12);
                var last = fileName.Substring(fileName.Length - 14, 14);
                var shortName = front + "......" + last;
                tooltip.SetToolTip(lblTipName, fileName);
                fileName = shortName;
            }

            lblTipName.Text = string.Format("重名文件:{0}", fileName);
            btnNewFile.Content = string.Format("正在上传的文件将重命名为:{0}", newFileName);

            CanNewVersion = canNewVersion;
          
            // When no new version is allowed, the button is disabled and its text is swapped for
            // the locked-file message.
            btnNewVersion.Enabled = canNewVersion;
            btnNewVersion.Content = canNewVersion ? "上传文件并在重名文件中增加为新版本": "有文件处于锁定状态时无法上传新版本，请解锁后再试";
        }

        /// <summary>
        /// 应用于所有
        /// </summary>
        private void cbAlways_CheckedChanged(object sender, EventArgs e)
        {
            // Only when both flags are set does ticking the box disable the new-version button and
            // unticking re-enable it. Otherwise the button keeps the state SetNewFile gave it.
            if(hasLockFile&&CanNewVersion)
            btnNewVersion.Enabled = !cbAlways.Checked;
        }
    }
}
