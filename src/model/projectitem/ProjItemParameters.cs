/*
 * Holds the status codes and server model and method names for project groups, along with the
 * helpers that use them. Server calls go through ServerOperation.doingMethod with a two-column
 * array of parameter names and values, and the status field of the JSON reply picks the branch.
 * tipProjItemLimit and updateLimitStatus share ad_tip rows in PersonalDB, so a limit tip is shown
 * at most once a day per group. Quitting is split in two steps: validatePassWord checks the
 * password and fills the static commonDto, then calls quitProjItem, which reads that shared state.
 */
using Alphaleonis.Win32.Filesystem;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Windows.Forms;
using TorreLor.Client.Common;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using TorreLor.Model;
using TorreLor.Dapper;
using TorreLor.Utils;
using TorreLor.Client.Module.project;

namespace TorreLor.Client.model.projectitem
{
    /// <summary>
    /// Every member is static except isFull, so callers need an instance only for that size check.
    /// </summary>
    class ProjItemParameters
    {

        private readonly static Utils.ILogger logger = LoggerFactory
                .GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

        public static string INVITE = "0"; // 存储服务器接受邀请状态，邀请状态

        public static string NORMAL = "1";// 存储服务器接受邀请状态，正常状态

        public static string CANCREATE = "0"; // 可以创建项目组

        public static string DEFAULTPINAME = "我的项目组"; // 项目组名称

        public static string TRIAL = "0"; // 项目组状态，试用状态

        public static string ENDOFTRIAL = "1"; // 项目组状态，试用过期

        public static string PAID = "2"; // 项目组状态，付费

        public static string OUTOFDATE = "3"; // 项目组状态，付费过期

        public static string LOCKED = "4"; // 项目组锁定

        public static string FIRSTPAY = "1"; // 首次购买

        public static string ADDSPACE = "2"; // 添加空间

        public static string EXADDSPACE = "3"; // 扩容空间

        public static string RENEW = "4"; // 续费

        public static string APPCREATE = "5"; // 应用界面创建项目组

        public static string OUTOFDATETIP = "(组内数据保存2个月，到期清除)"; // 到期信息

        public static string DISPLAY = "0"; // 研发小工具显示按钮

        public static string DEFAULTPRINV = "1"; // 加入默认项目邀请界面

        public static string TIPCREATPR = "2"; // 项目组创建项目提示文本

        public static string PRINV = "3"; // 加入项目邀请界面

        public static string PINOTEXIST = "pinotexist";

        public static string MEMBERFULL = "memberfull";

        /// <summary>
        /// JSON key that isFull reads from the getSizeAndCount reply.
        /// </summary>
        public static string ISFULL = "isFull";

        public static string LIMIT = "9";

        public static String emptyStr = "";

        public static String ProjectItemModel = "ProjectItemModel";

        public static String UserPayModel = "UserPayModel";

        public static String createProjItem = "createProjItem";

        public static String getSizeAndCount = "getSizeAndCount";

        public static String getProjItem = "getProjItem";

        public static String addPIMember = "addPIMember";

        public static String existsUserInProjItem = "existsUserInProjItem";

        public static String verifyPassword = "verifyPassword";

        public static String getPermsFromPItemByUser = "getPermsFromPItemByUser";

        public static String existsPIManager = "existsPIManager";

        public static String getPIMemberList = "getPIMemberList";

        public static String updateProjItem = "updateProjItem";

        public static String invPIMember = "invPIMember";

        public static String updatePIMember = "updatePIMember";

        public static String queryProjItemProd = "queryProjItemProd";

        public static String createDefaultPiProj = "createDefaultPiProj";

        public static String getReNewUrl = "getReNewUrl";

        public static String delMemberFromPiPr = "delMemberFromPiPr";

        public static String getPIPayFlag = "getPIPayFlag";

        public static String changeProdItemUseflag = "changeProdItemUseflag";

        /// <summary>
        /// Unlike the other method names, this is a compile-time constant, so it is inlined into
        /// callers and can be used in switch labels.
        /// </summary>
        public const String SemdMsg = "sendSMSForPitem";

        public static String getAdminOrCreatorPi = "getAdminOrCreatorPi";

        public static String setTopProjItemByUser = "setTopProjItemByUser";

        public static String delTopProjItem = "delTopProjItem";

        /// <summary>
        /// Local database used by the limit tip helpers and by quitProjItem, which also hands it to
        /// ProjectParameter; it must be assigned before those run.
        /// </summary>
        public static TorreLor.Dapper.DbBase PersonalDB { get; set; }

        /// <summary>
        /// Carries the group id and user id from validatePassWord to quitProjItem, so it must be
        /// set before quitProjItem runs.
        /// </summary>
        public static TorreLor.Model.CommonDto commonDto { get; set; }

        /// <summary>
        /// On S200 returns the reply's isFull field; on S301 it shows the server message in an
        /// alert over the given form and returns an empty string. Any other status, or any
        /// exception, also returns an empty string.
        /// </summary>
        public string isFull(string pi_id, Form form)
        {
            try
            {
                string[,] param = { { "pi_id", pi_id } };
                string result = TorreLor.Client.Common.ServerOperation.doingMethod(ProjectItemModel,
                       getSizeAndCount, param);
                string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                string msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                if (status.Equals(TorreLor.Client.Common.ServerResultStatus.S301))
                {
                    ExAlert.GetInstance().ShowAlert(msg, form);
                    return "";
                }
                else if (status.Equals(ServerResultStatus.S200))
                {
                    return ToolUtils.getJson(result, ISFULL);
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
                return "";
            }
        }

        /// <summary>
        /// Reads store_type from the cached group record and returns null when the cache has no
        /// entry for pi_id.
        /// </summary>
        public static string getStoreType(string pi_id)
        {
            String storeType = null;
            var projItem = Cache.getProjItem(pi_id);
            if (projItem != null)
            {
                storeType = projItem.store_type;
            }
            return storeType;
        }

        /// <summary>
        /// Looks for an ad_tip row keyed "limit" plus pi_id (for pi_id "42" the key is "limit42")
        /// with today's date, and raises the limit tip event only when no row exists. It writes no
        /// row itself, so the tip keeps showing until updateLimitStatus records it.
        /// </summary>
        public static void tipProjItemLimit(String pi_id, String tabName)
        {
            try
            {
                Ad_tip adTip = null;
                // The short date text depends on the current culture, and it must match the text
                // updateLimitStatus stores, because the lookup compares strings.
                String todayDate = DateTime.Now.ToShortDateString();
                String sql = "select * from ad_tip where key = @key and tip_time = @tip_time";
                // SingleOrDefault throws if more than one row matches; the catch below then ends
                // the method and no tip is shown.
                adTip = PersonalDB.DbConnecttion.Query<Ad_tip>(sql, new { key = "limit" + pi_id, tip_time = todayDate }, null, true, null, null)
                        .SingleOrDefault();
                if (adTip == null)
                {
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_showLimitTip",
                            new object[] { pi_id, tabName });
                }
            }
            catch (Exception e)
            { }
        }

        /// <summary>
        /// Inserts the same key and date that tipProjItemLimit looks up. The existence check stops
        /// a second call on the same day from adding a second row, which would make SingleOrDefault
        /// throw.
        /// </summary>
        public static void updateLimitStatus(String pi_id)
        {
            try
            {
                Ad_tip adTip = null;
                String todayDate = DateTime.Now.ToShortDateString();
                String sql = "select * from ad_tip where key = @key and tip_time = @tip_time";
                adTip = PersonalDB.DbConnecttion.Query<Ad_tip>(sql, new { key = "limit" + pi_id, tip_time = todayDate }, null, true, null, null)
                        .SingleOrDefault();
                if (adTip == null)
                {
                    adTip = new Ad_tip();
                    adTip.key = "limit" + pi_id;
                    adTip.tip_time = todayDate;
                    PersonalDB.Insert<Ad_tip>(adTip);
                }
            }
            catch (Exception e)
            { }
        }

        /// <summary>
        /// Sends the password with the current user id to verifyPassword. Any status other than
        /// S200 goes to the JS side through cstojs_validateFail; on S200 it fills commonDto and
        /// runs quitProjItem. The Boolean that quitProjItem returns is not used, so the user sees
        /// the outcome only through the events and alerts that quitProjItem raises.
        /// </summary>
        public static void validatePassWord(String password, String pi_id)
        {
            try
            {
                string[,] param = { { "password", password }, { "user_id", ConstOperation.User_Id } };
                String result = TorreLor.Client.Common.ServerOperation.doingMethod(ProjectItemModel,
                        verifyPassword, param);
                var status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                if (!status.Equals(ServerResultStatus.S200))
                {
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_validateFail",
                            new object[] { status });
                }
                else
                {
                    commonDto = new CommonDto();
                    commonDto.PiId = pi_id;
                    commonDto.UserId = ConstOperation.User_Id;
                    quitProjItem();
                }
            }
            catch (Exception e)
            {
                logger.Error(e.Message);
            }
        }


        /// <summary>
        /// Returns false and closes all tabs if the user or group is missing from the cache. It
        /// also returns false if the user created the group or still owns any project in it.
        /// Otherwise it sends the group's project lists to delMemberFromPiPr; on S200 it deletes
        /// the local group data and membership row, closes all tabs and opens the user center.
        /// Exceptions are logged and return false.
        /// </summary>
        public static Boolean quitProjItem()
        {
            try
            {
                String result = "";
                String status = "";
                String keyOfMsg = "";

                var userName = "";

                User_info userInfo = Cache.getUser(commonDto.UserId);
                if (userInfo == null)
                {
                    // 关闭所有的tab页
                    FrmMain frmMain = FrmMain.GetInstance();
                    frmMain.cw.addCSharpToJsEventHandler("cstojs_RemoveAllTab",
                            new object[] { });
                    return false;
                }
                else
                {
                    userName = userInfo.Name;
                }
                TorreLor.Model.ExProjItemInfo queryProjItem = Cache.getProjItem(commonDto.PiId);

                if (queryProjItem == null)
                {//无权限，关闭tab页
                    FrmMain frmMain = FrmMain.GetInstance();
                    frmMain.cw.addCSharpToJsEventHandler("cstojs_RemoveAllTab",
                            new object[] { }); // 关闭所有项目组的tab
                    return false;
                }
                else
                {
                    var projItemName = queryProjItem.pi_name;

                    var createId = queryProjItem.user_id;

                    if (createId.Equals(commonDto.UserId))
                    { // 项目创建人不可退出

                        // No alert or event is raised on this path; the caller only gets false.
                        return false;
                    }

                    JArray resultArray = project.ProjectParameter.getProjListByPiId(commonDto.PiId);

                    if (resultArray != null && resultArray.Count > 0)
                    {
                        // The first project whose user_id is the quitting user shows the alert and
                        // ends the method, so ownership must be handed over before quitting.
                        for (int i = 0; i < resultArray.Count; i++)
                        {
                            string userid = resultArray[i]["user_id"].ToString();
                            if (userid.Equals(commonDto.UserId))
                            {
                                ExAlert.GetInstance().ShowAlert("必须移交所有项目才能退出项目组",
                                        FrmMain.GetInstance());
                                return false;
                            }
                        }
                    }

                    // Builds comma-joined id and name lists of every project in the group with no
                    // trailing comma: for ids 7, 8 and 9, projIds becomes "7,8,9". None of these
                    // projects belongs to the quitting user, because the loop above has already
                    // returned in that case.
                    string projIds = "", projNames = "", sendName = userName, send_id = userName;
                    if (resultArray != null && resultArray.Count > 0)
                    {
                        for (int i = 0; i < resultArray.Count; i++)
                        {
                            if (i == resultArray.Count - 1)
                            {
                                projIds += resultArray[i]["proj_id"].ToString();
                                projNames += resultArray[i]["proj_name"].ToString();
                            }
                            else
                            {
                                projIds += resultArray[i]["proj_id"].ToString() + ",";
                                projNames += resultArray[i]["proj_name"].ToString() + ",";
                            }
                        }
                    }

                    // The quitting user's id fills send_id, user_id and accept_id, and opera_type
                    // marks the request as a quit.
                    string[,] param = {{"pi_id", commonDto.PiId},
                        {"sendName", send_id}, {"send_id", commonDto.UserId }, {"user_id", commonDto.UserId},
                        {"userName", sendName}, {"proj_ids", projIds}, {"proj_names", projNames},
                        {"sender",userName}, {"pi_name", projItemName},
                        {"accept_id", commonDto.UserId}, {"opera_type", "quitprojitem"}};

                    result = TorreLor.Client.Common.ServerOperation.doingMethod(
                            ProjectItemModel, delMemberFromPiPr, param);

                    keyOfMsg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);

                    status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                    // Local deletion runs only after the server accepts, so a rejected request
                    // leaves the local data unchanged.
                    if (status.Equals(ServerResultStatus.S200))
                    {
                        // ProjectParameter keeps its own PersonalDB, so it is pointed at this one
                        // before its delete helper runs.
                        project.ProjectParameter.PersonalDB = PersonalDB;
                        // 直接删除成员对应的所有项目及共享等
                        project.ProjectParameter.delLocalProjItemOrProj(commonDto.PiId,
                                commonDto.ProjId, "[QuitProjItem]_delPIMember");

                        // 删除退出用户对应的项目组
                        Project_Member projectMemberDr = new Project_Member();
                        projectMemberDr.pi_id = commonDto.PiId;
                        projectMemberDr.user_id = commonDto.UserId;
                        ProjectMemberDAL.DeleteItem(projectMemberDr, PersonalDB);
                        FrmMain frmMain = FrmMain.GetInstance();
                        frmMain.cw.addCSharpToJsEventHandler("cstojs_RemoveAllTab",
                                new object[] { });
                        FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_usercenter",
                              new object[] { commonDto.PiId, "", "0"});
                        return true;
                    }
                    else if (ServerResultStatus.S301.Equals(status))
                    {
                        ExAlert.GetInstance().ShowAlert(keyOfMsg, FrmMain.GetInstance());
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.StackTrace);
                logger.Error(ex);
            }
            return false;
        }

        /// <summary>
        /// When operatype is "stick" this calls delTopProjItem; any other value, null included,
        /// calls setTopProjItemByUser. It returns the raw status string and catches nothing, so
        /// exceptions from the server call reach the caller.
        /// </summary>
        public static string stickProjItem(String pi_id, string operatype)
        {
            String url = "";
            if ("stick".Equals(operatype))
            {
                url = delTopProjItem;
            }
            else
            {
                url = setTopProjItemByUser;
            }
            string[,] param = { { "pi_id", pi_id }, { "user_id", ConstOperation.User_Id } };
            String result = TorreLor.Client.Common.ServerOperation.doingMethod(ProjectItemModel,
                    url, param);
            var status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
            return status;
        }
    }
}
