/*
 * Tells the server that this user is online and passes the server's reply to the main form.
 * Start(string) starts a background thread running Start(object), an endless loop. Each pass
 * connects when needed, sends the user ID, reads one reply, hands it to FrmMain.OnLineNotice and
 * then sleeps 5 to 9 seconds. A failure closes the socket so the next pass reconnects, and
 * ExecuteLog limits how often failures reach the log. The default endpoint comes from
 * ConstOperation.
 */
using TorreLor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace TorreLor.Client.Common
{
    /*
     * 在线提示
     * 客户端发送本机用户ID,服务端响应当前在线用户,客户端接收后通知主窗体
     * 间隔5~10秒检测用户
     * **/
    public class UserOnLine
    {
        private string ip = "203.0.113.10";
        private int port = 31000;
        private Socket _tcpClient = null;
        private NetworkStream _nStream = null;
        private static readonly ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());
        private Thread _thread = null;
        private static Encoding encode = Encoding.Default;

        public string IP
        {
            get { return ip; }
            set { ip = value; }
        }
        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        public UserOnLine()
        {
            ip = ConstOperation.OnLine_TcpServerUrl;
            port = ConstOperation.OnLine_TcpPort;
        }
        /// <summary>
        /// Runs the default constructor first, then replaces its endpoint with the given values.
        /// </summary>
        public UserOnLine(string ip, int port)
            : this()
        {
            this.ip = ip;
            this.port = port;
        }
        /// <summary>
        /// Closes the stream and socket when the object is collected. Exceptions are only logged,
        /// because an exception escaping a finalizer would end the process.
        /// </summary>
        ~UserOnLine()
        {
            try
            {
                if (_nStream != null)
                {
                    _nStream.Close();
                    _nStream.Dispose();
                }
                if (_tcpClient != null)
                {
                    if (_tcpClient != null)
                    {
                        _tcpClient.Close();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("UserOnLine释放资源出现异常。" + e.Message);
            }
        }
        private void Send(string userId)
        {
            string str = userId;
            // The ID is sent as bare UTF-8 bytes, with no length prefix or delimiter.
            Byte[] sendBytes1 = Encoding.UTF8.GetBytes(str);
            _tcpClient.Send(sendBytes1);
        }

        private string Receive()
        {
            //list<byte>列表接收不定长数据
            List<byte> list = new List<byte>();
            Byte[] receiveBytes = new Byte[1024];
            int readlen = 0;
            // Reads in 1024-byte chunks until a read returns less than a full buffer or zero
            // bytes. A full chunk leads to another read, which can wait up to the 5-second
            // ReceiveTimeout.
            while ((readlen = _tcpClient.Receive(receiveBytes)) > 0)
            {
                for (int i = 0; i < readlen; i++)
                {
                    list.Add(receiveBytes[i]);
                }
                if (readlen < receiveBytes.Length)
                {
                    break;
                }
            }
            if (list.Count > 0)
            {
                // The reply is decoded with the system default code page, while sending uses
                // UTF-8.
                return encode.GetString(list.ToArray(), 0, list.Count);
            }
            return "";
        }

        public void Start(string userId)
        {
            _thread = new Thread((o) =>
            {
                Start(o);
            });
            _thread.IsBackground = true;
            _thread.Start(userId);
        }
        public void Start(object o)
        {
            string userId = o.ToString();
            while (true)
            {
                try
                {
                    if (_tcpClient == null || !_tcpClient.Connected)
                    {
                        // When connecting fails, the loop retries after 2 seconds instead of the
                        // usual random pause.
                        if (!Connection())
                        {
                            System.Threading.Thread.Sleep(2000);
                            continue;
                        }
                    }
                    Send(userId);
                    //2.接受数据
                    string data = Receive();
                    FrmMain.GetInstance().OnLineNotice(data);
                }
                catch (Exception e)
                {
                    // Closing leaves Connected false, so the next pass builds a new socket through
                    // Connection.
                    if (_tcpClient != null)
                    {
                        _tcpClient.Close();
                    }
                    ExecuteLog("Start " + e.Message);
                }
                // maxError also serves as the upper bound here, so GetSleepTime(5, 10) yields 5000
                // to 9000 ms.
                int sleeptime = GetSleepTime(5, maxError);  //最大睡眠时间
                System.Threading.Thread.Sleep(sleeptime);
            }
        }

        //建立连接,重试机制
        public bool Connection()
        {
            try
            {
                _tcpClient = null;
                _tcpClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // The timeouts make a stalled Send or Receive throw, and the Start loop catches
                // that.
                _tcpClient.ReceiveTimeout = 5000;
                _tcpClient.SendTimeout = 5000;
                _tcpClient.Connect(ip, port);
            }
            catch (Exception e)
            {
                ExecuteLog("Connection " + e.Message);
                return false;
            }
            return true;
        }
        int errorCount = 0;
        const int maxError = 10;
        /// <summary>
        /// Logs the first error and then every tenth. Counts 1 and 10 are logged and 10 resets the
        /// count to 0, so logged errors run 1, 10, 11, 20, 21 and so on.
        /// </summary>
        private void ExecuteLog(string message)
        {
            errorCount++;
            if (errorCount == 1)
            {
                logger.Error(message);
            }
            else if (errorCount >= maxError)
            {
                logger.Error(message);
                errorCount = 0;
            }
        }
        /// <summary>
        /// 获取睡眠时间
        /// </summary>
        /// <param name="min">睡眠时间下限,单位:秒</param>
        /// <param name="max">睡眠时间上限,单位:秒</param>
        /// <returns></returns>
        public int GetSleepTime(int min = 5, int max = 10)
        {
            Random random = new Random();
            // Random.Next excludes its upper bound, so with the defaults sec is 5 to 9.
            int sec = random.Next(min, max);
            sec *= 1000;
            return sec;
        }
    }

}
