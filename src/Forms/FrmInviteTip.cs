/*
 * Shows one pending project invitation read from the personal database, and lets the user agree,
 * ignore it, or open a history page in a browser. Load calls GetWinContent, which picks the
 * earliest unhandled invite and fills the sender, project and project group names from the cache.
 * ShowMsg then builds the coloured sentence from those fields, so it must run after GetWinContent.
 * Agree, Ignore and closing the window by other means all mark the local row as handled. Agree and
 * Ignore also update the message status through MessageInfo, on a background task for Agree and
 * directly for Ignore.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using TorreLor.Client.Common;
using TorreLor.Client.Module;
using TorreLor.Client.Module.msginfo;
using TorreLor.Client.Module.onlinebrowser;
using TorreLor.Client.Module.project;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using TorreLor.Client.model.msginfo;
using TorreLor.Client.model.project;
using TorreLor.Model;
using TorreLor.Dapper;

namespace TorreLor.Client.Forms
{
    public partial class FrmInviteTip : FrmBaseFormEx
    {
        /// <summary>
        /// The logger is named after the declaring type's full name, found through reflection.
        /// </summary>
        private static readonly TorreLor.Utils.ILogger logger = TorreLor.Utils.LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// - -消息
        /// </summary>

        public ProjInviteMsgInfo inviteMsgInfo;
        /// <summary>
        /// 当次是否已经关闭弹窗
        /// </summary>
        bool isClosing = false;
        /// <summary>
        /// 发送者账户名
        /// </summary>
        private String userName = "";
        /// <summary>
        /// 项目组名称
        /// </summary>
        private String piName = "";
        /// <summary>
        /// 项目名称
        /// </summary>
        private String projectName = "";

        public FrmInviteTip()
        {
            // Builds the controls and wires the Load and FormClosing handlers; the displayed
            // content is filled in later by Load.
            InitializeComponent();
        }

        /// <summary>
        /// 个人库
        /// </summary>
        public DbBase PersonalDB
        {
            // Must be assigned before the form loads: the query in GetWinContent, the local update
            // and the agree path all use its connection.
            get;
            set;
        }

        /// <summary>
        /// 获取消息内容
        /// </summary>
        public bool GetWinContent()
        {
            try
            {
                // Grouping by project group, project, sender and receiver, ordered by send_time
                // with limit 0,1, yields at most one row: the oldest pending invite.
                var sql = string.Format("select * from ProjInviteMsgInfo where opera_status = '{0}' group by pi_id,proj_id,send_id,accept_id order by send_time limit 0,1", MsgParameter.OPERA_STATUS_NO);
                // SingleOrDefault gives null when nothing is pending, and the name lookups below
                // are then skipped.
                inviteMsgInfo = PersonalDB.DbConnecttion.Query<ProjInviteMsgInfo>(sql).SingleOrDefault();
                if (inviteMsgInfo != null)
                {
                    ExProjItemInfo exProjitemInfo = Common.Cache.getProjItem(inviteMsgInfo.pi_id);
                    // Each failed cache lookup returns false at once, so fields set before it keep
                    // their values and BtnJump keeps its visibility.
                    if (exProjitemInfo == null || exProjitemInfo.ToString() == string.Empty) return false;
                    piName = exProjitemInfo.pi_name;
                    Project_info pi = Common.Cache.getProject(inviteMsgInfo.pi_id, inviteMsgInfo.proj_id);
                    if (pi == null || pi.ToString() == string.Empty) return false;
                    projectName = pi.proj_name;
                    User_info info = Common.Cache.getUser(inviteMsgInfo.send_id);
                    if (info == null || info.ToString() == string.Empty) return false;
                    userName = info.Name;
                    // A send_time that cannot be parsed throws; the catch below logs it and
                    // returns false.
                    DateTime dt = DateTime.Parse(inviteMsgInfo.send_time);
                    LblSendTime.Text = dt.ToString("yyyy年MM月dd日 HH:mm:ss");
                    LblNotice2.Text = "所属项目组：" + piName;
                    StaffInfo staffInfo = Cache.getStaffInfoByUserId(inviteMsgInfo.send_id);
                    // The history button is shown only when the sender has no staff record in the
                    // cache.
                    if (staffInfo != null)
                    {
                        BtnJump.Visible = false;
                    }
                    else
                    {
                        BtnJump.Visible = true;
                    }
                }

                // Also reached when no invite is pending, so true does not mean inviteMsgInfo is
                // set.
                return true;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// 显示消息
        /// </summary>
        public void ShowMsg()
        {
            // Setting Text replaces any earlier content, so calling ShowMsg again does not
            // duplicate the sentence.
            rtbMsg.Text = userName;
            rtbMsg.Select(0, userName.Length);
            rtbMsg.SelectionColor = Color.FromArgb(254, 147, 33);
            string showLbl = "邀请您加入";
            rtbMsg.AppendText(showLbl);
            // Each segment is coloured by selecting back from the end by its length. For a
            // two-character userName the text is 7 long after this append, so characters 2 to 6
            // are selected.
            rtbMsg.Select(rtbMsg.TextLength - showLbl.Length, showLbl.Length);
            rtbMsg.SelectionColor = Color.FromArgb(51, 51, 51);

            // The line break and opening quote are appended without a colour of their own.
            rtbMsg.AppendText("\n\"");
            rtbMsg.AppendText(projectName);
            rtbMsg.Select(rtbMsg.TextLength - projectName.Length, projectName.Length);
            rtbMsg.SelectionColor = Color.FromArgb(8, 160, 241);

            string msgLbl = "\"项目";
            rtbMsg.AppendText(msgLbl);
            rtbMsg.Select(rtbMsg.TextLength - msgLbl.Length, msgLbl.Length);
            rtbMsg.SelectionColor = Color.FromArgb(51, 51, 51);
        }


        /// <summary>
        /// 同意加入
        /// 2018/07/14 修改加入项目组同时同步项目组成员 
        /// </summary>
        private void BtnAgree_Click(object sender, EventArgs e)
        {
            try
            {
                String[,] _params ={
                {"msg_id" , inviteMsgInfo.msg_id},
                {"pi_id" , inviteMsgInfo.pi_id},
                {"proj_id" , inviteMsgInfo.proj_id},
                {"type" , inviteMsgInfo.type},
                {"user_id" , ConstOperation.User_Id},
                {"send_id" , inviteMsgInfo.send_id},
                {"operateType" , "agree"}
                };
                // The reply is JSON; its status decides the branches below.
                String result = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.agreeOrRefuseAddProj, _params);
                var status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                string msg = "";
                // Only status 200 stores anything locally. Status 301 shows a retry alert. Any
                // other status shows nothing. Only on 200 is the message marked handled below and
                // the window closed, so a failed agree can be tried again.
                if (status.Equals(ServerResultStatus.S200))
                {
                    var returnDatas = ToolUtils.getJson(result, ConstOperation.KeyOfDatas);
                    msg = ToolUtils.getJson(returnDatas, "msg");
                    var piInfo = ToolUtils.getJson(returnDatas, "piInfo");
                    var projInfo = ToolUtils.getJson(returnDatas, "projInfo");

                    //提示信息
                    FrmMain.GetInstance().Invoke(new MethodInvoker(() =>
                    {
                        // Shown through the main window's Invoke, so the alert runs on that
                        // window's UI thread.
                        ExAlert.GetInstance().ShowAlert(msg, this);
                    }));

                    string operateType = ToolUtils.getJson(returnDatas, "operateType");
                    if (operateType.Equals("agree"))
                    {
                        //插入数据库本地库一份
                        string addPiMbIsStatus = ToolUtils.getJson(returnDatas, "addPiMbIsStatus");
                        // The insert helpers below read the database from this static property, so
                        // it is assigned before them.
                        ProjectParameter.PersonalDB = PersonalDB;
                        if ("ok".Equals(addPiMbIsStatus))
                        {
                            // The project group record is stored only when the reply reports "ok"
                            // for adding the member; the project record below is stored in every
                            // agree reply.
                            ProjectParameter.insertLocalProjItemOrProj(inviteMsgInfo.pi_id, "", ConstOperation.User_Id, piInfo);
                        }
                        ProjectParameter.insertLocalProjItemOrProj(inviteMsgInfo.pi_id, inviteMsgInfo.proj_id, projInfo, null);
                        // Member sync, the message status update and the cache entry run off the
                        // UI thread and may finish after the window has closed.
                        Task.Factory.StartNew(() =>
                        {
                            //同步插入项目组成员信息
                            var projectMemberJson = ToolUtils.getJson(returnDatas, "projectMember");
                            if (!string.IsNullOrEmpty(projectMemberJson))
                            {
                                List<Project_Member> listPM = JsonConvert.DeserializeObject<List<Project_Member>>(projectMemberJson);
                                Module.project.ProjectMemberDAL.Agree(listPM, PersonalDB);
                            }
                            //更新消息状态；由待处理修改为已读
                            UpdateMsgStatus();
                            // The cache key joins group and project ids with an underscore, for
                            // example pi_id "7" and proj_id "12" give "7_12".
                            string key = inviteMsgInfo.pi_id + "_" + inviteMsgInfo.proj_id;
                            Common.Cache.addCacheForFileOrMsg(Common.Cache.PersonalOtherCacheDB, key, inviteMsgInfo.pi_id, "");
                        });

                    }

                    //加载项目树
                    FrmMain mainWin = FrmMain.GetInstance();
                    // Reloads the project tree in the main window so the newly joined project
                    // appears.
                    mainWin.addProjItem();
                }
                else if (status.Equals(ServerResultStatus.S301))
                {
                    FrmMain.GetInstance().Invoke(new MethodInvoker(() =>
                    {

                        ExAlert.GetInstance().ShowAlert("网络异常,请重试", this);

                    }));
                }

                if (!status.Equals(ServerResultStatus.S200)) return;
                //设置该消息已处理
                UpdateLocalMsgOperaStatus();
                // inviteMsgInfo is kept: the task above still reads it once the window has closed.

                isClosing = true;
                Close();//关闭窗口
                // Blocks the handler's thread for two seconds after Close returns.
                Thread.Sleep(2000);

            }
            catch (Exception ex)
            {
                logger.Error("[FrmInviteTip_点击同意] Exception:", ex);
                logger.Error(ex.StackTrace);
            }
        }

        public void UpdateMsgStatus()
        {
            try
            {
                string resultStr = "";
                MessageInfo mi = new MessageInfo();
                // Updates one message, identified by group, project and message id, with the
                // "upCommonOneMsg" operation.
                resultStr = mi.updateMsgStatus(inviteMsgInfo.pi_id, inviteMsgInfo.proj_id, inviteMsgInfo.msg_id, "upCommonOneMsg");
                if ("true".Equals(resultStr))
                {
                    // The notification window marks the project group's system messages read only
                    // when the update returned the string "true".
                    FrmNotify.GetInstance().Read(inviteMsgInfo.pi_id, "", MessageType.System);
                }
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so callers go on to the local update either
                // way.
                logger.Error(e);
            }
        }

        private void BtnIgnore_Click(object sender, EventArgs e)
        {
            //同步回调更新消息状态
            UpdateMsgStatus();

            //设置该消息已处理
            UpdateLocalMsgOperaStatus();
            // Done after both updates, which still read the real invite; later reads of
            // inviteMsgInfo see an empty object.
            this.inviteMsgInfo = new ProjInviteMsgInfo();
            // Set before Close so the FormClosing handler does not run the local update a second
            // time.
            isClosing = true;
            Close();//关闭窗口
            Thread.Sleep(2000);
        }

        /// <summary>
        /// 更新本地消息表操作状态 已操作
        /// </summary>
        public void UpdateLocalMsgOperaStatus()
        {
            try
            {
                // All five key columns, send_time included, must match. Duplicate invites with
                // another send_time stay pending and are picked by the next query.
                var sql = " update ProjInviteMsgInfo set opera_status = @opera_status where  pi_id = @pi_id and proj_id = @proj_id and send_id = @send_id and accept_id = @accept_id and send_time = @send_time";
                var i = PersonalDB.DbConnecttion.Execute(sql, new
                {
                    opera_status = Convert.ToString(MsgParameter.OPERA_STATUS_YES),
                    pi_id = inviteMsgInfo.pi_id,
                    proj_id = inviteMsgInfo.proj_id,
                    send_id = inviteMsgInfo.send_id,
                    accept_id = inviteMsgInfo.accept_id,
                    send_time = inviteMsgInfo.send_time
                });
                var logStr = string.Format(" 参数分别为： opera_status={0} pi_id ={1} and proj_id = {2} and send_id = {3} and accept_id = {4} and send_time={5}", MsgParameter.OPERA_STATUS_YES, inviteMsgInfo.pi_id, inviteMsgInfo.proj_id, inviteMsgInfo.send_id, inviteMsgInfo.accept_id, inviteMsgInfo.send_time);
                // Both outcomes are logged at error level; i counts the rows updated.
                logger.Error(i > 0 ? "[update  ProjInviteMsgInfo]成功" + logStr : "[FrmInviteTip_点击同意  update  ProjInviteMsgInfo]失败" + logStr);
            }
            catch (Exception ex)
            {
                // When inviteMsgInfo is null, for example when nothing was pending, the property
                // reads throw and land here.
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Does not call the base method, so the older Closing event is not raised; FormClosing
        /// still fires and does the local update.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
        }

        private void FrmInviteTip2_Load(object sender, EventArgs e)
        {
            // The bool result is ignored, so the window opens even when the lookup failed.
            GetWinContent();
        }

        private void FrmInviteTip_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.isClosing == true)
            {

            }
            else
            {
                // Closing without Agree or Ignore still marks the local row handled, but sends no
                // status update.
                UpdateLocalMsgOperaStatus();
            }
        }

        private void BtnJump_Click(object sender, EventArgs e)
        {
            try
            {
                User_info userInfo = Common.Cache.getUser(ConstOperation.User_Id);
                string myName = userInfo.Name;
                // The query values are joined as given, without URL encoding.
                StringBuilder urlPath = new StringBuilder("/web/communrecord?");
                urlPath.Append("login_type=pcclient");
                urlPath = urlPath.Append("&invite_user_id=" + inviteMsgInfo.send_id);
                urlPath = urlPath.Append("&invite_user=" + userName);
                urlPath = urlPath.Append("&login_user=" + ConstOperation.User_Id);
                urlPath = urlPath.Append("&login_username=" + myName);
                urlPath = urlPath.Append("&token_id=" + ConstOperation.ParaTokenValue);
                // The relative path is appended to the configured web base address before it is
                // opened in a browser.
                string helpUrl = ConstOperation.YXZWebIndexValue + urlPath;
                OnlineBrowser ob = new OnlineBrowser();
                ob.StartBroswerOne(helpUrl);
            }
            catch (Exception ex)
            {
                // Any failure here, such as a missing cached user, is logged with this message.
                logger.Error("系统没有指定默认浏览器" + ex);
            }
        }
    }
}
