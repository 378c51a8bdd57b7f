/*
 * Holds process-wide settings and shared state as public static members. The URL methods build
 * addresses from Util.ToolUtils.getServerIp at each call. Many settings come in pairs of a key
 * name and a default value, such as PAYURLKEY with PAYURL or MsgMq_FailoverUrl_Key with
 * MsgMq_FailoverUrl. Other fields carry runtime state: login times, current project ids, counters,
 * the shared browser and open-file tracking. Any code can read or write these fields. The only
 * coordination offered is isShowProcessLock.
 */
using Alphaleonis.Win32.Filesystem;
using Chromium.WebBrowser;
using TorreLor.Client.Module;
using TorreLor.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

namespace TorreLor.Client.Common
{
    /// <summary>
    /// Every member is static, so an instance of this class carries no state of its own and all
    /// values are shared by the whole process.
    /// </summary>
    public class ConstOperation
    {
        /// <summary>
        /// Reflection gives the declaring type, so the logger is named by this class's full name,
        /// TorreLor.Client.Common.ConstOperation.
        /// </summary>
        public static readonly ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

        #region 系统参数

        /// <summary>
        /// 全局变量，用于区分HTML页面请求的方法
        /// </summary>
        public static string ParaModelName = "torrelor_name";
        /// <summary>
        /// Parameter names, together with ParaModelName above, that tell which model and method an
        /// HTML page request targets.
        /// </summary>
        public static string ParaModelMethod = "torrelor_method";
        public static string ParaToken = "torrelor_token";
        public static string loginType = "login_type";
        public static string loginTypeValue = "pcclient";
        public static string ParaTokenValue = "";
        public static string getUrl()
        {
            return "http://" + Util.ToolUtils.getServerIp() + "/entrance";
        }

        public static string getHelpUrl()
        {
            return "http://" + Util.ToolUtils.getServerIp() + "/torrelor/help/question.jsp";
        }

        public static string getStaticResource()
        {
           
            return $"http://{Util.ToolUtils.getServerIp()}/app/main.html";
        }

        /// <summary>
        /// Path here is the AlphaFS type from Alphaleonis.Win32.Filesystem, since System.IO is not
        /// imported; the result is the folder of the running executable.
        /// </summary>
        public static string getInstallPath()
        {
            return Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
        }
        /// <summary>
        /// 官方宝藏的连接
        /// </summary>
        public static readonly string CheckTreasureUrl = "https://check.example/projectManager/index/#/?ciphertext=";

        /// <summary>
        /// 二郎神软件的官方网址
        /// </summary>
        public static string ErlangShenUrl = "http://doc.example/cloud";

        /// <summary>
        /// LoginTime
        /// </summary>
        public static DateTime LoginTime;

        public static string ServiceTime;

        public static DateTime LoadHomeMsgTime;
        /// <summary>
        /// 两次登录间隔时间
        /// </summary>
        public static int LOGIN_INTERVAL = 7;

        /// <summary>
        /// full_cache 与缩率图
        /// </summary>
        public static bool FULL_CACHE = false;
        /// <summary>
        /// Starts at zero and is not changed by any code in this class.
        /// </summary>
        public static int LOAD_COUNT = 0;
        public static bool IS_REFRESH = false;
        public static string OLD_PI_ID = "";
        public static string OLD_PROJ_ID = "";
        /// <summary>
        /// FILE_INDEX_SWITCH holds the text "false" rather than a bool, so readers must compare it
        /// as a string.
        /// </summary>
        public static string FILE_INDEX_SWITCH_KEY = "file_index_switch";
        public static string FILE_INDEX_SWITCH = "false";

        /// <summary>
        /// sync_time_start and sync_time_end bound a range whose start is half its end; units are
        /// not stated here.
        /// </summary>
        public static int msg_taolun = 3000, msg_personal = 6000, msg_number = 6000,
                base_data = 30000, sync_time_start = 90000, sync_time_end = 180000;
        /// <summary>
        /// 单个文件或目录下最大请求数
        /// </summary>
        public static int HttpRequestNumbers = 500;
        /// <summary>
        /// 最大内存警告线：单位 字节。当前350M
        /// </summary>
        public static int MaxMemoryWarning = 350 * 1024 * 1024;

        public static string uploadLogUrl = "http://203.0.113.10/uploadlog.jsp";

        /// <summary>
        /// 客户端名称
        /// </summary>
        public static string RDClientName = "示例云协作";
        public static string TransUpload = "Upload";
        public static string TransDownload = "Download";
        public static string isPitemOrProject = "isPitemOrProject";
        public static string PITEM = "pitem";
        public static string PROJECT = "project";
        /// <summary>
        /// Created_Proj_Item starts empty and Get_Created_Proj_Item is the key name that goes with
        /// it.
        /// </summary>
        public static string Created_Proj_Item = "";
        public static string Get_Created_Proj_Item = "created_proj_item";
        /// <summary>
        /// The three keys match the three empty values below by position: PI number, project number
        /// and project id.
        /// </summary>
        public static string PUB_PI_NUMBER_KEY = "cloudhome_pi_number";
        public static string PUB_PROJ_NUMBER_KEY = "cloudhome_proj_number";
        public static string PUB_PROJ_ID_KEY = "cloudhome_proj_id";
        public static string PUB_PI_NUMBER = "";
        public static string PUB_PROJ_NUMBER = "";
        public static string PUB_PROJ_ID = "";
        /// <summary>
        /// 远程静态资源json的key
        /// </summary>
        public const string PC_STATIC_RESOURCE_KEY = "pc_static_resource";

        /// <summary>
        /// 远程静态资源json存储的value
        /// </summary>
        public static string PC_STATIC_RESOURCE_VALUE = "";

        /// <summary>
        /// 最大用户技能数量
        /// </summary>
        public static string MAX_SKILLS = "0";


        /// <summary>
        /// 是否请求帮助云页面
        /// </summary>
        public static string QUERY_HELP_PROBLEM = "true";
        public static string KeyOfDatas = "datas";
        public static string KeyOfType = "type";
        public static string Info = "info";
        public static string Error = "error";
        public static string projMemberList = "projMemberList";
        public static string KeyOfCode = "code";
        public static string KeyOfMsg = "message";

        // 强制更新
        public static string NOTMUSTUPDATE = "0";
        /// <summary>
        /// Update modes are kept as the strings "0", "1" and "2", so comparisons must be made on
        /// text.
        /// </summary>
        public static string MUSTUPDATE = "1";

        // 不显示,强制更新
        public static string HIDEMUSTUPDATE = "2";

        public static int UPDATETHENTHIS = 180000;

        public static bool isSystemZoom = false;
        /// <summary>
        /// These messages are const, so their text is copied into each calling assembly at build
        /// time; changing them means rebuilding those callers.
        /// </summary>
        public const string DateDifferent = "您计算机的日期/时间与准确时间误差较大，会造成云协作上传、下载、头像、聊天图片等功能不可用，请及时修改！";
        public const string DateDifferentAgain = "计算机时间与服务器时间误差较大，请修改本地时间后重试";
        public const string InvalidDigest = "校验失败，重试中";
        public const string PathTooLong = "路径名或文件名长度大于系统限制,请选择其它路径";

        /// <summary>
        /// The URL values start empty and are paired with the key names beside them.
        /// </summary>
        public static string GETPAYCODEURL = "";
        public static string GETPAYCODEKEY = "getpaycode";
        public static string PAYURL = "";
        public static string PAYURLKEY = "payurl";
        public static string PAYCODEKEY = "pay_code";

        public static string OssChatMsgImageUrl = "";
        public static string OssImageUrl = "";
        /// <summary>
        /// The key names are const while the matching URL fields are mutable statics that start
        /// empty.
        /// </summary>
        public const string OssChatMsgImageKey = "ossChatMsgImageUrl";
        public const string OssImageKey = "ossImageUrl";
        #endregion


        #region 系统配置文件名
        public static string MessageProcessName = "TorreLor.Message";
        public static string ClientProcessName = "Syverio-Dms-Client"; //Syverio-Dms-Client.exe
        public static string CloseMQConnectionKey = "CloseMQConnectionKey";
        /// <summary>
        /// Nothing ties this flag to the lock below; only code that enters isShowProcessLock before
        /// using the flag is coordinated with other threads.
        /// </summary>
        public static bool isShowProcess = false;
        public static ReaderWriterLockSlim isShowProcessLock = new ReaderWriterLockSlim();

        /// <summary>
        /// A long counter that starts at 1, as its own comment states.
        /// </summary>
        public static long TransFormFileID = 1; //初始值为1
        public static string BucketName = "bucketName";

        public static string MsgMq_FailoverUrl_Key = "mq_failover";
        public static string FileMq_FailoverUrl_Key = "mq_pc_file_failover";
        public static string OnLineMq_FailoverUrl_Key = "online_mq_failover";
        /// <summary>
        /// Each failover default has a key name declared just above it with the same prefix.
        /// </summary>
        public static string MsgMq_FailoverUrl = "tcp://203.0.113.11:61616";//联调IP
        public static string FileMq_FailoverUrl = "tcp://203.0.113.12:61616";  //文件消息
        public static string OnLineMq_FailoverUrl = "tcp://203.0.113.12:55616";  //状态消息
        public static string OnLine_WebsocketServerUrl_Key = "on_off_online_server";
        public static string OnLine_WebsocketServerUrl = "203.0.113.12:31000"; //websocket服务
        public static string OnLine_TcpServerUrl_Key = "online_tcpserver";
        /// <summary>
        /// Only a host is kept here. Its port is held separately in OnLine_TcpPort, which has the
        /// same default value, 31000, as the websocket address.
        /// </summary>
        public static string OnLine_TcpServerUrl = "203.0.113.12"; //tcp服务
        public static int OnLine_TcpPort = 31000;
        /// <summary>YXZ服务端消息IndexKey</summary>
        public static string YXZWebIndexKey = "yxz_web";
        /// <summary>YXZ服务端消息IndexValue</summary>
        public static string YXZWebIndexValue = "";
        /// <summary>修改会话了读取遥小检客户端的key，遥小检查询接口，统一使用的会话端口和地址，与收到的心跳消息一致</summary>
        public static string YXZOperativeServerKey = "filetip_service_url";
        /// <summary>静态参数值，服器IP，心跳消息失效时，作为默认的会话通信地址缓存用</summary>
        public static string YXZOperativeServer = "";
        /// <summary>
        /// Set from the local clock when the type is first initialized and formatted with the
        /// current culture, so it is not a server value at that point.
        /// </summary>
        public static string ServerDateTime = DateTime.Now.ToString(); //服务器时间
        public static string Faqrobot_Url = "";
        public static string Faqrobot_UrlKey = "faqrobot_url";
        /// <summary>
        /// 服务器端存储状态信息
        /// </summary>
        public static string KeyOfMulti = "MultiRecoders";
        public static string KeyOfStatus = "status";
        public static string KeyOfExtend = "extend";

        /// <summary>
        /// 各种场景的服务器列表
        /// </summary>
        public static string[] ServerList = {
            "203.0.113.13:9001",
            "203.0.113.13:9002"
        };
        /// <summary>
        /// A single host:port value, kept apart from the ServerList array above.
        /// </summary>
        public static string ServerIp = "fi.example:9001";
       

        /// <summary>
        /// File and folder names, such as the ini files for user and login settings.
        /// </summary>
        public static string log = "log", config = "config", userconfig = "user.ini", loginConfig = "loginConfig.ini", fileversion = "docversion.ini",
            userimg = "userimg", file = "Torrelor_file", content = "content", content_modifyFlagFold = "mflag", temp = "temp",
            version = "version", message = "message";

        /// <summary>
        /// Names used as keys for paging ids, page indexes and query status.
        /// </summary>
        public static string KEY_PIDB_PAGEID = "pageId", KEY_COMMONDB_PAGEID = "com_pageId",
            KEY_COMMONDB_DATEFLAG = "dateFlag",
            KEY_COMMONDB_QUERYSTATUS = "commonDBQueryStatus",
            KEY_PIDB_QUERYSTATUS = "piDBQueryStatus", KEY_PIDB_PAGEINDEX = "pageindex",
            KEY_COMMONDB_PAGEINDEX = "comPageindex", KEY_SERVER_METHOD = "serverMethod",
            KEY_RIGHT_PAGEID = "right_pageId";

        public static string image = "image", OPEN = "open", tools = "tools",
       userFreeStatus = "free", userBusyStatus = "busy";
        /// <summary>
        /// Config file names; synconfig is XML while the others are ini files.
        /// </summary>
        public static string sysconfig = "sys.ini", proxyconfig = "proxy.ini", synconfig = "syn.xml", needDelFiles = "sync_tempfiles.ini";
        public static string LocalVersion = "";
        public static string SysVersion = "";
        public static string syncExeName = "RdCloudFileSyncService.exe";

        /// <summary>
        /// Null until assigned, so every reader must check for null before using the browser.
        /// </summary>
        public static Chromium.WebBrowser.ChromiumWebBrowser cwb = null;
        public static Color borderColor = Color.Gray;  //边框颜色

        public static string User_Id = "";
        /// <summary>
        /// A plain List shared statically; List&lt;T&gt; itself does no locking for concurrent
        /// writers.
        /// </summary>
        public static List<string> FileSyncOperate = new List<string>();
        #endregion

        #region 传输列表中，显示广告
        public const string YXZ_ADS_KEY = "yxz_ads";
        /// <summary>
        /// Starts empty; ad entries for the transfer list sit under the YXZ_ADS_KEY key.
        /// </summary>
        public static List<AdModel> AdList = new List<AdModel>();
        #endregion

        #region 打开文件修改状态
        public static bool hasTask = false;

        /// <summary>
        /// Open-file modification flags stored by string key.
        /// </summary>
        public static Dictionary<string, bool> openFrmTxtModify = new Dictionary<string, bool>();

        /// <summary>
        /// The cap of 5 and the current count below are kept apart from the dictionary's own Count;
        /// code here does not keep them in step.
        /// </summary>
        public static int openFrmTxtModifyMaxSize = 5;

        public static int openFrmTxtModifyNowSize = 0;

        #endregion

    }
}
