/*
 * Clears the privacy lock after the user re-enters the login password. OK sends the password and
 * user_id to UserModel.checkPassword. Only a code of "true" lets it go on to remove the lock keys
 * from the user's login config JSON. The main window is then unlocked and shown, and the dialog
 * closes with OK. Callers must set user_id and username before showing it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Util;
using TorreLor.Utils;

namespace TorreLor.Client.Forms
{
    /// <summary>清空锁屏密码: after the login password is confirmed by the server, removes the privacy lock settings and unlocks the main window.</summary>
    public class FrmClearLock : FrmBaseFormEx
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(typeof(FrmClearLock).ToString());
        public string user_id { get; set; }
        public string username { get; set; }
        private Label label_user;
        private Label label_pass;
        private TextBox txt_password;
        private Label label_error;
        private Button btn_ok;
        private Button btn_cancel;

        public FrmClearLock()
        {
            InitializeComponent();
            FormFontSet.SetFont(this.Controls);
            // username is read at Load, so it must be set before the form is shown.
            Load += (o, e) => label_user.Text = "账号：" + username;
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            string password = txt_password.Text;
            // An empty password is rejected locally, without a server call.
            if (password.Length == 0)
            {
                label_error.Text = "请输入登录密码";
                return;
            }
            try
            {
                string res = ServerOperation.doingMethod("UserModel", "checkPassword", new string[,] { { "password", password }, { "user_id", user_id } });
                // Any code other than "true" is a failure. Status S301 is reported as a network
                // error, anything else as a wrong password, and the box is cleared either way.
                if (!"true".Equals(ToolUtils.getJson(res, ConstOperation.KeyOfCode)))
                {
                    txt_password.Clear();
                    label_error.Text = ServerResultStatus.S301.Equals(ToolUtils.getJson(res, ConstOperation.KeyOfStatus)) ? "网络异常，请重试！" : "密码错误";
                    return;
                }
                // The lock word goes together with the settings that would lock again without it.
                string path = ToolUtils.getLoginConfigPath(user_id);
                // Reads the JSON kept under System/Config in the user's login config file.
                JObject jb = ToolUtils.getJsonObj(SysConfig.ReadValue(path, "System", "Config"));
                // Removing a key that is absent does nothing, so the clear works whatever subset
                // of lock settings exists.
                jb.Remove("lockword");
                jb.Remove("autolock");
                jb.Remove("mincloselock");
                SysConfig.WriteValue(path, jb.ToString(Formatting.None), "System", "Config");
                FrmMain frm = FrmMain.GetInstance();
                // The main window is unlocked, shown and activated before this dialog reports OK.
                frm.islock = false;
                frm.Show();
                frm.Activate();
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                label_error.Text = "清空密码失败，请重试";
            }
        }

        private void InitializeComponent()
        {
            label_user = new Label();
            label_pass = new Label();
            txt_password = new TextBox();
            label_error = new Label();
            btn_ok = new Button();
            btn_cancel = new Button();
            lblTitle.Text = "清空密码";
            Text = "清空密码";
            splitContainer1.Panel2.BackColor = Color.White;
            label_user.SetBounds(24, 18, 330, 22);
            label_pass.SetBounds(24, 54, 90, 22);
            label_pass.Text = "登录密码：";
            txt_password.SetBounds(114, 50, 200, 24);
            txt_password.PasswordChar = '*';
            txt_password.TextChanged += (o, e) => label_error.Text = "";
            label_error.SetBounds(114, 80, 240, 20);
            label_error.ForeColor = Color.Red;
            btn_ok.SetBounds(194, 112, 80, 30);
            btn_ok.Text = "确定";
            btn_ok.Click += btn_ok_Click;
            btn_cancel.SetBounds(284, 112, 80, 30);
            btn_cancel.Text = "取消";
            btn_cancel.DialogResult = DialogResult.Cancel;
            splitContainer1.Panel2.Controls.AddRange(new Control[] { label_user, label_pass, txt_password, label_error, btn_ok, btn_cancel });
            AcceptButton = btn_ok;
            CancelButton = btn_cancel;
            ClientSize = new Size(390, 196);
        }
    }
}
