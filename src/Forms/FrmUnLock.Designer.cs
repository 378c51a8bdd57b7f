namespace TorreLor.Client.Forms
{
    partial class FrmUnLock
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private UC.ExLabel label_pass;
        private UC.ExTextBox txt_password;
        private UC.ExLabel label_title;
        private UC.ExLabel label_passerror;
        private UC.ExPanel exPanel2;
        private UC.ExButton btn_cancel;
        private UC.ExButton btn_makesure;
        private UC.ExPanel exPanel1;
        private System.Windows.Forms.Panel panel1;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            label_pass = new UC.ExLabel();
            txt_password = new UC.ExTextBox();
            label_title = new UC.ExLabel();
            label_passerror = new UC.ExLabel();
            exPanel2 = new UC.ExPanel();
            btn_cancel = new UC.ExButton();
            btn_makesure = new UC.ExButton();
            exPanel1 = new UC.ExPanel();
            panel1 = new System.Windows.Forms.Panel();
            lblClearPwd = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pb_close).BeginInit();
            exPanel2.SuspendLayout();
            exPanel1.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            splitContainer1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer1.Location = new System.Drawing.Point(1, 0);
            splitContainer1.Margin = new System.Windows.Forms.Padding(2, 4, 2, 4);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.BackColor = System.Drawing.Color.White;
            splitContainer1.Panel2.Controls.Add(panel1);
            splitContainer1.Panel2.Controls.Add(exPanel2);
            splitContainer1.Size = new System.Drawing.Size(455, 212);
            splitContainer1.SplitterDistance = 29;
            // 
            // lblTitle
            // 
            lblTitle.Text = "解锁窗口";
            // 
            // label_pass
            // 
            label_pass.AutoSize = true;
            label_pass.Font = new System.Drawing.Font("微软雅黑", 11F);
            label_pass.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            label_pass.Location = new System.Drawing.Point(20, 20);
            label_pass.Name = "label_pass";
            label_pass.Size = new System.Drawing.Size(99, 20);
            label_pass.TabIndex = 0;
            label_pass.Text = "请输入密码：";
            // 
            // txt_password
            // 
            txt_password.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txt_password.Font = new System.Drawing.Font("微软雅黑", 11F);
            txt_password.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            txt_password.HotTrack = false;
            txt_password.Location = new System.Drawing.Point(116, 17);
            txt_password.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            txt_password.Name = "txt_password";
            txt_password.PasswordChar = '*';
            txt_password.Size = new System.Drawing.Size(212, 27);
            txt_password.TabIndex = 1;
            txt_password.TextChanged += new System.EventHandler(txt_password_TextChanged);
            txt_password.KeyDown += new System.Windows.Forms.KeyEventHandler(txt_password_KeyDown);
            // 
            // label_title
            // 
            label_title.AutoSize = true;
            label_title.Font = new System.Drawing.Font("微软雅黑", 11F);
            label_title.ForeColor = System.Drawing.Color.FromArgb(159, 163, 170);
            label_title.Location = new System.Drawing.Point(20, 63);
            label_title.Name = "label_title";
            label_title.Size = new System.Drawing.Size(144, 20);
            label_title.TabIndex = 2;
            label_title.Text = "若遗忘密码，请点击";
            // 
            // label_passerror
            // 
            label_passerror.AutoSize = true;
            label_passerror.Font = new System.Drawing.Font("微软雅黑", 9F);
            label_passerror.ForeColor = System.Drawing.Color.Red;
            label_passerror.Location = new System.Drawing.Point(334, 22);
            label_passerror.Name = "label_passerror";
            label_passerror.Size = new System.Drawing.Size(0, 17);
            label_passerror.TabIndex = 6;
            // 
            // exPanel2
            // 
            exPanel2.BackColor = System.Drawing.Color.FromArgb(247, 247, 247);
            exPanel2.BorderColor = System.Drawing.Color.FromArgb(8, 160, 241);
            exPanel2.Controls.Add(btn_cancel);
            exPanel2.Controls.Add(btn_makesure);
            exPanel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            exPanel2.Font = new System.Drawing.Font("微软雅黑", 9F);
            exPanel2.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            exPanel2.Location = new System.Drawing.Point(0, 130);
            exPanel2.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            exPanel2.Name = "exPanel2";
            exPanel2.PanelStyle = UC.PanelStyle.Top;
            exPanel2.Size = new System.Drawing.Size(455, 52);
            exPanel2.TabIndex = 7;
            // 
            // btn_cancel
            // 
            btn_cancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            btn_cancel.AutoSize = true;
            btn_cancel.BackColor = System.Drawing.Color.FromArgb(247, 249, 253);
            btn_cancel.BorderColor = System.Drawing.Color.FromArgb(221, 229, 239);
            btn_cancel.FlatAppearance.BorderSize = 0;
            btn_cancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(231, 244, 253);
            btn_cancel.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(231, 244, 253);
            btn_cancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btn_cancel.Font = new System.Drawing.Font("微软雅黑", 11F);
            btn_cancel.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            btn_cancel.InvalidTime = 2500;
            btn_cancel.Location = new System.Drawing.Point(370, 11);
            btn_cancel.Margin = new System.Windows.Forms.Padding(12, 3, 2, 3);
            btn_cancel.Name = "btn_cancel";
            btn_cancel.ShowBorder = true;
            btn_cancel.Size = new System.Drawing.Size(70, 30);
            btn_cancel.TabIndex = 2;
            btn_cancel.Text = "取消";
            btn_cancel.UseVisualStyleBackColor = false;
            btn_cancel.Click += new System.EventHandler(btn_cancel_Click);
            // 
            // btn_makesure
            // 
            btn_makesure.AutoSize = true;
            btn_makesure.BackColor = System.Drawing.Color.FromArgb(8, 160, 241);
            btn_makesure.BorderColor = System.Drawing.SystemColors.Control;
            btn_makesure.FlatAppearance.BorderSize = 0;
            btn_makesure.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(2, 138, 230);
            btn_makesure.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(2, 138, 230);
            btn_makesure.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btn_makesure.Font = new System.Drawing.Font("微软雅黑", 11F);
            btn_makesure.ForeColor = System.Drawing.Color.White;
            btn_makesure.InvalidTime = 2500;
            btn_makesure.Location = new System.Drawing.Point(285, 11);
            btn_makesure.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            btn_makesure.Name = "btn_makesure";
            btn_makesure.ShowBorder = false;
            btn_makesure.Size = new System.Drawing.Size(70, 30);
            btn_makesure.TabIndex = 0;
            btn_makesure.Text = "确定";
            btn_makesure.UseVisualStyleBackColor = false;
            btn_makesure.Click += new System.EventHandler(btn_makesure_Click);
            // 
            // exPanel1
            // 
            exPanel1.BackColor = System.Drawing.Color.FromArgb(247, 249, 253);
            exPanel1.BorderColor = System.Drawing.Color.FromArgb(8, 160, 241);
            exPanel1.Controls.Add(lblClearPwd);
            exPanel1.Controls.Add(txt_password);
            exPanel1.Controls.Add(label_passerror);
            exPanel1.Controls.Add(label_title);
            exPanel1.Controls.Add(label_pass);
            exPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            exPanel1.Font = new System.Drawing.Font("微软雅黑", 9F);
            exPanel1.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            exPanel1.Location = new System.Drawing.Point(15, 15);
            exPanel1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            exPanel1.Name = "exPanel1";
            exPanel1.Padding = new System.Windows.Forms.Padding(23, 28, 23, 28);
            exPanel1.PanelStyle = UC.PanelStyle.Back;
            exPanel1.Size = new System.Drawing.Size(425, 100);
            exPanel1.TabIndex = 8;
            // 
            // panel1
            // 
            panel1.Controls.Add(exPanel1);
            panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            panel1.Name = "panel1";
            panel1.Padding = new System.Windows.Forms.Padding(15);
            panel1.Size = new System.Drawing.Size(455, 130);
            panel1.TabIndex = 9;
            // 
            // lblClearPwd
            // 
            lblClearPwd.AutoSize = true;
            lblClearPwd.Font = new System.Drawing.Font("微软雅黑", 11F);
            lblClearPwd.ForeColor = System.Drawing.Color.FromArgb(8, 160, 241);
            lblClearPwd.Location = new System.Drawing.Point(179, 63);
            lblClearPwd.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            lblClearPwd.Name = "lblClearPwd";
            lblClearPwd.Size = new System.Drawing.Size(69, 20);
            lblClearPwd.TabIndex = 41;
            lblClearPwd.Text = "清空密码";
            lblClearPwd.Click += new System.EventHandler(lblClearPwd_Click);
            // 
            // FrmUnLock
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoSize = true;
            ClientSize = new System.Drawing.Size(457, 213);
            Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            Name = "FrmUnLock";
            Padding = new System.Windows.Forms.Padding(1, 0, 1, 1);
            Text = "解锁窗口";
            Activated += new System.EventHandler(UnLock_Activated);
            Shown += new System.EventHandler(FrmUnLock_Shown);
            SizeChanged += new System.EventHandler(FrmUnLock_SizeChanged);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel1.PerformLayout();
            splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pb_close).EndInit();
            exPanel2.ResumeLayout(false);
            exPanel2.PerformLayout();
            exPanel1.ResumeLayout(false);
            exPanel1.PerformLayout();
            panel1.ResumeLayout(false);
            ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Label lblClearPwd;
    }
}
