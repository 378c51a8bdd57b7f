using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using TorreLor.Client.Util;

namespace TorreLor.Client.Common
{
    /// <summary>Whether the server the settings point at answers.</summary>
    public static class CheckNetWork
    {
        /// <summary>The last known state; online until a check says otherwise.</summary>
        public static bool current_status { get; set; } = true;

        /// <summary>The host of the configured server.</summary>
        public static string FIELANGSHENCOM
        {
            get
            {
                string ip = ToolUtils.getServerIp();
                int colon = ip.LastIndexOf(':');
                return colon > 0 ? ip.Substring(0, colon) : ip;
            }
        }

        /// <summary>
        /// Null when the server does not accept a connection on its port; otherwise the ping reply
        /// of the host (its round trip time rates the line).
        /// </summary>
        public static PingReply PingNet(string host)
        {
            string ip = ToolUtils.getServerIp();
            int colon = ip.LastIndexOf(':');
            int port;
            if (colon < 0 || !int.TryParse(ip.Substring(colon + 1), out port)) port = 80;
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    if (!client.ConnectAsync(host, port).Wait(3000) || !client.Connected) return null;
                }
                using (Ping ping = new Ping())
                {
                    return ping.Send(host, 2000);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
