using TorreLor.Client.Common;
using TorreLor.Utils;
using System;
using System.Collections.Generic;
using System.DirectoryServices.ActiveDirectory;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TorreLor.Client.Util
{
    /// <summary>
    /// Collects machine details for console output and for upload to the server.
    /// </summary>
    public class EnvironmentLocal
    {
        private static ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

        private const String Windows2000 = "5.0";
        private const String WindowsXP = "5.1";
        private const String Windows2003 = "5.2";
        private const String Windows2008 = "6.0";
        private const String Windows7 = "6.1";
        private const String Windows8OrWindows81 = "6.2";
        private const String Windows10 = "10.0";

        /// <summary>
        /// 打印机器相关属性
        /// </summary>
        public static void PrintInfo()
        {
            string osName = GetOSystem();
            string hostName = GetHostName();
            // GetPublicIp can block for up to 20 s per probe URL.
            string publicIP = GetPublicIp();
            string ScreenSize = GetScreenSize();
            string MacAddress = GetMacAddress();
            string IPAddress = GetLocalIPAddress();
            string DomainName = GetDomainName();
            string r = "当前操作系统：" + osName;
            r += "\r\n计算机名称：" + hostName;
            r += "\r\n公网地址：" + publicIP;
            r += "\r\n分辨率：" + ScreenSize;
            r += "\r\n物理地址：" + MacAddress;
            r += "\r\n本机地址：" + IPAddress;
            r += "\r\n所在域：" + DomainName;
            Console.WriteLine(r);
            return;
        }

        /// <summary>
        /// 获得机器相关属性的对象
        /// </summary>
        /// <returns></returns>
        public static EnvironmentModel GetInfo()
        {
            EnvironmentModel model = new EnvironmentModel();
            model.OsName = GetOSystem();
            model.HostName = GetHostName();
            model.PublicIP = GetPublicIp();
            model.ScreenSize = GetScreenSize();
            model.MacAddress = GetMacAddress();
            model.IPAddress = GetLocalIPAddress();
            model.DomainName = GetDomainName();
            return model;
        }

        /// <summary>
        /// 保存机器相关属性
        /// </summary>
        /// <param name="user_id"></param>
        public static void Save(string user_id)
        {
            //启动线程给后台上传机器相关属性
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    EnvironmentModel model = GetInfo();
                    // The left column holds the field names sent to addUserHardwareInfo. The right
                    // column may hold null or empty values from the getters.
                    string[,] strArray = new string[8, 2] { { "user_id", user_id }, { "sys_info", model.OsName }, { "pc_name", model.HostName }, { "mac_info", model.MacAddress }, { "public_address", model.PublicIP }, { "ratio_info", model.ScreenSize }, { "local_address", model.IPAddress }, { "field", model.DomainName } };
                    ServerOperation.doingMethod("UserModel", "addUserHardwareInfo", strArray);
                }
                catch(Exception ex)
                {
                    logger.Error("[EnvironmentLocal]异常：", ex);
                }
            });
        }

        /// <summary>
        /// 获取操作系统类型
        /// </summary>
        /// <returns></returns>
        public static string GetOSystem()
        {
            var osName = "Unknow";

            // Only major and minor are compared, e.g. version 6.1.7601 gives "6.1" and "Windows7".
            // Versions not listed give "Unknow".
            string versioninfo = System.Environment.OSVersion.Version.Major.ToString() + "." + System.Environment.OSVersion.Version.Minor.ToString();
            switch (versioninfo)
            {
                case Windows2000:
                    osName = "Windows2000";
                    break;
                case WindowsXP:
                    osName = "WindowsXP";
                    break;
                case Windows2003:
                    osName = "Windows2003";
                    break;
                case Windows2008:
                    osName = "Windows2008";
                    break;
                case Windows7:
                    osName = "Windows7";
                    break;
                case Windows8OrWindows81:
                    osName = "Windows8.OrWindows8.1";
                    break;
                case Windows10:
                    osName = "Windows10";
                    break;
                default:
                    osName = "Unknow";
                    break;
            }
            return osName;
        }

        /// <summary>
        /// 获取机器名称
        /// </summary>
        /// <returns></returns>
        public static string GetHostName()
        {
            var hostName = Dns.GetHostName();
            return hostName;
        }

        /// <summary>
        /// 获取公网地址IP
        /// </summary>
        /// <returns></returns>
        static string GetPublicIp()
        {
            // URLs are tried in order, with a 20 s timeout each. The first one that answers ends
            // the search even when no address matches, returning "". Only exceptions move on to
            // the next URL.
            List<string> _otherNetworkIP = new List<string> { @"http://ip.qq.com/", @"http://pv.sohu.com/cityjson?ie=utf-8", @"http://ip.taobao.com/service/getIpInfo2.php?ip=myip" };
            string strIP = "";
            foreach (var strUrl in _otherNetworkIP)
            {
                try
                {
                    WebRequest webRequest = WebRequest.Create(strUrl);
                    webRequest.Timeout = 20000;
                    WebResponse webResponse = webRequest.GetResponse();
                    Stream s = webResponse.GetResponseStream();
                    if (s != null)
                    {
                        StreamReader streamReader = new StreamReader(s, Encoding.UTF8);
                        string szTempStr = streamReader.ReadToEnd();
                        Regex r = new Regex(@"((25[0-5]|2[0-4]\d|1\d\d|[1-9]\d|\d)\.){3}(25[0-5]|2[0-4]\d|1\d\d|[1-9]\d|[1-9])");
                        Match match = r.Match(szTempStr);
                        strIP = match.Groups[0].Value;
                        s.Close();
                        streamReader.Close();
                    }
                    return strIP;
                }
                catch (Exception e)
                {
                    Console.WriteLine("当前探测URL:" + strUrl + ",错误描述：" + e.ToString());
                }
            }
            return strIP;
        }

        /// <summary>
        /// 获取分配率
        /// </summary>
        /// <returns></returns>
        public static string GetScreenSize()
        {
            try
            {
                // Primary screen only, formatted width*height, e.g. "1920*1080".
                var rect = Screen.PrimaryScreen;
                int h = rect.Bounds.Height;
                int w = rect.Bounds.Width;
                return String.Format("{0}*{1}", w, h);
            }
            catch
            {
                return "UnKnow";
            }

        }

        /// <summary>
        /// 获取本机物理（MAC）地址，
        /// </summary>
        /// <returns></returns>
        public static string GetMacAddress()
        {
            // Only Ethernet-type adapters are checked. The first whose registry PnpInstanceID
            // starts with "PCI" wins, and its address is hex without separators, e.g.
            // "001A2B3C4D5E". Returns null when none qualifies or on any error.
            string strMac = null;
            try
            {
                //获取该计算机的所有网络接口信息
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface adapter in interfaces)
                {
                    //判断是否是以太网接口
                    if (adapter.NetworkInterfaceType.ToString().Equals("Ethernet"))
                    {
                        //获得该网络接口属性的访问对象
                        String keyPath = @"SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}\" + adapter.Id + "\\Connection";

                        Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath, false);

                        if (rk != null)
                        {
                            //取出设备的PnpInstanceID,判断是否是真实网卡
                            string PnpInstanceID = rk.GetValue("PnpInstanceID", "").ToString();

                            //取出设备的媒体类型
                            int mediaSubType = Convert.ToInt32(rk.GetValue("MediaSubType", 0));
                            //过滤非真实网卡
                            if (PnpInstanceID.Length > 3 && PnpInstanceID.Substring(0, 3) == "PCI")
                            {
                                strMac = adapter.GetPhysicalAddress().ToString();
                                String ip = adapter.GetIPProperties().ToString();
                                break;
                            }
                            else
                            {
                                if (mediaSubType == 1) //有线网卡
                                    continue;
                                if (mediaSubType == 2)//无线网卡
                                    continue;
                            }
                        }
                    }
                }

            }
            catch
            {
                strMac = null;
            }

            return strMac;

        }

        /// <summary>
        /// 获取本机的局域网IP地址
        /// </summary>
        /// <returns></returns>
        public static string GetLocalIPAddress()
        {
            // The last IPv4 address of the last Ethernet adapter wins, because each match
            // overwrites strIP. The result is "" when none exists.
            string strIP = "";
            try
            {
                NetworkInterface[] NetWorkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface ni in NetWorkInterfaces)
                {
                    if (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    {
                        IPInterfaceProperties ipProperties = ni.GetIPProperties();

                        UnicastIPAddressInformationCollection ipCollection = ipProperties.UnicastAddresses;

                        foreach (UnicastIPAddressInformation ipadd in ipCollection)
                        {
                            if (ipadd.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                strIP = ipadd.Address.ToString();
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return strIP;
        }

        /// <summary>
        /// 获得域名
        /// </summary>
        /// <returns></returns>
        public static string GetDomainName()
        {
            // Returns "" when the machine is not in a domain or the lookup fails.
            string name = "";
            try
            {
                name = Domain.GetComputerDomain().Name;
            }
            catch (ActiveDirectoryObjectNotFoundException ex)
            {
                //未加入域
            }
            catch (Exception ex)
            {
            }
            return name;
        }
    }

    /// <summary>
    /// Plain holder filled by EnvironmentLocal.GetInfo.
    /// </summary>
    public class EnvironmentModel
    {
        public string OsName { get; set; }       //操作系统
        public string HostName { get; set; }     //计算机名称
        public string PublicIP { get; set; }     //公网IP地址
        public string ScreenSize { get; set; }   //分辨率
        public string MacAddress { get; set; }   //物理地址
        public string IPAddress { get; set; }    //本机地址
        public string DomainName { get; set; }   //所在域

    }

}
