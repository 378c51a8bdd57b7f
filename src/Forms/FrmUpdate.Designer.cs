namespace TorreLor.Client.Forms
{
    partial class FrmUpdate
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmUpdate));
            this.exPanel2 = new TorreLor.Client.UC.ExPanel();
            this.btnCancle = new TorreLor.Client.UC.ExButton();
            this.btnOK = new TorreLor.Client.UC.ExButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.exPanel1 = new TorreLor.Client.UC.ExPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_close)).BeginInit();
            this.exPanel2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.exPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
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
            this.splitContainer1.Size = new System.Drawing.Size(407, 200);
            this.splitContainer1.SplitterDistance = 25;
            // 
            // lblTitle
            // 
            this.lblTitle.Size = new System.Drawing.Size(84, 20);
            this.lblTitle.Text = "云协作更新";
            // 
            // pb_close
            // 
            this.pb_close.Click += new System.EventHandler(this.pb_close_Click);
            // 
            // exPanel2
            // 
            this.exPanel2.BackColor = System.Drawing.Color.FromArgb(247, 247, 247);
            this.exPanel2.BorderColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.exPanel2.Controls.Add(this.btnCancle);
            this.exPanel2.Controls.Add(this.btnOK);
            this.exPanel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.exPanel2.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.exPanel2.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.exPanel2.Location = new System.Drawing.Point(0, 122);
            this.exPanel2.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.exPanel2.Name = "exPanel2";
            this.exPanel2.PanelStyle = TorreLor.Client.UC.PanelStyle.Top;
            this.exPanel2.Size = new System.Drawing.Size(407, 52);
            this.exPanel2.TabIndex = 11;
            // 
            // btnCancle
            // 
            this.btnCancle.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancle.BackColor = System.Drawing.Color.FromArgb(247, 249, 253);
            this.btnCancle.BorderColor = System.Drawing.Color.FromArgb(221, 229, 239);
            this.btnCancle.FlatAppearance.BorderSize = 0;
            this.btnCancle.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(231, 244, 253);
            this.btnCancle.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(231, 244, 253);
            this.btnCancle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancle.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.btnCancle.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.btnCancle.InvalidTime = 2500;
            this.btnCancle.Location = new System.Drawing.Point(310, 12);
            this.btnCancle.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnCancle.Name = "btnCancle";
            this.btnCancle.ShowBorder = true;
            this.btnCancle.Size = new System.Drawing.Size(82, 32);
            this.btnCancle.TabIndex = 2;
            this.btnCancle.Text = "稍后重启 ";
            this.btnCancle.UseVisualStyleBackColor = false;
            this.btnCancle.Click += new System.EventHandler(this.btnCancle_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnOK.BackColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.btnOK.BorderColor = System.Drawing.SystemColors.Control;
            this.btnOK.FlatAppearance.BorderSize = 0;
            this.btnOK.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(2, 138, 230);
            this.btnOK.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(2, 138, 230);
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOK.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.btnOK.ForeColor = System.Drawing.Color.White;
            this.btnOK.InvalidTime = 2500;
            this.btnOK.Location = new System.Drawing.Point(211, 12);
            this.btnOK.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnOK.Name = "btnOK";
            this.btnOK.ShowBorder = false;
            this.btnOK.Size = new System.Drawing.Size(82, 30);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "立刻重启";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Controls.Add(this.exPanel1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(15);
            this.panel2.Size = new System.Drawing.Size(407, 122);
            this.panel2.TabIndex = 12;
            // 
            // exPanel1
            // 
            this.exPanel1.BackColor = System.Drawing.Color.FromArgb(247, 249, 253);
            this.exPanel1.BorderColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.exPanel1.Controls.Add(this.label1);
            this.exPanel1.Controls.Add(this.pictureBox1);
            this.exPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.exPanel1.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.exPanel1.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.exPanel1.Location = new System.Drawing.Point(15, 15);
            this.exPanel1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.exPanel1.Name = "exPanel1";
            this.exPanel1.PanelStyle = TorreLor.Client.UC.PanelStyle.Back;
            this.exPanel1.Size = new System.Drawing.Size(377, 92);
            this.exPanel1.TabIndex = 9;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label1.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.label1.Location = new System.Drawing.Point(50, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(316, 76);
            this.label1.TabIndex = 7;
            this.label1.Text = "检测到新版本，建议重启云协作体验新版！";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.InitialImage = null;
            this.pictureBox1.Location = new System.Drawing.Point(11, 34);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(25, 25);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            // 
            // FrmUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(409, 201);
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.Name = "FrmUpdate";
            this.Padding = new System.Windows.Forms.Padding(1, 0, 1, 1);
            this.Text = "云协作更新";
            this.Load += new System.EventHandler(this.FrmUpdate_Load);
            this.Click += new System.EventHandler(this.FrmUpdate_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FrmAlert_Paint);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_close)).EndInit();
            this.exPanel2.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.exPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        private TorreLor.Client.UC.ExPanel exPanel2;
        private TorreLor.Client.UC.ExButton btnCancle;
        private TorreLor.Client.UC.ExButton btnOK;
        private System.Windows.Forms.Panel panel2;
        private TorreLor.Client.UC.ExPanel exPanel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}
