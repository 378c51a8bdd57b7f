/*
 * Handles incoming message-queue messages on a background task and routes them by their mq_module
 * value. System and chat messages are pushed to the JS page and cached in the local msg_cache
 * table. Permission, file-operation, other-operation and user-center messages are handed to their
 * own services. Cached rows get data_type "1" for chat, "3" for the listed system types and "2"
 * for other system messages, and the two query methods later select rows by these values.
 * queryChatRecord and getMsgByCondition build SQL text from the page's filters, with quotes
 * doubled by EscapeSql, then run a result query and a count query and send both to the page.
 */
using System;
using System.Threading.Tasks;
using TorreLor.Dapper;
using TorreLor.Model;
using TorreLor.Client.Util;
using TorreLor.Client.Common;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Text;
using TorreLor.Utils;
using System.Reflection;

namespace TorreLor.Client.model.msginfo
{
    class ReceiveMessage
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());
        /// <summary>
        /// Must be assigned before SaveProjInviteMsgToLocal or SaveChatMsgToLocal runs, because
        /// both methods query through it. The two query methods instead take their own PersonalDB
        /// parameter, which hides this property inside them.
        /// </summary>
        public static DbBase PersonalDB { get; set; }
        /// <summary>
        /// pi_id用于协作时有邀请加入项目的消息，一接受就要缓存工作桌面
        /// </summary>
        public string pi_id = "";
        public string proj_id = "";
        public ReceiveMessage(DbBase personalDB)
        {
        }

        public ReceiveMessage()
        {

        }
        public ReceiveMessage(string pi_id, string proj_id)
        {
            this.pi_id = pi_id;
            this.proj_id = proj_id;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so a value can sit inside a quoted SQL literal: O'Neil
            // becomes O''Neil. A null input returns null, and callers that chain Replace on the
            // result would then throw.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 从消息队列接收最新的消息
        /// </summary>
        /// <param name="msgDate"></param>
        /// <param name="loginDate"></param>
        public static void GetMessageFromMq(string msgDate, string loginDate)
        {

            // Gets the main form on the caller's thread; the whole dispatch then runs on a task,
            // and any exception in it is only logged.
            var main = FrmMain.GetInstance();
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Drops the first two characters of the raw message before the JSON fields are
                    // read. The save helpers are given the raw string and remove the prefix
                    // themselves.
                    var datas = msgDate.Substring(2);

                    var mq_module = ToolUtils.getJson(datas, "mq_module");
                    if (mq_module.Equals(MsgParameter.SYSTEM_MSG))
                    {
                        //处理实时消息问题
                        if (SendTimeFilter(datas)) return;

                        // The page is notified before anything is cached locally, so a failure in
                        // the later steps does not stop the notification.
                        main.cw.addCSharpToJsEventHandler("cstojs_AddNewHomeMessage", datas, "new");

                        var content = ToolUtils.getJson(datas, "content");
                        // When a system message's content contains this join-approval phrase, the
                        // newly joined project's files and messages are cached on a separate task
                        // under the key pi_id_proj_id, for example "p1_j9", without holding up the
                        // rest of the handling.
                        if (content.IndexOf("用户已同意您加入") != -1)
                        {
                            Task.Factory.StartNew(() =>
                            {
                                string pi_id = ToolUtils.getJson(datas, "pi_id");
                                string proj_id = ToolUtils.getJson(datas, "proj_id");
                                try
                                {
                                    string cache_key = pi_id + "_" + proj_id;
                                    //添加缓存
                                    Cache.addCacheForFileOrMsg(Cache.PersonalOtherCacheDB, cache_key, pi_id, "");
                                }
                                catch (Exception e)
                                {
                                    logger.Error("用戶申请加入项目被同意后，缓存项目文件，聊天消息失败", e);
                                }
                            });

                        }

                        // The invite is saved only when the cache has staff info for the logged-in
                        // user. SaveProjInviteMsgToLocal then applies its own filters.
                        var staffInfo = Cache.getStaffInfoByUserId(ConstOperation.User_Id);
                        if (staffInfo != null)
                        {
                            SaveProjInviteMsgToLocal(msgDate);
                        }

                        SaveChatMsgToLocal(msgDate);

                        var type = ToolUtils.getJson(datas, "type");
                        // After a "servfinish" message the code waits 500 ms and then asks the
                        // page to prompt for a comment.
                        if ("servfinish".Equals(type)) //如果是自己的服务委托完成需要发表评论
                            {
                            System.Threading.Thread.Sleep(500);
                            main.cw.addCSharpToJsEventHandler("cstojs_ToComment", datas, ConstOperation.User_Id);
                        }

                    }
                    else if (mq_module.Equals(MsgParameter.CHAT_MSG))
                    {
                        main.cw.addCSharpToJsEventHandler("cstojs_AddNewGroupMessage", datas, "new", loginDate);
                        SaveChatMsgToLocal(msgDate);
                    }
                    else if (mq_module.Equals(MsgParameter.PERMISSION_MSG))
                    {
                        PermOperationMsgService.dealPermOperateMsg(datas);
                    }
                    else if (mq_module.Equals(MsgParameter.FILE_OPERATE_MSG))
                    {

                        FileOperateMsgService.dealFileOperateMsg(datas);
                    }
                    else if (mq_module.Equals(MsgParameter.OTHER_OPERATE))
                    {
                        OtherOperateMsgService.dealOtherOperateMsg(datas);
                    }
                    else if (mq_module.Equals(MsgParameter.USER_CENTER_MSG))
                    {
                        UserCenterMsgService.Execute(datas);
                    }

                }
                catch (Exception ex)
                {
                    logger.Error("ReceiveMessage:" + ex);
                }
            });
        }

        /// <summary>
        /// Returns true, which makes GetMessageFromMq skip the message, when send_time parses and
        /// is at or before LoadHomeMsgTime. For example, with a load time of 10:00, a send_time of
        /// 09:59 or 10:00 is skipped and 10:01 is shown. A missing or unparseable send_time returns
        /// false, so the message is kept.
        /// </summary>
        public static bool SendTimeFilter(string datas)
        {
            var sendTime = ToolUtils.getJson(datas, "send_time");
            DateTime loadHomeTime;
            bool bl = DateTime.TryParse(sendTime, out loadHomeTime);
            if (bl)
            {
                return ExecDateDiff(ConstOperation.LoadHomeMsgTime, loadHomeTime);
            }
            return false;
        }
        /// <summary>
        /// 判断时间大小
        /// </summary>
        /// <param name="dateBegin">要比较的时间2013-01-04 18:18:54.390</param>
        /// <param name="dateEnd">要比较的时间2013-01-04 12:18:32.650</param>
        /// <returns>小于0时返回false，大于0时返回true</returns>
        public static bool ExecDateDiff(DateTime dateBegin, DateTime dateEnd)
        {
            // Compares the raw tick counts. A difference of exactly zero also gives true, so equal
            // times count as "begin not earlier".
            TimeSpan ts1 = new TimeSpan(dateBegin.Ticks);
            TimeSpan ts2 = new TimeSpan(dateEnd.Ticks);
            long ll = ts1.Subtract(ts2).Ticks;
            bool i = ll < 0 ? false : true;
            return i;
        }

        /// <summary>
        /// 保存项目邀请消息到本地
        /// </summary>
        /// <param name="msgStr"></param>
        public static void SaveProjInviteMsgToLocal(string msgStr)
        {
            try
            {
                if (msgStr.Equals(""))
                    return;
                // Strips leading 'M' characters and then leading 'Q' characters, instead of
                // cutting a fixed two characters as the other methods do.
                string datas = msgStr.TrimStart(new char[] { 'M' }).TrimStart(new char[] { 'Q' });

                var msg_id = ToolUtils.getJson(datas, "msg_id");
                var mesg_type = ToolUtils.getJson(datas, "type");

                // A null proj_id is turned into "" so the check below can compare it without
                // throwing.
                var proj_id = ToolUtils.getJson(datas, "proj_id") == null ? "" : ToolUtils.getJson(datas, "proj_id");
                //如果是协同的消息，保存到本地数据
                if (mesg_type.Equals("inv_jion") && !"".Equals(proj_id))
                {
                    string sql = " select * from ProjInviteMsgInfo where msg_id=@msg_id";
                    var Imsg_info = PersonalDB.DbConnecttion.Query<ProjInviteMsgInfo>(sql, new { msg_id = msg_id }).SingleOrDefault();
                    if (Imsg_info == null)
                    {
                        Imsg_info = JsonConvert.DeserializeObject<ProjInviteMsgInfo>(datas);
                        var projItem_info = Cache.getProjItem(Imsg_info.pi_id);
                        if (projItem_info != null)
                        {
                            Imsg_info.pi_name = projItem_info.pi_name;
                        }
                        else
                        {
                            return;
                        }
                        var projInfo = Cache.getProject(Imsg_info.pi_id, Imsg_info.proj_id);
                        if (projInfo != null)
                        {
                            Imsg_info.proj_name = projInfo.proj_name;
                        }
                        else
                        {
                            return;
                        }

                        var uInfo = Cache.getUser(Imsg_info.send_id);
                        if (uInfo != null)
                        {
                            Imsg_info.send_name = uInfo.Name;
                        }
                        else
                        {
                            return;
                        }
                        //待处理消息
                        Imsg_info.opera_status = MsgParameter.OPERA_STATUS_NO;
                        var result = PersonalDB.Insert(Imsg_info);
                        // The outcome is logged at Error level whether the insert succeeded or
                        // failed.
                        logger.Error(result ? "[Insert  ProjInviteMsgInfo]成功" : "[Insert  ProjInviteMsgInfo]失败");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("ReceiveMessage.SaveProjInviteMsgToLocal " + ex.Message);
                logger.Error(ex.StackTrace);
            }



        }
        /// <summary>
        /// 保存 聊天消息到本地
        /// </summary>
        /// <param name="msgstr"></param>
        public static void SaveChatMsgToLocal(string msgstr)
        {
            try
            {
                if (msgstr.Equals(""))
                    return;
                string startJson = msgstr.Substring(2);
                string datajson = msgstr.Substring(2);
                //mq_module  检测是系统消息进来的，还是聊天消息进来的
                string mq_module = ToolUtils.getJson(datajson, "mq_module");

                Msg_cache msg_info = JsonConvert.DeserializeObject<Msg_cache>(startJson.ToString());
                string _msg_id = msg_info.msg_id;
                string _pi_id = msg_info.pi_id;


                string sql = " select * from msg_cache where pi_id=@pi_id and msg_id=@msg_id";
                var obj = PersonalDB.DbConnecttion.Query<Msg_cache>(sql, new { pi_id = _pi_id, msg_id = _msg_id }).SingleOrDefault();
                string htmlReg = "";
                string loginUserUid = ConstOperation.User_Id;
                if (obj == null)
                {
                    obj = new Msg_cache();
                    obj = JsonConvert.DeserializeObject<Msg_cache>(startJson.ToString());
                    htmlReg = HtmlUtil.removeHTML(obj.content);
                    obj.scontent = htmlReg;

                    if (mq_module.Equals(MsgParameter.SYSTEM_MSG))//系统消息
                    {

                        var type = obj.type;
                        type = type.ToLower();
                        // The type is lower-cased first, so a mixed-case type such as "SystemMesg"
                        // also matches this list and is stored as data_type "3".
                        if ((type == "inv_jion") || (type == "apply_jion") || (type == "deletepimember") || (type == "comnotice") || (type == "systemmesg")
                            || (type == "agree") || (type == "refuse") || (type == "invalid") || (type == "reload") || (type == "delporjmember") || (type == "addfailed"))
                        {

                            obj.data_type = "3";
                        }
                        else
                        {
                            obj.data_type = "2";
                            // Trailing commas are trimmed so that a single recipient such as "u7,"
                            // compares equal to the login user id "u7".
                            var accept_id = obj.accept_id.TrimEnd(',');
                            // A message whose content has both "@" and "</span>", and which has no
                            // recipient or only the current user as recipient, gets a prefixed
                            // summary. For example, sender Li in project Alpha gives
                            // "Li在"Alpha"项目" followed by the plain text. Both cache lookups must
                            // return a value here, or the method throws and the error is logged.
                            if ((obj.content.IndexOf("@") != -1) && (obj.content.IndexOf("</span>") != -1))
                            {
                                if (accept_id == "" || accept_id == loginUserUid)
                                {
                                    obj.data_type = "2";

                                    var sendUserInfo = Cache.getUser(obj.send_id);
                                    var proj_info = Cache.getProject(obj.pi_id, obj.proj_id);
                                    obj.scontent = sendUserInfo.Name + "在\"" + proj_info.proj_name + "\"项目" + htmlReg;
                                }

                            }
                        }
                    }
                    else if (mq_module.Equals(MsgParameter.CHAT_MSG))//聊天消息
                    {
                        obj.scontent = htmlReg;
                        obj.data_type = "1";
                    }


                    var result = FrmMain.GetInstance().PersonalDB.Insert(obj);
                    logger.Error(result ? "[insert  msg_cache]成功" : "[insert  msg_cache]失败");

                }
            }
            catch (Exception ex)
            {
                logger.Error("receivemessage.SaveChatMsgToLocal " + ex.Message);
                logger.Error(ex.StackTrace);
            }
        }
        /// <summary>
        /// 前台发送聊天请求时，根据pi_id，proj_ids,起始时间，结束时间，条件，从本地数据库查询出聊天记录，构造对象传到前台。
        /// </summary>
        /// <param name="pi_ids"></param>
        /// <param name="proj_ids"></param>
        /// <param name="start_time"></param>
        /// <param name="end_time"></param>
        /// <param name="mate_text"></param>
        public void queryChatRecord(DbBase PersonalDB, string pi_ids, string proj_ids, string start_time, string end_time,
            string mate_text, string page_index, string page_size, string types, string opera_type)
        {
            // Turns a comma list into a quoted IN list: "a,b" becomes "'a','b'". An empty input
            // becomes "''", which the proj_ids check below uses to mean no project filter. A null
            // pi_ids throws at Replace.
            pi_ids = EscapeSql(pi_ids).Replace(",", "','");
            pi_ids = "'" + pi_ids + "'";
            
            proj_ids = EscapeSql(proj_ids).Replace(",", "','");
            proj_ids = "'" + proj_ids + "'";
            mate_text = EscapeSql(mate_text);
            // str is the query for the page of results and strCount is the query for the total
            // count. Both get the same filters, but only str gets GROUP BY and LIMIT.
            StringBuilder str = new StringBuilder("select msg_id,pi_id,proj_id,send_id,send_time,type,scontent,opera_id,status,is_multi,is_pub,file_name,remark,data_type from msg_cache where pi_id in (" + pi_ids + ")");
            StringBuilder strCount = new StringBuilder("select msg_id,pi_id,proj_id,send_id,send_time,type,scontent,opera_id,status,is_multi,is_pub,file_name,remark,data_type from msg_cache where pi_id in (" + pi_ids + ") ");
            if (!"''".Equals(proj_ids))
            {
                str.Append(" and proj_id in(" + proj_ids + ")  ");
                strCount.Append(" and proj_id in(" + proj_ids + ")  ");
            }
            // With a search text, types chooses the column or columns to match with LIKE, and any
            // other types value adds no filter. Without a search text, types instead requires the
            // chosen column or columns to be non-empty.
            if (!"".Equals(mate_text))
            {
                //搜索内容有值的情况下
                if (types.Equals("file"))//如果是选中的聊天文件
                {
                    str.Append(" and file_name like '%" + mate_text + "%' ");
                    strCount.Append(" and file_name like '%" + mate_text + "%'  ");
                }
                else if (types.Equals("text,file"))//如果是选中的聊天内容
                {
                    str.Append(" and (scontent like '%" + mate_text + "%' or file_name like '%" + mate_text + "%')  ");
                    strCount.Append(" and (scontent like '%" + mate_text + "%' or file_name like '%" + mate_text + "%')   ");
                }
                else if (types.Equals("text"))
                {
                    str.Append(" and scontent like '%" + mate_text + "%' ");
                    strCount.Append(" and scontent like '%" + mate_text + "%'   ");
                }
            }
            else
            {
                //搜索内容没值的情况下
                if (types.Equals("text"))//如果是选中的聊天内容
                {
                    str.Append(" and scontent   !=''  and file_name =''  ");
                    strCount.Append(" and scontent   !=''  and file_name =''");
                }
                if (types.Equals("text,file"))//如果是选中的聊天内容
                {
                    str.Append(" and ( scontent   !=''  or  file_name != '')");
                    strCount.Append("and ( scontent   !='' or  file_name != '' )");
                }
                if (types.Equals("file"))//如果是选中的聊天文件
                {
                    str.Append(" and file_name !='' ");
                    strCount.Append(" and file_name != ''");
                }
            }
            if (!"".Equals(start_time))
            {
                start_time = EscapeSql(DateTimeUtil.parseStartTime(start_time));
                str.Append(" and send_time >='" + start_time + "'  ");
                strCount.Append(" and send_time >= '" + start_time + "' ");
            }
            if (!"".Equals(end_time))
            {
                end_time = EscapeSql(DateTimeUtil.parseEndTime(end_time));
                str.Append(" and send_time <='" + end_time + "' ");
                strCount.Append("  and send_time  <='" + end_time + "' ");
            }
            // Only chat rows, which SaveChatMsgToLocal stores as data_type "1", are returned, and
            // only rows that have a sender.
            str.Append(" and data_type ='1' ");
            strCount.Append("and data_type ='1'");
            str.Append(" and send_id != '' group by proj_id,msg_id order by send_time desc ");
            if (!"".Equals(page_index))
            {
                // page_index is the row offset and page_size is the row count of a SQLite-style
                // LIMIT. Non-numeric values throw a FormatException from Convert.ToInt32, and this
                // method does not catch it.
                str.Append("limit " + Convert.ToInt32(page_index).ToString() + "," + Convert.ToInt32(page_size).ToString());
            }
            strCount.Append("and send_id != ''  order by send_time desc ");
            //查询结果
            var result = PersonalDB.DbConnecttion.Query<Msg_cache>(str.ToString()).ToList<Msg_cache>();
            // Runs the same page query again with the scontent column removed from the select
            // list, so the page receives the rows both with and without the text.
            var result2 = PersonalDB.DbConnecttion.Query<Msg_cache>(str.ToString().Replace(",scontent","")).ToList<Msg_cache>();
            var resultCount = PersonalDB.DbConnecttion.Query<Msg_cache>(strCount.ToString()).ToList<Msg_cache>();
            // An empty page_index means an unpaged search, and the third argument is then the
            // marker "chat_search". Otherwise it is the total row count from strCount, for example
            // "37".
            if (page_index.Equals(""))
            {
                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_GetLoaclChatResult", JsonConvert.SerializeObject(result), JsonConvert.SerializeObject(result2), "chat_search");
            }
            else
            {
                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_GetLoaclChatResult", JsonConvert.SerializeObject(result), JsonConvert.SerializeObject(result2), "" + resultCount.Count<Msg_cache>() + "");
            }

        }
        /// <summary>
        /// 根据条件查询本地消息
        /// </summary>
        /// <param name="PersonalDB"></param>
        /// <param name="searchContent"></param>
        /// <param name="msgType"></param>
        /// <param name="projItem_id"></param>
        /// <param name="projInfo_id"></param>
        /// <param name="startTime"></param> 
        /// <param name="endTime"></param>
        /// <param name="startNumber"></param>
        /// <param name="pageNumber"></param>
        /// <param name="opera_type"></param>
        public void getMsgByCondition(DbBase PersonalDB, string searchContent, string msgType, string projItem_id, string projInfo_id, string startTime, string endTime, string startNumber, string pageNumber, string opera_type)
        {
           
            projItem_id = EscapeSql(projItem_id).Replace(",", "','");
            projItem_id = "'" + projItem_id + "'";
            projInfo_id = EscapeSql(projInfo_id).Replace(",", "','");
            projInfo_id = "'" + projInfo_id + "'";

            string sql = "select DISTINCT msg_id,* from msg_cache ";
            sql += " where ( ";
            List<Msg_cache> message, queryMessage;
            int count;
            // Each branch adds the inner condition between the "where (" written above and the " )
            // " closing added after the branches, so any time or text filter applies to the whole
            // OR expression.
            if (msgType.Equals("aite,pi,sys"))//查询的数据是：有(有@自己的消息的多项目信息是选中的信息条数+系统消息条数的总和)
            {
                sql += " (pi_id in (" + projItem_id + ") ";
                if (!"''".Equals(projInfo_id))
                {
                    sql += " and proj_id in (" + projInfo_id + ") ";
                }
                sql += "and data_type = '2') or data_type = '3'";
            }
            else if (msgType.Equals("aite,pi"))//查询的数据是：有@自己的消息的多项目信息是选中的信息条数
            {
                sql += " pi_id in (" + projItem_id + ") ";
                if (!"''".Equals(projInfo_id))
                {
                    sql += " and proj_id in (" + projInfo_id + ") ";
                }
                sql += " and data_type = '2'";
            }
            else if (msgType.Equals("aite,sys"))//查询的数据是：有(有@自己的消息的多项目信息是选中的信息条数+系统消息条数)
            {
                // These branches read the current user's name from the cache. A missing user makes
                // Cache.getUser's result null, and reading Name then throws.
                User_info userInfo = Cache.getUser(ConstOperation.User_Id);
                string userName = EscapeSql(userInfo.Name);

                sql += " (pi_id in (" + projItem_id + ")";
                if (!"''".Equals(projInfo_id))
                {
                    sql += " and proj_id in (" + projInfo_id + ") ";
                }
                sql += " and (data_type = '2' and (scontent like '%@" + userName + "%' or scontent like '%@全体成员%'))) or data_type = '3'";


            }
            else if (msgType.Equals("aite"))//查询的数据是：有@自己的消息的多项目
            {
                User_info userInfo = Cache.getUser(ConstOperation.User_Id);
                string userName = EscapeSql(userInfo.Name);

                sql += " pi_id in (" + projItem_id + ") ";
                if (!"''".Equals(projInfo_id))
                {
                    sql += " and proj_id in (" + projInfo_id + ") ";
                }
                sql += " and data_type = '2' and (scontent like '%@" + userName + "%' or scontent like '%@全体成员%') ";

            }
            else if (msgType.Equals("sys"))//系统消息
            {
                sql += " data_type = '3' ";
            }
            else if (msgType.Equals("pi"))//查询的数据是：有(没有@自己的消息的且含有@别人（排除@全体成员）信息的多项目信息是选中的信息条数
            {
                User_info userInfo = Cache.getUser(ConstOperation.User_Id);
                string userName = EscapeSql(userInfo.Name);

                sql += " pi_id in (" + projItem_id + ") ";
                if (!"''".Equals(projInfo_id))
                {
                    sql += " and proj_id in (" + projInfo_id + ") ";
                }
                sql += " and data_type = '2' and scontent not like '%@" + userName + "%' and scontent not like '%@全体成员%' ";
            }
            else if (msgType.Equals("pi,sys"))//查询的数据是：有(没有@自己的消息的且含有@别人（排除@全体成员）信息的多项目信息是选中的信息条数,+系统消息数
            {
                User_info userInfo = Cache.getUser(ConstOperation.User_Id);
                string userName = EscapeSql(userInfo.Name);
                sql += " (pi_id in (" + projItem_id + ") ";
                if (!"''".Equals(projInfo_id))
                {
                    sql += " and proj_id in (" + projInfo_id + ") ";
                }
                sql += " and data_type = '2' and scontent not like '%@" + userName + "%' and scontent not like '%@全体成员%') or data_type = '3' ";
            }
            sql += " ) ";
            // Both dates give a range. Only an end date gives an upper bound, and only a start
            // date gives a lower bound. The parse helpers widen each date to the start or end
            // boundary used in the comparison.
            if (startTime != "" && endTime != "")
            {
                startTime = EscapeSql(DateTimeUtil.parseStartTime(startTime));
                endTime = EscapeSql(DateTimeUtil.parseEndTime(endTime));
                sql = sql + " and send_time>= '" + startTime + "' and send_time <= '" + endTime + "'";
            }
            else if (startTime == "" && endTime != "")
            {
                startTime = DateTimeUtil.parseStartTime(endTime);
                endTime = EscapeSql(DateTimeUtil.parseEndTime(endTime));
                sql = sql + "  and send_time <= '" + endTime + "'";
            }
            else if (startTime != "" && endTime == "")
            {

                startTime = EscapeSql(DateTimeUtil.parseStartTime(startTime));
                endTime = DateTimeUtil.parseEndTime(startTime);
                sql = sql + " and send_time>= '" + startTime + "'";

            }




            if (searchContent != "" && searchContent != null)
            {
                // Only the first of these characters found, checked in the order <, >, &, ', is
                // replaced with its HTML entity. For example, "a<b&c" becomes "a&lt;b&c". The
                // result is then quote-escaped for the LIKE on scontent and remark.
                if (searchContent.IndexOf("<") != -1)
                {
                    searchContent = searchContent.Replace("<", "&lt;");
                }
                else if (searchContent.IndexOf(">") != -1)
                {
                    searchContent = searchContent.Replace(">", "&gt;");
                }
                else if (searchContent.IndexOf("&") != -1)
                {
                    searchContent = searchContent.Replace("&", "&amp;");
                }
                else if (searchContent.IndexOf("'") != -1)
                {
                    searchContent = searchContent.Replace("'", "&#39;");
                }
                searchContent = EscapeSql(searchContent);
                sql = sql + " and ( scontent like '%" + searchContent + "%' or remark like '%" + searchContent + "%')";

            }

            // The full filtered query runs first, without ordering or a limit, only to get the
            // total count sent to the page.
            message = PersonalDB.DbConnecttion.Query<Msg_cache>(sql).ToList<Msg_cache>();

            count = message.Count;

            sql = sql + " order by send_time desc";
            // A pageNumber of "0" means no limit. Otherwise startNumber is the offset and
            // pageNumber is the row count.
            if (!pageNumber.Equals("0"))
            {
                sql = sql + " limit " + Convert.ToInt32(startNumber) + "," + Convert.ToInt32(pageNumber) + "";
            }

            queryMessage = PersonalDB.DbConnecttion.Query<Msg_cache>(sql).ToList<Msg_cache>();
            // For a "mesg_search" request the page gets that marker instead of the total count.
            if (opera_type.Equals("mesg_search"))
            {
                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_GetMsgByCondition", JsonConvert.SerializeObject(queryMessage), "mesg_search");
            }
            else
            {
                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_GetMsgByCondition", JsonConvert.SerializeObject(queryMessage), count + "");
            }

        }
        /// <summary>
        /// 获取该条消息的scontent
        /// </summary>
        /// <param name="PersonalDB"></param>
        /// <param name="msg_id"></param>
        public string getErrorScontent(DbBase PersonalDB, string msg_id, string pi_id)
        {
            string sql = "select scontent from msg_cache where pi_id = @pi_id and msg_id = @msg_id";
            var msg = PersonalDB.DbConnecttion.Query<string>(sql, new { pi_id = pi_id, msg_id = msg_id }).SingleOrDefault();
            return msg;
        }

    }
}
