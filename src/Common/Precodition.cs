/*
 * Checks whether the client can run here: required files under the startup folder, rights to
 * create, write and delete on the install folder and a cache folder, reachability of configured
 * servers, and a recommended OS version, culture and screen size. Check is the main entry:
 * CheckBase runs HasFile and then FilePer, and on failure shows an error and ends the process;
 * CheckOther only leads to a warning. The constructor fills FileList, which HasFile reads. The
 * network helpers are separate public calls that report through return values or out messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.IO;

using System.Management;
using System.Windows.Forms;
using TorreLor.Client.Common.store;
using Alphaleonis.Win32.Filesystem;
using Path = Alphaleonis.Win32.Filesystem.Path;
using Directory = Alphaleonis.Win32.Filesystem.Directory;
using File = Alphaleonis.Win32.Filesystem.File;





using TorreLor.Utils;
using TorreLor.Client.Forms;
using TorreLor.Client.Common;

namespace TorreLor.Client.Common
{
    /// <summary>
    /// 解决方案和项目的能力判断 
    /// </summary>
    public class Precodition
    {
        /// <summary>
        /// Logger named after this class's full type name.
        /// </summary>
        private readonly ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());
        /// <summary>
        /// Relative paths of required files, filled once per instance by the constructor; HasFile
        /// reads them in insertion order.
        /// </summary>
        private List<string> FileList = new List<string>();

        public Precodition()
        {
            // Must run before HasFile, or the file check passes on an empty list.
            InitFileList();
           
        }

        /// <summary>
        /// 判断某个目录是否有权限
        /// </summary>
        /// <returns></returns>
        public bool HasPermission(string path,out string message)
        {
            // Probes by making a "test" subfolder, creating "test.txt" in the path itself,
            // appending to it, and then deleting the file and the folder. Each nested catch names
            // the step that failed and returns false, so the message keeps this default text only
            // when every step succeeds.
            message = "拥有全部权限";
            bool result =true;
            // The probe file sits next to the probe folder, not inside it, so the folder stays
            // empty for the non-recursive delete below.
            string dirName = Path.Combine(path, "test");
            string fileName = Path.Combine(path, "test.txt");

            try
            {
                Directory.CreateDirectory(dirName);
               
                try
                {
                    // Disposing at once releases the handle from Create before the append test
                    // opens the file again.
                    using (Alphaleonis.Win32.Filesystem.File.Create(fileName))
                    { }

                    //测试写入文件
                    try
                    {
                        // Appends the four UTF-8 bytes of "test"; a failure here is reported as no
                        // write permission.
                        using (FileStream fs = Alphaleonis.Win32.Filesystem.File.Open(fileName, FileMode.Append))
                        {
                            String sendmessage = "test";
                            byte[] data = System.Text.Encoding.UTF8.GetBytes(sendmessage);
                            fs.Write(data, 0, data.Length);
                        }


                        //测试删除文件和文件夹
                        try
                        {
                            // An existing "test.txt" in the path would be truncated by Create
                            // above and removed here.
                            Alphaleonis.Win32.Filesystem.File.Delete(fileName);
                            try
                            {
                                // Non-recursive delete; if a "test" folder already existed with
                                // content, this throws and is reported as no folder-delete
                                // permission.
                                Directory.Delete(dirName);
                            }
                            catch (Exception ee)
                            {
                                message = "无删除文件夹权限";
                                return false;
                            }
                        }
                        catch (Exception ee)
                        {
                            message = "无删除文件权限";
                            return false;
                        }
                    }
                    catch (Exception ee)
                    {
                        message = "无写文件权限";
                        return false;
                    }
                }
                catch (Exception ee)
                {
                    message = "无创建文件权限";
                    return false;
                }
               
            }
            catch (Exception ee)
            {
                message = "无创建文件夹权限";
                return false;
            }
            // result is never changed, so reaching this line means all five steps passed.
            return result;
        }


        /// <summary>
        /// Bit flags checked in the value InternetGetConnectedState writes out; only these two bits
        /// count as connected.
        /// </summary>
        private const int INTERNET_CONNECTION_MODEM = 1;
        private const int INTERNET_CONNECTION_LAN = 2;

        /// <summary>
        /// WinINet call that reports whether the machine has a connection and writes flags into
        /// dwFlag.
        /// </summary>
        [DllImport("winInet.dll")]
        private static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);
        /// <summary>
        /// 本地系统是否连接网络
        /// </summary>
        /// <returns></returns>
        public bool LocalConnectionStatus()
        {
            int dwFlag = 0;
            // When the call itself reports no connection, the flags are not examined.
            if (!InternetGetConnectedState(ref dwFlag, 0))
            {
                return false;
            }

            // For example, a flag value of 3 or 2 returns true, while 4 has neither bit set and
            // falls through to false.
            if ((dwFlag & INTERNET_CONNECTION_MODEM) != 0)
            {
                return true;
            }
            else if ((dwFlag & INTERNET_CONNECTION_LAN) != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }




        /// <summary>
        /// Ping网址，测试网络连通
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public PingReply PingNet(string address)
        {
            // Returns the reply, or null when Send throws (for example on an unresolvable host),
            // so callers must check for null; the Ping is disposed in finally either way.
            Ping _ping=null;
            try
            {
                _ping = new Ping();
                return _ping.Send(address);
            }
            catch (Exception e)
            {
               
                return null;
            }finally{
                try
                {
                    if (_ping != null)
                    {
                        _ping.Dispose();
                        _ping.Dispose();
                    }
                }catch (Exception e)
                {

                }
            }
           
        }

        /// <summary>
        /// Ping网是否可以
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public bool PingNetOne(string address)
        {
            // True for a Success or TimedOut status; a null reply or any other status gives false.
            bool _result = false;// 结果

            PingReply _pingReply = PingNet(address);
            if (_pingReply != null)
            {
                // A timed-out reply counts as reachable here, so only other failure statuses or an
                // exception make the result false.
                if (_pingReply.Status == IPStatus.Success || _pingReply.Status == IPStatus.TimedOut)
                {
                    _result = true;
                }
            }
            return _result;
        }

        /// <summary>
        /// 网络测试
        /// </summary>
        /// <param name="address"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public int CheckNetState(string address, int port = 80)
        {
            // Codes: -2 no local connection, -1 ping failed, 0 TCP connect failed, 1 reachable.
            // Port 80 selects a ping instead of a TCP connect, so the port is not tried itself;
            // e.g. port 8080 with the local link up and the connection refused returns 0.
            int result = 1;
            bool b1 = LocalConnectionStatus();
            if(!b1)
            {
                result = -2;//网络计算机未连接
            }
            else
            {
                if (port == 80)
                {
                    //ping
                    bool b2 = PingNetOne(address);
                    if (!b2) result = -1;//服务器网络不通或防火墙端口未打开
                }
                else
                {
                    //tcpip
                    bool b3 = TcpTest(address, port);
                    result = b3 ? 1 : 0;//防火墙端口未打开
                }
            }
           
            return result;
        }



        /// <summary>
        /// 服务器端口测试
        /// Tcp/Ip协议
        /// </summary>
        /// <param name="hostName"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public bool TcpTest(string hostName, int port)
        {
            // The TcpClient constructor connects synchronously and throws on failure; only
            // SocketException is turned into false, so other exceptions, such as one for an
            // out-of-range port, reach the caller.
            bool success = false;
            try
            {
                using (TcpClient tcp = new TcpClient(hostName, port))
                {
                    success = tcp.Connected;
                }
            }
            catch (SocketException)
            {
                success = false;
            }
            return success;
        }

        // 获取操作系统版本号
        public bool IsWinXP()
        {
            // True only for version 5.1.
            Version _version = Environment.OSVersion.Version;
            if (_version.Major == 5 && _version.Minor == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Win7及以上
        /// </summary>
        /// <returns></returns>
        public bool Win7Last()
        {
            // Needs Major above 5 and Minor above 0: 6.1 passes, 6.0 fails, and 10.0 also fails
            // because its Minor is 0.
            Version _version = Environment.OSVersion.Version;
            if (_version.Major > 5 && _version.Minor > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取分辨率
        /// </summary>
        public void ShowScreen()
        {
            // Shows the primary screen's full bounds, not the working area, as "width*height".
            int height = Screen.PrimaryScreen.Bounds.Height;   //屏幕的高度
            int width = Screen.PrimaryScreen.Bounds.Width;   //屏幕的宽度

            MessageBox.Show(width + "*" + height);
        }

        public bool IsNetFrameWork(int v = 4)
        {
            // Environment.Version is the runtime version, compared to v (default 4) on the major
            // number only.
            Version _version = System.Environment.Version;
            return _version.Major == v;
        }

        /// <summary>
        /// 获取系统可用字体
        /// </summary>
        private List<string> GetFont()
        {
            // Collects the names of installed font families and also echoes each to the console.
            System.Drawing.Text.InstalledFontCollection MyFont = new System.Drawing.Text.InstalledFontCollection();
            System.Drawing.FontFamily[] MyFontFamilies = MyFont.Families;
            int Count = MyFontFamilies.Length;//字体个数

            var r = new List<string>();
            for (int i = 0; i < Count; i++)
            {
                string FontName = MyFontFamilies[i].Name;//获取字体名称
                r.Add(FontName);
                Console.WriteLine(FontName);
            }
            return r;
        }

        /// <summary>
        /// 获取操作系统语种版本
        /// </summary>
        private void GetSystemLangugae()
        {
            // Writes four views of the current thread culture to the console; nothing is returned.
            Console.WriteLine(System.Threading.Thread.CurrentThread.CurrentCulture.ThreeLetterWindowsLanguageName);
            Console.WriteLine(System.Threading.Thread.CurrentThread.CurrentCulture.NativeName);
            Console.WriteLine(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
            Console.WriteLine(System.Threading.Thread.CurrentThread.CurrentCulture.DisplayName);
        }

        private bool IsPRCLanguage()
        {
            // Exact, case-sensitive match on the culture name "zh-CN"; other Chinese cultures
            // return false.
            return System.Threading.Thread.CurrentThread.CurrentCulture.Name.Equals("zh-CN");
        }

        public bool IsMinScreen()
        {
            int height = Screen.PrimaryScreen.Bounds.Height;   //屏幕的高度
            int width = Screen.PrimaryScreen.Bounds.Width;   //屏幕的宽度

            // Area test, not per-side: 1280x800 gives exactly 1,024,000 and passes, while 1024x768
            // gives 786,432 and fails.
            return (1024 * 1000 <= width * height);
        }

        //检测   主机名  端口
        public bool Check(string hostName, int[] ports, out string message)
        {
            // Each ServerList entry is "host" or "host:port", with port 80 when no colon is
            // present.
            message = string.Empty;
            string[] ss = ConstOperation.ServerList;
            foreach (var item in ss)
            {
                string _ip = string.Empty;
                int _port = 80;

                if (item.IndexOf(':') < 0)
                {
                    _ip = item;
                    _port = 80;
                }
                else
                {
                    string[] strs = item.Split(':');
                    _ip = strs[0];
                    // Split keeps only the first two parts, so "a:b:c" tests host "a" on port "b";
                    // a non-numeric port throws, and this method does not catch it.
                    _port = Convert.ToInt32(strs[1]);
                }

                if (TcpTest(_ip, _port) == false)
                {
                    // A failed test only sets message; the loop goes on, the method does not
                    // return false for it, and the HasPermission calls below assign message again.
                    message = string.Format("服务器{0}端口{1}被禁用", _ip, _port);
                }
            }
            //判断阿里云
            var ey = OSSTrans.Endpoint;
            // The OSS endpoint is always tested on port 80.
            if (TcpTest(ey, 80) == false)
            {
                message = string.Format("阿里云服务器{0}端口{1}被禁用", ey, 80);
            }

            //文件
            //用户权限
            string rootPath = AppDomain.CurrentDomain.BaseDirectory;
            // HasPermission's detailed reason is replaced with a generic text.
            if (!HasPermission(rootPath, out message))
            {
                message = "安装路径权限不足。";
                return false;
            }
            // Cache candidate two GetParent levels above the application base directory.
            string userPath = Directory.GetParent(Directory.GetParent(rootPath).FullName).FullName;
            if (!HasPermission(userPath, out message))
            {
                message = "文件缓存路径权限不足。";
                return false;
            }

            return true;
        }

        //检测   主机名  端口
        public bool CheckPort( out string message)
        {
            // Stops at the first server that fails the TCP test, logs it and returns false; any
            // exception, including a bad port number, becomes the message.
            message = string.Empty;
            try
            {
                string[] ss = ConstOperation.ServerList;
                foreach (var item in ss)
                {
                    string _ip = string.Empty;
                    int _port = 80;

                    if (item.IndexOf(':') < 0)
                    {
                        _ip = item;
                        _port = 80;
                    }
                    else
                    {
                        string[] strs = item.Split(':');
                        _ip = strs[0];
                        _port = Convert.ToInt32(strs[1]);
                    }

                    if (TcpTest(_ip, _port) == false)
                    {
                        message = string.Format("服务器{0}端口{1}可能被禁用", _ip, _port);//防火墙端口未打开
                        logger.Error(message);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                logger.Error(message);
                return false;
            }
 
        }

        /// <summary>
        /// Like the permission part of Check, but the cache path is ConstOperation.file under the
        /// folder two levels up, and failures are logged with the full path.
        /// </summary>
        private bool FilePer(out string message)
        {
            //文件
            //用户权限
            string rootPath = AppDomain.CurrentDomain.BaseDirectory;
            if (!HasPermission(rootPath, out message))
            {
                message = "安装路径权限不足。";
                logger.Error(string.Format("安装路径{0}权限不足。",rootPath));
                return false;
            }
            string _file = Path.Combine(Directory.GetParent(Directory.GetParent(rootPath).FullName).FullName, ConstOperation.file);
            if (!HasPermission(_file, out message))
            {
                message = "文件缓存路径权限不足。";
                logger.Error(string.Format("缓存路径{0}权限不足。", _file));
                return false;
            }

            return true;
        }


        //检查必要的文件
        private bool HasFile(out string message)
        {
            // Paths are relative to Application.StartupPath; the user message shows only the drive
            // root and the item, while the log gets the full path.
            message = string.Empty;
            string _StartupPath = Application.StartupPath;
            string _PathRoot = Path.GetPathRoot(_StartupPath);
            string _FilePath=string.Empty;

            foreach (var item in FileList)
            {
                 _FilePath = Path.Combine(_StartupPath, item);
                if(!File.Exists(_FilePath))
                {
                    message = string.Format("星河云协作无法运行！\r\n{0}......\\{1}不存在。", _PathRoot, item);
                    logger.Error(string.Format("文件{0}不存在。",_FilePath));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// HasFile runs before FilePer, so a missing file is reported before any permission probe
        /// writes to disk; any exception becomes a generic restart message.
        /// </summary>
        public bool CheckBase(out string message)
        {
            message = string.Empty;
            try
            {
                if (!HasFile(out message))
                {
                    return false;
                }

                if (!FilePer(out message))
                {
                    return false;
                }

            }
            catch (Exception ee)
            {
                logger.Error("Precodition.CheckBase"+ee.Message);
                message = "程序出现异常，请重新启动！";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Recommended-environment test: all three conditions must hold, the first failure
        /// short-circuits, and an exception is logged and treated as false.
        /// </summary>
        public bool CheckOther()
        {
            try
            {
                if (!Win7Last()) return false;

                if (!IsPRCLanguage()) return false;

                if (!IsMinScreen()) return false;
            }catch (Exception ee)
            {
                logger.Error("Precodition.CheckOther" + ee.Message);
                return false;
            }
          

            return true;
        }


        //初始化文件
        private void InitFileList()
        {
            // Relative to the startup folder; HasFile reports only the first missing entry in this
            // order.
            FileList.Add("config\\sys.ini");

            FileList.Add("officeTemp\\doc.doc");
            FileList.Add("officeTemp\\ppt.ppt");
            FileList.Add("officeTemp\\txt.txt");
            FileList.Add("officeTemp\\xls.xls");

            FileList.Add("tools\\CatchScreen.exe");

            FileList.Add("Aliyun.OSS.dll");
            FileList.Add("Apache.NMS.ActiveMQ.dll");
            FileList.Add("Apache.NMS.dll");
            FileList.Add("ChromiumFX.dll");
            FileList.Add("ChromiumWebBrowser.dll");
            FileList.Add("Newtonsoft.Json.dll");

            FileList.Add("TorreLor.Message.exe");
            FileList.Add("TorreLor.Model.dll");
            FileList.Add("TorreLor.UtilsEx.dll");
            FileList.Add("Rd_Cloud.exe.config");
            FileList.Add("Syverio-Dms-Client.exe.config");
            FileList.Add("Restart.bat");
            FileList.Add("SQLite.Interop.dll");
            FileList.Add("updatedms.exe");
            FileList.Add("ICSharpCode.SharpZipLib.dll");
        }

        /// <summary>
        /// On a base failure the error is shown and Environment.Exit(0) ends the process, so
        /// CheckOther runs only after CheckBase passes; the catch rethrows unchanged.
        /// </summary>
        public void Check()
        {
            try
            {
                
                string message = string.Empty;
                if (!CheckBase(out message))
                {
                  
                    FrmAlert.ShowError(message, "星河云协作");
                    Environment.Exit(0);
                }
                if (!CheckOther())
                {
                    FrmAlert.ShowWarning("当前运行环境不是推荐配置，可能会出现显示异常！", "星河云协作");
                }
                
            }
            catch (Exception)
            {
                throw;
            }
        }

        //设置注册表
        public void CheckRegistry()
        {
            try
            {
                // Writes an AppCompatFlags\Layers value under HKEY_CURRENT_USER whose name is the
                // full path of tools\CatchScreen.exe and whose data is "~ HIGHDPIAWARE", the
                // compatibility layer for high-DPI awareness; errors are only logged.
                Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;//获取HKEY_CURRENT_USER目录下的本地注册表连接
                Microsoft.Win32.RegistryKey softWarey = currentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\AppCompatFlags\\Layers");
                if (softWarey == null) return;

                // The path ends with a backslash, so plain concatenation gives a full file path.
                string _path = GetCurrentPath();
                softWarey.SetValue(_path + "tools\\CatchScreen.exe", "~ HIGHDPIAWARE");

                softWarey.Close();
            }
            catch (Exception e)
            {
                logger.Error("前置写入注册表：Precodition\\CheckRegistry"+e);
            }
        }


        //获取exe文件所在的路径
        public  string GetCurrentPath()
        {
            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            // Cuts Location at the last backslash and adds one back, e.g. "C:\App\Client.exe"
            // becomes "C:\App\"; this is the folder of the assembly containing this class.
            string _path = thisExe.Location.Remove(thisExe.Location.LastIndexOf("\\")) + "\\";//文件所在完整路径

            return _path;
        }
    }

}
