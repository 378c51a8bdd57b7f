/*
 * Wraps the client's project operations around one pattern. A method builds a two-column
 * name/value string array, sends it with ServerOperation.doingMethod under the ProjectModel module
 * (or the project-item module) and one of the operation names declared here, then reads the status
 * field of the JSON reply. On status 200 it either mirrors the data into the local ExProjItemInfo,
 * Project_info and Project_Member tables or forwards it to the embedded page through FrmMain's
 * addCSharpToJsEventHandler. Methods that query the local tables use the static PersonalDB, which
 * must be assigned first; delProject and quitProject assign it from their own argument before
 * cleaning up. Server-side changes always come first, and local rows are changed only after a 200
 * reply.
 */
using Alphaleonis.Win32.Filesystem;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Common.store;
using TorreLor.Client.Forms;
using TorreLor.Client.Module.project;
using TorreLor.Client.model.fileperms;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Dapper.SQL;
using TorreLor.Model;
using TorreLor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TorreLor.Client.model.project {
    /// <summary>
    /// Holds only static members, so every caller shares the same PersonalDB and img_name values.
    /// </summary>
    class ProjectParameter {
        /// <summary>
        /// The logger is keyed by the full name of the declaring type, found by reflection at type
        /// initialisation.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());

        public static string DEFAULTPRNAME = "我的第一个项目";

        /// <summary>
        /// Module name passed as the first argument of doingMethod for every project-side call
        /// here; the project-item calls use ProjItemParameters.ProjectItemModel instead.
        /// </summary>
        public static string ProjectModel = "ProjectModel";

        /// <summary>
        /// This and the operation-name strings that follow, down to getProjInfoByNum, are sent as
        /// the second argument of doingMethod, and each value is spelled the same as its field.
        /// </summary>
        public static string createProject = "createProject";

        public static string verifyPassword = "verifyPassword";

        public static string exitProject = "exitProject";

        public static string deleteProject = "deleteProject";

        public static string getProjectInfoByPjId = "getProjectInfoByPjId";

        public static string getProjectInfoWithPerm = "getProjectInfoWithPerm";


        public static string updateProject = "updateProject";

        public static string setProjManager = "setProjManager";

        public static string getAllProjMemberList = "getAllProjMemberList";

        public static string getMyProjPermission = "getMyProjPermission";

        public static string updateProjMember = "updateProjMember";

        public static string delProjMember = "delProjMember";

        public static string sendEmail = "sendEmail";

        public static string queryProjUserForUserId = "queryProjUserForUserId";

        //按项目获取成员列表 getProjMemberList
        public static string getProjMemberList = "getProjMemberList";

        // 根据user_id queryProjUserForUserId
        public static string getProjByUserId = "getProjByUserId";

        //根据pi_id获取所有项目列表信息getAllProjListByPiId
        public static string getAllProjListByPiId = "getAllProjListByPiId";

        //查看用户是否在易作业类下存在项目queryProjUserForPiId
        public static string queryProjUserForPiId = "queryProjUserForPiId";

        //批量添加项目中成员projInvMember
        public static string addProjMembersAndSendMsg = "addProjMembersAndSendMsg";

        public static string projInvMember = "projInvMember";

        //用户同意或拒绝添加到项目中agreeOrRefuseAddProj
        public static string agreeOrRefuseAddProj = "agreeOrRefuseAddProj";

        // 移交项目，验证密码并获取项目用户列表
        public static string verifyPswdAndGetPrMberList = "verifyPswdAndGetPrMberList";

        // 输入密码并批量检查用户在易作业是否存在  仅适用于新加入成员
        public static string getProMberAndGetPiAllMber = "getProMberAndGetPiAllMber";

        //获取已添加用户中还未在项目中中用户信息
        public static string getRoleAndPjMbIdAndAllPjMbList = "getRoleAndPjMbIdAndAllPjMbList";

        // 注销无效的用户电话号码 delInvSatuseProjMember
        public static string delInvSatuseProjMember = "delInvSatuseProjMember";

        public static string applyJoinProject = "applyJoinProject";

        public static string joinToProjByApply = "joinToProjByApply";

        public static string getProjInfoByNum = "getProjInfoByNum";

        public static string MEMBERFULL = "memberfull";

        public static string EXISTINPR = "existinpr";

        public static string HASINVITE = "hasinvite";

        public static string PRNOTEXIST = "prnotexist";

        /// <summary>
        /// NORMAL has the same text as the '1' member status that toCreateProject writes and
        /// getMemberIds filters on, although both of those use the literal directly.
        /// </summary>
        public static string INVITE = "0";

        public static string NORMAL = "1";

        /// <summary>
        /// getProjByPrNumber answers this number locally with status 201 and never asks the server
        /// about it.
        /// </summary>
        public static string PUBLIC_PROJ_NUMBER = "88888888";

        public const string SendMsg = "sendSMSForProj";

        /// <summary>
        /// Written and read inside the background task started by openFile, so its value is
        /// whatever the most recent upload chose; toCreateProject takes its own img_name parameter
        /// and does not read this field.
        /// </summary>
        private static string img_name = "";

        /// <summary>
        /// Must be set before any method here that queries the local tables, otherwise the first
        /// DbConnecttion access fails with a null reference.
        /// </summary>
        public static DbBase PersonalDB { get; set; }

        //根据piId获取用户加入的项目 
        public static JArray getProjListByPiId(string pi_id) {
            // Returns the parsed datas array on status 200 and null on any other status, so
            // callers must check for null rather than for an empty array.
            JArray jsonArray = new JArray();
            // Parameter arrays are always [n,2]: column 0 is the field name the server expects,
            // column 1 its value.
            string[,] paramsArr = new string[,] { { "pi_id", pi_id } };
            string re = ServerOperation.doingMethod(ProjectModel, getAllProjListByPiId, paramsArr);
            string status = ToolUtils.getJson(re, ConstOperation.KeyOfStatus);
            if (status.Equals(ServerResultStatus.S200)) {
                string datas = ToolUtils.getJson(re, ConstOperation.KeyOfDatas);
                jsonArray = ToolUtils.getJsonArrayObj(datas);
                return (JArray)jsonArray;
            }
            else {
                return null;
            }      
        }


        /// <summary>
        /// True only when the server replies 200; any other status, including an error reply, reads
        /// as "user not found under this project item".
        /// </summary>
        public static bool getProjUserForPiId(string pi_id, string user_id) {
            string[,] paramsArr = new string[,] { { "pi_id", pi_id }, { "user_id", user_id } };
            string re = ServerOperation.doingMethod(ProjectModel, queryProjUserForPiId, paramsArr);
            string status = ToolUtils.getJson(re, ConstOperation.KeyOfStatus);
            if (status.Equals(ServerResultStatus.S200)) {
                return true;
            } else {
                return false;
            }
        }

        //插入本地项目信息  项目传proj_id项目类传pi_id
        public static void insertLocalProjItemOrProj(string pi_id, string proj_id) {
            // With pi_id only, the project-item record is mirrored; with both ids, the project
            // record is mirrored further down. The two conditions exclude each other, and an empty
            // pi_id does nothing at all.
            if(!string.IsNullOrEmpty(pi_id) && string.IsNullOrEmpty(proj_id)) { // 项目类信息
                string[,] paramsArr = new string[,] { { "pi_id", pi_id } };
                string re = ServerOperation.doingMethod(TorreLor.Client.model.projectitem.ProjItemParameters.ProjectItemModel, TorreLor.Client.model.projectitem.ProjItemParameters.getProjItem, paramsArr);
                string status = ToolUtils.getJson(re, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200)) {
                    //更新本地信息
                    string sql = " select * from ExProjItemInfo  where pi_id=@pi_id ";
                    // SingleOrDefault gives null when no row exists and throws if two rows share
                    // the pi_id; an existing row is left as it is and is not refreshed from the
                    // reply.
                    ExProjItemInfo exProjItemInfo =PersonalDB.DbConnecttion.Query<ExProjItemInfo>(sql, new { pi_id = pi_id }).SingleOrDefault();
                    if(exProjItemInfo == null) {
                        string datas = ToolUtils.getJson(re, ConstOperation.KeyOfDatas);
                        exProjItemInfo = JsonConvert.DeserializeObject<ExProjItemInfo>(datas);
                        bool resultNum = PersonalDB.Insert<ExProjItemInfo>(exProjItemInfo);
                        Logger.Info(resultNum ? "[ProjectParameter  Insert  ExProjItemInfo]成功" : "[ProjectParameter  Insert  ExProjItemInfo]失败");
                    }
                }
            }
            // Only proj_id is used in the local lookup; pi_id just gates the branch and goes to
            // the server.
            if (!string.IsNullOrEmpty(pi_id) && !string.IsNullOrEmpty(proj_id)){
                string[,] paramsArr = new string[,] { { "pi_id", pi_id }, { "proj_id", proj_id } };
                string re = ServerOperation.doingMethod(ProjectModel, getProjectInfoByPjId, paramsArr);
                string status = ToolUtils.getJson(re, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200)) {
                    //更新本地信息
                    string sql = " select * from Project_info  where proj_id=@proj_id ";
                    Project_info projectInfo = PersonalDB.DbConnecttion.Query<Project_info>(sql, new { proj_id = proj_id }).SingleOrDefault();
                    // Insert happens only for a missing row, so calling this twice for the same
                    // project writes one row.
                    if (projectInfo == null) {
                        string datas = ToolUtils.getJson(re, ConstOperation.KeyOfDatas);
                        projectInfo = JsonConvert.DeserializeObject<Project_info>(datas);
                        bool resultNum = PersonalDB.Insert<Project_info>(projectInfo);
                        Logger.Info(resultNum ? "[ProjectParameter  Insert  Project_info]成功" : "[ProjectParameter  Insert  Project_info]失败");
                    }
                }
            }
        }

        /** 报Error的情况下 
         * tempPara = 服务器返回的对象
         * user_id 需要本地的user_id
         */
        public static void insertLocalProjItemOrProj(string pi_id, string proj_id, string user_id, string tempPara = null) {
            // Same branching as the two-argument overload, but the server is skipped when tempPara
            // already holds a reply, and user_id goes with the project-item request.
            if (!string.IsNullOrEmpty(pi_id) && string.IsNullOrEmpty(proj_id)) { // 项目类信息
                // Preset to 200 so that a supplied tempPara is treated as a successful reply
                // without any status check.
                string status = ServerResultStatus.S200;
                string datas = "";
                if(string.IsNullOrEmpty(tempPara)) {
                    string[,] paramsArr = new string[,] { { "pi_id", pi_id }, { "user_id", user_id } };
                    datas = ServerOperation.doingMethod(TorreLor.Client.model.projectitem.ProjItemParameters.ProjectItemModel, TorreLor.Client.model.projectitem.ProjItemParameters.getProjItem, paramsArr);
                    status = ToolUtils.getJson(datas, ConstOperation.KeyOfStatus);
                    // The fetched reply is cut down to its datas field here, which is what the
                    // deserialisation below expects.
                    datas = ToolUtils.getJson(datas, ConstOperation.KeyOfDatas);
                } else {
                    datas = tempPara;
                }

                if (status.Equals(ServerResultStatus.S200)) {
                    //更新本地信息
                    string sql = " select * from ExProjItemInfo  where pi_id=@pi_id ";
                    ExProjItemInfo exProjItemInfo = PersonalDB.DbConnecttion.Query<ExProjItemInfo>(sql, new { pi_id = pi_id }).SingleOrDefault();
                    if (exProjItemInfo == null) {
                        // A fetched response is reduced to its datas field above; a passed-in
                        // tempPara is deserialized as given. The first overload reads only the datas field.
                        exProjItemInfo = JsonConvert.DeserializeObject<ExProjItemInfo>(datas);
                        bool resultNum = PersonalDB.Insert<ExProjItemInfo>(exProjItemInfo);
                        Logger.Info(resultNum ? "[ProjectParameter  Insert  ExProjItemInfo]成功" : "[ProjectParameter  Insert  ExProjItemInfo]失败");
                    }
                }
            }
            // Unlike the branch above, datas keeps the whole reply (fetched or passed in), because
            // both the datas field and the projMemberList field are read from it below; a tempPara
            // for this branch must therefore be a full reply object.
            if (!string.IsNullOrEmpty(pi_id) && !string.IsNullOrEmpty(proj_id)) {
                string status = ServerResultStatus.S200;
                string datas = "";
                if(string.IsNullOrEmpty(tempPara)) {
                    string[,] paramsArr = new string[,] { { "pi_id", pi_id }, { "proj_id", proj_id } };
                    datas = ServerOperation.doingMethod(ProjectModel, getProjectInfoByPjId, paramsArr);
                    status = ToolUtils.getJson(datas, ConstOperation.KeyOfStatus);
                } else {
                    datas = tempPara;
                }

                if (status.Equals(ServerResultStatus.S200)) {
                    //更新本地信息
                    string sql = " select * from Project_info  where proj_id=@proj_id ";
                    Project_info projectInfo = PersonalDB.DbConnecttion.Query<Project_info>(sql, new { proj_id = proj_id }).SingleOrDefault();
                    if (projectInfo == null) {
                        string projectInfos = ToolUtils.getJson(datas, ConstOperation.KeyOfDatas);
                        projectInfo = JsonConvert.DeserializeObject<Project_info>(projectInfos);
                        bool resultNum = PersonalDB.Insert<Project_info>(projectInfo);
                        Logger.Info(resultNum ? "[ProjectParameter  Insert  Project_info]成功" : "[ProjectParameter  Insert  Project_info]失败");
                        // Members are stored only after the project row was inserted; if it
                        // already existed or the insert failed, the member list in the reply is
                        // ignored.
                        if(resultNum) {
                            // A bad member list is logged and dropped, and the project row just
                            // inserted stays in place.
                            try {
                                List<Project_Member> projMemberList = null;
                                string projMemberLists = ToolUtils.getJson(datas, ConstOperation.projMemberList);
                                if (!string.IsNullOrEmpty(projMemberLists)) {
                                    projMemberList = JsonConvert.DeserializeObject<List<Project_Member>>(projMemberLists);
                                    ProjectMemberDAL.Agree(projMemberList, PersonalDB);
                                }
                            } catch (Exception e) {
                                Logger.Info("[ProjectParameter  Insert  Project_member]失败===" + e);
                            }
                        }     
                    }
                }
            }
        }

        // piid projId都存在时 删除项目信息；piId存在时且projId为空时，删除该项目类下的所有项目
        public static bool delLocalProjItemOrProj(string pi_id, string proj_id, string callItMethod) {
            // Returns true when at least one local row was deleted. With pi_id only, it removes
            // the ExProjItemInfo row and, only if that removed something, every Project_info row
            // under the same pi_id. With both ids, it removes the one project by proj_id.
            // Project_Member rows are not touched here; delProject and quitProject delete the
            // current user's member row themselves. Outcomes are logged at error level whether the
            // delete succeeded or not.
            bool isOwn = false;
            if (!string.IsNullOrEmpty(pi_id) && string.IsNullOrEmpty(proj_id)) {
                string execSql = " delete from  ExProjItemInfo  where pi_id =@pi_id ";
                int result = PersonalDB.DbConnecttion.Execute(execSql, new { pi_id = pi_id });
                Logger.Error(result > 0 ? "[ProjectParameter.delProjItemOrProj  Delete  ExProjItemInfo]成功" : "[ProjectParameter.delProjItemOrProj  Delete  ExProjItemInfo]失败");
                if (result > 0) {
                    isOwn = true;
                        //结构变化删除Project_info中所有这个项目类的项目信息
                        execSql = " delete from  Project_info  where pi_id =@pi_id ";
                        result = PersonalDB.DbConnecttion.Execute(execSql, new { pi_id = pi_id });
                        Logger.Error(result > 0 ? "[ProjectParameter.delProjItemOrProj  Delete  Project_info]成功" : "[ProjectParameter.delProjItemOrProj  Delete  Project_info]失败");
                        Logger.Error("callItMethod=" + callItMethod + " and pi_id=" + pi_id  + " and proj_id=" + proj_id);
                }
            }
            if (!string.IsNullOrEmpty(pi_id) && !string.IsNullOrEmpty(proj_id)) {
                string execSql = " delete from  Project_info  where proj_id =@proj_id ";
                int result = PersonalDB.DbConnecttion.Execute(execSql, new { proj_id = proj_id });
                if (result > 0) {
                    isOwn = true;
                }
                Logger.Error(result > 0 ? "[ProjectParameter.delProjItemOrProj  Delete  Project_info]成功" : "[ProjectParameter.delProjItemOrProj  Delete  Project_info]失败");
                Logger.Error("callItMethod=" + callItMethod + " and pi_id=" + pi_id + " and proj_id=" + proj_id);
            }
            return isOwn;
        }
        /// <summary>
        /// Returns the raw server reply without checking its status, or an empty string if the call
        /// throws.
        /// </summary>
        public static string GetProjectInfoWithPerm(string pi_id, string proj_id, string user_id) {
            try {
                string[,] param = new string[,] { { "pi_id", pi_id }, { "proj_id", proj_id },{"user_id",user_id } };
                string jsonInfo = ServerOperation.doingMethod(ProjectModel, getProjectInfoWithPerm, param);
                return (string)jsonInfo;
            } catch (Exception e) {
                Logger.Error("[ProjectParameter]_GetProjectInfoWithPerm Exception", e);
                Logger.Error(e.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// Grants creation first to the project-item manager reported by FilePermsManage, then
        /// falls back to the single role_info row with type 1 for this pi_id.
        /// </summary>
        public static bool CanAddProject(string pi_id,string user_id) {
            FilePermsManage fileperm = new FilePermsManage();
            bool result = fileperm.IsPIManager(pi_id, user_id);

            if (result)
                return true;//默认项目类创建人为管理员

            string sql = "select * from  role_info  where pi_id=@pi_id  and type=1";
            // SingleOrDefault throws if more than one type-1 role exists for the pi_id, and that
            // exception is not caught here.
            var roleInfo = PersonalDB.DbConnecttion.Query<Role_info>(sql, new { pi_id = pi_id }).SingleOrDefault();
            if (roleInfo == null)
                return false;

            // A plain substring test on the stored permission text: "{'piaddpr':'true'}" passes,
            // while "{'piaddpr': 'true'}" with a space, or double quotes, does not.
            if (roleInfo.perm_type.IndexOf("'piaddpr':'true'") > -1) 
                return true;
            else
                return false;
            
        }

        /// <summary>
        /// Never returns null: a query failure is logged and an empty list is returned, which
        /// IsLastProject then reads as a last project.
        /// </summary>
        public static List<Project_info> GetProjectInfos(string pi_id) {
            List<Project_info> list = new List<Project_info>();
            try {

                string sql = "select * from project_info where pi_id=@pi_id";
                list.AddRange(PersonalDB.DbConnecttion.Query<Project_info>(sql, new { pi_id = pi_id }));

            } catch (Exception e) {
                Logger.Error("[ProjectParameter]_GetProjectInfo Exception", e);
            }
            return list;
        }


        /// <summary>
        /// Always ends in one cstojs_SetApplyWin call with three values (status, reply, logo URL);
        /// only the shape of those values depends on the path taken.
        /// </summary>
        public static void getProjByPrNumber(string proj_number) {
            string status;
            string photo;

            if (PUBLIC_PROJ_NUMBER.Equals(proj_number)) {
                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_SetApplyWin", new object[] { "201", "", "" });

            } else {
            string[,] paramsArr = new string[,] 
                {     
                    {"proj_number", proj_number}
                };
            string result = ServerOperation.doingMethod(ProjectModel, getProjInfoByNum, paramsArr);

            status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
            photo = "";
            if (status.Equals(ServerResultStatus.S200)) {
                // A 200 reply that names a project item rather than a project is passed on with
                // status 200 but an empty reply and no logo.
                string apply = ToolUtils.getJson(result, ConstOperation.isPitemOrProject);
                if (apply.Equals(ConstOperation.PROJECT)) {
                    photo = ToolUtils.getJson(result, "logo");
                    if (!photo.Equals("")) {
                        // A non-empty stored logo name is turned into a displayable address by
                        // Global.initUserProjItemImage before it goes to the page.
                        photo = Global.initUserProjItemImage(photo);
                    }
                } else {
                    result = "";
                }
                //js协议处理compose好参数
                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_SetApplyWin", new object[] { status, result, photo });
            }
            else {
                // On non-200 replies the raw reply is forwarded so the page can read the server's
                // own status and message.
                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_SetApplyWin", new object[] { status, result, "" });
            }
            }
        }


        //申请成为项目成员
        public static void applyToJoinProject(string proj_number, string remark) {
            // Runs two calls in sequence: existsUserInProjItem checks the number under the
            // project-item module, sending it as pi_number with isPitemOrProject set to project,
            // and only a 200 from it leads to applyJoinProject. Otherwise the first reply is
            // forwarded unchanged. Any exception is swallowed, and in that case the page receives
            // no result.
            string status;
            try {
                string[,] paramsArr = new string[,]
                {
                    {"pi_number", proj_number},
                    {"user_id", ConstOperation.User_Id},
                    {"isPitemOrProject", "project"}
                };
                string result = ServerOperation.doingMethod(TorreLor.Client.model.projectitem.ProjItemParameters.ProjectItemModel, TorreLor.Client.model.projectitem.ProjItemParameters.existsUserInProjItem, paramsArr);
                status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                string result1 = "";
                if (status.Equals(ServerResultStatus.S200)) {
                    // The user must be in Cache; if it is not, reading Name throws and the empty
                    // catch below ends the call silently.
                    User_info userInfo = Cache.getUser(ConstOperation.User_Id);
                    string user_name = userInfo.Name;
                    // Sent as the text "true" when Cache has staff information for the current
                    // user, and "false" otherwise.
                    string is_server = "false";
                    StaffInfo staffInfo = Cache.getStaffInfoByUserId(ConstOperation.User_Id);
                    if (staffInfo != null) {
                        is_server = "true";
                    }

                    string[,] paramsArr1 = new string[,]
                    {
                        {"is_server", is_server},
                        {"proj_number", proj_number},
                        {"send_id", ConstOperation.User_Id},
                        {"name", user_name},
                        {"remark", remark.Trim()}
                    };
                    result1 = ServerOperation.doingMethod(ProjectModel, applyJoinProject, paramsArr1);
                }
                else {                    
                    result1 = result;
                }

                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_ApplyJoinProjectResult", new object[] { result1 });

            } catch (Exception) {
            }
        }

        /// <summary>
        /// Builds a comma-joined id list from the active ('1') members of the projects returned by
        /// DapperEx.Query, then adds the current user. For example, members a1 and b2 with current
        /// user u9 give "a1,b2,u9"; if u9 was already a member, the result is "a1,b2,u9," with a
        /// trailing comma. The parameter shadows the static PersonalDB, so the static field is not
        /// needed for this method.
        /// </summary>
        public static string getMemberIds(DbBase PersonalDB) {
            string ids = "";
            List<Project_info> projectList = DapperEx.Query<Project_info>(PersonalDB).ToList();
            foreach (Project_info projInfo in projectList) {
                string pi_id = projInfo.pi_id;
                string proj_id = projInfo.proj_id;
                string sql = "select user_id from Project_Member where pi_id = @pi_id and proj_id = @proj_id and status = '1'";
                List<Project_Member> memberList = PersonalDB.DbConnecttion.Query<Project_Member>(sql.ToString(), new { pi_id = pi_id, proj_id = proj_id }).ToList();
                foreach (Project_Member pr in memberList) {
                    // Empty user ids are skipped, and an id is added only if IndexOf does not
                    // already find that text in the list.
                    if (!"".Equals(pr.user_id)) {
                        if (ids.IndexOf(pr.user_id) < 0) {
                            ids += pr.user_id + ",";
                        }
                    }
                }
            }
            if (ids.IndexOf(ConstOperation.User_Id) < 0) {
                ids += ConstOperation.User_Id;
            }
            return ids;
        }

        /// <summary>
        /// Missing user fields are sent as empty strings, but when the current user is not in Cache
        /// at all no callback is made.
        /// </summary>
        public static void getUserInfo(DbBase PersonalDB) {
            User_info u = Cache.getUser(ConstOperation.User_Id);
            string user_name = (u == null || u.Name == null) ? "" : u.Name;
            string email = (u == null || u.Email == null) ? "" : u.Email;
            string telephone = (u == null || u.Phone == null) ? "" : u.Phone;
            if (u != null)
                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_SetCreateProjectWin", new object[] { user_name, email, telephone });

        }

        //打开文件对话框 win:创建项目 info:项目信息界面
        public static void openFile(string winname) {
            // "create" and "info" select the page callback; any other winname leaves the callback
            // name empty.
            string witchJS = "";
            if ("create".Equals(winname)) {
                witchJS = "cstojs_ProjUploadLogoResult";
            } else if ("info".Equals(winname)) {
                witchJS = "cstojs_ProjInfoUploadLogoResult";
            }
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "jpg文件 | *.jpg|jpeg 文件 | *.jpeg|gif文件 | *.gif|png文件 | *.png|bmp 文件 | *.bmp";
            if (dialog.ShowDialog() == DialogResult.OK) {//项目logo
                // Returns without uploading when FrmMain.TimeAllowTips(15) is false, after the
                // user has already chosen a file.
                if (!FrmMain.GetInstance().TimeAllowTips(15)) return;
                string imgurl = dialog.FileName;

                FileInfo fileInfo = new FileInfo(dialog.FileName);
                // The limit is 1 * 1024 * 1024 = 1,048,576 bytes; a 1,048,577-byte file gets
                // status 201 and is not uploaded.
                if (fileInfo.Length > 1 * 1024 * 1024) {
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler(witchJS, new object[] { "201", "", "请上传3M以下图片","" });
                } else {
                    if (!string.IsNullOrEmpty(imgurl)) {
                        // The upload runs on a background task, so the result callback is raised
                        // from that task rather than from the dialog's thread. Every reply carries
                        // four values: status, image address, error text and stored file name.
                        Task.Factory.StartNew(() => {
                            // The stored name is a random id plus the extension reported by
                            // Doc.getDocType, so two uploads of the same file get different names.
                            img_name = ToolUtils.getRandomId() + "." + Doc.getDocType(imgurl);

                            Store store = new Store();
                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            dic.Add("localpath", imgurl);
                            dic.Add("filename", img_name);
                            string result;
                            result = store.UploadFile("", Store.UserImage, dic);
                            // Only a result field equal to "success" counts as uploaded; any other
                            // text, including an empty one, is reported as an upload error.
                            var msg = ToolUtils.getJson(result, "result");
                            if (!msg.Equals("success")) {
                                FrmMain.GetInstance().cw.addCSharpToJsEventHandler(witchJS, new object[] { "201", "", "上传图片出错","" });
                            }else {
                                string imgObsUrl = Global.initUserProjItemImage(img_name);
                                FrmMain.GetInstance().cw.addCSharpToJsEventHandler(witchJS, new object[] { "200", imgObsUrl, "", img_name });
                            }
                        });
                    }
                }
            }
        }

        //创建项目
        public static void toCreateProject(string pi_id,string img_name,string proj_name,string proj_info, string template_id) {
            // status and result are captured locals: the second delegate reads what the first
            // stored, so it relies on MainExec.Process running the server call before the
            // completion step.
            MainExec mainExec = new MainExec();
            string status = "";
            string result = "";
            mainExec.Process(delegate()
            {
                string[,] paramsArr = new string[,]     
                {     
                    {"pi_id", pi_id},
                    {"user_id", ConstOperation.User_Id},
                    {"logo", img_name},
                    {"proj_name", proj_name},
                    {"proj_info", proj_info},
                    {"storepath", Store.storepath},
                    { "proj_temp_type",template_id}
                };

                result = ServerOperation.doingMethod(ProjectModel, createProject, paramsArr);
                status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
            }, delegate()
            {
                if (status.Equals(ServerResultStatus.S200)) {
                    string proj_id = ToolUtils.getJson(result, "proj_id");
                    // Mirrors the new project locally through the two-argument overload, which
                    // fetches its details again with getProjectInfoByPjId and uses the static
                    // PersonalDB.
                    ProjectParameter.insertLocalProjItemOrProj(pi_id,proj_id);
                    Project_Member pm = new Project_Member();
                    pm.user_id = ConstOperation.User_Id;
                    pm.pi_id = pi_id;
                    pm.proj_id = proj_id;
                    pm.status = "1";
                    // The pattern uses 12-hour hh with no AM/PM marker and a one-digit month, so
                    // 14:05:09 on the 7th of March is stored as month 3, day 07, time 02:05:09.
                    pm.call_time = DateTime.Now.ToString("yyyy-M-dd hh:mm:ss");
                    ProjectMemberDAL.Insert(pm, PersonalDB);
                    FrmMain frmMain = FrmMain.GetInstance();
                    frmMain.piFocus(pi_id);
                    frmMain.mask_proj_id = proj_id;
                    frmMain.addProjItem();
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_ProjCreateResult", new object[] { "200", "" });
                } else {                    
                    string msg = "保存失败，请稍后重试！！";
                    // Only a 301 reply carries a server message to show; every other failure shows
                    // the fixed retry text.
                    if (status.Equals(ServerResultStatus.S301)) {
                        msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                    }

                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_ProjCreateResult", new object[] { "201", msg });
                }

            });
        }

        /// <summary>
        /// 判断是否拥有修更新项目信息的权限
        /// </summary>
        public static bool hasUpdateProjPerm(string pi_id, string proj_id) {
            // Checks in order: the owner of the project item, the owner of the project, then the
            // prupdatepr flag in the user's project role. Any missing cache entry or exception
            // gives false.
            try {
                ExProjItemInfo projItemInfo = Cache.getProjItem(pi_id);
                if (projItemInfo == null) {
                    return false;
                }

                if (projItemInfo.user_id.Equals(ConstOperation.User_Id)) {
                    return true;
                }

                Project_info pi = Cache.getProject(pi_id, proj_id);
                if (pi == null) return false;
                if (pi.user_id.Equals(ConstOperation.User_Id)) {
                    return true;
                }

                string roleinfo = Cache.getUserProjRolePerms(pi_id, proj_id, ConstOperation.User_Id);
                if ("".Equals(roleinfo)) return false;
                string pertype = ToolUtils.getJson(roleinfo, "perm_type");
                // The stored perm_type is normalised by Global.parsePerms before the flag is read,
                // and only the exact text "true" grants the permission.
                pertype = Global.parsePerms(pertype);
                string optype = ToolUtils.getJson(pertype, "prupdatepr");
                if ("true".Equals(optype))
                    return true;
                else
                    return false;
            } catch (Exception e) {
                Logger.Error(e.Message);
                return false;
            }
        }
        /// <summary>
        /// 拷贝项目编号
        /// </summary>
        public static void CopyNumber(string proj_number) {
            try {
                // Clipboard.SetDataObject throws when the calling thread is not STA or another
                // process holds the clipboard; either case is only logged.
                Clipboard.SetDataObject(proj_number);
            } catch (Exception e) {
                Logger.Error(e.Message);
            }
        }
        public static void updateProjectInfo(string pi_id, string proj_id, string proj_name, string proj_info, string logo,string proj_temp_type) {
            // Changes only the local Project_info row and the page title; no server call is made
            // here.
            try {
                //更新本地信息
                Project_info project_info = new Project_info();
                string sql = " select * from Project_info  where proj_id=@proj_id ";
                // If the row is missing, SingleOrDefault returns null and the next assignment
                // throws; the catch logs it and the page is not updated.
                project_info = PersonalDB.DbConnecttion.Query<Project_info>(sql, new { proj_id = proj_id }).SingleOrDefault();
                project_info.proj_name = proj_name.Trim();
                project_info.proj_info = proj_info.Trim();
                project_info.proj_temp_type = proj_temp_type;
                // An empty logo keeps the stored one, so callers pass an empty string to change
                // only the name, description and template type.
                if (!string.IsNullOrEmpty(logo)) {
                    project_info.logo = logo;
                }
                List<Project_info> projectInfoList = new List<Project_info>();
                projectInfoList.Add(project_info);
                bool resultNum = PersonalDB.UpdateBatch<Project_info>(projectInfoList);
                Logger.Info(resultNum ? "[Update  Project_info]成功" : "[Update  Project_info]失败");
               
                // The page receives the trimmed name that was saved, not the raw argument.
                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_UpdateProjName",new object[] { pi_id, proj_id, project_info.proj_name });
            } catch (Exception e) {
                Logger.Error(e);
            }
        }

        [Obsolete("移交项目，验证密码并获取项目成员列表")]
        public static void validateAndGetMemberList(string pi_id, string proj_id, string user_id, string password) {
            string[,] paramsArr = new string[,]     
                {     
                    {"user_id", user_id},
                    {"password", password },
                    {"pi_id", pi_id},
                    {"proj_id", proj_id}
                };
            string result = ServerOperation.doingMethod(ProjectModel, verifyPswdAndGetPrMberList, paramsArr);
            string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
            string json = "";
            string msg = "";
            // Reply mapping: 200 forwards the datas field, 301 forwards the server message, and
            // any other status sends the fixed wrong-password text. The page always receives
            // status, message and data in that order.
            if (status.Equals(ServerResultStatus.S200)) {
                json = ToolUtils.getJson(result, ConstOperation.KeyOfDatas);
            } else {                
                if(status.Equals(ServerResultStatus.S301)) {
                    msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                }else {
                    msg = "密码错误，请重新输入";
                }
            }
            FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_validateTurnResult", new object[] { status, msg, json });
        }


        [Obsolete("移交项目，执行移交请求")]
        public static void turnProjManager(string pi_id, string proj_id, string old_managerid, string new_managerid) {
            try {

                // Both users and the project must be in Cache; a missing entry throws on Name or
                // proj_name, and the catch logs it without sending cstojs_TurnResult.
                User_info acceptUser = Cache.getUser(new_managerid);
                User_info oldUser = Cache.getUser(old_managerid);
                string sendName = oldUser.Name;
                Project_info pi = Cache.getProject(pi_id, proj_id);

                string[,] paramsArr = new string[,]
                {
                    {"pi_id", pi_id},
                    {"proj_id", proj_id},
                    { "proj_Name", pi.proj_name },
                    {"user_id", new_managerid},
                    {"send_id", old_managerid},
                    { "sendName", sendName },
                    { "acceptName", acceptUser.Name }
                };
                string result = ServerOperation.doingMethod(ProjectModel, setProjManager, paramsArr);
                string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                string msg = "";
                if (status.Equals(ServerResultStatus.S200)) {
                    // On success the permissions are reloaded through FrmMain.GetProjInfoWithPerm
                    // for the old manager before the page is told the new creator's name.
                    FrmMain.GetInstance().GetProjInfoWithPerm(pi_id, proj_id, old_managerid);
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_SetProjCreaterName", new object[] { proj_id, acceptUser.Name });
                } else {                    
                    if(status.Equals(ServerResultStatus.S301)) {
                        msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                    }else {
                        msg = "交失败,请稍后重试";
                    }
                }

                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_TurnResult", new object[] { status, msg, acceptUser.Name });
            } catch (Exception e) {
                Logger.Error(e);
            }
        }
        //验证密码是否正确
        public static string validatePassword(string password) {
            string[,] paramsArr = new string[,]     
                {     
                    {"user_id", ConstOperation.User_Id},
                    {"password", password}
                };
            string result = ServerOperation.doingMethod(ProjectModel, verifyPassword, paramsArr);
            string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
            return status;
        }

        public static void delProject(string pi_id, string proj_id, DbBase commonDto, DbBase PersonalDB) {
                try {
                // Names are read from Cache before the server call; a missing project or user
                // throws here, and nothing is sent to the server.
                string proj_name = Cache.getProject(pi_id, proj_id).proj_name;
                string userName = Cache.getUser(ConstOperation.User_Id).Name;
                string[,] paramsArr = new string[,]     
                {     
                    {"pi_id", pi_id},
                    {"user_id", ConstOperation.User_Id},
                    {"userName",userName},
                    {"proj_id", proj_id},
                    {"projName",proj_name}
                };
                string result = ServerOperation.doingMethod(ProjectModel, deleteProject, paramsArr);
                    string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                string msg = "";
                // On 200 the project is removed from the transfer form if one is open, the static
                // PersonalDB is replaced by the argument, then the local project row and the
                // current user's member row are deleted, and all tabs are closed.
                if (status.Equals(ServerResultStatus.S200)) {
                    FrmNewTransForm FrmNewTransForm = FrmNewTransForm.GetInstance_Trans();
                    if(FrmNewTransForm != null) {
                        FrmNewTransForm.removepi(proj_id);
                    }
                    //更新本地文件
                    ProjectParameter.PersonalDB = PersonalDB;
                    bool isHas= ProjectParameter.delLocalProjItemOrProj(pi_id, proj_id, "[ProjectParameter]_delProject");
                    Project_Member pm = new Project_Member();
                    pm.user_id = ConstOperation.User_Id;
                    pm.pi_id = pi_id;
                    pm.proj_id = proj_id;
                    ProjectMemberDAL.Delete(pm, PersonalDB);
                    FrmMain frmMain = FrmMain.GetInstance();
                    frmMain.cw.addCSharpToJsEventHandler("cstojs_RemoveAllTab", new object[] { });
                } else {
                        msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                }

                // Sent on both paths: status 200 with an empty message, or the failure status with
                // the server's message.
                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_DelProjResult", new object[] { status, msg });
                } catch (Exception e) {
                Logger.Error(e);
                }
        }

        public static bool IsLastProject(string pi_id) {
            List<Project_info> list = GetProjectInfos(pi_id);
            // Counts local rows only, so zero projects also count as a last project.
            return list.Count <= 1;
        }
        public static void quitProject(string pi_id, string proj_id, string islastpr, DbBase CommonDB, DbBase PersonalDB) {
            try {
                // Only the exact string "true" takes this path. It hands the whole exit to
                // ProjItemParameters.quitProjItem after setting that class's static commonDto and
                // PersonalDB, which must be assigned before the call.
                if (islastpr == "true") {
                    CommonDto commonDto = new CommonDto();
                    commonDto.PiId = pi_id;
                    commonDto.ProjId = proj_id;
                    commonDto.UserId = ConstOperation.User_Id;
                    model.projectitem.ProjItemParameters.commonDto = commonDto;
                    model.projectitem.ProjItemParameters.PersonalDB = PersonalDB;
                    model.projectitem.ProjItemParameters.quitProjItem();
                    return;
                }
                string proj_name = Cache.getProject(pi_id, proj_id).proj_name;
                string userName = Cache.getUser(ConstOperation.User_Id).Name;
                string[,] paramsArr = new string[,]     
                {     
                    {"pi_id", pi_id},
                    {"user_id", ConstOperation.User_Id},
                    {"proj_id", proj_id},
                    {"proj_name", proj_name},
                    {"userName", userName}
                };
                string proj_info = ServerOperation.doingMethod(ProjectModel, exitProject, paramsArr);
                string status = ToolUtils.getJson(proj_info, ConstOperation.KeyOfStatus);
                // Success runs the same local cleanup as delProject and then opens the user centre
                // with the pi_id, proj_id and "1". A 301 reply shows the server message in an
                // alert, and any other status ends without a message.
                if (status.Equals(ServerResultStatus.S200)) {
                    FrmNewTransForm FrmNewTransForm = FrmNewTransForm.GetInstance_Trans();
                    if (FrmNewTransForm != null) {
                        FrmNewTransForm.removepi(proj_id);
                    }
                    //更新本地文件
                    ProjectParameter.PersonalDB = PersonalDB;
                    ProjectParameter.delLocalProjItemOrProj(pi_id, proj_id,"[ProjectParameter]_quitProject");
                    Project_Member pm = new Project_Member();
                    pm.user_id = ConstOperation.User_Id;
                    pm.pi_id = pi_id;
                    pm.proj_id = proj_id;
                    ProjectMemberDAL.Delete(pm, PersonalDB);
                    FrmMain frmMain = FrmMain.GetInstance();
                    frmMain.cw.addCSharpToJsEventHandler("cstojs_RemoveAllTab", new object[] { });
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_usercenter", new object[] { pi_id, proj_id, "1" });
                } else if(status.Equals(ServerResultStatus.S301)){
                    string msg = ToolUtils.getJson(proj_info, ConstOperation.KeyOfMsg);
                    ExAlert.GetInstance().ShowAlert(msg, FrmMain.GetInstance());
                }
            } catch (Exception e) {
                Logger.Error(e.Message);
            }
        }
    }
}
