/*
 * Manages the members of one project: it loads the member list from the server into a grid, lets
 * permitted users change a member's role or remove a member, shows a hover card with member
 * details, and invites users looked up by email or mobile number. Load checks whether the current
 * user manages the project item, then getProjMemberList fetches on a worker thread and binds the
 * grid through BeginInvoke. The fields list, roles, projMenberId, userRolePerm and isPICreater are
 * filled by that fetch and then read by the click, hover and role-change handlers. The bottom
 * button's text acts as a mode switch: getUserByEmail sets it, ShowFirst resets it, and
 * btn_makesure_Click dispatches on it. Callers must set userId, pi_id, proj_id and PersonalDB
 * before the form loads.
 */
using Newtonsoft.Json;
using TorreLor.Client.Common;
using TorreLor.Client.model.fileperms;
using TorreLor.Client.model.project;
using TorreLor.Client.model.projectitem;
using TorreLor.Client.Module.project;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Model;
using TorreLor.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TorreLor.Client.Forms
{
    public partial class FrmProjectMember : FrmBaseFormEx
    {


        /// <summary>
        /// Logger named after the declaring type, found through reflection on the running static
        /// initializer.
        /// </summary>
        private static readonly ILogger logger
        = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());
        /// <summary>
        /// Set by the caller before showing the form. pi_id and proj_id are sent with every server
        /// request and used as keys for local lookups, and userId is compared with row user ids in
        /// the permission checks.
        /// </summary>
        public string userId { get; set; }
        public string pi_id { get; set; }
        public string proj_id { get; set; }
        public DbBase CommonDB { get; set; }
        /// <summary>
        /// Local database that delPjMember uses to read a member's stored status and to delete the
        /// member's row after the server confirms.
        /// </summary>
        public DbBase PersonalDB { get; set; }

        /// <summary>
        /// Wraps the inviteUserID field declared further down. getUserByEmail fills it and
        /// SendInviteByEmail sends it as the invitee's user_id.
        /// </summary>
        public string InviteUserID
        {
            get { return inviteUserID; }
            set { inviteUserID = value; }
        }
        /// <summary>
        /// True when at least one listed member has a staff record in Cache. It shows the yellow
        /// tips bar and shifts the hover card down by that bar's height.
        /// </summary>
        bool serverFlag = false;
        /// <summary>
        /// Scale factor for icons, row height and cursors. It stays 1 unless
        /// FrmProjectMember_SizeChanged sees an AutoScaleFactor width above 1.
        /// </summary>
        private double factorWidth = 1;
        /// <summary>
        /// Line colour used by both border painters, so the grid and the tips bar appear as one
        /// frame.
        /// </summary>
        Color color = Color.FromArgb(228, 228, 228);
        /// <summary>
        /// Full member records from the last fetch. The hover card looks members up here by
        /// user_id, because the grid table holds only a few fields.
        /// </summary>
        List<MemberInfo> list = new List<MemberInfo>();
        /// <summary>
        /// Roles from the last fetch. They are matched by role_name to find the current user's
        /// perm_type and are handed to the grid setup.
        /// </summary>
        List<Role_info> roles = new List<Role_info>();
        /// <summary>
        /// The role combo box currently editing; set when editing starts and again in the selection
        /// handler.
        /// </summary>
        ComboBox combox = new ComboBox();
        /// <summary>
        /// Role text shown when editing started, so that picking the same role makes no server
        /// call.
        /// </summary>
        string selectRole = string.Empty;
        /// <summary>
        /// True when FilePermsManage reports the current user as manager of the project item. This
        /// grants edit and delete rights on other rows.
        /// </summary>
        bool isPICreater = false;
        /// <summary>
        /// user_id from the server's projInfoMap. That row is labelled as project administrator and
        /// can never be edited or removed, and this user may manage everyone else.
        /// </summary>
        public string projMenberId = "";
        /// <summary>
        /// perm_type of the current user's role. The code searches it for the text
        /// 'prmember':'true' to decide whether member management is allowed.
        /// </summary>
        public string userRolePerm = "";
        public string userRoleName = "";


        /// <summary>
        /// The 2500 ms timer ends the click lock taken by btnSearch_Click. Load is wired here so
        /// that the member fetch runs once the caller has set the properties.
        /// </summary>
        public FrmProjectMember()
        {
            InitializeComponent();
            _timer.Interval = 2500;
            _timer.Tick += _timer_Tick;
            Load += ProjectMember_Load;

        }
        #region 防止重复点击
        /// <summary>
        /// Set when a search starts and cleared by the timer, so searches from the button or the
        /// Enter key are ignored for 2.5 seconds after each accepted one.
        /// </summary>
        private bool _isRunning = false;
        System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// One-shot: the timer stops itself so the lock lasts one interval per search.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            _timer.Stop();
            _isRunning = false;
        }
        #endregion


        /// <summary>
        /// Styling errors are swallowed so that the permission check and the member fetch below
        /// still run.
        /// </summary>
        private void ProjectMember_Load(object sender, EventArgs e)
        {
            try
            {

                CursorHelper.CursorNew(btnSearch, Cursors.Hand, factorWidth);
                dgv_memberlist.AutoGenerateColumns = false;
                //设置表格样式
                CommonClass.SetDataGridViewStyle(dgv_memberlist);


                // An empty DataError handler keeps the DataGridView from showing its default error
                // dialog when a cell value does not fit its column.
                dgv_memberlist.DataError +=
                    delegate (object sender2, DataGridViewDataErrorEventArgs e2)
                    {

                    };

            }
            catch (Exception)
            {
            }

            FilePermsManage manage = new FilePermsManage();
            // Runs on the UI thread before the fetch starts, so isPICreater is already set when
            // rows and their icons are built.
            isPICreater = manage.IsPIManager(pi_id, userId);
            getProjMemberList();
        }
        /// <summary>
        /// Fetches roles, the project's administrator id and the member list in one request, builds
        /// a DataTable on a worker thread, then binds it on the UI thread. It is called again after
        /// deletes, inner invites, successful email invites and Cancel to refresh the grid.
        /// </summary>
        public void getProjMemberList()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {

                    string[,] param = { { "pi_id", pi_id }, { "proj_id", proj_id } };
                    string result = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.getRoleAndPjMbIdAndAllPjMbList, param);//根据模块,方法,参数  返回JSON字符串
                    string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                    // Only 200 (build the grid) and 301 (show the server's message) are handled.
                    // Any other status leaves the grid as it was.
                    if (status.Equals(ServerResultStatus.S200))
                    {

                        string datas = ToolUtils.getJson(result, "datas");//数据信息
                        string roles_ = ToolUtils.getJson(datas, "roleList");
                        if (!string.IsNullOrEmpty(roles_))
                        {
                            if (!string.IsNullOrEmpty(roles_))
                            {
                                roles = JsonConvert.DeserializeObject<List<Role_info>>(roles_);
                            }
                        }

                        string projInfoMap = ToolUtils.getJson(datas, "projInfoMap");//数据信息
                        // projMenberId is refreshed on every fetch. The permission checks compare
                        // against it, so it must be set before the rows are built below.
                        projMenberId = ToolUtils.getJson(projInfoMap, "user_id");
                        string pjMbList_ = ToolUtils.getJson(datas, "projMemberList");//数据信息  部门成员
                        // An empty member list returns here, so the grid keeps its previous rows
                        // and the tips bar keeps its previous visibility.
                        if (string.IsNullOrEmpty(pjMbList_)) return;
                        if (!string.IsNullOrEmpty(pjMbList_))
                        {
                            list = JsonConvert.DeserializeObject<List<MemberInfo>>(pjMbList_);
                            var array = from p in list select new { user_id = p.user_id, name = p.name, role_name = p.role_name, status = p.status, sex = p.sex };

                            // The handlers read cells by position: 0 user id, 1
                            // administrator/staff icon, 2 sex icon, 3 name, 4 role, 5 status text,
                            // 6 edit icon, 7 delete icon, 8 kind flag. Changing this order breaks
                            // CellClick, CellMouseMove and the role handler.
                            DataTable dataTable = new DataTable();//数据表
                            dataTable.Columns.Add("user_id", typeof(string));
                            dataTable.Columns.Add("imgServer", typeof(Bitmap));
                            dataTable.Columns.Add("imgSex", typeof(Bitmap));
                            dataTable.Columns.Add("name", typeof(string));
                            dataTable.Columns.Add("role_name", typeof(string));
                            dataTable.Columns.Add("status", typeof(string));
                            dataTable.Columns.Add("imgEdit", typeof(Bitmap));
                            dataTable.Columns.Add("imgDelete", typeof(Bitmap));
                            dataTable.Columns.Add("flag", typeof(int));
                            bool isServer = false;
                            // Reset on each fetch so that a refresh without staff members hides
                            // the tips bar again.
                            serverFlag = false;
                            foreach (var item in array)
                            {
                                // Finds the current user's row using the main form's user id and
                                // copies that row's role permissions. If several roles share the
                                // name, the last match wins.
                                if (FrmMain.GetInstance().main_userId.Equals(item.user_id))
                                {
                                    userRoleName = item.role_name;
                                    foreach (var role in roles)
                                    {
                                        if (role.role_name.Equals(userRoleName))
                                        {
                                            userRolePerm = role.perm_type;
                                        }
                                    }
                                }
                            }
                            foreach (var que in array)
                            {
                                StaffInfo sys = Cache.getStaffInfoByUserId(que.user_id);
                                // A member counts as staff when Cache holds a StaffInfo for that
                                // user id.
                                isServer = (sys == null ? false : true);

                                DataRow dataRow = dataTable.NewRow();
                                dataRow[0] = que.user_id;
                                // Administrator rows get one icon and staff rows another. Other
                                // rows get null, which is passed to the resize helper.
                                dataRow[1] = CommonClass.KiResizeImage(que.user_id == projMenberId ? Properties.Resources.P_icon_1 : (isServer ? Properties.Resources.P_icon_2 : null), factorWidth);
                                // Sex code "2" selects the female icon; every other value,
                                // including an empty one, selects the male icon.
                                dataRow[2] = CommonClass.KiResizeImage((que.sex).Equals("2") ? Properties.Resources.woman20 : Properties.Resources.man20, factorWidth);
                                dataRow[3] = que.name;
                                dataRow[4] = que.user_id == projMenberId ? "项目管理员" : que.role_name;
                                // Status "0" is shown as 邀请中 (inviting) and any other value as 已加入
                                // (joined). Later code compares these texts, not the raw codes.
                                dataRow[5] = (que.status).Equals("0") ? "邀请中" : "已加入";
                                // The current user's own row and the administrator's row are never
                                // manageable. For other rows, management is allowed by the
                                // prmember permission, by being the project item manager, or by
                                // being the administrator. Example: administrator viewing a joined
                                // member gives true, so edit and delete icons appear.
                                bool flagForContorl = ((userId == que.user_id) || que.user_id == projMenberId) ?
                                 false : (userRolePerm.IndexOf("'prmember':'true'") > -1 || isPICreater)
                                 || ((userId != que.user_id) && (userId == projMenberId));
                                // The edit icon needs both the management right and joined status
                                // "1"; invited members have no role to edit here.
                                dataRow[6] = CommonClass.KiResizeImage(flagForContorl && que.status.Equals("1") ? Properties.Resources.edit_icon : null, factorWidth); //编辑
                                // The delete icon appears when the row is manageable or is still
                                // an invitation. This puts a delete icon on the administrator's
                                // row when it is status "0", because the OR ignores the false
                                // flag.
                                dataRow[7] = CommonClass.KiResizeImage(flagForContorl || que.status.Equals("0") ? Properties.Resources.close_btn_1 : null, factorWidth); //删除
                                // Kind flag for the icon tooltip in column 1: 1 administrator, 2
                                // staff, 0 other.
                                dataRow[8] = que.user_id == projMenberId ? 1 : (isServer ? 2 : 0);
                                dataTable.Rows.Add(dataRow);
                                if (isServer)
                                    serverFlag = true;
                            }

                            // All control changes are marshalled to the UI thread. The table built
                            // on the worker thread is then owned by the grid.
                            this.BeginInvoke(new Action(() =>
                            {
                                panelTips.Visible = serverFlag;
                                if (factorWidth != 1)
                                {
                                    // Scales row height from the default 30; for example a factor
                                    // of 1.25 gives 37.5, which Convert.ToInt32 rounds to 38.
                                    dgv_memberlist.RowTemplate.Height = Convert.ToInt32(30 * factorWidth);
                                }
                                dgv_memberlist.DataSource = dataTable;
                                CommonClass.SetGridViewEx(dgv_memberlist, dataTable, roles);
                                CommonClass.SetWidth(dgv_memberlist, factorWidth);
                                dgv_memberlist.ClearSelection();
                                // Unsubscribing before subscribing keeps repeated refreshes from
                                // stacking Paint handlers and drawing headers twice.
                                dgv_memberlist.Paint -= Dgv_memberlist_Paint;
                                dgv_memberlist.Paint += Dgv_memberlist_Paint;
                            }));

                        }

                    }
                    else if (status.Equals(ServerResultStatus.S301))
                    {
                        string msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                        this.BeginInvoke(new Action(() =>
                        {
                            ExAlert.GetInstance().ShowAlert(msg, this);
                        }));

                    }

                }
                catch (Exception ex)
                {
                    // Failures, including those from a malformed response, are only logged, so the
                    // grid silently keeps its old content.
                    logger.Error(ex);
                }
            });
        }

        /// <summary>
        /// Fires whenever a cell editor opens. For the role column's combo box it records the
        /// current role text and attaches the selection handler.
        /// </summary>
        private void dgv_memberlist_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            combox = e.Control as ComboBox;
            if (combox != null)
            {
                selectRole = combox.Text;
                combox.SelectedIndexChanged += new EventHandler(cb_SelectedIndexChanged);
            }
        }
        /// <summary>
        /// Runs when a role is picked in the combo box. It re-checks the rights on the selected
        /// row, sends the change, writes the new role into the cell on success, then closes
        /// editing.
        /// </summary>
        private void cb_SelectedIndexChanged(object sender, EventArgs e)//combobox选择事件
        {
            combox = sender as ComboBox;
            if (combox.SelectedItem != null)
            {
                Role_info role_ = combox.SelectedItem as Role_info;


                // With MultiSelect off and full-row selection on, SelectedRows[0] is the row being
                // edited.
                if (dgv_memberlist.SelectedRows.Count <= 0) return;
                string userId_ = dgv_memberlist.SelectedRows[0].Cells[0].Value.ToString();
                // Same management rule as the one used to show the edit icon, re-evaluated against
                // the selected row's user id.
                bool flagForContorl = ((userId == userId_) || userId_ == projMenberId) ?
                 false : ((userRolePerm.IndexOf("'prmember':'true'") > -1) || isPICreater)
                 || ((userId != userId_) && (userId == projMenberId));
                // Makes no server call when the same role is picked again or the user lacks the
                // right; the handler is still detached below.
                if (selectRole != role_.role_name && flagForContorl)
                {
                    // Status text (邀请中 or 已加入) that decides which parameters UpdateRole sends.
                    string proj_status = dgv_memberlist.SelectedRows[0].Cells[5].Value.ToString();
                    selectRole = role_.role_name;
                    if (UpdateRole(role_.role_id, userId_, role_.role_name, proj_status))
                    {
                        // The cell is updated only when the server confirms, so a failed call
                        // leaves the old role shown.
                        dgv_memberlist.SelectedRows[0].Cells[4].Value = role_.role_name;
                    }
                }

                // Detaches this handler, because EditingControlShowing attaches it again each time
                // an edit starts on the reused combo box.
                combox.SelectedIndexChanged -= new EventHandler(cb_SelectedIndexChanged);
                // Locks the role column again; CellClick unlocks one cell only for the duration of
                // an edit.
                dgv_memberlist.Columns[4].ReadOnly = true;
                // Moving focus to the form ends the grid's edit mode after the choice.
                this.Focus();//下拉框选择完成后光标给Form
            }
        }

        /// <summary>
        /// Sends a role change synchronously on the calling thread. It returns true only for status
        /// 200; a 301 shows the server message, other statuses show a generic failure, and
        /// exceptions are logged and give false.
        /// </summary>
        private bool UpdateRole(string role_id, string user_id, string roleName, string proj_status)//修改项目成员角色
        {
            bool flag = false;
            try
            {
                // Sender and recipient names come from Cache and are sent only for a joined
                // member.
                string mySender = Cache.getUser(userId).Name;
                string accpet_user_name = Cache.getUser(user_id).Name;

                string[,] param = null;
                Project_info project_ = Cache.getProject(pi_id, proj_id);
                string proj_name = project_.proj_name;


                // An invited member is updated with role and empty content only. A joined member
                // also gets project, role and user names. Any other status text leaves param null.
                if (proj_status == "邀请中")
                {
                    param = new string[,] { { "pi_id", pi_id }, { "proj_id", proj_id }, { "role_id", role_id } ,{ "user_id", user_id },  { "content", "" } };
                }
                else if (proj_status == "已加入")
                {
                    param = new string[,] { { "pi_id", pi_id }, { "proj_id", proj_id }, { "proj_name", proj_name }, { "role_id", role_id }, { "roleName", roleName }, { "user_id", user_id } ,{ "accept_id", user_id }, { "sendName", mySender }, { "accpetName", accpet_user_name } };
                }
                string result = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.updateProjMember, param);//根据模块,方法,参数  返回JSON字符串

                ///解析获取的模块方法的参数信息
                string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);//得到状态值
                if (ServerResultStatus.S200.Equals(status))
                {
                    flag = true;
                }
                else if (ServerResultStatus.S301.Equals(status))
                {
                    string msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                    this.BeginInvoke(new Action(() =>
                    {
                        ExAlert.GetInstance().ShowAlert(msg, this);
                    }));
                }
                else
                {
                    ExAlert.GetInstance().ShowAlert("修改成员角色失败，请稍后重试", this);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return flag;
        }

        /// <summary>
        /// Handles the edit and delete icon columns. The edit column opens the role drop-down; the
        /// delete column asks for confirmation, deletes, and refreshes the list.
        /// </summary>
        private void dgv_memberlist_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks have RowIndex -1 and are ignored.
            if (e.RowIndex < 0) return;
            var userid = dgv_memberlist.Rows[e.RowIndex].Cells[0].Value.ToString();
            var status = dgv_memberlist.Rows[e.RowIndex].Cells[5].Value.ToString();

            // && binds tighter than ||, so this reads: (other non-administrator row AND has
            // prmember or manager rights) OR (other row AND current user is administrator) OR the
            // row is an invitation.
            if ((userId != userid && userid != projMenberId)
             && (userRolePerm.IndexOf("'prmember':'true'") > -1 || isPICreater) || (userId != userid)
             && userId == projMenberId || status == "邀请中")
            {
                if (e.ColumnIndex == 6)
                {
                    // Returns when the edit cell's value converts to an empty string.
                    if (string.IsNullOrEmpty(dgv_memberlist.Rows[e.RowIndex].Cells[6].Value.ToString())) return;
                    // Unlocks and selects the role cell. With EditOnEnter set in the designer, the
                    // grid opens the combo box editor, which is then dropped open.
                    dgv_memberlist.Rows[e.RowIndex].Cells[4].ReadOnly = false;
                    dgv_memberlist.Rows[e.RowIndex].Cells[4].Selected = true;
                    DataGridViewComboBoxEditingControl comboBox = dgv_memberlist.EditingControl as DataGridViewComboBoxEditingControl;
                    if (comboBox != null)
                    {
                        comboBox.DroppedDown = true;
                    }

                }

                else if (e.ColumnIndex == 7)//删除
                {
                    // Maps the display text back to the project-item status constants. delPjMember
                    // prefers the locally stored status when one exists.
                    if (status == "邀请中")
                        status = ProjItemParameters.INVITE;
                    else
                        status = ProjItemParameters.NORMAL;
                    if (FrmAlert.ShowConfirm("是否确认将该成员删除？"))
                    {
                        // The list is refetched only when the deletion succeeded.
                        bool delFlag = delPjMember(userid, status, null);
                        if (delFlag)
                        {
                            getProjMemberList();
                        }
                    }
                }
            }
        }



        /// <summary>
        /// 获取PiId的创建者ID
        /// </summary>
        /// <returns></returns>
        public string getProjMemberId()
        {
            // Asks the server for the project's info and returns its user_id. It returns an empty
            // string when the status is not 200, when datas is empty, or on an exception.
            try
            {
                string result = "";
                // This local variable shadows the form's userId property within this method.
                string userId = "";
                string[,] param = { { "pi_id", pi_id }, { "proj_id", proj_id } };
                result = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.getProjectInfoByPjId, param);//根据模块,方法,参数  返回JSON字符串
                string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                string msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                if (status.Equals(ServerResultStatus.S200))
                {
                    string datas = ToolUtils.getJson(result, ConstOperation.KeyOfDatas);
                    if (!"".Equals(datas))
                    {
                        userId = ToolUtils.getJson(datas, "user_id");
                    }
                }
                else if (status.Equals(ServerResultStatus.S301))
                {
                    // For status 301 the alert is queued to the UI thread and an empty id is still
                    // returned.
                    this.BeginInvoke(new Action(() =>
                    {
                        ExAlert.GetInstance().ShowAlert(msg, this);
                    }));
                }

                return userId;
            }
            catch (Exception e)
            {
                logger.Error("获取项目的信息失败", e);
                return "";
            }
        }
        /// <summary>
        /// 删除项目成员
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="proj_status"></param>
        /// <param name="isTrue"></param>
        /// <returns></returns>
        public bool delPjMember(string memberId, string proj_status, string isTrue)
        {
            bool flag = false;
            try
            {
                // The locally stored status, when found, replaces the status the caller passed, so
                // local data decides between the invitation path and the member path.
                string sql = "select * from project_member where pi_id=@pi_id and proj_id=@proj_id and user_id=@user_id LIMIT 1";
                var projmember = PersonalDB.DbConnecttion.Query<Project_Member>(sql, new { pi_id = pi_id, proj_id = proj_id, user_id = memberId }).SingleOrDefault();
                if (projmember != null)
                {
                    proj_status = projmember.status;
                }
                string[,] param = null;
                string result = "";
                string proj_name = "";
                // Status "0" cancels a pending invitation; "1" removes a joined member. Any other
                // value sends nothing and returns false.
                if (proj_status == "0")
                {
                    // sendMsg noSend is passed along with the invitation-removal request.
                    param = new string[,] { { "pi_id", pi_id }, { "user_id", memberId }, { "proj_id", proj_id }, { "sendMsg", "noSend" } };
                    result = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.delInvSatuseProjMember, param);//根据模块,方法,参数  返回JSON字符串




                    ///解析获取的模块方法的参数信息
                    string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);//得到状态值
                    if (ServerResultStatus.S200.Equals(status))
                    {
                        string datas = ToolUtils.getJson(result, ConstOperation.KeyOfDatas);

                        string statusInfo = ToolUtils.getJson(datas, "removeProMemberStatus");
                        // Success needs status 200 and a removeProMemberStatus of removesuccessed,
                        // compared case-insensitively through ToLower.
                        if (statusInfo.ToLower().Equals("removesuccessed"))
                        {
                            flag = true;
                            Project_Member projMemberFordel = new Project_Member();
                            projMemberFordel.user_id = memberId;
                            projMemberFordel.pi_id = pi_id;
                            projMemberFordel.proj_id = proj_id;
                            // After the server confirms, the local project_member row is deleted
                            // and the main form reloads the project's permissions for the current
                            // user.
                            ProjectMemberDAL.Delete(projMemberFordel, PersonalDB);
                            FrmMain.GetInstance().GetProjInfoWithPerm(pi_id, proj_id, userId);
                        }

                    }
                    else if (ServerResultStatus.S301.Equals(status))
                    {

                        string msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                        this.BeginInvoke(new Action(() =>
                        {
                            ExAlert.GetInstance().ShowAlert(msg, this);
                        }));
                    }
                    else
                    {

                        this.BeginInvoke(new Action(() =>
                        {
                            ExAlert.GetInstance().ShowAlert("程序异常！", this);
                        }));
                    }
                }
                else if (proj_status == "1")
                {
                    // Project and user names come from Cache; they are sent so the server has the
                    // sender's and the removed member's names.
                    Project_info project_ = Cache.getProject(pi_id, proj_id);
                    proj_name = project_.proj_name;
                    string userName = Cache.getUser(memberId).Name;
                    string mySender = Cache.getUser(userId).Name;
                    param = new string[,] { { "pi_id", pi_id }, { "sendName", mySender }, { "send_id", userId }, { "user_id", memberId }, { "userName", userName }, { "proj_id", proj_id }, { "proj_name", proj_name } };
                    result = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.delProjMember, param);//根据模块,方法,参数  返回JSON字符串

                    ///解析获取的模块方法的参数信息
                    string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);//得到状态值
                    if (ServerResultStatus.S200.Equals(status))
                    {
                        // For a joined member, status 200 alone counts as success and triggers the
                        // same local delete and permission reload.
                        flag = true;
                        Project_Member projMemberFordel = new Project_Member();
                        projMemberFordel.user_id = memberId;
                        projMemberFordel.pi_id = pi_id;
                        projMemberFordel.proj_id = proj_id;
                        ProjectMemberDAL.Delete(projMemberFordel, PersonalDB);
                        FrmMain.GetInstance().GetProjInfoWithPerm(pi_id, proj_id, userId);
                    }
                    else if (ServerResultStatus.S301.Equals(status))
                    {

                        string msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                        this.BeginInvoke(new Action(() =>
                        {
                            ExAlert.GetInstance().ShowAlert(msg, this);
                        }));
                    }
                    else
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            ExAlert.GetInstance().ShowAlert("程序异常！", this);
                        }));
                    }
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }


            // Errors are logged and return false, so the caller does not refresh the grid.
            return flag;
        }
        /// <summary>
        /// Backing field for InviteUserID; empty when the last search found no registered user.
        /// </summary>
        string inviteUserID = "";
        /// <summary>
        /// Restores the row background and cursor, hides the card, and clears lblUserID so the next
        /// hover over any member rebuilds the card.
        /// </summary>
        private void dgv_memberlist_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            dgv_memberlist.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.FromArgb(247, 249, 253);
            CursorHelper.CursorNew(dgv_memberlist, Cursors.Arrow, factorWidth);
            panel_usercard.Visible = false;
            lblUserID.Text = "";

        }

        /// <summary>
        /// Sets hover colour, tooltips and the hand cursor per column. Over the sex icon or name
        /// columns it positions and fills the member card.
        /// </summary>
        private void dgv_memberlist_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0) return;
            dgv_memberlist.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.FromArgb(239, 242, 244);
            var userid = dgv_memberlist.Rows[e.RowIndex].Cells[0].Value.ToString();
            var status = dgv_memberlist.Rows[e.RowIndex].Cells[5].Value.ToString();
            // Same management rule as the grid build, without the invitation case; the delete
            // column adds that case itself below.
            bool flagControl = ((userId != userid && userid != projMenberId) && (userRolePerm.IndexOf("'prmember':'true'") > -1 || isPICreater) || (userId != userid) && userId == projMenberId);
            if (e.ColumnIndex == 1)
            {
                string typeString = "";
                // Kind flag from column 8 becomes the icon tooltip: 1 creator, 2 staff, anything
                // else no text.
                int flag = Convert.ToInt32(dgv_memberlist.Rows[e.RowIndex].Cells[8].Value);
                if (flag == 1)
                {
                    typeString = "创建者";
                }
                else if (flag == 2)
                {
                    typeString = "服务人员";
                }
                dgv_memberlist.Rows[e.RowIndex].Cells[1].ToolTipText = typeString;
            }
            else if (e.ColumnIndex == 6)//修改
            {
                // Hand cursor and tooltip appear only where CellClick would act, matching the edit
                // icon rule.
                if (flagControl && status.Equals("已加入"))
                {
                    CursorHelper.CursorNew(dgv_memberlist, Cursors.Hand, factorWidth);
                    dgv_memberlist.Rows[e.RowIndex].Cells[6].ToolTipText = "编辑成员";
                }
            }
            else if (e.ColumnIndex == 7)
            {
                if (flagControl || status.Equals("邀请中"))
                {
                    CursorHelper.CursorNew(dgv_memberlist, Cursors.Hand, factorWidth);
                    dgv_memberlist.Rows[e.RowIndex].Cells[7].ToolTipText = "删除成员";
                }
            }
            else if (e.ColumnIndex == 2 || e.ColumnIndex == 3)//获取焦点,满足    同一用户多次刷新页面,只获取一次
            {
                // lblUserID holds the id of the member the card currently shows, so moving within
                // the same member's cells does not rebuild the card.
                if (userid.Equals(lblUserID.Text)) return;
                Rectangle rect = dgv_memberlist.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                if (!string.IsNullOrEmpty(userid))
                {
                    // The tips bar sits above the grid only when staff exist, so its height is
                    // added to the grid's offsets.
                    int addheight = serverFlag ? panelTips.Height : 0;
                    // Card top is placed just under the hovered cell. Example with tips shown:
                    // rect.Top 76, height 30, panel at 61, bar 46 gives y = 213.
                    int y = rect.Height + rect.Top + panel_memberlist.Location.Y + addheight;
                    //卡片的位置
                    int y2 = y + panel_usercard.Height;
                    //控件最大高度
                    int y3 = dgv_memberlist.Height + panel_memberlist.Location.Y + addheight;
                    // If the card's bottom would pass the grid's bottom, the card is placed above
                    // the cell instead. Example: rect.Top 316 gives y 453 and bottom 672, past 61
                    // + 359 + 46 = 466, so y becomes 316 + 61 + 46 - 219 = 204.
                    if (y2 > y3)
                    {
                        int temp = rect.Top + panel_memberlist.Location.Y + addheight - panel_usercard.Height;
                        // When the flipped position falls below 14, 14 is added to it, so a temp
                        // of 5 gives a top of 19.
                        if (temp < 14)
                            y = temp + 14;
                        else
                            y = temp;
                    }
                    int x = panel_memberlist.Location.X;
                    // e.X is the mouse offset inside the cell, so the card opens at the pointer.
                    // Example: rect.X 100 and e.X 20 give x = 134; if rect.X were 250, 250 + 20 +
                    // 385 exceeds 610, so the card is right-aligned at 14 + 610 - 385 = 239.
                    if (dgv_memberlist.Left + e.X + rect.X + panel_usercard.Width > dgv_memberlist.Width)
                    {
                        x = x + dgv_memberlist.Width - panel_usercard.Width;
                    }
                    else
                    {
                        x = x + dgv_memberlist.Left + e.X + rect.X;
                    }
                    panel_usercard.Location = new Point(x, y);
                    //打开卡片
                    MemberInfo member = list.Where(p => p.user_id == userid).SingleOrDefault();
                    // Records the shown user id for the check above; CellMouseLeave clears it.
                    lblUserID.Text = userid;
                    label_cardname.Text = member.name;
                    label_cardPhone.Text = string.IsNullOrEmpty(member.Phone) ? "-" : member.Phone;
                    label_cardsexval.Text = ToolUtils.IsWoman(member.sex) ? "女" : "男";
                    label_cardnameval.Text = string.IsNullOrEmpty(member.email) ? "-" : member.email;
                    label_cardcompanyval.Text = member.company;
                    // The avatar path is resolved by Global, and the sex is passed with it to
                    // choose the image.
                    string imgurl = Global.initUserProjItemImage(member.user_img);
                    pb_cardimg.BackgroundImage = CommonClass.GetUserImg(imgurl, member.sex);
                    panel_usercard.Visible = true;
                    panel_usercard.BringToFront();
                }
            }

        }







        /// <summary>
        /// Only a width factor above 1 is kept, so factorWidth never shrinks below 1 through this
        /// path.
        /// </summary>
        private void FrmProjectMember_SizeChanged(object sender, EventArgs e)
        {
            SizeF size = AutoScaleFactor;
            if (size.Width <= 1) return;
            factorWidth = size.Width;
        }

        /// <summary>
        /// Draws merged header captions over the columns: 1 to 3 as name, 4 as role, 5 as
        /// invitation status, 6 and 7 as operations.
        /// </summary>
        private void Dgv_memberlist_Paint(object sender, PaintEventArgs e)
        {
            //to merage header line
            CommonClass.MeragHeader(dgv_memberlist, 1, 3, e, "姓名", StringAlignment.Center);
            CommonClass.MeragHeader(dgv_memberlist, 4, 4, e, "角色", StringAlignment.Center);
            CommonClass.MeragHeader(dgv_memberlist, 5, 5, e, "邀请状态", StringAlignment.Center);
            CommonClass.MeragHeader(dgv_memberlist, 6, 7, e, "操作", StringAlignment.Center);
            // DrawBorder takes left, top, right, bottom. Here the top is width 0, so the grid's
            // border joins the tips bar's border above it.
            ControlPaint.DrawBorder(e.Graphics, dgv_memberlist.ClientRectangle, color, 1, ButtonBorderStyle.Solid,
                color, 0, ButtonBorderStyle.None, color, 1, ButtonBorderStyle.Solid, color, 1, ButtonBorderStyle.Solid);

        }

        /// <summary>
        /// Left, top and right lines with no bottom, so this bar and the grid's border form one
        /// frame.
        /// </summary>
        private void panelTips_Paint(object sender, PaintEventArgs e)
        {
            ControlPaint.DrawBorder(e.Graphics, panelTips.ClientRectangle, color, 1, ButtonBorderStyle.Solid,
                color, 1, ButtonBorderStyle.Solid, color, 1, ButtonBorderStyle.Solid, color, 0, ButtonBorderStyle.None);
        }

        #region 通过在线用户查找邀请

        /// <summary>
        /// Validates the search text and starts the lookup. Each accepted or rejected attempt takes
        /// the 2.5-second lock first.
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            if (_isRunning) return;
            _isRunning = true;
            _timer.Start();
            // Empty input returns to the member list view with an error message under the search
            // box.
            if (string.IsNullOrEmpty(txtSearch.Text.Trim()))
            {
                label_error.Text = "请输入用户名";
                panel_userinfo.Visible = false;
                panel_unfind.Visible = false;
                ShowFirst();
                return;
            }

            // Input must pass RegexHelper's email or mobile check before any server call.
            if (!RegexHelper.IsEmail(txtSearch.Text) && !RegexHelper.IsMobile(txtSearch.Text))
            {
                label_error.Text = "请输入正确的邮箱或者手机号";
                panel_userinfo.Visible = false;
                panel_unfind.Visible = false;
                ShowFirst();
                return;
            }
            else
                label_error.Text = "";
            getUserByEmail(txtSearch.Text.Trim());
        }

        #endregion


        #region 编辑模式下的面板逻辑

        /// <summary>
        /// 通过email获取用户信息
        /// </summary>
        /// <param name="email"></param>
        public void getUserByEmail(string email)
        {
            // Looks the user up on a worker thread, then switches the view on the UI thread. A
            // registered user shows the info panel, status 201 shows the not-found panel, and 301
            // shows the server message.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The input is sent under the key email whether it is an email address or a
                    // mobile number.
                    string[,] param = { { "email", email } };
                    string result = ServerOperation.doingMethod("UserModel", "getUserInfoByEmail", param);
                    string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                    // Every branch touches controls, so the whole result handling runs inside
                    // BeginInvoke.
                    this.BeginInvoke(new Action(() =>
                    {
                        if (ServerResultStatus.S200.Equals(status))
                        {
                            if (!string.IsNullOrEmpty(status))
                            {
                                // The User_info is deserialized from the whole response text, not
                                // from a datas field.
                                User_info uv = JsonConvert.DeserializeObject<User_info>(result);
                                inviteUserID = uv.User_id;
                                // This text selects the SendInviteByEmail branch in
                                // btn_makesure_Click.
                                btn_makesure.Text = "发送邀请";
                                panel_userinfo.Visible = true;
                                panel_userinfo.BringToFront();
                                panel_unfind.Visible = false;
                                panel_memberlist.Visible = false;
                                // LeftToRight puts the confirm button before Cancel; ShowFirst
                                // sets RightToLeft again.
                                flowLayoutPanel1.FlowDirection = FlowDirection.LeftToRight;
                                btnCancle.Visible = true;

                                string imgPath = Global.initUserProjItemImage(uv.User_img);

                                label_emailval.Text = string.IsNullOrEmpty(uv.Email) ? "-" : uv.Email;
                                label_nameval.Text = uv.Name;
                                label_Phoneval.Text = string.IsNullOrEmpty(uv.Phone) ? "-" : uv.Phone;
                                pb_userimg.Image = CommonClass.GetUserImg(imgPath, uv.Sex);
                                label_sexval.Text = ToolUtils.IsWoman(uv.Sex) ? "女" : "男";
                                label_companyval.Text = uv.Company;
                            }
                        }
                        else
                        {
                            // Cleared for every non-200 status so a later invite cannot reuse a
                            // previous search's user.
                            inviteUserID = "";
                            if (status.Equals(ServerResultStatus.S201))
                            {
                                lblEmail.Text = txtSearch.Text.Trim();
                                // Email input gives 邮件 (email) and phone input gives 短信 (SMS);
                                // otherwise the button reads just 发送, which matches no case in
                                // btn_makesure_Click.
                                string type = RegexHelper.IsEmail(lblEmail.Text) ? "邮件" : (RegexHelper.IsPhone(lblEmail.Text) ? "短信" : "");
                                btn_makesure.Text = "发送" + type;
                                label_msg.Text = string.Format("未查找到该用户，是否向其发送邀请注册{0}？", type);
                                panel_unfind.Visible = true;
                                panel_unfind.BringToFront();
                                panel_userinfo.Visible = false;
                                panel_memberlist.Visible = false;
                                flowLayoutPanel1.FlowDirection = FlowDirection.LeftToRight;
                                btnCancle.Visible = true;
                            }
                            if (status.Equals(ServerResultStatus.S301))
                            {
                                string msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                                ExAlert.GetInstance().ShowAlert(msg, this);
                            }
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // Failures are logged with the exception message only, and the view stays as
                    // it was.
                    logger.Error("===Class：ProjItemMember===Method：getUserByEmail===" + ex.Message);
                }
            });
        }

        /// <summary>
        /// 发送短信
        /// </summary>
        private void SendMessage()
        {
            try
            {
                // Sends an SMS invitation for the text shown in lblEmail, which holds the searched
                // number. It runs synchronously from the click handler.
                string email = lblEmail.Text.Trim();
                if (string.IsNullOrEmpty(email)) return;
                string[,] param = { { "pi_id", pi_id }, { "proj_id", proj_id }, { "user_id", userId }, { "phone", email } };
                string result = ServerOperation.doingMethod(ProjectParameter.ProjectModel, "sendSMSForProj", param);
                string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        ExAlert.GetInstance().ShowAlert("发送成功", this);
                    }));
                    // Assigns the static PersonalDB before asking the main form to reload its
                    // project items and focus this project item.
                    ProjItemParameters.PersonalDB = this.PersonalDB;
                    FrmMain frmMain = FrmMain.GetInstance();
                    //刷新左边数据,并定位
                    frmMain.addProjItem();
                    frmMain.piFocus(pi_id);
                }
                else if (status.Equals(ServerResultStatus.S301))
                {
                    string msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                    this.BeginInvoke(new Action(() =>
                    {
                        ExAlert.GetInstance().ShowAlert(msg, this);
                    }));
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// 发送邮件
        /// </summary>
        private void SendEmail()
        {
            // Sends an email invitation to the address in lblEmail. Status 200 refreshes the main
            // form, 301 shows the server message, 201 opens the staff capacity dialog, and 202
            // shows a fixed project error.
            try
            {
                string email = lblEmail.Text.Trim();
                if (string.IsNullOrEmpty(email)) return;
                string[,] param = { { "pi_id", pi_id }, { "proj_id", proj_id }, { "email", email } };
                string result = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.sendEmail, param);
                string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        ExAlert.GetInstance().ShowAlert("发送成功", this);
                    }));
                    ProjItemParameters.PersonalDB = this.PersonalDB;
                    FrmMain frmMain = FrmMain.GetInstance();
                    //刷新左边数据,并定位
                    frmMain.addProjItem();
                    frmMain.piFocus(pi_id);

                }
                else if (status.Equals(ServerResultStatus.S301))
                {
                    string msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                    this.BeginInvoke(new Action(() =>
                    {
                        ExAlert.GetInstance().ShowAlert(msg, this);
                    }));
                }
                else if (status.Equals(ServerResultStatus.S201))
                {
                    // Status 201 opens FrmScale in staff mode for this project item as a modal
                    // dialog.
                    FrmScale scale = new FrmScale(UsedStatus.Staff, pi_id);
                    scale.ShowDialog();
                }
                else if (status.Equals(ServerResultStatus.S202))
                {
                    string msg = "项目异常，请稍后再试";
                    this.BeginInvoke(new Action(() =>
                    {
                        ExAlert.GetInstance().ShowAlert(msg, this);
                    }));
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// 根据邮件发送邀请 返回 发送结果信息  并且刷新数据
        /// </summary>
        /// <param name="email"></param>
        /// <param name="form"></param>
        /// <returns></returns>
        public string SendInviteByEmail(string email, Form form)
        {
            // Invites the user found by getUserByEmail, using inviteUserID rather than the email
            // argument. Status handling and alerts run only when form is this form; otherwise the
            // raw response is returned. An exception returns an empty string.
            try
            {
                FrmMain frm = FrmMain.GetInstance();
                User_info user_ = Cache.getUser(frm.main_userId);
                Project_info project_ = Cache.getProject(pi_id, proj_id);
                string proj_name = project_.proj_name;
                string content = user_.Name + "邀请你加入" + proj_name + "项目";
                // The invitation is flagged as a staff invite when Cache has a StaffInfo for the
                // invitee.
                string is_server = "false";
                StaffInfo staff_info_ = Cache.getStaffInfoByUserId(inviteUserID);
                if (staff_info_ != null)
                {
                    is_server = "true";
                }
                string[,] param = { { "is_server", is_server }, { "pi_id", pi_id }, { "proj_id", proj_id }, { "user_id", inviteUserID }, { "status", ProjItemParameters.INVITE }, { "content", content }, { "send_id", frm.main_userId } , { "type", "inv_jion" } , { "is_pub", "0" } , { "file_name", "" } , { "opera_id", proj_id } };
                string result = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.projInvMember, param);
                // Other callers get only the response string and must interpret it themselves.
                if (form.Equals(this))
                {
                    string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                    // For status 201 the extend field gives the reason. Already a member or
                    // already invited share one message, a full project opens the capacity dialog,
                    // and a missing project has its own alert.
                    if (status.Equals(ServerResultStatus.S201))
                    {
                        string extend_ = ToolUtils.getJson(result, ConstOperation.KeyOfExtend);
                        if (extend_.Equals(ProjectParameter.EXISTINPR) || extend_.Equals(ProjectParameter.HASINVITE))
                        {
                            ExAlert.GetInstance().ShowAlert("该成员已在项目中", this);
                            return result;
                        }
                        else if (extend_.Equals(ProjectParameter.MEMBERFULL))
                        {
                            FrmScale scale = new FrmScale(UsedStatus.Staff, pi_id);
                            scale.ShowDialog();
                            return result;
                        }
                        else if (extend_.Equals(ProjectParameter.PRNOTEXIST))
                        {
                            ExAlert.GetInstance().ShowAlert("项目不存在或已被删除", this);
                            return result;
                        }
                    }
                    else
                    {
                        if (status.Equals(ServerResultStatus.S301))
                        {
                            string msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                            ExAlert.GetInstance().ShowAlert(msg, this);
                            return result;
                        }
                        else if (status.Equals(ServerResultStatus.S200))
                        {
                            // Refreshes the member list of an owning FrmProjectMember; this form's
                            // own grid is not refetched here.
                            FrmProjectMember pmFrm = Owner as FrmProjectMember;
                            if (pmFrm != null)
                            {
                                pmFrm.getProjMemberList();
                            }
                            //刷新左边数据,并定位
                            frm.addProjItem();
                            frm.piFocus(pi_id);
                            ExAlert.GetInstance().ShowAlert("发送成功", this);
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                logger.Error("项目成员邀请时，根据邮件发送邀请异常" + ex);
                logger.Error("项目成员邀请时，根据邮件发送邀请异常" + ex.StackTrace);
                return "";
            }
        }

        #region 内部邀请

        /// <summary>
        /// 添加组内成员
        /// </summary>
        private void InviteInner()
        {
            // Opens the inner-member picker for this project with the administrator id; the list
            // is refetched only when that dialog returns OK.
            try
            {
                FrmProjectMemberInner frm = new FrmProjectMemberInner(pi_id, proj_id, projMenberId);
                DialogResult drDialogResult = frm.ShowDialog();
                if (drDialogResult != DialogResult.OK) return;
                getProjMemberList();
            }
            catch (Exception ex)
            {
                logger.Error("FrmProjectMember.InviteInner" + ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Routes the bottom button by its current text, which ShowFirst and getUserByEmail set.
        /// Any text not listed does nothing.
        /// </summary>
        private void btn_makesure_Click(object sender, EventArgs e)
        {
            try
            {
                label_exists.Text = "";
                // The case labels must stay identical to the texts assigned in ShowFirst and
                // getUserByEmail.
                string text = btn_makesure.Text.Trim();
                switch (text)
                {
                    case "添加组内成员":
                        InviteInner();
                        break;
                    case "发送邀请":

                        SendInviteByEmail(txtSearch.Text.Trim(), this);
                        break;
                    case "发送邮件":
                        SendEmail();
                        break;
                    case "发送短信":
                        SendMessage();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.Error("FrmProjectMember" + ex.Message);
            }
        }

        /// <summary>
        /// Leaves search mode: restores the list view and button, clears the search box, and
        /// refetches members.
        /// </summary>
        private void btnCancle_Click(object sender, EventArgs e)
        {
            ShowFirst();

            label_exists.Text = "";
            txtSearch.Clear();
            getProjMemberList();
        }
        /// <summary>
        /// Restores list mode: the member list is brought to the front and shown, the button
        /// returns to its inner-member text, and Cancel is hidden. The info panels are not hidden
        /// here; they stay behind the list.
        /// </summary>
        private void ShowFirst()
        {
            panel_memberlist.BringToFront();
            panel_memberlist.Visible = true;

            btn_makesure.Text = "添加组内成员";
            flowLayoutPanel1.FlowDirection = FlowDirection.RightToLeft;
            btnCancle.Visible = false;
        }

        /// <summary>
        /// Any edit in the search box clears the message in label_exists.
        /// </summary>
        private void txtSearch_TextChanged(object sender, EventArgs e)
        {
            label_exists.Text = "";
        }




        #endregion



        /// <summary>
        /// Enter runs the same search as the button and is subject to the same 2.5-second lock.
        /// </summary>
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                btnSearch_Click(null, null);
            }
        }

        /// <summary>
        /// Hides the card when the mouse leaves the grid. Unlike CellMouseLeave, it leaves
        /// lblUserID set, so hovering the same member again does not rebuild the card.
        /// </summary>
        private void dgv_memberlist_MouseLeave(object sender, EventArgs e)
        {
            CursorHelper.CursorNew(dgv_memberlist, Cursors.Arrow, factorWidth);
            panel_usercard.Visible = false;
        }

        /// <summary>
        /// Synchronous form of the lookup in getUserByEmail: it sets inviteUserID only on status
        /// 200 and leaves it unchanged otherwise, with no UI changes.
        /// </summary>
        private void GetInviteUserIDbyEmail(string email)
        {
            try
            {
                string[,] param = { { "email", email } };
                string result = ServerOperation.doingMethod("UserModel", "getUserInfoByEmail", param);
                string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                if (ServerResultStatus.S200.Equals(status))
                {
                    if (!string.IsNullOrEmpty(status))
                    {
                        User_info uv = JsonConvert.DeserializeObject<User_info>(result);
                        inviteUserID = uv.User_id;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
    }
}
