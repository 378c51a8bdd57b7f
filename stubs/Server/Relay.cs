// Stand-in for the service's message queue: TCP relay on 127.0.0.1 speaking MessageCore's lines (UTF-8, one message a line, \ CR LF escaped as \\ \r \n).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server
{
    public class Relay
    {
        const int PageSize = 20;
        // Message types the client files as system ("3"); other mq_module "1" messages are personal ("2").
        static readonly string[] SystemTypes = { "inv_jion", "apply_jion", "deletepimember", "comnotice", "systemmesg", "agree", "refuse", "invalid", "reload", "delporjmember", "addfailed" };
        class Conn { public TcpClient Client; public StreamWriter Writer; public string User = ""; }
        readonly List<Conn> conns = new List<Conn>();
        readonly ServerHost host;
        TcpListener listener;

        public Relay(ServerHost host) { this.host = host; }
        public void Start(int port) { listener = Listen(port, Serve); }

        public void Stop()
        {
            if (listener != null) listener.Stop();
            lock (conns) foreach (var c in conns) c.Client.Close();
        }

        /// <summary>Accepts connections on 127.0.0.1:port, each served on its own thread.</summary>
        internal static TcpListener Listen(int port, Action<TcpClient> serve)
        {
            var l = new TcpListener(IPAddress.Loopback, port);
            l.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient c;
                    try { c = l.AcceptTcpClient(); } catch { return; }
                    new Thread(() => serve(c)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return l;
        }

        void Serve(TcpClient tc)
        {
            var c = new Conn { Client = tc, Writer = new StreamWriter(tc.GetStream(), new UTF8Encoding(false)) { AutoFlush = true } };
            lock (conns) conns.Add(c);
            try
            {
                var r = new StreamReader(tc.GetStream(), Encoding.UTF8);
                string line;
                while ((line = r.ReadLine()) != null && (line = Unescape(line)) != "CloseMQConnectionKey")
                {
                    JObject cmd;
                    try { cmd = JObject.Parse(line); } catch (JsonException) { continue; }
                    if ((string)cmd["user_id"] != null && (string)cmd["user_id"] != "") c.User = (string)cmd["user_id"];
                    List<string> replies;
                    lock (host.State) replies = Answer(cmd, c.User);
                    Console.WriteLine("mq " + cmd["method"] + " " + cmd["msg_type"] + " -> " + replies.Count);
                    foreach (var x in replies) Send(c, x);
                }
            }
            catch (Exception) { }
            lock (conns) conns.Remove(c);
            tc.Close();
        }

        List<string> Answer(JObject cmd, string uid)
        {
            var s = host.State;
            Func<string, string> a = k => cmd[k] == null || cmd[k].Type == JTokenType.Null ? "" : cmd[k].ToString();
            string method = a("method");
            if (method == "getMsgList")
            {
                string proj = a("proj_id"), opera = a("opera_id"), key = a("search_mesg") == "true" ? a("key_word") : "";
                var pm = s.ProjectMember(proj, uid);
                if (pm == null || pm.pi_id != a("right_pi_id")) return new List<string> { "LoadGroupMessage" + Reply.Fail("301", "不是项目成员").ToString(Formatting.None) };
                var rows = s.Messages.Where(m => (string)m["data_type"] == "1" && (string)m["proj_id"] == proj && (opera == "" || (string)m["opera_id"] == opera) && ((string)m["content"]).Contains(key)).ToList();
                var page = rows.Skip(rows.Count - PageSize).ToList();
                return new List<string> { "LoadGroupMessage" + new JObject { ["status"] = "200", ["extend"] = page.Count > 0 ? page[0]["msg_id"] : "", ["msg_count"] = rows.Count.ToString(), ["datas"] = new JArray(page) }.ToString(Formatting.None) };
            }
            string prefix = method == "getHomeMsgList" ? "LoadHomeMessage" : method == "getPiHomeMsgList" ? "LoadPersonalMessage" : method == "getComHomeMsgList" ? "LoadProjectMessage" : null;
            if (prefix == null) return new List<string>();
            // Personal list ("2", of workspace pi_id) and/or system list ("3"); status "0" keeps the unread ones only.
            string pi = a("pi_id"), st = a("status");
            Func<string, List<JObject>> list = dt =>
            {
                var rows = s.Messages.Where(m => (string)m["data_type"] == dt && ToUser(m, uid) && (dt == "3" || pi == "" || (string)m["pi_id"] == pi) && (st != "0" || (string)m["status"] == "0")).ToList();
                return rows.Skip(rows.Count - PageSize).ToList();
            };
            var piRows = method != "getComHomeMsgList" ? list("2") : new List<JObject>();
            var comRows = method != "getPiHomeMsgList" ? list("3") : new List<JObject>();
            var extend = new JObject
            {
                ["serverMethod"] = method, ["pageId"] = piRows.Count > 0 ? piRows[0]["msg_id"] : "", ["com_pageId"] = comRows.Count > 0 ? comRows[0]["msg_id"] : "",
                ["dateFlag"] = s.Stamp(), ["commonDBQueryStatus"] = method != "getPiHomeMsgList", ["piDBQueryStatus"] = method != "getComHomeMsgList",
            };
            // The home lists' reader (MQMessageService.SaveProjInviteMsgToLocal) takes send_time as milliseconds since 1970-01-01 08:00:00
            // local time; a pushed message keeps the date ReceiveMessage parses.
            var datas = new JArray(piRows.Concat(comRows).OrderByDescending(m => (string)m["send_time"], StringComparer.Ordinal).Select(m =>
            {
                var o = (JObject)m.DeepClone();
                o["send_time"] = ((long)(DateTime.Parse((string)m["send_time"]) - new DateTime(1970, 1, 1, 8, 0, 0)).TotalMilliseconds).ToString();
                return o;
            }));
            int unread = s.UnreadCount(uid);
            return new List<string>
            {
                prefix + new JObject { ["status"] = "200", ["sys_time"] = s.Stamp(), ["extend"] = extend, ["datas"] = datas }.ToString(Formatting.None),
                "MessageCount" + new JObject { ["datas"] = unread }.ToString(Formatting.None),
            };
        }

        static bool ToUser(JObject m, string uid) { return ("," + m["accept_id"] + ",").Contains("," + uid + ","); }

        /// <summary>Sends ReceiveMessage + "MQ" + msg to every open connection of the given users.</summary>
        public void Push(IEnumerable<string> userIds, JObject msg)
        {
            var ids = new HashSet<string>(userIds);
            string line = "ReceiveMessageMQ" + msg.ToString(Formatting.None);
            List<Conn> to;
            lock (conns) to = conns.Where(c => ids.Contains(c.User)).ToList();
            foreach (var c in to) Send(c, line);
        }

        /// <summary>
        /// Pushes fields as mq_module "1" system/personal, "2" chat (a State.Messages row), "3" permission (perm_msg_type; role_id,
        /// roleName, perm_type, type, pi_id, proj_id, perms_id, perms_type, user_id, file_id), "4" file (file_msg_type; the file row,
        /// type "0" folder, doc_type, create_user, modify_user, user_id = who acted, file_ids for deletes), "5" other (other_msg_type;
        /// project member row for 3/4/5, pi_name/pi_info/logo, proj_name/proj_info, remark_name, topdatetime), "7" user centre
        /// (user_center_msg_type; user_id, file_id(s), opera_type, user_center_datas). subType is ignored for "1" and "2".
        /// </summary>
        public void Notify(IEnumerable<string> userIds, string mqModule, string subType, JObject fields)
        {
            var m = (JObject)fields.DeepClone();
            m["mq_module"] = mqModule;
            string key = mqModule == "3" ? "perm_msg_type" : mqModule == "4" ? "file_msg_type" : mqModule == "5" ? "other_msg_type" : mqModule == "7" ? "user_center_msg_type" : null;
            if (key != null) m[key] = subType;
            Push(userIds, m);
        }

        /// <summary>Stores a personal or system message (by type, as the client files it) to acceptId and pushes it as mq_module "1".</summary>
        public JObject Notice(string type, string pi, string proj, string sendId, string acceptId, string content)
        {
            var m = host.State.AddMessage(SystemTypes.Contains(type.ToLower()) ? "3" : "2", pi, proj, sendId, acceptId, type, content, null);
            Notify(new[] { acceptId }, "1", null, m);
            return m;
        }

        void Send(Conn c, string line)
        {
            try { lock (c) c.Writer.Write(line.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n") + "\n"); }
            catch (Exception) { c.Client.Close(); }
        }

        static string Unescape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (ch == '\\' && i + 1 < s.Length) { char n = s[++i]; ch = n == 'n' ? '\n' : n == 'r' ? '\r' : n; }
                sb.Append(ch);
            }
            return sb.ToString();
        }
    }
}
