/*
 * A reusable lock screen. The typed password is DES-encrypted with JiaMi.KeyWin and compared with
 * the "lockword" stored in the current user's login config. On a match, the main form's lock flag
 * is cleared, the main form is shown and this form hides. Closing is cancelled and turned into
 * hiding, so the same instance comes back. Activated and Shown reset the input and the error text.
 * The clear-password label leads to FrmClearLock.
 */
using TorreLor.Client.Common;
using TorreLor.Client.Util;
using TorreLor.Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

namespace TorreLor.Client.Forms
{
    public partial class FrmUnLock : FrmBaseFormEx
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());
        /// <summary>
        /// Only handed on to FrmClearLock; password checking reads ConstOperation.User_Id instead.
        /// </summary>
        public string user_id = "";
        public string username = "";
        /// <summary>
        /// Horizontal auto-scale factor given to the cursor helper. It stays 1 until SizeChanged
        /// records a different value.
        /// </summary>
        private double factorWidth = 1;
        public FrmUnLock()
        {
            InitializeComponent();
            Common.FormFontSet.SetFont(this.Controls);
            #region Load
            Load += (o, e) =>
            {
                SetCursor();
            };
            #endregion
        }
        public void validatePassword()
        {
            if (string.IsNullOrEmpty(this.txt_password.Text))
            {
                this.TopMost = false;
                this.label_passerror.Text = "请输入密码";
                this.TopMost = true;
            }
            else
            {
                try
                {
                    // If the user's config file does not exist, nothing happens: no message is
                    // shown and the form stays open.
                    string filePath = ToolUtils.getLoginConfigPath(ConstOperation.User_Id);
                    bool isExist = Doc.existPath(filePath);
                    if (isExist)
                    {
                        // The System/Config entry holds a second path, and the JSON at that path
                        // carries the lock word.
                        filePath = Utils.SysConfig.ReadValue(filePath, "System", "Config");
                        var configobj = ToolUtils.getJsonObj(filePath);
                        // A missing "lockword" becomes "", which no encrypted input is expected to
                        // equal.
                        string psd = configobj["lockword"] == null ? "" : configobj["lockword"].ToString();

                        // The stored value is ciphertext, so it must come from the same EncryptDES
                        // call and key.
                        if (JiaMi.EncryptDES(this.txt_password.Text, JiaMi.KeyWin).Equals(psd))
                        {
                            FrmMain frm = FrmMain.GetInstance();
                            frm.islock = false;
                            frm.Show();
                            this.Hide();
                            // Clears the input so the hidden instance keeps no password for its
                            // next showing.
                            this.txt_password.Text = "";
                        }
                        else
                        {
                            this.txt_password.Clear();
                            this.TopMost = false;
                            this.label_passerror.Text = "密码错误";
                            this.TopMost = true;
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged; the user sees no error text for this failure.
                    logger.Error(ex.Message);
                }
            }
        }

        /// <summary>
        /// This form hides before the modal FrmClearLock opens and is not shown again here.
        /// </summary>
        private void lblClearPwd_Click(object sender, EventArgs e)
        {
            FrmClearLock frmCLear = new FrmClearLock();
            frmCLear.user_id = user_id;
            frmCLear.username = username;
            this.Hide();
            frmCLear.ShowDialog();

        }
        private void btn_makesure_Click(object sender, EventArgs e)
        {
            validatePassword();
        }

        private void btn_cancel_Click(object sender, EventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// Every close is cancelled, so this instance is never disposed by a close and can be shown
        /// again.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            FrmMain.GetInstance().unLockIsOpen = false;
            // Mono's ShowDialog disables the other forms and enables them again only when the dialog closes with a result,
            // uncancelled; this one hides and cancels its close, so the main window is enabled here, as its loop ends.
            FrmMain.GetInstance().Enabled = true;

            e.Cancel = true;//取消关闭窗体 
            this.Hide();//简单隐藏起来 
        }

        private void txt_password_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter submits the same way the OK button does.
            if (e.KeyCode.Equals(Keys.Enter))
            {
                validatePassword();
            }
        }
        private void UnLock_Activated(object sender, EventArgs e)
        {
            // The input is emptied whenever the form regains activation.
            this.txt_password.Text = "";
        }

        private void txt_password_TextChanged(object sender, EventArgs e)
        {
            this.label_passerror.Text = "";
        }

        private void FrmUnLock_Shown(object sender, EventArgs e)
        {
            this.txt_password.Focus();
            this.label_passerror.Text = string.Empty; //解决关闭后再次打开需输入两次问题
        }

        private void FrmUnLock_SizeChanged(object sender, EventArgs e)
        {
            SizeF currentSizeF = this.AutoScaleFactor;
            // A width of 1 keeps the earlier factor. For example, 1.25 is stored, and a later 1
            // leaves it at 1.25.
            if (currentSizeF.Width == 1) return;
            factorWidth = currentSizeF.Width;
        }

        public void SetCursor()
        {
            // Gives the clear-password label a hand cursor, scaled by factorWidth.
            this.CursorHelper.CursorNew(lblClearPwd, Cursors.Hand, factorWidth);
        }
    }


}
