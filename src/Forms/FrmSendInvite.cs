/*
 * Lets the user add members to the project given by pi_id and proj_id, either by ticking
 * candidates from a list or by looking up one person by email. On Load, a background task fetches
 * the members of the project item and of the project from the server, keeps those not yet in the
 * project in leftPerson and binds them to the left grid. Clicking rows or the select-all box
 * copies MemberInfo objects into rightPerson and listBoxRight, and OK sends their ids to the
 * server in one request. The email search fills panelUserInfo with either the found user and an
 * invite button, or a prompt to send a registration email; the button's Tag selects
 * SendInviteByEmail or SendEmail. pi_id and proj_id must be set before the form loads, because
 * Load starts the fetch that reads them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TorreLor.Client.Common;
using TorreLor.Client.Helper;
using TorreLor.Client.model.project;
using TorreLor.Client.model.projectitem;
using TorreLor.Client.Properties;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Model;
using TorreLor.Utils;
using Newtonsoft.Json;


namespace TorreLor.Client.Forms
{
    public partial class FrmSendInvite : FrmBaseFormEx
    {
        /// <summary>
        /// Id of the user found by the last successful email search; SendInviteByEmail sends it as
        /// user_id, so a search, or the caller, must set it before an invite is sent.
        /// </summary>
        public string userId { get; set; }
        /// <summary>
        /// Project item id; the member fetch, the OK request, the registration email and the invite
        /// all send it, and it is written into every row of the left grid.
        /// </summary>
        public string pi_id { get; set; }
        public string proj_id { get; set; }
        /// <summary>
        /// Copied into ProjItemParameters.PersonalDB after a registration email succeeds, before
        /// the main window reloads its project items.
        /// </summary>
        public DbBase PersonalDB { get; set; }

        /// <summary>
        /// The logger is named after the declaring type, found by reflection on the static
        /// initializer.
        /// </summary>
        static readonly ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());
        /// <summary>
        /// picboxImg, lbl1 and lbl2 are added to panelUserInfo only when an email search finds no
        /// user, and removed again when a later search finds one; the same instances are reused on
        /// every search.
        /// </summary>
        PictureBox picboxImg = new PictureBox();
        ExLabel lbl1 = new ExLabel();
        ExLabel lbl2 = new ExLabel();
        Button btn = new Button();//邀请button动态生成
        /// <summary>
        /// Current project members from the server; QueryUserByEmail checks a found user against
        /// this list, and it stays empty until the background fetch assigns it.
        /// </summary>
        List<MemberInfo> projects = new List<MemberInfo>();//项目成员
        /// <summary>
        /// Candidates bound to the left grid, in the same order as the grid rows; lookups by
        /// user_id use SingleOrDefault, which throws if two entries share an id.
        /// </summary>
        List<MemberInfo> leftPerson = new List<MemberInfo>();//可选左侧表
        /// <summary>
        /// Selected candidates, kept in step with listBoxRight item for item; btnOK_Click sends
        /// exactly these ids.
        /// </summary>
        List<MemberInfo> rightPerson = new List<MemberInfo>();//已选右侧表
        /// <summary>
        /// Email of the last user found by a search; SendInviteByEmail falls back to it when it is
        /// given an empty email.
        /// </summary>
        string searchedEmail = "";

        public string showTip = "0";
        /// <summary>
        /// The designer sets listBoxRight to OwnerDrawFixed, so without the DrawItem handler hooked
        /// here the list would paint no text.
        /// </summary>
        public FrmSendInvite()
        {
            InitializeComponent();

            FormFontSet.SetFont(this.Controls);

            this.Load += SendInvite_Load;
            listBoxRight.DrawItem += ListBoxRight_DrawItem;
        }

        #region 自定义listbox皮肤

        /// <summary>
        /// Paints each item's MemberInfo.name in the 25-pixel row. An index of -1 can arrive when
        /// the list has no items and is skipped, items that are not MemberInfo are left blank, and
        /// only text is drawn here: no background or focus rectangle.
        /// </summary>
        private void ListBoxRight_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index > -1)
            {
                StringFormat _Sf = new StringFormat();
                _Sf.LineAlignment = StringAlignment.Center;
                Font normal = new Font("微软雅黑", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
                Brush brush = new SolidBrush(Color.FromArgb(90, 99, 120));

                MemberInfo member = listBoxRight.Items[e.Index] as MemberInfo;
                if (member != null)
                {
                    // The text box starts 10 pixels from the left and is 10 pixels narrower, so in
                    // a 198-pixel-wide item the name runs from x 10 to 198, centred vertically by
                    // the StringFormat.
                    RectangleF rectangle = new RectangleF(10, e.Bounds.Location.Y, e.Bounds.Width - 10, e.Bounds.Height);
                    e.Graphics.DrawString(member.name, normal, brush, rectangle, _Sf);
                }
            }
        }
        #endregion


        private void SendInvite_Load(object sender, EventArgs e)
        {
            txtSearch.AutoSize = false;
            txtSearch.Height = 25;
            label_error.Text = "";

            // Columns are created by CommonClass.SetGridView instead; the handlers below read
            // cells by position (0 user_id, 1 checkbox, 3 img), which matches the DataTable column
            // order built in GetProjectPerson.
            this.dataGridViewLeft.AutoGenerateColumns = false;//不加这句dataGridViewLeft.CurrentRow.Cells[0]始终为第0行
            // Returns at once; the grid fills later, when the background task posts its result.
            GetProjectPerson();

            // Placed at about the same spot as btnSendEmail (93,172), so the two can take each
            // other's place in the panel.
            btn.Location = new Point(93, 176);
            btn.ForeColor = Color.White;
            btn.BackColor = Color.FromArgb(196, 196, 196);
            btn.FlatAppearance.BorderSize = 0;
            btn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btn.Font = new Font("微软雅黑", 12f, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(134)));
            btn.Text = "发送邀请";
            btn.Size = new Size(76, 24);

            btn.Visible = false;
            // Kept disabled and given no Click handler, so it only shows that no invite can be
            // sent.
            RenderHelper.SetControlEnabled(btn, false);
            panelUserInfo.Controls.Add(btn);
        }

        #region 获取项目人员和可邀请人员
        /// <summary>
        /// Runs on a thread-pool task and makes one server call that returns both the project
        /// item's members and the project's members. The grid stays empty if the status is not 200,
        /// either list is empty, or everyone is already a member; exceptions are logged and the
        /// form stays open.
        /// </summary>
        private void GetProjectPerson()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string[,] ProMParams = new string[,]
                    {
                        {"pi_id",pi_id},
                        {"proj_id",proj_id}
                    };
                    string promJsonResult = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.getProMberAndGetPiAllMber, ProMParams);
                    string promResult = ToolUtils.getJson(promJsonResult, ConstOperation.KeyOfStatus);
                    if (promResult.Equals(ServerResultStatus.S200))
                    {
                        string promData = ToolUtils.getJson(promJsonResult, ConstOperation.KeyOfDatas);
                        string pi_memberList = ToolUtils.getJson(promData, "pi_memberList");
                        string proj_memberList = ToolUtils.getJson(promData, "proj_memberList");
                        if (!string.IsNullOrEmpty(pi_memberList))
                        {
                            List<MemberInfo> piMemberInfoList = JsonConvert.DeserializeObject<List<MemberInfo>>(pi_memberList);//项目可查看人员
                            if (!string.IsNullOrEmpty(proj_memberList))
                            {
                                projects = JsonConvert.DeserializeObject<List<MemberInfo>>(proj_memberList);//当前项目内成员
                                // Except also removes duplicate ids; for example, item members [a,
                                // b, c] and project members [b] give [a, c].
                                List<string> ExceptList = piMemberInfoList.Select(p => p.user_id).ToList().Except(projects.Select(p => p.user_id).ToList()).ToList();//项目可查看人员中排除当前项目内成员
                                if (ExceptList != null && ExceptList.Count > 0)
                                {
                                    // Filtering the original list, not the id list, keeps the full
                                    // MemberInfo objects in the order the server returned them.
                                    var selectRightPerson = piMemberInfoList.Where(p => ExceptList.Contains(p.user_id));
                                    if (selectRightPerson != null && selectRightPerson.Count() > 0)
                                    {
                                        leftPerson = selectRightPerson.ToList();//可选
                                        System.Data.DataTable dataTable = new System.Data.DataTable();
                                        dataTable.Columns.Add("user_id", typeof(string));
                                        dataTable.Columns.Add("checkbox", typeof(bool));
                                        dataTable.Columns.Add("name", typeof(string));
                                        dataTable.Columns.Add("img", typeof(Bitmap));
                                        dataTable.Columns.Add("pi_id", typeof(string));

                                        foreach (MemberInfo m in leftPerson)
                                        {
                                            DataRow row = dataTable.NewRow();
                                            row[0] = m.user_id;
                                            row[1] = false;
                                            row[2] = m.name;

                                            // Starts empty; the mouse-move handler puts a hover
                                            // icon in this cell and mouse-leave clears it again.
                                            row[3] = null;
                                            row[4] = pi_id;

                                            dataTable.Rows.Add(row);
                                        }
                                        // The rows are built on the worker thread, but the grid
                                        // may only be changed on the UI thread, so binding is
                                        // posted through BeginInvoke.
                                        this.BeginInvoke(new Action(() =>
                                        {
                                            this.dataGridViewLeft.DataSource = dataTable;
                                            CommonClass.SetGridView(dataGridViewLeft, dataTable);
                                        }));
                                        
                                    }

                                }
                            }
                        }
                    }

                }

                catch (Exception ex)
                {
                    logger.Error(ex);
                }

            });
        }
        #endregion

        /// <summary>
        /// 输入邮箱并点击搜索按钮
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            // The empty check uses the trimmed text, so input made only of spaces counts as empty.
            if (string.IsNullOrEmpty(txtSearch.Text.Trim()))
            {
                label_error.Text = "请输入用户名";
                panelUserInfo.Visible = false;
            }

            else if (!RegexHelper.IsEmail(txtSearch.Text))
            {
                label_error.Text = "email地址格式错误，请重新输入";
                panelUserInfo.Visible = false;
            }
            else
            {
                label_error.Text = "";
                labelError.Text = "";
                // Both error labels are cleared before the query; QueryUserByEmail then makes its
                // server call synchronously on the UI thread.
                QueryUserByEmail(txtSearch.Text.Trim());
            }
        }
        
        /// <summary>
        /// 邮箱查找user
        /// </summary>
        public void QueryUserByEmail(string queryEmail)
        {
            // Asks the server for a user by email and rebuilds panelUserInfo according to the
            // result. A code of "true" (compared after ToLower) shows the user; a status of 301
            // shows the server's message; any other response is treated as "user not found" and
            // offers a registration email. Exceptions are logged.
            string[,] param = new string[,] 
            {
                {"email",queryEmail}
            };
            string jsonResult = ServerOperation.doingMethod("UserModel", "getUserInfoByEmail", param);
            string status = ToolUtils.getJson(jsonResult, ConstOperation.KeyOfStatus);
            string code = ToolUtils.getJson(jsonResult, ConstOperation.KeyOfCode);
            try
            {
                if (code.ToLower() == "true")
                {
                    // The whole response is deserialized into User_info, so the user's fields are
                    // read from the top level of the response.
                    User_info userInfo = JsonConvert.DeserializeObject<User_info>(jsonResult);
                    if (userInfo != null)
                    {
                        string user_img = Global.initUserProjItemImage(userInfo.User_img);
                        // userId and searchedEmail stored here are what a later click on the
                        // invite button sends.
                        userId = userInfo.User_id;
                        searchedEmail = queryEmail;
                        picboxUserImg.Image = CommonClass.GetUserImg(user_img, userInfo.Sex);
                        lblName.Text = CommonClass.GetSubstring(userInfo.Name, 10);
                        lblEmail.Text = CommonClass.GetEmail(userInfo.Email);
                        lblCompany.Text = CommonClass.GetSubstring(userInfo.Company, 30);
                        if (userInfo.Sex == "1") lblsex.Text = "男"; else lblsex.Text = "女";
                        // A user already in the project gets the status text "1" = joined,
                        // anything else = inviting, and the grey button takes the place of the
                        // invite button, so no second invite can be sent.
                        var curMember = projects.Where(p => p.user_id == userInfo.User_id).SingleOrDefault();

                        if (curMember != null)
                        {
                            lblStatus.Text = (curMember.status == "1") ? "已加入" : "邀请中";
                            btnSendEmail.Visible = false;
                            btn.Visible = true;
                        }
                        else
                        {
                            btn.Visible = false;
                            lblStatus.Text = "";
                            btnSendEmail.Visible = true;
                        }
                        lblName.Visible = true;
                        lblEmail.Visible = true;
                        lblsex.Visible = true;
                        lblCompany.Visible = true;
                        lblDisPlay.Visible = true;
                        lblAccount.Visible = true;
                        lblStatus.Visible = true;
                        lblCom.Visible = true;
                        picboxUserImg.Visible = true;
                        // The Tag holds the enum name; btnSendEmail_Click turns it back with
                        // Enum.Parse, so the string and the SendType name must match.
                        btnSendEmail.ButtonText = "发送邀请";
                        btnSendEmail.Tag = SendType.SendInvite.ToString();
                        // Removes the "not found" prompt left by an earlier search; removing a
                        // control that is not in the collection does nothing.
                        panelUserInfo.Controls.Remove(lbl1);
                        panelUserInfo.Controls.Remove(lbl2);
                        panelUserInfo.Controls.Remove(picboxImg);

                        panelUserInfo.BringToFront();
                        panelUserInfo.Visible = true;
                        // The image must already be assigned when it is drawn as a circle.
                        ImageHelper.DrawCircleImg(picboxUserImg);
                    }
                }
                else if (ServerResultStatus.S301.Equals(status))
                {
                    string msg = ToolUtils.getJson(jsonResult, ConstOperation.KeyOfMsg);
                    // BeginInvoke posts the alert to the message queue, so it shows after this
                    // handler has returned.
                    this.BeginInvoke(new Action(() =>
                    {
                        ExAlert.GetInstance().ShowAlert(msg, this);
                    }));
                }
                else
                {
                    // Reached for every response that is neither code "true" nor status 301, so a
                    // failed request also shows the registration-email prompt.
                    picboxImg.Image = Resources.avator_default;
                    picboxImg.Size = new Size(60, 60);
                    picboxImg.Location = new Point(15, 15);
                    // AutoSize resizes the picture box to the image, overriding the 60x60 size set
                    // just above.
                    picboxImg.SizeMode = PictureBoxSizeMode.AutoSize;
                    btn.Visible = false;
                    btnSendEmail.Visible = true;
                    lblName.Visible = false;
                    lblEmail.Visible = false;
                    lblsex.Visible = false;
                    lblCompany.Visible = false;
                    lblDisPlay.Visible = false;
                    lblAccount.Visible = false;
                    lblStatus.Visible = false;
                    lblCom.Visible = false;
                    picboxUserImg.Visible = false;
                    btnSendEmail.ButtonText = "发送邮件";
                    btnSendEmail.Tag = SendType.SendEmail.ToString();
                    labelError.Text = "";
                    lbl1.AutoSize = false;
                    lbl1.Size = new Size(180, 30);
                    lbl1.Text = "未查找到该用户，是否向其发送";
                    lbl1.Location = new Point(86, 18);
                    panelUserInfo.Controls.Add(lbl1);
                    lbl2.Text = "注册邮件？";
                    lbl2.Location = new Point(86, 48);
                    panelUserInfo.Controls.Add(lbl2);
                    panelUserInfo.Controls.Add(picboxImg);
                    panelUserInfo.BringToFront();
                    panelUserInfo.Visible = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// 添加事件
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Joins the ids with commas and no trailing comma; selected ids u1, u2, u3 give
                // "u1,u2,u3". With nothing selected the string stays empty and the dialog stays
                // open.
                string userid = "";
                for (int i = 0; i < rightPerson.Count; i++)
                {
                    if (i == rightPerson.Count - 1)
                    {
                        userid += rightPerson[i].user_id;
                    }
                    else
                    {
                        userid = userid + rightPerson[i].user_id + ",";
                    }
                }
                if (string.IsNullOrEmpty(userid))
                {
                    return;
                }

                FrmMain F = FrmMain.GetInstance();
                User_info u = Cache.getUser(F.main_userId);
                Project_info p = Cache.getProject(pi_id, proj_id);

                // The message text is built from the cached current user's name and the cached
                // project's name.
                string content = u.Name + "邀请你加入" + p.proj_name + "项目";
                string[,] par = new string[,] 
                {
                    {"pi_id",pi_id},
                    {"proj_id",proj_id},
                    {"user_ids",userid},   
                    {"content",content},
                    {"send_id",F.main_userId},
                    {"type","inv_jion"},
                    {"is_pub","0"},
                    {"file_name",""},
                    {"opera_id",proj_id}
                };
                string invResult = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.addProjMembersAndSendMsg, par);
                string status = ToolUtils.getJson(invResult, ConstOperation.KeyOfStatus);
                string msg = ToolUtils.getJson(invResult, ConstOperation.KeyOfMsg);

                //提示“项目或项目成员不存在”
                if (!ServerResultStatus.S200.Equals(status))
                {
                    if (!string.IsNullOrEmpty(msg)) ExAlert.GetInstance().ShowAlert(msg, this);
                    return;
                }

                // Owner is whatever form showed this dialog; only when it is a FrmProjectMember is
                // its member list reloaded.
                FrmProjectMember frmPrM = Owner as FrmProjectMember;
                if (frmPrM != null) frmPrM.getProjMemberList();

                Close();

            }
            catch (Exception ex)
            {
                logger.Error("从项目组成员表中邀请多个项目成员异常：" + ex);
                logger.Error("从项目组成员表中邀请多个项目成员异常：" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Closes without sending; selections and search results are discarded.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the same validation and search as the button; passing nulls works because
            // btnSearch_Click never reads its arguments.
            if (e.KeyCode == Keys.Return)
            {
                btnSearch_Click(null, null);
            }
        }

        /// <summary>
        /// Hooked only to panelUserInfo, so releasing the mouse on the panel's own surface (not on
        /// its child controls) hides it.
        /// </summary>
        private void Panel_MouseUp(object sender, MouseEventArgs e)
        {
            ExPanel panel = sender as ExPanel;
            if (panel != null)
            {
                panelUserInfo.Visible = false;
            }
        }

        private void btnSendEmail_Click(object sender, EventArgs e)
        {
            // This local btn hides the field of the same name; it is the clicked button, whose Tag
            // QueryUserByEmail set.
            ExImageButton btn = sender as ExImageButton;
            try
            {
                // A null Tag does nothing; the Tag is set by each search that shows the panel.
                if (btn.Tag != null)
                {
                    SendType sendType = (SendType)Enum.Parse(typeof(SendType), btn.Tag.ToString());
                    switch (sendType)
                    {

                        case SendType.SendEmail:
                            SendEmail();                            
                            break;
                        case SendType.SendInvite:
                            // An empty email makes SendInviteByEmail use the last searched email.
                            // Passing this dialog turns on its status handling.
                            SendInviteByEmail("",this);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        #region 发送邮件
        /// <summary>
        /// Sends a registration email to the current text of the search box, trimmed, so text
        /// edited after the search is what gets used. Status 200 alerts and refreshes the main
        /// window, 201 with MEMBERFULL opens FrmScale modally, 301 shows the server message, and
        /// any other status does nothing visible.
        /// </summary>
        private void SendEmail()
        {
            try
            {
                string[,] param = new string[,]{
                    {"pi_id",pi_id},
                    {"proj_id",proj_id},
                    {"email",txtSearch.Text.Trim()}
                };
                string jsonResult = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.sendEmail, param);
                string status = ToolUtils.getJson(jsonResult, ConstOperation.KeyOfStatus);

                if (status.Equals(ServerResultStatus.S200))
                {
                    ExAlert.GetInstance().ShowAlert("发送成功", this);
                    ProjItemParameters.PersonalDB = this.PersonalDB;



                    FrmMain frmMain = FrmMain.GetInstance();
                    frmMain.addProjItem();
                    frmMain.piFocus(pi_id);
                }
                else if (status.Equals(ServerResultStatus.S201))
                {
                    string ext = ToolUtils.getJson(jsonResult, ConstOperation.KeyOfExtend);
                    if (ext.Equals(ProjectParameter.MEMBERFULL))
                    {
                        FrmScale frs = new FrmScale(UsedStatus.Staff, pi_id);
                        frs.ShowDialog();
                    }


                }
                else if (status.Equals(ServerResultStatus.S301))
                {
                    string msg = ToolUtils.getJson(jsonResult, ConstOperation.KeyOfMsg);
                    ExAlert.GetInstance().ShowAlert(msg, this);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        #endregion

        #region 发送邀请
        /// <summary>
        /// Sends a project invite for one email and returns the raw server response, or "" if an
        /// exception was logged. Only when form is this dialog are the results shown: inline error,
        /// FrmScale, alerts, and refreshing the owner and main window. Any other caller gets just
        /// the response string and must check it itself.
        /// </summary>
        public string SendInviteByEmail(string email,Form form)
        {
            try
            {
                if (email.Equals(""))
                {
                    email = searchedEmail;
                }

                FrmMain F = FrmMain.GetInstance();
                User_info u = Cache.getUser(F.main_userId);
                Project_info p = Cache.getProject(pi_id, proj_id);

                string content = u.Name + "邀请你加入" + p.proj_name + "项目";

                //是否是服务器上的staff
                string is_server = "false";
                StaffInfo staff = Cache.getStaffInfoByUserName(email);
                // is_server becomes "true" when the cache holds staff info for this email, and is
                // sent as a string.
                if (staff != null) is_server = "true";


                string[,] param = new string[,]
                {
                    {"is_server",is_server},    
                    {"email",email},                   
                    {"pi_id",pi_id},                   
                    {"proj_id",proj_id},
                    {"user_id",userId},
                    {"status",ProjItemParameters.INVITE},
                    {"content",content},
                    {"send_id",F.main_userId},
                    {"type","inv_jion"},
                    {"is_pub","0"},
                    {"file_name",""},
                    {"opera_id",proj_id}
                };
                string invResult = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.projInvMember, param);

                if (form.Equals(this))
                {
                    string status = ToolUtils.getJson(invResult, ConstOperation.KeyOfStatus);
                    // A 201 whose extend value matches none of the three cases, or any status
                    // other than 201, 301 or 200, falls through and just returns the response.
                    if (status.Equals(ServerResultStatus.S201))
                    {
                        string ext = ToolUtils.getJson(invResult, ConstOperation.KeyOfExtend);
                        if (ext.Equals(ProjectParameter.EXISTINPR) || ext.Equals(ProjectParameter.HASINVITE))
                        {
                            // Both "already in project" and "already invited" show the same inline
                            // message under the user card.
                            labelError.Text = "该成员已在项目中";
                            return invResult;
                        }
                        else if (ext.Equals(ProjectParameter.MEMBERFULL))
                        {
                            FrmScale frs = new FrmScale(UsedStatus.Staff, pi_id);
                            frs.ShowDialog();
                            return invResult;
                        }
                        else if (ext.Equals(ProjectParameter.PRNOTEXIST))
                        {
                            ExAlert.GetInstance().ShowAlert("项目不存在或已被删除", this);
                            return invResult;
                        }
                    }
                    if (status.Equals(ServerResultStatus.S301))
                    {
                        string msg = ToolUtils.getJson(invResult, ConstOperation.KeyOfMsg);
                        ExAlert.GetInstance().ShowAlert(msg, this);
                        return invResult;
                    }
                    if (status.Equals(ServerResultStatus.S200))
                    {
                        // On success the owner's member list and the main window are refreshed
                        // before the panel is hidden; the left grid is not rebuilt.
                        FrmProjectMember frmPrM = this.Owner as FrmProjectMember;
                        if (frmPrM != null) frmPrM.getProjMemberList();
                        FrmMain frmMain = FrmMain.GetInstance();
                        frmMain.addProjItem();
                        frmMain.piFocus(pi_id);

                        ExAlert.GetInstance().ShowAlert("发送成功", this);
                        panelUserInfo.Visible = false;
                    }
                }
                return invResult;
            }
            catch (Exception ex)
            {
                logger.Error("项目成员邀请时，根据邮件发送邀请异常" + ex);
                logger.Error("项目成员邀请时，根据邮件发送邀请异常" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 邀请其他人添加datagridview事件

        /// <summary>
        /// 鼠标移开(恢复原来状态)
        /// </summary>
        private void dataGridViewLeft_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            // Only the hovered row is reset; for the header row (index -1) just the error label is
            // cleared.
            label_error.Text = "";

            //鼠标移动背景色
            if (e.RowIndex > -1)
            {
                dataGridViewLeft.Rows[e.RowIndex].DefaultCellStyle.BackColor = System.Drawing.Color.White;
                this.Cursor = Cursors.Arrow;
                // Clearing the image cell means the hover icon appears only on the row under the
                // mouse.
                dataGridViewLeft.Rows[e.RowIndex].Cells[3].Value = null;
                panel_usercard.Visible = false;
            }
        }

        /// <summary>
        /// //鼠标移过datagridview，显示名片
        /// </summary>
        private void dataGridViewLeft_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Every data row under the mouse is highlighted and shows the normal icon; only over
            // the image column (index 3) does the cursor change and the user card appear.
            label_error.Text = "";
            //鼠标移动背景色

            if (e.RowIndex > -1)
            {
                dataGridViewLeft.Rows[e.RowIndex].DefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(239, 242, 244);
                // Column 0 holds user_id in the bound DataTable.
                string userid = dataGridViewLeft.Rows[e.RowIndex].Cells[0].Value.ToString();
                dataGridViewLeft.Rows[e.RowIndex].Cells[3].Value = Resources.person_Normal;//鼠标悬浮图片
                if (e.ColumnIndex == 3)
                {
                    this.Cursor = Cursors.Hand;
                    dataGridViewLeft.Rows[e.RowIndex].Cells[3].Value = Resources.person_Press;
                    Rectangle r = dataGridViewLeft.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                    if (!string.IsNullOrEmpty(userid))
                    {
                        // Grid and card share a parent panel, so both coordinates use its space:
                        // with the grid at (32,143) and 206 wide, X is 32+206-15 = 223; Y is the
                        // cell top within the grid, plus the grid's top, plus the mouse's Y inside
                        // the cell.
                        int panel_usercardX = dataGridViewLeft.Location.X + dataGridViewLeft.Width - 15;
                        int panel_usercardY = r.Top + dataGridViewLeft.Location.Y + e.Y;

                        int differHeight = panel_usercardY + panel_usercard.Height;
                        int differHeight1 = this.Height - dataGridViewLeft.Location.X;
                         if (differHeight > differHeight1)
                         {
                             // When the card would pass the limit it moves up by its own height
                             // (182): Y 300 becomes 118; if that result is below 14, 14 is added
                             // to it, so a result of 5 becomes 19.
                             int val = panel_usercardY - panel_usercard.Height;
                             if (val < 14)
                             {
                                 panel_usercardY = val + 14;
                             }
                             else { panel_usercardY = val; }
                         }
                        panel_usercard.Location = new System.Drawing.Point(panel_usercardX, panel_usercardY);

                        // Rows come from leftPerson, so the hovered user_id is looked up there to
                        // fill the card.
                        var curMember = leftPerson.Where(p => p.user_id == userid).SingleOrDefault();

                        label_cardname.Text = curMember.name;
                        if (curMember.sex == "1") label_cardsexval.Text = "男"; else label_cardsexval.Text = "女";
                        label_cardnameval.Text = curMember.email;
                        label_cardcompanyval.Text = curMember.company;
                        string userimg = Global.initUserProjItemImage(curMember.user_img);
                        pb_cardimg.Image = CommonClass.GetUserImg(userimg, curMember.sex);
                        panel_usercard.BringToFront();
                        panel_usercard.Visible = true;
                    }
                }

            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void chkAllChecked_Click(object sender, EventArgs e)
        {
            // When Click fires, the box has already toggled, so chk.Checked is the new state.
            label_error.Text = "";
            panelUserInfo.Visible = false;

            CheckBox chk = sender as CheckBox;
            if (chk.Checked)
            {
                foreach (DataGridViewRow row in dataGridViewLeft.Rows)
                {
                    row.Cells[1].Value = "True";
                    row.Cells[1].Selected = true;
                }
                // rightPerson and the list box are rebuilt from leftPerson in grid order, not
                // added to, so no entry is doubled; with 3 candidates the label reads "已添加3人".
                rightPerson.Clear();
                listBoxRight.Items.Clear();
                foreach (MemberInfo i in leftPerson)
                {
                    listBoxRight.Items.Add(i);
                    rightPerson.Add(i);
                }
                lblRightPerson.Text = "已添加" + rightPerson.Count.ToString() + "人";
            }
            else
            {
                foreach (DataGridViewRow row in dataGridViewLeft.Rows)
                {
                    row.Cells[1].Value = "False";
                    row.Cells[1].Selected = false;
                }
                rightPerson.Clear();
                listBoxRight.Items.Clear();
                lblRightPerson.Text = "已添加" + rightPerson.Count.ToString() + "人";
            }
        }

        /// <summary>
        /// 单击选中行
        /// </summary>
        private void dataGridViewLeft_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Clicking any cell of a row, the image column included, toggles its selection; the
            // header row (index -1) only clears the labels.
            label_error.Text = "";
            panelUserInfo.Visible = false;

            if (e.RowIndex < 0) return;
            string userId = dataGridViewLeft.Rows[e.RowIndex].Cells[0].Value.ToString();
            MemberInfo SelectPerson = leftPerson.Where(p => p.user_id == userId).SingleOrDefault();
            // EditedFormattedValue is compared as text, so it covers a checkbox value in edit as
            // well as a committed one.
            if (dataGridViewLeft.Rows[e.RowIndex].Cells[1].EditedFormattedValue.ToString() == "True")
            {
                dataGridViewLeft.Rows[e.RowIndex].Cells[1].Value = "False";
                // Contains and Remove rely on MemberInfo equality; the same objects from
                // leftPerson are stored here, so the lookups match.
                if (rightPerson.Contains(SelectPerson))
                {
                    rightPerson.Remove(SelectPerson);
                    listBoxRight.Items.Remove(SelectPerson);
                    lblRightPerson.Text = "已添加" + rightPerson.Count.ToString() + "人";
                }

            }
            else
            {
                dataGridViewLeft.Rows[e.RowIndex].Cells[1].Value = "True";
                if (!rightPerson.Contains(SelectPerson))
                {
                    rightPerson.Add(SelectPerson);
                    listBoxRight.Items.Add(SelectPerson);
                    lblRightPerson.Text = "已添加" + rightPerson.Count.ToString() + "人";
                }


            }
            // Setting Checked from code does not raise Click, so these lines only sync the box: it
            // unticks when nothing is selected and ticks when, for example, all 3 of 3 candidates
            // are selected.
            if (rightPerson.Count == 0)
            {
                chkAllChecked.Checked = false;
            }
            if (rightPerson.Count == leftPerson.Count)
            {
                chkAllChecked.Checked = true;
            }
        }
        #endregion
    }



}
