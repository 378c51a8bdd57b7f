using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TorreLor.Server;

namespace TorreLor.Client.Tests
{
    /// <summary>The server replacement, started once on a free loopback port, with the client's config\sys.ini pointing at it.</summary>
    internal static class TestServer
    {
        private static ServerHost host;

        public static ServerHost Host
        {
            get
            {
                lock (typeof(TestServer))
                {
                    if (host == null)
                    {
                        host = new ServerHost();
                        host.Start(0);
                        PointClientAt("127.0.0.1:" + host.Port);
                    }
                    return host;
                }
            }
        }

        /// <summary>Writes the serverip setting the client reads (config\sys.ini beside the executable).</summary>
        public static void PointClientAt(string serverip)
        {
            string dir = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "config");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "sys.ini"), new JObject { { "serverip", serverip }, { "localversion", "1.0.0" }, { "sysversion", "1.0.0" } }.ToString());
        }
    }
}
