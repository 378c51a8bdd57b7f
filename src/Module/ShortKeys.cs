/*
 * Stores which key combination sends a message and which inserts a line break, in shortkey.ini
 * under section [shortkey] with the keys "enter" and "ctrlenter". GetShortKeyConfig writes the
 * defaults enter=send and ctrlenter=br when the file is missing, then reads both values back as a
 * JSON object. SaveShortKeyConfig writes the caller's values.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using Alphaleonis.Win32.Filesystem;
using TorreLor.Client.Common;

namespace TorreLor.Client.Module
{
    [Description("快捷键")]
    public class ShortKeys
    {
        private static string filePath = Global.getPath("shortkey.ini");

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool GetPrivateProfileString(string lpApplicationName,
            string lpKeyName, string lpDefault, StringBuilder lpReturnedString,
            int nSize, string lpFileName);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool WritePrivateProfileString(string lpApplicationName,
            string lpKeyName, string lpString, string lpFileName);


        public ShortKeys()
        {
           
        }

        public string GetShortKeyConfig()
        {
            string send = "";//发送
            string br = "";//换行
            string result = "";

            if (!File.Exists(filePath))
            {
                // Argument order is value, section, key, so "send" becomes the value of key
                // "enter". The values are written only when the file is absent, so saved settings
                // are never overwritten here.
                WriteValue(filePath, "send", "shortkey", "enter");
                WriteValue(filePath, "br", "shortkey", "ctrlenter");
            }

            // A key missing from an existing file reads as "".
            send = ReadValue(filePath, "shortkey", "enter");
            br = ReadValue(filePath, "shortkey", "ctrlenter");

            // With the defaults the result is {"enter": "send", "ctrlenter": "br"}.
            Newtonsoft.Json.Linq.JObject ob = new Newtonsoft.Json.Linq.JObject();

            ob.Add(new Newtonsoft.Json.Linq.JProperty("enter", send));
            ob.Add(new Newtonsoft.Json.Linq.JProperty("ctrlenter", br));

            return ob.ToString();
        }

        /// <summary>
        /// When the file is missing, it is created first; the send and br values passed in are
        /// saved in either case.
        /// </summary>
        public bool SaveShortKeyConfig(string send,string br)
        {
            try
            {
                // Both branches write the same pair; the first also creates the file and releases
                // the handle from File.Create.
                if (!File.Exists(filePath))
                {
                    File.Create(filePath).Dispose();
                    WriteValue(filePath, send, "shortkey", "enter");
                    WriteValue(filePath, br, "shortkey", "ctrlenter");
                }
                else
                {
                    WriteValue(filePath, send, "shortkey", "enter");
                    WriteValue(filePath, br, "shortkey", "ctrlenter");
                }

                // true means no exception was thrown; the bool from the native write is not
                // checked.
                return true;
            }
            catch
            {
                return false;
            }
        }

        internal string ReadValue(string inipath, string section = "System", string key = "Config")
        {
            // Values longer than the 2000-character buffer are cut off.
            StringBuilder temp = new StringBuilder(2000);
            GetPrivateProfileString(section, key, "", temp, 2000, inipath);
            return temp.ToString();
        }

        internal void WriteValue(string inipath, string value, string section = "System", string key = "Config")
        {
            // Removes CRLF, tabs and spaces, so "ctrl enter" would be stored as "ctrlenter".
            value = value.Replace("\r\n", "").Replace("\t", "").Replace(" ", "");
            WritePrivateProfileString(section, key, value, inipath);
        }
    }
}
