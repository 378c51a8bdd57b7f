/*
 * Sends user-to-file link requests to the server's FileConnModel module. A caller fills the public
 * fields of a FileConn, and then addFileConn, getFileConnList or delFileConn packs the fields it
 * needs into a key/value string[,] and passes it to ServerOperation.doingMethod with a method name
 * from FileConnParameter. Those three return the server reply unchanged, so checking its status is
 * left to the caller. getConnListByProjId takes its own arguments instead, checks the status and
 * returns only the data part. The userId field is not read by any method here.
 */
using System;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Newtonsoft.Json;
using TorreLor.Client.Common;
using TorreLor.Client.Util;
using TorreLor.Utils;
using TorreLor.Model;
using System.Windows.Forms;

using TorreLor.Client.Forms;

namespace TorreLor.Client.model.fileconn
{
    class FileConn
    {
        /// <summary>
        /// 获取pi_id
        /// </summary>
        public string pi_id = "";
        /// <summary>
        /// 获取proj_id
        /// </summary>
        public string proj_id = "";
        //文件ids
        public string file_id = "";
        /// <summary>
        /// 获取path
        /// </summary>
        public string path = "";
        /// <summary>
        /// 获取size
        /// </summary>
        public string size = "";
        /// <summary>
        /// 获取name
        /// </summary>
        public string name = "";
        /// <summary>
        /// 获取version
        /// </summary>
        public string version = "";
        /// <summary>
        /// 获取conn_id
        /// </summary>
        public string conn_id = "";
        /// <summary>
        /// 获取user_id
        /// </summary>
        public string user_id = "";
        /// <summary>
        /// 获取user_id
        /// </summary>
        public string userId = "";


        /// <summary>
        /// 添加用户涉及文件料号
        /// </summary>
        /// <returns></returns>
        public string addFileConn()
        {
            // Fields still at their default are sent as empty strings. user_id is sent twice,
            // under both the user_id and send_id keys.
            string[,] paramArray = {
                    { "pi_id", pi_id },
                    { "proj_id", proj_id },
                    { "path", path },
                    { "name", name },
                    { "file_id", file_id },
                    { "size", size },
                    { "version", version },
                     { "user_id", user_id },
                    { "send_id",user_id }
                };
            // No status check is made here, so a rejected request is returned the same way as an
            // accepted one.
            string result = ServerOperation.doingMethod(FileConnParameter.FileConnModel, FileConnParameter.addFileConn, paramArray);
            return result;
        }

        /// <summary>
        /// 获取用户涉及文件料号列表
        /// </summary>
        /// <returns></returns>
        public string getFileConnList()
        {
            // Only pi_id, proj_id and file_id are sent, so the other fields have no effect on this
            // lookup.
            string[,] paramArray = {
                    { "pi_id", pi_id },
                    { "proj_id", proj_id },
                    { "file_id", file_id }
                 
                };
            string result = ServerOperation.doingMethod(FileConnParameter.FileConnModel, FileConnParameter.getFileConnList, paramArray);
            return result;
        }

        /// <summary>
        /// 删除用户涉及文件料号
        /// </summary>
        /// <returns></returns>
        public string delFileConn()
        {
            // conn_id picks the link to remove. file_id and user_id go along with it, and user_id
            // is again repeated as send_id.
            string[,] paramArray = {
                    { "pi_id", pi_id },
                    { "proj_id", proj_id },
                    { "conn_id", conn_id },
                     { "user_id", user_id },
                       { "file_id", file_id },
                    { "send_id",user_id }
                };
            string result = ServerOperation.doingMethod(FileConnParameter.FileConnModel, FileConnParameter.delFileConn, paramArray);
            return result;
        }

        /// <summary>
        /// 获取项目关联的文件料号
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <returns></returns>
        public string getConnListByProjId(string pi_id,string proj_id)
        {
            // The arguments shadow the fields of the same name, so the instance's fields are
            // ignored here.
            string[,] paramArray = {
                    { "pi_id", pi_id },
                    { "proj_id", proj_id }
                 
                };
            string result = ServerOperation.doingMethod(FileConnParameter.FileConnModel, FileConnParameter.getConnListByProjId, paramArray);
            string status = ToolUtils.getJson(result,ConstOperation.KeyOfStatus);
            // Only the data part of a 200 reply is returned. Any other status gives null, which
            // lets a caller tell a failed lookup from an empty list.
            if(status.Equals(ServerResultStatus.S200))
            {
                string datas = ToolUtils.getJson(result,ConstOperation.KeyOfDatas);
                return datas;
            }
            return null;
        }

    }

    /// <summary>
    ///  服务器端Model操作参数常量
    /// </summary>
    class FileConnParameter
    {
        public FileConnParameter()
        {
        }
        /// <summary>
        /// 用户关联文件料号操作
        /// </summary>
        public static string FileConnModel = "FileConnModel";
        public static string addFileConn = "addFileConn";//添加用户涉及文件料号
        public static string delFileConn = "delFileConn";//删除用户涉及文件料号
        public static string getFileConnList = "getFileConnList";//获取用户涉及文件料号
        public static string getConnListByProjId = "getConnListByProjId";//获取项目关联的文件料号

    }
}
