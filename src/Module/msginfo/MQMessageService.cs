/*
 * Connects the chat client's message views to the message server and to local databases. UI
 * actions first write paging, project and filter state into m_messageInfo.MsgInfoEx. They then
 * send a JSON command through FrmMain.MessageCore or Tools.SendMessage on a background task. Reply
 * handlers such as LoadGroup and LoadHome read server JSON, move page indexes and push results to
 * the embedded page through cw.addCSharpToJsEventHandler. History loads build a name/value
 * condition table from the same MsgInfoEx state and call ServerOperation.doingMethod, so selection
 * methods must write that state before a request reads it. PersonalDB keeps failed sends, synced
 * chat cache and project invitations, while Sys_config rows are replaced by
 * UpdateLocalSystemConfig and read back by InitMQUrlToMessage.
 */
using TorreLor.Client.Common;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Model;
using TorreLor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TorreLor.Client.Module.msginfo;
using TorreLor.Client.model.msginfo;
using TorreLor.Client.model.fileinfo;
using System.Diagnostics;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;

namespace TorreLor.Client.Module.msginfo
{
    /// <summary>
    /// Most public methods clear part of the page on the calling thread, then do their server work
    /// inside Task.Factory.StartNew. Their JavaScript callbacks therefore arrive after the method
    /// returns, and two quick calls can finish in either order.
    /// </summary>
    public class MQMessageService : IMessageService
    {
        /// <summary>
        ///   消息功能业务类
        /// </summary>
        private MessageInfo m_messageInfo;

        /// <summary>
        /// 公共库
        /// </summary>
        public DbBase CommonDB { get; set; }
        /// <summary>
        /// 个人库
        /// </summary>
        public DbBase PersonalDB { get; set; }

        /// <summary>
        ///   加载群消息所需的同步锁
        /// </summary>
        private readonly Object groupMsgLocker = new Object();
        /// <summary>
        ///   加载首页消息所需的同步锁
        /// </summary>
        private readonly Object homeMsgLocker = new Object();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="commonDB"></param>
        /// <param name="personalDB"></param>
        public MQMessageService(DbBase commonDB, DbBase personalDB)
        {
            // Both databases are kept as given: CommonDB is read by InitMQUrlToMessage, and
            // PersonalDB serves the failed-message, chat-cache and invitation queries.
            this.CommonDB = commonDB;
            this.PersonalDB = personalDB;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="commonDB"></param>
        /// <param name="personalDB"></param>
        /// <param name="messageInfo"></param>
        public MQMessageService(DbBase commonDB, DbBase personalDB, MessageInfo messageInfo)
            : this(commonDB,personalDB)
        {
            // Only this constructor sets m_messageInfo. An instance built with the two-argument
            // overload leaves it null, so any method that touches MsgInfoEx or calls Run,
            // SetLeftProject or SetRightProject needs this overload.
            m_messageInfo = messageInfo;
        }

        /// <summary>
        ///   添加群消息的历史记录,将会给聊天区加载更多群消息
        /// </summary>
        public void AddGroupHistory(String mesgSearch, String searchKeyWord)
        {
            // The main form is fetched once here and captured by the completion delegate below.
            FrmMain mainFrm = FrmMain.GetInstance();
            // groupMsgLocker serializes callers of this method on one instance around
            // exec.Process. Home loads use a separate lock, so a group load never waits on a home
            // load.
            lock (groupMsgLocker)
            {
                // This local is shared by the two delegates: the first writes the server reply and
                // the second reads it, so the second relies on running after the first.
                String homeMsgs = "";
                MainExec exec = new MainExec();
                exec.Process(() =>
                {
                    // GetGroupHistory reads the current right-panel paging state, including
                    // RightPageIndex, and returns the raw server JSON without changing that state.
                    homeMsgs = GetGroupHistory(mesgSearch, searchKeyWord);
                }, () =>
                {
                    // Only a reply whose status equals ServerResultStatus.S200 moves paging
                    // forward and reaches the page; any other reply is dropped without a callback.
                    var result = ToolUtils.getJson(homeMsgs, ConstOperation.KeyOfStatus);
                    if (result.Equals(ServerResultStatus.S200))
                    {
                        Msg_InfoEx msgInfoExt = m_messageInfo.MsgInfoEx;
                        // The page index comes back from the server and is then raised by one. For
                        // example, a reply with right_pageindex 3 leaves RightPageIndex at "4" for
                        // the next GetGroupHistory call. A missing or non-numeric value makes
                        // Int32.Parse throw.
                        msgInfoExt.RightPageIndex = ToolUtils.getJson(homeMsgs, TorreLor.Client.model.msginfo.MsgParameter.RIGHT_PAGEINDEX);
                        msgInfoExt.RightPageIndex = (Int32.Parse(msgInfoExt.RightPageIndex) + 1).ToString();
                        // The "old" marker is passed with the reply, the same marker
                        // AddHomeHistory passes for its history batches.
                        mainFrm.cw.addCSharpToJsEventHandler("cstojs_LoadRightMessageList", new String[] { homeMsgs, "old" });
                    }
                });
            }
        }

        /// <summary>
        ///  初始化消息MQ连接地址
        /// </summary>
        public void InitMQUrlToMessage()
        {
            try
            {
                // Defaults from ConstOperation, which stay in effect when the Sys_config lookups
                // below fail.
                string msgmq_url = ConstOperation.MsgMq_FailoverUrl;
                string filemq_url = ConstOperation.FileMq_FailoverUrl;
                // Both lookups share one empty catch. A missing key gives a null row, so reading
                // .value throws. More than one matching row makes SingleOrDefault throw. A failure
                // in the first lookup therefore keeps both defaults, while a failure in the second
                // keeps only the file default.
                try
                {
                        string localServerSql = string.Format(" select * from Sys_config  where key='{0}' ", "mq_failover");
                        Sys_config localFilter = CommonDB.DbConnecttion.Query<Sys_config>(localServerSql).SingleOrDefault();
                        msgmq_url = localFilter.value;
 
                        string localFileServerSql = string.Format(" select * from Sys_config  where key='{0}' ", "mq_file_failover");
                        Sys_config localFileServerFilter = CommonDB.DbConnecttion.Query<Sys_config>(localFileServerSql).SingleOrDefault();
                        filemq_url = localFileServerFilter.value;
                }
                catch (Exception)
                {
                }

                // The MQ addresses are posted to the window named MsgForm on a background task, so
                // this method returns before they are sent, and an exception inside the task never
                // reaches the outer catch.
                Task.Factory.StartNew(() =>
                {
                    JObject m_msgJson = new JObject();
                    m_msgJson["msg_type"] = TorreLor.Client.model.msginfo.MsgParameter.InitMessage;
                    m_msgJson["mq_failover"] = msgmq_url;
                    m_msgJson["mq_file_failover"] = filemq_url;
                    Tools.SendMessage(m_msgJson.ToString(), "MsgForm");
                });
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        ///   添加首页消息的历史记录,
        /// </summary>
        public void AddHomeHistory(String elementId)
        {
            // homeMsgLocker plays the same role for home history that groupMsgLocker plays for
            // group history.
            lock (homeMsgLocker)
            {
                FrmMain mainFrm = FrmMain.GetInstance();
                String homeMsgs = "";
                String serverMethod = "";
                MainExec exec = new MainExec();
                exec.Process(() =>
                {
                    // "personMesg" selects the personal list; any other element id, null included,
                    // loads the system list. serverMethod records which server method produced the
                    // batch and is passed to the page with it.
                    if ("personMesg".Equals(elementId))
                    {
                        homeMsgs = GetPiHomeHistory();
                        serverMethod = "getPiHomeHistory";
                    }
                    else
                    {
                        homeMsgs = GetComHomeHistory();
                        serverMethod = "getComHomeHistory";
                    }
                }, () =>
                {
                    var result = ToolUtils.getJson(homeMsgs, ConstOperation.KeyOfStatus);
                    // There is no index bump here, unlike AddGroupHistory, because
                    // GetPiHomeHistory and GetComHomeHistory already hand each reply to
                    // MsgManage.updateHomeMsgConfig.
                    if (ServerResultStatus.S200.Equals(result))
                    {
                        mainFrm.cw.addCSharpToJsEventHandler("cstojs_LoadHomeMsg", new String[] { homeMsgs, "old", "", serverMethod });
                    }
                });
            }
        }

        /// <summary>
        ///   收到群消息,在不同项目之间切洗
        /// </summary>
        public void ChangeDiscuss(string pi_id, string proj_id, string msg_id)
        {
            FrmMain mainFrm = FrmMain.GetInstance();
            Task.Factory.StartNew(() =>
            {
                // The right-panel refresh id and page index are reset to "" and "0" inside the
                // task, before SetRightProject is called with the command, so the request starts
                // from the first page state.
                m_messageInfo.MsgInfoEx.FreshRightID = "";
                m_messageInfo.MsgInfoEx.RightPageIndex = "0";
                // Here the clear call runs on the task's thread, whereas ChangeGroup and
                // SearchGroupMsg clear on the calling thread.
                mainFrm.cw.addCSharpToJsEventHandler("cstojs_ClearRightMesg");
                JObject m_msgJson = new JObject();
                m_messageInfo.SetRightProject(ref m_msgJson);
                // Every command sent through MessageCore in this class carries the session token,
                // the server method to run and a msg_type.
                m_msgJson["TokenValue"] = ConstOperation.ParaTokenValue;
                m_msgJson["method"] = TorreLor.Client.model.msginfo.MsgParameter.getMsgList;
                m_msgJson["msg_type"] = TorreLor.Client.model.msginfo.MsgParameter.GroupMessage;
                FrmMain.MessageCore.Send(m_msgJson.ToString());
            });
        }

        /// <summary>
        ///   群站面板切换项目点击事件，清空右侧湖区
        /// </summary>
        public void ChangeGroup(String proj_id, string pi_id)
        {
            FrmMain mainFrm = FrmMain.GetInstance();
            Msg_InfoEx msgInfoExt = m_messageInfo.MsgInfoEx;
            // The selected item, the project and a cleared discussion file id are written on the
            // calling thread before the task starts, so anything the task reads from MsgInfoEx
            // already holds them.
            msgInfoExt.RightPIID = pi_id;
            msgInfoExt.Proj_id = proj_id;
            msgInfoExt.DisucssFileID = "";
            mainFrm.cw.addCSharpToJsEventHandler("cstojs_ClearRightMesg");
            Task.Factory.StartNew(() =>
            {
                JObject msgCmd = new JObject();
                m_messageInfo.SetRightProject(ref msgCmd);
                msgCmd["TokenValue"] = ConstOperation.ParaTokenValue;
                msgCmd["method"] = TorreLor.Client.model.msginfo.MsgParameter.getMsgList;
                msgCmd["msg_type"] = TorreLor.Client.model.msginfo.MsgParameter.GroupMessage;
                FrmMain.MessageCore.Send(msgCmd.ToString());
            });
        }

        /// <summary>
        ///   根据查询条件查询群消息信息
        /// </summary>
        public void SearchGroupMsg(String proj_id, string pi_id, String key_word)
        {
            FrmMain mainFrm = FrmMain.GetInstance();
            Msg_InfoEx msgInfoExt = m_messageInfo.MsgInfoEx;
            // State is updated exactly as in ChangeGroup; only the command built below differs.
            msgInfoExt.RightPIID = pi_id;
            msgInfoExt.Proj_id = proj_id;
            msgInfoExt.DisucssFileID = "";
            mainFrm.cw.addCSharpToJsEventHandler("cstojs_ClearRightMesg");
            Task.Factory.StartNew(() =>
            {
                JObject msgCmd = new JObject();
                m_messageInfo.SetRightProject(ref msgCmd);
                msgCmd["TokenValue"] = ConstOperation.ParaTokenValue;
                msgCmd["method"] = TorreLor.Client.model.msginfo.MsgParameter.getMsgList;
                msgCmd["msg_type"] = TorreLor.Client.model.msginfo.MsgParameter.GroupMessage;
                // The search flag is the string "true", not a JSON boolean, and key_word is sent
                // as given.
                msgCmd["search_mesg"] = "true";
                msgCmd["key_word"] = key_word;
                // The same search command goes both to the MsgForm window and to MessageCore.
                Tools.SendMessage(msgCmd.ToString(), "MsgForm");
                FrmMain.MessageCore.Send(msgCmd.ToString());
            });
        }

        /// <summary>
        ///   根据查询条件查询首页消息信息
        /// </summary>
        public void ChangeHome(string pi_id)
        {
            FrmMain mainFrm = FrmMain.GetInstance();
            try
            {
                Msg_InfoEx msgExInfo = m_messageInfo.MsgInfoEx;
                // Status is cleared along with the new Pi_id, so the next personal-list request
                // after switching carries an empty status; ComStatus keeps its value.
                msgExInfo.Pi_id = pi_id;
                msgExInfo.Status = "";
                mainFrm.cw.addCSharpToJsEventHandler("cstojs_ClearHomeMsg");
                Task.Factory.StartNew(() =>
                {
                    JObject msgCmd = new JObject();
                    m_messageInfo.SetLeftProject(ref msgCmd);
                    msgCmd["TokenValue"] = ConstOperation.ParaTokenValue;
                    msgCmd["method"] = TorreLor.Client.model.msginfo.MsgParameter.getHomeMsgList;
                    msgCmd["msg_type"] = TorreLor.Client.model.msginfo.MsgParameter.HomeMessage;
                    FrmMain.MessageCore.Send(msgCmd.ToString());
                });
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        ///未读和全部标签切换
        /// </summary>
        public void ChangeUnreadOrAll(String msgStatus, String currMsgPage)
        {
            try
            {
                FrmMain mainFrm = FrmMain.GetInstance();
                // currMsgPage tells the page which home list to clear, and the same value picks
                // the branch below.
                mainFrm.cw.addCSharpToJsEventHandler("cstojs_ClearHomeMsg", new object[]{currMsgPage});
                Task.Factory.StartNew(() =>
                {
                    JObject msgCmd = new JObject();
                    // "pi" stores the filter in Status and requests the personal list. Any other
                    // value, null included, stores it in ComStatus and requests the system list.
                    // In both branches method and msg_type carry the same value, and the status
                    // sent is the one just stored.
                    if ("pi".Equals(currMsgPage))
                    {
                        m_messageInfo.MsgInfoEx.Status = msgStatus;
                        m_messageInfo.SetLeftProject(ref msgCmd);
                        msgCmd["TokenValue"] = ConstOperation.ParaTokenValue;
                        msgCmd["method"] = TorreLor.Client.model.msginfo.MsgParameter.getPiHomeMsgList;
                        msgCmd["msg_type"] = TorreLor.Client.model.msginfo.MsgParameter.getPiHomeMsgList;
                        msgCmd["status"] = m_messageInfo.MsgInfoEx.Status;
                    }
                    else
                    {
                        m_messageInfo.MsgInfoEx.ComStatus = msgStatus;
                        m_messageInfo.SetLeftProject(ref msgCmd);
                        msgCmd["TokenValue"] = ConstOperation.ParaTokenValue;
                        msgCmd["method"] = TorreLor.Client.model.msginfo.MsgParameter.getComHomeMsgList;
                        msgCmd["msg_type"] = TorreLor.Client.model.msginfo.MsgParameter.getComHomeMsgList;
                        msgCmd["status"] = m_messageInfo.MsgInfoEx.ComStatus;
                    }
                    FrmMain.MessageCore.Send(msgCmd.ToString());
                });
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        ///   根据Soap接口获取群消息的历史记录
        /// </summary>
        /// <returns>群消息的历史记录</returns>
        public String GetGroupHistory(String mesgSearch, String searchKeyWord)
        {
            Msg_InfoEx msgInfoExt = m_messageInfo.MsgInfoEx;
            Console.WriteLine("info.RightPageIndex------------------------------------------------------------" + msgInfoExt.RightPageIndex);
            // Nine name/value rows, rebuilt from MsgInfoEx on each call. opera_id carries
            // DisucssFileID, which ChangeGroup and SearchGroupMsg reset to "".
            String[,] condition = new String[,] { 
                {"user_id", ConstOperation.User_Id}, 
                {"pi_id", msgInfoExt.RightPIID},
                {"proj_id", msgInfoExt.Proj_id}, 
                {"opera_id", msgInfoExt.DisucssFileID}, 
                {"fresh_right_id", msgInfoExt.FreshRightID}, 
                {"right_pageid", msgInfoExt.RightPageID}, 
                {"right_pageindex", msgInfoExt.RightPageIndex},
                {"search_mesg", mesgSearch},
                {"key_word", searchKeyWord}
            };
            // The raw JSON string is returned unparsed, and callers check its status key
            // themselves.
            String groupHomePageLoadResult = ServerOperation.doingMethod(MsgParameter.MsgInfoModel, MsgParameter.getMsgList, condition);
            return groupHomePageLoadResult;
        }

        /// <summary>
        ///   根据Soap接口获取首页消息的历史记录
        /// </summary>
        /// <returns>首页消息的历史记录</returns>
        public String GetHomeHistory()
        {
            Msg_InfoEx msgInfoExt = m_messageInfo.MsgInfoEx;

            Console.WriteLine("info.PageIndex------------------------------------------------------------" + msgInfoExt.PageIndex);
            // The combined request sends personal and system paging fields side by side with
            // Status as the only filter; ComStatus is not included.
            String[,] homeCondition = new String[,] { 
                {"user_id", ConstOperation.User_Id}, 
                {"pi_id", msgInfoExt.Pi_id}, 
                {"dateFlag", msgInfoExt.DateFlag}, 
                {"com_fresh_id", msgInfoExt.ComFreshID}, 
                {"fresh_id", msgInfoExt.FreshID}, 
                {"com_pageId", msgInfoExt.ComPageID}, 
                {"pageId", msgInfoExt.PageID}, 
                {"pageindex", msgInfoExt.PageIndex},
                {"comPageindex",msgInfoExt.ComPageIndex},
                {"status",msgInfoExt.Status}
            };
            String groupHomePageLoadResult = ServerOperation.doingMethod(MsgParameter.MsgInfoModel, MsgParameter.getHomeMsgList, homeCondition);

            // 根据查询到的数据源，更新配置相应信息
            MsgManage.updateHomeMsgConfig(groupHomePageLoadResult, true, ref msgInfoExt);

            return groupHomePageLoadResult;
        }

        /// <summary>
        ///   根据Soap接口获取个人消息的历史记录
        /// </summary>
        /// <returns>个人消息的历史记录</returns>
        public String GetPiHomeHistory()
        {
            Msg_InfoEx msgInfoExt = m_messageInfo.MsgInfoEx;

            Console.WriteLine("info.PageIndex------------------------------------------------------------" + msgInfoExt.PageIndex);
            // This is the personal-only subset of the combined request: system fields are left
            // out, the filter comes from Status and currMsgPage is fixed to "pi".
            String[,] homeCondition = new String[,] { 
                {"user_id", ConstOperation.User_Id}, 
                {"pi_id", msgInfoExt.Pi_id}, 
                {"dateFlag", msgInfoExt.DateFlag}, 
                {"fresh_id", msgInfoExt.FreshID}, 
                {"pageId", msgInfoExt.PageID}, 
                {"pageindex", msgInfoExt.PageIndex},
                {"status",msgInfoExt.Status},
                {"currMsgPage","pi"}
            };
            String groupHomePageLoadResult = ServerOperation.doingMethod(MsgParameter.MsgInfoModel, MsgParameter.getPiHomeMsgList, homeCondition);

            // 根据查询到的数据源，更新配置相应信息
            MsgManage.updateHomeMsgConfig(groupHomePageLoadResult, true, ref msgInfoExt);
            return groupHomePageLoadResult;
        }

        /// <summary>
        /// 根据SOAP接口获取来自系统的消息记录
        /// </summary>
        /// <returns></returns>
        public String GetComHomeHistory()
        {
            Msg_InfoEx msgInfoExt = m_messageInfo.MsgInfoEx;

            Console.WriteLine("info.PageIndex------------------------------------------------------------" + msgInfoExt.PageIndex);
            // Mirror of GetPiHomeHistory for the system list: only the com_ paging fields, the
            // ComStatus filter and currMsgPage "sys".
            String[,] homeCondition = new String[,] { 
                {"user_id", ConstOperation.User_Id}, 
                {"pi_id", msgInfoExt.Pi_id}, 
                {"dateFlag", msgInfoExt.DateFlag}, 
                {"com_fresh_id", msgInfoExt.ComFreshID},  
                {"com_pageId", msgInfoExt.ComPageID}, 
                {"comPageindex",msgInfoExt.ComPageIndex},
                {"status",msgInfoExt.ComStatus},
                {"currMsgPage","sys"}
            };
            String groupHomePageLoadResult = ServerOperation.doingMethod(MsgParameter.MsgInfoModel, MsgParameter.getComHomeMsgList, homeCondition);

            // The same hand-off as the other home getters, so MsgManage sees every history reply
            // before AddHomeHistory forwards it to the page.
            MsgManage.updateHomeMsgConfig(groupHomePageLoadResult, true, ref msgInfoExt);
            return groupHomePageLoadResult;
        }

        /// <summary>
        ///  加载群站面板的walkieTalkie消息
        /// </summary>
        /// <param name="msgData"></param>
        public void LoadGroup(string msgData)
        {
            FrmMain mainFrm = FrmMain.GetInstance();
            Task.Factory.StartNew(() =>
            {
                // The argument is the server reply to the initial group load; the value of its
                // extend field becomes RightPageID for later GetGroupHistory calls.
                Msg_InfoEx msgInfoExt = m_messageInfo.MsgInfoEx;
                msgInfoExt.RightPageID = ToolUtils.getJson(msgData, ConstOperation.KeyOfExtend);
                String failesMsgList = "";
                try
                {
                    // 添加发送失败的MSG信息
                    string sql = " select * from Msg_info  where Proj_id=@projId and  status=@status ";
                    // Rows of the current project whose status is "2" are read from PersonalDB. A
                    // query error is logged and leaves failesMsgList empty instead of stopping the
                    // load.
                    List<Msg_info> failesMsg = PersonalDB.DbConnecttion.Query<Msg_info>(sql, new { projId = m_messageInfo.MsgInfoEx.Proj_id, status = "2" }).ToList();
                    if (failesMsg != null && failesMsg.Count > 0)
                    {
                        // The rows are serialized with camel-cased property names, so a property
                        // named Proj_id is written as proj_id.
                        failesMsgList = JsonConvert.SerializeObject(failesMsg, Newtonsoft.Json.Formatting.Indented,
                                                        new JsonSerializerSettings()
                                                        {
                                                            ContractResolver = new CamelCasePropertyNamesContractResolver()
                                                        });
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }

                // An empty result or a failed query leaves the string empty, and the page then
                // receives "" as the second argument. A non-empty list is wrapped in an object
                // with a datas array and a sendStatus marker.
                if(!"".Equals(failesMsgList))
                {
                    failesMsgList = "{\"datas\": " + failesMsgList + ",\"sendStatus\":\"sendedFaile\"}";   // 发送失败
                }
                String result = ToolUtils.getJson(msgData, ConstOperation.KeyOfStatus);
                if (result.Equals(ServerResultStatus.S200))
                {
                    // After a successful initial load the index is set to "1" and then raised, so
                    // it is always "2" here, and the next GetGroupHistory call sends
                    // right_pageindex 2.
                    msgInfoExt.RightPageIndex = "1";
                    msgInfoExt.RightPageIndex = (Int32.Parse(msgInfoExt.RightPageIndex) + 1).ToString();
                }

                // A null msg_count becomes "", so the page always receives four strings; "init" is
                // passed where history loads pass "old".
                String msg_count = ToolUtils.getJson(msgData, "msg_count") == null ? "" : ToolUtils.getJson(msgData, "msg_count");
                mainFrm.cw.addCSharpToJsEventHandler("cstojs_LoadFaileOrSuccessMessageList", new String[] { msgData,failesMsgList, "init",msg_count});
            });
        }

        /// <summary>
        ///  好友聊天消息同步
        /// </summary>
        /// <param name="msgData"></param>
        public void contrasChatmsg(string msgData)
        {
            Task.Factory.StartNew(() =>
            {
                // The reply's datas field is deserialized into cache rows; a null result or an
                // empty list inserts nothing.
                List<Msg_cache> list = JsonConvert.DeserializeObject<List<Msg_cache>>(ToolUtils.getJson(msgData, ConstOperation.KeyOfDatas));
                if (list != null && list.Count > 0)
                {
                    foreach (Msg_cache item in list)
                    {
                        string sql = " select * from msg_cache where pi_id=@piId and msg_id=@msgId";
                        // A row is inserted only when no cached row has the same pi_id and msg_id,
                        // so replaying the same sync leaves the cache unchanged. More than one
                        // matching row makes SingleOrDefault throw and ends the task.
                        Msg_cache cacheInfo = PersonalDB.DbConnecttion.Query<Msg_cache>(sql, new { piId = item.pi_id, msgId = item.msg_id }).SingleOrDefault();
                        if (cacheInfo == null)
                        {
                            PersonalDB.Insert(item);
                        }
                    }
                }
            });
        }

        /// <summary>
        ///  加载首页walkieTalkie消息
        /// </summary>
        /// <param name="msgData"></param>
        public void LoadHome(string msgData)
        {
            Task.Factory.StartNew(() =>
            {
                FrmMain mainFrm = FrmMain.GetInstance();
                Msg_InfoEx msgInfoExt = m_messageInfo.MsgInfoEx;
                // On a non-200 reply the paging fields are left untouched and serverMethod stays
                // "", but the reply still reaches the page below together with its status.
                String result = ToolUtils.getJson(msgData, ConstOperation.KeyOfStatus);
                String serverMethod = "";
                if (result.Equals(ServerResultStatus.S200))
                {
                    String sysTime = ToolUtils.getJson(msgData, "sys_time");
                    // sys_time becomes the process-wide LoadHomeMsgTime. An unparsable value makes
                    // DateTime.Parse throw and ends the task before the page is updated.
                    ConstOperation.LoadHomeMsgTime = DateTime.Parse(sysTime);
                    String extend = ToolUtils.getJson(msgData, ConstOperation.KeyOfExtend);
                    // extend is itself a JSON string, read again for the server method, the page
                    // ids of both databases, the date flag and the two query-status flags.
                    serverMethod = ToolUtils.getJson(extend, ConstOperation.KEY_SERVER_METHOD);
                    msgInfoExt.PageID = ToolUtils.getJson(extend, ConstOperation.KEY_PIDB_PAGEID);
                    msgInfoExt.ComPageID = ToolUtils.getJson(extend, ConstOperation.KEY_COMMONDB_PAGEID);
                    msgInfoExt.DateFlag = ToolUtils.getJson(extend, ConstOperation.KEY_COMMONDB_DATEFLAG);
                    String queryComStatus = ToolUtils.getJson(extend, ConstOperation.KEY_COMMONDB_QUERYSTATUS);
                    String queryPiStatus = ToolUtils.getJson(extend, ConstOperation.KEY_PIDB_QUERYSTATUS);
                    // A list's page index is reset to 2 when the server marks that list as queried
                    // or the server method names it; a combined home list advances both.
                    if ("True".Equals(queryPiStatus) || MsgParameter.getPiHomeMsgList.Equals(serverMethod) || MsgParameter.getHomeMsgList.Equals(serverMethod))
                    {
                        msgInfoExt.PageIndex = "1";
                        msgInfoExt.PageIndex = (Int32.Parse(msgInfoExt.PageIndex) + 1).ToString();
                    }
                    if ("True".Equals(queryComStatus) || MsgParameter.getComHomeMsgList.Equals(serverMethod) || MsgParameter.getHomeMsgList.Equals(serverMethod))
                    {
                        msgInfoExt.ComPageIndex = "1";
                        msgInfoExt.ComPageIndex = (Int32.Parse(msgInfoExt.ComPageIndex) + 1).ToString();
                    }
                }
                mainFrm.cw.addCSharpToJsEventHandler("cstojs_LoadHomeMsg", new String[] { msgData, "old", result,serverMethod });

                // Save project invitations to local.
                StaffInfo infoByUserId = Cache.getStaffInfoByUserId(ConstOperation.User_Id);
                // Invitations are saved only when the current user has staff info in the cache;
                // this runs after the page update whatever the reply status was.
                if (infoByUserId != null)
                {
                    SaveProjInviteMsgToLocal(msgData);
                }                
            });
        }

        /// <summary>
        ///   发送聊天内容
        /// </summary>
        /// <param name="info">聊天各项数据的bean</param>
        public String SendChat(Msg_info info)
        {
            FrmMain mainFrm = FrmMain.GetInstance();

            //判断是否是文件
            if (!"".Equals(info.File_name))
            {
                //根据pi_id和file_id判断这个文件是否被删除
                String[,] condition = new String[,] {
                    { "pi_id", info.Pi_id }, { "file_id", info.Opera_id } 
                };
                // A non-empty File_name marks a file message, and its Opera_id is looked up as the
                // file id. A null File_name also takes this path, because "".Equals(null) is
                // false.
                String fileResult = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.getFileAttr, condition);
                String resultStatus = ToolUtils.getJson(fileResult, ConstOperation.KeyOfStatus);
                // If the lookup returns any status other than S200, the deletion check is skipped
                // and sending continues.
                if (ServerResultStatus.S200.Equals(resultStatus))
                {
                    String data = ToolUtils.getJson(fileResult, ConstOperation.KeyOfDatas);
                    String del_flag = ToolUtils.getJson(data, "del_flag");
                    // Any del_flag other than "0", a missing one included, shows the alert and
                    // returns before Run.
                    if (!"0".Equals(del_flag))
                    {
                        ExAlert.GetInstance().ShowAlert("此文件已被删除！", mainFrm);
                        return "";
                    }
                }
            }

            // Run is called only when Content is non-empty, and the method returns "" on every
            // path, including the deleted-file stop above.
            if (!string.IsNullOrEmpty(info.Content))
            {
                m_messageInfo.Run(info);
            }

            return "";
        }

        /**
         * 更新本地系统配置信息
         * */
        public static void UpdateLocalSystemConfig(JArray jarray)
        {
            try
            {
                // Being static, this method uses FrmMain's CommonDB rather than an instance
                // property. The table is emptied first and then refilled row by row. An exception
                // part way, such as an entry without k or v, is logged and leaves only the rows
                // inserted before it.
                string deleteSql = string.Format(" delete from  Sys_config ");
                FrmMain.GetInstance().CommonDB.DbConnecttion.Execute(deleteSql);

                for (int i = 0; i < jarray.Count; i++)
                {
                    Sys_config config = new Sys_config();
                    JObject json = (JObject)jarray[i];
                    String key = json["k"].ToString();
                    String value = json["v"].ToString();
                    // 局域网默认地址
                    if (key.Equals(ConstOperation.MsgMq_FailoverUrl_Key))
                    {
                        ConstOperation.MsgMq_FailoverUrl = value;
                    }
                    if (key.Equals(ConstOperation.FileMq_FailoverUrl_Key))
                    {
                        ConstOperation.FileMq_FailoverUrl = value;
                    }
                    if (key.Equals(ConstOperation.OnLineMq_FailoverUrl_Key))
                    {
                        ConstOperation.OnLineMq_FailoverUrl = value;
                    }
                    if (key.Equals(ConstOperation.OnLine_WebsocketServerUrl_Key))
                    {
                        ConstOperation.OnLine_WebsocketServerUrl = value;
                    }
                    if (key.Equals(ConstOperation.OnLine_TcpServerUrl_Key))
                    {
                        // A host:port value is split at the colon, so "host:9000" gives ip host
                        // and port 9000. A value without a colon, or one starting with a colon, is
                        // kept whole as the ip with port 80. An unparsable port makes TryParse set
                        // port to 0.
                        String ip = string.Empty;
                        Int32 port = 80;
                        if (value.IndexOf(":") > 0)
                        {
                            ip = value.Split(':')[0];
                            Int32.TryParse(value.Split(':')[1],out port);
                        }
                        else 
                        {
                            ip = value;
                        }
                        ConstOperation.OnLine_TcpServerUrl = ip;
                        ConstOperation.OnLine_TcpPort = port;
                    }

                    // Every pair is stored, including the ones also copied into ConstOperation
                    // above.
                    config.key = key;
                    config.value = value;
                    FrmMain.GetInstance().CommonDB.Insert(config);
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }


        /// <summary>
        ///   收到个人消息,更新左侧的个人消息
        /// </summary>
        public void UpLeftTreeUnReadNumber(string pi_id)
        {
            FrmMain mainFrm = FrmMain.GetInstance();
            try
            {
                // This follows the same flow as ChangeHome, but only the personal list is cleared
                // and Status is kept rather than reset. The command sends the getPiHomeMsgList
                // method with msg_type upLeftTreeUnreadNum.
                Msg_InfoEx info = m_messageInfo.MsgInfoEx;
                info.Pi_id = pi_id;
                string currMsgPage = "pi";
                mainFrm.cw.addCSharpToJsEventHandler("cstojs_ClearHomeMsg", new object[] { currMsgPage });
                Task.Factory.StartNew(() =>
                {
                    JObject msgCmd = new JObject();
                    m_messageInfo.SetLeftProject(ref msgCmd);
                    msgCmd["TokenValue"] = ConstOperation.ParaTokenValue;
                    msgCmd["method"] = TorreLor.Client.model.msginfo.MsgParameter.getPiHomeMsgList;
                    msgCmd["msg_type"] = TorreLor.Client.model.msginfo.MsgParameter.upLeftTreeUnreadNum;
                    msgCmd["status"] = info.Status;
                    FrmMain.MessageCore.Send(msgCmd.ToString());
                });
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }


        /// <summary>
        ///   系统通知里面有更新，下文件，上传文件等操作，更新右侧的系统消息
        /// </summary>
        public void UpComMsgUnReadNumber(string pi_id)
        {
            FrmMain mainFrm = FrmMain.GetInstance();
            try
            {
                // System-list counterpart of UpLeftTreeUnReadNumber: it clears "sys", sends the
                // stored ComStatus, and uses the getComHomeMsgList method with msg_type
                // upComMsgUnreadNum.
                Msg_InfoEx info = m_messageInfo.MsgInfoEx;
                info.Pi_id = pi_id;
                string currMsgPage = "sys";
                mainFrm.cw.addCSharpToJsEventHandler("cstojs_ClearHomeMsg", new object[] { currMsgPage });
                Task.Factory.StartNew(() =>
                {
                    JObject msgCmd = new JObject();
                    m_messageInfo.SetLeftProject(ref msgCmd);
                    msgCmd["TokenValue"] = ConstOperation.ParaTokenValue;
                    msgCmd["method"] = TorreLor.Client.model.msginfo.MsgParameter.getComHomeMsgList;
                    msgCmd["msg_type"] = TorreLor.Client.model.msginfo.MsgParameter.upComMsgUnreadNum;
                    msgCmd["status"] = info.ComStatus;
                    FrmMain.MessageCore.Send(msgCmd.ToString());
                });
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }


        /// <summary>
        /// 保存项目邀请信息到本地
        /// </summary>
        /// <param name="msgStr"></param>
        public void SaveProjInviteMsgToLocal(string msgStr)
        {
            try
            {
                // An empty string does nothing; a null one throws here and is logged by the catch.
                if (!msgStr.Equals(""))
                {
                    var json = ToolUtils.getJson(msgStr, ConstOperation.KeyOfDatas);
                    // datas must parse as a JSON array; anything else throws and nothing is saved.
                    var jArray = JArray.Parse(json);
                    List<ProjInviteMsgInfo> list = new List<ProjInviteMsgInfo>();

                    for (var i = 0; i < jArray.Count; i++)
                    {
                        // type and status must be present in every element, because a missing one
                        // throws and abandons the whole batch. A missing proj_id just reads as "".
                        var type = jArray[i]["type"].ToString();
                        var projId = jArray[i]["proj_id"] == null ? "" : jArray[i]["proj_id"].ToString();
                        var status = jArray[i]["status"].ToString();

                        // Only inv_jion entries that have a project id and status "0" are kept.
                        if (type.Equals("inv_jion") && !"".Equals(projId) && "0".Equals(status))
                        {
                            var msgid = jArray[i]["msg_id"].ToString();

                            var sendTime = jArray[i]["send_time"].ToString();
                            // send_time is read as milliseconds added to a base eight hours after
                            // the Unix epoch, which gives UTC+8 wall time; for example, 3600000
                            // lands one hour past that base.
                            DateTime date = DateTime.Parse("1970-01-01 08:00:00").AddMilliseconds(double.Parse(sendTime));

                            string sql = " select * from ProjInviteMsgInfo where msg_id=@msgId";
                            // Entries already stored under the same msg_id are skipped, so a
                            // repeated reply adds no rows.
                            var invM = PersonalDB.DbConnecttion.Query<ProjInviteMsgInfo>(sql, new { msgId = msgid }).SingleOrDefault();
                            if (invM == null)
                            {
                                // The element is deserialized whole, and its display names are
                                // then filled from Cache. If the project item, the project or the
                                // sender is not cached, the entry is skipped with continue.
                                invM = JsonConvert.DeserializeObject<ProjInviteMsgInfo>(jArray[i].ToString());

                                // Project Item
                                var piID = jArray[i]["pi_id"].ToString();
                                ExProjItemInfo item = Cache.getProjItem(piID);
                                if (item != null)
                                {
                                    invM.pi_name = item.pi_name;
                                }
                                else
                                {
                                    continue;
                                }

                                // Project
                                Project_info proj = Cache.getProject(piID, projId);
                                if (proj != null)
                                {
                                    invM.proj_name = proj.proj_name;
                                }
                                else
                                {
                                    continue;
                                }

                                // 发送人
                                var sendId = jArray[i]["send_id"].ToString();
                                User_info user = Cache.getUser(sendId);
                                if (user != null)
                                {
                                    invM.send_name = user.Name;
                                }
                                else
                                {
                                    continue;
                                }

                                // opera_status starts as MsgParameter.OPERA_STATUS_NO, and
                                // send_time is replaced by the formatted string computed above.
                                invM.opera_status = MsgParameter.OPERA_STATUS_NO;
                                invM.send_time = date.ToString("yyyy-MM-dd HH:mm:ss");

                                list.Add(invM);
                            }
                        }

                    }
                    // All kept entries go in one InsertBatch call after the loop, even when the
                    // list is empty, and the outcome is written through logger.Error either way.
                    bool SaveResult = PersonalDB.InsertBatch<ProjInviteMsgInfo>(list);
                    logger.Error(SaveResult ? "[Insert  ProjInviteMsgInfo]成功" : "[Insert  ProjInviteMsgInfo]失败");
                }
            }
            catch (Exception e)
            {
                logger.Error("MQMessageService.SaveProjInviteMsgToLocal " + e.Message);
                logger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// One static logger named after the declaring type, shared by the static
        /// UpdateLocalSystemConfig and all instance methods.
        /// </summary>
        private static readonly ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());

    }
}
