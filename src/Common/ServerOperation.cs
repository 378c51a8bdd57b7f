using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Forms;
using TorreLor.Client.Util;
using TorreLor.Utils;

namespace TorreLor.Client.Common
{
    /// <summary>
    /// Calls of the server's modules: {torrelor_name, torrelor_method, login_type, params…} as
    /// JSON, encoded with ParamEncrypt and posted to /entrance with the session token.
    /// </summary>
    public static class ServerOperation
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger("TorreLor.Client.Common.ServerOperation");

        /// <summary>How often the page reported a lost session.</summary>
        public static int OutOfSessionTimes { get; set; }

        /// <summary>
        /// Calls method of model with the {name, value} rows of param (a string[,], may be null or
        /// empty) and returns the reply body as it is. Never throws: when the server cannot be
        /// reached it returns {"status":"301","message":…}.
        /// </summary>
        public static string doingMethod(string model, string method, object param)
        {
            JObject json = new JObject();
            json[ConstOperation.ParaModelName] = model;
            json[ConstOperation.ParaModelMethod] = method;
            json[ConstOperation.loginType] = ConstOperation.loginTypeValue;
            string[,] para = param as string[,];
            for (int i = 0; para != null && i < para.GetLength(0); i++)
            {
                if (para[i, 0] != null) json[para[i, 0]] = para[i, 1] ?? "";
            }
            try
            {
                string body = ToolUtils.ParamEncrypt(json.ToString(Formatting.None));
                string result = new Request().submitRequest(ConstOperation.getUrl(), Request.POST, body, Request.DefaultTimeout, ConstOperation.ParaTokenValue);
                DateTime? server = Request.ServerNow;
                if (server != null) ConstOperation.ServerDateTime = server.Value.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
                return result ?? "";
            }
            catch (Exception ex)
            {
                logger.Error("[doingMethod] " + model + "." + method, ex);
                JObject error = new JObject();
                error[ConstOperation.KeyOfStatus] = ServerResultStatus.S301;
                error[ConstOperation.KeyOfMsg] = "网络异常，请重试";
                return error.ToString(Formatting.None);
            }
        }

        /// <summary>The session is gone: asks the user to sign in again (FrmToLogin_tip, which restarts the client).</summary>
        public static void watchSessionIsOut()
        {
            FrmMain main = FrmMain.GetInstance();
            main.BeginInvoke(new Action(() =>
            {
                FrmToLogin_tip tip = new FrmToLogin_tip();
                tip.TopMost = true;
                tip.StartPosition = FormStartPosition.CenterScreen;
                tip.ShowDialog(main);
            }));
        }

        /// <summary>Keeps the page's activity-tip switch ("0"/"1") as isShowActivityTip in the user's settings.</summary>
        public static void SetIsShowActivityTip(string result)
        {
            string path = ToolUtils.getLoginConfigPath(ConstOperation.User_Id);
            JObject jo = ToolUtils.getJsonObj(SysConfig.ReadValue(path, "System", "Config"));
            jo["isShowActivityTip"] = result;
            SysConfig.WriteValue(path, jo.ToString(Formatting.None), "System", "Config");
        }
    }
}
