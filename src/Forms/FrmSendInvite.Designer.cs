namespace TorreLor.Client.Forms
{
    partial class FrmSendInvite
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnOK = new TorreLor.Client.UC.ExImageButton();
            this.btnCancel = new TorreLor.Client.UC.ExImageButton();
            this.labelEx1 = new TorreLor.Client.UC.ExLabel();
            this.labelEx2 = new TorreLor.Client.UC.ExLabel();
            this.lblRightPerson = new TorreLor.Client.UC.ExLabel();
            this.txtSearch = new TorreLor.Client.UC.ExWatermarkTextBox();
            this.labelEx4 = new TorreLor.Client.UC.ExLabel();
            this.btnSearch = new TorreLor.Client.UC.ExImageButton();
            this.label_error = new TorreLor.Client.UC.ExLabel();
            this.panelUserInfo = new TorreLor.Client.UC.ExPanel();
            this.labelError = new TorreLor.Client.UC.ExLabel();
            this.lblStatus = new TorreLor.Client.UC.ExLabel();
            this.btnSendEmail = new TorreLor.Client.UC.ExImageButton();
            this.lblsex = new TorreLor.Client.UC.ExLabel();
            this.lblCompany = new TorreLor.Client.UC.ExLabel();
            this.lblEmail = new TorreLor.Client.UC.ExLabel();
            this.lblName = new TorreLor.Client.UC.ExLabel();
            this.lblCom = new TorreLor.Client.UC.ExLabel();
            this.lblAccount = new TorreLor.Client.UC.ExLabel();
            this.lblDisPlay = new TorreLor.Client.UC.ExLabel();
            this.picboxUserImg = new System.Windows.Forms.PictureBox();
            this.panel_usercard = new TorreLor.Client.UC.ExPanel();
            this.label_cardcompanyval = new TorreLor.Client.UC.ExLabel();
            this.label_cardsexval = new TorreLor.Client.UC.ExLabel();
            this.label_cardnameval = new TorreLor.Client.UC.ExLabel();
            this.label_cardcompany = new TorreLor.Client.UC.ExLabel();
            this.label_cardsex = new TorreLor.Client.UC.ExLabel();
            this.labelEx5 = new TorreLor.Client.UC.ExLabel();
            this.label_cardname = new TorreLor.Client.UC.ExLabel();
            this.pb_cardimg = new System.Windows.Forms.PictureBox();
            this.listBoxRight = new System.Windows.Forms.ListBox();
            this.chkAllChecked = new System.Windows.Forms.CheckBox();
            this.dataGridViewLeft = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_close)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panelUserInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picboxUserImg)).BeginInit();
            this.panel_usercard.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_cardimg)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLeft)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panelUserInfo);
            this.splitContainer1.Panel2.Controls.Add(this.panel_usercard);
            this.splitContainer1.Panel2.Controls.Add(this.listBoxRight);
            this.splitContainer1.Panel2.Controls.Add(this.dataGridViewLeft);
            this.splitContainer1.Panel2.Controls.Add(this.chkAllChecked);
            this.splitContainer1.Panel2.Controls.Add(this.label_error);
            this.splitContainer1.Panel2.Controls.Add(this.btnSearch);
            this.splitContainer1.Panel2.Controls.Add(this.labelEx4);
            this.splitContainer1.Panel2.Controls.Add(this.txtSearch);
            this.splitContainer1.Panel2.Controls.Add(this.lblRightPerson);
            this.splitContainer1.Panel2.Controls.Add(this.labelEx2);
            this.splitContainer1.Panel2.Controls.Add(this.labelEx1);
            this.splitContainer1.Panel2.Controls.Add(this.btnCancel);
            this.splitContainer1.Panel2.Controls.Add(this.btnOK);
            this.splitContainer1.Panel2.Controls.Add(this.pictureBox1);
            this.splitContainer1.Size = new System.Drawing.Size(473, 458);
            this.splitContainer1.SplitterDistance = 55;
            // 
            // lblTitle
            // 
            this.lblTitle.Text = "成员添加";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::TorreLor.Client.Properties.Resources.SendInvitebg;
            this.pictureBox1.Location = new System.Drawing.Point(0, 25);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(474, 330);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // btnOK
            // 
            this.btnOK.BackgroundImage = global::TorreLor.Client.Properties.Resources.btn_Normal;
            this.btnOK.ButtonText = "确定";
            this.btnOK.DisplayType = null;
            this.btnOK.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnOK.ImageHover = global::TorreLor.Client.Properties.Resources.btn_Hover;
            this.btnOK.ImagePress = global::TorreLor.Client.Properties.Resources.btn_Press;
            this.btnOK.Location = new System.Drawing.Point(163, 372);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(60, 24);
            this.btnOK.TabIndex = 1;
            this.btnOK.Click += new TorreLor.Client.UC.ExImageButton.ClickEventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.BackgroundImage = global::TorreLor.Client.Properties.Resources.btn_Normal;
            this.btnCancel.ButtonText = "取消";
            this.btnCancel.DisplayType = null;
            this.btnCancel.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnCancel.ImageHover = global::TorreLor.Client.Properties.Resources.btn_Hover;
            this.btnCancel.ImagePress = global::TorreLor.Client.Properties.Resources.btn_Press;
            this.btnCancel.Location = new System.Drawing.Point(255, 372);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(60, 24);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Click += new TorreLor.Client.UC.ExImageButton.ClickEventHandler(this.btnCancel_Click);
            // 
            // labelEx1
            // 
            this.labelEx1.AutoSize = true;
            this.labelEx1.BackColor = System.Drawing.Color.White;
            this.labelEx1.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold);
            this.labelEx1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.labelEx1.Location = new System.Drawing.Point(30, 38);
            this.labelEx1.Name = "labelEx1";
            this.labelEx1.Size = new System.Drawing.Size(80, 17);
            this.labelEx1.TabIndex = 3;
            this.labelEx1.Text = "添加组内成员";
            // 
            // labelEx2
            // 
            this.labelEx2.AutoSize = true;
            this.labelEx2.BackColor = System.Drawing.Color.White;
            this.labelEx2.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.labelEx2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.labelEx2.Location = new System.Drawing.Point(34, 89);
            this.labelEx2.Name = "labelEx2";
            this.labelEx2.Size = new System.Drawing.Size(56, 17);
            this.labelEx2.TabIndex = 4;
            this.labelEx2.Text = "成员列表";
            // 
            // lblRightPerson
            // 
            this.lblRightPerson.AutoSize = true;
            this.lblRightPerson.BackColor = System.Drawing.Color.White;
            this.lblRightPerson.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.lblRightPerson.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.lblRightPerson.Location = new System.Drawing.Point(251, 89);
            this.lblRightPerson.Name = "lblRightPerson";
            this.lblRightPerson.Size = new System.Drawing.Size(56, 17);
            this.lblRightPerson.TabIndex = 5;
            this.lblRightPerson.Text = "已添加人";
            // 
            // txtSearch
            // 
            this.txtSearch.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(199)))), ((int)(((byte)(199)))), ((int)(((byte)(199)))));
            this.txtSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSearch.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txtSearch.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(102)))), ((int)(((byte)(102)))));
            this.txtSearch.Location = new System.Drawing.Point(242, 20);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.SetBlur = false;
            this.txtSearch.Size = new System.Drawing.Size(210, 23);
            this.txtSearch.TabIndex = 6;
            this.txtSearch.WatermarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(199)))), ((int)(((byte)(199)))), ((int)(((byte)(199)))));
            this.txtSearch.WatermarkFormat = TorreLor.Client.UC.TextFormatEx.VerticalCenter;
            this.txtSearch.WatermarkTitle = "请输入成员的邮箱账号";
            this.txtSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtSearch_KeyDown);
            // 
            // labelEx4
            // 
            this.labelEx4.AutoSize = true;
            this.labelEx4.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.labelEx4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.labelEx4.Location = new System.Drawing.Point(160, 23);
            this.labelEx4.Name = "labelEx4";
            this.labelEx4.Size = new System.Drawing.Size(68, 17);
            this.labelEx4.TabIndex = 7;
            this.labelEx4.Text = "成员添加：";
            // 
            // btnSearch
            // 
            this.btnSearch.BackColor = System.Drawing.Color.White;
            this.btnSearch.BackgroundImage = global::TorreLor.Client.Properties.Resources.icon_search;
            this.btnSearch.ButtonText = "";
            this.btnSearch.DisplayType = null;
            this.btnSearch.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnSearch.ImageHover = global::TorreLor.Client.Properties.Resources.icon_searchhover;
            this.btnSearch.ImagePress = global::TorreLor.Client.Properties.Resources.icon_searchclick;
            this.btnSearch.Location = new System.Drawing.Point(406, 21);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(45, 23);
            this.btnSearch.TabIndex = 8;
            this.btnSearch.Click += new TorreLor.Client.UC.ExImageButton.ClickEventHandler(this.btnSearch_Click);
            // 
            // label_error
            // 
            this.label_error.AutoSize = true;
            this.label_error.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_error.ForeColor = System.Drawing.Color.Red;
            this.label_error.Location = new System.Drawing.Point(242, 46);
            this.label_error.Name = "label_error";
            this.label_error.Size = new System.Drawing.Size(56, 17);
            this.label_error.TabIndex = 9;
            this.label_error.Text = "错误信息";
            // 
            // panelUserInfo
            // 
            this.panelUserInfo.BackColor = System.Drawing.Color.White;
            this.panelUserInfo.Controls.Add(this.labelError);
            this.panelUserInfo.Controls.Add(this.lblStatus);
            this.panelUserInfo.Controls.Add(this.btnSendEmail);
            this.panelUserInfo.Controls.Add(this.lblsex);
            this.panelUserInfo.Controls.Add(this.lblCompany);
            this.panelUserInfo.Controls.Add(this.lblEmail);
            this.panelUserInfo.Controls.Add(this.lblName);
            this.panelUserInfo.Controls.Add(this.lblCom);
            this.panelUserInfo.Controls.Add(this.lblAccount);
            this.panelUserInfo.Controls.Add(this.lblDisPlay);
            this.panelUserInfo.Controls.Add(this.picboxUserImg);
            this.panelUserInfo.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.panelUserInfo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.panelUserInfo.Location = new System.Drawing.Point(178, 51);
            this.panelUserInfo.Name = "panelUserInfo";
            this.panelUserInfo.Size = new System.Drawing.Size(274, 220);
            this.panelUserInfo.TabIndex = 10;
            this.panelUserInfo.Tag = "";
            this.panelUserInfo.Visible = false;
            this.panelUserInfo.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Panel_MouseUp);
            // 
            // labelError
            // 
            this.labelError.AutoSize = true;
            this.labelError.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.labelError.ForeColor = System.Drawing.Color.Red;
            this.labelError.Location = new System.Drawing.Point(90, 199);
            this.labelError.Name = "labelError";
            this.labelError.Size = new System.Drawing.Size(0, 17);
            this.labelError.TabIndex = 10;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold);
            this.lblStatus.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.lblStatus.Location = new System.Drawing.Point(22, 113);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(44, 17);
            this.lblStatus.TabIndex = 9;
            this.lblStatus.Text = "已加入";
            // 
            // btnSendEmail
            // 
            this.btnSendEmail.BackgroundImage = global::TorreLor.Client.Properties.Resources.btn_big_Press;
            this.btnSendEmail.ButtonText = "发送邀请";
            this.btnSendEmail.DisplayType = "btnLogin";
            this.btnSendEmail.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btnSendEmail.ImageHover = global::TorreLor.Client.Properties.Resources.btn_big_Hover;
            this.btnSendEmail.ImagePress = global::TorreLor.Client.Properties.Resources.btn_big_Press;
            this.btnSendEmail.Location = new System.Drawing.Point(93, 172);
            this.btnSendEmail.Name = "btnSendEmail";
            this.btnSendEmail.Size = new System.Drawing.Size(100, 25);
            this.btnSendEmail.TabIndex = 8;
            this.btnSendEmail.Click += new TorreLor.Client.UC.ExImageButton.ClickEventHandler(this.btnSendEmail_Click);
            // 
            // lblsex
            // 
            this.lblsex.AutoSize = true;
            this.lblsex.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.lblsex.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.lblsex.Location = new System.Drawing.Point(31, 85);
            this.lblsex.Name = "lblsex";
            this.lblsex.Size = new System.Drawing.Size(20, 17);
            this.lblsex.TabIndex = 7;
            this.lblsex.Text = "男";
            // 
            // lblCompany
            // 
            this.lblCompany.AutoEllipsis = true;
            this.lblCompany.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.lblCompany.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.lblCompany.Location = new System.Drawing.Point(138, 97);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(128, 72);
            this.lblCompany.TabIndex = 6;
            this.lblCompany.Text = "工作单位";
            // 
            // lblEmail
            // 
            this.lblEmail.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.lblEmail.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.lblEmail.Location = new System.Drawing.Point(119, 47);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Size = new System.Drawing.Size(147, 40);
            this.lblEmail.TabIndex = 5;
            this.lblEmail.Text = "账号";
            this.lblEmail.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.lblName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.lblName.Location = new System.Drawing.Point(129, 20);
            this.lblName.MaximumSize = new System.Drawing.Size(200, 0);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(32, 17);
            this.lblName.TabIndex = 4;
            this.lblName.Text = "姓名";
            this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblCom
            // 
            this.lblCom.AutoSize = true;
            this.lblCom.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.lblCom.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.lblCom.Location = new System.Drawing.Point(79, 97);
            this.lblCom.Name = "lblCom";
            this.lblCom.Size = new System.Drawing.Size(68, 17);
            this.lblCom.TabIndex = 3;
            this.lblCom.Text = "工作单位：";
            // 
            // lblAccount
            // 
            this.lblAccount.AutoSize = true;
            this.lblAccount.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.lblAccount.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.lblAccount.Location = new System.Drawing.Point(79, 58);
            this.lblAccount.Name = "lblAccount";
            this.lblAccount.Size = new System.Drawing.Size(44, 17);
            this.lblAccount.TabIndex = 2;
            this.lblAccount.Text = "账号：";
            // 
            // lblDisPlay
            // 
            this.lblDisPlay.AutoSize = true;
            this.lblDisPlay.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.lblDisPlay.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.lblDisPlay.Location = new System.Drawing.Point(81, 20);
            this.lblDisPlay.Name = "lblDisPlay";
            this.lblDisPlay.Size = new System.Drawing.Size(56, 17);
            this.lblDisPlay.TabIndex = 1;
            this.lblDisPlay.Text = "显示名：";
            // 
            // picboxUserImg
            // 
            this.picboxUserImg.Location = new System.Drawing.Point(15, 15);
            this.picboxUserImg.Name = "picboxUserImg";
            this.picboxUserImg.Size = new System.Drawing.Size(60, 60);
            this.picboxUserImg.TabIndex = 0;
            this.picboxUserImg.TabStop = false;
            // 
            // panel_usercard
            // 
            this.panel_usercard.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(248)))), ((int)(((byte)(248)))));
            this.panel_usercard.Controls.Add(this.label_cardcompanyval);
            this.panel_usercard.Controls.Add(this.label_cardsexval);
            this.panel_usercard.Controls.Add(this.label_cardnameval);
            this.panel_usercard.Controls.Add(this.label_cardcompany);
            this.panel_usercard.Controls.Add(this.label_cardsex);
            this.panel_usercard.Controls.Add(this.labelEx5);
            this.panel_usercard.Controls.Add(this.label_cardname);
            this.panel_usercard.Controls.Add(this.pb_cardimg);
            this.panel_usercard.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.panel_usercard.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.panel_usercard.Location = new System.Drawing.Point(7, 228);
            this.panel_usercard.Name = "panel_usercard";
            this.panel_usercard.Size = new System.Drawing.Size(281, 182);
            this.panel_usercard.TabIndex = 13;
            this.panel_usercard.Visible = false;
            // 
            // label_cardcompanyval
            // 
            this.label_cardcompanyval.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_cardcompanyval.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.label_cardcompanyval.Location = new System.Drawing.Point(76, 146);
            this.label_cardcompanyval.Name = "label_cardcompanyval";
            this.label_cardcompanyval.Size = new System.Drawing.Size(163, 32);
            this.label_cardcompanyval.TabIndex = 7;
            this.label_cardcompanyval.Text = "单位";
            // 
            // label_cardsexval
            // 
            this.label_cardsexval.AutoSize = true;
            this.label_cardsexval.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_cardsexval.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.label_cardsexval.Location = new System.Drawing.Point(77, 116);
            this.label_cardsexval.Name = "label_cardsexval";
            this.label_cardsexval.Size = new System.Drawing.Size(20, 17);
            this.label_cardsexval.TabIndex = 6;
            this.label_cardsexval.Text = "男";
            // 
            // label_cardnameval
            // 
            this.label_cardnameval.AutoSize = true;
            this.label_cardnameval.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_cardnameval.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.label_cardnameval.Location = new System.Drawing.Point(77, 85);
            this.label_cardnameval.Name = "label_cardnameval";
            this.label_cardnameval.Size = new System.Drawing.Size(32, 17);
            this.label_cardnameval.TabIndex = 5;
            this.label_cardnameval.Text = "账号";
            // 
            // label_cardcompany
            // 
            this.label_cardcompany.AutoSize = true;
            this.label_cardcompany.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_cardcompany.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.label_cardcompany.Location = new System.Drawing.Point(6, 146);
            this.label_cardcompany.Name = "label_cardcompany";
            this.label_cardcompany.Size = new System.Drawing.Size(68, 17);
            this.label_cardcompany.TabIndex = 4;
            this.label_cardcompany.Text = "工作单位：";
            // 
            // label_cardsex
            // 
            this.label_cardsex.AutoSize = true;
            this.label_cardsex.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_cardsex.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.label_cardsex.Location = new System.Drawing.Point(30, 116);
            this.label_cardsex.Name = "label_cardsex";
            this.label_cardsex.Size = new System.Drawing.Size(44, 17);
            this.label_cardsex.TabIndex = 3;
            this.label_cardsex.Text = "性别：";
            // 
            // labelEx5
            // 
            this.labelEx5.AutoSize = true;
            this.labelEx5.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.labelEx5.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.labelEx5.Location = new System.Drawing.Point(30, 85);
            this.labelEx5.Name = "labelEx5";
            this.labelEx5.Size = new System.Drawing.Size(44, 17);
            this.labelEx5.TabIndex = 2;
            this.labelEx5.Text = "账号：";
            // 
            // label_cardname
            // 
            this.label_cardname.AutoSize = true;
            this.label_cardname.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_cardname.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.label_cardname.Location = new System.Drawing.Point(80, 37);
            this.label_cardname.Name = "label_cardname";
            this.label_cardname.Size = new System.Drawing.Size(32, 17);
            this.label_cardname.TabIndex = 1;
            this.label_cardname.Text = "姓名";
            // 
            // pb_cardimg
            // 
            this.pb_cardimg.Location = new System.Drawing.Point(14, 13);
            this.pb_cardimg.Name = "pb_cardimg";
            this.pb_cardimg.Size = new System.Drawing.Size(60, 60);
            this.pb_cardimg.TabIndex = 0;
            this.pb_cardimg.TabStop = false;
            // 
            // listBoxRight
            // 
            this.listBoxRight.BackColor = System.Drawing.Color.White;
            this.listBoxRight.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listBoxRight.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listBoxRight.FormattingEnabled = true;
            this.listBoxRight.ItemHeight = 25;
            this.listBoxRight.Location = new System.Drawing.Point(246, 116);
            this.listBoxRight.Name = "listBoxRight";
            this.listBoxRight.Size = new System.Drawing.Size(198, 225);
            this.listBoxRight.TabIndex = 9;
            // 
            // chkAllChecked
            // 
            this.chkAllChecked.AutoSize = true;
            this.chkAllChecked.BackColor = System.Drawing.Color.White;
            this.chkAllChecked.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.chkAllChecked.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(99)))), ((int)(((byte)(120)))));
            this.chkAllChecked.Location = new System.Drawing.Point(38, 116);
            this.chkAllChecked.Name = "chkAllChecked";
            this.chkAllChecked.Size = new System.Drawing.Size(51, 21);
            this.chkAllChecked.TabIndex = 11;
            this.chkAllChecked.Text = "全选";
            this.chkAllChecked.UseVisualStyleBackColor = false;
            this.chkAllChecked.Click += new System.EventHandler(this.chkAllChecked_Click);
            // 
            // dataGridViewLeft
            // 
            this.dataGridViewLeft.AllowUserToAddRows = false;
            this.dataGridViewLeft.AllowUserToDeleteRows = false;
            this.dataGridViewLeft.AllowUserToResizeColumns = false;
            this.dataGridViewLeft.AllowUserToResizeRows = false;
            this.dataGridViewLeft.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewLeft.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridViewLeft.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridViewLeft.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewLeft.ColumnHeadersVisible = false;
            this.dataGridViewLeft.Location = new System.Drawing.Point(32, 143);
            this.dataGridViewLeft.Name = "dataGridViewLeft";
            this.dataGridViewLeft.ReadOnly = true;
            this.dataGridViewLeft.RowHeadersVisible = false;
            this.dataGridViewLeft.RowTemplate.Height = 30;
            this.dataGridViewLeft.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dataGridViewLeft.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewLeft.Size = new System.Drawing.Size(206, 198);
            this.dataGridViewLeft.TabIndex = 12;
            this.dataGridViewLeft.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewLeft_CellClick);
            this.dataGridViewLeft.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewLeft_CellMouseLeave);
            this.dataGridViewLeft.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewLeft_CellMouseMove);
            // 
            // FrmSendInvite
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(475, 460);
            this.Name = "FrmSendInvite";
            this.Text = "成员添加";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_close)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panelUserInfo.ResumeLayout(false);
            this.panelUserInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picboxUserImg)).EndInit();
            this.panel_usercard.ResumeLayout(false);
            this.panel_usercard.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_cardimg)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLeft)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private TorreLor.Client.UC.ExImageButton btnCancel;
        private TorreLor.Client.UC.ExImageButton btnOK;
        private System.Windows.Forms.PictureBox pictureBox1;
        private TorreLor.Client.UC.ExLabel labelEx1;
        private TorreLor.Client.UC.ExLabel lblRightPerson;
        private TorreLor.Client.UC.ExLabel labelEx2;
        private TorreLor.Client.UC.ExLabel labelEx4;
        private TorreLor.Client.UC.ExWatermarkTextBox txtSearch;
        private TorreLor.Client.UC.ExImageButton btnSearch;
        private TorreLor.Client.UC.ExLabel label_error;
        private TorreLor.Client.UC.ExPanel panelUserInfo;
        private TorreLor.Client.UC.ExLabel lblName;
        private TorreLor.Client.UC.ExLabel lblCom;
        private TorreLor.Client.UC.ExLabel lblAccount;
        private TorreLor.Client.UC.ExLabel lblDisPlay;
        private System.Windows.Forms.PictureBox picboxUserImg;
        private TorreLor.Client.UC.ExLabel lblEmail;
        private TorreLor.Client.UC.ExLabel lblCompany;
        private TorreLor.Client.UC.ExLabel lblsex;
        private TorreLor.Client.UC.ExImageButton btnSendEmail;
        private System.Windows.Forms.CheckBox chkAllChecked;
        private System.Windows.Forms.ListBox listBoxRight;
        private System.Windows.Forms.DataGridView dataGridViewLeft;
        private TorreLor.Client.UC.ExLabel lblStatus;
        private TorreLor.Client.UC.ExPanel panel_usercard;
        private TorreLor.Client.UC.ExLabel label_cardcompanyval;
        private TorreLor.Client.UC.ExLabel label_cardsexval;
        private TorreLor.Client.UC.ExLabel label_cardnameval;
        private TorreLor.Client.UC.ExLabel label_cardcompany;
        private TorreLor.Client.UC.ExLabel label_cardsex;
        private TorreLor.Client.UC.ExLabel labelEx5;
        private TorreLor.Client.UC.ExLabel label_cardname;
        private System.Windows.Forms.PictureBox pb_cardimg;
        private TorreLor.Client.UC.ExLabel labelError;
    }
}
