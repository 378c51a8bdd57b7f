/*
 * Implements the FrmMain methods that the embedded web page calls to invite and manage project
 * members and to list local project groups, projects and members. Server calls build a string[,]
 * of key/value pairs, pass it to ServerOperation.doingMethod, read the status from the reply with
 * getJson and branch on the ServerResultStatus codes. Outcomes reach the user through ExAlert or a
 * modal FrmScale dialog, and reach the page through cw.addCSharpToJsEventHandler events. Shared
 * state is the Cache (users, projects, staff, joined group members) and the local PersonalDB
 * database. GetJoinItemAndMemberList must fill Cache.InjoinPIMember before GetCachProjectMember
 * can return anything.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TorreLor.Client.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using TorreLor.Client.Forms;
using TorreLor.Client.model.project;
using TorreLor.Client.model.projectitem;
using TorreLor.Client.Module.msginfo;
using TorreLor.Client.Module.project;
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Dapper.SQL;
using TorreLor.Message;
using TorreLor.Model;
using TorreLor.Client.UC;
using TorreLor.Utils;
using System.Data.SqlClient;

namespace TorreLor.Client
{
    /// <summary>
    /// web加载窗体
    /// </summary>
    public partial class FrmMain : Form
    {
        /// <summary>
        /// 项目成员权限修改给web调用
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="role_id"></param>
        /// <param name="user_id"></param>
        public void UpdateRole(string pi_id, string proj_id, string role_id, string user_id, string roleName, string proj_status = "已加入")
        {
            // Stays false unless the server answers S200, so every exception or non-200 reply is
            // reported to the page as "False".
            bool isSucc = false;
            // The logged-in user's id is the sender; its cached name is sent as sendName, and the
            // target user's name as accpetName.
            string oldUserId = main_userId;
            try
            {
                string oldCurName = Cache.getUser(oldUserId).Name;
                string curName = Cache.getUser(user_id).Name;
                // The payload depends on proj_status. For any value other than the two handled
                // ones, paraJson stays null and is passed on unchanged.
                string[,] paraJson = null;
                string proj_name = Cache.getProject(pi_id, proj_id).proj_name;
                //"邀请中" : "已加入"
                if (proj_status == "邀请中")
                {
                    // A still-pending invitation sends only the ids plus an empty content field.
                    paraJson = new string[,] { { "pi_id", pi_id }, { "proj_id", proj_id },
                            {"role_id",role_id},
                            {"user_id",user_id},{"content",""}};
                }
                else if (proj_status == "已加入")
                {
                    // An accepted member also gets the project name, the role name and both user
                    // names, so the server has the text for its notification.
                    paraJson = new string[,] { { "pi_id", pi_id }, { "proj_id", proj_id },{"proj_name",proj_name},
                            {"role_id",role_id},{"roleName", roleName},
                            {"user_id",user_id},{"accept_id",user_id},
                            {"sendName",oldCurName}, {"accpetName",curName}};
                }

                string msg = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.updateProjMember, paraJson);
                var status = msg.getJson(ConstOperation.KeyOfStatus);
                // S200 only marks success; the page is told through the event below, with no alert
                // here.
                if (ServerResultStatus.S200.Equals(status))
                {
                    isSucc = true;
                }
                else if (ServerResultStatus.S301.Equals(status))
                {
                    var extendMsg = msg.getJson(ConstOperation.KeyOfMsg);
                    // The server's own message for S301 is queued to the UI thread with
                    // BeginInvoke.
                    this.BeginInvoke(new Action(() =>
                    {
                        ExAlert.GetInstance().ShowAlert(extendMsg, this);
                    }));
                }
                else
                {
                    // Any other status shows a generic failure alert directly on the calling
                    // thread.
                    ExAlert.GetInstance().ShowAlert("修改成员角色失败，请稍后重试", this);
                }
            }
            catch (Exception e)
            {
                // An exception is only logged. Execution still falls through to the notification
                // event, which then carries "False".
                logger.Error(e);
            }

            //成功或失败，都通知web
            cw.addCSharpToJsEventHandler("cstojs_updateProjRole", isSucc.ToString(), user_id, role_id, roleName);

        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <param name="userid">用户的id</param>
        /// <returns></returns>
        public string GetMemberInfo(String userid)
        {
            // Serialises the cached user as indented camelCase JSON. The output depends entirely
            // on what Cache.getUser returns for this id.
            User_info user = Cache.getUser(userid);
            string js = JsonConvert.SerializeObject(user, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings() { ContractResolver = new CamelCasePropertyNamesContractResolver() });
            return js;
        }

        /// <summary>
        /// 根据邮箱获取用户信息
        /// </summary>
        /// <param name="email">用户邮箱</param>
        /// <returns></returns>
        public string GetUserByEmail(string email)
        {
            // Returns the server's raw JSON reply, or an empty string if the call threw.
            string result = "";
            try
            {
                string[,] paraJson = new string[,] { { "email", email } };
                result = ServerOperation.doingMethod("UserModel", "getUserInfoByEmail", paraJson);
                var status = result.getJson(ConstOperation.KeyOfStatus);
                // The status check runs inside the BeginInvoke delegate on the UI thread. Only
                // S301 shows the server's message, and every reply is still returned to the
                // caller.
                this.BeginInvoke(new Action(() =>
                {
                    if (status.Equals(ServerResultStatus.S301))
                    {
                        string extendMsg = result.getJson(ConstOperation.KeyOfMsg);
                        ExAlert.GetInstance().ShowAlert(extendMsg, this);
                    }
                }));
            }
            catch (Exception e)
            {
                // Only the exception message is logged, not the stack trace.
                logger.Error("===Class：ProjItemMember===Method：getUserByEmail===" + e.Message);
            }
            return result;
        }

        #region 新增邀请人(外部邀请，通过邮件发送邀请)
        /// <summary>
        /// 项目成员邀请时，根据邮件发送邀请
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="email"></param>
        /// <param name="inviteUserID">被邀请用户ID</param>
        /// <returns></returns>
        public string SendInviteByEmail(string pi_id, string proj_id, string email, string inviteUserID)
        {
            try
            {
                // Reads the login user from the FrmMain singleton rather than from this instance.
                // The invitation text is built from the cached user name and project name.
                FrmMain main = FrmMain.GetInstance();
                User_info loginuser = Cache.getUser(main.main_userId);
                Project_info targetProject = Cache.getProject(pi_id, proj_id);
                var content = loginuser.Name + "邀请你加入" + targetProject.proj_name + "项目";//发送消息任务内容不需要转码
                // is_server is sent as the string "true" only when the cache holds staff info for
                // the invited user id.
                string is_server = "false";
                StaffInfo staff = Cache.getStaffInfoByUserId(inviteUserID);
                if (staff != null)
                {
                    is_server = "true";
                }
                // Same payload as InviteMember: status INVITE, type "inv_jion", not public, no
                // file, and opera_id set to the project id.
                string[,] paraJson = new string[,] { { "is_server", is_server }, { "pi_id", pi_id }, { "proj_id", proj_id }, { "user_id", inviteUserID }, { "status", ProjItemParameters.INVITE }, { "content", content }, { "send_id", main.main_userId }, { "type", "inv_jion" }, { "is_pub", "0" }, { "file_name", "" }, { "opera_id", proj_id } };

                var msg = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.projInvMember, paraJson);

                var status = msg.getJson(ConstOperation.KeyOfStatus);
                // For S201, the extend field gives the reason. An existing member or existing
                // invite shows one alert, a full workspace opens the modal FrmScale dialog, and a
                // missing project shows another alert; any other extend value falls through with
                // no alert.
                if (status.Equals(ServerResultStatus.S201))
                {
                    var extendMsg = msg.getJson(ConstOperation.KeyOfExtend);
                    if (extendMsg.Equals(ProjectParameter.EXISTINPR) || extendMsg.Equals(ProjectParameter.HASINVITE))
                    {
                        ExAlert.GetInstance().ShowAlert("该成员已在项目中", this);
                        return msg;
                    }
                    if (extendMsg.Equals(ProjectParameter.MEMBERFULL))
                    {
                        // ShowDialog blocks until the scale dialog closes, and only then is the
                        // reply returned.
                        FrmScale projScale = new FrmScale(UsedStatus.Staff, pi_id);
                        projScale.ShowDialog();
                        return msg;
                    }
                    if (extendMsg.Equals(ProjectParameter.PRNOTEXIST))
                    {
                        ExAlert.GetInstance().ShowAlert("项目不存在或已被删除", this);
                        return msg;
                    }
                }
                else if (status.Equals(ServerResultStatus.S301))
                {
                    var extendMsg = msg.getJson(ConstOperation.KeyOfMsg);
                    ExAlert.GetInstance().ShowAlert(extendMsg, this);
                    return msg;
                }
                else if (status.Equals(ServerResultStatus.S200))
                {
                    // On success, the member list is reloaded and the workspace is focused before
                    // the success alert.
                    GetProjectMemberList(pi_id, proj_id, "");
                    main.piFocus(pi_id);
                    ExAlert.GetInstance().ShowAlert("发送成功", this);
                }
                // Every handled path returns the server's raw reply string to the web caller.
                return msg;
            }
            catch (Exception ex)
            {
                logger.Error("项目成员邀请时，根据邮件发送邀请异常" + ex.ToString());
                logger.Error("项目成员邀请时，根据邮件发送邀请异常" + ex.StackTrace);
                // Both the exception text and its stack trace are logged, and an empty string is
                // returned in place of a reply.
                return "";
            }
        }
        #endregion
        #region 发送邮件
        /// <summary>
        /// Asks the server to send a project invitation to an email address. The outcome is handled
        /// per status, and the method returns nothing.
        /// </summary>
        public void SendEmail(string pi_id, string proj_id, string email)
        {
            try
            {
                // A null or empty address returns at once without contacting the server.
                if (string.IsNullOrEmpty(email)) return;
                string[,] paraJson = new string[,] { { "pi_id", pi_id }, { "proj_id", proj_id }, { "email", email } };
                var msg = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.sendEmail, paraJson);
                var status = msg.getJson(ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    // The success alert is queued to the UI thread. The refresh below runs right
                    // away on the current thread, without waiting for the alert.
                    this.BeginInvoke(new Action(() =>
                    {
                        ExAlert.GetInstance().ShowAlert("发送成功", this);
                    }));
                    //刷新核心项目工作区的列表
                    ProjItemParameters.PersonalDB = PersonalDB;
                    // ProjItemParameters.PersonalDB is a static member, so it is reassigned from
                    // this form's database just before the project item list is re-added and the
                    // workspace is focused.
                    FrmMain main = FrmMain.GetInstance();
                    main.addProjItem();
                    main.piFocus(pi_id);
                }
                else if (status.Equals(ServerResultStatus.S301))
                {
                    var extendMsg = msg.getJson(ConstOperation.KeyOfMsg);
                    this.BeginInvoke(new Action(() =>
                    {
                        ExAlert.GetInstance().ShowAlert(extendMsg, this);
                    }));
                }
                else if (status.Equals(ServerResultStatus.S201))
                {
                    // S201 opens the modal FrmScale dialog for this workspace; in InviteMember the
                    // same dialog handles the full-workspace case.
                    FrmScale projScale = new FrmScale(UsedStatus.Staff, pi_id);
                    projScale.ShowDialog();
                }
                else if (status.Equals(ServerResultStatus.S202))
                {
                    // S202 shows a fixed generic project error instead of a server message.
                    var extendMsg = "项目异常，请稍后再试";
                    this.BeginInvoke(new Action(() =>
                    {
                        ExAlert.GetInstance().ShowAlert(extendMsg, this);
                    }));
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
        #endregion
        #region 发送短信
        /// <summary>
        /// Asks the server to send a project invitation by SMS, together with the current user id.
        /// Only S200 and S301 get a response; other statuses are silently ignored.
        /// </summary>
        public void SendMessage(string pi_id, string proj_id, string phone)
        {
            try
            {
                // The user id is read before the empty-phone check, so a null or empty phone
                // number returns without any server call.
                string user_id = main_userId;
                if (string.IsNullOrEmpty(phone)) return;
                string[,] paraJson = new string[,] { { "pi_id", pi_id }, { "proj_id", proj_id }, { "user_id", user_id }, { "phone", phone } }; ;
                var msg = ServerOperation.doingMethod(ProjectParameter.ProjectModel, "sendSMSForProj", paraJson);
                var status = msg.getJson(ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        ExAlert.GetInstance().ShowAlert("发送成功", this);
                    }));
                    //刷新核心项目工作区的列表
                    ProjItemParameters.PersonalDB = PersonalDB;
                    FrmMain main = FrmMain.GetInstance();
                    main.addProjItem();
                    main.piFocus(pi_id);
                }
                else if (status.Equals(ServerResultStatus.S301))
                {
                    var extendMsg = msg.getJson(ConstOperation.KeyOfMsg);
                    this.BeginInvoke(new Action(() =>
                    {
                        ExAlert.GetInstance().ShowAlert(extendMsg, this);
                    }));
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
        #endregion

        #region 邀请成员用到的方法
        /// <summary>
        /// 向云端发起邀请
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="user_ids"></param>
        /// <returns></returns>
        public bool InviteInner(string pi_id, string proj_id, string user_ids)
        {
            // Batch invite in one server call. user_ids is passed through as a single string, and
            // the result is true only when the server answers S200.
            bool isSuccess = false;
            User_info loginuser = Cache.getUser(main_userId);
            Project_info targetProject = Cache.getProject(pi_id, proj_id);
            // The invitation text is built outside the try block, so a failed cache lookup here is
            // not caught by this method.
            string sendMsg = loginuser.Name + "邀请你加入" + targetProject.proj_name + "项目";
            string retStatus = string.Empty;
            string extMsg = string.Empty;
            try
            {
                string[,] paraJson = new string[,] { { "pi_id", pi_id }, { "proj_id", proj_id }, { "user_ids", user_ids }, { "content", sendMsg }, { "send_id", main_userId }, { "type", "inv_jion" }, { "is_pub", "0" }, { "file_name", "" }, { "opera_id", proj_id } };
                var msg = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.addProjMembersAndSendMsg, paraJson);
                retStatus = msg.getJson(ConstOperation.KeyOfStatus);
                extMsg = msg.getJson(ConstOperation.KeyOfMsg);
                // S301 shows the server's message directly. Any other status, and any exception,
                // leaves the result false with nothing logged.
                if (retStatus.Equals(ServerResultStatus.S301))
                {
                    ExAlert.GetInstance().ShowAlert(extMsg, this);
                }
                else if (retStatus.Equals(ServerResultStatus.S200))
                {
                    isSuccess = true;
                }

            }
            catch (Exception)
            {
            }
            return isSuccess;
        }
        /// <summary>
        /// Invites a comma-separated list of user ids one at a time through InviteMember and
        /// returns -1, 0 or 1 for the last attempt made. For example, with "a,b,c", if b answers 0
        /// then c is never tried, the scale dialog opens and no alert is shown.
        /// </summary>
        public int InviteMembers(string pi_id, string proj_id, string inviteIds)
        {
            // Split never yields an empty list. An empty input string becomes a single empty id,
            // which is still sent to InviteMember.
            List<string> inviteIDList = inviteIds.Split(',').ToList();
            //-1失败 0规模不足 1成功
            int retValue = -1;
            //批量邀请时，一旦有一个人员不满足条件，即终止邀请
            foreach (var selInfo in inviteIDList)
            {
                // The loop stops on the first result that is not 1 (failure or workspace full),
                // and retValue keeps that result.
                retValue = InviteMember(pi_id, proj_id, selInfo);
                if (retValue != 1)
                {
                    break;
                }
            }
            // Starts as the success text, so both 1 and 0 keep it; only -1 replaces it with the
            // partial-failure message.
            string msg = "邀请成功";
            if (retValue == -1)
            {
                msg = "部分成员邀请失败，请重新邀请";
            }
            else if (retValue == 0)
            {
                // A full workspace opens the modal scale dialog on the calling thread, and the
                // alert below is suppressed for this case.
                FrmScale projScale = new FrmScale(UsedStatus.Staff, pi_id);
                projScale.ShowDialog();
            }
            else if (retValue == 1)
            {
                msg = "邀请成功";
            }
            // The alert is queued to the UI thread, while the member list is reloaded right away,
            // whatever the outcome.
            this.BeginInvoke(new Action(() =>
            {
                if (retValue != 0)
                {
                    ExAlert.GetInstance().ShowAlert(msg, this);
                }
            }));
            GetProjectMemberList(pi_id, proj_id, string.Empty);
            return retValue;
        }
        /// <summary>
        /// 项目成员邀请
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="inviteId"></param>
        /// <returns></returns>
        public int InviteMember(string pi_id, string proj_id, string inviteId)
        {
            // -1 covers every outcome except two: 1 for S200, and 0 for S201 with MEMBERFULL. So
            // existing member, pending invite, missing project, other statuses and exceptions all
            // give -1.
            int retValue = -1;
            try
            {
                FrmMain main = FrmMain.GetInstance();
                User_info loginuser = Cache.getUser(main.main_userId);
                Project_info targetProject = Cache.getProject(pi_id, proj_id);
                var content = loginuser.Name + "邀请你加入" + targetProject.proj_name + "项目";
                string is_server = "false";
                // Sets is_server to "true" exactly as SendInviteByEmail does, based on whether
                // staff info for the invitee is cached.
                StaffInfo staff = Cache.getStaffInfoByUserId(inviteId);
                if (staff != null)
                {
                    is_server = "true";
                }
                string[,] paraJson = new string[,] { { "is_server", is_server }, { "pi_id", pi_id }, { "proj_id", proj_id }, { "user_id", inviteId }, { "status", ProjItemParameters.INVITE }, { "content", content }, { "send_id", main.main_userId }, { "type", "inv_jion" }, { "is_pub", "0" }, { "file_name", "" }, { "opera_id", proj_id } };
                var msg = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.projInvMember, paraJson);
                var status = msg.getJson(ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    retValue = 1;
                }
                else if (status.Equals(ServerResultStatus.S201))
                {
                    // The early returns for the other extend values give the same -1 that the
                    // final return would give.
                    var extendMsg = msg.getJson(ConstOperation.KeyOfExtend);
                    if (extendMsg.Equals(ProjectParameter.EXISTINPR) || extendMsg.Equals(ProjectParameter.HASINVITE))
                    {
                        return retValue;
                    }
                    if (extendMsg.Equals(ProjectParameter.MEMBERFULL))
                    {
                        retValue = 0;
                    }
                    if (extendMsg.Equals(ProjectParameter.PRNOTEXIST))
                    {
                        return retValue;
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return retValue;
        }
        #endregion

        /// <summary>
        /// web窗口调用函数 ：获取本地项目组列表.
        /// </summary>
        /// <returns></returns>
        public string GetLocalPIList()
        {
            // Reads every locally stored project group except the one whose pi_number equals
            // PUB_PI_NUMBER.
            List<ExProjItemInfo> projItems = TorreLor.Dapper.DapperEx.Query<ExProjItemInfo>(PersonalDB).Where(m => m.pi_number != ConstOperation.PUB_PI_NUMBER).ToList();
            if (projItems != null)
            {
                // Newest groups come first, ordered by create_time descending, and the list is
                // serialised as a plain JSON array.
                projItems = projItems.OrderByDescending(m => m.create_time).ToList();
            }
            string projItemStr = JsonConvert.SerializeObject(projItems);
            return projItemStr;
        }

        /// <summary>
        /// web窗口调用函数：获取项目组成员.
        /// </summary>
        /// <param name="type">single单个项目组，simple多个项目组</param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public string GetLocalProjectMember(string type = "single", string filter = "")
        {
            // The mode check ignores case. Any type other than "single" searches across all groups
            // by member name.
            bool isSingle = type.ToLower().Equals("single");
            // Only these two fixed condition strings are appended; the user-supplied filter is
            // always bound as the @filter parameter.
            string condition = isSingle ? " where p.pi_id=@filter" : " where name like @filter";
            // GROUP BY user_id makes each user appear once, even when they belong to several
            // project groups.
            string SQL = @" select u.* from project_member  p left JOIN user_info u on p.user_id=u.user_id " + condition + "  GROUP BY u.user_id ";
            // In name mode the filter is wrapped in wildcards; for example, "li" becomes "%li%"
            // and matches any name containing "li". In single mode it must equal the pi_id
            // exactly.
            object para = new { filter = isSingle ? filter : "%" + filter + "%" };
            List<User_info> users = Dapper.SqlMapper.Query<User_info>(PersonalDB.DbConnecttion, SQL, para).ToList();
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(users, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings() { ContractResolver = new CamelCasePropertyNamesContractResolver() });
            return json;
        }

        /// <summary>
        /// web窗口调用函数：获取项目组成员.
        /// </summary>
        /// <param name="type">single单个项目组，simple多个项目组</param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public string GetCachProjectMember(string type = "single", string filter = "")
        {
            // Works from the in-memory Cache.InjoinPIMember instead of the database, and returns
            // an empty string when that cache is null or empty.
            string js = string.Empty;
            List<User_info> users = new List<User_info>();
            try
            {
                if (Cache.InjoinPIMember == null || !(Cache.InjoinPIMember.Count > 0))
                {
                    return js;
                }
                // Unlike GetLocalProjectMember, this comparison is case-sensitive, so "Single"
                // takes the multi-group path.
                if (type == "single")
                {
                    var datatmp = Cache.InjoinPIMember.Where(p => p.pi_id.Equals(filter)).Select(p => p.MemberList).ToList();
                    // SingleOrDefault gives null when no group matches, which serialises as
                    // "null". It throws when the pi_id occurs twice, and the catch then returns an
                    // empty string.
                    users = datatmp.SingleOrDefault();
                }
                else
                {
                    // Collects every group's member list into one list before de-duplicating.
                    var datatmp = Cache.InjoinPIMember.Select(p => p.MemberList);
                    foreach (var item in datatmp.ToList())
                    {
                        users.AddRange(item);
                    }
                    // Duplicates are removed with UserInfoComparer, then names are kept if they
                    // contain the filter. An empty filter keeps every user.
                    users = users.Distinct(new UserInfoComparer()).Where(m => m.Name.IndexOf(filter) >= 0).ToList();
                }
                js = Newtonsoft.Json.JsonConvert.SerializeObject(users, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings() { ContractResolver = new CamelCasePropertyNamesContractResolver() });
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return js;
        }
        /// <summary>
        /// 获取加入的项目组成员和项目组信息
        /// </summary>
        public void GetJoinItemAndMemberList()
        {
            // Runs on a background task and returns at once, so callers cannot tell when the cache
            // has been refilled.
            Task.Factory.StartNew(() =>
            {
                // The cache is cleared before the request. Until the reply is added, and for good
                // if the call fails or returns nothing, GetCachProjectMember returns an empty
                // string.
                Cache.InjoinPIMember.Clear();
                try
                {
                    string[,] para = new string[,] { { "user_id", main_userId } };
                    string result = ServerOperation.doingMethod(ProjItemParameters.ProjectItemModel, "getJoinItemAndMemberList", para);
                    string status = result.getJson(ConstOperation.KeyOfStatus);
                    //INFO:启动，已经加入项目组，并且已有项目的，进行缓存；没，则不做处理
                    if (ServerResultStatus.S200.Equals(status))
                    {
                        // The datas field is deserialised as a list of ProjectItemMember entries,
                        // each with a pi_id and a MemberList, and added only when it is non-empty.
                        string datajson = result.getJson(ConstOperation.KeyOfDatas);
                        List<ProjectItemMember> list = JsonConvert.DeserializeObject<List<ProjectItemMember>>(datajson);
                        if (list != null && list.Count > 0)
                        {
                            Cache.InjoinPIMember.AddRange(list);
                        }
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }
            });
        }

        /// <summary>
        /// 新增邀请项目成员时——src/page/projectMember/js/invite.js(send)调用 
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        public void insertLoaclPiOrProj(string pi_id, string proj_id)
        {
            // ProjectParameter.PersonalDB is a static member, so it is set from this form's
            // database before each static helper call.
            ProjectParameter.PersonalDB = PersonalDB;
            ProjectParameter.insertLocalProjItemOrProj(pi_id, proj_id, main_userId);
        }
        /// <summary>
        /// 删除核心项目组——src/page/projectMember/js/invite.js(send、send_sms)调用
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <returns></returns>
        public bool delLoaclPiOrProj(string pi_id, string proj_id)
        {
            ProjectParameter.PersonalDB = PersonalDB;
            // Passes a fixed caller label as the third argument, and returns the helper's result
            // to the page.
            return ProjectParameter.delLocalProjItemOrProj(pi_id, proj_id, "[Main]_delLoaclPiOrProj");
        }
        /// <summary>
        /// 根据工作区id和项目id，获取该用户具有的权限——src/js/common.js(GetPermissionsMenu)调用 
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        public string getPermsFromPorjByUser(string pi_id, string proj_id)
        {
            // Permissions are looked up in the cache for the logged-in user only; the page cannot
            // ask for another user.
            return Cache.getUserProjRolePerms(pi_id, proj_id, this.main_userId);
        }
        /// <summary>
        /// 加载工作区下的项目——src/page/left/js/letfBar.js(ShowProjTreeView)调用
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="search_cloud"></param>
        public string addProject(string pi_id, string search_cloud)
        {
            // Returns one of two JSON shapes: a single object when both arguments are empty,
            // otherwise an array.
            List<Project_info> projs = new List<Project_info>();
            string projjson = "";
            if (pi_id.Equals("") && search_cloud.Equals(""))
            {
                // With no workspace and no search flag, it looks up the single project with
                // project_type '1' across the whole local table. SingleOrDefault gives "null" when
                // there is none and throws when there are several.
                string findsql = "select * from project_info where project_type ='1'";
                Project_info p = Dapper.SqlMapper.Query<Project_info>(PersonalDB.DbConnecttion, findsql).SingleOrDefault();
                projjson = JsonConvert.SerializeObject(p);
            }
            else
            {
                // Only the exact string "true" adds this workspace's type-1 projects, and they go
                // first in the result.
                if ("true".Equals(search_cloud))
                {
                    var query0 = SqlQuery<Project_info>.Builder(PersonalDB).AndWhere(m => m.pi_id, OperationMethod.Equality, pi_id).AndWhere(m => m.project_type, OperationMethod.Equality, "1");
                    List<Project_info> projs0 = TorreLor.Dapper.DapperEx.Query<Project_info>(PersonalDB, query0).ToList();
                    if (projs0 != null && projs0.Count() > 0)
                    {
                        projs.AddRange(projs0);
                    }
                }
                // Type-2 projects of the workspace are always added after any type-1 ones, sorted
                // with ProjNameComparer. For example, pi_id "x" with search_cloud "false" yields
                // only the sorted type-2 list.
                var query = SqlQuery<Project_info>.Builder(PersonalDB).AndWhere(m => m.pi_id, OperationMethod.Equality, pi_id).AndWhere(m => m.project_type, OperationMethod.Equality, "2");
                List<Project_info> projs1 = TorreLor.Dapper.DapperEx.Query<Project_info>(PersonalDB, query).ToList();
                if (projs1 != null && projs1.Count > 0)
                {
                    projs1.Sort(new ProjNameComparer());
                    projs.AddRange(projs1);
                }
                projjson = JsonConvert.SerializeObject(projs);
            }
            return projjson;
        }
        /// <summary>
        /// web项目列表窗口调用函数：来判断当前用户是否有创建项目的权限
        /// </summary>
        /// <param name="pi_id"></param>
        /// <returns></returns>
        public bool canCreateProject(string pi_id)
        {
            string user_id = main_userId;
            // Points the static ProjectParameter database at the singleton's PersonalDB before
            // checking the current user's right to add a project.
            ProjectParameter.PersonalDB = FrmMain.GetInstance().PersonalDB;
            var flag = ProjectParameter.CanAddProject(pi_id, user_id);
            if (!flag)
            {
                // On refusal, the user sees an info message here, and the page also receives
                // false.
                FrmAlert.ShowInfo("权限被修改，无权限创建项目！");
                return false;
            }
            return true;
        }
        /// <summary>
        /// web窗口调用函数：告诉cs，去发邀请的页面(web)
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        public void projectMember(string pi_id, string proj_id)
        {
            // Sends the workspace id, the project id and the current user id to the page, which
            // opens the invitation view.
            cw.addCSharpToJsEventHandler("cstojs_projectmember", pi_id, proj_id, main_userId);
        }
        /// <summary>
        /// web窗口调用函数：根据项目LOGO，找到对应的图片，0：默认 1：自定义
        /// </summary>
        /// <param name="proj_logo"></param>
        /// <returns></returns>
        public string getProjLogo(string proj_logo)
        {
            // Returns whatever path or URL Global.initUserProjItemImage resolves for the logo
            // value.
            string fileurl = Global.initUserProjItemImage(proj_logo);
            return fileurl;
        }
        /// <summary>
        /// web窗口调用函数：h5页面，调用，更新项目的图片
        /// </summary>
        /// <param name="proj_id"></param>
        /// <param name="proj_logo"></param>
        public void updateProjLogo(string proj_id, string proj_logo)
        {
            // Only relays the new logo to the page as an event; nothing is stored locally here.
            cw.addCSharpToJsEventHandler("cstojs_UpdateProjLogo", proj_id, proj_logo);
        }

        /// <summary>
        /// web窗口调用函数：CS调用web提供的方法，删除项目后，跳转到当前项目中的私有项目.[main条件和cef条件任满足一个条件，进行跳转判断]
        /// </summary>
        /// <param name="current_pid">当前项目空间id</param>
        /// <param name="current_projid">当前项目id</param>
        public void skipToTheProject(string current_pid, string current_projid)
        {
            // Forwards both ids to the page, which performs the jump.
            cw.addCSharpToJsEventHandler("cstojs_SkipToTheProject", current_pid, current_projid);
        }

        #region 获取项目信息
        /// <summary>
        /// web窗口调用函数：根据项目id，获取项目名称
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        public string getProjName(string pi_id, string proj_id)
        {
            // Despite the name, this returns the whole cached project as indented camelCase JSON,
            // or an empty string when the project is not cached.
            Project_info proj = Cache.getProject(pi_id, proj_id);
            if (proj == null) return "";
            string jsonStr = JsonConvert.SerializeObject(proj, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings() { ContractResolver = new CamelCasePropertyNamesContractResolver() });
            if (!string.IsNullOrEmpty(jsonStr))
            {
                return jsonStr;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// web窗口调用函数：获取加入该项目组的所有用户【根据用户的真实性排序】
        /// </summary>
        /// <param name="proj_id">项目ID</param>
        /// <returns></returns>
        public string getJoinMember(string proj_id)
        {
            // Delegates to msgInfo.getJoinMember with two empty strings, and returns its result as
            // is.
            return msgInfo.getJoinMember("", "");
        }

        public bool IsMyDisk(string pi_id, string proj_id)
        {
            try
            {
                // True only for a cached project whose project_type is "1". A missing project or
                // any exception gives false.
                Project_info project = Cache.getProject(pi_id, proj_id);
                if (project == null) return false;
                if (project.project_type == "1")
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception)
            {

                return false;
            }

        }
        #endregion
    }
}
