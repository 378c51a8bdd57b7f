/*
 * A dialog for changing the signed-in user's password, with an old, a new and a confirm box, each
 * paired with a red error label. Entering a box clears its label, and leaving it validates that
 * field. The OK button reruns the whole chain in valPassLegal. The old password is checked against
 * the server by checkPassword, on each leave of the old box and on each click. Once every check
 * passes, setPassword sends the new password; on a 200 status it closes the dialog and starts the
 * client executable with a Restart argument.
 */
using TorreLor.Client.Common;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using TorreLor.Model;
using TorreLor.Utils;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace TorreLor.Client.Forms
{
    /// <summary>
    /// 修改密码类
    /// </summary>
    public class FrmChangePassWord : FrmBaseFormEx
    {
		private ExPanel exPanel1;

        /// <summary>
        /// The three password inputs and their captions; InitializeComponent gives each box
        /// MaxLength 18 and a '*' PasswordChar, matching the 6-18 range named in the error
        /// messages.
        /// </summary>
        private ExLabel label_oldpass;
        private ExWatermarkTextBox txt_oldpass;
        private ExLabel label_renewpass;
        private ExWatermarkTextBox txt_renewpass;
        private ExLabel label_newpass;
        private ExWatermarkTextBox txt_newpass;

        /// <summary>
        /// Error labels for the old, new and confirm boxes respectively; empty Text means no error
        /// is shown, though the new-password leave handler also writes mismatch messages into
        /// label_error3.
        /// </summary>
        private ExLabel label_error1;
        private ExLabel label_error2;
        private ExLabel label_error3;
        private ExPanel exPanel2;
        private ExButton btn_ok;
        private Panel panel2;

        /// <summary>
        /// 邮箱
        /// </summary>
        private string email = String.Empty;
        private string user_id = String.Empty;
        private IContainer components = null;
        /// <summary>
        /// The logger name comes from the declaring type via reflection, since a static initializer
        /// has no instance to ask.
        /// </summary>
        private static readonly Utils.ILogger Logger = Utils.LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// 初始化修改密码界面
        /// </summary>
        public FrmChangePassWord()
        {
            // InitializeComponent must run first: InitEvent subscribes to the text boxes and
            // button it creates, and those fields are still null before it.
            InitializeComponent();
            InitForm();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void InitForm()
        {
            InitEvent();
        }

        /// <summary>
        /// 初始化事件
        /// </summary>
        private void InitEvent()
        {
            //原密码
            txt_oldpass.Leave += this.txt_oldpass_Leave;
            // Each Enter handler only blanks its own label, so a message stays visible until the
            // user returns to that box.
            txt_oldpass.Enter += this.txt_oldpass_Enter;

            //新密码
            txt_newpass.Leave += this.txt_newpass_Leave;
            txt_newpass.Enter += this.txt_newpass_Enter;

            //再确认密码
            txt_renewpass.Leave += this.txt_renewpass_Leave;
            txt_renewpass.Enter += this.txt_renewpass_Enter;

            btn_ok.Click += this.btn_ok_Click;
        }

        /// <summary>
        /// 获取邮箱
        /// </summary>
        private void GetEmail()
        {
            // The cached user list is consulted first; the server is asked only when no cached
            // record matches the current user id.
            User_info user=FrmMain.GetInstance().getUserInfoById(ConstOperation.User_Id);
            if (user == null) {
                //接口
                String res = "";
                String json = "";
                String[,] param = new String[,]{
                    {"user_id", ConstOperation.User_Id}
                };
                res = ServerOperation.doingMethod("UserModel", "getUserInfo", param);

                //获取返回状态
                String result = ToolUtils.getJson(res, ConstOperation.KeyOfStatus);
                // On 200 the datas field is deserialized into a User_info. On 301 a network alert
                // is shown and the method returns. Any other status leaves user null and falls
                // through to the failure alert below.
                if (ServerResultStatus.S200.Equals(result))
                {
                    //返回成功
                    //获取数据
                    json = ToolUtils.getJson(res, ConstOperation.KeyOfDatas);
                    //序列化用户信息
                    user = Newtonsoft.Json.JsonConvert.DeserializeObject<User_info>(json);
                
                }
                else if (ServerResultStatus.S301.Equals(result))
                {
                    ExAlert.GetInstance().ShowAlert("网络异常，请重试！", this);
                    return;
                }
            }
            if (user != null){
                this.email = user.Email;
            }else{
                ExAlert.GetInstance().ShowAlert("获取用户基本信息失败，请重试！", this);
                return;
            }

        }
        /// <summary>
        /// 确定修改密码按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_ok_Click(object sender, EventArgs e)
        {
            // The click does not submit directly; setPassword is reached only from the final
            // branch of valPassLegal.
            valPassLegal();
        }

        /// <summary>
        /// 原密码事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_oldpass_Leave(object sender, EventArgs e)
        {
            string oldPass = txt_oldpass.Text;
            // The server check runs before the length test, so even an empty box sends a request.
            // checkPassword also blanks label_error1, so at most one of the messages below
            // remains.
            string result = checkPassword(oldPass, ConstOperation.User_Id);
            
            if (oldPass.Length == 0)
            {
                label_error1.Text = "请输入密码";
            }
            else if (!"true".Equals(result))
            {
                label_error1.Text = "密码错误";
            }
        }

        /// <summary>
        /// 原密码事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_oldpass_Enter(object sender, EventArgs e)
        {
            label_error1.Text = "";
        }
        /// <summary>
        /// 新密码事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_newpass_Leave(object sender, EventArgs e)
        {
            // Checks stop at the first failure. Unlike valPassLegal, the same-as-old test comes
            // before the mismatch test here. The mismatch message and its clearing go to
            // label_error3, since the mismatch concerns the confirm box.
            string oldPass = txt_oldpass.Text;
            string password = txt_newpass.Text;
            string repassword = txt_renewpass.Text;

            if (password.Length == 0)
            {
                label_error2.Text = "请输入新密码";
            }
            else if (RegexHelper.CheckBlank(password))
            {
                label_error2.Text = "新密码不能包含空格";
            }
            else if (!RegexHelper.IsPassword(password))
            {
                label_error2.Text = "密码必须是6-18位字母和数字组合";
            }
            else if (password.Equals(oldPass))
            {
                label_error2.Text = "新密码不能与旧密码相同";
            }
            else if (!password.Equals(repassword))
            {
                label_error3.Text = "两次输入密码不一致";
            }
            else
            {
                label_error3.Text = "";
            }
        }

        /// <summary>
        /// 新密码事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_newpass_Enter(object sender, EventArgs e)
        {
            label_error2.Text = "";
        }
        /// <summary>
        /// 再确认密码事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_renewpass_Leave(object sender, EventArgs e)
        {
            // Same format chain as the new-password box but without the old-password comparison.
            // For example, new "abc123" and confirm "abc124" both pass the format checks and end
            // in the mismatch message.
            string password = txt_newpass.Text;
            string repassword = txt_renewpass.Text;
            if (repassword.Length == 0)
            {
                label_error3.Text = "请再次输入新密码";
            }
            else if (RegexHelper.CheckBlank(repassword))
            {
                label_error3.Text = "新密码不能包含空格";
            }
            else if (!RegexHelper.IsPassword(repassword))
            {
                label_error3.Text = "密码必须是6-18位字母和数字组合";
            }
            else if (!password.Equals(repassword))
            {
                label_error3.Text = "两次输入密码不一致";
            }
            else
            {
                label_error3.Text = "";
            }
        }

        /// <summary>
        /// 再确认密码事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_renewpass_Enter(object sender, EventArgs e)
        {
            label_error3.Text = "";
        }
        /// <summary>
        /// 验证密码合法性
        /// </summary>
        /// <returns></returns>
        private void valPassLegal()
        {
            // Only one message is set per run, tested in order old, new, confirm, then mismatch,
            // then same-as-old. For example, old "abc123" with new and confirm both "abc123"
            // reaches the last else-if. Only label_error1 is blanked up front, inside
            // checkPassword, so the other labels keep earlier text until a branch overwrites them
            // or all checks pass.
            string oldPass = txt_oldpass.Text;
            string password = txt_newpass.Text;
            string repassword = txt_renewpass.Text;

            String result = checkPassword(oldPass, ConstOperation.User_Id);

            if (oldPass.Length == 0)
            {
                label_error1.Text = "请输入密码";
            }
            else if (!"true".Equals(result))
            {
                label_error1.Text = "密码错误";
            }
            else if (password.Length == 0)
            {
                label_error2.Text = "请输入新密码";
            }
            else if (RegexHelper.CheckBlank(password))
            {
                label_error2.Text = "新密码不能包含空格";
            }
            else if (!RegexHelper.IsPassword(password))
            {
                label_error2.Text = "密码必须是6-18位字母和数字组合";
            }
            else if (repassword.Length == 0)
            {
                label_error3.Text = "请再次输入新密码";
            }
            else if (RegexHelper.CheckBlank(repassword))
            {
                label_error3.Text = "新密码不能包含空格";
            }
            else if (!RegexHelper.IsPassword(repassword))
            {
                label_error3.Text = "密码必须是6-18位字母和数字组合";
            }
            else if (!password.Equals(repassword))
            {
                label_error3.Text = "两次输入密码不一致";
            }
            else if (password.Equals(oldPass))
            {
                label_error2.Text = "新密码不能与旧密码相同";
            }
            else
            {
                // All checks passed, so every label is cleared before the request is sent.
                label_error1.Text = "";
                label_error2.Text = "";
                label_error3.Text = "";
                setPassword(password, ConstOperation.User_Id);
            }
        }

        /// <summary>
        /// 判断密码是否正确
        /// </summary>
        /// <param name="password">密码</param>
        /// <param name="userID">用户ID</param>
        /// <returns>true:正确；false:错误</returns>
        public String checkPassword(String password, String userID)
        {
            //密码验证是否正确
            label_error1.Text = "";
            // Returns the code field of the server reply, where "true" means the password matches.
            // Any exception is logged and turned into an empty string, which callers treat as a
            // wrong password. Calling this also clears label_error1 as a side effect.
            try
            {
                String[,] param = new String[,]{
                    {"password", password},
                    {"user_id", userID}
                };
                String res = ServerOperation.doingMethod("UserModel", "checkPassword", param);
                return ToolUtils.getJson(res, ConstOperation.KeyOfCode);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                return "";
            }
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="password">新密码</param>
        /// <param name="userId">用户ID</param>
        private void setPassword(String password, String userId)
        {
            MainExec mainExec = new MainExec();
            // The button is disabled while the request is pending so it cannot be submitted twice;
            // the completion delegate re-enables it in every branch.
            btn_ok.Enabled = false;
            String result = "";

            // The first delegate performs the request and stores the status in the captured result
            // variable; the second delegate reads that variable to choose the outcome.
            mainExec.Process(() =>
            {
                String[,] param = new String[,]{
                    {"password", password},
                    {"user_id", userId}
                };
                String res = ServerOperation.doingMethod("UserModel", "setPassword", param);
                //获取返回状态
                result = ToolUtils.getJson(res, ConstOperation.KeyOfStatus);
            }, () =>
            {
                if (result == ServerResultStatus.S200)
                {
                    // The dialog is closed before the client restart is attempted; if starting the
                    // process throws, the error is only logged, with no alert shown.
                    this.Close();
                    try
                    {
                        //重启客户端
                        Process.Start("\"Rd_Cloud.exe\"", "Restart");
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex.Message);
                    }
                }else if (ServerResultStatus.S301.Equals(result))
                {
                    // A 301 status shows a network alert; any other non-200 status gets the
                    // generic failure alert.
                    ExAlert.GetInstance().ShowAlert("网络异常，请重试！", this);
                }else
                {
                    ExAlert.GetInstance().ShowAlert("密码修改失败!", this);
                }
                // Runs after the success branch too, re-enabling the button on a form that has
                // just been closed.
                btn_ok.Enabled = true;
            });
        }

        /// <summary>
        /// 修改密码后，系统会从新登录
        /// </summary>
        public void showToLoginTip()
        {
            // ShowDialog blocks the caller until the tip window is dismissed.
            FrmToLogin_tip tip = new FrmToLogin_tip();
            tip.ShowDialog();
        }

        #region InitializeComponent
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the base class handles the rest of the
            // form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            exPanel1 = new ExPanel();
            label_oldpass = new ExLabel();
            txt_oldpass = new ExWatermarkTextBox();
            label_error1 = new ExLabel();
            label_newpass = new ExLabel();
            txt_newpass = new ExWatermarkTextBox();
            label_error2 = new ExLabel();
            label_renewpass = new ExLabel();
            txt_renewpass = new ExWatermarkTextBox();
            label_error3 = new ExLabel();
            exPanel2 = new ExPanel();
            btn_ok = new ExButton();
            panel2 = new Panel();
            ((ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            ((ISupportInitialize)pb_close).BeginInit();
            exPanel1.SuspendLayout();
            exPanel2.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            splitContainer1.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.Location = new Point(1, 0);
            splitContainer1.Margin = new Padding(0);
            splitContainer1.Panel1MinSize = 36;
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.BackColor = Color.White;
            splitContainer1.Panel2.Controls.Add(panel2);
            splitContainer1.Panel2.Controls.Add(exPanel2);
            splitContainer1.Size = new Size(484, 322);
            splitContainer1.SplitterDistance = 38;
            // 
            // lblTitle
            // 
            lblTitle.Text = "修改密码";
            // 
            // exPanel1
            // 
            exPanel1.BackColor = Color.FromArgb(247, 249, 253);
            exPanel1.Controls.Add(txt_oldpass);
            exPanel1.Controls.Add(label_error1);
            exPanel1.Controls.Add(txt_newpass);
            exPanel1.Controls.Add(label_error2);
            exPanel1.Controls.Add(txt_renewpass);
            exPanel1.Controls.Add(label_error3);
            exPanel1.Controls.Add(label_oldpass);
            exPanel1.Controls.Add(label_newpass);
            exPanel1.Controls.Add(label_renewpass);
            exPanel1.Dock = DockStyle.Fill;
            exPanel1.Font = new Font("微软雅黑", 9F);
            exPanel1.ForeColor = Color.FromArgb(90, 99, 120);
            exPanel1.Location = new Point(15, 15);
            exPanel1.Margin = new Padding(0);
            exPanel1.Name = "exPanel1";
            exPanel1.Padding = new Padding(1);
            exPanel1.PanelStyle = PanelStyle.Back;
            exPanel1.Size = new Size(454, 201);
            exPanel1.TabIndex = 0;
            // 
            // label_oldpass
            // 
            label_oldpass.AutoSize = true;
            label_oldpass.BackColor = Color.Transparent;
            label_oldpass.Font = new Font("微软雅黑", 11F);
            label_oldpass.ForeColor = Color.FromArgb(90, 99, 120);
            label_oldpass.Location = new Point(24, 26);
            label_oldpass.Name = "label_oldpass";
            label_oldpass.Size = new Size(85, 20);
            label_oldpass.TabIndex = 0;
            label_oldpass.Text = "原  密  码：";
            // 
            // txt_oldpass
            // 
            txt_oldpass.BorderColor = Color.FromArgb(199, 199, 199);
            txt_oldpass.BorderStyle = BorderStyle.FixedSingle;
            txt_oldpass.Font = new Font("微软雅黑", 11F);
            txt_oldpass.ForeColor = Color.FromArgb(90, 99, 120);
            txt_oldpass.Location = new Point(105, 23);
            txt_oldpass.Margin = new Padding(2, 3, 2, 0);
            txt_oldpass.MaxLength = 18;
            txt_oldpass.Name = "txt_oldpass";
            txt_oldpass.PasswordChar = '*';
            txt_oldpass.SetBlur = false;
            txt_oldpass.Size = new Size(326, 27);
            txt_oldpass.TabIndex = 3;
            txt_oldpass.WatermarkColor = Color.FromArgb(199, 199, 199);
            txt_oldpass.WatermarkFormat = TextFormatEx.VerticalCenter;
            txt_oldpass.WatermarkTitle = "请输入6-18位字母和数字组合";
            // 
            // label_error1
            // 
            label_error1.AutoSize = true;
            label_error1.Font = new Font("微软雅黑", 9F);
            label_error1.ForeColor = Color.Red;
            label_error1.Location = new Point(105, 52);
            label_error1.Margin = new Padding(2, 0, 2, 0);
            label_error1.Name = "label_error1";
            label_error1.Size = new Size(0, 17);
            label_error1.TabIndex = 6;
            // 
            // label_newpass
            // 
            label_newpass.AutoSize = true;
            label_newpass.BackColor = Color.Transparent;
            label_newpass.Font = new Font("微软雅黑", 11F);
            label_newpass.ForeColor = Color.FromArgb(90, 99, 120);
            label_newpass.Location = new Point(24, 83);
            label_newpass.Margin = new Padding(2, 3, 2, 0);
            label_newpass.Name = "label_newpass";
            label_newpass.Size = new Size(85, 20);
            label_newpass.TabIndex = 1;
            label_newpass.Text = "新  密  码：";
            // 
            // txt_newpass
            // 
            txt_newpass.BorderColor = Color.FromArgb(199, 199, 199);
            txt_newpass.BorderStyle = BorderStyle.FixedSingle;
            txt_newpass.Font = new Font("微软雅黑", 11F);
            txt_newpass.ForeColor = Color.FromArgb(90, 99, 120);
            txt_newpass.Location = new Point(105, 80);
            txt_newpass.Margin = new Padding(2, 0, 2, 3);
            txt_newpass.MaxLength = 18;
            txt_newpass.Name = "txt_newpass";
            txt_newpass.PasswordChar = '*';
            txt_newpass.SetBlur = false;
            txt_newpass.Size = new Size(326, 27);
            txt_newpass.TabIndex = 4;
            txt_newpass.WatermarkColor = Color.FromArgb(199, 199, 199);
            txt_newpass.WatermarkFormat = TextFormatEx.VerticalCenter;
            txt_newpass.WatermarkTitle = "请输入6-18位字母和数字组合";
            // 
            // label_error2
            // 
            label_error2.AutoSize = true;
            label_error2.Font = new Font("微软雅黑", 9F);
            label_error2.ForeColor = Color.Red;
            label_error2.Location = new Point(105, 110);
            label_error2.Margin = new Padding(2, 3, 2, 0);
            label_error2.Name = "label_error2";
            label_error2.Size = new Size(0, 17);
            label_error2.TabIndex = 7;
            // 
            // label_renewpass
            // 
            label_renewpass.AutoSize = true;
            label_renewpass.BackColor = Color.Transparent;
            label_renewpass.Font = new Font("微软雅黑", 11F);
            label_renewpass.ForeColor = Color.FromArgb(90, 99, 120);
            label_renewpass.Location = new Point(25, 141);
            label_renewpass.Margin = new Padding(2, 3, 2, 0);
            label_renewpass.Name = "label_renewpass";
            label_renewpass.Size = new Size(84, 20);
            label_renewpass.TabIndex = 2;
            label_renewpass.Text = "确认密码：";
            // 
            // txt_renewpass
            // 
            txt_renewpass.BorderColor = Color.FromArgb(199, 199, 199);
            txt_renewpass.BorderStyle = BorderStyle.FixedSingle;
            txt_renewpass.Font = new Font("微软雅黑", 11F);
            txt_renewpass.ForeColor = Color.FromArgb(90, 99, 120);
            txt_renewpass.Location = new Point(105, 138);
            txt_renewpass.Margin = new Padding(2, 0, 2, 3);
            txt_renewpass.MaxLength = 18;
            txt_renewpass.Name = "txt_renewpass";
            txt_renewpass.PasswordChar = '*';
            txt_renewpass.SetBlur = false;
            txt_renewpass.Size = new Size(326, 27);
            txt_renewpass.TabIndex = 5;
            txt_renewpass.WatermarkColor = Color.FromArgb(199, 199, 199);
            txt_renewpass.WatermarkFormat = TextFormatEx.VerticalCenter;
            txt_renewpass.WatermarkTitle = "请输入6-18位字母和数字组合";
            // 
            // label_error3
            // 
            label_error3.AutoSize = true;
            label_error3.Font = new Font("微软雅黑", 9F);
            label_error3.ForeColor = Color.Red;
            label_error3.Location = new Point(105, 169);
            label_error3.Margin = new Padding(2, 3, 2, 0);
            label_error3.Name = "label_error3";
            label_error3.Size = new Size(0, 17);
            label_error3.TabIndex = 8;
            // 
            // exPanel2
            // 
            exPanel2.BackColor = Color.FromArgb(247, 247, 247);
            exPanel2.Controls.Add(btn_ok);
            exPanel2.Dock = DockStyle.Bottom;
            exPanel2.Font = new Font("微软雅黑", 9F);
            exPanel2.ForeColor = Color.FromArgb(90, 99, 120);
            exPanel2.Location = new Point(0, 231);
            exPanel2.Margin = new Padding(2, 3, 2, 3);
            exPanel2.Name = "exPanel2";
            exPanel2.PanelStyle = PanelStyle.Top;
            exPanel2.Size = new Size(484, 52);
            exPanel2.TabIndex = 1;
            // 
            // btn_ok
            // 
            btn_ok.AutoSize = true;
            btn_ok.BackColor = Color.FromArgb(8, 160, 241);
            btn_ok.BorderColor = SystemColors.Control;
            btn_ok.FlatAppearance.BorderSize = 0;
            btn_ok.FlatAppearance.MouseDownBackColor = Color.FromArgb(2, 138, 230);
            btn_ok.FlatAppearance.MouseOverBackColor = Color.FromArgb(2, 138, 230);
            btn_ok.FlatStyle = FlatStyle.Flat;
            btn_ok.Font = new Font("微软雅黑", 11F);
            btn_ok.ForeColor = Color.White;
            btn_ok.InvalidTime = 2500;
            btn_ok.Location = new Point(389, 11);
            btn_ok.Margin = new Padding(3, 4, 3, 4);
            btn_ok.Name = "btn_ok";
            btn_ok.ShowBorder = false;
            btn_ok.Size = new Size(80, 30);
            btn_ok.TabIndex = 0;
            btn_ok.Text = "确定修改";
            btn_ok.UseVisualStyleBackColor = false;
            // 
            // panel2
            // 
            panel2.Controls.Add(exPanel1);
            panel2.Dock = DockStyle.Fill;
            panel2.Location = new Point(0, 0);
            panel2.Name = "panel2";
            panel2.Padding = new Padding(15);
            panel2.Size = new Size(484, 231);
            panel2.TabIndex = 2;
            // 
            // FrmChangePassWord
            // 
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            ClientSize = new Size(486, 323);
            Margin = new Padding(2, 3, 2, 3);
            Name = "FrmChangePassWord";
            Padding = new Padding(1, 0, 1, 1);
            Text = "修改密码";
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel1.PerformLayout();
            splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            ((ISupportInitialize)pb_close).EndInit();
            exPanel1.ResumeLayout(false);
            exPanel1.PerformLayout();
            exPanel2.ResumeLayout(false);
            panel2.ResumeLayout(false);
            ResumeLayout(false);

        }

        #endregion
    }
}
