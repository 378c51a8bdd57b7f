/*
 * Static helpers shared across the client: startup setup of local folders and proxy settings,
 * launching the message process, building paths, reading and updating keys in the system JSON
 * config, marker files beside the executable, resolving message images, and building JSON replies.
 * initAllLocalDirs is the setup entry point. It loads the server list and the proxy into proxy and
 * FrmProxy fields, creates a folder tree next to the executable and a hidden buffer tree in its
 * parent folder, and then reads version values into ConstOperation. Most methods catch their own
 * exceptions and log or ignore them, so callers get default values instead of errors.
 */
using TorreLor.Client.Forms;
using TorreLor.Client.Util;
using TorreLor.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Alphaleonis.Win32.Filesystem;
using TorreLor.Client.Enums;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Dynamic;
using TorreLor.Client.Common.store;
using TorreLor.Model;
using Alphaleonis.Win32;

namespace TorreLor.Client.Common
{
    class Global
    {
        public static string LoginUserId = "";

        /// <summary>
        /// 代理服务器
        /// </summary>
        public static WebProxy proxy = null;

        /// <summary>
        /// 初始化全局文件夹
        /// </summary>
        public static void initAllLocalDirs()
        {
            // Server list and proxy loading have their own try block, so a failure there is
            // dropped silently and does not stop the folders below from being created.
            try
            {
                ToolUtils.initServerList();
                initProxyConfig();
            }
            catch (Exception)
            {
            }
            try
            {
                // getPath folders sit beside the executable. getBufferPath folders sit in the
                // parent of the startup folder and are marked hidden.
                string logdir = getPath(ConstOperation.log);
                if (!Doc.existPath(logdir)) { Directory.CreateDirectory(logdir); }

                string configdir = getPath(ConstOperation.config);
                if (!Doc.existPath(configdir)) { Directory.CreateDirectory(configdir); }

                string userimgdir = getPath(ConstOperation.userimg);
                if (!Doc.existPath(userimgdir)) { Directory.CreateDirectory(userimgdir); }

                //创建filebuffer目录
                string filedir = getBufferPath(ConstOperation.file);
                if (!Doc.existPath(filedir)) { Directory.CreateDirectory(filedir); }

                // Nested names are joined with a backslash before the call, so the content folder
                // is created inside the file folder.
                string contentdir = getBufferPath(ConstOperation.file + "\\" + ConstOperation.content);
                if (!Doc.existPath(contentdir)) { Directory.CreateDirectory(contentdir); }

                //创建content修改标识目录
                String contentModifyFoldPath = Path.Combine(contentdir, ConstOperation.content_modifyFlagFold);
                // The modify-flag folder lives inside the content folder, so it is handled after
                // it.
                if (!Doc.existPath(contentModifyFoldPath)) { Directory.CreateDirectory(contentModifyFoldPath); }

                string tempdir = getBufferPath(ConstOperation.file + "\\" + ConstOperation.temp);
                if (!Doc.existPath(tempdir)) { Directory.CreateDirectory(tempdir); }

                string versiondir = getBufferPath(ConstOperation.file + "\\" + ConstOperation.version);
                if (!Doc.existPath(versiondir)) { Directory.CreateDirectory(versiondir); }

                string messagedir = getPath(ConstOperation.message);
                if (!Doc.existPath(messagedir)) { Directory.CreateDirectory(messagedir); }

                string messageimgdir = getPath(ConstOperation.message + "\\" + ConstOperation.image);
                if (!Doc.existPath(messageimgdir)) { Directory.CreateDirectory(messageimgdir); }

                //项目文件版本文件
                string projfileverfile = getPath(ConstOperation.config + "\\" + ConstOperation.fileversion);
                // Only an empty file is created, and an existing version file is left untouched.
                if (!Doc.existPath(projfileverfile))
                {
                    FileInfo fi = new FileInfo(projfileverfile);
                    //判断文件是否存在
                    if (!fi.Exists)
                    {
                        // CreateText returns an open writer, which is closed at once so the empty
                        // file is not left locked by this process.
                        File.CreateText(projfileverfile).Dispose();
                    }
                }
                // Runs last, once the config folder exists. It catches and logs its own errors, so
                // nothing from it reaches the catch below.
                getSysVersion();
            }catch(Exception ex)
            {
                // A failure skips all folders after the failing step. It is logged and not
                // rethrown.
                ConstOperation.logger.Error(ex);
            }

        }

        /// <summary>
        /// 代理初始化
        /// </summary>
        private static void initProxyConfig()
        {
            try
            {
                //获取所有的代理配置
                Dictionary<string, string> proxys = GetProxyConfig();

                // An empty config leaves proxy null and the FrmProxy fields as they were.
                if (proxys.Count > 0)
                {
                    bool isopenproxy = false;
                    string proxyaddress = "";
                    string proxyport = "";
                    string proxyname = "";
                    string proxypassword = "";

                    // Each key that is present is copied to the matching FrmProxy field. A missing
                    // key leaves that field at its previous value.
                    if (proxys.ContainsKey("Proxy_Address")) { proxyaddress = proxys["Proxy_Address"]; FrmProxy.Proxy_Address = proxyaddress; }
                    if (proxys.ContainsKey("Proxy_Port")) { proxyport = proxys["Proxy_Port"]; FrmProxy.Proxy_Port = proxyport; }
                    if (proxys.ContainsKey("Proxy_Name")) { proxyname = proxys["Proxy_Name"]; FrmProxy.Proxy_Name = proxyname; }
                    if (proxys.ContainsKey("Proxy_Password")) { proxypassword = proxys["Proxy_Password"]; FrmProxy.Proxy_Password = proxypassword; }

                    if (proxys.ContainsKey("isOpenProxy"))
                    {
                        // Convert.ToBoolean accepts true or false in any letter case. Any other
                        // text throws, and the catch logs it with proxy still unset.
                        isopenproxy = Convert.ToBoolean(proxys["isOpenProxy"]); FrmProxy.isOpenProxy = isopenproxy;
                        if (isopenproxy)
                        {
                            // Built from the FrmProxy fields, not the locals. A port that is not
                            // an integer makes int.Parse throw, and proxy stays null.
                            proxy = new WebProxy(FrmProxy.Proxy_Address, int.Parse(FrmProxy.Proxy_Port));

                            // Credentials are set only when a user name is present; an empty name
                            // leaves the proxy without credentials.
                            if (FrmProxy.Proxy_Name.Length > 0)
                            {
                                proxy.Credentials = new NetworkCredential(FrmProxy.Proxy_Name, FrmProxy.Proxy_Password);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ConstOperation.logger.Error("[Login]_initProxyConfig异常：", ex);
            }
        }


        /// <summary>
        /// 启动消息服务
        /// </summary>
        public static void startMessageService()
        {
            try
            {
                // Launches only when HasProcess reports no process of that name, so repeated calls
                // do not start a second copy.
                bool run = TorreLor.Utils.Tools.HasProcess(ConstOperation.MessageProcessName);
                if (!run)
                {
                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConstOperation.MessageProcessName + ".exe");//要启动的程序
                    psi.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;//要启动程序的工作目录
                    // The three failover URLs are passed as a single space-separated argument
                    // string: message, file and online, in that order.
                    psi.Arguments = ConstOperation.MsgMq_FailoverUrl + " " + ConstOperation.FileMq_FailoverUrl + " " + ConstOperation.OnLineMq_FailoverUrl;
                    psi.UseShellExecute = false;//启动进程时是否使用操作系统外壳程序
                    psi.CreateNoWindow = false;//启动的程序是否显示图形界面
                    // Launch failures fall into the empty catch and are ignored.
                    Process.Start(psi);
                }
            }
            catch (Exception)
            {
            }
        }

        public static string getPath(string dirname)
        {
            // Joins the executable's folder and the name with a backslash; the folder need not
            // exist. For example, an executable in C:\App with the name log gives C:\App\log.
            return Path.GetDirectoryName(Application.ExecutablePath) + "\\" + dirname;
        }

        /// <summary>
        /// 获取临时路径
        /// </summary>
        public static string getBufferPath(string dirname)
        {
            // Uses the parent of the startup folder. With startup path C:\App\bin and the name
            // file, the result is C:\App\file.
            string startupPath = Directory.GetParent(Application.StartupPath).ToString();
            string bufferPath = startupPath + "\\" + dirname;
            TorreLor.Client.Util.Doc.createDirs(bufferPath);
            // Hidden is added to the folder's existing attributes on every call, not only when the
            // folder is first created.
            System.IO.FileAttributes attributes = File.GetAttributes(bufferPath);
            File.SetAttributes(bufferPath, attributes | System.IO.FileAttributes.Hidden);
            return bufferPath;
        }

        /// <summary>
        /// 获取系统信息
        /// </summary>
        public static void getSysVersion()
        {
            try
            {
                string sysconfigfile = getPath(ConstOperation.config) + "\\" + ConstOperation.sysconfig;
                string conf = SysConfig.GetConifg(sysconfigfile);
                JObject jo = ToolUtils.getJsonObj(conf);

                // A missing key gives a null token, ToString throws, and the catch logs it. If
                // localversion exists but sysversion does not, LocalVersion is updated and
                // SysVersion keeps its old value.
                ConstOperation.LocalVersion = jo["localversion"].ToString();
                ConstOperation.SysVersion = jo["sysversion"].ToString();
            }
            catch (Exception ex)
            {
                ConstOperation.logger.Error(ex);
            }
        }

        /// <summary>
        /// 获取本机代理服务器配置
        /// </summary>
        public static Dictionary<string, string> GetProxyConfig()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            try
            {
                // Returns an empty dictionary when the proxy file is absent or reading fails.
                string proxyfile = getPath(ConstOperation.config) + "\\" + ConstOperation.proxyconfig;
                bool isexist = Doc.existPath(proxyfile);
                if (isexist)
                {
                    // The settings are one JSON object of string values stored under key Config in
                    // section System, with keys such as Proxy_Port and isOpenProxy.
                    string context = SysConfig.ReadValue(proxyfile, "System", "Config");
                    dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(context);
                }
            }catch(Exception e)
            {
                ConstOperation.logger.Error(e);
                return dic;
            }
            return dic; 
        }
        
        /// <summary>
        /// 取消本机代理
        /// </summary>
        public static void SetSysProxy()
        {
            try
            {
                string sysconfigfile = getPath(ConstOperation.config) + "\\" + ConstOperation.sysconfig;
                string conf = SysConfig.GetConifg(sysconfigfile);
                JObject jo = ToolUtils.getJsonObj(conf);
                // Remove returns false without error when the key is absent, so the file is
                // rewritten either way.
                jo.Remove("proxy");
                SysConfig.SetConifg(sysconfigfile, jo.ToString());
            }
            catch (Exception ex)
            {
                ConstOperation.logger.Error(ex);
            }
        }

        /// <summary>
        /// 设置最新系统版本号
        /// </summary>
        public static void setSysVersion(string ver)
        {
            try
            {
                string sysconfigfile = getPath(ConstOperation.config) + "\\" + ConstOperation.sysconfig;
                string conf = SysConfig.GetConifg(sysconfigfile);
                JObject jo = ToolUtils.getJsonObj(conf);
                // The old key is removed first because JObject.Add throws when the key already
                // exists.
                jo.Remove("sysversion");
                jo.Add("sysversion", ver);
                SysConfig.SetConifg(sysconfigfile, jo.ToString());
            } catch (Exception ex)
            {
                ConstOperation.logger.Error(ex);
            }
        }

        /// <summary>
        /// 格式化权限
        /// </summary>
        public static string parsePerms(string perms)
        {
            // Null or empty input returns an empty string, not empty braces.
            if (perms == null || perms.Length == 0)
            {
                return "";
            }
            // Turns a single-quoted list into JSON object text. For example, @'read':1,'edit':0
            // loses the @, gets double quotes and is wrapped in braces, giving
            // {"read":1,"edit":0}.
            perms = perms.Replace("@", "");
            perms = perms.Replace("'", "\"");
            perms = "{" + perms + "}";
            return perms;
        }

        /// <summary>
        /// 初始化用户项目项：用户头像
        /// </summary>
        public static string initUserProjItemImage(string user_img)
        {
            try
            {
                // The literal text null counts as empty and gives an empty string. Any other name
                // is appended to ConstOperation.OssImageUrl, so a.png becomes that prefix followed
                // by a.png.
                if (user_img == null || user_img.Length == 0 || user_img.Equals("null"))
                {
                    user_img = "";
                }
                else
                {
                    user_img = ConstOperation.OssImageUrl + user_img;
                }
                return user_img;
            }
            catch (Exception ex)
            {
                ConstOperation.logger.Error(ex);
                return user_img;
            }
        }

        /// <summary>
        /// 初始化消息项（历史消息）：图片消息 
        /// </summary>
        public static JObject initMessageImage(string pi_id,string proj_id,string user_img)
        {
            JObject jo = new JObject();
            try
            {
                // For an empty name the result holds only user_img, with no status key.
                if (user_img == null || user_img.Length == 0 || user_img.Equals("null"))
                {
                    jo["user_img"] = "";
                }
                else
                {
                    string imgdir = getPath(ConstOperation.message + "\\" + ConstOperation.image);
                    string imgfilepath = imgdir + "\\" + user_img;
                    // Names that resolve outside the image folder, such as ..\x.png, get an empty
                    // user_img and no download.
                    if (!IsInsideFolder(imgdir, imgfilepath))
                    {
                        jo["user_img"] = "";
                    }
                    else if (!Doc.existPath(imgfilepath))
                    {
                        Store store = new Store();
                        // The server path is the project's message-image folder followed by the
                        // name. The store result replaces jo, so its keys go back to the caller.
                        string fileserverpath = Store.getProjMsgImgPath(pi_id, proj_id) + user_img;
                        Dictionary<string, object> dics = new Dictionary<string, object>();
                        dics.Add("localpath", imgfilepath);
                        dics.Add("filepath", fileserverpath);

                        jo = store.DownLoadMsgImgFile(pi_id, Store.MsgImage, dics);
                        // If the store result has no status value, the cast throws and the catch
                        // returns the store object without user_img.
                        bool status = (bool)jo["status"];
                        if (status)
                        {
                            jo["user_img"] = user_img;
                        }
                        else
                        {
                            jo["user_img"] = "";
                        }
                    }
                    else
                    {
                        // A file that already exists locally gives the same shape as a successful
                        // download, with isExist set to true.
                        jo["status"] = true;
                        jo["isExist"] = true;
                        jo["exception"] = "";
                        jo["user_img"] = user_img;
                    }
                }
                return jo;
            }
            catch(Exception ex)
            {
                ConstOperation.logger.Error(ex);
                return jo;
            }
        }

        /// <summary>
        /// 判断路径是否位于指定目录之内
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string path)
        {
            // The trailing separator stops a sibling folder from matching by prefix, and case is
            // ignored. For example, base C:\m\image with path C:\m\image2\a.png gives root
            // C:\m\image\, which is not a prefix, so the result is false.
            string root = Path.GetFullPath(baseDir).TrimEnd('\\', Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 获取json参数
        /// </summary>
        public static Dictionary<string, string> getParams(object param)
        {
            // The cast is outside the try, so an argument that is not a string[,] throws to the
            // caller. A null argument gives an empty dictionary.
            string[,] param_ = (string[,])param;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            try
            {
                if (param_ != null && param_.GetLength(0) > 0)
                {
                    string key = "";
                    string val = "";
                    for (int i = 0; i < param_.GetLength(0); i++)
                    {
                        // Column 0 is the key and column 1 the value. A duplicate key makes Add
                        // throw, and the dictionary keeps only the earlier rows:
                        // {{a,1},{b,2},{a,3}} gives a=1 and b=2.
                        key = param_[i, 0];
                        val = param_[i, 1];
                        dic.Add(key, val);
                    }
                }
            }
            catch (Exception)
            {
            }
            return dic;
        }

        /// <summary>
        /// 组建返回值
        /// </summary>
        public static string buildReturnStr(string datas, string message, string code, string status)
        {
            // With datas [1], message ok, code 200 and status 1, the result is
            // {"<status>":"1","<datas>":[1],"<msg>":"ok","<code>":"200"}, where the key names come
            // from ConstOperation.
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            sb.Append("\"" + ConstOperation.KeyOfStatus + "\":\"" + status + "\",");
            // datas goes into the JSON unquoted, so it must already be valid JSON. The other
            // values are quoted, and only the message is escaped.
            sb.Append("\"" + ConstOperation.KeyOfDatas + "\":" + datas + ",");
            // JsonConvert.ToString adds the quotes itself, and a null message becomes an empty
            // string.
            sb.Append("\"" + ConstOperation.KeyOfMsg + "\":" + JsonConvert.ToString(message ?? "") + ",");
            sb.Append("\"" + ConstOperation.KeyOfCode + "\":\"" + code + "\"");
            sb.Append("}");

            return sb.ToString();
        }

        /// <summary>
        /// （弃用了）是否存在饿浪神标识文件
        /// </summary>
        [Obsolete]
        public static bool IsExistElangshenAd()
        {
            try
            {
                // The marker file sits beside the executable. Any error counts as present, so
                // callers act as if the marker already exists.
                string flagpath = getPath("elangshen.ad");
                bool isexist = File.Exists(flagpath);
                return isexist;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// （弃用了）创建饿浪神标识文件
        /// </summary>
        [Obsolete]
        public static void createElangshenFlag()
        {
            try
            {
                string flagpath = getPath("elangshen.ad");
                bool isexist = File.Exists(flagpath);
                if (!isexist)
                {
                    // Writes the file name as its content; later checks look only at whether the
                    // file exists.
                    File.AppendAllText(flagpath, "elangshen.ad");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 是否存在在线客服标识文件
        /// </summary>
        public static bool IsExistOnlineServiceAd()
        {
            try
            {
                // Same marker check with its own file name, and an error again reports true.
                string flagpath = getPath("onlineservice.ad");
                bool isexist = File.Exists(flagpath);
                return isexist;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// 创建在线客服标识文件
        /// </summary>
        public static void createOnlineServiceFlag()
        {
            try
            {
                string flagpath = getPath("onlineservice.ad");
                bool isexist = File.Exists(flagpath);
                if (!isexist)
                {
                    // Created only once; later calls find the file and do nothing.
                    File.AppendAllText(flagpath, "onlineservice.ad");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// （弃用了）软件首页提醒
        /// </summary>
        [Obsolete]
        public static bool HasMainTip()
        {
            // Starts as false, which is also what an error returns.
            bool mainTip = false;
            try
            {
                string sysconfigfile = getPath(ConstOperation.config) + "\\" + ConstOperation.sysconfig;
                string conf = SysConfig.GetConifg(sysconfigfile);
                JObject jo = ToolUtils.getJsonObj(conf);
                JToken jt = jo["hasmaintip"];
                // True when the key is missing, empty, or equal to true in any letter case. Any
                // other value gives false.
                if (jt == null || string.IsNullOrEmpty(jt.ToString()) || jt.ToString().ToLower().Equals("true"))
                {
                    mainTip = true;
                }
            }
            catch (Exception ex)
            {
                ConstOperation.logger.Error(ex);
            }
            return mainTip;
        }

        /// <summary>
        /// （弃用了）设置软件首页提醒
        /// </summary>
        [Obsolete]
        public static void SetMainTip()
        {
            try
            {
                string sysconfigfile = getPath(ConstOperation.config) + "\\" + ConstOperation.sysconfig;
                string conf = SysConfig.GetConifg(sysconfigfile);
                JObject jo = ToolUtils.getJsonObj(conf);
                jo.Remove("hasmaintip");
                // Stores the text false, which HasMainTip then reads as no tip.
                jo.Add("hasmaintip", "false");
                SysConfig.SetConifg(sysconfigfile, jo.ToString());
            }
            catch (Exception ex)
            {
                ConstOperation.logger.Error(ex);
            }
        }

        /// <summary>
        /// 我的网盘提示
        /// </summary>
        public static bool HasMyDiskTip()
        {
            bool mainTip = false;
            try
            {
                string sysconfigfile = getPath(ConstOperation.config) + "\\" + ConstOperation.sysconfig;
                string conf = SysConfig.GetConifg(sysconfigfile);
                JObject jo = ToolUtils.getJsonObj(conf);
                JToken jt = jo["hasmydisktip"];
                // Same rule as HasMainTip: a missing or empty key shows the tip, so it appears
                // until SetMyDiskTip has run.
                if (jt == null || string.IsNullOrEmpty(jt.ToString()) || jt.ToString().ToLower().Equals("true"))
                {
                    mainTip = true;
                }
            }
            catch (Exception ex)
            {
                ConstOperation.logger.Error(ex);
            }
            return mainTip;
        }

        /// <summary>
        /// 设置我的网盘提示
        /// </summary>
        public static void SetMyDiskTip()
        {
            try
            {
                string sysconfigfile = getPath(ConstOperation.config) + "\\" + ConstOperation.sysconfig;
                string conf = SysConfig.GetConifg(sysconfigfile);
                JObject jo = ToolUtils.getJsonObj(conf);
                jo.Remove("hasmydisktip");
                // Removed before adding because Add throws on an existing key. The text false
                // turns the tip off for HasMyDiskTip.
                jo.Add("hasmydisktip", "false");
                SysConfig.SetConifg(sysconfigfile, jo.ToString());
            }
            catch (Exception ex)
            {
                ConstOperation.logger.Error(ex);
            }
        }


        /// <summary>
        /// （弃用）是否存在app标识文件
        /// </summary>
        [Obsolete]
        public static bool IsAppAd()
        {
            try
            {
                // Any error counts as the marker being present.
                string flagpath = getPath("appnew.ad");
                bool isexist = File.Exists(flagpath);
                return isexist;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// （弃用）创建APP标识文件
        /// </summary>
        [Obsolete]
        public static void createAppFlag()
        {
            try
            {
                string flagpath = getPath("appnew.ad");
                bool isexist = File.Exists(flagpath);
                if (!isexist)
                {
                    // Written only when the marker is missing.
                    File.AppendAllText(flagpath, "appnew.ad");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 初始化消息项（历史消息）：图片消息，按指定的本地路径检查图片是否存在
        /// </summary>
        public static JObject initMessageImageNew(string pi_id, string proj_id, string user_img, string localpath)
        {
            JObject jo = new JObject();
            try
            {
                if (user_img == null || user_img.Length == 0 || user_img.Equals("null"))
                {
                    jo["user_img"] = "";
                }
                else
                {
                    // Unlike initMessageImage, the caller's path is used as given, with no check
                    // that it lies inside the message image folder.
                    if (!Doc.existPath(localpath))
                    {
                        Store store = new Store();
                        string fileserverpath = Store.getProjMsgImgPath(pi_id, proj_id) + user_img;
                        Dictionary<string, object> dics = new Dictionary<string, object>();
                        dics.Add("localpath", localpath);
                        dics.Add("filepath", fileserverpath);

                        // localpath is handed to the store as the target. The store result becomes
                        // the returned object, and user_img is set from its status.
                        jo = store.DownLoadMsgImgFile(pi_id, Store.MsgImage, dics);
                        bool status = (bool)jo["status"];
                        if (status)
                        {
                            jo["user_img"] = user_img;
                        }
                        else
                        {
                            jo["user_img"] = "";
                        }
                    }
                    else
                    {
                        // An existing local file returns the same shape as a successful download.
                        jo["status"] = true;
                        jo["isExist"] = true;
                        jo["exception"] = "";
                        jo["user_img"] = user_img;
                    }
                }
                return jo;
            }
            catch (Exception ex)
            {
                ConstOperation.logger.Error(ex);
                return jo;
            }
        }

    }
}
