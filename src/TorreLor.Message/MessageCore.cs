/*
 * Keeps one line-based TCP link to a message relay. The constructor pulls host:port pairs out of
 * msgUrl and starts a background thread running Run. Run asks Connect for the first address that
 * answers, publishes client and writer under sendLock, sets connected, and then raises onReceive
 * for every line it reads. When the read ends, Run clears the writer and retries three seconds
 * later. Send waits on connected, writes one escaped line, and after the close key it sets closed
 * and closes the socket, which ends both loops.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using TorreLor.Utils;

namespace TorreLor.Message
{
    /// <summary>
    /// Link to the service's message relay: one line per message over TCP (UTF-8; '\', CR and LF
    /// written as \\, \r, \n), reconnecting every few seconds when the connection drops.
    /// </summary>
    public class MessageCore
    {
        /// <summary>
        /// A message equal to this text is still written to the relay, then marks the link closed
        /// and closes the socket.
        /// </summary>
        private const string CloseKey = "CloseMQConnectionKey";
        private static readonly ILogger logger = LoggerFactory.GetLogger(typeof(MessageCore).ToString());
        private readonly MatchCollection addresses;
        /// <summary>
        /// Set only while a writer is published; Send blocks on it.
        /// </summary>
        private readonly ManualResetEvent connected = new ManualResetEvent(false);
        /// <summary>
        /// Guards client and writer between the caller threads in Send and the background thread in
        /// Run.
        /// </summary>
        private readonly object sendLock = new object();
        private TcpClient client;
        private StreamWriter writer;
        /// <summary>
        /// Volatile because Send sets it on a caller's thread while Run's thread reads it.
        /// </summary>
        private volatile bool closed;

        /// <summary>
        /// Raised on the background thread, once per received line after unescaping; handlers run
        /// there, not on the thread that subscribed.
        /// </summary>
        public event Action<string> onReceive;

        public MessageCore(string msgUrl, string fileUrl)
        {
            // A null or unmatched msgUrl gives no addresses, so Connect always returns null and
            // Run retries every 3 s without ever setting connected.
            addresses = Regex.Matches(msgUrl ?? "", @"tcp://([^:/,()?\s]+):(\d+)");
            // Background, so this loop does not keep the process alive on exit.
            new Thread(Run) { IsBackground = true, Name = "MessageCore" }.Start();
        }

        /// <summary>Sends one message; waits up to 10 s for a connection, otherwise drops it.</summary>
        public void Send(string message)
        {
            // Checking closed first avoids the 10 s wait once the link is shut.
            if (closed || !connected.WaitOne(10000))
            {
                logger.Error("message queue not connected, dropped: " + message);
                return;
            }
            lock (sendLock)
            {
                // The link can drop between the wait and this lock, since Run clears writer under
                // the same lock; the message is then dropped without a log.
                if (writer == null) return;
                try
                {
                    // Each message goes out at once because AutoFlush is on, and "\n" ends the
                    // line the read side splits on.
                    writer.Write(Escape(message) + "\n");
                    // Compared before escaping, so only the exact raw text closes the link.
                    if (message == CloseKey)
                    {
                        closed = true;
                        client.Close();
                    }
                }
                catch (Exception e)
                {
                    logger.Error("message queue send failed", e);
                    // Closing makes Run's pending ReadLine end or throw, which leads to the reset
                    // and a reconnect.
                    client.Close();
                }
            }
        }

        private void Run()
        {
            while (!closed)
            {
                // Null when no address accepts within its 5 s timeout.
                TcpClient c = Connect();
                if (c != null)
                {
                    try
                    {
                        StreamReader reader = new StreamReader(c.GetStream(), Encoding.UTF8);
                        lock (sendLock)
                        {
                            client = c;
                            // UTF8Encoding(false) writes no byte order mark in front of the first
                            // line.
                            writer = new StreamWriter(c.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
                        }
                        // Set only after writer is assigned, so a Send woken by it finds a writer.
                        connected.Set();
                        string line;
                        // ReadLine returns null when the peer closes the connection, and throws
                        // when the socket is closed locally.
                        while ((line = reader.ReadLine()) != null)
                        {
                            // Copying the delegate keeps a handler removed on another thread from
                            // turning the check and the call into a null call.
                            Action<string> handler = onReceive;
                            if (handler != null) handler(Unescape(line));
                        }
                    }
                    catch (Exception e)
                    {
                        // After the close key the failure is expected, so only unexpected drops
                        // are logged.
                        if (!closed) logger.Error("message queue connection lost", e);
                    }
                    // Reset before clearing writer, so new Send calls go back to waiting rather
                    // than finding a null writer.
                    connected.Reset();
                    lock (sendLock) writer = null;
                    c.Close();
                }
                // The 3 s pause between rounds is skipped once closed, so the thread ends
                // promptly.
                if (!closed) Thread.Sleep(3000);
            }
        }

        // The first address of the (failover) list that accepts a connection.
        private TcpClient Connect()
        {
            foreach (Match m in addresses)
            {
                TcpClient c = new TcpClient();
                try
                {
                    // Wait returns false on the 5 s timeout. Refused or unresolvable hosts and an
                    // unparsable port are caught, and the client is closed before the next address
                    // is tried.
                    if (c.ConnectAsync(m.Groups[1].Value, int.Parse(m.Groups[2].Value)).Wait(5000)) return c;
                }
                catch (Exception) { }
                c.Close();
            }
            return null;
        }

        private static string Escape(string s)
        {
            // Backslashes are doubled first, so the backslashes added for CR and LF are not
            // doubled again. For example, "a", LF, "b" becomes a, \, n, b.
            return (s ?? "").Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                // A lone backslash at the end of the line is kept as it is.
                if (ch == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    // Any other escaped character stands for itself: the characters a, \, \, n
                    // decode to a, \, n.
                    ch = n == 'n' ? '\n' : n == 'r' ? '\r' : n;
                }
                sb.Append(ch);
            }
            return sb.ToString();
        }
    }
}
