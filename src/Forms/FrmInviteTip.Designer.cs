namespace TorreLor.Client.Forms
{
    partial class FrmInviteTip
    {
        private TorreLor.Client.UC.ExPanel pnlBottom;
        private TorreLor.Client.UC.ExButton BtnIgnore;
        private TorreLor.Client.UC.ExButton BtnAgree;
        private TorreLor.Client.UC.ExPanel panelbg;
        private System.Windows.Forms.PictureBox PbNoticeIcon;
        private System.Windows.Forms.Label LblSendTime;
        private System.Windows.Forms.Label LblNotice2;
        private System.Windows.Forms.RichTextBox rtbMsg;
        private TorreLor.Client.UC.ExButton BtnJump;

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmInviteTip));
            this.pnlBottom = new TorreLor.Client.UC.ExPanel();
            this.BtnIgnore = new TorreLor.Client.UC.ExButton();
            this.BtnAgree = new TorreLor.Client.UC.ExButton();
            this.BtnJump = new TorreLor.Client.UC.ExButton();
            this.panelbg = new TorreLor.Client.UC.ExPanel();
            this.rtbMsg = new System.Windows.Forms.RichTextBox();
            this.LblNotice2 = new System.Windows.Forms.Label();
            this.LblSendTime = new System.Windows.Forms.Label();
            this.PbNoticeIcon = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_close)).BeginInit();
            this.pnlBottom.SuspendLayout();
            this.panelbg.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PbNoticeIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.splitContainer1.Panel1.Padding = new System.Windows.Forms.Padding(0, 0, 13, 0);
            this.splitContainer1.Panel2.BackColor = System.Drawing.Color.White;
            this.splitContainer1.Panel2.Controls.Add(this.panelbg);
            this.splitContainer1.Panel2.Controls.Add(this.pnlBottom);
            this.splitContainer1.Size = new System.Drawing.Size(668, 369);
            this.splitContainer1.SplitterDistance = 43;
            // 
            // lblTitle
            // 
            this.lblTitle.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.lblTitle.Text = "成员邀请";
            // 
            // pnlBottom
            // 
            this.pnlBottom.BackColor = System.Drawing.Color.FromArgb(247, 247, 247);
            this.pnlBottom.BorderColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.pnlBottom.Controls.Add(this.BtnIgnore);
            this.pnlBottom.Controls.Add(this.BtnAgree);
            this.pnlBottom.Controls.Add(this.BtnJump);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.pnlBottom.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.pnlBottom.Location = new System.Drawing.Point(0, 264);
            this.pnlBottom.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.PanelStyle = TorreLor.Client.UC.PanelStyle.Top;
            this.pnlBottom.Size = new System.Drawing.Size(668, 61);
            this.pnlBottom.TabIndex = 21;
            // 
            // BtnIgnore
            // 
            this.BtnIgnore.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.BtnIgnore.AutoSize = true;
            this.BtnIgnore.BackColor = System.Drawing.Color.FromArgb(247, 249, 253);
            this.BtnIgnore.BorderColor = System.Drawing.Color.FromArgb(221, 229, 239);
            this.BtnIgnore.FlatAppearance.BorderSize = 0;
            this.BtnIgnore.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(231, 244, 253);
            this.BtnIgnore.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(231, 244, 253);
            this.BtnIgnore.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BtnIgnore.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.BtnIgnore.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.BtnIgnore.InvalidTime = 2500;
            this.BtnIgnore.Location = new System.Drawing.Point(561, 13);
            this.BtnIgnore.Margin = new System.Windows.Forms.Padding(48, 1, 1, 13);
            this.BtnIgnore.Name = "BtnIgnore";
            this.BtnIgnore.ShowBorder = true;
            this.BtnIgnore.Size = new System.Drawing.Size(90, 35);
            this.BtnIgnore.TabIndex = 1;
            this.BtnIgnore.Text = "忽略";
            this.BtnIgnore.UseVisualStyleBackColor = false;
            this.BtnIgnore.Click += new System.EventHandler(this.BtnIgnore_Click);
            // 
            // BtnAgree
            // 
            this.BtnAgree.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.BtnAgree.AutoSize = true;
            this.BtnAgree.BackColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.BtnAgree.BorderColor = System.Drawing.SystemColors.Control;
            this.BtnAgree.FlatAppearance.BorderSize = 0;
            this.BtnAgree.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(2, 138, 230);
            this.BtnAgree.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(2, 138, 230);
            this.BtnAgree.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BtnAgree.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.BtnAgree.ForeColor = System.Drawing.Color.White;
            this.BtnAgree.InvalidTime = 2500;
            this.BtnAgree.Location = new System.Drawing.Point(452, 13);
            this.BtnAgree.Margin = new System.Windows.Forms.Padding(1, 1, 14, 1);
            this.BtnAgree.Name = "BtnAgree";
            this.BtnAgree.ShowBorder = false;
            this.BtnAgree.Size = new System.Drawing.Size(90, 35);
            this.BtnAgree.TabIndex = 0;
            this.BtnAgree.Text = "同意";
            this.BtnAgree.UseVisualStyleBackColor = false;
            this.BtnAgree.Click += new System.EventHandler(this.BtnAgree_Click);
            // 
            // BtnJump
            // 
            this.BtnJump.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.BtnJump.AutoSize = true;
            this.BtnJump.BackColor = System.Drawing.Color.FromArgb(255, 153, 51);
            this.BtnJump.BorderColor = System.Drawing.SystemColors.Control;
            this.BtnJump.FlatAppearance.BorderSize = 0;
            this.BtnJump.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(2, 138, 230);
            this.BtnJump.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(2, 138, 230);
            this.BtnJump.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BtnJump.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.BtnJump.ForeColor = System.Drawing.Color.White;
            this.BtnJump.InvalidTime = 2500;
            this.BtnJump.Location = new System.Drawing.Point(290, 13);
            this.BtnJump.Margin = new System.Windows.Forms.Padding(1, 1, 14, 1);
            this.BtnJump.Name = "BtnJump";
            this.BtnJump.ShowBorder = false;
            this.BtnJump.Size = new System.Drawing.Size(141, 35);
            this.BtnJump.TabIndex = 2;
            this.BtnJump.Text = "历史沟通记录";
            this.BtnJump.UseVisualStyleBackColor = false;
            this.BtnJump.Click += new System.EventHandler(this.BtnJump_Click);
            // 
            // panelbg
            // 
            this.panelbg.BackColor = System.Drawing.Color.FromArgb(247, 249, 253);
            this.panelbg.BorderColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.panelbg.Controls.Add(this.rtbMsg);
            this.panelbg.Controls.Add(this.LblNotice2);
            this.panelbg.Controls.Add(this.LblSendTime);
            this.panelbg.Controls.Add(this.PbNoticeIcon);
            this.panelbg.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.panelbg.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.panelbg.Location = new System.Drawing.Point(19, 18);
            this.panelbg.Margin = new System.Windows.Forms.Padding(19, 18, 19, 18);
            this.panelbg.Name = "panelbg";
            this.panelbg.Padding = new System.Windows.Forms.Padding(19, 18, 19, 18);
            this.panelbg.Size = new System.Drawing.Size(630, 228);
            this.panelbg.TabIndex = 22;
            // 
            // rtbMsg
            // 
            this.rtbMsg.BackColor = System.Drawing.Color.FromArgb(247, 249, 253);
            this.rtbMsg.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtbMsg.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.rtbMsg.Location = new System.Drawing.Point(94, 22);
            this.rtbMsg.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rtbMsg.Name = "rtbMsg";
            this.rtbMsg.ReadOnly = true;
            this.rtbMsg.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.rtbMsg.Size = new System.Drawing.Size(513, 71);
            this.rtbMsg.TabIndex = 10;
            this.rtbMsg.Text = "";
            // 
            // LblNotice2
            // 
            this.LblNotice2.AutoSize = true;
            this.LblNotice2.BackColor = System.Drawing.Color.FromArgb(247, 249, 253);
            this.LblNotice2.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.LblNotice2.ForeColor = System.Drawing.Color.FromArgb(162, 164, 166);
            this.LblNotice2.Location = new System.Drawing.Point(94, 167);
            this.LblNotice2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.LblNotice2.Name = "LblNotice2";
            this.LblNotice2.Size = new System.Drawing.Size(0, 25);
            this.LblNotice2.TabIndex = 8;
            // 
            // LblSendTime
            // 
            this.LblSendTime.AutoSize = true;
            this.LblSendTime.BackColor = System.Drawing.Color.FromArgb(247, 249, 253);
            this.LblSendTime.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.LblSendTime.ForeColor = System.Drawing.Color.FromArgb(162, 164, 166);
            this.LblSendTime.Location = new System.Drawing.Point(94, 121);
            this.LblSendTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.LblSendTime.Name = "LblSendTime";
            this.LblSendTime.Size = new System.Drawing.Size(0, 25);
            this.LblSendTime.TabIndex = 7;
            // 
            // PbNoticeIcon
            // 
            this.PbNoticeIcon.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("PbNoticeIcon.BackgroundImage")));
            this.PbNoticeIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.PbNoticeIcon.Location = new System.Drawing.Point(23, 21);
            this.PbNoticeIcon.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.PbNoticeIcon.Name = "PbNoticeIcon";
            this.PbNoticeIcon.Size = new System.Drawing.Size(57, 52);
            this.PbNoticeIcon.TabIndex = 4;
            this.PbNoticeIcon.TabStop = false;
            // 
            // FrmInviteTip
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(670, 371);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "FrmInviteTip";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmInviteTip_FormClosing);
            this.Load += new System.EventHandler(this.FrmInviteTip2_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_close)).EndInit();
            this.pnlBottom.ResumeLayout(false);
            this.panelbg.ResumeLayout(false);
            this.panelbg.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PbNoticeIcon)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
