/*
 * Wraps the server calls for creating and querying files and folders within one team, project and
 * parent folder, which are fixed on an instance through its fields. Each method packs its
 * arguments into a two-column key/value array and hands it, with FileInfoPara.FileInfoModel and an
 * operation name, to ServerOperation.doingMethod. Exceptions are logged and turned into an empty
 * string, "false" or a {"code":"false"} JSON string. createOfficeFile takes a template file stored
 * beside the executable and checks the team's disk quota for its size. It then uploads the file
 * through Store and only after a successful upload registers the new file record with the server.
 */
using System;
using System.Collections.Generic;
using TorreLor.Model;
using TorreLor.Client.Common;
using TorreLor.Client.Forms;
using TorreLor.Client.Util;
using TorreLor.Utils;
using Alphaleonis.Win32.Filesystem;
using TorreLor.Client.UC;

namespace TorreLor.Client.model.fileinfo
{
    internal class FileFuncInfo
    {
        /// <summary>
        /// The logger is named after the declaring type, which is found by reflection on the
        /// current method.
        /// </summary>
        private static readonly ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// These three scope fields default to empty strings, so an instance made with the
        /// parameterless constructor sends empty values for them rather than null.
        /// </summary>
        public String pi_id = "";
        public String proj_id = "";
        public String parent_id = "";

        public FileFuncInfo() { }
        public FileFuncInfo(String pi_id,String proj_id, String parent_id)
        {
            this.pi_id = pi_id;
            this.proj_id = proj_id;
            this.parent_id = parent_id;
        }

        /// <summary>
        /// 根据名称判断指定目录下是否存在文件
        /// </summary>
        public string existPath(string filename, string type)
        {
            try
            {
                // Each row is one key/value pair; the keys are the parameter names that the
                // existPath operation receives.
                String[,] value ={
                                    {"pi_id",pi_id}, 
                                    {"proj_id",proj_id}, 
                                    {"parent_id",parent_id}, 
                                    {"name",filename}, 
                                    {"type",type}
                                };
                // The server's reply is returned unparsed, and interpreting it is left to the
                // caller.
                string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.existPath, value);
                return result;
            }
            catch (Exception ex)
            {
                logger.Error("[FileFuncInfo]_existPath:" + ex);
                // Callers get an empty string instead of an exception, for example when the server
                // cannot be reached.
                return "";
            }
        }
        /// <summary>
        /// 修改名字时判断该名字在指定目录下是否存在
        /// </summary>
        public string reName_existPath(string filename, string type)
        {
            try
            {
                String[,] value = {
                                    {"pi_id",pi_id}, 
                                    {"proj_id",proj_id}, 
                                    {"parent_id",parent_id}, 
                                    {"name",filename}, 
                                    {"type",type}
                                };
                // This sends the same five fields as existPath and differs only in the operation
                // name, FileInfoPara.reName_existPath.
                string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.reName_existPath, value);

                return result;
            }
            catch (Exception ex)
            {
                logger.Error("[FileFuncInfo]_reName_existPath:" + ex);
                return "";
            }
        }
        /// <summary>
        /// 新建文件夹
        /// </summary>
        public string createDir(string filename, string user_id, string create_time)
        {
            try
            {

                // create_time is passed through as the caller's string and is not parsed or
                // checked here.
                String[,] value = {
                                    {"pi_id",pi_id}, 
                                    {"proj_id",proj_id}, 
                                    {"parent_id",parent_id}, 
                                    {"name",filename},
                                    {"create_user",user_id},
                                    {"create_time",create_time}
                                };
                string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.createDir, value);

                return result;
            }
            catch (Exception ex)
            {
                logger.Error("[FileFuncInfo]_createDir:" + ex);
                return "";
            }
        }
        /// <summary>
        /// 新建三种office文件
        /// </summary>
        /// <param name="filename">文件名称(含后缀)</param>
        /// <param name="user_id">用户id</param>
        /// <param name="create_time">创建时间</param>
        /// <param name="doc_type">文件类型<1:word;2:excel;3:txt;4:ppt></param>
        public string createOfficeFile(string filename, string user_id, string create_time, string doc_type)
        {
            // path stays empty unless doc_type equals one of the four FileInfoPara type constants.
            string path="";
            if (doc_type == FileInfoPara.word)
            {
                // getPath prefixes the template's relative path with the executable's directory.
                path = getPath(FileInfoPara.wordPath);
            }
            else if (doc_type == FileInfoPara.excel)
            {
                path = getPath(FileInfoPara.excelPath);
            }
            else if (doc_type == FileInfoPara.txt)
            {
                path = getPath(FileInfoPara.txtPath);
            }
            else if (doc_type == FileInfoPara.ppt)
            {
                path = getPath(FileInfoPara.pptPath);
            }
            var tempfileInfo = new Alphaleonis.Win32.Filesystem.FileInfo(path);
            // The template's byte size is read once and used both for the quota check and as the
            // size field of the new record.
            Int64 size = tempfileInfo.Length;
            FileInfo fin = new FileInfo();
            // CheckPIDiskSpace returns a status for this team and size. -1, 1 and 2 each stop
            // creation below, and any other value goes on to the upload.
            int limit = fin.CheckPIDiskSpace(pi_id, size);

            if (limit == -1)
            {
                ExAlert.GetInstance().ShowAlert("网络异常，请重试!", FrmMain.GetInstance());

                return "{\"code\":\"false\"}";
            }
            else if (limit == 1)
            {   //该项目是否有足够空间
                // BeginInvoke queues the modal dialog on FrmMain's thread and returns at once, so
                // this method reports false without waiting for the dialog to close.
                FrmMain.GetInstance().BeginInvoke(new Action(() =>
                {
                    FrmScale ff = new FrmScale(TorreLor.Client.Forms.UsedStatus.Space, pi_id);
                    ff.ShowDialog();
                }));
                return "{\"code\":\"false\"}";
            }
            else if (limit == 2)
            {
                FrmMain.GetInstance().BeginInvoke(new Action(() =>
                {
                    // UsedStatus.Limit opens the same FrmScale dialog as the status-1 branch, but
                    // in its limit mode rather than its space mode.
                    FrmScale ff = new FrmScale(TorreLor.Client.Forms.UsedStatus.Limit, pi_id);
                    ff.ShowDialog();
                }));
                return "{\"code\":\"false\"}";
            }
            else
            {
                #region 文件上传
                Dictionary<string, object> devParams = new Dictionary<string, object>();
                // The upload needs only the local template path and the project id, and the team
                // id is passed separately to UploadFile.
                devParams.Add("localpath", path);
                devParams.Add("proj_id", proj_id);
                Common.store.Store store = new Common.store.Store();
                string optResult = store.UploadFile(pi_id, Common.store.Store.UpLoad, devParams);
                string op_result = ToolUtils.getJson(optResult, "result");
                // Only a "result" of "success" leads on to registration. Any other reply returns
                // false, and no record is created on the server.
                if (op_result == "success")
                {

                    try
                    {

                        // The hash is taken from the local template file, while path and rev come
                        // from the upload reply and link the record to the stored copy.
                        string hashcode = HashFileUtil.HashFile(path, HashFileUtil.HashType);
                        String path_cloud = ToolUtils.getJson(optResult, "path");
                        String rev = ToolUtils.getJson(optResult, "rev");
                        // size+"" turns the Int64 byte count into a string, because every value in
                        // the array is a string.
                        String[,] value = {
                                    {"pi_id",pi_id}, 
                                    {"proj_id",proj_id}, 
                                    {"parent_id",parent_id}, 
                                    {"name",filename},
                                    {"size",size+""},
                                    {"create_user",user_id},
                                    {"create_time",create_time},
                                    {"doc_type",doc_type},
                                    {"type",FileTransTag.Type_file},
                                    {"path",path_cloud},
                                    {"rev",rev},
                                    {"hashcode",hashcode}
                            };
                        // On success the server's reply is returned unchanged.
                        string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.createOfficeFile, value);

                        return result;
                    }
                    catch (Exception ex)
                    {
                        logger.Error("[FileFuncInfo]_createOfficeFile:" + ex);
                        // Failures return the same {"code":"false"} JSON as the quota branches, so
                        // a caller can check a single code key.
                        return "{\"code\":\"false\"}";
                    }
                }
                else
                {
                    return "{\"code\":\"false\"}";
                }
                #endregion

            }
           
            
        }
        /// <summary>
        /// 从模板上传文件(自定义模板+为空文件)
        /// </summary>
        /// <param name="template_ids">template_id</param>
        /// <param name="create_user">user_id</param>
        public string addTempateInfos(string template_ids, string create_user)
        {
            try
            {
                // Splitting on commas gives one server call per id, in order. An empty input still
                // yields one empty id and so one call.
                String[] ids = template_ids.Split(',');

                for (int i = 0; i < ids.Length; i++)
                {
                    String[,] value ={
                                    {"pi_id",pi_id}, 
                                    {"proj_id",proj_id}, 
                                    {"parent_id",parent_id},
                                    {"create_user",create_user},
                                    {"template_id",ids[i]}
                                };
                    string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.createTemplate, value);

                    String code = ToolUtils.getJson(result, ConstOperation.KeyOfCode);
                    // The loop stops at the first reply whose code is "false". Templates created
                    // before that one are not undone here.
                    if (code == "false")
                    {
                        return "false";
                    }

                }
                // "true" means no reply had the code "false". A reply with a missing or different
                // code counts as success.
                return "true";

            }

            catch (Exception ex)
            {
                logger.Error("[FileFuncInfo]_addTempateInfos:" + ex);
                return "false";
            }
        }

        /// <summary>
        /// 得到文件属性
        /// </summary>
        public string getProperties(string cfile_id, string cpi_id,string proj_id)
        {
            try
            {
                // Only the method's arguments are sent, not the instance fields, so a
                // parameterless instance works, as FileProperties uses it.
                String[,] value ={
                                    {"pi_id",cpi_id}, 
                                    {"file_id",cfile_id}, 
                                    {"proj_id",proj_id}
                                };
                string result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.getFileAttr, value);
                return result;
            }
            catch (Exception ex)
            {
                logger.Error("[FileFuncInfo]_getProperties:" + ex);
                return "";
            }
        }

        /// <summary>
        /// 获取指定文件在本地的路径
        /// </summary>
        /// <returns>本地路径/文件名</returns>
        public string getPath(string path)
        {
            // The two strings are joined with no separator, so path must start with one. For
            // example, a directory "C:\App" plus "\t\a.docx" gives "C:\App\t\a.docx".
            return (System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath)) + path;
        }
        /// <summary>
        /// 获取项目名称
        /// </summary>
        public string getProjName(string pi_id, string proj_id)
        {
            // The project name is read from Cache, with no server call.
            Project_info projInfo = Cache.getProject(pi_id, proj_id);
            return projInfo.proj_name;
        }
    }
}
