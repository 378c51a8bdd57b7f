/*
 * Invites one account, given as an email address or phone number, to a project and produces a
 * message for the user. Query is the entry point: it looks the account up on the server as an
 * email address. If the user exists (S200), Invite sends a project invitation; if not (S201), an
 * email or SMS invite is sent, depending on the account's format. Each path stores its result in
 * the message field, which starts as the generic failure text and is what Query returns.
 * Exceptions are logged and leave message unchanged. GetMessage turns the server's status and
 * extend codes into text, and GetTypeMessage supplies the action word.
 */
using TorreLor.Utils;
using TorreLor.Client.Common;
using TorreLor.Model;
using Newtonsoft.Json;
using TorreLor.Client.Util;
using TorreLor.Client.model.projectitem;
using TorreLor.Client.model.project;

namespace TorreLor.Client.Module.project
{
    public class ProjectMulitInvite
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(System
            .Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

        private string pi_id = string.Empty;
        private string proj_id = string.Empty;
        private string user_id = string.Empty;
        private string account = string.Empty;
        /// <summary>
        /// Returned unchanged whenever no branch overwrites it, for example after an exception or
        /// an unhandled lookup status.
        /// </summary>
        private string message = "邀请失败，请重试";

        /// <summary>
        /// Only stores the values. user_id is used only by the SMS invite.
        /// </summary>
        public ProjectMulitInvite(string pi_id, string proj_id, string user_id, string account)
        {
            this.pi_id = pi_id;
            this.proj_id = proj_id;
            this.user_id = user_id;
            this.account = account;
        }

        public string Query()
        {
            try
            {
                string[,] conditions = { { "email", account } };
                // The account is sent as the email condition even when it is a phone number.
                string datas = ServerOperation.doingMethod("UserModel", "getUserInfoByEmail", conditions);
                string msStatus = ToolUtils.getJson(datas, ConstOperation.KeyOfStatus);
                if (ServerResultStatus.S200.Equals(msStatus))
                {
                    // The whole reply, not only its datas part, is deserialized into User_info.
                    User_info user = JsonConvert.DeserializeObject<User_info>(datas);
                    Invite(user.User_id);
                }
                else if (msStatus.Equals(ServerResultStatus.S201))
                {
                    // Phone is checked before email, so an account matching both patterns gets an
                    // SMS.
                    if (RegexHelper.IsPhone(account))
                    {
                        SendPhone();
                    }
                    else if (RegexHelper.IsEmail(account))
                    {
                        SendEmail();
                    }
                    else
                    {
                        message = "请输入正确的邮箱或者手机号";
                    }
                }
                else if (msStatus.Equals(ServerResultStatus.S301))
                {
                    // Any lookup status other than S200, S201 and S301 keeps the default message.
                    message = "网络异常,请重试";
                }
            }
            catch (System.Exception e)
            {
                logger.Error(e);
            }

            return message;
        }

        /// <summary>
        /// Public, so it can also be called directly with a known user id. The invite text is built
        /// from the current user's cached name and the cached project name.
        /// </summary>
        public void Invite(string inviteId)
        {
            try
            {
                FrmMain frm = FrmMain.GetInstance();
                User_info UserInfo = Cache.getUser(frm.main_userId);
                var ProjectInfo = Cache.getProject(pi_id, proj_id);
                string content = UserInfo.Name + "邀请你加入" + ProjectInfo.proj_name + "项目";

                string is_server = "false";
                // is_server is "true" when the invitee has a staff record in the cache.
                StaffInfo st = Cache.getStaffInfoByUserId(inviteId);
                if (st != null)
                {
                    is_server = "true";
                }

                // The invitation is sent with status INVITE, type "inv_jion" and is_pub "0", and
                // opera_id repeats proj_id.
                string[,] conditions = { 
                    {"is_server", is_server},
                    {"pi_id",pi_id},
                    {"proj_id",proj_id},
                    {"user_id",inviteId},
                    {"status",ProjItemParameters.INVITE},
                    {"content",content},
                    {"send_id",frm.main_userId},
                    {"type","inv_jion"},
                    {"is_pub","0"},
                    {"file_name",""},
                    {"opera_id",proj_id}
                };
                string datas = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.projInvMember, conditions);
                string status = ToolUtils.getJson(datas, ConstOperation.KeyOfStatus);

                // Uses type 0, so success reads as the plain invite text followed by the success
                // word.
                message = GetMessage(datas);
            }
            catch (System.Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// 邮件邀请
        /// </summary>
        private void SendEmail()
        {
            try
            {
                // The email invite sends only the project ids and the account as the email.
                string[,] Params = new string[3, 2] { { "pi_id", pi_id }, { "proj_id", proj_id }, { "email", account } };
                string datas = ServerOperation.doingMethod(ProjectParameter.ProjectModel, ProjectParameter.sendEmail, Params);
                string modStatus = ToolUtils.getJson(datas, ConstOperation.KeyOfStatus);

                message = GetMessage(datas, 1);
            }
            catch (System.Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// 手机邀请
        /// </summary>
        private void SendPhone()
        {
            try
            {
                // The SMS request also carries the user_id given to the constructor, with the
                // account as the phone.
                string[,] Params = new string[4, 2] {{"pi_id", pi_id}, {"proj_id", proj_id},
                    {"user_id", user_id}, {"phone", account}};
                string datas = ServerOperation.doingMethod(ProjectParameter.ProjectModel, "sendSMSForProj", Params);
                string modStatus = ToolUtils.getJson(datas, ConstOperation.KeyOfStatus);

               message = GetMessage(datas, 2);
            }
            catch (System.Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Maps the reply to text. With type 1 and status S200, it returns the email-sent text
        /// followed by the success word. Any status other than S200, S201, S202 or S301 returns "",
        /// which replaces the default message.
        /// </summary>
        private string GetMessage(string datas, int type = 0)
        {
            string value = string.Empty;
            string typeMsg = GetTypeMessage(type);
            string modStatus = ToolUtils.getJson(datas, ConstOperation.KeyOfStatus);
            if (modStatus.Equals(ServerResultStatus.S200))
            {
                value = string.Format("{0}成功", typeMsg);
            }
            else if (modStatus.Equals(ServerResultStatus.S201))
            {
                string extend = ToolUtils.getJson(datas, ConstOperation.KeyOfExtend);
                // An existing member and an already-invited one produce the same text.
                if (extend.Equals(ProjectParameter.EXISTINPR) || extend.Equals(ProjectParameter.HASINVITE))
                {
                    //项目中已存在或已经发送过邀请的成员
                    value = "该成员已在项目中";
                }
                else if (extend.Equals(ProjectParameter.MEMBERFULL))
                {
                    value = "项目组成员已满,请扩容";
                }
                else if (extend.Equals(ProjectParameter.PRNOTEXIST))
                {
                    value = "项目不存在或已被删除";
                }
                else
                {
                    // Any other extend value gives the retry text for the action, which starts
                    // with a space.
                    value = string.Format(" 发送{0}失败,请重试", typeMsg);
                }
            }
            else if (modStatus.Equals(ServerResultStatus.S202))
            {
                value = string.Format("{0}失败,请重试", typeMsg);
            }
            else if (modStatus.Equals(ServerResultStatus.S301))
            {
                value = "网络异常,请重试";
            }

            return value;
        }

        /// <summary>
        /// 1 selects the email action, 2 the phone action, and any other value, including the
        /// default 0, the plain invite action.
        /// </summary>
        private string GetTypeMessage(int type)
        {
            string typeMsg = "";
            switch (type)
            {
                case 1:
                    typeMsg = "发送邮件";
                    break;
                case 2:
                    typeMsg = "发送手机";
                    break;
                default:
                    typeMsg = "邀请";
                    break;
            }

            return typeMsg;
        }
    }
}
