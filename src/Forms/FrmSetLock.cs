/*
 * Collects a lock password and two auto-lock options, validates them, and writes them into the
 * current user's login config as JSON. The Leave and Enter handlers give feedback as each field is
 * left or entered. The confirm button re-runs the full check in a fixed order and only then calls
 * dosave. dosave reads the stored "System"/"Config" JSON, replaces three keys, writes it back and
 * closes the form. A failed save is only logged, and the form stays open.
 */
using TorreLor.Client.Common;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using TorreLor.Utils;
using Newtonsoft.Json.Linq;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace TorreLor.Client.Forms
{
    public class FrmSetLock : FrmBaseFormEx
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());

        private ExPanel panel_body;
        private ExLabel label_password;
        private ExLabel label_repassword;
        private CheckBox cbx_minlock;
        private CheckBox cbx_startlock;
        private ExTextBox txt_repassword;
        private ExTextBox txt_password;
        private ExLabel label_error2;
        private ExLabel label_error1;
        private ExPanel exPanel2;
        private ExButton btnCancle;
        private ExButton btn_makesure;
        private Panel panel1;
        private System.ComponentModel.IContainer components = null;

        public FrmSetLock()
        {
            // This runs before InitializeComponent, so the controls created there are not yet in
            // this.Controls when fonts are applied.
            FormFontSet.SetFont(this.Controls);            
            InitializeComponent();
        }
        public string username = "";
        /// <summary>
        /// The flags arrive as "true" when checked and as an empty string otherwise. The password
        /// arrives in plain text and is stored only after EncryptDES with JiaMi.KeyWin.
        /// </summary>
        public void dosave(string autolock,string mincloselock,string lockword)
        {
            try
            {
                string path = ToolUtils.getLoginConfigPath(ConstOperation.User_Id);               
                // If the config file does not exist, nothing is written and the form stays open,
                // with no message shown.
                if (Doc.existPath(path)) {
                    string json = SysConfig.ReadValue(path, "System", "Config");
                    JObject jb = ToolUtils.getJsonObj(json);                                      
                    // JObject.Add throws when the key already exists, so each key is removed
                    // before it is added again.
                    jb.Remove("autolock");
                    jb.Add("autolock",autolock);
                    jb.Remove("lockword");
                    jb.Add("lockword", JiaMi.EncryptDES(lockword, JiaMi.KeyWin));
                    jb.Remove("mincloselock");
                    jb.Add("mincloselock", mincloselock);

                    SysConfig.WriteValue(path, jb.ToString(), "System", "Config");                   
                    this.Close();
                }              
            }
            catch (System.Exception ex)
            {
                // Any failure in reading, parsing, encrypting or writing ends up here, so the form
                // stays open and only the message is logged.
                logger.Error(ex.Message);
            }                      
        }

        private void btn_cancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void btn_makesure_Click(object sender, System.EventArgs e)
        {  
            // Both flags start empty and become "true" only if their checkbox is ticked in the
            // success branch.
            string autolock = "";
            string mincloselock = "";
            string password =this.txt_password.Text;
            // Only the first failing check sets a message, in this order: password empty, password
            // contains a backslash, confirmation empty, confirmation contains a backslash,
            // mismatch. For example, an empty password with a bad confirmation shows only
            // label_error1.
            if (string.IsNullOrEmpty(this.txt_password.Text))
            {
                this.label_error1.Text = "请输入密码";
            }
            else if(RegexHelper.CheckSlash(txt_password.Text))
            {
                this.label_error1.Text = "密码不能包含\\";
            }
            else if (string.IsNullOrEmpty(this.txt_repassword.Text))
            {
                this.label_error2.Text = "请输入确认密码";
            }
            else if (RegexHelper.CheckSlash(txt_repassword.Text))
            {
                this.label_error2.Text = "确认密码不能包含\\";
            }
            else if (!this.txt_password.Text.Equals(txt_repassword.Text))
            {
                // A mismatch is reported under the confirmation field, so the password's own error
                // line is cleared.
                this.label_error2.Text = "两次密码不一致";
                this.label_error1.Text = "";
            }
            else
            {
                this.label_error1.Text = "";
                this.label_error2.Text = "";
                string lockword = password;
                if (cbx_startlock.Checked)
                {
                    autolock = "true";
                }
                if (cbx_minlock.Checked)
                {
                    mincloselock = "true";
                }
                dosave(autolock,mincloselock,lockword);
            }
        }

        /// <summary>
        /// The password is compared with the confirmation even when the confirmation is still
        /// empty, so leaving a filled password box before typing the confirmation shows the
        /// mismatch text.
        /// </summary>
        private void txt_password_Leave(object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(this.txt_password.Text))
            {
                this.label_error1.Text = "请输入密码";
            }
            else if(RegexHelper.CheckSlash(txt_password.Text))
            {
                this.label_error1.Text = "密码不能包含\\";
            }
            else if (!this.txt_password.Text.Equals(txt_repassword.Text))
            {
                this.label_error2.Text = "两次密码不一致";
                this.label_error1.Text = "";
            }
            else
            {
                this.label_error1.Text = "";
            }
        }

        /// <summary>
        /// Entering a box clears only that box's error line; the other line keeps its message until
        /// its own check passes.
        /// </summary>
        private void txt_password_Enter(object sender, System.EventArgs e)
        {
            this.label_error1.Text = "";
        }

        private void txt_repassword_Leave(object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(this.txt_repassword.Text))
            {
                this.label_error2.Text = "请输入确认密码";
            }
            else if (RegexHelper.CheckSlash(txt_repassword.Text))
            {
                this.label_error2.Text = "确认密码不能包含\\";
            }
            else if (!this.txt_password.Text.Equals(txt_repassword.Text))
            {
                this.label_error2.Text = "两次密码不一致";
                this.label_error1.Text = "";
            }
            else
            {
                this.label_error2.Text = "";
            }
        }

        private void txt_repassword_Enter(object sender, System.EventArgs e)
        {
            this.label_error2.Text = "";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// splitContainer1, pb_close and lblTitle are not declared here but set up as inherited
        /// members. The two text boxes are wired to the Enter/Leave handlers, and the buttons to
        /// the cancel and confirm handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel_body = new ExPanel();
            this.label_error1 = new ExLabel();
            this.label_error2 = new ExLabel();
            this.txt_repassword = new ExTextBox();
            this.txt_password = new ExTextBox();
            this.cbx_minlock = new CheckBox();
            this.cbx_startlock = new CheckBox();
            this.label_repassword = new ExLabel();
            this.label_password = new ExLabel();
            this.exPanel2 = new ExPanel();
            this.btnCancle = new ExButton();
            this.btn_makesure = new ExButton();
            this.panel1 = new Panel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_close)).BeginInit();
            this.panel_body.SuspendLayout();
            this.exPanel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Font = new Font("宋体", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.splitContainer1.Location = new Point(1, 0);
            this.splitContainer1.Margin = new Padding(3, 5, 3, 5);
            this.splitContainer1.Panel1MinSize = 36;
            this.splitContainer1.Panel2.BackColor = Color.White;
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            this.splitContainer1.Panel2.Controls.Add(this.exPanel2);
            this.splitContainer1.Size = new Size(475, 348);
            this.splitContainer1.SplitterDistance = 41;
            // 
            // lblTitle
            // 
            this.lblTitle.Text = "锁定窗口";
            // 
            // panel_body
            // 
            this.panel_body.BackColor = Color.FromArgb(247, 249, 253);
            this.panel_body.Controls.Add(this.label_error1);
            this.panel_body.Controls.Add(this.label_error2);
            this.panel_body.Controls.Add(this.txt_repassword);
            this.panel_body.Controls.Add(this.txt_password);
            this.panel_body.Controls.Add(this.cbx_minlock);
            this.panel_body.Controls.Add(this.cbx_startlock);
            this.panel_body.Controls.Add(this.label_repassword);
            this.panel_body.Controls.Add(this.label_password);
            this.panel_body.Dock = DockStyle.Fill;
            this.panel_body.Font = new Font("微软雅黑", 9F);
            this.panel_body.ForeColor = Color.FromArgb(90, 99, 120);
            this.panel_body.Location = new Point(15, 15);
            this.panel_body.Margin = new Padding(15, 16, 15, 16);
            this.panel_body.Name = "panel_body";
            this.panel_body.PanelStyle = PanelStyle.Back;
            this.panel_body.Size = new Size(445, 224);
            this.panel_body.TabIndex = 0;
            // 
            // label_error1
            // 
            this.label_error1.AutoSize = true;
            this.label_error1.Font = new Font("微软雅黑", 9F);
            this.label_error1.ForeColor = Color.Red;
            this.label_error1.Location = new Point(96, 46);
            this.label_error1.Margin = new Padding(1, 0, 1, 0);
            this.label_error1.Name = "label_error1";
            this.label_error1.Size = new Size(0, 17);
            this.label_error1.TabIndex = 6;
            // 
            // label_error2
            // 
            this.label_error2.AutoSize = true;
            this.label_error2.Font = new Font("微软雅黑", 9F);
            this.label_error2.ForeColor = Color.Red;
            this.label_error2.Location = new Point(96, 104);
            this.label_error2.Margin = new Padding(1, 0, 1, 0);
            this.label_error2.Name = "label_error2";
            this.label_error2.Size = new Size(0, 17);
            this.label_error2.TabIndex = 7;
            // 
            // txt_repassword
            // 
            this.txt_repassword.BorderStyle = BorderStyle.FixedSingle;
            this.txt_repassword.Font = new Font("微软雅黑", 11F);
            this.txt_repassword.ForeColor = Color.FromArgb(90, 99, 120);
            this.txt_repassword.HotTrack = false;
            this.txt_repassword.Location = new Point(96, 74);
            this.txt_repassword.Margin = new Padding(1, 3, 1, 3);
            this.txt_repassword.Name = "txt_repassword";
            this.txt_repassword.PasswordChar = '*';
            this.txt_repassword.Size = new Size(218, 27);
            this.txt_repassword.TabIndex = 5;
            this.txt_repassword.Enter += new System.EventHandler(this.txt_repassword_Enter);
            this.txt_repassword.Leave += new System.EventHandler(this.txt_repassword_Leave);
            // 
            // txt_password
            // 
            this.txt_password.BorderStyle = BorderStyle.FixedSingle;
            this.txt_password.Font = new Font("微软雅黑", 11F);
            this.txt_password.ForeColor = Color.FromArgb(90, 99, 120);
            this.txt_password.HotTrack = false;
            this.txt_password.Location = new Point(96, 16);
            this.txt_password.Margin = new Padding(1, 3, 1, 3);
            this.txt_password.Name = "txt_password";
            this.txt_password.PasswordChar = '*';
            this.txt_password.Size = new Size(218, 27);
            this.txt_password.TabIndex = 4;
            this.txt_password.Enter += new System.EventHandler(this.txt_password_Enter);
            this.txt_password.Leave += new System.EventHandler(this.txt_password_Leave);
            // 
            // cbx_minlock
            // 
            this.cbx_minlock.AutoSize = true;
            this.cbx_minlock.Font = new Font("微软雅黑", 11F);
            this.cbx_minlock.Location = new Point(20, 177);
            this.cbx_minlock.Margin = new Padding(1, 3, 1, 3);
            this.cbx_minlock.Name = "cbx_minlock";
            this.cbx_minlock.Size = new Size(283, 24);
            this.cbx_minlock.TabIndex = 3;
            this.cbx_minlock.Text = "窗口关闭或最小化到任务栏时自动锁定";
            this.cbx_minlock.UseVisualStyleBackColor = true;
            // 
            // cbx_startlock
            // 
            this.cbx_startlock.AutoSize = true;
            this.cbx_startlock.Font = new Font("微软雅黑", 11F);
            this.cbx_startlock.Location = new Point(20, 129);
            this.cbx_startlock.Margin = new Padding(1, 3, 1, 3);
            this.cbx_startlock.Name = "cbx_startlock";
            this.cbx_startlock.Size = new Size(193, 24);
            this.cbx_startlock.TabIndex = 2;
            this.cbx_startlock.Text = "启动时自动进入锁定状态";
            this.cbx_startlock.UseVisualStyleBackColor = true;
            // 
            // label_repassword
            // 
            this.label_repassword.AutoSize = true;
            this.label_repassword.Font = new Font("微软雅黑", 11F);
            this.label_repassword.ForeColor = Color.FromArgb(90, 99, 120);
            this.label_repassword.Location = new Point(20, 78);
            this.label_repassword.Margin = new Padding(1, 0, 1, 0);
            this.label_repassword.Name = "label_repassword";
            this.label_repassword.Size = new Size(84, 20);
            this.label_repassword.TabIndex = 1;
            this.label_repassword.Text = "确认密码：";
            // 
            // label_password
            // 
            this.label_password.AutoSize = true;
            this.label_password.Font = new Font("微软雅黑", 11F);
            this.label_password.ForeColor = Color.FromArgb(90, 99, 120);
            this.label_password.Location = new Point(20, 20);
            this.label_password.Margin = new Padding(1, 0, 1, 0);
            this.label_password.Name = "label_password";
            this.label_password.Size = new Size(84, 20);
            this.label_password.TabIndex = 0;
            this.label_password.Text = "输入密码：";
            // 
            // exPanel2
            // 
            this.exPanel2.BackColor = Color.FromArgb(247, 247, 247);
            this.exPanel2.Controls.Add(this.btnCancle);
            this.exPanel2.Controls.Add(this.btn_makesure);
            this.exPanel2.Dock = DockStyle.Bottom;
            this.exPanel2.Font = new Font("微软雅黑", 9F);
            this.exPanel2.ForeColor = Color.FromArgb(90, 99, 120);
            this.exPanel2.Location = new Point(0, 254);
            this.exPanel2.Margin = new Padding(1, 3, 1, 3);
            this.exPanel2.Name = "exPanel2";
            this.exPanel2.PanelStyle = PanelStyle.Top;
            this.exPanel2.Size = new Size(475, 52);
            this.exPanel2.TabIndex = 3;
            // 
            // btnCancle
            // 
            this.btnCancle.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnCancle.AutoSize = true;
            this.btnCancle.BackColor = Color.FromArgb(247, 250, 252);
            this.btnCancle.BorderColor = Color.FromArgb(221, 229, 239);
            this.btnCancle.FlatAppearance.BorderSize = 0;
            this.btnCancle.FlatAppearance.MouseDownBackColor = Color.FromArgb(231, 244, 253);
            this.btnCancle.FlatAppearance.MouseOverBackColor = Color.FromArgb(231, 244, 253);
            this.btnCancle.FlatStyle = FlatStyle.Flat;
            this.btnCancle.Font = new Font("微软雅黑", 11F);
            this.btnCancle.ForeColor = Color.FromArgb(90, 99, 120);
            this.btnCancle.InvalidTime = 2500;
            this.btnCancle.Location = new Point(390, 11);
            this.btnCancle.Margin = new Padding(1, 3, 1, 3);
            this.btnCancle.Name = "btnCancle";
            this.btnCancle.ShowBorder = true;
            this.btnCancle.Size = new Size(72, 30);
            this.btnCancle.TabIndex = 2;
            this.btnCancle.Text = "取消";
            this.btnCancle.UseVisualStyleBackColor = false;
            this.btnCancle.Click += new System.EventHandler(this.btn_cancel_Click);
            // 
            // btn_makesure
            // 
            this.btn_makesure.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btn_makesure.AutoSize = true;
            this.btn_makesure.BackColor = Color.FromArgb(8, 160, 241);
            this.btn_makesure.BorderColor = SystemColors.Control;
            this.btn_makesure.FlatAppearance.BorderSize = 0;
            this.btn_makesure.FlatAppearance.MouseDownBackColor = Color.FromArgb(2, 138, 230);
            this.btn_makesure.FlatAppearance.MouseOverBackColor = Color.FromArgb(2, 138, 230);
            this.btn_makesure.FlatStyle = FlatStyle.Flat;
            this.btn_makesure.Font = new Font("微软雅黑", 11F);
            this.btn_makesure.ForeColor = Color.White;
            this.btn_makesure.InvalidTime = 2500;
            this.btn_makesure.Location = new Point(305, 11);
            this.btn_makesure.Margin = new Padding(1, 3, 1, 3);
            this.btn_makesure.Name = "btn_makesure";
            this.btn_makesure.ShowBorder = false;
            this.btn_makesure.Size = new Size(72, 30);
            this.btn_makesure.TabIndex = 0;
            this.btn_makesure.Text = "确定";
            this.btn_makesure.UseVisualStyleBackColor = false;
            this.btn_makesure.Click += new System.EventHandler(this.btn_makesure_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel_body);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Margin = new Padding(3, 5, 3, 5);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new Padding(15);
            this.panel1.Size = new Size(475, 254);
            this.panel1.TabIndex = 4;
            // 
            // FrmSetLock
            // 
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new Size(477, 349);
            this.Margin = new Padding(1, 3, 1, 3);
            this.Name = "FrmSetLock";
            this.Padding = new Padding(1, 0, 1, 1);
            this.Text = "锁定窗口";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_close)).EndInit();
            this.panel_body.ResumeLayout(false);
            this.panel_body.PerformLayout();
            this.exPanel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
