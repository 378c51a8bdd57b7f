/*
 * Works out what a user may do with a project file, expressed as JSON strings of true/false flags
 * taken from FilePermsType. getFilePerms checks in a fixed order: PI owner, then project owner
 * (both get AllPerms), then a cached per-file setting, and finally the user's project role, which
 * it maps to all, view or no rights. The ownership checks and the role text come from Cache.
 * getCurrentDirMyNoiVsible and loadAFilePerm skip owners and otherwise query the server with the
 * names in FilePermsPara. Most failures are logged or swallowed and turned into "", false or
 * NOPerms rather than thrown.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Windows.Forms;

using TorreLor.Utils;
using Newtonsoft.Json;
using TorreLor.Client.Common;
using TorreLor.Client.Util;


namespace TorreLor.Client.model.fileperms
{
    class FilePermsManage
    {
        /// <summary>
        /// 记录错误日志
        /// </summary>
        private static readonly ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());


        /// <summary>
        /// 获取用户对资源文件的操作权限
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="file_id"></param>
        /// <param name="user_id"></param>
        /// <param name="parentids"></param>
        /// <returns></returns>
        public string getFilePerms(string pi_id, string proj_id, string file_id, string user_id, string parentids)
        {
            try
            {
                // Owners short-circuit before any cache or role lookup, so a PI owner or project
                // owner gets AllPerms whatever per-file settings exist.
                if (IsPIManager(pi_id, user_id))
                {
                    return FilePermsType.AllPerms;
                }
                if (IsProjManager(pi_id, proj_id, user_id))
                {
                    return FilePermsType.AllPerms;
                }
                //查询已经设置的权限
                Model.File_perms perms = Cache.getFilePerms(pi_id, file_id, user_id, parentids);

                // A non-null entry from Cache.getFilePerms wins over the project role, and its
                // Perms_type text is returned unchanged.
                if (perms != null)
                {
                    return perms.Perms_type;
                }
                //权限缓存为空时候,通过项目获取是否拥有对资源文件的操作权限
                string moRuleJson = getProjRolePerms(pi_id, proj_id, user_id);
                try
                {
                    // The modify key is checked first, so a role with both keys set gets AllPerms.
                    // Only the exact, case-sensitive string "true" counts.
                    string isWriter = ToolUtils.getJson(moRuleJson, FilePermsType.ModifyerKey);
                    if (isWriter.Equals("true"))
                    {
                        return FilePermsType.AllPerms;
                    }
                    else
                    {
                        // Without modify rights, a viewer role gets preview only, and anything
                        // else gets NOPerms.
                        string isViewer = ToolUtils.getJson(moRuleJson, FilePermsType.ViewerKey);
                        if (isViewer.Equals("true"))
                        {
                            return FilePermsType.ViewPerms;
                        }
                        else
                        {
                            return FilePermsType.NOPerms;
                        }
                    }
                }
                catch (Exception)
                {

                }
                // Reached only when reading a key throws. No rights are then returned.
                return FilePermsType.NOPerms;
            }
            catch (Exception e)
            {
                logger.Error(e);
                // Reached when the cache lookup or the role lookup throws outside the inner try.
                // The result is then "" rather than one of the FilePermsType JSON strings.
                return "";
            }//获取项目权限失败时，设置为空
        }
        /// <summary>
        /// 判断改用户是否是项目组协作人
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public bool IsModifyer(string pi_id, string proj_id, string user_id)
        {
            // This reads the same role text that getFilePerms uses. A missing key, a parse that
            // throws, or any value other than "true" all give false. Exceptions thrown by
            // getProjRolePerms itself are not caught here.
            string role_key_value_base64 = getProjRolePerms(pi_id, proj_id, user_id);
            try
            {
                string isWriter = ToolUtils.getJson(role_key_value_base64, FilePermsType.ModifyerKey);
                if (isWriter.Equals("true"))
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }



        /// <summary>
        /// 获得用户在项目组中的角色权限
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public string getProjRolePerms(string pi_id, string proj_id, string user_id)
        {
            //获取用户在项目中的角色权限
            string role_key_value_base64 = Cache.getUserProjRolePerms(pi_id, proj_id, user_id);
            try
            {
                // Only text that contains "perm_type" has that value pulled out and passed through
                // Global.parsePerms. Otherwise, or if that step throws, the cached string comes
                // back unchanged, so callers can receive either form. A null cache value makes
                // IndexOf throw, which is caught here, and null is returned.
                if (role_key_value_base64.IndexOf("perm_type") > -1)
                {
                    string role_permValue = ToolUtils.getJson(role_key_value_base64, "perm_type");
                    role_permValue = Global.parsePerms(role_permValue);
                    return role_permValue;
                }
            }
            catch (Exception)
            {

            }

            return role_key_value_base64;

        }//end method

        /// <summary>
        /// Owners get "" without a server call. Other users get the data part of a 200 reply, and
        /// any other status or an exception also yields "".
        /// </summary>
        public string getCurrentDirMyNoiVsible(string pi_id, string proj_id, string file_id, string user_id)
        {
            if (IsPIManager(pi_id, user_id))
            {
                return "";
            }
            if (IsProjManager(pi_id, proj_id, user_id))
            {
                return "";
            }
            try
            {
                // Unlike loadAFilePerm, this request includes the user, so the server answers for
                // this user in the given folder.
                string[,] paramArray = { {"pi_id",pi_id},
                                         {"proj_id",proj_id},
                                         { "file_id",file_id},
                                         { "user_id",user_id}
                                       };
                string json = ServerOperation.doingMethod(FilePermsPara.FilePermsModel, FilePermsPara.getCurrentDirMyNoVisible, paramArray);
                string status = ToolUtils.getJson(json, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    string content = ToolUtils.getJson(json, ConstOperation.KeyOfDatas);
                    return content;
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return "";
        }


        /// <summary>
        /// 装载资源文件的权限
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="user_id"></param>
        /// <param name="file_id"></param>
        /// <returns></returns>
        public string loadAFilePerm(string pi_id, string proj_id, string user_id, string file_id)
        {
            // Owners get the marker "ismanager" instead of JSON. Other callers get the full server
            // reply on 200, not just its data part, and "" otherwise.
            if (IsPIManager(pi_id, user_id))
            {
                return "ismanager";
            }
            if (IsProjManager(pi_id, proj_id, user_id))
            {
                return "ismanager";
            }
            try
            {
                // user_id is used only for the owner checks, so the permission list is requested
                // per file, not per user.
                string[,] paramArray = { {"pi_id",pi_id},
                                         {"proj_id",proj_id},
                                         { "file_id",file_id}
                                       };
                string json = ServerOperation.doingMethod(FilePermsPara.FilePermsModel, FilePermsPara.getPermissionList, paramArray);
                string status = ToolUtils.getJson(json, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    return json;
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return "";

        }


        /// <summary>
        /// 判断是否是PI负责人
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public bool IsPIManager(string pi_id, string user_id)
        {
            try
            {
                //pi的信息
                Model.ExProjItemInfo ppi = Cache.getProjItem(pi_id);
                // A missing PI entry means not an owner. Otherwise the user must match the entry's
                // user_id exactly.
                if (ppi != null)
                {
                    if (user_id == ppi.user_id)
                    {
                        return true;
                    }

                }
                return false;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }


        /// <summary>
        /// 判断是否是项目组(项目负责人)
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public bool IsProjManager(string pi_id, string proj_id, string user_id)
        {
            try
            {

                // There is no null check here, so a missing project or a null user_id throws, and
                // the catch logs it and returns false.
                Model.Project_info pj = Cache.getProject(pi_id, proj_id);
                if (user_id.Equals(pj.user_id))
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }
    }
    /// <summary>
    ///  服务器端Model操作参数常量
    /// </summary>
    class FilePermsPara
    {
        public FilePermsPara()
        {
        }

        /// <summary>
        /// Module name used with the operation names below. Only getPermissionList and
        /// getCurrentDirMyNoVisible are used in this file.
        /// </summary>
        public static string FilePermsModel = "FilePermsModel";

        public static string addPermission = "addPermission";
        public static string updatePermission = "updatePermission";
        public static string getPermissionInfo = "getPermissionInfo";
        public static string getPermissionList = "getPermissionList";
        public static string getPermissionByUser = "getPermissionByUser";
        public static string getUserAllPerms = "getUserAllPerms";
        public static string getCurrentDirMyNoVisible = "getCurrentDirMyNoVisible";

    }

    /// <summary>
    ///  文件资源权限类型
    /// </summary>
    class FilePermsType
    {

        /// <summary>
        /// The three permission strings below share the same eleven flags. AllPerms sets each to
        /// "true" except novisible, ViewPerms sets only preview, NOPerms sets none, and novisible
        /// is "false" in all three.
        /// </summary>
        public FilePermsType()
        {
        }
        //文件夹的权限
        //全部权限
        //全部文件夹权限
        public static string AllPerms = "{\"remove\":\"true\",\"preview\":\"true\",\"uploaddoc\":\"true\",\"createdoc\":\"true\",\"delete\":\"true\",\"modify\":\"true\",\"rollback\":\"true\",\"download\":\"true\",\"furl\":\"true\",\"novisible\":\"false\",\"copy\":\"true\"}";
        //只有查看权限
        public static string ViewPerms = "{\"remove\":\"false\",\"preview\":\"true\",\"uploaddoc\":\"false\",\"createdoc\":\"false\",\"delete\":\"false\",\"modify\":\"false\",\"rollback\":\"false\",\"download\":\"false\",\"furl\":\"false\",\"novisible\":\"false\",\"copy\":\"false\"}";

        //没有任何权限
        public static string NOPerms = "{\"remove\":\"false\",\"preview\":\"false\",\"uploaddoc\":\"false\",\"createdoc\":\"false\",\"delete\":\"false\",\"modify\":\"false\",\"rollback\":\"false\",\"download\":\"false\",\"furl\":\"false\",\"novisible\":\"false\",\"copy\":\"false\"}";


        //项目只读查看权限
        public static string ViewerKey = "prfoview";
        //项目只操作角色
        //项目资源读写角色
        public static string ModifyerKey = "prfomanage";

    }



}
