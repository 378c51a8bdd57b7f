/*
 * Refreshes tables in a local database from lists the caller passes in. Each Cache method for
 * users, project items, projects, roles, file permissions, staff, templates, members and tips
 * clears its table and then bulk-inserts the list with DapperEx.InsertBatch, each step in its own
 * transaction. CacheHelpProblem differs: when QUERY_HELP_PROBLEM is "true" it first reloads
 * help_problem from the server. It then searches that table by title and passes the matches to the
 * page script. Each method catches its exceptions and only logs them.
 */
using TorreLor.Dapper;
using TorreLor.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using TorreLor.Dapper.SQL;
using System.Data.SqlClient;
using System.Data.Common;
using TorreLor.Utils;
using System.Reflection;
using System.Windows.Forms;
using TorreLor.Client.Util;
using TorreLor.Client.Common;
using System.Diagnostics;
using Newtonsoft.Json;
using TorreLor.Message;

namespace TorreLor.Client
{
    /// <summary>
    /// 初始化数据库类 
    /// 
    /// 用于第一次登录时,将公共库的相关数据缓存在每个用户个人的sqlite数据库表中
    /// </summary>
    public class InitDataBase
    {
        
        /// <summary>
        /// The logger name comes from the class that declares this static initializer, so it is the
        /// full name TorreLor.Client.InitDataBase.
        /// </summary>
        private static readonly ILogger logger = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType.ToString());
        /// <summary>
        /// 缓存用户到缓存库中
        /// </summary>
        /// <param name="db"></param>
        /// <param name="list"></param>
        public static void CacheUsersToLocal(DbBase db, List<User_info> list)
        {
            try
            {
                bool isSuccess = false;
                //USER_INFO
                logger.Error("1.start reset all User_info infos.");
                // Clearing happens before the list is checked, so a null or empty list leaves
                // User_info empty rather than unchanged.
                string sqlDeleteUserinfo = string.Format(" delete from User_info");
                // The delete runs in its own transaction, which is committed before the insert
                // starts. If the insert then throws, the rows removed here stay removed.
                var userinfotransaction = db.DbConnecttion.BeginTransaction();
                int ew = SqlMapper.Execute(db.DbConnecttion, sqlDeleteUserinfo);
                userinfotransaction.Commit();
                logger.Error("2.start insert all User_info infos.");
                // Rows are inserted only for a non-null list with at least one element. With three
                // users, all three rows go in under one transaction through InsertBatch.
                if (null != list && list.Count > 0)
                {
                    userinfotransaction = db.DbConnecttion.BeginTransaction();
                    isSuccess = DapperEx.InsertBatch<User_info>(db, list, userinfotransaction);

                    userinfotransaction.Commit();
                    // isSuccess is InsertBatch's result. It is logged but not returned, so the
                    // caller cannot tell a failed insert from a successful one.
                    logger.Error(isSuccess ? "[Insert\u00A0\u00A0User_info]成功" : "[Insert  User_info]失败");
                }
                else
                {
                    logger.Error("2.the cloud relation User_info is null.");
                }
            }
            catch(Exception ex)
            {
                // Any exception during the delete or the insert ends up here. Only its message is
                // logged and the method returns normally.
                logger.Error("[CacheUsersToLocal]:" + ex.Message);
            }
        }

        /// <summary>
        /// 缓存项目信息到本地库中
        /// </summary>
        /// <param name="db"></param>
        /// <param name="list"></param>
        public static void CacheExProjItemInfoToLocal(DbBase db, List<ExProjItemInfo> list)
        {
            try
            {
                bool isSuccess = false;
                //exprojiteminfo
                logger.Error("1.start reset all exprojiteminfo infos.");
                // Same delete-then-insert sequence as CacheUsersToLocal, applied to the
                // exprojiteminfo table with ExProjItemInfo rows.
                string sqlDeleteProjects = string.Format(" delete from exprojiteminfo");
                var projectstransaction = db.DbConnecttion.BeginTransaction();
                int ei = SqlMapper.Execute(db.DbConnecttion, sqlDeleteProjects);
                projectstransaction.Commit();
                logger.Error("2.start insert all exprojiteminfo infos.");
                if (null != list && list.Count > 0)
                {
                    projectstransaction = db.DbConnecttion.BeginTransaction();
                    isSuccess = DapperEx.InsertBatch<ExProjItemInfo>(db, list, projectstransaction);

                    projectstransaction.Commit();
                    logger.Error(isSuccess ? "[Insert\u00A0\u00A0exprojiteminfo]成功" : "[Insert  exprojiteminfo]失败");
                }
                else
                {
                    logger.Error("2.the cloud personal exprojiteminfo is null.");
                }
            }
            catch (Exception ex)
            {
                logger.Error("[CacheExProjItemInfoToLocal]:" + ex.Message);
            }
        }

        /// <summary>
        /// 缓存项目信息到本地库中
        /// </summary>
        /// <param name="db"></param>
        /// <param name="list"></param>
        public static void CacheProjectsToLocal(DbBase db, List<Project_info> list)
        {
            try
            {
                bool isSuccess = false;
                //project_info
                logger.Error("1.start reset all project infos.");
                // Same sequence for Project_info. A null or empty list leaves the table empty.
                string sqlDeleteProjects = string.Format(" delete from Project_info");
                var projectstransaction = db.DbConnecttion.BeginTransaction();
                int ei = SqlMapper.Execute(db.DbConnecttion, sqlDeleteProjects);
                projectstransaction.Commit();
                logger.Error("2.start insert all project infos.");
                if (null != list && list.Count > 0)
                {
                    projectstransaction = db.DbConnecttion.BeginTransaction();
                    isSuccess = DapperEx.InsertBatch<Project_info>(db, list, projectstransaction);

                    projectstransaction.Commit();
                    logger.Error(isSuccess ? "[Insert\u00A0\u00A0Project_info]成功" : "[Insert  Project_info]失败");
                }
                else
                {
                    logger.Error("2.the cloud personal project info is null.");
                }
            }
            catch (Exception ex)
            {
                logger.Error("[CacheProjectsToLocal]:" + ex.Message);
            }
        }
        /// <summary>
        /// 缓存角色信息到本地库中
        /// </summary>
        public static void CacheRolesToLocal(DbBase db, List<Role_info> list)
        {
            
            try
            {
                bool isSuccess = false;
                logger.Error("1.start reset all role infos.");
                string sqlDeleteRoles = string.Format("delete from Role_info");
                var transactionrole = db.DbConnecttion.BeginTransaction();
                int ew = SqlMapper.Execute(db.DbConnecttion, sqlDeleteRoles);
                transactionrole.Commit();
                logger.Error("2.start insert all role infos.");
                if (null != list && list.Count > 0)
                {
                    transactionrole = db.DbConnecttion.BeginTransaction();
                    // The InsertBatch type argument is inferred from list here, so Role_info rows
                    // are inserted.
                    isSuccess = DapperEx.InsertBatch(db, list, transactionrole);
                    transactionrole.Commit();
                    logger.Error(isSuccess ? "[Insert\u00A0\u00A0role_info]成功" : "[Insert  role_info]失败");
                }
                else
                {
                    logger.Error("2.the cloud personal role info is null.");
                }
            }
            catch (Exception ex)
            {
                logger.Error("[CacheRolesToLocal]:" + ex.Message);
            }
        }

        /// <summary>
        /// 缓存权限信息到本地库中
        /// </summary>
        public static void CacheFilePermsToLocal(DbBase db, List<File_perms> list)
        {
            try
            {
                logger.Error("1.start reset all fileperms infos.");
                bool isSuccess = false;
                string sqlDeleteFileperms = string.Format(" delete from File_perms");
                var transactionFileperms = db.DbConnecttion.BeginTransaction();
                int ew = SqlMapper.Execute(db.DbConnecttion, sqlDeleteFileperms);
                transactionFileperms.Commit();
                logger.Error("2.start insert all fileperms infos.");
                if (null != list && list.Count > 0)
                {
                    transactionFileperms = db.DbConnecttion.BeginTransaction();
                    // File_perms is inferred as the row type from the list argument.
                    isSuccess = DapperEx.InsertBatch(db, list, transactionFileperms);
                    transactionFileperms.Commit();
                    logger.Error(isSuccess ? "[Insert\u00A0\u00A0fileperms]成功" : "[Insert  fileperms]失败");

                }
                else
                {
                    logger.Error("2.the cloud personal fileperms info is null.");
                }
            }
            catch (Exception ex)
            {
                logger.Error("[CacheFilePermsToLocal]:" + ex.Message);
            }
        
         
        }

        /// <summary>
        /// 缓存员工信息到本地库中
        /// </summary>
        public static void CacheStaffInfosToLocal(DbBase db, List<StaffInfo> list)
        {
            try
            {
                logger.Error("1.start reset all StaffInfo infos.");
                bool isSuccess = false;
                string sqlDeleteStaffInfo = string.Format(" delete from StaffInfo");
                var transactionStaffInfo = db.DbConnecttion.BeginTransaction();
                int ew = SqlMapper.Execute(db.DbConnecttion, sqlDeleteStaffInfo);
                transactionStaffInfo.Commit();
                logger.Error("2.start insert all StaffInfo infos.");
                if (null != list && list.Count > 0)
                {
                    transactionStaffInfo = db.DbConnecttion.BeginTransaction();
                    isSuccess = DapperEx.InsertBatch<StaffInfo>(db, list, transactionStaffInfo);

                    transactionStaffInfo.Commit();
                    logger.Error(isSuccess ? "[Insert\u00A0\u00A0StaffInfo]成功" : "[Insert  StaffInfo]失败");

                }
                else
                {
                    logger.Error("2.the cloud personal StaffInfo info is null.");
                }
            }
            catch (Exception ex)
            {
                logger.Error("[CacheStaffInfosToLocal]:" + ex.Message);
                // This method and CacheTopCategoriesToLocal also log the stack trace, not only the
                // message.
                logger.Error(ex.StackTrace);
            }

        }

        /// <summary>
        /// 缓存顶级分类模板信息到本地库中
        /// </summary>
        public static void CacheTopCategoriesToLocal(DbBase db, List<Sys_template> list)
        {
            try
            {
                logger.Error("1.start reset all Sys_template infos.");
                bool isSuccess = false;
                // Clears sys_template. The variable names match the staff method, but the rows
                // handled here are Sys_template.
                string sqlDeleteStaffInfo = string.Format(" delete from sys_template");
                var transactionStaffInfo = db.DbConnecttion.BeginTransaction();
                int ew = SqlMapper.Execute(db.DbConnecttion, sqlDeleteStaffInfo);
                transactionStaffInfo.Commit();
                logger.Error("2.start insert all Sys_template infos.");
                if (null != list && list.Count > 0)
                {
                    transactionStaffInfo = db.DbConnecttion.BeginTransaction();
                    isSuccess = DapperEx.InsertBatch<Sys_template>(db, list, transactionStaffInfo);
                 
                    transactionStaffInfo.Commit();
                    logger.Error(isSuccess ? "[Insert\u00A0 Sys_template]成功" : "[Insert  Sys_template]失败");

                }
                else
                {
                    logger.Error("2.the cloud Sys_template info is null.");
                }
            }
            catch (Exception ex)
            {
                logger.Error("[CacheTopCategoriesToLocal]:" + ex.Message);
                logger.Error(ex.StackTrace);
            }

        }

        /// <summary>
        /// 生成查询语句指定条件
        /// </summary>
        /// <param name="query">查询条件</param>
        /// <returns></returns>
        private static string GetKeys(List<string> query)
        {
            // Builds a comma-separated list of quoted values for use inside a SQL condition:
            // ["r1", "r2"] becomes " 'r1' , 'r2' ". A null or empty list returns null rather than
            // an empty string.
            string keys = null;
            if (query != null && query.Count > 0)
            {
                List<string> list = new List<string>();
                foreach (string str in query)
                {
                    // Each value is wrapped as space, quote, value, quote, space, which gives the
                    // spaces around each comma after the join.
                    string roleid = string.Format(" '{0}' ", str);
                    list.Add(roleid);
                }
                // string.Join puts a bare comma between items, so two items give one comma and a
                // single item ["r1"] gives " 'r1' " with no comma.
                keys = string.Join(",", list);
            }

            return keys;
        }

        /// <summary>
        /// 生成查询语句指定条件
        /// </summary>
        /// <param name="query">查询条件</param>
        /// <returns></returns>
        private static string GetKeysByNumber(List<int> query)
        {
            // Same as GetKeys for integers, and each number is still quoted: [3, 7] becomes " '3'
            // , '7' ". Null or an empty list returns null.
            string keys = null;
            if (query != null && query.Count > 0)
            {
                List<string> list = new List<string>();
                foreach (int num in query)
                {
                    string roleid = string.Format(" '{0}' ", num);
                    list.Add(roleid);
                }
                keys = string.Join(",", list);
            }

            return keys;
        }

        /// <summary>
        /// 缓存项目成员到本地库中
        /// </summary>
        public static void CacheProjetMemberToLocal(DbBase db, List<Project_Member> list)
        {
            try
            {
                logger.Error("1.start reset all Project_Member infos.");
                bool isSuccess = false;
                var transactionProjectMember = db.DbConnecttion.BeginTransaction();
                // Clears the member rows with DapperEx.Delete<Project_Member>(db), called with no
                // condition, instead of a raw DELETE statement. The surrounding transaction is
                // begun and committed the same way as in the other methods.
                isSuccess = DapperEx.Delete<Project_Member>(db);
                transactionProjectMember.Commit();
                logger.Error("2.start insert all Project_Member infos.");
                // As in the other Cache methods, a null or empty list leaves the table cleared.
                if (null != list && list.Count > 0)
                {
                    transactionProjectMember = db.DbConnecttion.BeginTransaction();
                    isSuccess = DapperEx.InsertBatch<Project_Member>(db, list, transactionProjectMember);

                    transactionProjectMember.Commit();
                    logger.Error(isSuccess ? "[Insert\u00A0 Project_Member]成功" : "[Insert  Project_Member]失败");

                }
                else
                {
                    logger.Error("2.the cloud Project_Member info is null.");
                }

            }
            catch(Exception ex)
            {
                logger.Error("[CacheProjetMemberToLoacl]:" + ex.Message);
            }
        }

        /// <summary>
        /// 缓存技巧提示信息到本地库中
        /// </summary>
        public static void CacheSkillsToLocal(DbBase db, List<Skills_Prompt> list)
        {
            try
            {
                string sqlDelete = string.Format(" delete from  skills_prompt");
                // This delete runs outside any transaction, and d is the number of rows it
                // removed.
                int d = SqlMapper.Execute(db.DbConnecttion, sqlDelete);

                // Only d > 0 is reported as success. For example, removing 5 rows logs sussess,
                // while a table that was already empty logs failure.
                logger.Debug("CacheSkillsToLocal delete is " + (d > 0 ? "sussess" : "failure"));

                bool isSuccess = false;

                // The insert, unlike the delete, runs in a transaction that is committed right
                // after InsertBatch returns.
                var transactionStaffInfo = db.DbConnecttion.BeginTransaction();
                isSuccess = DapperEx.InsertBatch<Skills_Prompt>(db, list, transactionStaffInfo);

                transactionStaffInfo.Commit();

                logger.Debug("将使用技巧提示插入 skills_prompt " + (isSuccess ? "sussess" : "failure"));
            }
            catch (Exception ex)
            {

                logger.Error("[CacheSkillsToLocal]:" + ex.Message);
            }

            
        }

        /// <summary>
        /// 缓存帮组问题信息到本地库中
        /// </summary>
        public static void CacheHelpProblem(string mast_text)
        {
            try
            {
                // The flag is a string, so only the exact value "true" starts the server refresh.
                // "True" or "1" does not.
                if (ConstOperation.QUERY_HELP_PROBLEM == "true")
                {
                    List<Help_Problem> helpProblemList = null;
                    String maxProbIdInLocal = "select Max(prob_id) from help_problem";
                    // The int this call returns is what is sent to the server below as maxProbId.
                    var number = SqlMapper.Execute(FrmMain.GetInstance().PersonalDB.DbConnecttion, maxProbIdInLocal);

                    // A one-row, two-column array carries the single name/value argument: the name
                    // maxProbId and, as its value, the number above as text.
                    var string_array = new string[1, 2] { { "maxProbId", number.ToString() } };
                    string res = ServerOperation.doingMethod("HelpProblemModel", "getHelpProblem", string_array);
                    string getStatus=ToolUtils.getJson(res, ConstOperation.KeyOfStatus);
                    // Only a status equal to ServerResultStatus.S200 replaces the local rows. Any
                    // other status leaves the existing help_problem table as it is.
                    if (getStatus.Equals(ServerResultStatus.S200))
                    {
                        string helpProblemJson = ToolUtils.getJson(res, ConstOperation.KeyOfDatas);
                        // helpProblemList comes from the datas field of the response, read as JSON
                        // text and deserialized into Help_Problem objects.
                        helpProblemList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Help_Problem>>(helpProblemJson);
                        // The delete comes after the response is parsed, so a JSON deserialization
                        // error throws before any local row is removed.
                        string sqlDelete = string.Format(" delete from  help_problem");
                        int d = SqlMapper.Execute(FrmMain.GetInstance().PersonalDB.DbConnecttion, sqlDelete);
                        logger.Debug("CS_Main_GetLocalHelpProblem delete is " + (d > 0 ? "sussess" : "failure"));

                        bool isSuccess = false;

                        // The main form's PersonalDB is used directly, instead of a db argument,
                        // both for the transaction and for InsertBatch.
                        var transactionStaffInfo = FrmMain.GetInstance().PersonalDB.DbConnecttion.BeginTransaction();
                        isSuccess = DapperEx.InsertBatch<Help_Problem>(FrmMain.GetInstance().PersonalDB, helpProblemList, transactionStaffInfo);

                        transactionStaffInfo.Commit();

                        logger.Debug("将帮组问答列表插入 help_problem " + (isSuccess ? "sussess" : "failure"));
                    }
                    // The flag is cleared whether or not the server answered 200, so the server is
                    // asked at most once until the flag is set to "true" again. If an exception is
                    // thrown earlier, this line is skipped and the next call asks again.
                    ConstOperation.QUERY_HELP_PROBLEM = "false";
                }

                // This search runs whether or not a refresh happened, so it uses whatever
                // help_problem holds. Only rows with del_flag '0' are returned, and the title
                // filter is passed as a parameter.
                string getHepPro_sql = " select * from help_problem where prob_title like @probTitle and del_flag='0' ";
                // The pattern wraps mast_text in %, so "登录" becomes "%登录%". An empty or null
                // mast_text gives "%%", which matches every non-deleted row whose title is not
                // null.
                List<Help_Problem> helpProblems = SqlMapper.Query<Help_Problem>(FrmMain.GetInstance().PersonalDB.DbConnecttion, getHepPro_sql, new { probTitle = "%" + mast_text + "%" }).ToList<Help_Problem>();
                //将帮助问题发送到JS
                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_GetLocalHelpProblem", new object[] { mast_text,Newtonsoft.Json.JsonConvert.SerializeObject(helpProblems) });

            }
            catch (Exception ex)
            {

                // Errors from the server call, parsing or queries end here, and the page script
                // then receives no results for that call.
                logger.Error("[CacheHelpProblem]:" + ex.Message);
            }

            
        }
    }
}
