/*
 * Asks the server about file audits. Callers fill the public fields of FileAudit, then
 * getFileisAudit sends one isAuditFile request per comma-separated id in file_ids and reports
 * whether any answered with status 200. getNotAuditNum passes its own arguments and returns the
 * server's raw JSON, and getPath builds a path next to the executable. Server calls go through
 * ServerOperation.doingMethod with the module and method names held in FileAuditParameter, and
 * errors are logged through the class logger rather than thrown.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Windows.Forms;

using TorreLor.Utils;
using TorreLor.Client.Common;
using TorreLor.Client.Util;

namespace TorreLor.Client.model.fileaudit
{
    class FileAudit
    {
        /// <summary>
        /// 记录错误日志
        /// </summary>
        private static readonly ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

       /// <summary>
       /// Of these fields, only pi_id and file_ids are read in this class, both by getFileisAudit.
       /// </summary>
       public String pi_id = "";
       public String proj_id = "";
       public String user_id = "";
       public String pageNum = "";
       public String file_ids = "";
       public string audit_status = "";

       /// <summary>
       /// 判断资源是否在审核中
       /// </summary>
       /// <returns></returns>
        public Boolean getFileisAudit()
       {
           Boolean flag = false;
           try
           {
               // An empty file_ids still makes one request with an empty id, because Split returns
               // a single empty element. "a,b" makes two requests.
               string[] file_id = file_ids.Split(',');
               for (int i = 0; i < file_id.Length; i++)
               {
                   string[,] paramArray = {{"pi_id",pi_id},
                {"file_id",file_id[i]}//文件ID;
           };
                   string json = ServerOperation.doingMethod(FileAuditParameter.FileAuditModel, FileAuditParameter.isAuditFile, paramArray);
                   string status = ToolUtils.getJson(json, ConstOperation.KeyOfStatus);
                   // The first file whose request answers S200 makes the result true, and the
                   // remaining ids are not queried.
                   if (ServerResultStatus.S200.Equals(status))
                   {
                       flag = true;
                       break;
                   }
               }
               
           }
           catch (Exception e)
           {
               // The flag keeps whatever value it had, so a failure before any S200 reply reads as
               // not under audit.
               logger.Error(e);
           }
           return flag;
       }

        /// <summary>
        /// 获取需要审核数量
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="main_userId"></param>
        /// <returns></returns>
        public string getNotAuditNum(string pi_id, string main_userId)
        {
            try
            {
                // The parameters shadow the fields of the same name. The raw response JSON is
                // returned unparsed, and null only when the call throws.
                string[,] paramArray = {{"pi_id",pi_id},
                {"auditor",main_userId}//登录人;
               
           };
                string json = ServerOperation.doingMethod(FileAuditParameter.FileAuditModel, FileAuditParameter.getNotAuditNum, paramArray);
                return json;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return null;
            }
        }
        /// <summary>
        /// 获取资源管理客户端文件根目录绝对路径
        /// </summary>
        /// <returns></returns>
        public string getPath(string path)
        {
            // Plain concatenation adds no separator. For an executable in C:\App, "\data" gives
            // C:\App\data, while "data" gives C:\Appdata.
            return Alphaleonis.Win32.Filesystem.Path.GetDirectoryName(Application.ExecutablePath) + path;
        }
    }
    /// <summary>
    ///  服务器端Model操作参数常量
    /// </summary>
    class FileAuditParameter
    {
        public FileAuditParameter()
        {
        }

        /// <summary>
        /// 资源文件摸块以及方法参数
        /// </summary>
        public static string FileAuditModel = "FileAuditModel";
        public static string addFileAudit = "addFileAudit";//提交审核
        public static string isAuditFile = "isAuditFile";//判断资源是否已存在审核记录
        public static string setFileAuditStatus = "setFileAuditStatus";//处理审核
        public static string setFilesAuditStatus = "setFilesAuditStatus";//处理审核
        public static string getMyAuditList = "getMyAuditList";//获取审核审核任务
        public static string getMyApplyList = "getMyApplyList";//获取我申请的文件审核
        public static string getNotAuditNum = "getNotAuditNum";//获取需要审核数量
        public static string getAuditInfoById = "getAuditInfoById";//根据资源获取审批信息
        public static string deleteFileAuditById = "deleteFileAuditById";
    }
}
