using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorreLor.Utils
{
    /// <summary>
    /// JSON, time and process helpers. Times as long are milliseconds since 1970-01-01 UTC.
    /// </summary>
    public static class Tools
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Parses JSON text without turning date-like strings into dates; null on bad input.</summary>
        public static JToken Parse(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                {
                    return JToken.ReadFrom(reader);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// The top-level value of key: a string without quotes, an object or array as its JSON
        /// text, other values as JToken.ToString(); "" for a missing key or bad input.
        /// </summary>
        public static string getJson(string json, string key)
        {
            JObject jo = Parse(json) as JObject;
            JToken t = jo == null || key == null ? null : jo[key];
            if (t == null) return "";
            return t is JContainer ? t.ToString(Formatting.None) : t.ToString();
        }

        /// <summary>The JSON object in datas, or an empty object for bad input.</summary>
        public static JObject getJsonObj(string datas)
        {
            return Parse(datas) as JObject ?? new JObject();
        }

        public static long ConvertDataTimeToLong(DateTime time)
        {
            return (long)(time.ToUniversalTime() - Epoch).TotalMilliseconds;
        }

        public static DateTime ConvertLongToDateTime(long millis)
        {
            return Epoch.AddMilliseconds(millis).ToLocalTime();
        }

        public static string convertLongTime(long millis)
        {
            return ConvertLongToDateTime(millis).ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>A server time (milliseconds or date text) as yyyy-MM-dd HH:mm:ss; other text unchanged.</summary>
        public static string formatTime(string time)
        {
            long millis;
            DateTime dt;
            if (long.TryParse(time, out millis)) return convertLongTime(millis);
            return DateTime.TryParse(time, out dt) ? dt.ToString("yyyy-MM-dd HH:mm:ss") : time;
        }

        public static bool HasProcess(string processName)
        {
            return Process.GetProcessesByName(processName).Length > 0;
        }

        /// <summary>Sends text to the window titled windowName as WM_COPYDATA (ANSI string in lpData).</summary>
        public static void SendMessage(string text, string windowName)
        {
            IntPtr hwnd = FindWindow(null, windowName);
            if (hwnd == IntPtr.Zero) return;
            COPYDATASTRUCT cds = new COPYDATASTRUCT { dwData = IntPtr.Zero, cbData = Encoding.Default.GetBytes(text).Length + 1, lpData = text };
            SendMessage(hwnd, 0x004A, IntPtr.Zero, ref cds);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);
    }
}
