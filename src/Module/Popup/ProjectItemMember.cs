/*
 * Turns the server's member reply for a shared project group into rows the embedded page can show,
 * and builds the JSON argument objects the page sends back when a member is deleted or given a new
 * role. GetMember reads the status, the role list, the caller's permissions and the member rows.
 * It hands each row to addOne, which decides per member whether it may be edited or deleted and
 * whether a staff member is present, then serializes everything and pushes it to the page through
 * the main form's script bridge. The argument builders read names from Cache, and the instance
 * field user_id, taken from the main form when the object is created, is always the sender.
 */
using Newtonsoft.Json;
using TorreLor.Client.Common;
using TorreLor.Client.model.project;
using TorreLor.Client.Module.project;
using TorreLor.Client.Util;
using TorreLor.Model;
using TorreLor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TorreLor.Client.Module.Popup
{
    public class ProjectItemMember
    {
        // 获取相应的日志文件
        private static readonly ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// Id of the signed-in user, read once at construction; the methods below use it as the
        /// sender, while parameters that are also called user_id mean the member being acted on.
        /// </summary>
        private string user_id = FrmMain.GetInstance().main_userId;

        /// <summary>
        /// 获取共享项目组的成员表
        /// 解析服务器返回的JSON数据
        /// </summary>
        public void GetMember(string result)
        {
            // These defaults are what the page receives when the status is not S200 or parsing
            // throws: empty member and role lists, initStatus false and both counts "0".
            bool serverFlag = false;
            string perms = string.Empty;
            string manager_id = string.Empty;
            List<MemberInfo> list = new List<MemberInfo>();
            List<Role_info> rolesDatas = new List<Role_info>();
            string pimember_perms = string.Empty;
            List<FrmMain.ProjectMember> pList = new List<FrmMain.ProjectMember>();

            var status = "";
            string userCount = "0";
            string userlimitSize = "0";
            try
            {
                string T_status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                status = T_status;
                // Only a status equal to S200 fills in the lists; any other status leaves the
                // defaults, and the reply still reaches the page below.
                if (ServerResultStatus.S200.Equals(T_status))
                {
                    string T_rolesDatas = ToolUtils.getJson(result, "rolesDatas");
                    if (!string.IsNullOrEmpty(T_rolesDatas))
                    {
                        // When rolesDatas is absent, the list stays empty instead of becoming
                        // null, so the page always gets an array.
                        rolesDatas = JsonConvert.DeserializeObject<List<Role_info>>(T_rolesDatas);
                    }

                    manager_id = ToolUtils.getJson(result, "user_id");
                    //生产perms转换
                    perms = Global.parsePerms(ToolUtils.getJson(result, "perms"));

                    userCount = ToolUtils.getJson(result, "userCount");
                    userlimitSize = ToolUtils.getJson(result, "user_number");

                    string t_datas = ToolUtils.getJson(result, ConstOperation.KeyOfDatas);
                    // The member rows come from the datas key; the guard below handles a null or
                    // empty result.
                    list = JsonConvert.DeserializeObject<List<MemberInfo>>(t_datas);
                    //超级管理员标识
                    if (list != null && list.Count > 0)
                    {
                        // Reset before the loop; addOne only ever sets it to true, so afterwards
                        // it is true when at least one member has staff info in the cache.
                        serverFlag = false;
                        //项目组成员管理编辑项目组权限
                        string t_pimember = ToolUtils.getJson(perms, "pimember");
                        foreach (var item in list)
                        {
                            addOne(ref serverFlag, manager_id, pList, t_pimember, item);
                        }
                    }
                    // OrderBy is a stable sort, so members with the same roleWeight keep the order
                    // the server sent.
                    pList = pList.OrderBy(m => m.roleWeight).ToList();
                }
                else if (ServerResultStatus.S301.Equals(T_status))
                {
                    string t_msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                }
            }
            catch (Exception)
            {
            }
            {
                // This block runs after the try whether or not it threw, so a parse failure still
                // answers the page, carrying whatever had been filled in before the exception.
                var roleDatas = rolesDatas;
                var projectMemberList = pList;
                var initStatus = serverFlag;
                var returnStatus = status;
                var total = userCount;
                var limitcount = userlimitSize;
                // The property names of this anonymous object become the JSON keys the page reads
                // (projectMemberList, roleDatas, initStatus, returnStatus, total, limitcount), so
                // renaming these locals changes the keys.
                var jsonDatas = new
                {
                    projectMemberList,
                    roleDatas,
                    initStatus,
                    returnStatus,
                    total,
                    limitcount
                };
                string json = JsonConvert.SerializeObject(jsonDatas);
                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_getProjectItemMemberList", new object[] { json });
            }
        }

        /// <summary>
        /// Builds the JSON the page sends with a delete request for member user_id in group pi_id.
        /// If the signed-in user or the group is not cached with an id, it returns the bare message
        /// text instead of JSON. Status "0" produces the object without proj_id; any other status
        /// adds an empty proj_id, and the two payloads are otherwise identical.
        /// </summary>
        public object getDeleteArgs(string pi_id, string user_id, string status)
        {
            string errorMessage = "";
            string isError = "200";
            User_info userInfo = Cache.getUser(this.user_id);
            if (null == userInfo.User_id)
            {
                errorMessage = "网络异常,请重试";
                isError = "201";
                return errorMessage;
            }
            string name = userInfo.Name;

            ExProjItemInfo projItemInfo = Cache.getProjItem(pi_id);
            if (null == projItemInfo.pi_id)
            {
                errorMessage = "网络异常,请重试";
                isError = "201";
                return errorMessage;
            }
            string pi_name = projItemInfo.pi_name;

            // Despite its name, opposite_id carries the display name of the member being removed.
            string opposite_id = Cache.getUser(user_id).Name;
            string caozuozhe = name;
            if ("0".Equals(status))
            {
                var args = new
                {
                    pi_id,
                    caozuozhe,
                    send_id = this.user_id,
                    accept_id = user_id,
                    opposite_id,
                    send_name = name,
                    pi_name,
                    receiver_id = user_id,
                    cmd = "delpimember",
                    isError,
                    errorMessage,
                    status
                };
                return JsonConvert.SerializeObject(args);
            }
            else
            {
                var args = new
                {
                    proj_id = "",
                    pi_id,
                    caozuozhe,
                    send_id = this.user_id,
                    accept_id = user_id,
                    opposite_id,
                    send_name = name,
                    pi_name,
                    receiver_id = user_id,
                    cmd = "delpimember",
                    isError,
                    errorMessage,
                    status
                };
                return JsonConvert.SerializeObject(args);
            }
        }

        /// <summary>
        /// 删除项目组成员
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="user_id"></param>
        public void DeletePIMember(string pi_id, string user_id)
        {
            // Removes only the local row matching both pi_id and user_id; no server request is
            // made here.
            Project_Member project_Members = new Project_Member() { pi_id = pi_id, user_id = user_id };
            ProjectMemberDAL.DeleteItem(project_Members, FrmMain.GetInstance().PersonalDB);
        }


        /// <summary>
        /// 设置更改项目组成员角色的参数
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="role_id"></param>
        /// <param name="user_id"></param>
        /// <param name="roleName"></param>
        /// <returns></returns>
        public object getUpdateRoleArgs(string pi_id, string role_id, string user_id, string roleName)
        {
            // Always returns JSON. A missing group or signed-in user sets isError "201" and the
            // message, but the full object is still sent with an empty pi_name or send_name. An
            // exception yields an object holding only isError and errorMessage.
            try
            {
                string isError = "200";
                string errorMessage = "";
                string pi_name = "";
                string name = "";
                ExProjItemInfo projItemInfo = Cache.getProjItem(pi_id);
                if (null == projItemInfo.pi_id)
                {
                    errorMessage = "网络异常,请重试";
                    isError = "201";
                }
                else
                {
                    pi_name = projItemInfo.pi_name;
                }
                User_info userInfo = Cache.getUser(this.user_id);
                if (null == userInfo)
                {
                    errorMessage = "网络异常,请重试";
                    isError = "201";
                }
                else
                {
                    name = userInfo.Name;
                }
                var args = new
                {
                    pi_id,
                    send_id = this.user_id,
                    accept_id = user_id,
                    pi_name,
                    send_name = name,
                    toRoleId = role_id,
                    toRoleName = roleName,
                    isError,
                    errorMessage
                };
                return JsonConvert.SerializeObject(args);
            }
            catch (Exception)
            {
                var args = new
                {
                    isError = "201",
                    errorMessage = "网络异常,请重试"
                };
                return JsonConvert.SerializeObject(args);
            }
        }

        //cstojs_projectItemMemberAlert
        public void ShowAlert(string message)
        {
            // The message is forwarded to the page unchanged.
            FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_projectItemMemberAlert", new object[] { message });
        }

        /// <summary>
        /// Converts one server row into a page row and appends it to pList. Example: with
        /// manager_id "m1", signed-in user "u1" and pimember_perms "true", a joined member "x"
        /// without staff info gets the row's role name, canEdit true, canDel true and userType 0.
        /// Member "m1" gets roleName "项目组管理员", canEdit false, canDel false and userType 1.
        /// </summary>
        internal void addOne(ref bool serverFlag, string manager_id, List<FrmMain.ProjectMember> pList, string pimember_perms, MemberInfo item)
        {
            bool isSuperAdmin = false;
            StaffInfo staffInfo = Cache.getStaffInfoByUserId(item.user_id);
            // A staff-info cache hit marks the member as super admin; that decides userType 2 and
            // raises serverFlag for the whole list.
            isSuperAdmin = staffInfo != null ? true : false;
            string user_id = item.user_id;
            string sex = item.sex;
            string name = item.name;
            string roleName = item.user_id == manager_id ? "项目组管理员" : item.role_name;
            // The status "邀请中" marks the member as not joined; any other status counts as joined.
            bool isJoined = item.status.Equals("邀请中") ? false : true;

            var status = item.status;
            // Editing needs all of these: a status other than "邀请中", not the manager, not the
            // signed-in user, and pimember_perms exactly "true". If any one fails, the result is
            // false.
            var canEdit = item.status.Equals("邀请中") ||
                item.user_id == manager_id || item.user_id == FrmMain.GetInstance().main_userId || pimember_perms != "true" ? false : true;
            // Deleting ignores permissions and invite status; only the manager and the signed-in
            // user are protected.
            var canDel = item.user_id == manager_id || item.user_id == FrmMain.GetInstance().main_userId ? false : true;
            // The manager check comes first, so a manager who also has staff info is still type 1.
            var userType = item.user_id == manager_id ? 1 : (isSuperAdmin ? 2 : 0);

            if (isSuperAdmin)
                serverFlag = true;

            pList.Add(
                new FrmMain.ProjectMember()
                {
                    user_id = item.user_id,
                    name = item.name,
                    sex = item.sex,
                    roleName = roleName,
                    isJoined = isJoined,
                    status = item.status,
                    canEdit = canEdit,
                    canDel = canDel,
                    userType = userType,
                    role_id=item.role_id
                });
        }
    }
}
