// Stand-in for the service's server: read state of the messages.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server
{
    public partial class State
    {
        // Chat messages (data_type "1") read, by msg_id: the users who read them. Personal and system
        // messages ("2", "3") have one receiver each and keep it in their own status ("0" unread, "1" read).
        public Dictionary<string, HashSet<string>> ChatReads = new Dictionary<string, HashSet<string>>();

        public static bool ToUser(JObject m, string uid) { return ("," + m["accept_id"] + ",").Contains("," + uid + ","); }

        /// <summary>Whether m is unread by uid: a personal or system message to uid not yet read, or a chat of another member of a project of uid's not yet read.</summary>
        public bool Unread(JObject m, string uid)
        {
            string dt = (string)m["data_type"];
            if (dt == "1")
            {
                HashSet<string> read;
                return (string)m["send_id"] != uid && ProjectMember((string)m["proj_id"], uid) != null && !(ChatReads.TryGetValue((string)m["msg_id"], out read) && read.Contains(uid));
            }
            return (dt == "2" || dt == "3") && (string)m["status"] == "0" && ToUser(m, uid);
        }

        public int UnreadCount(string uid) { return Messages.Count(m => Unread(m, uid)); }

        /// <summary>Marks m read by uid.</summary>
        public void MarkRead(JObject m, string uid)
        {
            if ((string)m["data_type"] != "1") { m["status"] = "1"; return; }
            string id = (string)m["msg_id"];
            if (!ChatReads.ContainsKey(id)) ChatReads[id] = new HashSet<string>();
            ChatReads[id].Add(uid);
        }

        /// <summary>
        /// One page (oldest first) of rows, the way the lists page back: the rows before pageId (all when it is none or
        /// unknown), newest first, page index 2 the first 20 of them, 3 the next 20 …
        /// </summary>
        public static List<JObject> PageBefore(List<JObject> rows, string pageId, string pageIndex, int size)
        {
            int at = rows.FindIndex(m => (string)m["msg_id"] == pageId);
            int k; if (!int.TryParse(pageIndex, out k) || k < 2) k = 2;
            var before = at < 0 ? rows : rows.Take(at).ToList();
            var page = Enumerable.Reverse(before).Skip((k - 2) * size).Take(size).ToList();
            page.Reverse();
            return page;
        }
    }
}
