// Stand-in for the service's server: HttpListener on 127.0.0.1 answering POST /entrance, dispatching to Models/*.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server
{
    /// <summary>One request: its parameters (missing ones read as ""), the state and the host.</summary>
    public class Call
    {
        public ServerHost Host; public State State; public JObject Args; public string Token;
        public string this[string key] { get { var t = Args[key]; return t == null || t.Type == JTokenType.Null ? "" : t.ToString(); } }
    }

    public delegate JObject Handler(Call c);

    public static class Reply
    {
        public static JObject Ok(JToken datas) { return new JObject { ["status"] = "200", ["code"] = "true", ["message"] = "", ["datas"] = datas ?? "" }; }
        public static JObject Fail(string status, string message) { return new JObject { ["status"] = status, ["code"] = "false", ["message"] = message }; }
        /// <summary>Base64(GZip(UTF-8(json))), the form ToolUtils.UnZip reads.</summary>
        public static string Zip(JToken t)
        {
            var ms = new MemoryStream();
            using (var gz = new GZipStream(ms, CompressionMode.Compress)) { var b = Encoding.UTF8.GetBytes(t.ToString(Formatting.None)); gz.Write(b, 0, b.Length); }
            return Convert.ToBase64String(ms.ToArray());
        }
    }

    public partial class ServerHost
    {
        public int Port, QueuePort, OnlinePort;
        public State State;
        public Relay Relay;
        readonly Online online = new Online();
        HttpListener listener;
        // Every public static JObject M(Call) of a class in TorreLor.Server.Models answers "<Class>.<M>".
        readonly Dictionary<string, Handler> handlers = typeof(ServerHost).Assembly.GetTypes()
            .Where(t => t.Namespace == "TorreLor.Server.Models")
            .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.ReturnType == typeof(JObject) && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(Call))
                .Select(m => new KeyValuePair<string, Handler>(t.Name + "." + m.Name, (Handler)Delegate.CreateDelegate(typeof(Handler), m))))
            .ToDictionary(p => p.Key, p => p.Value);

        public ServerHost(string usersFile = null)
        {
            State = new State(usersFile ?? Path.Combine(Path.GetDirectoryName(new Uri(typeof(ServerHost).Assembly.CodeBase).LocalPath), "users.json"));
            Relay = new Relay(this);
        }

        /// <summary>The system settings (SysConfigModel.getParameter); every address is this machine.</summary>
        public Dictionary<string, string> Settings()
        {
            string web = "http://127.0.0.1:" + Port, mq = "tcp://127.0.0.1:" + QueuePort, online = "127.0.0.1:" + OnlinePort;
            return new Dictionary<string, string>
            {
                ["mq_failover"] = mq, ["mq_pc_file_failover"] = mq, ["mq_file_failover"] = mq, ["online_mq_failover"] = mq,
                ["online_tcpserver"] = online, ["on_off_online_server"] = online,
                ["bucketName"] = "dms", ["ossImageUrl"] = web + "/oss/rduserimage/", ["ossChatMsgImageUrl"] = web + "/oss/",
                ["yxz_web"] = web, ["filetip_service_url"] = web, ["faqrobot_url"] = web + "/faqrobot",
                ["getpaycode"] = web + "/getpaycode", ["payurl"] = web + "/pay",
                ["cloudhome_pi_number"] = "", ["cloudhome_proj_number"] = "", ["cloudhome_proj_id"] = "",
                ["pc_static_resource"] = "", ["file_index_switch"] = "false", ["created_proj_item"] = "", ["yxz_ads"] = new JArray(State.Ads).ToString(Formatting.None),
                ["elangshen_login"] = web + "/elangshen/login", ["elangshen_wenku"] = web + "/elangshen/wenku", ["yxz_kr"] = web + "/kr", ["crm_usercenter"] = web + "/crm/usercenter",
            };
        }

        /// <summary>Listens on 127.0.0.1:port (0 = a free port); the queue and online ports are port+1 and port+2.</summary>
        public void Start(int port)
        {
            if (port == 0) { var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop(); }
            Port = port; QueuePort = port + 1; OnlinePort = port + 2;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
            Relay.Start(QueuePort);
            online.Start(OnlinePort);
        }

        public void Stop() { if (listener != null) listener.Close(); Relay.Stop(); online.Stop(); }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            JObject reply;
            string key = "";
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                if (path.StartsWith("/oss/")) { ServeObject(ctx, path.Substring(5)); return; }
                if (path == "/getpaycode" || path == "/pay")
                {
                    string form;
                    using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) form = r.ReadToEnd();
                    var q = new System.Collections.Specialized.NameValueCollection(ctx.Request.QueryString);
                    foreach (var kv in form.Split('&').Where(x => x != "").Select(x => x.Split(new[] { '=' }, 2)))
                        q[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
                    lock (State) reply = Billing.Answer(State, path, q);
                    key = path + " " + reply.ToString(Formatting.None);
                }
                else if (path != "/entrance") { ctx.Response.StatusCode = 404; reply = Reply.Fail("301", "not found"); }
                else
                {
                    string body;
                    using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
                    var args = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(body.Trim())));
                    key = args["torrelor_name"] + "." + args["torrelor_method"];
                    Handler h;
                    if (!handlers.TryGetValue(key, out h)) reply = Reply.Fail("301", "unknown method " + key);
                    else lock (State) { var call = new Call { Host = this, State = State, Args = args, Token = ctx.Request.Headers["token"] ?? "" }; reply = h(call); Models.LogModel.Record(call, key, reply); }
                }
            }
            catch (Exception e) { reply = Reply.Fail("301", e.Message); }
            reply["sys_time"] = State.Stamp();
            Console.WriteLine(key + " -> " + reply["status"]);
            var bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            try
            {
                ctx.Response.Headers["Date"] = State.Now().ToUniversalTime().ToString("r"); // the client's clock check reads it
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }
    }
}
