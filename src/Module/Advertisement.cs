/*
 * Decides which ad slots the client shows, using ad.ini as a local record of slots the user has
 * closed. Show turns the server's ad list into ADResult entries and returns them as camel-cased
 * JSON with a count of visible ads. Close writes "1" under the slot key in section [ad], which
 * Show later reads to hide that slot. The instance helpers and the static ByKey helpers both go
 * through the kernel32 private profile functions, and the static ones use ad.ini when given an
 * empty path.
 */
using Alphaleonis.Win32.Filesystem;
using TorreLor.Client.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json;

namespace TorreLor.Client.Module
{
    [Description("通用广告位")]
    public class Advertisement
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool GetPrivateProfileString(string lpApplicationName,
            string lpKeyName, string lpDefault, StringBuilder lpReturnedString,
            int nSize, string lpFileName);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool WritePrivateProfileString(string lpApplicationName,
            string lpKeyName, string lpString, string lpFileName);

        /// <summary>
        /// Resolved once, when the type is first used, and shared by Show, Close and the ByKey
        /// helpers.
        /// </summary>
        private static string filePath = Global.getPath("ad.ini");

        public Advertisement()
        {
            
        }

        public string Show(List<AdModel> list)
        {
            var adList = new List<ADResult>();
            try
            {
                // A null or empty list still gets a valid reply, {"data": [], "total": 0}, rather
                // than an empty string.
                if (list == null || list.Count <= 0) return JsonConvert.SerializeObject(new { Data = adList, Total = 0 }, Formatting.Indented, new JsonSerializerSettings()
                {
                    ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
                });

                // 无缓存 全部显示
                if (!File.Exists(filePath))
                {
                    foreach (var adModel in list)
                    {
                        // Without ad.ini nothing has been closed, so any Status other than "0"
                        // shows the ad. For example, "1" and "2" both show. Status must be
                        // non-null, or the catch returns "".
                        var isShow = adModel.Status.Equals("0") ? false : true;
                        adList.Add(new ADResult()
                        {
                            Key = adModel.Key,
                            Column = adModel.PositionIndex,
                            IsShow = isShow,
                            Url = adModel.Url,
                        });
                    }
               }
               else
               {
                    // Each slot is looked up separately under section [ad] by its Key.
                    foreach (var adModel in list)
                    {
                        // 有缓存 则读缓存
                        var ml = ReadValue(filePath, "ad", adModel.Key);
                        if (string.IsNullOrEmpty(ml))
                        {
                            // A slot with no entry was never closed, so it counts as "0".
                            ml = "0";
                        }
                        // With ad.ini present the rule is stricter: an ad shows only when Status
                        // is exactly "1" and the slot is not closed. Status "1" with entry "1" is
                        // hidden, and Status "2" is hidden here, though it would show without the
                        // file.
                        var isShow = adModel.Status.Equals("1") && ml.Equals("0") ? true : false;
                        adList.Add(new ADResult()
                        {
                            Key = adModel.Key,
                            Column = adModel.PositionIndex,
                            IsShow = isShow,
                            Url = adModel.Url,
                        });
                    }
                }
               // Hidden ads stay in data with isShow false, so total can be less than the length
               // of data. For example, three ads with one shown give total 1.
               var ad = adList.Count(b => b.IsShow);
               // Keys are camel-cased here as in the early return above, so every reply uses
               // "data" and "total".
               var result = JsonConvert.SerializeObject(new { Data = adList, Total = ad }, Formatting.Indented, new JsonSerializerSettings()
               {
                   ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
               });
                return result;
            }
            catch { return ""; }
        }

        /// <summary>
        /// Records a slot as closed so that the next Show hides it. Any exception is ignored.
        /// </summary>
        public void Close(string key)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    // File.Create returns an open stream, and Dispose releases it before the
                    // profile write touches the file.
                    File.Create(filePath).Dispose();
                }
                // Arguments are value, section, key in that order: the value "1" goes under key in
                // section [ad].
                WriteValue(filePath, "1", "ad", key);

            }
            catch { }
        }

        /// <summary>
        /// Reads up to a 2000-character buffer; a missing key yields the default "".
        /// </summary>
        internal string ReadValue(string inipath, string section = "System", string key = "Config")
        {
            StringBuilder temp = new StringBuilder(2000);
            GetPrivateProfileString(section, key, "", temp, 2000, inipath);
            return temp.ToString();
        }

        /// <summary>
        /// Same read as ReadValue but static. Only an empty string, not null, is replaced by the
        /// ad.ini path.
        /// </summary>
        public static string ReadValueByKey(string inipath, string section = "System", string key = "Config")
        {
            if ("".Equals(inipath))
            {
                inipath = filePath;
            }
            StringBuilder temp = new StringBuilder(2000);
            GetPrivateProfileString(section, key, "", temp, 2000, inipath);
            return temp.ToString();
        }
        internal void WriteValue(string inipath, string value, string section = "System", string key = "Config")
        {
            // All CRLF pairs, tabs and spaces are removed before writing, so "a b\r\n" is stored
            // as "ab".
            value = value.Replace("\r\n", "").Replace("\t", "").Replace(" ", "");
            WritePrivateProfileString(section, key, value, inipath);
        }
        /// <summary>
        /// Static write that uses the ad.ini path when inipath is empty, with the same whitespace
        /// stripping as WriteValue.
        /// </summary>
        public static void WriteValueByKey(string inipath, string value, string section = "System", string key = "Config")
        {
            if ("".Equals(inipath))
            {
                inipath = filePath;
            }
            value = value.Replace("\r\n", "").Replace("\t", "").Replace(" ", "");
            WritePrivateProfileString(section, key, value, inipath);
        }
    }

    /// <summary>
    /// Server-side ad record; the JsonProperty names map the server's snake_case fields.
    /// </summary>
    public class AdModel
    {
        [JsonProperty(PropertyName = "ad_id")]
        public int Id { get; set; }

        /// <summary>
        /// 广告位Key
        /// </summary>
        [JsonProperty(PropertyName = "ad_key")]
        public string Key { get; set; }
        [JsonProperty(PropertyName = "ad_url")]
        public string Url { get; set; }

        /// <summary>
        /// 广告是否开启
        /// </summary>
        [JsonProperty(PropertyName = "ad_status")]
        public string Status { get; set; }

        /// <summary>
        /// 生效状态
        /// </summary>
        [JsonProperty(PropertyName = "effect_status")]
        public string EffectStatus { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        [JsonProperty(PropertyName = "position_index")]
        public string PositionIndex { get; set; }

        /// <summary>
        /// 生效时间
        /// </summary>
        [JsonProperty(PropertyName = "on_date")]
        public string OnDate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        [JsonProperty(PropertyName = "off_date")]
        public string EndDate { get; set; }
    }

    /// <summary>
    /// One entry in Show's reply; the property names are camel-cased when serialized.
    /// </summary>
    public class ADResult
    {
        /// <summary>
        /// 广告位Key
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsShow { get; set; }
        /// <summary>
        /// 广告位排序
        /// </summary>
        public string Column { get; set; }
        public string Url { get; set; }
    }
}
