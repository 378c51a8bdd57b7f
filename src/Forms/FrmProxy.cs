namespace TorreLor.Client.Forms
{
    /// <summary>The proxy settings Global.initProxyConfig reads from proxy.ini; requests use Global.proxy when isOpenProxy.</summary>
    public class FrmProxy
    {
        public static bool isOpenProxy { get; set; }
        public static string Proxy_Address { get; set; }
        public static string Proxy_Port { get; set; }
        public static string Proxy_Name { get; set; }
        public static string Proxy_Password { get; set; }
    }
}
