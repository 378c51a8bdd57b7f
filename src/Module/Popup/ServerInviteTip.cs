/*
 * Polls the local database every second for project invitations not yet acted on, and shows them
 * in a modal tip form. The timer is tied to the main form, so Execute runs on the UI thread and
 * brings an already open tip forward instead of opening another. Agree, Ignore and Close are the
 * answers coming from the tip. Agree calls the server on a background task and, on success, stores
 * the joined group, project and members locally; each of the three marks the local invite row
 * handled so later polls stop finding it. Alerts and the close signal go back to the page through
 * script events on the main form.
 */
using Newtonsoft.Json;
using TorreLor.Client.Common;
using TorreLor.Client.Forms;
using TorreLor.Client.model.msginfo;
using TorreLor.Client.model.project;
using TorreLor.Client.Module.msginfo;
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Model;
using TorreLor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace TorreLor.Client.Module.Popup
{
    public class ServerInviteTip
    {
        // 获取相应的日志文件    
        private static readonly ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());
        /// <summary>
        /// Created lazily by the first GetInstance call; because the constructor reads the main
        /// form, that form must exist before then.
        /// </summary>
        private static ServerInviteTip _instance = null;
        public static ServerInviteTip GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ServerInviteTip();
            }
            return _instance;
        }

        private DbBase PersonalDB { get; set; }
        /// <summary>
        /// A System.Timers.Timer starts disabled, so nothing polls until Run is called.
        /// </summary>
        private System.Timers.Timer timer = new System.Timers.Timer();
        private bool isRunning = false;

        public ServerInviteTip()
        {
            PersonalDB = FrmMain.GetInstance().PersonalDB;
            // The interval is in milliseconds, so a check runs once per second.
            timer.Interval = 1000;
            // Ticks run on the UI thread: the tip is a form, and Mono's X11 forms hang when shown from pool threads.
            timer.SynchronizingObject = FrmMain.GetInstance();
            timer.Elapsed += Timer_Elapsed;
        }

        /// <summary>        
        /// 定时执行方法体 检测本地邀请消息。        
        /// </summary>        
        /// <param name="sender"></param>        
        /// <param name="e"></param>        
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Execute();
        }

        //启动定时检测
        public void Run()
        {
            // AutoReset keeps its default of true, so once enabled the timer fires every second
            // until it is disabled.
            timer.Enabled = true;
        }


        private void Execute2()
        {
            if (!CheckInviteMsg()) return;
            string userName = "";
            string piName = "";
            string projectName = "";
            string time = "";
            string json = "";
            if (!GetContent(ref userName, ref piName, ref projectName, ref time, ref json)) return;
            FrmMain.GetInstance().cw.addCSharpToJsEventHandler(
                "cstojs_ShowServerInviteTip",
                new string[] { userName, piName, projectName, time, json });
        }

        private void Execute()
        {
            try
            {
                // When nothing is pending, this tick ends before any form work.
                if (!CheckInviteMsg()) return;
                // The form is looked up by its Name. An open tip is only raised, and the tick
                // ends, so no second tip opens while one is listed in OpenForms.
                if (System.Windows.Forms.Application.OpenForms["FrmInviteTip"] != null)
                {
                    System.Windows.Forms.Form frm = (System.Windows.Forms.Form)System.Windows.Forms.Application.OpenForms["FrmInviteTip"];
                    if (frm != null)
                    {
                        // On the form's own UI thread, Invoke runs the delegate immediately.
                        frm.Invoke(new Action(() =>
                       {
                           frm.TopMost = true;
                           frm.BringToFront();
                       }));
                    }
                    return;
                }
                // Ticks run on the UI thread, so DoEvents lets the next ones in: they return here,
                // or each would open a tip of its own, left empty once the first is answered.
                if (isRunning) return;
                isRunning = true;
                try { System.Windows.Forms.Application.DoEvents(); } finally { isRunning = false; }
                FrmInviteTip frmInviteTip = new FrmInviteTip();
                frmInviteTip.PersonalDB = PersonalDB;
                // When GetWinContent returns false the form is not shown, and the next tick tries
                // again.
                if (frmInviteTip.GetWinContent())
                {
                    frmInviteTip.ShowMsg();
                    frmInviteTip.TopMost = true;
                    // ShowDialog blocks this tick until the tip closes; the modal loop still
                    // delivers later ticks, which stop at the OpenForms check above.
                    frmInviteTip.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // The error is logged and the tick ends; the next tick tries again.
                logger.Error("[FrmMain_CheckInviteMsg]_Thread Exception:", ex);
                logger.Error(ex.StackTrace);
            }
        }

        private bool GetContent(ref string userName, ref string piName, ref string projectName, ref string time, ref string json)
        {
            try
            {
                //取最早发送的消息
                string sql = string.Format(
                            "select * from ProjInviteMsgInfo where opera_status = '{0}' group by pi_id,proj_id,send_id,accept_id order by send_time limit 0,1"
                    , MsgParameter.OPERA_STATUS_NO);
                ProjInviteMsgInfo inviteMsgInfo = PersonalDB.DbConnecttion.Query<ProjInviteMsgInfo>(sql).SingleOrDefault();
                if (inviteMsgInfo == null) return false;
                ExProjItemInfo projectItemInfo = Cache.getProjItem(inviteMsgInfo.pi_id);
                if (projectItemInfo == null || projectItemInfo.ToString() == string.Empty) return false;
                piName = projectItemInfo.pi_name;
                Project_info projectInfo = Cache.getProject(inviteMsgInfo.pi_id, inviteMsgInfo.proj_id);
                if (projectInfo == null || projectInfo.ToString() == string.Empty) return false;
                projectName = projectInfo.proj_name;
                User_info userInfo = Cache.getUser(inviteMsgInfo.send_id);
                if (userInfo == null || userInfo.ToString() == string.Empty) return false;
                userName = userInfo.Name;
                DateTime send_time = DateTime.Parse(inviteMsgInfo.send_time);
                time = send_time.ToString("yyyy年MM月dd日 HH:mm:ss");
                json = JsonConvert.SerializeObject(inviteMsgInfo, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings() { ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver() });
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns at once. The server call and all local writes run on a pool task, so results
        /// reach the page only through script events. The request names the invite and the
        /// signed-in user, with operateType "agree".
        /// </summary>
        public void Agree(ProjInviteMsgInfo inviteMsgInfo)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string[,] resultParam = {
                    {"msg_id", inviteMsgInfo.msg_id},
                    {"pi_id", inviteMsgInfo.pi_id},
                    {"proj_id", inviteMsgInfo.proj_id},
                    {"type", inviteMsgInfo.type},
                    {"user_id", ConstOperation.User_Id},
                    {"send_id", inviteMsgInfo.send_id},
                    {"operateType", "agree"},
                };
                    // The reply text is parsed only for its status and datas keys below.
                    string resultMsg = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.agreeOrRefuseAddProj, resultParam);//访问URL，获得返回的消息
                    string result_status = ToolUtils.getJson(resultMsg, ConstOperation.KeyOfStatus);   //状态
                    string msgRecord = "";
                    if (result_status.Equals(ServerResultStatus.S200))
                    {
                        ShowMessage(msgRecord);
                        string returnDatas = ToolUtils.getJson(resultMsg, ConstOperation.KeyOfDatas);    //返回的值
                        msgRecord = ToolUtils.getJson(returnDatas, "msg");

                        string piInfo = ToolUtils.getJson(returnDatas, "piInfo");
                        string projInfo = ToolUtils.getJson(returnDatas, "projInfo");
                        // Marks the matching notification read before anything is written locally.
                        UpdateMsgStatus(inviteMsgInfo);
                        string operateType = ToolUtils.getJson(returnDatas, "operateType");
                        // Local inserts happen only when the server echoes operateType "agree".
                        if (operateType.Equals("agree"))
                        {
                            string addPiMbIsStatus = ToolUtils.getJson(returnDatas, "addPiMbIsStatus");
                            ProjectParameter.PersonalDB = PersonalDB;
                            // The group row is inserted only when the server reports
                            // addPiMbIsStatus "ok"; the project row is inserted either way.
                            if ("ok".Equals(addPiMbIsStatus))
                            {
                                //新增项目组
                                ProjectParameter.insertLocalProjItemOrProj(inviteMsgInfo.pi_id, "", ConstOperation.User_Id, piInfo);
                            }
                            //插入项目
                            ProjectParameter.insertLocalProjItemOrProj(inviteMsgInfo.pi_id, inviteMsgInfo.proj_id, projInfo);

                            // Member rows and the cache entry are written on a further task, so
                            // the desktop refresh that follows does not wait for them.
                            Task.Factory.StartNew(() =>
                            {

                                string projectMember = ToolUtils.getJson(returnDatas, "projectMember");
                                if (!String.IsNullOrEmpty(projectMember))
                                {
                                    List<Project_Member> list = JsonConvert.DeserializeObject<List<Project_Member>>(projectMember);
                                    project.ProjectMemberDAL.Agree(list, PersonalDB);
                                }
                                // Example: pi_id "p1" and proj_id "j2" give the key "p1_j2".
                                var key = inviteMsgInfo.pi_id + "_" + inviteMsgInfo.proj_id;
                                Cache.addCacheForFileOrMsg(Cache.PersonalOtherCacheDB, key, inviteMsgInfo.pi_id, "");
                            });
                        }
                        //刷新桌面
                        FrmMain.GetInstance().addProjItem();
                    }
                    else if (result_status.Equals(ServerResultStatus.S301))
                    {
                        // Only S301 produces an alert; any other non-200 status shows nothing and
                        // leaves the invite pending.
                        ShowMessage("网络异常,请重试");
                    }
                    // Runs only on success, so a failed or refused accept leaves the invite open
                    // and the dialog shown for another try.
                    if (result_status.Equals(ServerResultStatus.S200))
                    {
                        UpdateLocalMsgOperaStatus(inviteMsgInfo);
                        CloseDialog();
                    }
                }
                catch (Exception ex)
                {
                    // After an exception nothing is marked handled, so the invite stays pending
                    // and the dialog stays open.
                    logger.Error("[ServerInviteTip_点击同意] Exception:", ex);
                    logger.Error(ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// Sends no server request. It marks the notification read and the local row handled, then
        /// closes the page dialog, all synchronously on the caller's thread.
        /// </summary>
        public void Ignore(ProjInviteMsgInfo inviteMsgInfo)
        {
            UpdateMsgStatus(inviteMsgInfo);
            UpdateLocalMsgOperaStatus(inviteMsgInfo);
            CloseDialog();
        }

        /// <summary>
        /// Marks only the local row handled; the notification is left as it is and no close event
        /// is sent.
        /// </summary>
        public void Close(ProjInviteMsgInfo inviteMsgInfo)
        {
            UpdateLocalMsgOperaStatus(inviteMsgInfo);
        }

        /// <summary>
        /// 检测本地是否有邀请消息
        /// </summary>
        private bool CheckInviteMsg()
        {
            //检測本地是否有消息
            string sql = string.Format(
                "select * from ProjInviteMsgInfo where opera_status ='{0}'",
                 MsgParameter.OPERA_STATUS_NO);
            // Loads every pending row just to test for one; the result is true when at least one
            // exists.
            List<ProjInviteMsgInfo> myList = PersonalDB.DbConnecttion.Query<ProjInviteMsgInfo>(sql).ToList();
            if (myList != null && myList.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 本地更新
        /// </summary>
        /// <param name="inviteMsgInfo"></param>
        public void UpdateLocalMsgOperaStatus(ProjInviteMsgInfo inviteMsgInfo)
        {
            try
            {
                // Matches on all five columns, send_time included, so only rows of this exact
                // invite switch to OPERA_STATUS_YES. Rows for the same group and project with a
                // different send_time stay pending, and CheckInviteMsg keeps finding them.
                string sqlNew =
                     " update ProjInviteMsgInfo set opera_status = @opera_status where "
                    + " pi_id = @pi_id and proj_id = @proj_id and send_id = @send_id and accept_id = @accept_id and send_time = @send_time";
                int effectCount = PersonalDB.DbConnecttion.Execute(sqlNew, new
                {
                    opera_status = MsgParameter.OPERA_STATUS_YES,
                    pi_id = inviteMsgInfo.pi_id,
                    proj_id = inviteMsgInfo.proj_id,
                    send_id = inviteMsgInfo.send_id,
                    accept_id = inviteMsgInfo.accept_id,
                    send_time = inviteMsgInfo.send_time
                });
                string temp = string.Format(
                    " 参数分别为： opera_status={0} pi_id ={1} and proj_id = {2} and send_id = {3} and accept_id = {4} and send_time={5}",
                    MsgParameter.OPERA_STATUS_YES,
                    inviteMsgInfo.pi_id,
                    inviteMsgInfo.proj_id,
                    inviteMsgInfo.send_id,
                    inviteMsgInfo.accept_id,
                    inviteMsgInfo.send_time);
                // effectCount 0 means no row matched; both outcomes are logged together with the
                // parameter values.
                logger.Error(effectCount > 0 ? "[update  ProjInviteMsgInfo]成功" + temp : "[FrmInviteTip_点击同意  update  ProjInviteMsgInfo]失败" + temp);
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed, so the caller carries on and the row stays
                // pending.
                logger.Error(ex);
            }
        }

        /// <summary>
        /// 修改对应的通知消息的状态
        /// </summary>
        /// <param name="inviteMsgInfo"></param>
        public void UpdateMsgStatus(ProjInviteMsgInfo inviteMsgInfo)
        {
            try
            {
                //重新保存
                MessageInfo messageInfo = new MessageInfo();
                // Only the exact string "true" counts as success; anything else leaves the
                // notification unread.
                var flag = messageInfo.updateMsgStatus(inviteMsgInfo.pi_id, inviteMsgInfo.proj_id, inviteMsgInfo.msg_id, "upCommonOneMsg");
                if ("true".Equals(flag))
                {
                    // Marks the group's system notifications as read.
                    FrmNotify.GetInstance().Read(inviteMsgInfo.pi_id, "", MessageType.System);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        public void ShowMessage(string message)
        {
            // The message goes to the page as the only element of a string array.
            FrmMain.GetInstance().cw.addCSharpToJsEventHandler(
                "cstojs_beInvitedAlert",
                new string[] { message });
        }

        public void CloseDialog()
        {
            // The close event carries no arguments, hence the empty array.
            FrmMain.GetInstance().cw.addCSharpToJsEventHandler(
                "cstojs_beInvitedClose",
                new string[0]);
        }
    }
}
