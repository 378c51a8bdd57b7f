/*
 * Wraps file and folder operations on a remote server for one project context, keeps a local
 * database table of file rows, and shows the confirm and alert dialogs around them. Each server
 * method builds a string[,] of name/value pairs and passes it to ServerOperation.doingMethod with
 * a model and method name. It then reads the status with ToolUtils.getJson and returns the raw
 * JSON, a part of it, a bool, a status string, or "" on failure. Several methods read the pi_id,
 * proj_id, parent_id and filePath fields, so the three-argument constructor has to run before
 * them. The local methods run Dapper queries on FrmMain.GetInstance().PersonalDB, and
 * GetLocalFileInfo pushes its results to the JavaScript side. beforCopyIsFull asks the server for
 * the size of a selection and passes it to CheckPIDiskSpace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorreLor.Model;
using Alphaleonis.Win32.Filesystem;
using TorreLor.Client.Common;
using TorreLor.Client.Util;
using TorreLor.Client.Forms;
using Newtonsoft.Json.Linq;
using TorreLor.Utils;
using TorreLor.Dapper;

namespace TorreLor.Client.model.fileinfo
{
    /// <summary>
    /// Instances carry the project item, project and parent ids that many of the server calls send,
    /// so one instance serves one folder context; methods that take their own pi_id parameter
    /// ignore the field for that call.
    /// </summary>
    class FileInfo
    {
        /// <summary>
        /// The logger is named after the declaring type; every catch block that logs writes here,
        /// and the local insert methods also log their successes at Error level.
        /// </summary>
        private static readonly ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// 当前客户端别名数据库对象
        /// </summary>
        public Dapper.DbBase CommonDB { get; set; }

        //项目id
        public string pi_id = "";
        //备用参数：当前项目id
        public string proj_id = "";
        //上级id
        public string parent_id = "";
        //备用：当前文件夹路径
        public string filePath = "";
        /// <summary>
        /// Leaves every context field as "", so methods that read the fields send empty strings to
        /// the server until the fields are assigned.
        /// </summary>
        public FileInfo() { }
        /// <summary>
        /// 初始化父类参数信息
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="parent_id"></param>
        public FileInfo(string pi_id, string proj_id, string parent_id)
        {
            // These three values are reused by getDirList, searchFile, getDirOrDoc,
            // getDocListByIds, cutFile, deleteFile and the getFileParent methods, so they must be
            // set before any of those calls.
            this.pi_id = pi_id;
            this.proj_id = proj_id;
            this.parent_id = parent_id;
        }
        /// <summary>
        /// 根据传入json查询文件夹列表
        /// </summary>
        /// <param name="args"></param>
        /// <param name="method"></param>
        /// <returns></returns>
        public string getDirListByArgs(object args, string method)
        {
            // The caller chooses both the server method name and the shape of args, which is
            // passed through unchanged; the whole response is returned only when its status is
            // ServerResultStatus.S200, and a different status or a thrown exception both give "".
            try
            {
                // FileInfoPara.FileInfoModel selects the server model; the method name picks the
                // operation inside it.
                string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, method, args);
                string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    return result;
                }
                return "";
            }
            catch (Exception ex)
            {
                logger.Error("[FileInfo]_getDirListByArgs:" + ex);
                return "";
            }
        }
        /// <summary>
        /// 文件搜索列表
        /// </summary>
        /// <param name="main_userId">项目下用户ID</param>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="parent_id"></param>
        /// <param name="list_obj"></param>
        /// <param name="proj_ids"></param>
        /// <param name="pageIndex"></param>
        /// <param name="search_name"></param>
        /// <returns></returns>
        public string searchDirList(string main_userId,string pi_id, string proj_id, string parent_id, string list_obj, string proj_ids,string pageIndex,string search_name, string method,string ismanager)
        {
            try
            {
                // Each row is a name/value pair sent to the server; all values come from the
                // parameters, not the instance fields, so this call works on an instance built
                // with the default constructor.
                string[,] args = { { "user_id", main_userId }, {"name",search_name},{"proj_ids",proj_ids},{ "pi_id", pi_id }, { "proj_id", proj_id }, { "parent_id", parent_id }, { "list_obj", list_obj }, { "pageIndex", pageIndex },{"ismanager",ismanager} };
                // The reply is returned without a status check, so the caller must read the status
                // itself; only an exception produces "".
                return ServerOperation.doingMethod(FileInfoPara.FileInfoModel, method, args);
            }
            catch (Exception ex)
            {
                logger.Error("[FileInfo]_searchDirList:" + ex);
                return "";
            }
        }
        /// <summary>
        /// 从服务器上加载文件列表
        /// </summary>
        /// <param name="list_obj"></param>
        /// <param name="parent_id"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public string getDirList(string list_obj, string parent_id, string pageIndex)
        {
            try
            {

                // pi_id and proj_id come from the instance fields, while parent_id is the
                // parameter, which shadows the field of the same name.
                string[,] args = { { "pi_id", pi_id }, { "proj_id", proj_id }, { "parent_id", parent_id }, { "list_obj", list_obj }, { "pageIndex", pageIndex } };
                string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.getDirList, args);
                string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);

                // Any status other than ServerResultStatus.S200 is reduced to "", so callers treat
                // "" as both "nothing found" and "request failed".
                if (status.Equals(ServerResultStatus.S200))
                {
                    return result;
                }
                return "";
            }
            catch (Exception ex)
            {
                logger.Error("[FileInfo]_getDirList:" + ex);
                return "";
            }
        }

        /// <summary>
        /// 查找当前项目下对应名称的的文件列表
        /// </summary>
        /// <returns></returns>
        public string searchFile(string list_obj, string parent_id, string name, string pageIndex)
        {
            try
            {

                // Unlike getDirList, only the presence of a reply is checked here; a non-empty
                // reply with an error status is returned to the caller as is.
                string[,] args = { { "pi_id", pi_id }, { "proj_id", proj_id }, { "parent_id", parent_id }, { "list_obj", list_obj }, { "pageIndex", pageIndex }, { "name", name } };
                string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.searchFile, args);
                if (result != null && result.Length > 0)
                {
                    return result;
                }
                return "";
            }
            catch (Exception ex)
            {
                logger.Error("[FileInfo]_searchFile:" + ex);
                return "";
            }
        }
        /// <summary>
        /// 通过file_id查询文件信息
        /// </summary>
        /// <returns></returns>
        public string getDirOrDoc(string file_id)
        {
            try
            {
                // Looks up one entry by file_id within the instance's pi_id and proj_id; the raw
                // reply is returned without a status check.
                string[,] args = { { "pi_id", pi_id }, { "proj_id", proj_id }, { "file_id", file_id } };
                string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.getDirOrDoc, args);
                if (result != null && result.Length > 0)
                {
                    return result;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                logger.Error("[FileInfo]_getDirOrDoc:" + ex);
                return "";
            }
        }
        /// <summary>
        /// 根据文件id集合获得文件信息列表
        /// </summary>
        /// <param name="file_ids"></param>
        /// <returns></returns>
        public string getDocListByIds(string file_ids)
        {
            try
            {
                // Sends the id list under the key file_ids in one request, together with the
                // instance's pi_id and proj_id.
                string[,] args = { { "pi_id", pi_id }, { "proj_id", proj_id }, { "file_ids", file_ids } };
                string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.getFilesById, args);
                if (result != null && result.Length > 0)
                {
                    // The status is compared only when the reply is non-empty, so a null or empty
                    // reply falls straight through to "".
                    string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                    if (ServerResultStatus.S200.Equals(status))
                    {
                        // Only the datas part of the reply is returned, not the whole JSON, so
                        // callers receive the list value directly.
                        result = ToolUtils.getJson(result, ConstOperation.KeyOfDatas);
                        return result;
                    }

                }
                return "";
            }
            catch (Exception ex)
            {
                logger.Error("[FileInfo]_getDocListByIds:" + ex);
                return "";
            }
        }


        /// <summary>
        /// 复制到/移动到
        /// </summary>
        /// <param name="fromfile_ids">"选中文件IDs</param>
        /// <param name="frompi_id"></param>
        /// <param name="fromproj_id"></param>
        /// <param name="tofile_id"></param>
        /// <param name="topi_id"></param>
        /// <param name="toproj_id"></param>
        /// <param name="user_id"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public string doCopy(string fromfile_ids, string frompi_id, string fromproj_id, string tofile_id, string topi_id, string toproj_id, string user_id, string flag)
        {
            try
            {
                string[] selFileIds = fromfile_ids.Split(',');
                // Besides the source and target ids, the request carries the local store path read
                // from Common.store.Store.storepath at the time of the call.
                string[,] args = { { "fromfile_ids", fromfile_ids }, { "frompi_id", frompi_id }, { "fromproj_id", fromproj_id }, { "tofile_id", tofile_id }, { "topi_id", topi_id }, { "toproj_id", toproj_id }, { "user_id", user_id }, { "flag", flag }
            ,{"storepath",Common.store.Store.storepath}};

                // flag is forwarded unchanged; the server decides from it whether this is a copy
                // or a move.
                string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.doCopy, args);
                string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);

                // The raw reply is returned whatever its status, so the caller must check the
                // status itself; only an exception yields "".
                return result;
            }
            catch (Exception ex)
            {
                logger.Error("[FileInfo]_doCopy:" + ex);
                return "";
            }
        }
        /// <summary>
        /// 另存到“我的云桌面”
        /// </summary>
        /// <param name="fromfile_ids"></param>
        /// <param name="frompi_id"></param>
        /// <param name="fromproj_id"></param>
        /// <param name="tofile_id"></param>
        /// <param name="topi_id"></param>
        /// <param name="toproj_id"></param>
        /// <param name="user_id"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public string SaveToMyDisk(string fromfile_ids, string frompi_id, string fromproj_id, string tofile_id,
        string topi_id, string toproj_id, string user_id, string flag)
        {
            try
            {
                string[] selFileIds = fromfile_ids.Split(',');
                // Same request as doCopy plus a savedisk pair with the value "true"; that pair is
                // the only difference the server sees between the two calls.
                string[,] args = { { "fromfile_ids", fromfile_ids }, { "frompi_id", frompi_id }, { "fromproj_id", fromproj_id }, { "tofile_id", tofile_id }, { "topi_id", topi_id }, { "toproj_id", toproj_id }, { "user_id", user_id }, { "flag", flag }
            ,{"storepath",Common.store.Store.storepath},{"savedisk","true"}};

                // Uses the doCopy server method, so the server tells this case apart from doCopy
                // only through savedisk.
                string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.doCopy, args);
                string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                return result;
            }
            catch (Exception ex)
            {
                logger.Error("[FileInfo]_SaveToMyDisk:" + ex);
                return "";
            }
        }
        /// <summary>
        /// 验证是否可以另存（另存的时候可以查询第一层并对子集有权限）
        /// </summary>
        /// <param name="fileIds"></param>
        /// <param name="frompi_id"></param>
        /// <returns></returns>
        public bool beforCopyIsFull(string fromfile_ids, string frompi_id, string topi_id, string flag)
        {
            // flag picks which server model measures the selected files; that size goes to
            // CheckPIDiskSpace for topi_id, and the result is true when the check returns 1 or 2
            // and false when it returns 0 or -1. An unknown flag or any exception gives false, so
            // false does not prove that space was checked.
            try
            {
            // Stays 0 in the template branches when the size request fails, so only the target's
            // current usage is then tested.
            long addSize = 0;

            if ("0".Equals(flag))
            {
                // The whole comma-separated id list is sent under the key file_id, unlike the
                // template branches, which use file_ids.
                string[,] args1 = { { "file_id", fromfile_ids }, { "pi_id", frompi_id } };
                string result1 = ServerOperation.doingMethod(Client.model.fileinfo.FileInfoPara.FileInfoModel, Client.model.fileinfo.FileInfoPara.getSelectedfoldSize, args1);
                // The status is not checked in this branch; if selectSize is missing or not a
                // number, long.Parse throws and the catch returns false.
                string selectSize = ToolUtils.getJson(result1, "selectSize");

                // Worked example: CheckPIDiskSpace returning 1 (fits only without the addition) or
                // 2 (already over the limit) gives true; 0 gives false, and so does -1 when the
                // check itself failed.
                bool isfull = CheckPIDiskSpace(topi_id, long.Parse(selectSize)) > 0 ? true : false;
                return isfull; 
            }
            else if ("ty".Equals(flag))
            {
                //另存到系统模板
                string[,] args1 = { { "file_ids", fromfile_ids }, { "pi_id", frompi_id } };
                // The system template model measures the selection here instead of the file model.
                string result1 = ServerOperation.doingMethod(Client.model.custemplate.SysTemplatePara.SysTemplateModel,
                    Client.model.custemplate.SysTemplatePara.getSelectedSysSize, args1);   
                string status1 = ToolUtils.getJson(result1, ConstOperation.KeyOfStatus);

                // Only a ServerResultStatus.S200 reply adds its datas value to addSize; any other
                // status leaves addSize at 0.
                if (ServerResultStatus.S200.Equals(status1))
                {
                    string selectSize = ToolUtils.getJson(result1, ConstOperation.KeyOfDatas);
                    // long.Parse throws on a non-numeric datas value, which ends the method
                    // through the catch with false.
                    var selSize = long.Parse(selectSize);
                    addSize = addSize + selSize;
                }
                // With addSize 0, this reports true only when the target is already over its
                // limit.
                bool isfull = CheckPIDiskSpace(topi_id, addSize) > 0 ? true : false;
                return isfull; 
            }
            else if ("zdy".Equals(flag))
            {
                //另存到自定义模板
                string[,] args1 = { { "file_ids", fromfile_ids }, { "pi_id", frompi_id } };
                string result1 = ServerOperation.doingMethod(Client.model.custemplate.CusTemplatePara.CusTemplateModel,
                    Client.model.custemplate.CusTemplatePara.getSelectedCusSize, args1);
                string status1 = ToolUtils.getJson(result1, ConstOperation.KeyOfStatus);

                if (ServerResultStatus.S200.Equals(status1))
                {
                    string selectSize = ToolUtils.getJson(result1, ConstOperation.KeyOfDatas);
                    var selSize = long.Parse(selectSize);
                    addSize = addSize + selSize;
                }
                bool isfull = CheckPIDiskSpace(topi_id, addSize) > 0 ? true : false;
                return isfull; 
                }
        else{
                // Any flag other than "0", "ty" or "zdy" skips the space check entirely.
                return false;    
            }
            }
            catch (Exception)
            {
                // Exceptions are swallowed without logging, unlike the other methods in this
                // class.
                return false;
            }
        }
    public string getSelectedfilesSize(string fromfile_ids,string frompi_id)
        {
            // Sends the same request as the "0" branch of beforCopyIsFull but returns the raw
            // JSON; there is no try/catch, so exceptions reach the caller.
            string[,] args1 = { { "file_id", fromfile_ids }, { "pi_id", frompi_id } };
            string result1 = ServerOperation.doingMethod(Client.model.fileinfo.FileInfoPara.FileInfoModel,Client.model.fileinfo.FileInfoPara.getSelectedfoldSize, args1);
            return result1;
        }
        /// <summary>
        /// 剪切当前文件到指定文件夹下
        /// </summary>
        /// <returns></returns>
        public string cutFile(string parent_id, string file_id, string user_id, string fromproj_id)
        {
            try
            {

                // The instance's proj_id is sent as toproj_id and the parameter as fromproj_id, so
                // the instance must describe the destination project, while parent_id is the
                // destination folder.
                string[,] args = { { "pi_id", pi_id }, { "toproj_id", proj_id }, { "parent_id", parent_id }, { "file_id", file_id }, { "user_id", user_id },{"fromproj_id",fromproj_id} };
                string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.moveFile, args);
                if (result != null && result.Length > 0)
                {
                    return result;
                }
                return "";
            }
            catch (Exception ex)
            {
                logger.Error("[FileInfo]_cutFile:" + ex);
                return "";
            }
        }

        /// <summary>
        /// 删除确认
        /// </summary>
        /// <param name="folders"></param>
        /// <param name="parent"></param>
        /// <param name="files"></param>
        /// <returns></returns>
        public bool makeSureDelete(string hasConn, string pi_id, string proj_id, string folders, string parentids, string delcount, string filename)
        {
            // The first confirmation appears only when hasConn is exactly the string "true";
            // declining returns false before the second dialog.
            if (hasConn == "true")
            {
                if (!FrmAlert.ShowConfirm("要删除的文件中包含关联文件，是否确定删除？")) {
                    return false;
                }
            }
            string warningValue = "";

            // Convert.ToInt32 throws on non-numeric text and there is no catch here, while a null
            // delcount converts to 0; for example "3" builds the count message and "1" or "0"
            // names filename instead.
            if (System.Convert.ToInt32(delcount) > 1)
            {
                warningValue = "确定要删除" + delcount + "个文件及文件夹吗？";
            }
            else
            {
                warningValue = "确定要删除\"" + filename + "\"吗？";
            }
            // The recycle-bin note is appended to both message forms.
            warningValue = warningValue + "\n(可在回收站中找回删除文件)";
            // The result is the user's answer to the second dialog, so true means both dialogs,
            // when shown, were accepted.
            bool retwarn = FrmAlert.ShowConfirm(warningValue);
            return retwarn;
        }
        /// <summary>
        /// 更新配置文件
        /// </summary>
        public bool setConfig(string userconfig)
        {
            // The dialog is kept in a variable so its hidewarning value can be read after
            // ShowOperaConfirm returns.
            FrmAlert frmconfirm = new FrmAlert();
            bool ret = frmconfirm.ShowOperaConfirm("为保证同步文件的一致性,删除后同步文件也会删除！");
            // Reads the JSON stored under System/Config in the file named by userconfig.
            string systemConfig = SysConfig.ReadValue(userconfig, "System", "Config");
            JObject jsonObj = ToolUtils.getJsonObj(systemConfig);
            // JObject.Add throws when the property already exists, so the old hidewarning value is
            // removed first.
            jsonObj.Remove("hidewarning");
            jsonObj.Add("hidewarning", frmconfirm.hidewarning);
            // The setting is written back whatever the user answered; only the returned bool
            // reflects the answer.
            SysConfig.WriteValue(userconfig, jsonObj.ToString(), "System", "Config");
            return ret;
        }

        /// <summary>
        /// 查询指定目录或文件是否存在
        /// </summary>
        /// <returns></returns>
        public bool existDirOrDoc(string file_ids, string pi_id, string parent_id)
        {
            try
            {
                // The pi_id parameter shadows the instance field, so this check runs against the
                // project item passed in, not the instance context.
                string[,] args = { { "pi_id", pi_id }, { "file_id", file_ids }, { "parent_id", parent_id } };
                string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.existDirOrDoc, args);

                string msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);

                // The main form is fetched once so that both alert branches are owned by it.
                FrmMain FrmMain = FrmMain.GetInstance();
                // Three outcomes: ServerResultStatus.S200 returns true, S201 shows a not-found
                // alert and returns false, and any other status shows a service-error alert and
                // returns false.
                if (status.Equals(ServerResultStatus.S200))
                {
                    return true;
                }
                else if (status.Equals(ServerResultStatus.S201))
                {
                    Client.UC.ExAlert.GetInstance().ShowAlert("文件不存在！", FrmMain);
                    return false;
                }
                else
                {
                    Client.UC.ExAlert.GetInstance().ShowAlert("服务异常，请稍后再试！", FrmMain);
                    return false;
                }
            }
            catch (Exception ex)
            {
                logger.Error("[FileInfo]_existDirOrDoc:" + ex);
                return false;
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <returns></returns>
        public string deleteFile(string file_id, string types, string user_id)
        {
            try
            {

                // Also sends the instance's parent_id and filePath fields, so the context fields
                // must match the folder being deleted from; the file_id parameter goes out under
                // the key file_ids.
                string[,] args = { { "pi_id", pi_id }, { "proj_id", proj_id }, { "parent_id", parent_id },
                                     { "file_ids", file_id }, { "types", types },
                                     { "filePath", filePath }, { "user_id", user_id } };
                string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.deleteFile, args);
                string msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                // Failures are shown to the user here: S201 displays the server's own msg text,
                // and any other non-S200 status shows a generic failure alert.
                if (!status.Equals(ServerResultStatus.S200))
                {
                    if (status.Equals(ServerResultStatus.S201))
                    {
                        Client.UC.ExAlert.GetInstance().ShowAlert(msg, FrmMain.GetInstance());
                    }
                    else
                    {
                        Client.UC.ExAlert.GetInstance().ShowAlert("删除失败", FrmMain.GetInstance());
                    }
                }

                // Returns the status string rather than the JSON, so callers compare the result
                // with ServerResultStatus.S200; "" means an empty reply or an exception.
                if (result != null && result.Length > 0)
                {
                    return status;
                }
                return "";
            }
            catch (Exception ex)
            {
                logger.Error("[FileInfo]_deleteFile:" + ex);
                return "";
            }
        }

        /// <summary>
        /// 查询文件夹的上级关系json结构字符串
        /// </summary>
        /// <param name="file_id"></param>
        /// <returns></returns>
        public string getFileParent(string file_id)
        {
            try
            {
                // Returns the raw parent-chain reply without a status check, so error replies
                // reach the caller unchanged.
                string[,] args = { { "pi_id", pi_id }, { "proj_id", proj_id }, { "file_id", file_id } };
                string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.getFileParent, args);
                if (result != null && result.Length > 0)
                {
                    ExProjItemInfo projitem = Cache.getProjItem(pi_id);
                    return result;
                }
                return "";
            }
            catch (Exception ex)
            {
                logger.Error("[FileInfo]_getFileParent:" + ex);
                return "";
            }
        }
        /// <summary>
        /// 查询文件夹的上级关系json结构字符串(no delet)
        /// </summary>
        /// <param name="file_id"></param>
        /// <returns></returns>
        public string getFileParentOfNoDel(string file_id)
        {
            try
            {
                // Same request as getFileParent plus a del_flag of "0".
                string[,] args = { { "pi_id", pi_id }, { "proj_id", proj_id }, { "file_id", file_id }, { "del_flag", "0" } };
                string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.getFileParent, args);
                if (result != null && result.Length > 0)
                {
                    string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                    // Only a ServerResultStatus.S200 reply is returned; every other status ends
                    // with "".
                    if (ServerResultStatus.S200.Equals(status))
                    {
                        ExProjItemInfo projitem = Cache.getProjItem(pi_id);
                        return result;
                    }
                    else if (ServerResultStatus.S202.Equals(status))
                    {
                        // For S202 the alert has no owner form, and the same args are then sent to
                        // updateFileDelFlagForES; that reply is ignored and the method still
                        // returns "".
                        Client.UC.ExAlert.GetInstance().ShowAlert("文件或路径已被删除！", null);
                        //操作es　删除文件路径
                        //探测路径存在的路径中是否存在被删除的目录
                        ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.updateFileDelFlagForES, args);
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                logger.Error("[FileInfo]_getFileParentOfNoDel:" + ex);
                return "";
            }
        }
        /// <summary>
        /// 文件重命名
        /// </summary>
        /// <param name="file_id"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public bool reName(string file_id, string newName, string modify_user)
        {
            try
            {
                string[,] args = { { "pi_id", pi_id }, { "proj_id", proj_id }, { "name", newName }, { "file_id", file_id },
                                     { "modify_user", modify_user } };
                // The reply is reduced to its status below, so the caller gets only success or
                // failure, not the server's message.
                string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.reName, args);
                string isRootChildJsonStr = ToolUtils.getJson(result, "isRootChild");//该次重命名是否在项目目录的根目录下
                // result is reused to hold just the status value.
                result = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                // Only ServerResultStatus.S200 counts as a successful rename; any other status
                // gives false.
                if (result.Equals(ServerResultStatus.S200))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                logger.Error("[FileInfo]_reName:" + ex);
                return false;
            }
        }

        /// <summary>
        /// 检查磁盘空间，返回0表示可以放下，-1表示检查磁盘空间出错，1表示报警，2表示超出空间不可传 
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="addSize"></param>
        /// <returns></returns>
        public int CheckPIDiskSpace(string pi_id, long addSize)
        {
            // Makes two server calls for pi_id, one for current size and count and one for the
            // purchased product, and returns -1 if either reply is not ServerResultStatus.S200.
            // Otherwise it returns 2 when current usage already exceeds the limit, 1 when usage
            // plus addSize exceeds it, and 0 when both fit.
            try
            {
                string spaceWarning = "";
                // Only pi_id is sent; the reply's fileSum is used below as the current usage.
                string[,] sizeargs1 = { { "pi_id", pi_id } };
                string sizeresult1 = ServerOperation.doingMethod(Client.model.projectitem.ProjItemParameters.ProjectItemModel, Client.model.projectitem.ProjItemParameters.getSizeAndCount, sizeargs1);
                string sizestatus1 = ToolUtils.getJson(sizeresult1, ConstOperation.KeyOfStatus);
                if (!sizestatus1.Equals(ServerResultStatus.S200) || sizestatus1.Equals(ServerResultStatus.S301))
                {
                    return -1;
                }
                string[,] args = { { "pi_id", pi_id } };
                // The product reply supplies user_space, the limit used below.
                string result = ServerOperation.doingMethod(Client.model.projectitem.ProjItemParameters.UserPayModel, Client.model.projectitem.ProjItemParameters.queryProjItemProd, args);
                string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                if (!status.Equals(ServerResultStatus.S200) || sizestatus1.Equals(ServerResultStatus.S301))
                {
                    return -1;
                }
                // fileSum is parsed below without an empty check, so a missing value throws and
                // the catch returns -1.
                string fileSum = ToolUtils.getJson(sizeresult1, "fileSum");
                // A missing user_space becomes "0", which makes the limit 0, so any positive usage
                // returns 2.
                string user_space = ToolUtils.getJson(result, "user_space").Equals("") ? "0" : ToolUtils.getJson(result, "user_space");

                // Worked example: user_space "2" gives 2 × 1024 × 1024 × 1024 = 2,147,483,648.
                long MAX_SPACE = long.Parse(user_space) * 1024 * 1024 * 1024;
                long TOTAL_SPACE = long.Parse(fileSum);
                // Worked example with that limit: fileSum 1,000,000,000 and addSize 1,500,000,000
                // give 2,500,000,000, which exceeds the limit, so the method returns 1.
                long COUNT_SPACE = addSize + long.Parse(fileSum);
                // When current usage alone exceeds the limit, the server is asked to set the
                // product's use flag to LIMIT for ConstOperation.User_Id; that reply is ignored
                // and 2 is returned whatever addSize is.
                if (TOTAL_SPACE > MAX_SPACE)
                {
                    string[,] args1 = { { "pi_id", pi_id }, { "user_id", ConstOperation.User_Id }, { "use_flag", model.projectitem.ProjItemParameters.LIMIT
                } };
                    string result1 = ServerOperation.doingMethod(Client.model.projectitem.ProjItemParameters.ProjectItemModel, Client.model.projectitem.ProjItemParameters.changeProdItemUseflag, args1);
                    return 2;
                }
                else
                {
                    // The comparison is strict, so a total exactly equal to the limit still
                    // returns 0.
                    if (COUNT_SPACE > MAX_SPACE)
                    {
                        return 1; ;
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Any exception, including a failed long.Parse, is logged and reported as -1.
                logger.Error("[FileInfo]_CheckDisk:" + ex);
                return -1;
            }
        }

        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="fileList"></param>
        /// <returns></returns>
        public string sortList(List<File_info> fileList, string sorttype)
        {
            // Splits the list by type, sorts each group by name, joins them with every type "0"
            // entry before every type "1" entry, and wraps the result in a datas/status JSON
            // string. Entries with any other type are dropped.
            string encoding = "";
            List<File_info> fileList2 = new List<File_info>();
            List<File_info> fileList1 = new List<File_info>();
            foreach (File_info fi in fileList)
            {
                // A null type throws a NullReferenceException, and nothing in this method catches
                // it.
                if (fi.type.Equals("0"))
                {
                    fileList2.Add(fi);
                }
                else if (fi.type.Equals("1"))
                {
                    fileList1.Add(fi);
                }
            }
            // folder and folderfile hold the serialized JSON arrays of the two groups; each stays
            // "" when its group is empty.
            string folder = "";
            if (fileList2 != null && fileList2.Count > 0)
            {
                // Both groups use the same Common.NameComparer, so the order is consistent between
                // them.
                fileList2.Sort(new Common.NameComparer());
                // Only the exact value "desc" reverses the sorted order; any other sorttype keeps
                // the comparer's order.
                if (sorttype.Equals("desc"))
                {
                    fileList2.Reverse();
                }
                folder = Newtonsoft.Json.JsonConvert.SerializeObject(fileList2);
            }
            string folderfile = "";
            if (fileList1 != null && fileList1.Count > 0)
            {
                fileList1.Sort(new Common.NameComparer());
                if (sorttype.Equals("desc"))
                {
                    fileList1.Reverse();
                }
                folderfile = Newtonsoft.Json.JsonConvert.SerializeObject(fileList1);
            }

            // When both groups are empty, the inner text becomes {"status":"201"}, which is still
            // wrapped below with an outer status of "200".
            if (fileList2.Count == 0 && fileList1.Count == 0)
            {
                encoding = "{\"status\":\"201\"}";
            }
            else if (fileList2.Count == 0 && fileList1.Count > 0)
            {
                encoding = folderfile;
            }
            else if (fileList2.Count > 0 && fileList1.Count == 0)
            {
                encoding = folder;
            }
            else
            {
                // Joins the two arrays into one: "[{a},{b}]" without its last "]" plus ',' plus
                // "{c}]" without its first "[" gives "[{a},{b},{c}]".
                encoding = folder.Remove(folder.LastIndexOf("]")) + ',' + folderfile.Substring(1, folderfile.Length - 1);
            }
            // Serializing the string as JSON wraps it in quotes and escapes its inner quotes, for
            // example [{"n":"x"}] becomes "[{\"n\":\"x\"}]".
            string resultData = Newtonsoft.Json.JsonConvert.SerializeObject(encoding);
            // Removes the closing quote added by the serializer.
            resultData = resultData.Remove(resultData.LastIndexOf("\""));
            // Removes the opening quote, leaving the escaped array text.
            resultData = resultData.Substring(1, resultData.Length - 1);
            // The escaped text is placed directly after "datas":, and the outer status is always
            // "200".
            resultData = "{\"datas\":" + resultData + ",\"status\":\"200\"}";
            return resultData;

        }
        /// <summary>
        /// 判断路径是否是一个文件夹
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool isDirPath(string path)
        {
            // Directory here comes from the Alphaleonis.Win32.Filesystem import, and it returns
            // false for a path that names a file.
            if (Directory.Exists(path))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断路径是否是一个文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool isDocPath(string path)
        {
            // Checks files only, so a directory path returns false; isDirPath covers that case.
            if (Alphaleonis.Win32.Filesystem.File.Exists(path))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 检查文件夹名称是重复
        /// </summary>
        public string CheckFilesNameRepeat(string pi_id, string proj_id, string parent_id, string namestr, ref string lock_files)
        {
            try
            {
                // The server method is passed as the literal "checkFilesNameRepeat" rather than a
                // FileInfoPara constant; all names to check go in one namestr value.
                string[,] args = { { "pi_id", pi_id }, { "proj_id", proj_id }, { "parent_id", parent_id }, { "namestr", namestr } };
                string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, "checkFilesNameRepeat", args);

                string msg = ToolUtils.getJson(result, ConstOperation.KeyOfMsg);
                string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);


                FrmMain FrmMain = FrmMain.GetInstance();
                // On ServerResultStatus.S200 the caller gets the datas value and lock_files is
                // filled through the ref parameter.
                if (status.Equals(ServerResultStatus.S200))
                {
                    // Holds whatever the server reports in datas for the names sent in namestr.
                    string repeatname = ToolUtils.getJson(result, ConstOperation.KeyOfDatas);
                    // Only this branch writes lock_files, so on any other outcome the caller's
                    // value stays unchanged.
                    lock_files = ToolUtils.getJson(result, "lock_files");
                    return repeatname;
                }
                else if (status.Equals(ServerResultStatus.S201))
                {

                }
                else
                {
                    Client.UC.ExAlert.GetInstance().ShowAlert("服务异常，请稍后再试！", FrmMain);
                    // Returns the S301 constant as a marker, so callers can tell a service error
                    // apart from "" (S201, or an exception) and from a repeat-name result.
                    return ServerResultStatus.S301;
                }
            }
            catch (Exception ex)
            {
                logger.Error("[FileInfo]_checkFilesNameRepeat:" + ex);
                return "";
            }
            // Reached from the empty S201 branch.
            return "";
        }

        /// <summary>
        /// 转义SQL文本中的单引号
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            // Doubles each single quote, so O'Neil becomes O''Neil; a null input stays null, so
            // the chained Replace calls in GetLocalFileInfo throw on a null argument.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 本地文件查询
        /// </summary>
        /// <param name="PersonalDB"></param>
        /// <param name="pi_ids"></param>
        /// <param name="proj_ids"></param>
        /// <param name="doc_types"></param>
        /// <param name="mate_type"></param>
        /// <param name="start_time"></param>
        /// <param name="end_time"></param>
        /// <param name="mate_text"></param>
        /// <param name="page_index"></param>
        /// <param name="page_size"></param>
        /// <param name="opera_type"></param>
        public void GetLocalFileInfo(TorreLor.Dapper.DbBase PersonalDB, string pi_ids, string proj_ids, string doc_types, string mate_type, string start_time, string end_time, string mate_text, string page_index, string page_size, string opera_type)
        {
            // Turns a comma list into quoted SQL literals: "a,b" becomes 'a','b', and an empty
            // string becomes '' (two quotes).
            pi_ids = EscapeSqlText(pi_ids).Replace(",", "','");
            pi_ids = "'" + pi_ids + "'";
            proj_ids = EscapeSqlText(proj_ids).Replace(",", "','");
            proj_ids = "'" + proj_ids + "'";
            doc_types = EscapeSqlText(doc_types).Replace(",", "','");
            doc_types = "'" + doc_types + "'"; ;

            //参与者ID集合userids
            string userids = "";
            // Collects the members of the selected projects so modify_user searches can match by
            // user name instead of by id.
            string pmsql = string.Format("select * from project_member where proj_id in ({0})", proj_ids);
            // Runs on the PersonalDB passed in, not on FrmMain's database.
            List<Model.Project_Member> pmList = SqlMapper.Query<Model.Project_Member>(PersonalDB.DbConnecttion, pmsql, null).ToList();
            if (pmList != null && pmList.Count > 0)
            {
                foreach (Model.Project_Member pm1 in pmList)
                {
                    string user_id = pm1.user_id;
                    // Members whose status is "0" are skipped; any other value, including null, is
                    // looked up in the user cache.
                    if (pm1.status != "0")
                    {
                        User_info user = Client.Common.Cache.getUser(user_id);
                        if (user != null)
                        {
                            // A member is kept when its user name contains mate_text; duplicates
                            // are checked with IndexOf on the accumulated string, so an id that is
                            // a substring of an id already added is skipped too.
                            if (user.Name.IndexOf(mate_text) >= 0 && userids.IndexOf(user_id) < 0)
                            {
                                userids = userids + user_id + ",";
                            }
                        }
                    }
                }
                // Worked example: one match with id u1 builds "u1,", which is trimmed to "u1" here
                // and quoted to 'u1' below.
                if (userids.IndexOf(",") >= 0)
                {
                    userids = userids.TrimEnd(new char[] { ',' });
                }
                // When the member query returns no rows, userids stays "" and is not quoted.
                userids = EscapeSqlText(userids).Replace(",", "','");
                userids = "'" + userids + "'";
            }

            //处理时间格式
            if (!"".Equals(start_time) && !"".Equals(end_time))
            {
                // Both bounds are normalized through DateTimeUtil only when both are given; a
                // single bound is used as passed.
                start_time = Client.Util.DateTimeUtil.parseStartTime(start_time);
                end_time = Client.Util.DateTimeUtil.parseEndTime(end_time);
            }

            // sql and count_sql get the same filters, but only sql gets ordering and paging, so
            // count_sql yields the total number of matching rows.
            StringBuilder sql = new StringBuilder("select * from file_info where pi_id in (" + pi_ids + ") and proj_id in (" + proj_ids + ") ");
            StringBuilder count_sql = new StringBuilder("select * from file_info where pi_id in (" + pi_ids + ") and proj_id in (" + proj_ids + ")");
            // '' (two quotes) means no doc_types were given; if the quoted list contains the full
            // built-in extension list, no doc_type filter is added, so selecting every type
            // behaves the same as selecting none.
            if (doc_types != "''")
            {
                //doc、docx、pdf、xls、xlsx、ppt、pptx、txt、jpg、jpeg、gif、bmp、png、wmv、avi、dat、asf、rm、rmvb、
                //mpg、mpeg、mkv、dvix、dv、flv、mov、mp4、qt、smil、swf、wmv、3gp、mp3、wav、wma、mid
                if (doc_types.IndexOf("'doc','docx','pdf','xls','xlsx','ppt','pptx','txt','jpg','jpeg','gif','bmp','png','wmv','avi','dat','asf','rm','rmvb','mpg','mpeg','mkv','dvix','dv','flv','mov','mp4','qt','smil','swf','wmv','3gp','mp3','wav','wma','mid'") >= 0)
                {
                }
                else
                {
                    // A filter also excludes rows whose doc_type is empty.
                    sql.Append("and doc_type in (" + doc_types + ") and doc_type !=''   ");
                    count_sql.Append("and doc_type in (" + doc_types + ") and doc_type !=''  ");
                }
            }

            // An empty mate_text adds no text filter at all, whatever mate_type says.
            if (!"".Equals(mate_text))
            {
                if (mate_type.Equals("file_name"))
                {
                    // mate_text is escaped before it is placed inside the LIKE pattern, so a quote
                    // in the search text stays part of the text.
                    sql.Append(" and name like '%" + EscapeSqlText(mate_text) + "%'");
                    count_sql.Append(" and name like '%" + EscapeSqlText(mate_text) + "%'");
                }
                else if (mate_type.Equals("modify_user"))
                {
                    // Filters by the member ids whose user names matched mate_text, not by
                    // mate_text itself.
                    sql.Append(" and modify_user  in (" + userids + ")");
                    count_sql.Append(" and modify_user  in (" + userids + ")");
                }
                else if (mate_type.IndexOf("file_name") >= 0 && mate_type.IndexOf("modify_user") >= 0)
                {
                    // A mate_type that contains both words, for example "file_name,modify_user",
                    // matches either the name or the modifier.
                    sql.Append(" and  (name like '%" + EscapeSqlText(mate_text) + "%' or modify_user  in (" + userids + "))");
                    count_sql.Append(" and (name like '%" + EscapeSqlText(mate_text) + "%' or modify_user  in (" + userids + "))");

                }
            }
            // Each bound is escaped and compared as quoted text against modify_time.
            if (!"".Equals(start_time))
            {
                sql.Append("and  modify_time>='" + EscapeSqlText(start_time) + "'");
                count_sql.Append(" and modify_time>='" + EscapeSqlText(start_time) + "'");
            }
            if (!"".Equals(end_time))
            {
                sql.Append("and modify_time<='" + EscapeSqlText(end_time) + "'");
                count_sql.Append("and  modify_time<='" + EscapeSqlText(end_time) + "'");
            }
            // page_index is the row offset, not a page number: "20" and "10" select rows 21 to 30
            // of the newest-first list; non-numeric values throw in Convert.ToInt32.
            sql.Append("order by modify_time desc limit   " + Convert.ToInt32(page_index).ToString() + "," + Convert.ToInt32(page_size).ToString());
            System.Console.WriteLine(sql.ToString());
            // The paged result is what the page shows; the total count comes from count_sql below.
            List<File_info> fileList = TorreLor.Dapper.SqlMapper.Query<Model.File_info>(PersonalDB.DbConnecttion, sql.ToString(), null).ToList();
            List<File_info> fileList_count = new List<File_info>();
            // count_sql is a StringBuilder, so comparing it with "" is always false and the count
            // query runs every time.
            if (!"".Equals(count_sql))
            {
                fileList_count = TorreLor.Dapper.SqlMapper.Query<Model.File_info>(PersonalDB.DbConnecttion, count_sql.ToString(), null).ToList();
            }
            // The total is the number of rows returned by the unpaged query.
            int fileCount = fileList_count.Count;

            // opera_type chooses which JavaScript handler receives the serialized page and the
            // total count; any value other than "fast_search" uses the regular handler.
            if ("fast_search".Equals(opera_type))
            {
                Client.FrmMain.GetInstance().cw.addCSharpToJsEventHandler
                    ("cstojs_GetLoaclFileResultForFast", new object[]
                    { Newtonsoft.Json.JsonConvert.SerializeObject(fileList), fileCount.ToString() ?? ""});
            }
            else
            {
                Client.FrmMain.GetInstance().cw.addCSharpToJsEventHandler
                    ("cstojs_GetLoaclFileResult", new object[]
                    { Newtonsoft.Json.JsonConvert.SerializeObject(fileList), fileCount.ToString() ?? ""});
            }

        }

        /// <summary>
        /// 另存到我的指定目录
        /// </summary>
        /// <param name="datas"></param>
        public void addFileInfo(string datas)
        {
            try
            {
                // datas is a JSON string; each field is read from it with ToolUtils.getJson.
                string pi_id = ToolUtils.getJson(datas, "pi_id");
                string file_id = ToolUtils.getJson(datas, "file_id");

                File_info fileInfo = new File_info();
                string sql = " select * from File_info where pi_id=@pi_id and file_id=@file_id ";
                // SingleOrDefault throws when more than one row matches, which ends the method in
                // the catch.
                fileInfo = TorreLor.Dapper.SqlMapper.Query<Model.File_info>(FrmMain.GetInstance().PersonalDB.DbConnecttion, sql, new { pi_id = pi_id, file_id = file_id }).SingleOrDefault();
                // An existing row for the same pi_id and file_id is deleted first, so the insert
                // below replaces it.
                if (fileInfo != null)
                {
                    // By the time a later parse fails, this delete has already run.
                    string delsql = " delete from File_info  where pi_id=@pi_id and file_id=@file_id ";
                    TorreLor.Dapper.SqlMapper.Query(FrmMain.GetInstance().PersonalDB.DbConnecttion, delsql, new { pi_id = pi_id, file_id = file_id });


                }
                // A fresh object is used, so no column of the deleted row carries over.
                fileInfo = new File_info();
                fileInfo.file_id = file_id;
                fileInfo.pi_id = pi_id;
                fileInfo.proj_id = ToolUtils.getJson(datas, "proj_id");
                fileInfo.parent_id = ToolUtils.getJson(datas, "parent_id");
                fileInfo.name = ToolUtils.getJson(datas, "name"); ;
                // long.Parse throws when size is missing or non-numeric; the exception is logged
                // and nothing is inserted.
                fileInfo.size = long.Parse(ToolUtils.getJson(datas, "size"));
                // create_time is filled from modify_time, and modify_user below from create_user,
                // so both pairs start out equal.
                fileInfo.create_time = ToolUtils.getJson(datas, "modify_time");
                fileInfo.modify_time = ToolUtils.getJson(datas, "modify_time");
                fileInfo.create_user = ToolUtils.getJson(datas, "create_user");
                fileInfo.del_flag = "0";
                fileInfo.type = ToolUtils.getJson(datas, "type");
                fileInfo.name = ToolUtils.getJson(datas, "name");
                fileInfo.doc_type = ToolUtils.getJson(datas, "doc_type");
                // Only the fields set above are written; path, version, rev, remarks and hashcode
                // stay at their defaults.
                fileInfo.modify_user = ToolUtils.getJson(datas, "create_user");

                // The insert result is logged at Error level whether it succeeded or failed.
                bool b = Dapper.DapperEx.Insert<Model.File_info>(FrmMain.GetInstance().PersonalDB, fileInfo, null);
                logger.Error(b ? "[insert  file_info]成功" : "[insert  file_info]失败");
            }
            catch (Exception ex)
            {
                logger.Error("addFileInfo " + ex.Message);
                logger.Error(ex.StackTrace);
                return;
            }
        }

        /// <summary>
        /// 另存到我的指定目录
        /// </summary>
        /// <param name="datas"></param>
        public void addFileInfoByProjId(string datas)
        {
            try
            {
                // Unlike addFileInfo, this keeps an existing row and copies more fields from
                // datas.
                string pi_id = ToolUtils.getJson(datas, "pi_id");
                string file_id = ToolUtils.getJson(datas, "file_id");

                File_info fileInfo = new File_info();
                string sql = " select * from File_info where pi_id=@pi_id and file_id=@file_id ";
                // SingleOrDefault throws when more than one row matches, which is logged by the
                // catch.
                fileInfo = TorreLor.Dapper.SqlMapper.Query<Model.File_info>(FrmMain.GetInstance().PersonalDB.DbConnecttion, sql, new { pi_id = pi_id, file_id = file_id }).SingleOrDefault();
                // An existing row is left untouched, with no update, so a second call with newer
                // data changes nothing.
                if (fileInfo != null)
                {
                    return;
                }
                // Every column, including path, version, rev, the remarks and hashcode, is copied
                // from datas.
                fileInfo = new File_info();
                fileInfo.file_id = file_id;
                fileInfo.pi_id = pi_id;
                fileInfo.proj_id = ToolUtils.getJson(datas, "proj_id");
                fileInfo.parent_id = ToolUtils.getJson(datas, "parent_id");
                fileInfo.name = ToolUtils.getJson(datas, "name"); ;
                fileInfo.size = long.Parse(ToolUtils.getJson(datas, "size"));
                // create_time and modify_user come from their own keys here, not from modify_time
                // and create_user as in addFileInfo.
                fileInfo.create_time = ToolUtils.getJson(datas, "create_time");
                fileInfo.modify_time = ToolUtils.getJson(datas, "modify_time");
                fileInfo.create_user = ToolUtils.getJson(datas, "create_user");
                fileInfo.modify_user = ToolUtils.getJson(datas, "modify_user");
                fileInfo.doc_type = ToolUtils.getJson(datas, "doc_type");
                fileInfo.type = ToolUtils.getJson(datas, "type");
                // del_flag is taken from datas rather than forced to "0".
                fileInfo.del_flag = ToolUtils.getJson(datas, "del_flag");
                fileInfo.path = ToolUtils.getJson(datas, "path");
                fileInfo.version = ToolUtils.getJson(datas, "version");
                fileInfo.rev = ToolUtils.getJson(datas, "rev");
                fileInfo.remark1 = ToolUtils.getJson(datas, "remark1");
                fileInfo.remark2 = ToolUtils.getJson(datas, "remark2");
                fileInfo.hashcode = ToolUtils.getJson(datas, "hashcode"); ;

                bool b = Dapper.DapperEx.Insert<Model.File_info>(FrmMain.GetInstance().PersonalDB, fileInfo, null);
                logger.Error(b ? "[insert  file_info]成功" : "[insert  file_info]失败");
            }
            catch (Exception ex)
            {
                logger.Error("addFileInfoByProjId " + ex.Message);
                logger.Error(ex.StackTrace);
                return;
            }
        }

        /// <summary>
        /// 根据file_id查询本地文件信息
        /// </summary>
        /// <param name="file_id"></param>
        public Model.File_info queryFileForFileId(string pi_id, string file_id)
        {
            Model.File_info fileInfo = new Model.File_info();
            try
            {
                // Parameters are bound through Dapper, so pi_id and file_id are not spliced into
                // the SQL text.
                string sql = " select * from File_info where pi_id=@pi_id and file_id=@file_id";
                // Returns null when no row matches; when the query throws, for example on more
                // than one match, the catch returns the blank File_info created above instead.
                fileInfo = TorreLor.Dapper.SqlMapper.Query<Model.File_info>(FrmMain.GetInstance().PersonalDB.DbConnecttion, sql, new { pi_id = pi_id, file_id = file_id }).SingleOrDefault();
                return fileInfo;

            }
            catch (Exception ex)
            {
                logger.Error("addFileInfo " + ex.Message);
                logger.Error(ex.StackTrace);
                // The fallback is an empty object, not null, so callers see a File_info with unset
                // fields after a failure.
                return fileInfo;
            }
        }

        /// <summary>
        /// 根据文件id修改文件信息
        /// </summary>
        public void updateFile(string file_id, string proj_id, string parent_id, string name, string size, string modify_user, string modify_time, string del_flag, string version, string rev)
        {
            // The SET list starts with file_id = @file_id so that each optional column can be
            // appended with a leading comma.
            StringBuilder sql = new StringBuilder("update file_info set file_id = @file_id ");
            // Empty strings leave a column unchanged, while null is not equal to "", so a null
            // argument is included and writes NULL; for example only name "a.txt" gives set
            // file_id = @file_id , name = @name.
            if (!"".Equals(proj_id))
            {
                sql.Append("  , proj_id = @proj_id   ");
            }
            if (!"".Equals(parent_id))
            {
                sql.Append("  , parent_id = @parent_id   ");
            }
            if (!"".Equals(name))
            {
                sql.Append("  , name = @name   ");
            }
            if (!"".Equals(size))
            {
                sql.Append("  , size = @size   ");
            }
            if (!"".Equals(modify_user))
            {
                sql.Append("  , modify_user = @modify_user   ");
            }
            if (!"".Equals(modify_time))
            {
                sql.Append("  , modify_time = @modify_time   ");
            }
            if (!"".Equals(del_flag))
            {
                sql.Append("  , del_flag = @del_flag  ");
            }
            if (!"".Equals(version))
            {
                sql.Append("  , version = @version   ");
            }
            if (!"".Equals(rev))
            {
                sql.Append("  , rev = @rev   ");
            }
            // Every row with this file_id is updated, whatever its pi_id.
            sql.Append("   where file_id = @file_id");
            // All ten values are supplied each time; the SQL refers only to those whose clauses
            // were appended.
            SqlMapper.Execute(FrmMain.GetInstance().PersonalDB.DbConnecttion, sql.ToString(),
                new { file_id, proj_id, parent_id, name, size, modify_user, modify_time, del_flag, version, rev });
        }

        /// <summary>
        /// 插入文件信息
        /// </summary>
        public void insertFile(File_info fi)
        {
            // Inserts the row as given, with no check for an existing row, and logs the result at
            // Error level either way.
            bool b = Dapper.DapperEx.Insert<Model.File_info>(FrmMain.GetInstance().PersonalDB, fi, null);
            logger.Error(b ? "[insert  file_info]成功" : "[insert  file_info]失败");
        }
    }
}
