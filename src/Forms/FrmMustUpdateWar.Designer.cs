using System;
using TorreLor.Client.Common;
using TorreLor.Client.UC;
namespace TorreLor.Client.Forms
{
    public partial class FrmMustUpdateWar : FrmBaseFormEx
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public FrmMustUpdateWar()
        {
           
           InitializeComponent();
           FormFontSet.SetFont(this.Controls); 
        }


        static FrmMustUpdateWar _instance;
        public static FrmMustUpdateWar GetInstance_Trans()
        {
            if(_instance==null || _instance.IsDisposed)
            {
                _instance = new FrmMustUpdateWar();
            }
            return _instance;
        }

        private void btn_updatelittle_Click(object sender, EventArgs e)
        {
            this.Hide();
            //后台运行更新
            System.Windows.Forms.Timer timer1 = new System.Windows.Forms.Timer();
            timer1.Interval = ConstOperation.UPDATETHENTHIS;
            timer1.Tick += (s, ar) =>
            {
                timer1.Stop();
                timer1 = null;
                //托盘应用隐藏
                FrmMain.GetInstance().icon_tuopan.Visible = false;
                string path_updatedms = Global.getPath("updatedms.exe");
                Util.ToolUtils.executeCmd(path_updatedms);
                //关闭窗口
                Close();

            };
            timer1.Start();
        }

        private void btn_updaterightnow_Click(object sender, EventArgs e)
        {
            //托盘应用隐藏
            FrmMain.GetInstance().icon_tuopan.Visible = false;
            string path_updatedms = Global.getPath("updatedms.exe");
            Util.ToolUtils.executeCmd(path_updatedms);
            //关闭窗口
            Close();
        }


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
            this.pb_warning = new System.Windows.Forms.PictureBox();
            this.label_warn1 = new TorreLor.Client.UC.ExLabel();
            this.label_warn2 = new TorreLor.Client.UC.ExLabel();
            this.label_minutes = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.exPanel2 = new ExPanel();
            this.exPanel1 = new ExPanel();
            this.exButton1 = new TorreLor.Client.UC.ExButton();
            this.btnOk = new TorreLor.Client.UC.ExButton();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_close)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_warning)).BeginInit();
            this.panel2.SuspendLayout();
            this.exPanel2.SuspendLayout();
            this.exPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Panel2.Controls.Add(this.panel2);
            this.splitContainer1.Panel2.Controls.Add(this.exPanel1);  
            this.splitContainer1.Size = new System.Drawing.Size(562, 300);
            this.splitContainer1.SplitterDistance = 42;
            // 
            // lblTitle
            // 
            this.lblTitle.Location = new System.Drawing.Point(20, 19);
            this.lblTitle.Size = new System.Drawing.Size(99, 20);
            this.lblTitle.Text = "版本更新提示"; 
            // 
            // pb_warning
            // 
            this.pb_warning.Image = global::TorreLor.Client.Properties.Resources.war;
            this.pb_warning.Location = new System.Drawing.Point(34, 23);
            this.pb_warning.Name = "pb_warning";
            this.pb_warning.Size = new System.Drawing.Size(48, 48);
            this.pb_warning.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pb_warning.TabIndex = 0;
            this.pb_warning.TabStop = false;
            // 
            // label_warn1
            // 
            this.label_warn1.AutoSize = true;
            this.label_warn1.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_warn1.ForeColor = System.Drawing.Color.FromArgb(90,99,120);
            this.label_warn1.Location = new System.Drawing.Point(101, 32);
            this.label_warn1.Name = "label_warn1";
            this.label_warn1.Size = new System.Drawing.Size(369, 20);
            this.label_warn1.TabIndex = 1;
            this.label_warn1.Text = "启明云协作有重要更新，将对您当前使用版本进行升级";
            // 
            // label_warn2
            // 
            this.label_warn2.AutoSize = true;
            this.label_warn2.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_warn2.ForeColor = System.Drawing.Color.FromArgb(90,99,120);
            this.label_warn2.Location = new System.Drawing.Point(100, 56);
            this.label_warn2.Name = "label_warn2";
            this.label_warn2.Size = new System.Drawing.Size(344, 20);
            this.label_warn2.TabIndex = 2;
            this.label_warn2.Text = "请您保存好文件，     分钟后系统将自动进行更新！";
            // 
            // label_minutes
            // 
            this.label_minutes.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.label_minutes.ForeColor = System.Drawing.Color.Red;
            this.label_minutes.Location = new System.Drawing.Point(224, 52);
            this.label_minutes.Name = "label_minutes";
            this.label_minutes.Size = new System.Drawing.Size(17, 23);
            this.label_minutes.TabIndex = 5;
            this.label_minutes.Text = "3";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Controls.Add(this.exPanel2);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Margin = new System.Windows.Forms.Padding(4);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(27, 25, 27, 25);
            this.panel2.Size = new System.Drawing.Size(562, 205);
            this.panel2.TabIndex = 20;
            // 
            // exPanel2
            // 
            this.exPanel2.AutoSize = true;
            this.exPanel2.BackColor = System.Drawing.Color.FromArgb(247,249,253);
            this.exPanel2.Controls.Add(this.pb_warning);
            this.exPanel2.Controls.Add(this.label_warn1);
            this.exPanel2.Controls.Add(this.label_warn2);
            this.exPanel2.Controls.Add(this.label_minutes);
            this.exPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.exPanel2.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.exPanel2.ForeColor = System.Drawing.Color.FromArgb(90,99,120);
            this.exPanel2.Location = new System.Drawing.Point(27, 25);
            this.exPanel2.Margin = new System.Windows.Forms.Padding(27, 25, 27, 25);
            this.exPanel2.Name = "exPanel2";
            this.exPanel2.PanelStyle = PanelStyle.Back;
            this.exPanel2.Size = new System.Drawing.Size(508, 155);
            this.exPanel2.TabIndex = 17;
            // 
            // exPanel1
            // 
            this.exPanel1.BackColor = System.Drawing.Color.FromArgb(247, 247, 247);
            this.exPanel1.Controls.Add(this.exButton1);
            this.exPanel1.Controls.Add(this.btnOk);
            this.exPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.exPanel1.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.exPanel1.ForeColor = System.Drawing.Color.FromArgb(90,99,120);
            this.exPanel1.Location = new System.Drawing.Point(0, 205);
            this.exPanel1.Margin = new System.Windows.Forms.Padding(1);
            this.exPanel1.Name = "exPanel1";
            this.exPanel1.Padding = new System.Windows.Forms.Padding(1);
            this.exPanel1.Size = new System.Drawing.Size(562, 52);
            this.exPanel1.TabIndex = 21;
            // 
            // exButton1
            // 
            this.exButton1.BackColor = System.Drawing.Color.FromArgb(8,160,241);
            this.exButton1.BorderColor = System.Drawing.SystemColors.Control;
            this.exButton1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.exButton1.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.exButton1.ForeColor = System.Drawing.Color.White;
            this.exButton1.InvalidTime = 2500;
            this.exButton1.Location = new System.Drawing.Point(291, 12);
            this.exButton1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.exButton1.Name = "exButton1";
            this.exButton1.ShowBorder = false;
            this.exButton1.Size = new System.Drawing.Size(105, 30);
            this.exButton1.TabIndex = 5;
            this.exButton1.Text = "立即更新";
            this.exButton1.UseVisualStyleBackColor = false;
            this.exButton1.Click += new System.EventHandler(this.btn_updaterightnow_Click);
            // 
            // btnOk
            // 
            this.btnOk.BackColor = System.Drawing.Color.FromArgb(8,160,241);
            this.btnOk.BorderColor = System.Drawing.SystemColors.Control;
            this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOk.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.btnOk.ForeColor = System.Drawing.Color.White;
            this.btnOk.InvalidTime = 2500;
            this.btnOk.Location = new System.Drawing.Point(171, 12);
            this.btnOk.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnOk.Name = "btnOk";
            this.btnOk.ShowBorder = false;
            this.btnOk.Size = new System.Drawing.Size(105, 30);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "3分钟后更新";
            this.btnOk.UseVisualStyleBackColor = false;
            this.btnOk.Click += new System.EventHandler(this.btn_updatelittle_Click);
            // 
            // FrmMustUpdateWar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true; 
            this.ClientSize = new System.Drawing.Size(562, 300); 
            this.Name = "FrmMustUpdateWar";
            this.Text = "版本更新提示"; 
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_close)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_warning)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.exPanel2.ResumeLayout(false);
            this.exPanel2.PerformLayout();
            this.exPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.PictureBox pb_warning;
        private ExLabel label_warn1;
        private ExLabel label_warn2;
        private System.Windows.Forms.Label label_minutes;
        private System.Windows.Forms.Panel panel2;
        private ExPanel exPanel2;
        private ExPanel exPanel1;
        private ExButton exButton1;
        private ExButton btnOk;
    }
}
