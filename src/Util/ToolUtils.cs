using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Forms;
using TorreLor.Utils;

namespace TorreLor.Client.Util
{
    /// <summary>
    /// The client's shared helpers: server replies (JSON), settings files, the server address and
    /// clock, and small file, text and process helpers.
    /// </summary>
    public static class ToolUtils
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger("TorreLor.Client.Util.ToolUtils");
        private static readonly Random random = new Random();
        private static readonly string[] officeExts = { "doc", "docx", "docm", "dot", "dotx", "xls", "xlsx", "xlsm", "xlt", "xltx", "ppt", "pptx", "pptm", "pps", "ppsx", "wps", "et", "dps", "rtf" };

        #region JSON
        /// <summary>The top-level value of key as text ("" when missing or on bad input); see Tools.getJson.</summary>
        public static string getJson(this string json, string key)
        {
            return Tools.getJson(json, key);
        }

        /// <summary>The JSON object in conf, or an empty object for empty or bad input.</summary>
        public static JObject getJsonObj(string conf)
        {
            return Tools.getJsonObj(conf);
        }

        /// <summary>The JSON array in result, or an empty array for empty or bad input.</summary>
        public static JArray getJsonArrayObj(string result)
        {
            return Tools.Parse(result) as JArray ?? new JArray();
        }

        /// <summary>The object's properties as rows of {name, value}; strings unquoted, other values as compact JSON.</summary>
        public static string[,] JsonToArray(JObject jsonObj)
        {
            string[,] arr = new string[jsonObj.Count, 2];
            int i = 0;
            foreach (JProperty p in jsonObj.Properties())
            {
                arr[i, 0] = p.Name;
                arr[i++, 1] = p.Value.Type == JTokenType.String ? (string)p.Value
                    : p.Value.Type == JTokenType.Null ? "" : p.Value.ToString(Formatting.None);
            }
            return arr;
        }

        /// <summary>"k1=v1&amp;k2=v2" (URL-encoded values) as a JSON object of strings.</summary>
        public static JObject parseArgsToJson(string args)
        {
            JObject jo = new JObject();
            foreach (string pair in (args ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = HttpUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                jo[key] = eq < 0 ? "" : HttpUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return jo;
        }
        #endregion

        #region Server
        /// <summary>The server's "host:port": the setting serverip of config\sys.ini, else ConstOperation.ServerIp.</summary>
        public static string getServerIp()
        {
            try
            {
                string ip = getJson(SysConfig.GetConifg(Global.getPath(ConstOperation.config) + "\\" + ConstOperation.sysconfig), "serverip");
                if (ip.Length > 0) return ip;
            }
            catch (Exception ex)
            {
                logger.Error("[getServerIp]", ex);
            }
            return ConstOperation.ServerIp;
        }

        /// <summary>Points the server list (used by the start-up connection checks) at the configured server.</summary>
        public static void initServerList()
        {
            ConstOperation.ServerList = new[] { getServerIp() };
        }

        /// <summary>A request body as the server reads it (see ParameterEncrypt).</summary>
        public static string ParamEncrypt(string json)
        {
            return ParameterEncrypt.Encrypt(json);
        }

        /// <summary>Compressed data of the server: Base64 of GZip-compressed UTF-8 text.</summary>
        public static string UnZip(string datasjson)
        {
            using (GZipStream gz = new GZipStream(new MemoryStream(Convert.FromBase64String(datasjson)), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(gz, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Whether the local clock is within the given minutes of the server's clock (object
        /// storage refuses requests outside 15 minutes). The server's clock is read from the Date
        /// header of its replies; unknown server time fails the check.
        /// </summary>
        public static bool TimeAllow(int minutes)
        {
            try
            {
                new Request().submitRequest("http://" + getServerIp() + "/", "GET", null, 5000, ConstOperation.ParaTokenValue);
            }
            catch (Exception)
            {
                // An HTTP error reply still carries the server's clock; without any reply the last one is used.
            }
            DateTime? server = Request.ServerNow;
            if (server == null) return false;
            ConstOperation.ServerDateTime = server.Value.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
            return Math.Abs((DateTime.UtcNow - server.Value).TotalMinutes) <= minutes;
        }

        /// <summary>A server time text as local time.</summary>
        public static DateTime ToLocalDateTime(string serverDateTime)
        {
            return DateTime.Parse(serverDateTime, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal);
        }

        /// <summary>Asks the server for a newer version and offers it: must-update window, silent updater, or the update tip.</summary>
        public static void checkupdate(FrmMain main)
        {
            Task.Factory.StartNew(() =>
            {
                string result = ServerOperation.doingMethod("UpdateModel", "getUpdateInfoByVersion", new[,] { { "sys_version", ConstOperation.LocalVersion } });
                if (!ServerResultStatus.S200.Equals(getJson(result, ConstOperation.KeyOfStatus))) return;
                string datas = getJson(result, ConstOperation.KeyOfDatas);
                string version = getJson(datas, "sys_version");
                if (version.Length == 0 || version.Equals(ConstOperation.LocalVersion)) return;
                Global.setSysVersion(version);
                string must = getJson(datas, "must_update");
                main.BeginInvoke(new Action(() =>
                {
                    if (ConstOperation.MUSTUPDATE.Equals(must)) FrmMustUpdateWar.GetInstance_Trans().Show(main);
                    else if (ConstOperation.HIDEMUSTUPDATE.Equals(must)) executeCmd(Global.getPath("updatedms.exe"));
                    else FrmUpdate.ShowForm();
                }));
            });
        }
        #endregion

        #region Per-user settings
        /// <summary>The user's settings file: config\userInfos\&lt;user&gt;\user.ini (JSON in [System] Config).</summary>
        public static string getLoginConfigPath(string user_Id)
        {
            return Global.getPath(ConstOperation.config) + "\\userInfos\\" + user_Id + "\\" + ConstOperation.userconfig;
        }

        private static void setLoginConfig(string userId, string key, string value)
        {
            string path = getLoginConfigPath(userId);
            JObject jo = getJsonObj(SysConfig.ReadValue(path, "System", "Config"));
            if (value == null) jo.Remove(key); else jo[key] = value;
            SysConfig.WriteValue(path, jo.ToString(Formatting.None), "System", "Config");
        }

        /// <summary>Saves the window size and place ([System] WinInfo of the user's settings).</summary>
        public static void saveWinInfo(int width, int height, int top, int left, string main_userId)
        {
            JObject jo = new JObject { { "winwidth", width }, { "winheight", height }, { "wintop", top }, { "winleft", left } };
            SysConfig.WriteValue(getLoginConfigPath(main_userId), jo.ToString(Formatting.None), "System", "WinInfo");
        }

        /// <summary>The saved window size and place as JSON, "" when none was saved.</summary>
        public static string getWinInfo(string main_userId)
        {
            return SysConfig.ReadValue(getLoginConfigPath(main_userId), "System", "WinInfo");
        }

        /// <summary>Turns off automatic sign-in for the user (setting autologin = "false").</summary>
        public static void changeAutoLogin(string main_userId)
        {
            setLoginConfig(main_userId, "autologin", "false");
        }

        /// <summary>Forgets the session: the token in memory and any token saved in the user's settings.</summary>
        public static void clearSessionInfo(string main_userId)
        {
            ConstOperation.ParaTokenValue = "";
            setLoginConfig(main_userId, "token", null);
        }
        #endregion

        #region Process
        /// <summary>True when the page's browser was disposed (for example after its process died) and must be loaded again.</summary>
        public static bool canReloadChrome()
        {
            return ConstOperation.cwb != null && ConstOperation.cwb.IsDisposed;
        }

        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr process, IntPtr min, IntPtr max);

        /// <summary>Collects garbage and, on Windows, trims the working set.</summary>
        public static void ClearMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, (IntPtr)(-1), (IntPtr)(-1));
        }

        public static void ExitSystem()
        {
            Application.Exit();
            Environment.Exit(0);
        }

        /// <summary>Opens a program or file (a quoted path is allowed) with the shell.</summary>
        public static void executeCmd(string path)
        {
            Process.Start(new ProcessStartInfo(path.Trim().Trim('"')) { UseShellExecute = true });
        }

        /// <summary>The message notification sound.</summary>
        public static void play()
        {
            try
            {
                System.Media.SystemSounds.Asterisk.Play();
            }
            catch (Exception ex)
            {
                logger.Error("[play]", ex);
            }
        }
        #endregion

        #region Files and text
        public static bool existPath(this string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }

        /// <summary>Whether the extension (with or without the dot) is one an office program opens and locks.</summary>
        public static bool isOfficeFile(string ext)
        {
            return Array.IndexOf(officeExts, (ext ?? "").TrimStart('.').ToLower()) >= 0;
        }

        /// <summary>Whether the path is longer than Windows allows (259 characters).</summary>
        public static bool IsPathTooLong(string filename)
        {
            return filename != null && filename.Length > 259;
        }

        /// <summary>Free bytes on the disk of the given drive or path.</summary>
        public static double getFreeSpace(string diskName)
        {
            return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(diskName))).AvailableFreeSpace;
        }

        /// <summary>Lower-case hex MD5 of the UTF-8 text.</summary>
        public static string MD5Encode(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>The file's bytes as Base64.</summary>
        public static string ImageBase64String(string path)
        {
            return Convert.ToBase64String(File.ReadAllBytes(path));
        }

        /// <summary>The plain text of message HTML.</summary>
        public static string GetHtmlContent(string content)
        {
            return HtmlUtil.removeHTML(content);
        }

        /// <summary>Bytes as "512 B", "1.5 KB", "2.25 MB" …</summary>
        public static string formatSize(long size)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double value = size;
            int i = 0;
            while (Math.Abs(value) >= 1024 && i < units.Length - 1)
            {
                value /= 1024;
                i++;
            }
            return (i == 0 ? value.ToString("0") : value.ToString("0.##")) + " " + units[i];
        }

        /// <summary>Sex "2" is a woman.</summary>
        public static bool IsWoman(string sex)
        {
            return "2".Equals(sex);
        }
        #endregion

        #region Ids and time
        /// <summary>A new unique id (32 hex digits).</summary>
        public static string getRandomId()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>Random letters and digits of the given length.</summary>
        public static string getRandomString(int length)
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            StringBuilder sb = new StringBuilder(length);
            lock (random)
            {
                for (int i = 0; i < length; i++) sb.Append(chars[random.Next(chars.Length)]);
            }
            return sb.ToString();
        }

        /// <summary>A random delay in milliseconds between minSeconds and maxSeconds.</summary>
        public static int GetSleepTime(int minSeconds, int maxSeconds)
        {
            lock (random)
            {
                return random.Next(minSeconds * 1000, maxSeconds * 1000 + 1);
            }
        }

        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public static long getCurrentTimeMillis()
        {
            return Tools.ConvertDataTimeToLong(DateTime.UtcNow);
        }

        /// <summary>The local time in milliseconds, for measuring durations.</summary>
        public static long getTime()
        {
            return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
        }
        #endregion
    }
}
