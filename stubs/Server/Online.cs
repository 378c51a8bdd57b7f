// Stand-in for the service's online-status port: each read brings a user id (UTF-8, no delimiter); the reply is Base64(GZip({"<user_id>":"1",…})) of the users whose connection is open.
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server
{
    public class Online
    {
        readonly Dictionary<TcpClient, string> users = new Dictionary<TcpClient, string>();
        TcpListener listener;

        public void Start(int port) { listener = Relay.Listen(port, Serve); }

        public void Stop()
        {
            if (listener != null) listener.Stop();
            lock (users) foreach (var c in users.Keys) c.Close();
        }

        void Serve(TcpClient tc)
        {
            var buf = new byte[1024];
            try
            {
                var ns = tc.GetStream();
                int n;
                while ((n = ns.Read(buf, 0, buf.Length)) > 0)
                {
                    string map;
                    lock (users)
                    {
                        users[tc] = Encoding.UTF8.GetString(buf, 0, n).Trim();
                        map = Reply.Zip(new JObject(users.Values.Distinct().Select(u => new JProperty(u, "1"))));
                    }
                    // UserOnLine stops reading at a read shorter than 1024 bytes; Base64 ignores the added newline.
                    if (map.Length % 1024 == 0) map += "\n";
                    var b = Encoding.ASCII.GetBytes(map);
                    ns.Write(b, 0, b.Length);
                }
            }
            catch (System.Exception) { }
            lock (users) users.Remove(tc);
            tc.Close();
        }
    }
}
