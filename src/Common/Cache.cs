/*
 * Keeps local database copies of server data for the desktop client and answers lookups from those
 * copies, calling the server when a row is missing. initCacheThread takes four database handles
 * from FrmMain and starts two background workers. One loops forever through initCacheDatas, which
 * fetches one compressed bundle and writes project groups, projects, roles, file permissions,
 * staff, members, categories, skills and users to the base-data database. The other waits, then
 * pulls message caches for each project group. Within this class the database properties are set
 * only by initCacheThread, so the lookup methods depend on it running first.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorreLor.Client.model;
using TorreLor.Client.model.custemplate;
using TorreLor.Client.model.msginfo;
using TorreLor.Client.model.project;
using TorreLor.Client.model.projectitem;
using TorreLor.Client.Properties;
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Dapper.SQL;
using TorreLor.Model;
using TorreLor.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace TorreLor.Client.Common
{
    /// <summary>
    /// Nearly all members are static and shared by the UI thread and both workers.
    /// saveFile_ver_temp and removeFile_ver_temp are instance methods, but they still work on the
    /// static PersonalOtherDB.
    /// </summary>
    public class Cache
    {

        /// <summary>
        /// The logger is named after the declaring type, found through reflection, so log lines
        /// from every method here carry the same category.
        /// </summary>
        private static readonly ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());
        /// <summary>
        /// 标识sqlLite是否正在加载
        /// 当sqlLite数据在执行不可用,true:可用
        /// </summary>
        public static bool isLoadingSqlLite = false;
        public static bool searchDatasOK = false;

        public static string ClientCacheDatas = "";//客户端对应的所有缓存数据串
        public static BackgroundWorker cacheBw = null;
        public static BackgroundWorker cacheGlobalDataBw = null;
        /// <summary>
        /// Holds the latest users JSON string. It is set just before FrmMain.initAllUserToHtml is
        /// called, both by the progress handler and by initCacheDatas, where backslashes are
        /// stripped first.
        /// </summary>
        public static string AllUserInfoStr = "";

        public static List<ProjectItemMember> InjoinPIMember = new List<ProjectItemMember>();

        /// <summary>
        /// Most local lookups and inserts in this class go through this handle. It is filled from
        /// FrmMain in initCacheThread.
        /// </summary>
        public static DbBase PersonalOtherDB { get; set; }
        /// <summary>
        /// Copied from FrmMain in initCacheThread alongside the other handles; none of the methods
        /// here read it afterwards.
        /// </summary>
        public static DbBase PersonalOtherCacheDB { get; set; }
        /// <summary>
        /// Every InitDataBase.Cache*ToLocal call receives this handle, so each refreshed data set
        /// from the server bundle is written here.
        /// </summary>
        public static DbBase PersonalBaseDataCacheDB { get; set; }
        /// <summary>
        /// The search worker reads project groups and projects from this handle and writes the
        /// message cache into it.
        /// </summary>
        public static DbBase PersonalPublicSearchDB { get; set; }

        /// <summary>
        /// 在客户端程序初始化时，加载数据
        /// </summary>
        public static void initCacheThread()
        {
            // All four handles are copied before either worker starts, because both workers read
            // these static properties as soon as they run.
            PersonalOtherDB = FrmMain.GetInstance().PersonalOtherDB;
            PersonalOtherCacheDB = FrmMain.GetInstance().PersonalOtherCacheDB;
            PersonalBaseDataCacheDB = FrmMain.GetInstance().PersonalBaseDataDB;
            PersonalPublicSearchDB = FrmMain.GetInstance().PersonalPublicSearchDB;
            try
            {
                // A worker is created only when none exists or the previous one has finished.
                // cacheBw_DoWork never returns, so once started this worker stays busy and repeat
                // calls do not start a second refresh loop.
                if (cacheBw == null || !cacheBw.IsBusy)
                {
                    // A new BackgroundWorker is built each time rather than reused, so handlers
                    // are attached once per instance and never stack up on an old worker.
                    cacheBw = new BackgroundWorker();
                    cacheBw.WorkerReportsProgress = true;
                    cacheBw.WorkerSupportsCancellation = true;
                    cacheBw.DoWork += new DoWorkEventHandler(cacheBw_DoWork);
                    // Progress reports are raised on the thread that started the worker, which
                    // lets the handler update the main form. The handler expects the user JSON
                    // string as the report's UserState.
                    cacheBw.ProgressChanged += new ProgressChangedEventHandler(cacheBw_ProgressChanged);
                    cacheBw.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                logger.Error("initCacheBwThread:" + e);
            }
            // This block has its own try, so a failure starting the refresh worker does not stop
            // the search worker from starting.
            try
            {
                // The search worker's DoWork runs one pass and then ends, so a later call to
                // initCacheThread can start it again once it is idle.
                if (cacheGlobalDataBw == null || !cacheGlobalDataBw.IsBusy)
                {
                    cacheGlobalDataBw = new BackgroundWorker();
                    cacheGlobalDataBw.WorkerReportsProgress = true;
                    cacheGlobalDataBw.WorkerSupportsCancellation = true;
                    cacheGlobalDataBw.DoWork += new DoWorkEventHandler(cacheGlobalDataBw_DoWork);
                    cacheGlobalDataBw.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                logger.Error("initCacheGlobalDataBwThread:" + e);
            }
        }

        /// <summary>
        /// 报告进度更新项目人员名字
        /// </summary>
        private static void cacheBw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Only a non-empty string replaces AllUserInfoStr and re-renders the users in the main
            // form; an empty report changes nothing.
            string userInfoData = e.UserState.ToString();
            if (userInfoData == null || userInfoData.Length == 0)
            {

            }
            else
            {
                Cache.AllUserInfoStr = userInfoData;
                FrmMain.GetInstance().initAllUserToHtml();
            }
        }


        /// <summary>
        /// 更新人员列表缓存
        /// </summary>
        public static List<StaffInfo> RegroupStaffDatas(string staffDatas)
        {
            // Flattens a JSON array of nodes, each holding nodeId, nodeName and a staffList array,
            // into one list in which every staff entry carries its node's id and name. For
            // example,
            // [{nodeId:"n1",nodeName:"A",staffList:[s1,s2]},{nodeId:"n2",nodeName:"B",staffList:[]}]
            // yields s1 and s2, both tagged n1 and A. Node n2 adds nothing. If parsing fails part
            // way, the error is logged and the entries collected so far are returned.
            List<StaffInfo> StaffList = new List<StaffInfo>();
            try
            {
                JArray TempArr = JArray.Parse(staffDatas);
                foreach (JToken jToken in TempArr)
                {
                    string nodeId = jToken["nodeId"].ToString();
                    string nodeName = jToken["nodeName"].ToString();

                    // The staff list is reparsed from its string form, so a node without a
                    // staffList key throws and ends the whole loop through the outer catch.
                    JArray staffArr = JArray.Parse(jToken["staffList"].ToString());
                    if (staffArr.Count > 0)
                    {
                        // Staff entries are deserialized straight from the JSON, and the node
                        // fields are written afterwards, so any nodeId or nodeName inside a staff
                        // entry is overwritten.
                        List<StaffInfo> ModelList = JsonConvert.DeserializeObject<List<StaffInfo>>(staffArr.ToString());
                        foreach (StaffInfo nModel in ModelList)
                        {
                            nModel.nodeId = nodeId;
                            nModel.nodeName = nodeName;
                            StaffList.Add(nModel);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("[Cache]_RegroupStaffDatas Exception:", e);
                logger.Error(e.StackTrace);
            }
            return StaffList;
        }

        // 获取项目成员，
        private static List<Project_Member> GetProjetMember(JObject jo, string piID, string projectID)
        {
            List<Project_Member> project_Member = null;
            // The key joins pi and project ids with no separator between them. With KeyOfDatas
            // "datas", pi "P1" and project "7", the key is "datas_P17_MyProjMember". A missing key
            // makes the indexer return null and ToString throw, and the caller's catch logs that
            // as a project without members.
            string projectmembers = jo[ConstOperation.KeyOfDatas + "_" + piID + projectID + "_MyProjMember"].ToString();
            if (!string.IsNullOrEmpty(projectmembers))
            {
                // Returns null for an empty string. The caller's AddRange then throws, and that is
                // caught and logged the same way as a missing key.
                project_Member = JsonConvert.DeserializeObject<List<Project_Member>>(projectmembers);
            }
            return project_Member;
        }

        /// <summary>
        /// 重新构建工作表类型
        /// </summary>
        private static List<Sys_template> GetTopCategories(string jo)
        {
            // An empty or null input returns an empty list instead of null, so callers can
            // AddRange the result directly.
            List<Sys_template> TopCategories = new List<Sys_template>();
            if (!string.IsNullOrEmpty(jo))
            {
                TopCategories = JsonConvert.DeserializeObject<List<Sys_template>>(jo);
            }
            return TopCategories;
        }

        /// <summary>
        /// 获取登录用户对应的项目组权限
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public static string getUserProjItemRolePerms(string pi_id, string user_id)
        {
            Role_info roleModel = null;
            try
            {
                string sql = " select * from Role_info  where pi_id=@pi_id and  type=@type ";
                roleModel = PersonalOtherDB.DbConnecttion.Query<Role_info>(sql, new { pi_id = pi_id, type = "1" }).SingleOrDefault();
                if (roleModel == null)
                {
                    roleModel = new Role_info();
                    string[,] paramArr = { { "pi_id", pi_id }, { "user_id", user_id } };
                    string jsonStr = ServerOperation.doingMethod(ProjItemParameters.ProjectItemModel, ProjItemParameters.getPermsFromPItemByUser, paramArr);
                    string status = ToolUtils.getJson(jsonStr, ConstOperation.KeyOfStatus);
                    if (status.Equals(ServerResultStatus.S200))
                    {
                        string rolejson = ToolUtils.getJson(jsonStr, ConstOperation.KeyOfDatas);
                        JObject ja = ToolUtils.getJsonObj(rolejson);
                        roleModel = JsonConvert.DeserializeObject<Role_info>(rolejson);
                        if (roleModel != null)
                        {
                            bool result = PersonalOtherDB.Insert<Role_info>(roleModel);
                            // Insert success and failure are both written at error level, so these
                            // lines show up in the log whichever way the insert goes.
                            logger.Error(result ? "[Insert  Role_info]成功" : "[Insert  Role_info]失败");
                        }
                        // The server's own JSON is returned as is, not a re-serialization of the
                        // stored model, so fields that Role_info does not map still reach the
                        // caller.
                        return rolejson;
                    }
                }
                return JsonConvert.SerializeObject(roleModel);
            }
            catch (Exception e)
            {
                logger.Error("Cache.getUserProjItemRolePerms " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取登录用户对应的项目权限
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public static string getUserProjRolePerms(string pi_id, string proj_id, string user_id)
        {
            Role_info roleModel = null;
            string rolejson = "";
            try
            {
                string sql = " select * from Role_info  where pi_id=@pi_id and  proj_id=@proj_id ";
                roleModel = PersonalOtherDB.DbConnecttion.Query<Role_info>(sql, new { pi_id = pi_id, proj_id = proj_id }).SingleOrDefault();
                if (roleModel == null)
                {
                    rolejson = getPermsFromProj(pi_id, proj_id, user_id);
                    if (!string.IsNullOrEmpty(rolejson))
                    {
                        roleModel = JsonConvert.DeserializeObject<Role_info>(rolejson);
                        // A fetched role is stored locally so later calls for the same pi_id and
                        // proj_id are answered by the query above without a server round trip.
                        bool result = PersonalOtherDB.Insert<Role_info>(roleModel);
                        logger.Error(result ? "[Insert  Role_info]成功" : "[Insert  Role_info]失败");
                    }
                }
                else
                    rolejson = JsonConvert.SerializeObject(roleModel);

            }
            catch (Exception e)
            {
                rolejson = "";
                logger.Error("Cache.getUserProjRolePerms " + e.Message);
            }
            return rolejson;
        }

        /// <summary>
        /// 获取人员信息
        /// </summary>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public static StaffInfo getStaffInfoByUserId(string user_id)
        {
            StaffInfo staffInfo = null;
            try
            {
                string sql = " select * from StaffInfo  where acct_id=@user_id ";
                staffInfo = PersonalOtherDB.DbConnecttion.Query<StaffInfo>(sql, new { user_id = user_id }).SingleOrDefault();
                return staffInfo;
            }
            catch (Exception e)
            {
                logger.Error("Cache.getStaffInfoByUserId" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// 根据登陆名称或手机号码查询用户信息
        /// </summary>
        /// <param name="username">用户登录名或手机号</param>
        /// <returns></returns>
        public static StaffInfo getStaffInfoByUserName(string username)
        {
            StaffInfo staffInfo = null;
            try
            {
                // One parameter is compared against both username and phone. If the value matches
                // the username of one row and the phone of another, SingleOrDefault throws and
                // null is returned.
                string sql = " select * from StaffInfo  where username=@username or phone=@username ";
                staffInfo = PersonalOtherDB.DbConnecttion.Query<StaffInfo>(sql, new { username = username }).SingleOrDefault();
                return staffInfo;
            }
            catch (Exception e)
            {
                logger.Error("Cache.getStaffInfoByUserId" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// 从服务端获取项目对应的权限
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public static string getPermsFromProj(string pi_id, string proj_id, string user_id)
        {
            try
            {
                string[,] paramArr = { { "pi_id", pi_id }, { "proj_id", proj_id }, { "user_id", user_id } };
                string jsonStr = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.getMyProjPermission, paramArr);
                string status = ToolUtils.getJson(jsonStr, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    string rolejson = ToolUtils.getJson(jsonStr, ConstOperation.KeyOfDatas);
                    return rolejson;
                }

            }
            catch (Exception e)
            {
                logger.Error("Cache.getPermsFromProj ", e);
            }

            return "";
        }

        /// <summary>
        /// 获取文件权限信息列表
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="file_id"></param>
        /// <returns></returns>
        public static File_perms getFilePerms(string pi_id, string file_id, string user_id, string parentids)
        {
            File_perms FilePerm = null;
            try
            {
                string sql = " select * from File_perms  where Pi_id=@pi_id and  File_id=@file_id ";
                FilePerm = PersonalOtherDB.DbConnecttion.Query<File_perms>(sql, new { pi_id = pi_id, file_id = file_id }).SingleOrDefault();
                if (FilePerm == null)
                {
                    if (parentids != null && parentids.Length > 0)
                    {
                        string[] parentsIdArr = parentids.Split(',');
                        string parentfile_id = "";
                        // Walking from the end treats the last id in the chain as the closest
                        // parent, so the most specific inherited permission wins.
                        for (int i = parentsIdArr.Length - 1; i >= 0; i--)
                        {
                            parentfile_id = parentsIdArr[i];
                            sql = " select * from File_perms  where Pi_id=@pi_id and  File_id=@file_id ";
                            FilePerm = PersonalOtherDB.DbConnecttion.Query<File_perms>(sql, new { pi_id = pi_id, file_id = parentfile_id }).SingleOrDefault();
                            if (FilePerm != null)
                            {
                                return FilePerm;
                            }
                        }
                    }
                }
                return FilePerm;
            }
            catch (Exception e)
            {
                logger.Error("Cache.getFilePerms", e);
                return null;
            }
        }


        /// <summary>
        /// 获取项目信息
        /// </summary>
        /// <param name="proj_id"></param>
        /// <returns></returns>
        public static Project_info getProject(string pi_id, string proj_id)
        {
            Project_info project = null;
            try
            {
                string sql = " select * from Project_info  where pi_id=@pi_id and  proj_id=@proj_id ";
                project = PersonalOtherDB.DbConnecttion.Query<Project_info>(sql, new { pi_id = pi_id, proj_id = proj_id }).SingleOrDefault();
                if (project == null)
                {
                    project = new Project_info();
                    sql = " select * from  discard_project  where pi_id=@pi_id and  proj_id=@proj_id ";
                    // This query maps discard_project rows onto Project_info, so both tables must
                    // share the column names Project_info expects.
                    project = PersonalOtherDB.DbConnecttion.Query<Project_info>(sql, new { pi_id = pi_id, proj_id = proj_id }).SingleOrDefault();
                    if (project == null)
                    {
                        string[,] paramArr = { { "pi_id", pi_id }, { "proj_id", proj_id } };
                        string jsonStr = ServerOperation.doingMethod("ProjectModel", "getProjectInfoByPjId", paramArr);
                        string status = ToolUtils.getJson(jsonStr, ConstOperation.KeyOfStatus);
                        if (status.Equals(ServerResultStatus.S200))
                        {
                            string pjson = ToolUtils.getJson(jsonStr, ConstOperation.KeyOfDatas);
                            project = JsonConvert.DeserializeObject<Project_info>(pjson);
                            Discard_Project discard_Project = new Discard_Project();
                            // The same server JSON is deserialized a second time as
                            // Discard_Project, because that is the type whose table the insert
                            // writes to.
                            discard_Project = JsonConvert.DeserializeObject<Discard_Project>(pjson);
                            bool result = PersonalOtherDB.Insert<Discard_Project>(discard_Project);
                            logger.Info(result ? "[Insert  Discard_Project_info]成功" : "[Insert  Discard_Project_info]失败");
                        }
                    }
                }
                return project;
            }
            catch (Exception e)
            {
                logger.Error("Cache.getProject", e);
                return null;
            }
        }
        /// <summary>
        /// 获取项目信息。有则返回，没有不查询（在项目组界面显示项目信息）
        /// </summary>
        /// <param name="proj_id"></param>
        /// <returns></returns>
        public static Project_info getProjectOne(string proj_id)
        {
            Project_info project = null;
            try
            {
                string sql = " select * from Project_info  where  proj_id=@proj_id ";
                project = PersonalOtherDB.DbConnecttion.Query<Project_info>(sql, new { proj_id = proj_id }).SingleOrDefault();
                return project;
            }
            catch (Exception e)
            {
                logger.Error("Cache.getProject", e);
                return null;
            }
        }
        /// <summary>
        /// 获取项目组信息
        /// </summary>
        /// <param name="pi_id"></param>
        /// <returns></returns>
        public static ExProjItemInfo getProjItem(string pi_id)
        {
            ExProjItemInfo ExProjItem = null;
            try
            {
                string sql = " select * from ExProjItemInfo  where pi_id=@pi_id ";
                ExProjItem = PersonalOtherDB.DbConnecttion.Query<ExProjItemInfo>(sql, new { pi_id = pi_id }).SingleOrDefault();
                if (ExProjItem == null)
                {
                    string[,] paramArr = { { "pi_id", pi_id } };
                    string jsonStr = ServerOperation.doingMethod(ProjItemParameters.ProjectItemModel, ProjItemParameters.getProjItem, paramArr);
                    string status = ToolUtils.getJson(jsonStr, ConstOperation.KeyOfStatus);
                    if (status.Equals(ServerResultStatus.S200))
                    {
                        string pijson = ToolUtils.getJson(jsonStr, ConstOperation.KeyOfDatas);
                        ExProjItem = JsonConvert.DeserializeObject<ExProjItemInfo>(pijson);
                        return ExProjItem;
                    }
                }
                return ExProjItem;
            }
            catch (Exception e)
            {
                logger.Error("Cache.getProjItem" + e.Message);
                return null;
            }
        }



        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public static User_info getUser(string user_id)
        {
            User_info User = null;
            try
            {
                string sql = " select * from User_info  where User_id=@user_id ";
                User = PersonalOtherDB.DbConnecttion.Query<User_info>(sql, new { user_id = user_id }).SingleOrDefault();
                if (User == null)
                {
                    // Pre-creating an empty User_info is what gives callers a non-null object when
                    // the server does not answer 200. initMsgCache reads Name from the result
                    // without a null check.
                    User = new User_info();
                    string[,] paramArr = { { "user_id", user_id } };
                    string jsonStr = ServerOperation.doingMethod("UserModel", "getUserInfo", paramArr);
                    string dat = ToolUtils.getJson(jsonStr, ConstOperation.KeyOfDatas);
                    string status = ToolUtils.getJson(jsonStr, ConstOperation.KeyOfStatus);
                    if (status.Equals(ServerResultStatus.S200))
                    {
                        User = JsonConvert.DeserializeObject<User_info>(dat);
                        if (User != null)
                        {
                            bool result = PersonalOtherDB.Insert<User_info>(User);
                            logger.Error(result ? "[Insert  User_info]成功" : "[Insert  User_info]失败");
                            return User;
                        }
                    }
                }
                return User;
            }
            catch (Exception e)
            {
                logger.Error("Cache.getUser", e);
                return User;
            }
        }

        /// <summary>
        /// 获取工作表类型信息
        /// </summary>
        /// <param name="template_id"></param>
        /// <returns></returns>
        public static Sys_template getSysTemplate(string template_id)
        {
            Sys_template SysTemplate = null;
            try
            {
                string sql = " select * from sys_template  where template_id=@template_id ";
                SysTemplate = PersonalOtherDB.DbConnecttion.Query<Sys_template>(sql, new { template_id = template_id }).SingleOrDefault();
                if (SysTemplate == null)
                {
                    SysTemplate = new Sys_template();
                    string[,] paramArr = { { "template_id", template_id } };
                    string jsonStr = ServerOperation.doingMethod(SysTemplatePara.SysTemplateModel, SysTemplatePara.getSysTemplateInfo, paramArr);
                    string dat = ToolUtils.getJson(jsonStr, ConstOperation.KeyOfDatas);
                    string status = ToolUtils.getJson(jsonStr, ConstOperation.KeyOfStatus);
                    if (status.Equals(ServerResultStatus.S200))
                    {
                        SysTemplate = JsonConvert.DeserializeObject<Sys_template>(dat);
                        if (SysTemplate != null)
                        {
                            bool result = PersonalOtherDB.Insert<Sys_template>(SysTemplate);
                            logger.Error(result ? "[Insert  sys_template]成功" : "[Insert  sys_template]失败");
                            return SysTemplate;
                        }
                    }
                }
                return SysTemplate;
            }
            catch (Exception e)
            {
                logger.Error("Cache.getSysTemplate", e);
                return SysTemplate;
            }
        }


        /// <summary>
        /// Updates the stored row for the model's key through PersonalOtherDB.Update; the outcome
        /// is only logged.
        /// </summary>
        public static void updateUserInfo(string user_id, User_info userInfo)
        {
            try
            {
                bool result = PersonalOtherDB.Update<User_info>(userInfo);
                logger.Error(result ? "[Insert  User_info]成功" : "[Insert  User_info]失败");
            }
            catch (Exception e)
            {
                logger.Error("Cache.updateUserInfo", e);
            }
        }

        /// <summary>
        /// 查询文件是否存在： 
        /// 供客户端与web之间的通信，判断消息的控制
        /// </summary> 
        public string saveFile_ver_temp(string modifyArgs, string hashcode, string version)
        {
            JObject jsonModifyArgs = ToolUtils.getJsonObj(modifyArgs);
            // file_id is read before the try, so a modifyArgs value without file_id throws to the
            // caller instead of returning "exception".
            string file_id = jsonModifyArgs["file_id"].ToString();
            File_ver_temp File_ver_TempModel = null;
            try
            {
                string sql = " select * from File_ver_temp  where file_id=@file_id ";
                File_ver_TempModel = PersonalOtherDB.DbConnecttion.Query<File_ver_temp>(sql, new { file_id = file_id }).SingleOrDefault();
                if (File_ver_TempModel == null)
                {
                    File_ver_TempModel = new File_ver_temp();
                    File_ver_TempModel.file_id = file_id;
                    File_ver_TempModel.pi_id = jsonModifyArgs["pi_id"].ToString();
                    File_ver_TempModel.proj_id = jsonModifyArgs["proj_id"].ToString();
                    File_ver_TempModel.parent_id = jsonModifyArgs["parent_id"].ToString();
                    File_ver_TempModel.rev = jsonModifyArgs["rev"].ToString();
                    File_ver_TempModel.version = version;
                    // The timestamp is UTC, formatted with a 24-hour clock, for example
                    // "2024-01-05 13:07:09".
                    File_ver_TempModel.modify_time = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                    File_ver_TempModel.hashcode = hashcode;
                    if (File_ver_TempModel != null)
                    {
                        bool result = PersonalOtherDB.Insert<File_ver_temp>(File_ver_TempModel);
                        logger.Error(result ? "[Insert  File_ver_temp]成功" : "[Insert  File_ver_temp]失败");
                        if (result)
                            return "noExist";
                        else
                            return "exception";
                    }
                }
                else
                {
                    return "isExist";
                }

            }
            catch (Exception e)
            {
                logger.Error("Cache.saveFile_ver_temp", e);
            }
            return "exception";
        }

        /// <summary>
        /// 异常情况下的删除文件：
        /// 供客户端与web之间的通信，判断因异常情况下的情况
        /// </summary>
        public bool removeFile_ver_temp(string file_id)
        {
            try
            {
                string sql = " delete from  File_ver_temp  where file_id=@file_id ";
                int result = PersonalOtherDB.DbConnecttion.Execute(sql, new { file_id = file_id });
            }
            catch (Exception e)
            {
                logger.Error("Cache.removeFile_ver_temp", e);
            }
            return true;
        }

        /// <summary>
        /// Finds the user's personal disk, which is the local project with project_type '1'.
        /// Otherwise it asks the server using FrmMain's main_userId. The server result is not
        /// stored. A non-200 reply gives an empty Project_info, and an exception gives null.
        /// </summary>
        public static Project_info GetMyDiskInfo()
        {
            Project_info project = null;
            try
            {
                string sql = "select * from project_info where project_type='1'";
                project = PersonalOtherDB.DbConnecttion.Query<Project_info>(sql).SingleOrDefault();
                if (project == null)
                {
                    project = new Project_info();
                    string[,] paramArr = { { "user_id", FrmMain.GetInstance().main_userId } };
                    string jsonStr = ServerOperation.doingMethod("ProjectModel", "getPersionDisk", paramArr);
                    string status = ToolUtils.getJson(jsonStr, ConstOperation.KeyOfStatus);
                    if (status.Equals(ServerResultStatus.S200))
                    {
                        string pjson = ToolUtils.getJson(jsonStr, ConstOperation.KeyOfDatas);
                        project = JsonConvert.DeserializeObject<Project_info>(pjson);
                        return project;
                    }
                }
                return project;
            }
            catch (Exception e)
            {
                logger.Error("Cache.GetMyDiskInfo", e);
                return null;
            }
        }

        /// <summary>
        /// A local-only lookup that never calls the server. It returns null both when the group is
        /// missing and when the query fails.
        /// </summary>
        public static ExProjItemInfo GetLocalExProjItemInfo(string pi_id)
        {
            ExProjItemInfo extProjItem = null;
            try
            {
                string sql = " select * from exprojiteminfo where pi_id=@pi_id ";
                extProjItem = PersonalOtherDB.DbConnecttion.Query<ExProjItemInfo>(sql, new { pi_id = pi_id }).SingleOrDefault();
            }
            catch (Exception e)
            {
                logger.Error("Cache.GetLocalExProjItemInfo", e);
            }
            return extProjItem;
        }

        /// <summary>
        /// 判断是项目管理员
        /// </summary>
        /// <param name="pi_id">项目组ID</param>
        /// <returns></returns>
        public static bool IsPiManager(string pi_id, string user_id)
        {
            Role_info roleModel = null;
            try
            {
                string sql = "select * from role_info where pi_id=@pi_id and type=1 and role_id LIKE '%ProjectItemRoleId%'";
                roleModel = PersonalOtherDB.DbConnecttion.Query<Role_info>(sql, new { pi_id = pi_id }).SingleOrDefault();
                if (roleModel != null)
                {
                    return roleModel == null ? false : true;
                }
                else
                {
                    string jsonStr = "";
                    string[,] paramArr = { { "pi_id", pi_id } };
                    jsonStr = ServerOperation.doingMethod(ProjItemParameters.ProjectItemModel, ProjItemParameters.getAdminOrCreatorPi, paramArr);
                    string status = ToolUtils.getJson(jsonStr, ConstOperation.KeyOfStatus);
                    if (status.Equals(ServerResultStatus.S200))
                    {
                        string rolestr = ToolUtils.getJson(jsonStr, ConstOperation.KeyOfDatas);
                        string creatorId = ToolUtils.getJson(rolestr, "creatorId");
                        if (creatorId.Equals(user_id))
                        {
                            return true;
                        }
                        else
                        {
                            string adminsId = ToolUtils.getJson(rolestr, "adminsId");
                            // adminsId is read as a JSON array string of objects with a user_id
                            // field. A missing or non-array value throws and leads to false
                            // through the catch.
                            JArray TempArr = JArray.Parse(adminsId);
                            foreach (JToken jToken in TempArr)
                            {
                                if (jToken["user_id"].ToString() == user_id)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                logger.Error("Cache.IsPiManager", e);
                return false;
            }
        }

        /// <summary>
        /// 检测缓存是否需要更新技能标签
        /// </summary>
        /// <returns></returns>
        public static string getSkillsPrompt()
        {
            string skillid = "";

            try
            {
                string sql = string.Format("select * from skills_prompt");
                List<Skills_Prompt> skillsPrompt = PersonalOtherDB.DbConnecttion.Query<Skills_Prompt>(sql).ToList();
                if (skillsPrompt != null && skillsPrompt.Count() > 0)
                {
                    skillid = skillsPrompt.Max(w => w.skills_id).ToString();
                }
                else
                {
                    skillid = "0";
                }
            }
            catch (Exception ex)
            {
                logger.Error("[getSkillsPrompt]异常：", ex);
                skillid = "0";
            }
            return skillid;
        }

        /// <summary>
        /// Serializes initCacheDatas so the background loop and a direct caller never rebuild the
        /// shared lists and write the cache databases at the same time.
        /// </summary>
        public static object LockInitSqlite = new object();

        /// <summary>
        /// 获取数据
        /// </summary>
        private static void cacheBw_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            while (true)
            {
                isLoadingSqlLite = false;
                initCacheDatas(worker);
                isLoadingSqlLite = true;
                Thread.Sleep(ConstOperation.base_data);
            }
        }
        /// <summary>
        /// These lists hold the data parsed in the current refresh pass.
        /// initUserProjItem_ProjList_MyProjPerms_FilePerms clears them at its start, so they never
        /// carry rows over from an earlier pass.
        /// </summary>
        private static List<User_info> UserInfos = new List<User_info>();
        private static List<ExProjItemInfo> ExProjItems = new List<ExProjItemInfo>();
        private static List<Project_info> Projects = new List<Project_info>();
        private static List<Role_info> Roles = new List<Role_info>();
        private static List<File_perms> FilePermList = new List<File_perms>();
        private static List<StaffInfo> StaffList = new List<StaffInfo>();
        private static List<Project_Member> listProjectMember = new List<Project_Member>();
        private static List<Sys_template> TopCategories = new List<Sys_template>();
        private static List<Skills_Prompt> skillsPrompt = new List<Skills_Prompt>();

        /// <summary>
        /// Fetches and applies one full cache bundle. A call with a null worker returns at once
        /// unless isLoadingSqlLite is true. That means outside code can trigger a refresh only
        /// between background passes, and never before the first pass has finished. The worker and
        /// outside callers then share LockInitSqlite.
        /// </summary>
        public static void initCacheDatas(BackgroundWorker Worke)
        {
            if (!isLoadingSqlLite && Worke == null)
                return;
            lock (LockInitSqlite)
            {
                try
                {
                    string maxSkills = "0";
                    // A MAX_SKILLS of "0" means no skill id is known yet. It is then read from the
                    // local skills table once and kept in ConstOperation for later passes.
                    if (ConstOperation.MAX_SKILLS == "0")
                    {
                        maxSkills = getSkillsPrompt();
                        ConstOperation.MAX_SKILLS = maxSkills;
                    }
                    else
                    {
                        maxSkills = ConstOperation.MAX_SKILLS;
                    }
                    string sResult = "";
                    //参数，参数值
                    string[,] paramArr = { { "user_id", ConstOperation.User_Id }, { "MaxSkills", maxSkills },{"modelmethod","getReleteUserInfos,getCanSeeProjItem,getPermInfoFromPItemByUser,getProjByUserId,getMyProjPermission,getUserAllPerms,getMyProjMember,getServerList,getAllTopCategory,getAllSkillsPrompt"} ,{"dataCompress","1"}};
                    sResult = ServerOperation.doingMethod("ClientCacheModel", "getClientCacheData", paramArr);
                    string status = ToolUtils.getJson(sResult, ConstOperation.KeyOfStatus);
                    if (!status.Equals(ServerResultStatus.S200))
                    {
                        // A non-200 status leaves every local table as it was from the previous
                        // pass.
                        return;
                    }
                    string datasjson =ToolUtils.getJson(sResult, ConstOperation.KeyOfDatas);
                    sResult = ToolUtils.UnZip(datasjson);
                    if (sResult != null && sResult.Length > 0)
                    {
                        JObject dataObj = (JObject)JsonConvert.DeserializeObject(sResult);
                        // Projects, roles, permissions, staff, members, categories and skills are
                        // applied before users. The users part is read from the same unzipped
                        // object below.
                        initUserProjItem_ProjList_MyProjPerms_FilePerms(dataObj);
                        /*执行更新用户信息*/
                        string sUserInfoData = dataObj[ConstOperation.KeyOfDatas + "_UsersInfo"].ToString();
                        if (sUserInfoData != null && sUserInfoData.Length > 0)
                        {
                            // Every backslash is removed before the JSON is shown in the main form
                            // or parsed, so escaped quotes inside the user data become plain
                            // quotes.
                            sUserInfoData = sUserInfoData.Replace("\\", "");
                            Cache.AllUserInfoStr = sUserInfoData;
                            FrmMain.GetInstance().initAllUserToHtml();
                            initUserInfo(sUserInfoData);
                        }
                    }
                }
                catch (Exception e)
                {
                    logger.Error("分解缓存、更新用户信息", e);
                }
            }
        }


        /// <summary>
        /// Rebuilds the per-pass lists from the unzipped bundle and writes each one to the
        /// base-data database. Each project group has its own keys: KeyOfDatas_{pi}_ProjItemPerms,
        /// _ProjList and _FilePerms. Each project uses KeyOfDatas_{pi}{proj}_MyProjPerm and
        /// _MyProjMember, with no separator between the two ids. Staff, categories and skills have
        /// their own keys. Failures inside one project group are logged and do not stop the others.
        /// </summary>
        public static void initUserProjItem_ProjList_MyProjPerms_FilePerms(JObject CacheData)
        {
            try
            {
                ExProjItems.Clear();
                Projects.Clear();
                Roles.Clear();
                FilePermList.Clear();
                StaffList.Clear();
                listProjectMember.Clear();
                TopCategories.Clear();
                skillsPrompt.Clear();
                string status = CacheData[ConstOperation.KeyOfStatus].ToString();
                // These keys are read before the status check, so a bundle missing either key
                // throws into the outer catch and nothing is written.
                string exProjItemResult = CacheData[ConstOperation.KeyOfDatas + "_ProjItemList"].ToString();
                string skillsVResult = CacheData[ConstOperation.KeyOfDatas + "_skills"].ToString();
                if (!ServerResultStatus.S200.Equals(status))
                {
                    return;
                }
                ExProjItems = JsonConvert.DeserializeObject<List<ExProjItemInfo>>(exProjItemResult);
                // The project group list is written at once, before the per-group data is parsed,
                // so it is kept even if a later step in this pass fails.
                InitDataBase.CacheExProjItemInfoToLocal(PersonalBaseDataCacheDB, ExProjItems);
                //显示用的项目组列表
                string result = "";
                StringBuilder strb = new StringBuilder();
                if (ExProjItems != null && ExProjItems.Count > 0)
                {
                    // Each ExProjItemInfo is used through its Projitem_info base, which provides
                    // pi_id and use_flag.
                    foreach (Projitem_info projItem in ExProjItems)
                    {
                        string pi_id = projItem.pi_id;
                        try
                        {
                            result = CacheData[ConstOperation.KeyOfDatas + "_" + pi_id + "_ProjItemPerms"].ToString();
                            if (!string.IsNullOrEmpty(result))
                            {
                                Role_info roleModel = JsonConvert.DeserializeObject<Role_info>(result);
                                // Contains relies on Role_info's equality, so whether a repeated
                                // role is skipped depends on how that type compares instances.
                                if (!Roles.Contains(roleModel))
                                {
                                    Roles.Add(roleModel);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            logger.Error(e.Message);
                        }
                        //获取项目组下的项目
                        try
                        {
                            result = CacheData[ConstOperation.KeyOfDatas + "_" + pi_id + "_ProjList"].ToString();
                            if (!string.IsNullOrEmpty(result))
                            {
                                List<Project_info> ProjInfos = JsonConvert.DeserializeObject<List<Project_info>>(result);
                                if (ProjInfos != null && ProjInfos.Count > 0)
                                {
                                    //获取项目的权限
                                    foreach (Project_info projectInfo in ProjInfos)
                                    {
                                        string proj_id = projectInfo.proj_id;
                                        result = CacheData[ConstOperation.KeyOfDatas + "_" + pi_id + proj_id + "_MyProjPerm"].ToString();
                                        if (!string.IsNullOrEmpty(result))
                                        {
                                            Role_info roleInfo = JsonConvert.DeserializeObject<Role_info>(result);
                                            if (!Roles.Contains(roleInfo))
                                            {
                                                Roles.Add(roleInfo);
                                            }
                                        }
                                        try
                                        {
                                            // Members are gathered per project. A project with no
                                            // member key only logs a message, and its permissions
                                            // and the rest of the group are still processed.
                                            listProjectMember.AddRange(GetProjetMember(CacheData, pi_id, proj_id));
                                        }
                                        catch (Exception e)
                                        {
                                            logger.Error("项目id(" + proj_id + ")没有成员：" + e.Message);
                                        }
                                    }
                                    // Projects are added after their permissions and members have
                                    // been handled. Because of that, an exception while processing
                                    // one project's permissions leaves the whole group's projects
                                    // out of this pass.
                                    Projects.AddRange(ProjInfos);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            logger.Error(e.Message);
                            // continue skips this group's file permissions and its LIMIT check
                            // whenever its project list fails to parse.
                            continue;
                        }
                        //获取文件列表的权限

                        try
                        {
                            result = CacheData[ConstOperation.KeyOfDatas + "_" + pi_id + "_FilePerms"].ToString();
                            if (!string.IsNullOrEmpty(result))
                            {
                                List<File_perms> data = JsonConvert.DeserializeObject<List<File_perms>>(result);
                                FilePermList.AddRange(data);
                            }
                        }
                        catch (Exception e)
                        {
                            logger.Error(e.Message);
                        }

                        // Groups whose use_flag equals ProjItemParameters.LIMIT are collected as
                        // "id," entries. For example, groups P1 and P3 become "P1,P3," and then
                        // "P1,P3" after trimming below.
                        if (projItem.use_flag.Equals(model.projectitem.ProjItemParameters.LIMIT))
                        {
                            strb.Append(pi_id + ",");
                        }
                    }
                }
                if (strb.Length > 0)
                {
                    string _limit_piid = strb.ToString().TrimEnd(',');
                    // The ids are sent to the page's JavaScript in one event only when at least
                    // one limited group exists. When there is none, no event is raised.
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_addLimitProjItemToJS", new object[] { _limit_piid });
                }


                try
                {
                    /*获取人员信息*/
                    result = CacheData[ConstOperation.KeyOfDatas + "_StaffList"].ToString();
                    if (!string.IsNullOrEmpty(result))
                    {
                        // RegroupStaffDatas flattens the per-node staff lists and tags each entry
                        // with its node.
                        List<StaffInfo> TempArr = RegroupStaffDatas(result);
                        StaffList.AddRange(TempArr);
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e.Message);
                }

                try
                {
                    /*获取工作表类型*/
                    result = CacheData[ConstOperation.KeyOfDatas + "_TopCategories"].ToString();
                    if (!string.IsNullOrEmpty(result))
                    {
                        List<Sys_template> CategoriesList = GetTopCategories(result);
                        TopCategories.AddRange(CategoriesList);
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e.Message);
                }

                if (!string.IsNullOrEmpty(skillsVResult))
                {
                    skillsPrompt = JsonConvert.DeserializeObject<List<Skills_Prompt>>(skillsVResult);
                    // An empty skills list leaves MAX_SKILLS and the local skills as they are.
                    if (skillsPrompt != null && skillsPrompt.Count > 0)
                    {
                        // MAX_SKILLS moves to the newest skill id received, so the next request
                        // asks only for skills after it.
                        ConstOperation.MAX_SKILLS = skillsPrompt.Max(a => a.skills_id).ToString();
                        InitDataBase.CacheSkillsToLocal(PersonalBaseDataCacheDB, skillsPrompt);
                    }
                }
                // Each list is written whole to the base-data database after all groups are
                // parsed. Lists that stayed empty this pass are still passed in.
                InitDataBase.CacheProjectsToLocal(PersonalBaseDataCacheDB, Projects);
                InitDataBase.CacheRolesToLocal(PersonalBaseDataCacheDB, Roles);
                InitDataBase.CacheFilePermsToLocal(PersonalBaseDataCacheDB, FilePermList);
                InitDataBase.CacheStaffInfosToLocal(PersonalBaseDataCacheDB, StaffList);
                InitDataBase.CacheProjetMemberToLocal(PersonalBaseDataCacheDB, listProjectMember);
                InitDataBase.CacheTopCategoriesToLocal(PersonalBaseDataCacheDB, TopCategories);

            }
            catch (Exception e)
            {
                logger.Error("Cache.initUserProjItem", e);
            }
        }

        /// <summary>
        /// Parses the users JSON into a list, sets Sex to "1" wherever it is null or empty, and
        /// writes the list to the base-data database. Null or empty input does nothing, and a parse
        /// error is only logged.
        /// </summary>
        public static void initUserInfo(string result)
        {
            if (!string.IsNullOrEmpty(result))
            {
                try
                {
                    UserInfos.Clear();
                    // Deserializing replaces the list object, so the Clear just before it affects
                    // only the old instance.
                    UserInfos = JsonConvert.DeserializeObject<List<User_info>>(result);
                    List<User_info> haveImageList = UserInfos.Where(p => p.User_img != null).ToList();
                    UserInfos.Where(p => string.IsNullOrEmpty(p.Sex)).ToList().ForEach(p => { p.Sex = "1"; });
                    InitDataBase.CacheUsersToLocal(PersonalBaseDataCacheDB, UserInfos);
                }
                catch (Exception e)
                {
                    logger.Error("initUserInfo:" + e);
                }
            }
        }

        /// <summary>
        /// Runs a single pass of the search cache. It first waits the delay given by
        /// ToolUtils.GetSleepTime(20, 30), which moves this work away from client startup. An
        /// interrupted sleep is ignored, and the pass still runs.
        /// </summary>
        private static void cacheGlobalDataBw_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            try
            {
                //设置延迟启动线程
                int sleepTime = ToolUtils.GetSleepTime(20, 30);
                Thread.Sleep(sleepTime);

            }
            catch (Exception)
            { }
            initSearchCacheDatas(worker);
        }
        /// <summary>
        /// Waits until the public-search database holds project groups, checking every 2000 ms with
        /// no limit on the number of tries. Then, for each group, it builds the list of its
        /// projects' "pi_proj" ids and requests message data for them. Only the first group that
        /// has ids sends "firstCacha", which clears the earlier message cache before inserting.
        /// </summary>
        public static void initSearchCacheDatas(BackgroundWorker Worke)
        {
            int num = 0;
            try
            {
                List<ExProjItemInfo> ExProjItemInfoList = null;
                SqlQuery<ExProjItemInfo> q = SqlQuery<ExProjItemInfo>.Builder(PersonalPublicSearchDB);
                while (true)
                {
                    ExProjItemInfoList = PersonalPublicSearchDB.Query<ExProjItemInfo>(q).ToList();
                    if (ExProjItemInfoList == null || !(ExProjItemInfoList.Count() > 0))
                    {
                        logger.Error("正在获取项目组项目信息。。。");
                        Thread.Sleep(2000);
                    }
                    else
                        break;
                }
                if (ExProjItemInfoList != null && ExProjItemInfoList.Count > 0)
                {
                    foreach (Projitem_info piInfo in ExProjItemInfoList)
                    {
                        SqlQuery<Project_info> q2 = SqlQuery<Project_info>.Builder(PersonalPublicSearchDB);
                        // All projects are loaded and filtered in memory for each group, so the
                        // full project table is read once per project group.
                        List<Project_info> ProjInfo = PersonalPublicSearchDB.Query<Project_info>(q2).Where(m => m.pi_id == piInfo.pi_id).ToList();
                        string allids = "";
                        if (ProjInfo != null && ProjInfo.Count > 0)
                        {
                            StringBuilder sb = new StringBuilder();
                            foreach (var pj in ProjInfo)
                            {
                                string pi_id = pj.pi_id;
                                string proj_id = pj.proj_id;
                                // Projects with a blank pi_id or proj_id are left out of the id
                                // list. If every project of a group is blank, allids stays "" and
                                // the group is skipped without counting toward num.
                                if (pi_id.Trim(' ').Length == 0 || proj_id.Trim(' ').Length == 0)
                                {
                                    continue;
                                }
                                else
                                    sb.Append(pi_id + "_" + proj_id + ",");
                            }
                            // For group "A" with projects "1" and "2", allids becomes "A_1,A_2".
                            allids = sb.ToString().TrimEnd(',');
                        }
                        if (allids != "")
                        {
                            num++;
                            // num counts only groups that produced ids. The first such group gets
                            // "firstCacha", so the message tables are cleared once before the
                            // fresh data arrives, and later groups add to them.
                            if (num == 1)
                            {
                                addCacheForFileOrMsg(PersonalPublicSearchDB, allids, piInfo.pi_id, "firstCacha");
                            }
                            else
                            {
                                addCacheForFileOrMsg(PersonalPublicSearchDB, allids, piInfo.pi_id, "");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("加载缓存数据失败：", ex);
            }
        }

        /// <summary>
        /// Fetches the compressed message data for one project group and stores each kind present:
        /// chat messages as data_type "1", personal messages as "2", and common messages as "3". A
        /// non-200 status or an empty payload stores nothing.
        /// </summary>
        public static void addCacheForFileOrMsg(DbBase dbbase, string ids, string pi_id, string cachanum)
        {
            string[,] paramArr = { { "ids", ids }, { "pi_ids", pi_id }, { "modelmethod", "getMsgDatas" }, { "user_id", ConstOperation.User_Id } };
            string sResult = ServerOperation.doingMethod("ClientCacheModel", "getSearchCacheData", paramArr);
            string status = ToolUtils.getJson(sResult, ConstOperation.KeyOfStatus);
            if (!status.Equals(ServerResultStatus.S200))
            {
                return;
            }
            string datasjson=ToolUtils.getJson(sResult,ConstOperation.KeyOfDatas);
            sResult = ToolUtils.UnZip(datasjson);
            if (sResult != null && sResult.Length > 0)
            {
                JObject dataObj = (JObject)JsonConvert.DeserializeObject(sResult);
                // Property returns null for an absent key, so a reply may leave out any of the
                // three kinds without error.
                if (dataObj.Property("chatMsgDatas") != null)
                {
                    string chatMsgDatas = dataObj["chatMsgDatas"].ToString();
                    if (chatMsgDatas.Length > 0)
                    {
                        initMsgCache(dbbase, chatMsgDatas, "1", cachanum);
                    }
                }
                if (dataObj.Property("personMsgDatas") != null)
                {
                    string personMsgDatas = dataObj["personMsgDatas"].ToString();
                    if (personMsgDatas.Length > 0)
                    {
                        initMsgCache(dbbase, personMsgDatas, "2", cachanum);
                    }
                }
                if (dataObj.Property("commonMsgDatas") != null)
                {
                    string commonMsgDatas = dataObj["commonMsgDatas"].ToString();
                    if (commonMsgDatas.Length > 0)
                    {
                        // Common messages are always passed "firstCacha". Each call therefore
                        // deletes every type-3 row before inserting, so only the last group's
                        // common messages remain.
                        initMsgCache(dbbase, commonMsgDatas, "3", "firstCacha");
                    }
                }
            }
        }

        /// <summary>
        /// Replaces or adds file_info rows from a JSON array. "firstCacha" deletes the whole table
        /// first, and any other value adds to the existing rows. The batch insert and commit run
        /// inside one transaction.
        /// </summary>
        public static void initFileInfoCache(DbBase dbbase, string fileInfoStr, string cachanum)
        {
            try
            {
                if (cachanum.Equals("firstCacha"))
                {
                    string delsql = string.Format("delete from file_info;");
                    int delresult = dbbase.DbConnecttion.Execute(delsql);
                }
                List<File_info> fileInfoList = JsonConvert.DeserializeObject<List<File_info>>(fileInfoStr);
                var tran = dbbase.DbConnecttion.BeginTransaction();
                bool result = DapperEx.InsertBatch<File_info>(dbbase, fileInfoList, tran);
                logger.Error(result ? "[Insert  File_info]成功" : "[Insert  File_info]失败");
                tran.Commit();
            }
            catch (Exception ex)
            {
                logger.Error("[Insert  File_info]异常：", ex);
            }
        }
        /// <summary>
        /// Stores one kind of message for the search cache. "firstCacha" first deletes the rows of
        /// that data_type only. HTML is then stripped from scontent, every entry is tagged with
        /// data_type, and the batch is inserted in one transaction. For personal messages ("2")
        /// that contain a mention, the text is prefixed with the sender's name and the project
        /// name.
        /// </summary>
        public static void initMsgCache(DbBase dbbase, string msgInfoStr, string data_type, string cachanum)
        {
            try
            {
                string user_id = ConstOperation.User_Id;
                if (cachanum.Equals("firstCacha"))
                {
                    string delsql = "delete from msg_cache where data_type = @data_type;";
                    int delresult = dbbase.DbConnecttion.Execute(delsql, new { data_type = data_type });
                }
                List<Msg_cache> msgCacheList = JsonConvert.DeserializeObject<List<Msg_cache>>(msgInfoStr);
                // Select is lazy, so the ToList call is what makes the assignment run for every
                // message. Without it, no scontent or data_type would change.
                msgCacheList.Select(m => m.scontent = HtmlUtil.removeHTML(m.scontent)).ToList();
                msgCacheList.Select(m => m.data_type = data_type).ToList();

                if (data_type.Equals("2"))
                {
                    foreach (Msg_cache msgcache in msgCacheList)
                    {
                        // Content containing both "@" and "</span>" is treated as a mention. For
                        // example, sender Li in project Plan becomes "Li在\"Plan\"项目" followed by
                        // the stripped text.
                        if (msgcache.content.IndexOf("@") != -1 && msgcache.content.IndexOf("</span>") != -1)
                        {
                            // getUser and getProject may call the server and insert rows for each
                            // mention, so one batch can cause several round trips before the
                            // insert.
                            User_info userinfo = getUser(msgcache.send_id);
                            Project_info project = getProject(msgcache.pi_id, msgcache.proj_id);
                            msgcache.scontent = userinfo.Name + "在\"" + project.proj_name + "\"项目" + msgcache.scontent;
                        }
                    }
                }
                var tran = dbbase.DbConnecttion.BeginTransaction();
                bool result = DapperEx.InsertBatch<Msg_cache>(dbbase, msgCacheList, tran);
                logger.Error(result ? "[Insert  Msg_cache]成功" : "[Insert  Msg_cache]失败");
                tran.Commit();
            }
            catch (Exception ex)
            {
                logger.Error("[Insert  Msg_cache]异常：", ex);
            }
        }
        /// <summary>
        /// Applies one file event to the file_info table in FrmMain's PersonalDB. Delete and
        /// recycle-restore events drop the project's rows and reload its file list from the server.
        /// Add and copy events insert the file. Alter, rename and cut events insert the file when
        /// no row exists, and otherwise update only the columns that event affects. Other event
        /// types change nothing.
        /// </summary>
        public static void dealFileInfoCache(string datas)
        {
            try
            {
                string file_message_type = ToolUtils.getJson(datas, "file_msg_type");
                string projItemType = ToolUtils.getJson(datas, "type");
                string screate_time = ToolUtils.getJson(datas, "screate_time");
                string smodify_time = ToolUtils.getJson(datas, "smodify_time");
                string s_create_time = ToolUtils.getJson(datas, "create_time");
                string s_modify_time = ToolUtils.getJson(datas, "modify_time");
                var jsob = (JObject)JsonConvert.DeserializeObject(datas);
                // Timestamps prefer screate_time and smodify_time, and fall back to create_time
                // and modify_time when those are empty. The normalized JSON is then used to build
                // File_info.
                jsob["create_time"] = screate_time;
                if ("".Equals(screate_time))
                {
                    jsob["create_time"] = s_create_time;
                }
                jsob["modify_time"] = smodify_time;
                if ("".Equals(smodify_time))
                {
                    jsob["modify_time"] = s_modify_time;
                }

                if (file_message_type.Equals(MsgParameter.FILE_MSG_DELETE) || file_message_type.Equals(MsgParameter.RECYCLE_FILE_REBACK))
                {
                    string pi_id = ToolUtils.getJson(datas, "pi_id");
                    string proj_id = ToolUtils.getJson(datas, "proj_id");
                    string allids = pi_id + "_" + proj_id;
                    if (allids.Trim(' ').Length == 0)
                    {
                        return;
                    }
                    // The whole project's file rows are removed, not just the affected file, and
                    // then reloaded below from the server's current list for that project.
                    string delsql = "delete from file_info where proj_id = @proj_id;";
                    int delresult = FrmMain.GetInstance().PersonalDB.DbConnecttion.Execute(delsql, new { proj_id = proj_id });
                    string[,] paramArr = { { "ids", allids }, { "modelmethod", "getFileDatas" }, { "user_id", ConstOperation.User_Id } };
                    string sResult = ServerOperation.doingMethod("ClientCacheModel", "getSearchCacheData", paramArr);
                    string status = ToolUtils.getJson(sResult, ConstOperation.KeyOfStatus);
                    if (!status.Equals(ServerResultStatus.S200))
                    {
                        return;
                    }
                    string datasjson = ToolUtils.getJson(sResult, ConstOperation.KeyOfDatas);
                    sResult = ToolUtils.UnZip(datasjson);
                    if (sResult != null && sResult.Length > 0)
                    {
                        JObject dataObj = (JObject)JsonConvert.DeserializeObject(sResult);
                        string fileDatas = dataObj["fileDatas"].ToString();
                        if (fileDatas.Length > 0)
                        {
                            // The reloaded rows go through addFileInfoCache, which inserts into
                            // PersonalOtherDB rather than the PersonalDB handle the delete above
                            // used.
                            addFileInfoCache(fileDatas);
                        }
                    }
                }
                else if (file_message_type.Equals(MsgParameter.FILE_MSG_ADD) || file_message_type.Equals(MsgParameter.FILE_MSG_COPY))
                {
                    File_info fileInfo = JsonConvert.DeserializeObject<File_info>(jsob.ToString());
                    bool msgresult = DapperEx.Insert<File_info>(FrmMain.GetInstance().PersonalDB, fileInfo);
                    logger.Error(msgresult ? "[Insert  File_info]成功" : "[Insert  File_info]失败");
                }
                else if (file_message_type.Equals(MsgParameter.FILE_MSG_ALTER) || file_message_type.Equals(MsgParameter.FILE_MSG_RENAME) || file_message_type.Equals(MsgParameter.FILE_MSG_CUT))
                {
                    string file_id = ToolUtils.getJson(datas, "file_id");
                    string pi_id = ToolUtils.getJson(datas, "pi_id");
                    File_info fileInfo = JsonConvert.DeserializeObject<File_info>(jsob.ToString());
                    string sql = " select * from file_info where file_id=@file_id and pi_id=@pi_id ";
                    // The existing row is matched by file_id and pi_id. More than one match throws
                    // and ends the event in the catch below.
                    File_info f_info = FrmMain.GetInstance().PersonalDB.DbConnecttion.Query<File_info>(sql, new { file_id = file_id, pi_id = pi_id }).SingleOrDefault();
                    bool msgresult = false;
                    if (f_info == null)
                    {
                        msgresult = DapperEx.Insert<File_info>(FrmMain.GetInstance().PersonalDB, fileInfo);
                        logger.Error(msgresult ? "[Insert  File_info]成功" : "[Insert  File_info]失败");
                    }
                    else
                    {
                        // A rename keeps the stored modify_user, so the name update below writes
                        // the earlier user back instead of the sender of the event.
                        if (file_message_type.Equals(MsgParameter.FILE_MSG_RENAME))//名称修改，版本信息不用变
                        {
                            fileInfo.modify_user= f_info.modify_user;
                        }
                        if (file_message_type.Equals(MsgParameter.FILE_MSG_CUT))//剪切操作
                        {

                            // A cut uses toparent_id and toproj_id as the destination when they
                            // are present. When they are empty, it falls back to the event's own
                            // parent_id and proj_id.
                            string newparent_id = ToolUtils.getJson(datas, "toparent_id");

                            if (newparent_id.Equals("")||newparent_id.Equals(null))
                            {
                                f_info.parent_id = ToolUtils.getJson(datas, "parent_id");
                            }
                            else
                            {
                                f_info.parent_id = newparent_id;
                            }
                            string newproj_id = ToolUtils.getJson(datas, "toproj_id");
                            if (newproj_id.Equals("") || newproj_id.Equals(null))
                            {
                                f_info.proj_id = ToolUtils.getJson(datas, "proj_id");
                            }
                            else
                            {
                                f_info.proj_id = newproj_id;
                            }
                            f_info.modify_user = ToolUtils.getJson(datas, "user_id");
                            // A cut changes only the parent, project and modifier. Name, version
                            // and times stay as stored.
                            string updatesql = "update file_info set parent_id=@parent_id,modify_user=@modify_user,proj_id=@proj_id  where pi_id = @pi_id and file_id = @file_id;";
                            int updateresult = FrmMain.GetInstance().PersonalDB.DbConnecttion.Execute(updatesql, new { parent_id = f_info.parent_id, modify_user = f_info.modify_user, proj_id = f_info.proj_id, pi_id = f_info.pi_id, file_id = f_info.file_id });
                            if (updateresult > 0)
                            {
                                msgresult = true;
                            }
                        }
                        else if (file_message_type.Equals(MsgParameter.FILE_MSG_RENAME))//名称修改，版本信息不用变
                        {
                            string updatesql = "update file_info set name=@name,modify_user=@modify_user,modify_time=@modify_time  where pi_id = @pi_id and file_id = @file_id;";
                            int updateresult = FrmMain.GetInstance().PersonalDB.DbConnecttion.Execute(updatesql, new { name = fileInfo.name, modify_user = fileInfo.modify_user, modify_time = fileInfo.modify_time, pi_id = fileInfo.pi_id, file_id = fileInfo.file_id });
                            if (updateresult > 0)
                            {
                                msgresult = true;
                            }
                        }
                        else {
                            // Any other alter event updates version, size, modifier and modify
                            // time. msgresult becomes true only when at least one row was changed.
                            string updatesql = "update file_info set version= @version,size= @size,modify_user= @modify_user,modify_time= @modify_time  where pi_id = @pi_id and file_id = @file_id;";
                            int updateresult = FrmMain.GetInstance().PersonalDB.DbConnecttion.Execute(updatesql, new { version = fileInfo.version, size = fileInfo.size, modify_user = fileInfo.modify_user, modify_time = fileInfo.modify_time, pi_id = fileInfo.pi_id, file_id = fileInfo.file_id });
                            if (updateresult > 0)
                            {
                                msgresult = true;
                            }
                        }

                        logger.Error(msgresult ? "[Insert  File_info]成功" : "[Insert  File_info]失败");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("[Insert  File_info]异常：", ex);
            }
        }

        /// <summary>
        /// Bulk-inserts a JSON array of files into PersonalOtherDB inside one transaction, without
        /// deleting existing rows first. Errors are logged and not rethrown.
        /// </summary>
        public static void addFileInfoCache(string fileInfoStr)
        {
            try
            {
                List<File_info> fileInfoList = JsonConvert.DeserializeObject<List<File_info>>(fileInfoStr);
                var tran = PersonalOtherDB.DbConnecttion.BeginTransaction();
                bool result = DapperEx.InsertBatch<File_info>(PersonalOtherDB, fileInfoList, tran);
                logger.Error(result ? "[Insert  File_info]成功" : "[Insert  File_info]失败");
                tran.Commit();
            }
            catch (Exception ex)
            {
                logger.Error("[Insert  File_info]异常：", ex);
            }
        }
    }
}
