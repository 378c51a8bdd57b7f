namespace TorreLor.Client.Forms
{
    partial class FrmProjectMember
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
            System.Windows.Forms.DataGridViewCellStyle headerCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle defaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle rowsCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.panel_memberlist = new TorreLor.Client.UC.ExPanel();
            this.dgv_memberlist = new System.Windows.Forms.DataGridView();
            this.panelTips = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.LblInviteTip = new System.Windows.Forms.Label();
            this.panel_usercard = new TorreLor.Client.UC.ExPanel();
            this.label_cardPhone = new TorreLor.Client.UC.ExLabel();
            this.exLabel2 = new TorreLor.Client.UC.ExLabel();
            this.lblUserID = new TorreLor.Client.UC.ExLabel();
            this.label_cardcompanyval = new TorreLor.Client.UC.ExLabel();
            this.label_cardsexval = new TorreLor.Client.UC.ExLabel();
            this.label_cardnameval = new TorreLor.Client.UC.ExLabel();
            this.label_cardcompany = new TorreLor.Client.UC.ExLabel();
            this.label_cardsex = new TorreLor.Client.UC.ExLabel();
            this.labelEx1 = new TorreLor.Client.UC.ExLabel();
            this.label_cardname = new TorreLor.Client.UC.ExLabel();
            this.pb_cardimg = new System.Windows.Forms.PictureBox();
            this.exPanel1 = new TorreLor.Client.UC.ExPanel();
            this.panel_userinfo = new TorreLor.Client.UC.ExPanel();
            this.pb_userimg = new System.Windows.Forms.PictureBox();
            this.label_name = new TorreLor.Client.UC.ExLabel();
            this.label_sex = new TorreLor.Client.UC.ExLabel();
            this.label_email = new TorreLor.Client.UC.ExLabel();
            this.label_phone = new TorreLor.Client.UC.ExLabel();
            this.label_company = new TorreLor.Client.UC.ExLabel();
            this.label_nameval = new TorreLor.Client.UC.ExLabel();
            this.label_sexval = new TorreLor.Client.UC.ExLabel();
            this.label_emailval = new TorreLor.Client.UC.ExLabel();
            this.label_Phoneval = new TorreLor.Client.UC.ExLabel();
            this.label_companyval = new TorreLor.Client.UC.ExLabel();
            this.label_exists = new TorreLor.Client.UC.ExLabel();
            this.panel_unfind = new TorreLor.Client.UC.ExPanel();
            this.lblEmail = new System.Windows.Forms.Label();
            this.label_msg = new TorreLor.Client.UC.ExLabel();
            this.pb_avatordefault = new System.Windows.Forms.PictureBox();
            this.btnSearch = new TorreLor.Client.UC.ExImageButton();
            this.txtSearch = new TorreLor.Client.UC.ExWatermarkTextBox();
            this.label_error = new TorreLor.Client.UC.ExLabel();
            this.labelEx2 = new TorreLor.Client.UC.ExLabel();
            this.exPanelBottom = new TorreLor.Client.UC.ExPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.btn_makesure = new TorreLor.Client.UC.ExButton();
            this.btnCancle = new TorreLor.Client.UC.ExButton();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_close)).BeginInit();
            this.panel_memberlist.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_memberlist)).BeginInit();
            this.panelTips.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel_usercard.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_cardimg)).BeginInit();
            this.exPanel1.SuspendLayout();
            this.panel_userinfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_userimg)).BeginInit();
            this.panel_unfind.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_avatordefault)).BeginInit();
            this.exPanelBottom.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(1, 0);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panel_usercard);
            this.splitContainer1.Panel2.Controls.Add(this.exPanelBottom);
            this.splitContainer1.Panel2.Controls.Add(this.exPanel1);
            this.splitContainer1.Size = new System.Drawing.Size(639, 569);
            this.splitContainer1.SplitterDistance = 35;
            // 
            // lblTitle
            // 
            this.lblTitle.Size = new System.Drawing.Size(99, 20);
            this.lblTitle.Text = "项目成员管理";
            // 
            // panel_memberlist
            // 
            this.panel_memberlist.BackColor = System.Drawing.Color.White;
            this.panel_memberlist.BorderColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.panel_memberlist.Controls.Add(this.dgv_memberlist);
            this.panel_memberlist.Controls.Add(this.panelTips);
            this.panel_memberlist.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.panel_memberlist.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.panel_memberlist.Location = new System.Drawing.Point(14, 61);
            this.panel_memberlist.Name = "panel_memberlist";
            this.panel_memberlist.Size = new System.Drawing.Size(610, 405);
            this.panel_memberlist.TabIndex = 0;
            // 
            // dgv_memberlist
            // 
            this.dgv_memberlist.AllowUserToAddRows = false;
            this.dgv_memberlist.AllowUserToResizeColumns = false;
            this.dgv_memberlist.AllowUserToResizeRows = false;
            this.dgv_memberlist.BackgroundColor = System.Drawing.Color.FromArgb(247, 249, 253);
            this.dgv_memberlist.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgv_memberlist.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dgv_memberlist.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            headerCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            headerCellStyle.BackColor = System.Drawing.Color.FromArgb(247, 249, 253);
            headerCellStyle.Font = new System.Drawing.Font("微软雅黑", 9F);
            headerCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            headerCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            headerCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            headerCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgv_memberlist.ColumnHeadersDefaultCellStyle = headerCellStyle;
            this.dgv_memberlist.ColumnHeadersHeight = 46;
            this.dgv_memberlist.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            defaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = System.Drawing.Color.FromArgb(247, 249, 253);
            defaultCellStyle.Font = new System.Drawing.Font("微软雅黑", 9F);
            defaultCellStyle.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            defaultCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            defaultCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            defaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgv_memberlist.DefaultCellStyle = defaultCellStyle;
            this.dgv_memberlist.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv_memberlist.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgv_memberlist.EnableHeadersVisualStyles = false;
            this.dgv_memberlist.GridColor = System.Drawing.Color.FromArgb(228, 228, 228);
            this.dgv_memberlist.Location = new System.Drawing.Point(0, 46);
            this.dgv_memberlist.MultiSelect = false;
            this.dgv_memberlist.Name = "dgv_memberlist";
            this.dgv_memberlist.RowHeadersVisible = false;
            rowsCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            rowsCellStyle.BackColor = System.Drawing.Color.FromArgb(247, 249, 253);
            rowsCellStyle.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.dgv_memberlist.RowsDefaultCellStyle = rowsCellStyle;
            this.dgv_memberlist.RowTemplate.DefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(247, 249, 253);
            this.dgv_memberlist.RowTemplate.DefaultCellStyle.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.dgv_memberlist.RowTemplate.Height = 30;
            this.dgv_memberlist.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dgv_memberlist.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_memberlist.Size = new System.Drawing.Size(610, 359);
            this.dgv_memberlist.TabIndex = 2;
            this.dgv_memberlist.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_memberlist_CellClick);
            this.dgv_memberlist.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_memberlist_CellMouseLeave);
            this.dgv_memberlist.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgv_memberlist_CellMouseMove);
            this.dgv_memberlist.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dgv_memberlist_EditingControlShowing);
            this.dgv_memberlist.MouseLeave += new System.EventHandler(this.dgv_memberlist_MouseLeave);
            // 
            // panelTips
            // 
            this.panelTips.BackColor = System.Drawing.Color.FromArgb(250, 255, 217);
            this.panelTips.Controls.Add(this.label1);
            this.panelTips.Controls.Add(this.pictureBox1);
            this.panelTips.Controls.Add(this.LblInviteTip);
            this.panelTips.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTips.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.panelTips.ForeColor = System.Drawing.Color.Black;
            this.panelTips.Location = new System.Drawing.Point(0, 0);
            this.panelTips.Name = "panelTips";
            this.panelTips.Size = new System.Drawing.Size(610, 46);
            this.panelTips.TabIndex = 8;
            this.panelTips.Visible = false;
            this.panelTips.Paint += new System.Windows.Forms.PaintEventHandler(this.panelTips_Paint);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label1.ForeColor = System.Drawing.Color.FromArgb(44, 167, 239);
            this.label1.Location = new System.Drawing.Point(42, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(39, 20);
            this.label1.TabIndex = 1;
            this.label1.Text = "提示";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.pictureBox1.BackgroundImage = TorreLor.Client.Properties.Resources.radio_icon;
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureBox1.Location = new System.Drawing.Point(13, 11);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(23, 23);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // LblInviteTip
            // 
            this.LblInviteTip.AutoSize = true;
            this.LblInviteTip.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.LblInviteTip.ForeColor = System.Drawing.Color.FromArgb(127, 128, 121);
            this.LblInviteTip.Location = new System.Drawing.Point(88, 12);
            this.LblInviteTip.Name = "LblInviteTip";
            this.LblInviteTip.Size = new System.Drawing.Size(264, 20);
            this.LblInviteTip.TabIndex = 3;
            this.LblInviteTip.Text = "服务人员不占用当前项目(组)人员名额!";
            // 
            // panel_usercard
            // 
            this.panel_usercard.BackColor = System.Drawing.Color.White;
            this.panel_usercard.BorderColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.panel_usercard.Controls.Add(this.label_cardPhone);
            this.panel_usercard.Controls.Add(this.exLabel2);
            this.panel_usercard.Controls.Add(this.lblUserID);
            this.panel_usercard.Controls.Add(this.label_cardcompanyval);
            this.panel_usercard.Controls.Add(this.label_cardsexval);
            this.panel_usercard.Controls.Add(this.label_cardnameval);
            this.panel_usercard.Controls.Add(this.label_cardcompany);
            this.panel_usercard.Controls.Add(this.label_cardsex);
            this.panel_usercard.Controls.Add(this.labelEx1);
            this.panel_usercard.Controls.Add(this.label_cardname);
            this.panel_usercard.Controls.Add(this.pb_cardimg);
            this.panel_usercard.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.panel_usercard.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.panel_usercard.Location = new System.Drawing.Point(29, 240);
            this.panel_usercard.Name = "panel_usercard";
            this.panel_usercard.PanelStyle = TorreLor.Client.UC.PanelStyle.Title;
            this.panel_usercard.Size = new System.Drawing.Size(385, 219);
            this.panel_usercard.TabIndex = 3;
            this.panel_usercard.Visible = false;
            // 
            // label_cardPhone
            // 
            this.label_cardPhone.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_cardPhone.ForeColor = System.Drawing.Color.Gray;
            this.label_cardPhone.Location = new System.Drawing.Point(232, 37);
            this.label_cardPhone.Name = "label_cardPhone";
            this.label_cardPhone.Size = new System.Drawing.Size(290, 20);
            this.label_cardPhone.TabIndex = 12;
            this.label_cardPhone.Text = "手      机";
            this.label_cardPhone.Visible = false;
            // 
            // exLabel2
            // 
            this.exLabel2.AutoSize = true;
            this.exLabel2.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.exLabel2.ForeColor = System.Drawing.Color.Gray;
            this.exLabel2.Location = new System.Drawing.Point(146, 37);
            this.exLabel2.Name = "exLabel2";
            this.exLabel2.Size = new System.Drawing.Size(86, 20);
            this.exLabel2.TabIndex = 11;
            this.exLabel2.Text = "手        机：";
            this.exLabel2.Visible = false;
            // 
            // lblUserID
            // 
            this.lblUserID.AutoSize = true;
            this.lblUserID.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.lblUserID.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.lblUserID.Location = new System.Drawing.Point(192, 99);
            this.lblUserID.Name = "lblUserID";
            this.lblUserID.Size = new System.Drawing.Size(0, 20);
            this.lblUserID.TabIndex = 10;
            this.lblUserID.Visible = false;
            // 
            // label_cardcompanyval
            // 
            this.label_cardcompanyval.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_cardcompanyval.ForeColor = System.Drawing.Color.Gray;
            this.label_cardcompanyval.Location = new System.Drawing.Point(92, 168);
            this.label_cardcompanyval.Name = "label_cardcompanyval";
            this.label_cardcompanyval.Size = new System.Drawing.Size(290, 41);
            this.label_cardcompanyval.TabIndex = 7;
            this.label_cardcompanyval.Text = "单位";
            // 
            // label_cardsexval
            // 
            this.label_cardsexval.AutoSize = true;
            this.label_cardsexval.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_cardsexval.ForeColor = System.Drawing.Color.Gray;
            this.label_cardsexval.Location = new System.Drawing.Point(92, 84);
            this.label_cardsexval.Name = "label_cardsexval";
            this.label_cardsexval.Size = new System.Drawing.Size(24, 20);
            this.label_cardsexval.TabIndex = 6;
            this.label_cardsexval.Text = "男";
            // 
            // label_cardnameval
            // 
            this.label_cardnameval.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_cardnameval.ForeColor = System.Drawing.Color.Gray;
            this.label_cardnameval.Location = new System.Drawing.Point(92, 126);
            this.label_cardnameval.Name = "label_cardnameval";
            this.label_cardnameval.Size = new System.Drawing.Size(290, 20);
            this.label_cardnameval.TabIndex = 5;
            this.label_cardnameval.Text = "邮箱";
            // 
            // label_cardcompany
            // 
            this.label_cardcompany.AutoSize = true;
            this.label_cardcompany.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_cardcompany.ForeColor = System.Drawing.Color.Gray;
            this.label_cardcompany.Location = new System.Drawing.Point(14, 168);
            this.label_cardcompany.Name = "label_cardcompany";
            this.label_cardcompany.Size = new System.Drawing.Size(86, 20);
            this.label_cardcompany.TabIndex = 4;
            this.label_cardcompany.Text = "单        位：";
            // 
            // label_cardsex
            // 
            this.label_cardsex.AutoSize = true;
            this.label_cardsex.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_cardsex.ForeColor = System.Drawing.Color.Gray;
            this.label_cardsex.Location = new System.Drawing.Point(14, 84);
            this.label_cardsex.Name = "label_cardsex";
            this.label_cardsex.Size = new System.Drawing.Size(86, 20);
            this.label_cardsex.TabIndex = 3;
            this.label_cardsex.Text = "性        别：";
            // 
            // labelEx1
            // 
            this.labelEx1.AutoSize = true;
            this.labelEx1.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.labelEx1.ForeColor = System.Drawing.Color.Gray;
            this.labelEx1.Location = new System.Drawing.Point(14, 126);
            this.labelEx1.Name = "labelEx1";
            this.labelEx1.Size = new System.Drawing.Size(86, 20);
            this.labelEx1.TabIndex = 2;
            this.labelEx1.Text = "邮        箱：";
            // 
            // label_cardname
            // 
            this.label_cardname.AutoSize = true;
            this.label_cardname.BackColor = System.Drawing.Color.White;
            this.label_cardname.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.label_cardname.ForeColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.label_cardname.Location = new System.Drawing.Point(92, 37);
            this.label_cardname.Name = "label_cardname";
            this.label_cardname.Size = new System.Drawing.Size(42, 21);
            this.label_cardname.TabIndex = 1;
            this.label_cardname.Text = "姓名";
            // 
            // pb_cardimg
            // 
            this.pb_cardimg.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pb_cardimg.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pb_cardimg.Location = new System.Drawing.Point(14, 13);
            this.pb_cardimg.Name = "pb_cardimg";
            this.pb_cardimg.Size = new System.Drawing.Size(60, 60);
            this.pb_cardimg.TabIndex = 0;
            this.pb_cardimg.TabStop = false;
            // 
            // exPanel1
            // 
            this.exPanel1.BackColor = System.Drawing.Color.White;
            this.exPanel1.BorderColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.exPanel1.Controls.Add(this.panel_userinfo);
            this.exPanel1.Controls.Add(this.panel_memberlist);
            this.exPanel1.Controls.Add(this.panel_unfind);
            this.exPanel1.Controls.Add(this.btnSearch);
            this.exPanel1.Controls.Add(this.txtSearch);
            this.exPanel1.Controls.Add(this.label_error);
            this.exPanel1.Controls.Add(this.labelEx2);
            this.exPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.exPanel1.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.exPanel1.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.exPanel1.Location = new System.Drawing.Point(0, 0);
            this.exPanel1.Name = "exPanel1";
            this.exPanel1.PanelStyle = TorreLor.Client.UC.PanelStyle.None;
            this.exPanel1.Size = new System.Drawing.Size(639, 533);
            this.exPanel1.TabIndex = 4;
            // 
            // panel_userinfo
            // 
            this.panel_userinfo.BackColor = System.Drawing.Color.FromArgb(247, 249, 253);
            this.panel_userinfo.BorderColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.panel_userinfo.Controls.Add(this.pb_userimg);
            this.panel_userinfo.Controls.Add(this.label_name);
            this.panel_userinfo.Controls.Add(this.label_sex);
            this.panel_userinfo.Controls.Add(this.label_email);
            this.panel_userinfo.Controls.Add(this.label_phone);
            this.panel_userinfo.Controls.Add(this.label_company);
            this.panel_userinfo.Controls.Add(this.label_nameval);
            this.panel_userinfo.Controls.Add(this.label_sexval);
            this.panel_userinfo.Controls.Add(this.label_emailval);
            this.panel_userinfo.Controls.Add(this.label_Phoneval);
            this.panel_userinfo.Controls.Add(this.label_companyval);
            this.panel_userinfo.Controls.Add(this.label_exists);
            this.panel_userinfo.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.panel_userinfo.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.panel_userinfo.Location = new System.Drawing.Point(14, 61);
            this.panel_userinfo.Name = "panel_userinfo";
            this.panel_userinfo.PanelStyle = TorreLor.Client.UC.PanelStyle.Back;
            this.panel_userinfo.Size = new System.Drawing.Size(610, 405);
            this.panel_userinfo.TabIndex = 10;
            this.panel_userinfo.Tag = "";
            this.panel_userinfo.Visible = false;
            // 
            // pb_userimg
            // 
            this.pb_userimg.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.pb_userimg.Location = new System.Drawing.Point(448, 25);
            this.pb_userimg.Name = "pb_userimg";
            this.pb_userimg.Size = new System.Drawing.Size(60, 60);
            this.pb_userimg.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pb_userimg.TabIndex = 0;
            this.pb_userimg.TabStop = false;
            // 
            // label_name
            // 
            this.label_name.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_name.AutoSize = true;
            this.label_name.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_name.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.label_name.Location = new System.Drawing.Point(42, 33);
            this.label_name.Name = "label_name";
            this.label_name.Size = new System.Drawing.Size(85, 20);
            this.label_name.TabIndex = 2;
            this.label_name.Text = "显  示  名：";
            // 
            // label_sex
            // 
            this.label_sex.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_sex.AutoSize = true;
            this.label_sex.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_sex.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.label_sex.Location = new System.Drawing.Point(42, 73);
            this.label_sex.Name = "label_sex";
            this.label_sex.Size = new System.Drawing.Size(86, 20);
            this.label_sex.TabIndex = 3;
            this.label_sex.Text = "性        别：";
            // 
            // label_email
            // 
            this.label_email.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_email.AutoSize = true;
            this.label_email.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_email.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.label_email.Location = new System.Drawing.Point(42, 113);
            this.label_email.Name = "label_email";
            this.label_email.Size = new System.Drawing.Size(86, 20);
            this.label_email.TabIndex = 1;
            this.label_email.Text = "邮        箱：";
            // 
            // label_phone
            // 
            this.label_phone.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_phone.AutoSize = true;
            this.label_phone.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_phone.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.label_phone.Location = new System.Drawing.Point(342, 236);
            this.label_phone.Name = "label_phone";
            this.label_phone.Size = new System.Drawing.Size(86, 20);
            this.label_phone.TabIndex = 11;
            this.label_phone.Text = "手        机：";
            this.label_phone.Visible = false;
            // 
            // label_company
            // 
            this.label_company.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label_company.AutoSize = true;
            this.label_company.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_company.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.label_company.Location = new System.Drawing.Point(42, 156);
            this.label_company.Name = "label_company";
            this.label_company.Size = new System.Drawing.Size(86, 20);
            this.label_company.TabIndex = 4;
            this.label_company.Text = "单        位：";
            // 
            // label_nameval
            // 
            this.label_nameval.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label_nameval.AutoSize = true;
            this.label_nameval.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_nameval.ForeColor = System.Drawing.Color.FromArgb(159, 163, 170);
            this.label_nameval.Location = new System.Drawing.Point(141, 33);
            this.label_nameval.Name = "label_nameval";
            this.label_nameval.Size = new System.Drawing.Size(0, 20);
            this.label_nameval.TabIndex = 6;
            // 
            // label_sexval
            // 
            this.label_sexval.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label_sexval.AutoSize = true;
            this.label_sexval.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_sexval.ForeColor = System.Drawing.Color.FromArgb(159, 163, 170);
            this.label_sexval.Location = new System.Drawing.Point(141, 73);
            this.label_sexval.Name = "label_sexval";
            this.label_sexval.Size = new System.Drawing.Size(0, 20);
            this.label_sexval.TabIndex = 7;
            // 
            // label_emailval
            // 
            this.label_emailval.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label_emailval.AutoSize = true;
            this.label_emailval.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_emailval.ForeColor = System.Drawing.Color.FromArgb(159, 163, 170);
            this.label_emailval.Location = new System.Drawing.Point(141, 113);
            this.label_emailval.Name = "label_emailval";
            this.label_emailval.Size = new System.Drawing.Size(0, 20);
            this.label_emailval.TabIndex = 5;
            // 
            // label_Phoneval
            // 
            this.label_Phoneval.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label_Phoneval.AutoSize = true;
            this.label_Phoneval.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_Phoneval.ForeColor = System.Drawing.Color.FromArgb(159, 163, 170);
            this.label_Phoneval.Location = new System.Drawing.Point(441, 236);
            this.label_Phoneval.Name = "label_Phoneval";
            this.label_Phoneval.Size = new System.Drawing.Size(0, 20);
            this.label_Phoneval.TabIndex = 12;
            this.label_Phoneval.Visible = false;
            // 
            // label_companyval
            // 
            this.label_companyval.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label_companyval.AutoSize = true;
            this.label_companyval.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_companyval.ForeColor = System.Drawing.Color.FromArgb(159, 163, 170);
            this.label_companyval.Location = new System.Drawing.Point(141, 156);
            this.label_companyval.Name = "label_companyval";
            this.label_companyval.Size = new System.Drawing.Size(0, 20);
            this.label_companyval.TabIndex = 8;
            // 
            // label_exists
            // 
            this.label_exists.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label_exists.AutoSize = true;
            this.label_exists.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_exists.ForeColor = System.Drawing.Color.Red;
            this.label_exists.Location = new System.Drawing.Point(489, 372);
            this.label_exists.Name = "label_exists";
            this.label_exists.Size = new System.Drawing.Size(0, 17);
            this.label_exists.TabIndex = 10;
            // 
            // panel_unfind
            // 
            this.panel_unfind.BackColor = System.Drawing.Color.FromArgb(247, 249, 253);
            this.panel_unfind.BorderColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.panel_unfind.Controls.Add(this.lblEmail);
            this.panel_unfind.Controls.Add(this.label_msg);
            this.panel_unfind.Controls.Add(this.pb_avatordefault);
            this.panel_unfind.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.panel_unfind.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.panel_unfind.Location = new System.Drawing.Point(14, 61);
            this.panel_unfind.Name = "panel_unfind";
            this.panel_unfind.PanelStyle = TorreLor.Client.UC.PanelStyle.Back;
            this.panel_unfind.Size = new System.Drawing.Size(610, 405);
            this.panel_unfind.TabIndex = 9;
            this.panel_unfind.Tag = "";
            this.panel_unfind.Visible = false;
            // 
            // lblEmail
            // 
            this.lblEmail.AutoSize = true;
            this.lblEmail.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.lblEmail.ForeColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.lblEmail.Location = new System.Drawing.Point(115, 33);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Size = new System.Drawing.Size(98, 20);
            this.lblEmail.TabIndex = 13;
            this.lblEmail.Text = "user@mail.example";
            // 
            // label_msg
            // 
            this.label_msg.AutoSize = true;
            this.label_msg.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.label_msg.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.label_msg.Location = new System.Drawing.Point(115, 65);
            this.label_msg.Name = "label_msg";
            this.label_msg.Size = new System.Drawing.Size(313, 20);
            this.label_msg.TabIndex = 1;
            this.label_msg.Text = "未查找到该用户，是否向其发送邀请注册{0}？";
            // 
            // pb_avatordefault
            // 
            this.pb_avatordefault.BackgroundImage = TorreLor.Client.Properties.Resources.man38;
            this.pb_avatordefault.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pb_avatordefault.Location = new System.Drawing.Point(25, 25);
            this.pb_avatordefault.Name = "pb_avatordefault";
            this.pb_avatordefault.Size = new System.Drawing.Size(60, 60);
            this.pb_avatordefault.TabIndex = 0;
            this.pb_avatordefault.TabStop = false;
            // 
            // btnSearch
            // 
            this.btnSearch.BackColor = System.Drawing.Color.White;
            this.btnSearch.BackgroundImage = TorreLor.Client.Properties.Resources.search_icon;
            this.btnSearch.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnSearch.ButtonText = "";
            this.btnSearch.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSearch.DisplayType = null;
            this.btnSearch.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            this.btnSearch.ImageHover = TorreLor.Client.Properties.Resources.search_icon;
            this.btnSearch.ImagePress = TorreLor.Client.Properties.Resources.search_icon;
            this.btnSearch.Location = new System.Drawing.Point(600, 16);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(25, 25);
            this.btnSearch.TabIndex = 8;
            this.btnSearch.Click += new TorreLor.Client.UC.ExImageButton.ClickEventHandler(this.btnSearch_Click);
            // 
            // txtSearch
            // 
            this.txtSearch.BorderColor = System.Drawing.Color.FromArgb(199, 199, 199);
            this.txtSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSearch.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.txtSearch.ForeColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.txtSearch.Location = new System.Drawing.Point(367, 15);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.SetBlur = false;
            this.txtSearch.Size = new System.Drawing.Size(233, 27);
            this.txtSearch.TabIndex = 6;
            this.txtSearch.WatermarkColor = System.Drawing.Color.FromArgb(199, 199, 199);
            this.txtSearch.WatermarkFormat = TorreLor.Client.UC.TextFormatEx.VerticalCenter;
            this.txtSearch.WatermarkTitle = "请输入成员的邮箱或手机号";
            this.txtSearch.TextChanged += new System.EventHandler(this.txtSearch_TextChanged);
            this.txtSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtSearch_KeyDown);
            // 
            // label_error
            // 
            this.label_error.AutoSize = true;
            this.label_error.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label_error.ForeColor = System.Drawing.Color.Red;
            this.label_error.Location = new System.Drawing.Point(364, 43);
            this.label_error.Name = "label_error";
            this.label_error.Size = new System.Drawing.Size(0, 17);
            this.label_error.TabIndex = 11;
            // 
            // labelEx2
            // 
            this.labelEx2.AutoSize = true;
            this.labelEx2.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.labelEx2.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.labelEx2.Location = new System.Drawing.Point(247, 18);
            this.labelEx2.Name = "labelEx2";
            this.labelEx2.Size = new System.Drawing.Size(114, 20);
            this.labelEx2.TabIndex = 7;
            this.labelEx2.Text = "邀请外部成员：";
            // 
            // exPanelBottom
            // 
            this.exPanelBottom.BackColor = System.Drawing.Color.FromArgb(247, 247, 247);
            this.exPanelBottom.BorderColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.exPanelBottom.Controls.Add(this.flowLayoutPanel1);
            this.exPanelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.exPanelBottom.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.exPanelBottom.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.exPanelBottom.Location = new System.Drawing.Point(0, 481);
            this.exPanelBottom.Margin = new System.Windows.Forms.Padding(1, 3, 1, 3);
            this.exPanelBottom.Name = "exPanelBottom";
            this.exPanelBottom.PanelStyle = TorreLor.Client.UC.PanelStyle.Top;
            this.exPanelBottom.Size = new System.Drawing.Size(639, 52);
            this.exPanelBottom.TabIndex = 9;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.Controls.Add(this.btn_makesure);
            this.flowLayoutPanel1.Controls.Add(this.btnCancle);
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(405, 11);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(221, 32);
            this.flowLayoutPanel1.TabIndex = 3;
            // 
            // btn_makesure
            // 
            this.btn_makesure.BackColor = System.Drawing.Color.FromArgb(8, 160, 241);
            this.btn_makesure.BorderColor = System.Drawing.SystemColors.Control;
            this.btn_makesure.FlatAppearance.BorderSize = 0;
            this.btn_makesure.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(2, 138, 230);
            this.btn_makesure.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(2, 138, 230);
            this.btn_makesure.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_makesure.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.btn_makesure.ForeColor = System.Drawing.Color.White;
            this.btn_makesure.InvalidTime = 2500;
            this.btn_makesure.Location = new System.Drawing.Point(110, 1);
            this.btn_makesure.Margin = new System.Windows.Forms.Padding(1);
            this.btn_makesure.Name = "btn_makesure";
            this.btn_makesure.ShowBorder = false;
            this.btn_makesure.Size = new System.Drawing.Size(110, 30);
            this.btn_makesure.TabIndex = 0;
            this.btn_makesure.Text = "添加组内成员";
            this.btn_makesure.UseVisualStyleBackColor = false;
            this.btn_makesure.Click += new System.EventHandler(this.btn_makesure_Click);
            // 
            // btnCancle
            // 
            this.btnCancle.BackColor = System.Drawing.Color.FromArgb(247, 249, 253);
            this.btnCancle.BorderColor = System.Drawing.Color.FromArgb(221, 229, 239);
            this.btnCancle.FlatAppearance.BorderSize = 0;
            this.btnCancle.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(231, 244, 253);
            this.btnCancle.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(231, 244, 253);
            this.btnCancle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancle.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.btnCancle.ForeColor = System.Drawing.Color.FromArgb(90, 99, 120);
            this.btnCancle.InvalidTime = 2500;
            this.btnCancle.Location = new System.Drawing.Point(15, 1);
            this.btnCancle.Margin = new System.Windows.Forms.Padding(15, 1, 1, 1);
            this.btnCancle.Name = "btnCancle";
            this.btnCancle.ShowBorder = true;
            this.btnCancle.Size = new System.Drawing.Size(93, 30);
            this.btnCancle.TabIndex = 2;
            this.btnCancle.Text = "取消";
            this.btnCancle.UseVisualStyleBackColor = false;
            this.btnCancle.Visible = false;
            this.btnCancle.Click += new System.EventHandler(this.btnCancle_Click);
            // 
            // FrmProjectMember
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(641, 570);
            this.Name = "FrmProjectMember";
            this.Padding = new System.Windows.Forms.Padding(1, 0, 1, 1);
            this.Text = "项目成员管理";
            this.SizeChanged += new System.EventHandler(this.FrmProjectMember_SizeChanged);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_close)).EndInit();
            this.panel_memberlist.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_memberlist)).EndInit();
            this.panelTips.ResumeLayout(false);
            this.panelTips.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel_usercard.ResumeLayout(false);
            this.panel_usercard.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_cardimg)).EndInit();
            this.exPanel1.ResumeLayout(false);
            this.exPanel1.PerformLayout();
            this.panel_userinfo.ResumeLayout(false);
            this.panel_userinfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_userimg)).EndInit();
            this.panel_unfind.ResumeLayout(false);
            this.panel_unfind.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_avatordefault)).EndInit();
            this.exPanelBottom.ResumeLayout(false);
            this.exPanelBottom.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private TorreLor.Client.UC.ExPanel panel_memberlist;
        private System.Windows.Forms.DataGridView dgv_memberlist;
        private TorreLor.Client.UC.ExPanel panel_usercard;
        private System.Windows.Forms.PictureBox pb_cardimg;
        private TorreLor.Client.UC.ExLabel label_cardname;
        private TorreLor.Client.UC.ExLabel label_cardcompanyval;
        private TorreLor.Client.UC.ExLabel label_cardsexval;
        private TorreLor.Client.UC.ExLabel label_cardnameval;
        private TorreLor.Client.UC.ExLabel label_cardcompany;
        private TorreLor.Client.UC.ExLabel label_cardsex;
        private TorreLor.Client.UC.ExLabel labelEx1;
        private System.Windows.Forms.Panel panelTips;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label LblInviteTip;
        private TorreLor.Client.UC.ExPanel exPanel1;
        private TorreLor.Client.UC.ExPanel exPanelBottom;
        private TorreLor.Client.UC.ExButton btnCancle;
        private TorreLor.Client.UC.ExButton btn_makesure;
        private TorreLor.Client.UC.ExImageButton btnSearch;
        private TorreLor.Client.UC.ExWatermarkTextBox txtSearch;
        private TorreLor.Client.UC.ExLabel labelEx2;
        private TorreLor.Client.UC.ExPanel panel_unfind;
        private System.Windows.Forms.Label lblEmail;
        private TorreLor.Client.UC.ExLabel label_msg;
        private System.Windows.Forms.PictureBox pb_avatordefault;
        private TorreLor.Client.UC.ExPanel panel_userinfo;
        private System.Windows.Forms.PictureBox pb_userimg;
        private TorreLor.Client.UC.ExLabel label_email;
        private TorreLor.Client.UC.ExLabel label_name;
        private TorreLor.Client.UC.ExLabel label_sex;
        private TorreLor.Client.UC.ExLabel label_company;
        private TorreLor.Client.UC.ExLabel label_emailval;
        private TorreLor.Client.UC.ExLabel label_nameval;
        private TorreLor.Client.UC.ExLabel label_sexval;
        private TorreLor.Client.UC.ExLabel label_companyval;
        private TorreLor.Client.UC.ExLabel label_exists;
        private TorreLor.Client.UC.ExLabel label_error;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private TorreLor.Client.UC.ExLabel lblUserID;
        private TorreLor.Client.UC.ExLabel label_phone;
        private TorreLor.Client.UC.ExLabel label_Phoneval;
        private TorreLor.Client.UC.ExLabel label_cardPhone;
        private TorreLor.Client.UC.ExLabel exLabel2;
    }
}
