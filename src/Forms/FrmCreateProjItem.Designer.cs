using System.Windows.Forms;
using TorreLor.Client.Common;
namespace TorreLor.Client.Forms
{
    partial class FrmCreateProjItem
    {

        /// <summary>
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel typ_body;
        private Label label_piname;
        private UC.ExWatermarkTextBox txt_piname;
        private PictureBox pb_logo;
        private Label label_company;
        private Label label_managerkey;
        private Label label_emailkey;
        private Label label_phonekey;
        private Label label_piinfo;
        private UC.ExWatermarkTextBox txt_company;
        private UC.ExWatermarkTextBox txt_piinfo;
        private OpenFileDialog ofd_logo;
        private Label label_managerval;
        private Label label_emailval;
        private Label label_phoneval;
        private UC.ExPanel panelEx1;
        private UC.ExImageButton imageButton2;
        private UC.ExImageButton imageButton1;
        private UC.ExLabel label_validate2;
        private UC.ExLabel label_validate1;
        private UC.ExLabel label_validate3;

        /// <summary>
        /// 해제해야 하는 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmCreateProjItem));
            this.typ_body = new System.Windows.Forms.TableLayoutPanel();
            this.label_piname = new System.Windows.Forms.Label();
            this.txt_piname = new TorreLor.Client.UC.ExWatermarkTextBox();
            this.label_company = new System.Windows.Forms.Label();
            this.label_managerkey = new System.Windows.Forms.Label();
            this.label_emailkey = new System.Windows.Forms.Label();
            this.label_phonekey = new System.Windows.Forms.Label();
            this.txt_company = new TorreLor.Client.UC.ExWatermarkTextBox();
            this.txt_piinfo = new TorreLor.Client.UC.ExWatermarkTextBox();
            this.pb_logo = new System.Windows.Forms.PictureBox();
            this.label_managerval = new System.Windows.Forms.Label();
            this.label_emailval = new System.Windows.Forms.Label();
            this.label_phoneval = new System.Windows.Forms.Label();
            this.label_piinfo = new System.Windows.Forms.Label();
            this.ofd_logo = new System.Windows.Forms.OpenFileDialog();
            this.panelEx1 = new TorreLor.Client.UC.ExPanel();
            this.imageButton1 = new TorreLor.Client.UC.ExImageButton();
            this.imageButton2 = new TorreLor.Client.UC.ExImageButton();
            this.label_validate1 = new TorreLor.Client.UC.ExLabel();
            this.label_validate2 = new TorreLor.Client.UC.ExLabel();
            this.label_validate3 = new TorreLor.Client.UC.ExLabel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.typ_body.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_logo)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Panel2.Controls.Add(this.label_validate3);
            this.splitContainer1.Panel2.Controls.Add(this.label_validate2);
            this.splitContainer1.Panel2.Controls.Add(this.label_validate1);
            this.splitContainer1.Panel2.Controls.Add(this.imageButton2);
            this.splitContainer1.Panel2.Controls.Add(this.imageButton1);
            this.splitContainer1.Panel2.Controls.Add(this.typ_body);
            this.splitContainer1.Panel2.Controls.Add(this.panelEx1);
            this.splitContainer1.Size = new System.Drawing.Size(474, 434);
            // 
            // typ_body
            // 
            this.typ_body.BackColor = System.Drawing.Color.White;
            this.typ_body.ColumnCount = 3;
            this.typ_body.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 27.22117F));
            this.typ_body.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 49.53704F));
            this.typ_body.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 23.37963F));
            this.typ_body.Controls.Add(this.label_piname, 0, 0);
            this.typ_body.Controls.Add(this.txt_piname, 1, 0);
            this.typ_body.Controls.Add(this.label_company, 0, 1);
            this.typ_body.Controls.Add(this.label_managerkey, 0, 2);
            this.typ_body.Controls.Add(this.label_emailkey, 0, 3);
            this.typ_body.Controls.Add(this.label_phonekey, 0, 4);
            this.typ_body.Controls.Add(this.txt_company, 1, 1);
            this.typ_body.Controls.Add(this.txt_piinfo, 1, 5);
            this.typ_body.Controls.Add(this.pb_logo, 2, 0);
            this.typ_body.Controls.Add(this.label_managerval, 1, 2);
            this.typ_body.Controls.Add(this.label_emailval, 1, 3);
            this.typ_body.Controls.Add(this.label_phoneval, 1, 4);
            this.typ_body.Controls.Add(this.label_piinfo, 0, 5);
            this.typ_body.Location = new System.Drawing.Point(21, 21);
            this.typ_body.Name = "typ_body";
            this.typ_body.RowCount = 6;
            this.typ_body.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12F));
            this.typ_body.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12F));
            this.typ_body.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12F));
            this.typ_body.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12F));
            this.typ_body.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 11.89024F));
            this.typ_body.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 40.54878F));
            this.typ_body.Size = new System.Drawing.Size(432, 328);
            this.typ_body.TabIndex = 0;
            // 
            // label_piname
            // 
            this.label_piname.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_piname.AutoSize = true;
            this.label_piname.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_piname.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.label_piname.Location = new System.Drawing.Point(34, 11);
            this.label_piname.Name = "label_piname";
            this.label_piname.Size = new System.Drawing.Size(80, 17);
            this.label_piname.TabIndex = 0;
            this.label_piname.Text = "项目组名称：";
            // 
            // txt_piname
            // 
            this.txt_piname.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txt_piname.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(199)))), ((int)(((byte)(199)))), ((int)(((byte)(199)))));
            this.txt_piname.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_piname.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.txt_piname.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(159)))), ((int)(((byte)(163)))), ((int)(((byte)(170)))));
            this.txt_piname.Location = new System.Drawing.Point(120, 6);
            this.txt_piname.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.txt_piname.MaxLength = 20;
            this.txt_piname.Name = "txt_piname";
            this.txt_piname.SetBlur = false;
            this.txt_piname.Size = new System.Drawing.Size(204, 23);
            this.txt_piname.TabIndex = 1;
            this.txt_piname.WatermarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(199)))), ((int)(((byte)(199)))), ((int)(((byte)(199)))));
            this.txt_piname.WatermarkFormat = TorreLor.Client.UC.TextFormatEx.Default;
            this.txt_piname.WatermarkTitle = null;
            this.txt_piname.TextChanged += new System.EventHandler(this.txt_piname_TextChanged);
            // 
            // label_company
            // 
            this.label_company.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_company.AutoSize = true;
            this.label_company.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_company.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.label_company.Location = new System.Drawing.Point(22, 50);
            this.label_company.Name = "label_company";
            this.label_company.Size = new System.Drawing.Size(92, 17);
            this.label_company.TabIndex = 3;
            this.label_company.Text = "所属公司名称：";
            // 
            // label_managerkey
            // 
            this.label_managerkey.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_managerkey.AutoSize = true;
            this.label_managerkey.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_managerkey.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.label_managerkey.Location = new System.Drawing.Point(22, 89);
            this.label_managerkey.Name = "label_managerkey";
            this.label_managerkey.Size = new System.Drawing.Size(92, 17);
            this.label_managerkey.TabIndex = 4;
            this.label_managerkey.Text = "项目组管理员：";
            // 
            // label_emailkey
            // 
            this.label_emailkey.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_emailkey.AutoSize = true;
            this.label_emailkey.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_emailkey.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.label_emailkey.Location = new System.Drawing.Point(70, 128);
            this.label_emailkey.Name = "label_emailkey";
            this.label_emailkey.Size = new System.Drawing.Size(44, 17);
            this.label_emailkey.TabIndex = 5;
            this.label_emailkey.Text = "邮箱：";
            // 
            // label_phonekey
            // 
            this.label_phonekey.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_phonekey.AutoSize = true;
            this.label_phonekey.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_phonekey.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.label_phonekey.Location = new System.Drawing.Point(46, 166);
            this.label_phonekey.Name = "label_phonekey";
            this.label_phonekey.Size = new System.Drawing.Size(68, 17);
            this.label_phonekey.TabIndex = 6;
            this.label_phonekey.Text = "联系方式：";
            // 
            // txt_company
            // 
            this.txt_company.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txt_company.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(199)))), ((int)(((byte)(199)))), ((int)(((byte)(199)))));
            this.txt_company.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_company.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.txt_company.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(159)))), ((int)(((byte)(163)))), ((int)(((byte)(170)))));
            this.txt_company.Location = new System.Drawing.Point(120, 47);
            this.txt_company.MaxLength = 30;
            this.txt_company.Name = "txt_company";
            this.txt_company.SetBlur = false;
            this.txt_company.Size = new System.Drawing.Size(204, 23);
            this.txt_company.TabIndex = 8;
            this.txt_company.WatermarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(199)))), ((int)(((byte)(199)))), ((int)(((byte)(199)))));
            this.txt_company.WatermarkFormat = TorreLor.Client.UC.TextFormatEx.Default;
            this.txt_company.WatermarkTitle = null;
            this.txt_company.TextChanged += new System.EventHandler(this.txt_company_TextChanged);
            // 
            // txt_piinfo
            // 
            this.txt_piinfo.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(199)))), ((int)(((byte)(199)))), ((int)(((byte)(199)))));
            this.txt_piinfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.typ_body.SetColumnSpan(this.txt_piinfo, 2);
            this.txt_piinfo.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.txt_piinfo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(159)))), ((int)(((byte)(163)))), ((int)(((byte)(170)))));
            this.txt_piinfo.Location = new System.Drawing.Point(120, 205);
            this.txt_piinfo.Margin = new System.Windows.Forms.Padding(3, 11, 3, 3);
            this.txt_piinfo.MaxLength = 200;
            this.txt_piinfo.Multiline = true;
            this.txt_piinfo.Name = "txt_piinfo";
            this.txt_piinfo.SetBlur = false;
            this.txt_piinfo.Size = new System.Drawing.Size(290, 100);
            this.txt_piinfo.TabIndex = 12;
            this.txt_piinfo.WatermarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(199)))), ((int)(((byte)(199)))), ((int)(((byte)(199)))));
            this.txt_piinfo.WatermarkFormat = TorreLor.Client.UC.TextFormatEx.Default;
            this.txt_piinfo.WatermarkTitle = "限200字以内";
            this.txt_piinfo.TextChanged += new System.EventHandler(this.txt_piinfo_TextChanged);
            // 
            // pb_logo
            // 
            this.pb_logo.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.pb_logo.Image = ((System.Drawing.Image)(resources.GetObject("pb_logo.Image")));
            this.pb_logo.Location = new System.Drawing.Point(351, 9);
            this.pb_logo.Name = "pb_logo";
            this.typ_body.SetRowSpan(this.pb_logo, 2);
            this.pb_logo.Size = new System.Drawing.Size(60, 60);
            this.pb_logo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pb_logo.TabIndex = 2;
            this.pb_logo.TabStop = false;
            this.pb_logo.Click += new System.EventHandler(this.pb_logo_Click);
            // 
            // label_managerval
            // 
            this.label_managerval.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label_managerval.AutoSize = true;
            this.label_managerval.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_managerval.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(159)))), ((int)(((byte)(163)))), ((int)(((byte)(170)))));
            this.label_managerval.Location = new System.Drawing.Point(120, 89);
            this.label_managerval.Name = "label_managerval";
            this.label_managerval.Size = new System.Drawing.Size(0, 17);
            this.label_managerval.TabIndex = 13;
            // 
            // label_emailval
            // 
            this.label_emailval.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label_emailval.AutoSize = true;
            this.label_emailval.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_emailval.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(159)))), ((int)(((byte)(163)))), ((int)(((byte)(170)))));
            this.label_emailval.Location = new System.Drawing.Point(120, 128);
            this.label_emailval.Name = "label_emailval";
            this.label_emailval.Size = new System.Drawing.Size(0, 17);
            this.label_emailval.TabIndex = 14;
            // 
            // label_phoneval
            // 
            this.label_phoneval.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label_phoneval.AutoSize = true;
            this.label_phoneval.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_phoneval.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(159)))), ((int)(((byte)(163)))), ((int)(((byte)(170)))));
            this.label_phoneval.Location = new System.Drawing.Point(120, 166);
            this.label_phoneval.Name = "label_phoneval";
            this.label_phoneval.Size = new System.Drawing.Size(0, 17);
            this.label_phoneval.TabIndex = 15;
            // 
            // label_piinfo
            // 
            this.label_piinfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label_piinfo.AutoSize = true;
            this.label_piinfo.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_piinfo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.label_piinfo.Location = new System.Drawing.Point(10, 205);
            this.label_piinfo.Margin = new System.Windows.Forms.Padding(3, 11, 3, 0);
            this.label_piinfo.Name = "label_piinfo";
            this.label_piinfo.Size = new System.Drawing.Size(104, 17);
            this.label_piinfo.TabIndex = 7;
            this.label_piinfo.Text = "项目组基本信息：";
            // 
            // ofd_logo
            // 
            this.ofd_logo.FileName = "openFileDialog1";
            // 
            // panelEx1
            // 
            this.panelEx1.BackColor = System.Drawing.Color.White;
            this.panelEx1.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.panelEx1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.panelEx1.Location = new System.Drawing.Point(20, 20);
            this.panelEx1.Name = "panelEx1";
            this.panelEx1.Size = new System.Drawing.Size(434, 330);
            this.panelEx1.TabIndex = 3;
            // 
            // imageButton1
            // 
            this.imageButton1.BackgroundImage = global::TorreLor.Client.Properties.Resources.btn_Normal;
            this.imageButton1.ButtonText = "确定";
            this.imageButton1.DisplayType = null;
            this.imageButton1.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.imageButton1.ImageHover = global::TorreLor.Client.Properties.Resources.btn_Hover;
            this.imageButton1.ImagePress = global::TorreLor.Client.Properties.Resources.btn_Press;
            this.imageButton1.Location = new System.Drawing.Point(162, 364);
            this.imageButton1.Name = "imageButton1";
            this.imageButton1.Size = new System.Drawing.Size(60, 24);
            this.imageButton1.TabIndex = 4;
            this.imageButton1.Click += new TorreLor.Client.UC.ExImageButton.ClickEventHandler(this.imageButton1_Click);
            // 
            // imageButton2
            // 
            this.imageButton2.BackgroundImage = global::TorreLor.Client.Properties.Resources.btn_Normal;
            this.imageButton2.ButtonText = "取消";
            this.imageButton2.DisplayType = null;
            this.imageButton2.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.imageButton2.ImageHover = global::TorreLor.Client.Properties.Resources.btn_Hover;
            this.imageButton2.ImagePress = global::TorreLor.Client.Properties.Resources.btn_Press;
            this.imageButton2.Location = new System.Drawing.Point(250, 364);
            this.imageButton2.Name = "imageButton2";
            this.imageButton2.Size = new System.Drawing.Size(60, 24);
            this.imageButton2.TabIndex = 5;
            this.imageButton2.Click += new TorreLor.Client.UC.ExImageButton.ClickEventHandler(this.imageButton2_Click);
            // 
            // label_validate1
            // 
            this.label_validate1.AutoSize = true;
            this.label_validate1.BackColor = System.Drawing.Color.Transparent;
            this.label_validate1.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_validate1.ForeColor = System.Drawing.Color.Red;
            this.label_validate1.Location = new System.Drawing.Point(141, 50);
            this.label_validate1.Name = "label_validate1";
            this.label_validate1.Size = new System.Drawing.Size(0, 17);
            this.label_validate1.TabIndex = 6;
            // 
            // label_validate2
            // 
            this.label_validate2.AutoSize = true;
            this.label_validate2.BackColor = System.Drawing.Color.Transparent;
            this.label_validate2.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_validate2.ForeColor = System.Drawing.Color.Red;
            this.label_validate2.Location = new System.Drawing.Point(140, 92);
            this.label_validate2.Name = "label_validate2";
            this.label_validate2.Size = new System.Drawing.Size(0, 17);
            this.label_validate2.TabIndex = 7;
            // 
            // label_validate3
            // 
            this.label_validate3.AutoSize = true;
            this.label_validate3.BackColor = System.Drawing.Color.Transparent;
            this.label_validate3.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_validate3.ForeColor = System.Drawing.Color.Red;
            this.label_validate3.Location = new System.Drawing.Point(139, 327);
            this.label_validate3.Name = "label_validate3";
            this.label_validate3.Size = new System.Drawing.Size(0, 17);
            this.label_validate3.TabIndex = 8;
            // 
            // CreateProjItem
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(474, 436);
            this.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "CreateProjItem";
            this.Text = "创建项目组";
            this.Load += new System.EventHandler(this.CreateProjItem_Load);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.typ_body.ResumeLayout(false);
            this.typ_body.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_logo)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
