/*
 * Asks the server once, in the constructor, for the attributes of one folder or document, and
 * keeps three results from the reply: the data JSON text, the lock owner read from that data, and
 * an existence flag. The call is built from the project type, project, file and parent ids, and
 * the result depends on the reply status. The other methods only read these fields, so seeing
 * newer server state needs a new instance. getCheckInfo bundles all three results into one JSON
 * object.
 */
using TorreLor.Client.Common;
using TorreLor.Client.Util;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorreLor.Utils;

namespace TorreLor.Client.model.fileinfo
{
    /// <summary>
    /// 文件夹或文档状态值判断服务器端
    /// </summary>
    class FileInfoCheck
    {
        /// <summary>
        /// 文档信息
        /// </summary>
        public string datas = "";
        /// <summary>
        /// 加锁信息
        /// </summary>
        public string lockInfo = "";
        /// <summary>
        /// 是否存在文件夹或文档
        /// </summary>
        public bool isExistInfo = false;
        /// <summary>
        /// This is set only when the status matches S301. The other non-200 branch clears the same
        /// fields but leaves this false, so callers can tell the two cases apart.
        /// </summary>
        public bool NetIsError = false;

        /// <summary>
        /// 信息判断初始化
        /// </summary>
        /// <param name="pi_id">项目类型</param>
        /// <param name="proj_id">项目ID</param>
        /// <param name="file_id">文件ID</param>
        /// <param name="parent_id">父ID</param>
        public FileInfoCheck(string pi_id, string proj_id, string file_id, string parent_id)
        {
            string[,] parameter = {
                                 {"pi_id",pi_id}
	                             ,{"proj_id",proj_id}
                                 ,{"file_id",file_id}
                                 ,{"parent_id",parent_id}
                             };
            string infoStr = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.getFileAttr, parameter);
            string status = ToolUtils.getJson(infoStr, ConstOperation.KeyOfStatus);
            if (ServerResultStatus.S200.Equals(status))
            {
                // datas is kept as JSON text. lock_user is read from inside it, but isexist is
                // read from the top level of the reply.
                datas = ToolUtils.getJson(infoStr, ConstOperation.KeyOfDatas);
                lockInfo = ToolUtils.getJson(datas,"lock_user");
                // Boolean.Parse accepts only "true" or "false" text, in any case, so any other
                // isexist value makes the constructor throw.
                isExistInfo = Boolean.Parse(ToolUtils.getJson(infoStr, "isexist"));
            }
            else if (ServerResultStatus.S301.Equals(status))
            {
                NetIsError = true;
                datas = "";
                lockInfo = "";
                isExistInfo = false;
            }
            else
            {
                datas = "";
                lockInfo = "";
                isExistInfo = false;
            }
        }

        /// <summary>
        /// 文件夹（文档）是否已加锁
        /// </summary>
        /// <returns>true:已加锁 false:未加锁</returns>
        public bool hasLock()
        {
            // Any non-empty owner counts as locked, whether it is this user or someone else.
            return !string.IsNullOrEmpty(lockInfo);//客户端传到后台的参数为null时，后台将"null"变成""了
        }
        /// <summary>
        /// 获取文件夹（文档）加锁信息
        /// </summary>
        /// <returns>加锁人</returns>
        public string getLockUser()
        {
            return lockInfo;
        }
/// <summary>
        /// 判断文件夹（文档）是否是自己加锁的
        /// </summary>
        /// <returns>true:自己加锁 false:他人加锁</returns>
        public bool isLockBySelf()
        {
            // Returns true only when the stored owner exactly equals ConstOperation.User_Id, using
            // an ordinal, case-sensitive comparison.
            return lockInfo.Equals(ConstOperation.User_Id);
        }
        /// <summary>
        /// 获取文件夹（文档）具体信息
        /// </summary>
        /// <returns>JObject:文件夹及文档的具体信息</returns>
        public JObject getFileInfo()
        {
            JObject tmp = null;
            // Returns null, not an empty object, after a non-200 reply has cleared datas.
            if (!"".Equals(datas))
            {
                tmp = Tools.getJsonObj(datas);
            }
            return tmp;
        }
        /// <summary>
        /// 存在文件夹或文档（目录是否存在）
        /// </summary>
        /// <returns>true:存在 false:不存在</returns>
        public bool isExistDirOrDoc()
        {
            return isExistInfo;
        }
        /// <summary>
        /// 获取加锁人
        /// </summary>
        /// <returns></returns>
        public string getLockInfo() 
        {
            return lockInfo;
        }
        /// <summary>
        /// 返回结果文件夹（文档）具体信息，加锁信息，是否存在
        /// </summary>
        /// <returns>JObject:文件夹及文档的具体信息，加锁信息，是否存在</returns>
        public JObject getCheckInfo()
        {
            JObject tmp = new JObject(); ;
            // datas is added as an unparsed string; getFileInfo gives the parsed form.
            tmp.Add("datas", datas);
            tmp.Add("lockInfo", lockInfo);
            tmp.Add("isExist", isExistInfo);
            return tmp;
        }
    }
}
