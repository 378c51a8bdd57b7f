namespace TorreLor.Client.Forms
{
    partial class FrmUpLoadTip
    {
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
            this.exPanel2 = new TorreLor.Client.UC.ExPanel();
            this.cbAlways = new System.Windows.Forms.CheckBox();
            this.btnCancle = new TorreLor.Client.UC.ExButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.lblTipCount = new System.Windows.Forms.Label();
            this.exPanel1 = new TorreLor.Client.UC.ExPanel();
            this.btnNewVersion = new TorreLor.Client.UC.ExPanelButton();
            this.btnNewFile = new TorreLor.Client.UC.ExPanelButton();
            this.lblTipName = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_close)).BeginInit();
            this.exPanel2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.exPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(1, 0);
            this.splitContainer1.Panel1.Padding = new System.Windows.Forms.Padding(0, 0, 12, 0);
            this.splitContainer1.Panel2.BackColor = System.Drawing.Color.FromArgb(247, 247, 247);
            this.splitContainer1.Panel2.Controls.Add(this.panel2);
            this.splitContainer1.Panel2.Controls.Add(this.exPanel2);
            this.splitContainer1.Size = new System.Drawing.Size(547, 388);
            this.splitContainer1.SplitterDistance = 47;
            // 
            // lblTitle
            // 
            this.lblTitle.Text = "上传文件";
            // 
            // pb_close
            // 
            this.pb_close.Click += new System.EventHandler(this.pb_close_Click);
            // 
            // exPanel2
            // 
            this.exPanel2.BackColor = System.Drawing.Color.FromArgb(247, 247, 247);
            this.exPanel2.BorderColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.exPanel2.Controls.Add(this.cbAlways);
            this.exPanel2.Controls.Add(this.btnCancle);
            this.exPanel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.exPanel2.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.exPanel2.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.exPanel2.Location = new System.Drawing.Point(0, 288);
            this.exPanel2.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.exPanel2.Name = "exPanel2";
            this.exPanel2.PanelStyle = TorreLor.Client.UC.PanelStyle.Top;
            this.exPanel2.Size = new System.Drawing.Size(547, 52);
            this.exPanel2.TabIndex = 11;
            // 
            // cbAlways
            // 
            this.cbAlways.AutoSize = true;
            this.cbAlways.Location = new System.Drawing.Point(15, 16);
            this.cbAlways.Name = "cbAlways";
            this.cbAlways.Size = new System.Drawing.Size(231, 21);
            this.cbAlways.TabIndex = 1;
            this.cbAlways.Text = "为本次上传的所有重名文件执行此操作";
            this.cbAlways.UseVisualStyleBackColor = true;
            this.cbAlways.CheckedChanged += new System.EventHandler(this.cbAlways_CheckedChanged);
            // 
            // btnCancle
            // 
            this.btnCancle.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancle.BackColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.btnCancle.BorderColor = System.Drawing.SystemColors.Control;
            this.btnCancle.FlatAppearance.BorderSize = 0;
            this.btnCancle.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(2, 138, 230);
            this.btnCancle.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(2, 138, 230);
            this.btnCancle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancle.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.btnCancle.ForeColor = System.Drawing.Color.White;
            this.btnCancle.InvalidTime = 2500;
            this.btnCancle.Location = new System.Drawing.Point(448, 11);
            this.btnCancle.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnCancle.Name = "btnCancle";
            this.btnCancle.ShowBorder = false;
            this.btnCancle.Size = new System.Drawing.Size(84, 30);
            this.btnCancle.TabIndex = 0;
            this.btnCancle.Text = "取消上传";
            this.btnCancle.UseVisualStyleBackColor = false;
            this.btnCancle.Click += new System.EventHandler(this.btnCancle_Click);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.lblTipCount);
            this.panel2.Controls.Add(this.exPanel1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(15, 70, 15, 15);
            this.panel2.Size = new System.Drawing.Size(547, 288);
            this.panel2.TabIndex = 12;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = System.Drawing.SystemColors.AppWorkspace;
            this.label2.Location = new System.Drawing.Point(15, 53);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(261, 20);
            this.label2.TabIndex = 11;
            this.label2.Text = "请单击以下选项依次对重名文件进行处理";
            // 
            // lblTipCount
            // 
            this.lblTipCount.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.lblTipCount.Location = new System.Drawing.Point(15, 9);
            this.lblTipCount.Name = "lblTipCount";
            this.lblTipCount.Size = new System.Drawing.Size(517, 47);
            this.lblTipCount.TabIndex = 10;
            this.lblTipCount.Text = "检测到本次上传的0个文件在云协作中已经有重名文件。";
            this.lblTipCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // exPanel1
            // 
            this.exPanel1.BackColor = System.Drawing.Color.FromArgb(247, 249, 253);
            this.exPanel1.BorderColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.exPanel1.Controls.Add(this.btnNewVersion);
            this.exPanel1.Controls.Add(this.btnNewFile);
            this.exPanel1.Controls.Add(this.lblTipName);
            this.exPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.exPanel1.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.exPanel1.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.exPanel1.Location = new System.Drawing.Point(15, 79);
            this.exPanel1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.exPanel1.Name = "exPanel1";
            this.exPanel1.PanelStyle = TorreLor.Client.UC.PanelStyle.Back;
            this.exPanel1.Size = new System.Drawing.Size(517, 194);
            this.exPanel1.TabIndex = 9;
            // 
            // btnNewVersion
            // 
            this.btnNewVersion.BackColor = System.Drawing.Color.FromArgb(233, 244, 252);
            this.btnNewVersion.BorderColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.btnNewVersion.Content = "上传文件并在重名文件中增加为新版本";
            this.btnNewVersion.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.btnNewVersion.Location = new System.Drawing.Point(18, 114);
            this.btnNewVersion.Name = "btnNewVersion";
            this.btnNewVersion.Padding = new System.Windows.Forms.Padding(15, 5, 0, 5);
            this.btnNewVersion.Size = new System.Drawing.Size(481, 49);
            this.btnNewVersion.TabIndex = 12;
            this.btnNewVersion.Title = "增加为新版本";
            this.btnNewVersion.Click += new System.EventHandler(this.btnNewVersion_Click);
            // 
            // btnNewFile
            // 
            this.btnNewFile.BackColor = System.Drawing.Color.FromArgb(233, 244, 252);
            this.btnNewFile.BorderColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.btnNewFile.Content = "正在上传的文件将重命名为:";
            this.btnNewFile.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.btnNewFile.Location = new System.Drawing.Point(18, 48);
            this.btnNewFile.Name = "btnNewFile";
            this.btnNewFile.Padding = new System.Windows.Forms.Padding(15, 5, 0, 5);
            this.btnNewFile.Size = new System.Drawing.Size(481, 49);
            this.btnNewFile.TabIndex = 12;
            this.btnNewFile.Title = "上传并重命名";
            this.btnNewFile.Click += new System.EventHandler(this.btnNewFile_Click);
            // 
            // lblTipName
            // 
            this.lblTipName.AutoSize = true;
            this.lblTipName.BackColor = System.Drawing.Color.Transparent;
            this.lblTipName.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.lblTipName.ForeColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.lblTipName.Location = new System.Drawing.Point(31, 15);
            this.lblTipName.Name = "lblTipName";
            this.lblTipName.Size = new System.Drawing.Size(73, 20);
            this.lblTipName.TabIndex = 11;
            this.lblTipName.Text = "重名文件:";
            // 
            // FrmUpLoadTip
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(549, 389);
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.Name = "FrmUpLoadTip";
            this.Padding = new System.Windows.Forms.Padding(1, 0, 1, 1);
            this.Text = "上传文件";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FrmAlert_Paint);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_close)).EndInit();
            this.exPanel2.ResumeLayout(false);
            this.exPanel2.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.exPanel1.ResumeLayout(false);
            this.exPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private TorreLor.Client.UC.ExPanel exPanel2;
        private TorreLor.Client.UC.ExButton btnCancle;
        private System.Windows.Forms.Panel panel2;
        private TorreLor.Client.UC.ExPanel exPanel1;
        private System.Windows.Forms.Label lblTipCount;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblTipName;
        private System.Windows.Forms.CheckBox cbAlways;
        private TorreLor.Client.UC.ExPanelButton btnNewFile;
        private TorreLor.Client.UC.ExPanelButton btnNewVersion;
    }
}
