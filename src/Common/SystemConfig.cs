/*
 * Fetches the server's system settings and copies each recognised key's value into static state
 * here, in ConstOperation or in OSSTrans. initSystemConfig makes one server call and checks its
 * status. It then walks the datas array and looks each "k" up in the setters table, which holds
 * one assignment per key. Unknown keys are skipped, and a setter that throws is logged without
 * stopping the rest. The two URL helpers build partner-site addresses from the user id and token
 * already held in ConstOperation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common.store;
using TorreLor.Client.Module;
using TorreLor.Client.Util;
using TorreLor.Utils;

namespace TorreLor.Client.Common
{
    /// <summary>
    /// The server's system settings (SysConfigModel.getParameter without "k": datas = [{k, v}, …])
    /// copied into the static values the client reads.
    /// </summary>
    public static class SystemConfig
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger("TorreLor.Client.Common.SystemConfig");

        /// <summary>
        /// These four values stay empty until initSystemConfig finds their keys in the server's
        /// reply.
        /// </summary>
        public static string elangshen_login { get; private set; } = "";
        public static string elangshen_wenku { get; private set; } = "";
        public static string yxz_kr { get; private set; } = "";
        public static string CRM_UserCenterPage { get; private set; } = "";

        /// <summary>
        /// Maps each setting key to the assignment it triggers, so a new setting only needs a new
        /// entry here. A key listed twice makes the initializer throw when the type is first used.
        /// The ad list is parsed from JSON: a null result becomes an empty list, and malformed JSON
        /// throws and is caught per item in initSystemConfig.
        /// </summary>
        private static readonly Dictionary<string, Action<string>> setters = new Dictionary<string, Action<string>>
        {
            { ConstOperation.MsgMq_FailoverUrl_Key, v => ConstOperation.MsgMq_FailoverUrl = v },
            { ConstOperation.FileMq_FailoverUrl_Key, v => ConstOperation.FileMq_FailoverUrl = v },
            { ConstOperation.OnLineMq_FailoverUrl_Key, v => ConstOperation.OnLineMq_FailoverUrl = v },
            { ConstOperation.OnLine_WebsocketServerUrl_Key, v => ConstOperation.OnLine_WebsocketServerUrl = v },
            { ConstOperation.OnLine_TcpServerUrl_Key, SetOnlineServer },
            { ConstOperation.BucketName, v => OSSTrans.bucketName = v },
            { ConstOperation.OssImageKey, v => ConstOperation.OssImageUrl = v },
            { ConstOperation.OssChatMsgImageKey, v => ConstOperation.OssChatMsgImageUrl = v },
            { ConstOperation.YXZWebIndexKey, v => ConstOperation.YXZWebIndexValue = v },
            { ConstOperation.YXZOperativeServerKey, v => ConstOperation.YXZOperativeServer = v },
            { ConstOperation.Faqrobot_UrlKey, v => ConstOperation.Faqrobot_Url = v },
            { ConstOperation.GETPAYCODEKEY, v => ConstOperation.GETPAYCODEURL = v },
            { ConstOperation.PAYURLKEY, v => ConstOperation.PAYURL = v },
            { ConstOperation.PUB_PI_NUMBER_KEY, v => ConstOperation.PUB_PI_NUMBER = v },
            { ConstOperation.PUB_PROJ_NUMBER_KEY, v => ConstOperation.PUB_PROJ_NUMBER = v },
            { ConstOperation.PUB_PROJ_ID_KEY, v => ConstOperation.PUB_PROJ_ID = v },
            { ConstOperation.PC_STATIC_RESOURCE_KEY, v => ConstOperation.PC_STATIC_RESOURCE_VALUE = v },
            { ConstOperation.FILE_INDEX_SWITCH_KEY, v => ConstOperation.FILE_INDEX_SWITCH = v },
            { ConstOperation.Get_Created_Proj_Item, v => ConstOperation.Created_Proj_Item = v },
            { ConstOperation.YXZ_ADS_KEY, v => ConstOperation.AdList = JsonConvert.DeserializeObject<List<AdModel>>(v) ?? new List<AdModel>() },
            { "elangshen_login", v => elangshen_login = v },
            { "elangshen_wenku", v => elangshen_wenku = v },
            { "yxz_kr", v => yxz_kr = v },
            { "crm_usercenter", v => CRM_UserCenterPage = v },
        };

        /// <summary>Fetches all system settings from the server and applies the known keys; on failure the values stay as they are.</summary>
        public static void initSystemConfig()
        {
            // An empty parameter array, with no "k", asks the server for every setting.
            string result = ServerOperation.doingMethod("SysConfigModel", "getParameter", new string[0, 2]);
            // Any status other than S200 logs the raw reply and returns, leaving every value as it
            // was.
            if (!ServerResultStatus.S200.Equals(ToolUtils.getJson(result, ConstOperation.KeyOfStatus)))
            {
                logger.Error("[initSystemConfig] " + result);
                return;
            }
            foreach (JToken item in ToolUtils.getJsonArrayObj(ToolUtils.getJson(result, ConstOperation.KeyOfDatas)))
            {
                // An item without "k" yields null and is skipped by the next check.
                string key = (string)item["k"];
                Action<string> set;
                if (key == null || !setters.TryGetValue(key, out set)) continue;
                // Each setter runs in its own try, so one bad value, such as malformed ad JSON,
                // does not keep later keys from being applied. A missing "v" is passed as an empty
                // string.
                try
                {
                    set((string)item["v"] ?? "");
                }
                catch (Exception ex)
                {
                    // The key is logged so the failing setting can be found.
                    logger.Error("[initSystemConfig] " + key, ex);
                }
            }
        }

        /// <summary>"host:port" (or a host alone, port 80) of the online-status service.</summary>
        private static void SetOnlineServer(string value)
        {
            int colon = value.LastIndexOf(':');
            int port = 80;
            // Only a colon after the first character counts, so ":9000" is kept whole with port
            // 80. When the text after the colon is not a number, TryParse leaves port at 0.
            if (colon > 0) int.TryParse(value.Substring(colon + 1), out port);
            ConstOperation.OnLine_TcpServerUrl = colon > 0 ? value.Substring(0, colon) : value;
            ConstOperation.OnLine_TcpPort = port;
        }

        /// <summary>The sign-in part of the partner site's address for the user.</summary>
        public static string getElangShenLogin(string main_userId)
        {
            // Both values are URL-encoded so that characters such as & or = inside them cannot
            // split the query string.
            return "?user_id=" + HttpUtility.UrlEncode(main_userId) + "&token_id=" + HttpUtility.UrlEncode(ConstOperation.ParaTokenValue);
        }

        /// <summary>Opens the check-treasure page for the user; flag "1" opens it at the recharge step.</summary>
        public static void DirectCheckTreasure(string flag)
        {
            try
            {
                // The JSON is written compactly, UTF-8 encoded and Base64'd. It is then escaped,
                // because Base64 can contain '+', '/' and '='. The finished URL is handed to the
                // shell's default handler.
                JObject jo = new JObject { { "user_id", ConstOperation.User_Id }, { "token_id", ConstOperation.ParaTokenValue }, { "recharge", flag } };
                string cipher = Convert.ToBase64String(Encoding.UTF8.GetBytes(jo.ToString(Formatting.None)));
                Process.Start(ConstOperation.CheckTreasureUrl + Uri.EscapeDataString(cipher));
            }
            catch (Exception ex)
            {
                // A failure is only logged; the user sees no message.
                logger.Error("[DirectCheckTreasure]", ex);
            }
        }
    }
}
