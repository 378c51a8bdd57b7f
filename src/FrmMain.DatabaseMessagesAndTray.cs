/*
 * Bridges the embedded page scripts and the desktop side of the main window. Calls from the page
 * open files and images, send images, query invites and change message roles, and results go back
 * as named script events through cw.addCSharpToJsEventHandler. Two BackgroundWorkers handle
 * background work: one downloads message images in batches and reports each result to the page,
 * the other flashes the tray icon while the shared hasNoreadMessage flag is set. Startup opens
 * and, if needed, restores the common and per-user SQLite databases, and RecMessage routes
 * incoming pushes by their key prefix. Exit and close handlers save state and then hide or shut
 * down the application.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Forms;
using TorreLor.Client.model;
using TorreLor.Client.model.fileinfo;
using TorreLor.Client.model.msginfo;
using TorreLor.Client.Module.msginfo;
using TorreLor.Client.Module.Popup;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Message;
using TorreLor.Model;
using TorreLor.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using File = Alphaleonis.Win32.Filesystem.File;
using Directory = Alphaleonis.Win32.Filesystem.Directory;

namespace TorreLor.Client
{
    public partial class FrmMain : Form
    {
        #region 本地js调用方法
        /// <summary>
        /// Reads the connection-file fields from a loosely quoted JSON string and opens the preview
        /// on a thread-pool task, with the version label fixed to "v1". The catch only covers the
        /// parsing here; exceptions thrown inside the started task are not caught by it.
        /// </summary>
        public void openConnFile(string conninfo)
        {
            try
            {
                if (conninfo != null)
                {
                    // Turns every single quote into a double quote so the text parses as JSON,
                    // e.g. {'conn_id':'7'} becomes {"conn_id":"7"}; apostrophes inside values are
                    // replaced as well.
                    conninfo = conninfo.Replace("'", "\"");
                    string file_id = "";
                    file_id = ToolUtils.getJson(conninfo, "conn_id");
                    string pi_id = ToolUtils.getJson(conninfo, "pi_id");
                    string proj_id = ToolUtils.getJson(conninfo, "proj_id");
                    string name = ToolUtils.getJson(conninfo, "name");
                    string path = ToolUtils.getJson(conninfo, "path");
                    string rev = ToolUtils.getJson(conninfo, "version");
                    string size = ToolUtils.getJson(conninfo, "size");
                    Task.Factory.StartNew(() =>
                        {
                            FilePreview f = new FilePreview();
                            f.previewConnFile(pi_id, proj_id, file_id, name, path, "v1", rev, size, null);
                        });
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Passes the id to the page as a one-element argument array under the cstojs_DelUrlIcon
        /// event.
        /// </summary>
        public void delUrlIcon(string file_id)
        {
            string[] data = new[] { file_id };
            this.cw.addCSharpToJsEventHandler("cstojs_DelUrlIcon", data);
        }
        #endregion

        #region 初始化数据库
        /// <summary>
        /// Opens the shared database and then the per-user database. Each file gets a .bak copy
        /// while it passes DataOperation.DataBaseIsOK and is restored from that copy when it fails.
        /// Any exception in the shared part, including a failed File.Copy there, jumps to the outer
        /// catch, so the personal databases are then not opened or initialised at all.
        /// </summary>
        private void InitDataBase()
        {
            try
            {
                string dbConnectionString = DataOperation.ConnectionString;

                CommonDB = new DbBase(dbConnectionString);
                if (DataOperation.DataBaseIsOK(CommonDB))
                {
                    // Overwrites the backup only after the health check passes, so the .bak always
                    // holds the last file that was judged usable.
                    File.Copy(Application.StartupPath + "\\DmsDataBase.db",
                              Application.StartupPath + "\\DmsDataBase.db.bak",
                              true);
                }
                else
                {
                    // Disposes the failed connection before copying over its file, then opens a
                    // fresh DbBase on the restored file.
                    CommonDB.Dispose();
                    File.Copy(Application.StartupPath + "\\DmsDataBase.db.bak",
                        Application.StartupPath + "\\DmsDataBase.db",
                              true);
                    CommonDB = new DbBase(DataOperation.ConnectionString);
                }

                DataOperation.InitCommonDataTable(CommonDB);

                var userPathString = Path.Combine(Application.StartupPath, ConstOperation.config, "userInfos", main_userId);
                if (!Directory.Exists(userPathString))
                {
                    Directory.CreateDirectory(userPathString);
                }

                string UserFileString = Path.Combine(userPathString, main_userId);

                dbConnectionString = string.Format("Data Source={0}.db;Initial Catalog=main;Integrated Security=True;Max Pool Size=10", UserFileString);
                // All five handles point at the same file. Only PersonalDB is checked, disposed
                // and reopened around a restore; the other four keep the instances created here.
                PersonalDB = new DbBase(dbConnectionString);
                PersonalBaseDataDB = new DbBase(dbConnectionString);
                PersonalPublicSearchDB = new DbBase(dbConnectionString);
                PersonalOtherDB = new DbBase(dbConnectionString);
                PersonalOtherCacheDB = new DbBase(dbConnectionString);
                if (DataOperation.DataBaseIsOK(PersonalDB))
                {
                    try
                    {
                        // The backup copy is best-effort: a failed copy is ignored so table
                        // initialisation still runs.
                        Alphaleonis.Win32.Filesystem.File.Copy(UserFileString + ".db", UserFileString + ".db.bak", true);
                    }
                    catch
                    {

                    }
                }
                else
                {
                    PersonalDB.Dispose();
                    try
                    {
                        // The restore is also best-effort: if there is no .bak, PersonalDB is
                        // simply reopened on the existing file.
                        Alphaleonis.Win32.Filesystem.File.Copy(UserFileString + ".db.bak", UserFileString + ".db", true);
                    }
                    catch
                    {

                    }
                    PersonalDB = new DbBase(dbConnectionString);
                }
                // Runs on whichever PersonalDB instance is current after the check-or-restore step
                // above.
                DataOperation.InitPersonalDataTable(PersonalDB);
            }
            catch (Exception ex)
            {
                logger.Error("InitPersonDataBase:" + ex);
            }
        }

        #endregion

        #region 图片下载 后台线程


        /// <summary>
        /// Hands a JSON array of images to the download worker through the shared field
        /// _Msg_waitdownimage_Str, which DoWork reads. If a batch is already running, this request
        /// is dropped, not queued.
        /// </summary>
        public void loadMesgImage(string imagestr)
        {
            try
            {
                if (!bw_downmsgimg.IsBusy)
                {
                    _Msg_waitdownimage_Str = imagestr;
                    bw_downmsgimg.RunWorkerAsync();
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Downloads each listed image in turn. Each element must carry imageName and ids, and each
        /// result is reported to the page through ProgressChanged. The loop sits inside the try, so
        /// an exception on one element ends the batch without the final "done" report.
        /// </summary>
        private void bw_downmsgimg_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                JArray ja = ToolUtils.getJsonArrayObj(_Msg_waitdownimage_Str);
                if (ja != null && ja.Count > 0)
                {
                    var _imageName = "";
                    var _ids = "";
                    for (int i = 0; i < ja.Count; i++)
                    {
                        // On cancellation the page gets the sentinel "cancel", which
                        // cstojsLoadMesgImage turns into a plain false without calling the page.
                        if (e.Cancel || bw_downmsgimg.CancellationPending)
                        {
                            bw_downmsgimg.ReportProgress(100, @"cancel");
                            bw_downmsgimg.CancelAsync();
                            break;
                        }
                        JObject jo = (JObject)ja[i];
                        _imageName = jo["imageName"].ToString();
                        _ids = jo["ids"].ToString();
                        // The project ids are read from msgInfo on every pass, so if the open
                        // message changes mid-batch, the later images are fetched with the new
                        // ids.
                        string right_pi_id = msgInfo.MsgInfoEx.RightPIID;
                        string proj_id = msgInfo.MsgInfoEx.Proj_id;
                        jo = downloadMsgImage(right_pi_id, proj_id, _imageName);
                        // Copies the caller's ids onto the download result so the page can find
                        // which placeholders to refresh.
                        jo["ids"] = _ids;
                        // The percentage argument is only the element index here; the useful data
                        // is the JSON string in UserState.
                        bw_downmsgimg.ReportProgress(i, jo.ToString());
                    }
                    // The "done" sentinel marks the end of the batch for cstojsLoadMesgImage.
                    bw_downmsgimg.ReportProgress(100, @"done");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        private void bw_downmsgimg_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // UserState is always a string here: either the JSON of one result or one of the
            // sentinels "cancel" or "done".
            string jsonstr = e.UserState.ToString();
            cstojsLoadMesgImage(jsonstr);
        }

        /// <summary>
        /// 异步通知客户端刷新图片，对应正文前台显示图片。
        /// </summary>
        /// <param name="jo"></param>
        /// <returns></returns>
        public bool cstojsLoadMesgImage(string jo)
        {
            // Returns true only when one image result was forwarded to the page, and false for the
            // "cancel" and "done" sentinels.
            bool falg = false;
            if (jo.Equals(@"cancel"))
            {
                return falg;
            }
            bool b = false;
            // Status mapping: status true gives "1"; status false with isExist true gives "0";
            // status false with isExist false gives "2".
            string status = "0"; //0 图片下载失败 1 下载成功 2 图片不存在
            if (!jo.Equals(@"done"))
            {
                string imageName = ToolUtils.getJson(jo, "imageName");
                string ids = ToolUtils.getJson(jo, "ids");
                b = bool.Parse(ToolUtils.getJson(jo, "status"));
                if (b)
                {
                    status = "1";
                }
                else
                {
                    bool IsExist = bool.Parse(ToolUtils.getJson(jo, "isExist"));
                    if (IsExist)
                        status = "0";
                    else
                        status = "2";
                }
                falg = true;
                this.cw.addCSharpToJsEventHandler("cstojs_LoadMesgImage",
                    new[] {imageName, ids, status});
            }
            return falg;
        }

        /// <summary>
        /// 下载正文图片
        /// </summary>
        /// <returns></returns>
        public JObject downloadMsgImage(string right_pi_id, string proj_id, string _msg_imageName)
        {
            // Calls Global.initMessageImage and copies its user_img value into imageName, so
            // callers and the page read the name under the same key they sent.
            JObject jo = new JObject();
            jo = TorreLor.Client.Common.Global.initMessageImage(right_pi_id, proj_id, _msg_imageName);

            jo["imageName"] = jo["user_img"].ToString();
            return jo;
        }

        private void bw_downmsgimg_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {


        }
        #endregion

        #region 托盘消息提示=========新的托盘消息提示=====


        /// <summary>
        /// Starts the tray-flash loop on a new BackgroundWorker. DoWork never returns, so each call
        /// starts another independent loop that drives the same counter.
        /// </summary>
        public void initTuoPanMsgPop()
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;
            bw.DoWork += new DoWorkEventHandler(TuoPanbwbw_DoWork);
            bw.ProgressChanged += new ProgressChangedEventHandler(TuoPanbwbw_ProgressChanged);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(TuoPanbwbw_RunWorkerCompleted);
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Keeps the tray icon in step with hasNoreadMessage. While the flag is set, it reports
        /// every 500 ms and each report swaps the icon, so the icon blinks. Otherwise it forces the
        /// counter even and reports once, showing the normal icon, then waits 1.5 s before checking
        /// again.
        /// </summary>
        private void TuoPanbwbw_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            //1：是否有闪动的开关
            //有闪动判断
            while (true)
            {
                if (hasNoreadMessage)
                {
                    //闪动
                    worker.ReportProgress(100, "");
                }
                else
                {

                    // An even counter makes the next ProgressChanged choose normal.ico, so the
                    // icon settles on the normal image when nothing is unread.
                    hasNoreadMessage_count = 2;
                    worker.ReportProgress(100, "");
                    Thread.Sleep(1000);
                }
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Chooses the icon by the counter's parity and then advances it. With the counter at 2 it
        /// shows normal.ico and moves to 3; the next tick shows qian.ico and moves to 4, and so on.
        /// A new Icon is loaded from the image folder on each tick, and any failure, such as a
        /// missing file, is ignored so the current icon stays.
        /// </summary>
        private void TuoPanbwbw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                string tuopanIco = "";
                if (hasNoreadMessage_count % 2 == 0)
                {
                    tuopanIco = "normal.ico";
                }
                else
                {
                    tuopanIco = "qian.ico";
                }
                hasNoreadMessage_count++;
                string _config_img_path = Global.getPath(@"image") + @"\" + tuopanIco;
                icon_tuopan.Icon = new Icon(_config_img_path);
            }
            catch (Exception ex)
            {
            }
        }

        private void TuoPanbwbw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        #endregion

        #region cstojs_CheckInviteMsg(有邀请消息未处理)
        /// <summary>
        /// 有邀请消息未处理
        /// </summary>
        /// <returns></returns>
        public bool CheckInviteMsg()
        {
            // Loads every invite row whose opera_status equals MsgParameter.OPERA_STATUS_NO from
            // the personal database; any row at all makes the method return true.
            string strwhere = string.Format("select * from ProjInviteMsgInfo where opera_status ='{0}'",
                MsgParameter.OPERA_STATUS_NO);
            List<ProjInviteMsgInfo> projInviteMsgInfo_list;
            projInviteMsgInfo_list = PersonalDB.DbConnecttion.Query<ProjInviteMsgInfo>(strwhere).ToList();
            if (projInviteMsgInfo_list != null && projInviteMsgInfo_list.Count > 0)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region 图片操作 获得下载图片

        /// <summary>
        /// 图片操作:获得图片。还需要加载到html中，根据下载的结果来加载
        /// </summary>
        /// <param name="op_type">操作类型</param>
        /// <returns></returns>
        public string getImage(string op_type, out string base64Str)
        {
            // For "min" the window is first minimised through the same handler as its minimise
            // button; the capture work and the base64 output are then left to msgInfo.getImage.
            if ("min".Equals(op_type))
            {
                pb_min_Click(pb_min, new EventArgs());
            }
            string json = msgInfo.getImage(op_type, out base64Str);
            return json;
        }
        #endregion

        #region 打开图片

        /// <summary>
        /// 打开图片
        /// </summary>
        /// <param name="src">图片路径</param>
        /// <param name="msg_id">消息编号，在前台重新显示使用</param>
        /// <param name="loadType">判断是加载图片还是打开图片。open:打开；download:下载，为空时为下载</param>
        public void openImage(string src, string msg_id, string loadType)
        {
            try
            {
                // Removes every "../" and turns forward slashes into backslashes. For example,
                // "../img/a.png" becomes "img\a.png" under the message image folder. Anything
                // still escaping the folder, such as "..\", is caught by IsInsideFolder below.
                src = src.Replace("../", "").Replace("/", "\\");
                var msg_imgFolder = ConstOperation.getInstallPath() + @"\message\image\";
                var msg_imgPath = msg_imgFolder + src;
                if (!IsInsideFolder(msg_imgFolder, msg_imgPath))
                {
                    logger.Error("openImage: image path is outside the image folder: " + src);
                    return;
                }
                // A missing file is fetched by its bare file name, which drops any subfolders in
                // src, using the open message's project ids; the download status then decides
                // whether it may be opened.
                var flag = File.Exists(msg_imgPath);
                var jo = new JObject();
                if (!flag)
                {
                    //默认下载在下载目录中
                    string msg_imageName = Path.GetFileName(msg_imgPath);
                    string right_pi_id = msgInfo.MsgInfoEx.RightPIID;
                    string proj_id = msgInfo.MsgInfoEx.Proj_id;
                    jo = downloadMsgImage(right_pi_id, proj_id, msg_imageName);
                    flag = (bool)jo["status"];
                }
                else
                {
                    jo = new JObject();
                    jo["status"] = true;
                    jo["isExist"] = true; ;
                    jo["imageName"] = src;
                }
                jo["ids"] = msg_id;
                // Only loadType equal to ConstOperation.OPEN launches the file, wrapped in quotes
                // so paths with spaces survive; any other value just makes sure the image is
                // fetched.
                if (flag && ConstOperation.OPEN.Equals(loadType))
                {
                    ToolUtils.executeCmd("\"" + msg_imgPath + "\"");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        #endregion

        #region 图片另存
        /// <summary>
        /// 图片另存
        /// </summary>
        /// <param name="src">图片路径</param>
        /// <param name="msg_id">消息编号</param>
        public void downImageWhere(string src, string msg_id)
        {
            try
            {
                // Lets the user choose a folder; nothing happens if the dialog is cancelled or
                // returns an empty path.
                ActionDialog(() =>
                {
                    DialogResult dr = folder_downfile.ShowDialog();
                    if (dr == DialogResult.Cancel) { return; }
                    string _on_down_path_selected = folder_downfile.SelectedPath.ToString();
                    if (_on_down_path_selected == null || _on_down_path_selected.Length == 0)
                    {
                        return;
                    }
                    // Applies the same path clean-up as openImage, but the containment check is
                    // against the folder the user chose, not the install folder.
                    src = src.Replace("../", "").Replace("/", "\\");
                    var msg_imgPath = _on_down_path_selected + @"\" + src;
                    if (!IsInsideFolder(_on_down_path_selected, msg_imgPath))
                    {
                        logger.Error("downImageWhere: image path is outside the selected folder: " + src);
                        return;
                    }
                    // If the file already exists in the chosen folder nothing is downloaded;
                    // otherwise initMessageImageNew is given the target path so the image is
                    // written there.
                    var flag = File.Exists(msg_imgPath);
                    var jo = new JObject();
                    if (!flag)
                    {
                        //默认下载在下载目录中
                        string msg_imageName = Path.GetFileName(msg_imgPath);
                        string right_pi_id = msgInfo.MsgInfoEx.RightPIID;
                        string proj_id = msgInfo.MsgInfoEx.Proj_id;
                        jo = TorreLor.Client.Common.Global.initMessageImageNew(right_pi_id, proj_id, msg_imageName, msg_imgPath);
                        flag = (bool)jo["status"];
                    }
                    else
                    {
                        jo = new JObject();
                        jo["status"] = true;
                        jo["isExist"] = true; ;
                        jo["imageName"] = src;
                    }
                    jo["ids"] = msg_id;
                }, "浏览文件夹", true);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        #endregion

        /// <summary>
        /// Resolves both paths to absolute form before comparing, so "..\" segments, mixed
        /// separators and relative parts cannot slip past a plain prefix test. The trailing
        /// separator on the root stops a sibling folder whose name merely begins with the base name
        /// from counting as inside. The comparison ignores case to match Windows path rules.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string fullPath)
        {
            string root = Path.GetFullPath(baseFolder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(fullPath);
            // Example: C:\msg\image\..\x.png resolves to C:\msg\x.png, which does not start with
            // C:\msg\image\, so the method returns false.
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        #region 消息中人员修改身份 voteditor allowsave
        /// <summary>
        /// 消息中人员修改身份
        /// </summary>
        /// <param name="msg_id">消息ID</param>
        /// <param name="pi_id">项目组id</param>
        /// <param name="type">消息类型</param>
        /// <param name="send_id">消息发送者id</param>
        /// <returns>result:true成功，false失败；updatekey:修改主键；updatevalue:修改值；message:提示消息
        /// </returns>
        public string updateMsgType(string msg_id, string pi_id, string type, string send_id)
        {
            // Packs the four arguments into one JObject; msgInfo.updateMsgType does the work and
            // returns the JSON result text described above.
            JObject jo = new JObject();
            jo.Add("msg_id", msg_id);
            jo.Add("pi_id", pi_id);
            jo.Add("type", type);
            jo.Add("send_id", send_id);

            return msgInfo.updateMsgType(jo);
        }
        #endregion

        #region cstojs_AddPro    voteditor inputallow
        /// <summary>
        ///     新建项目
        /// </summary>
        /// <param name="paras">json</param>
        public string addPro(string paras)
        {
            // Passes the page's JSON straight to msgInfo.AddPro and returns its answer unchanged.
            return msgInfo.AddPro(paras);
        }
        #endregion

        #region 接收消息
        /// <summary>
        /// Routes one pushed string by the DmsKeys name it starts with. The tests run in order and
        /// the first match wins; a string with no known prefix is ignored. Replace removes every
        /// occurrence of the key text, not only the leading one, so "LoadHomeMessage{...}" becomes
        /// "{...}".
        /// </summary>
        private void RecMessage(string tempstr, string loginDate)
        {
            object[] data;

            if (tempstr.StartsWith(DmsKeys.ReceiveMessage.ToString()))
            {
                // Sets the static database on ReceiveMessage before each call, so incoming
                // messages are stored in this user's personal database.
                ReceiveMessage.PersonalDB = this.PersonalDB;
                ReceiveMessage.GetMessageFromMq(tempstr.Replace(DmsKeys.ReceiveMessage.ToString(), ""), loginDate);
            }
            else if (tempstr.StartsWith(DmsKeys.LoadHomeMessage.ToString()))
            {
                //加载最新消息动态
                if (!string.IsNullOrEmpty(tempstr))
                {
                    tempstr = tempstr.Replace(DmsKeys.LoadHomeMessage.ToString(), "");
                    messageService.LoadHome(tempstr);
                }
            }
            else if (tempstr.StartsWith(DmsKeys.LoadProjectMessage.ToString()))
            {
                //加载项目最新消息动态
                if (!string.IsNullOrEmpty(tempstr))
                {
                    tempstr = tempstr.Replace(DmsKeys.LoadProjectMessage.ToString(), "");
                    // The home, project and personal feeds all go to messageService.LoadHome; only
                    // the group feed uses LoadGroup.
                    messageService.LoadHome(tempstr);
                }
            }
            else if (tempstr.StartsWith(DmsKeys.LoadPersonalMessage.ToString()))
            {
                //加载个人最新消息动态
                if (!string.IsNullOrEmpty(tempstr))
                {
                    tempstr = tempstr.Replace(DmsKeys.LoadPersonalMessage.ToString(), "");
                    messageService.LoadHome(tempstr);
                }
            }
            else if (tempstr.StartsWith(DmsKeys.LoadGroupMessage.ToString()))
            {
                //客户端如果查看某人消息时，需要加载数据库消息；
                if (!string.IsNullOrEmpty(tempstr))
                {
                    tempstr = tempstr.Replace(DmsKeys.LoadGroupMessage.ToString(), "");
                    messageService.LoadGroup(tempstr);
                }
            }
            else if (tempstr.StartsWith(DmsKeys.MessageCount.ToString()))
            {
                //客户端收到消息
                if (!string.IsNullOrEmpty(tempstr))
                {
                    tempstr = tempstr.Replace(DmsKeys.MessageCount.ToString(), "");
                    // Only the KeyOfDatas field of the payload is forwarded, both to msgFlicker
                    // and to the page's message counter.
                    string numberAllStr = Tools.getJson(tempstr, ConstOperation.KeyOfDatas);
                    msgFlicker(numberAllStr);
                    data = new[] { numberAllStr };
                    this.cw.addCSharpToJsEventHandler("cstojs_SetMsgNum", data);
                }
            }
            else if (tempstr.StartsWith(DmsKeys.OpenSendMessage.ToString()))
            {
                // Open and close use the same script event and differ only in the argument, "1" or
                // "0".
                data = new[] { "1" };
                this.cw.addCSharpToJsEventHandler("csojs_OpenSendMsg", data);
            }
            else if (tempstr.StartsWith(DmsKeys.CloseSendMessage.ToString()))
            {
                data = new[] { "0" };
                this.cw.addCSharpToJsEventHandler("csojs_OpenSendMsg", data);
            }
            else if (tempstr.StartsWith(DmsKeys.OnlineNotice.ToString()))
            {
                //客户端收到消息
                string noticedata = string.Empty;
                if (!string.IsNullOrEmpty(tempstr))
                {
                    tempstr = tempstr.Replace(DmsKeys.OnlineNotice.ToString(), "");
                    noticedata = tempstr;
                }
                // OnLineNotice is called even when the payload is empty, because it supplies its
                // own fallback data.
                OnLineNotice(noticedata);
            }
        }
        /// <summary>
        /// 消息闪动
        /// </summary>
        /// <param name="data">数量</param>
        public void msgFlicker(string data)
        {
        }

        #endregion

        #region 消息模块==选择发送图片(发送一张图片)
        /// <summary>
        /// 消息模块==选择发送图片(发送一张图片)
        /// </summary>
        /// <param name="base64Str">返回图片信息</param>
        /// <returns></returns>
        public string msg_sendimg(out string base64Str)
        {
            // Lets the user pick one image and checks it. It then copies the image into the
            // message image folder under a random name and makes a thumbnail. The random file name
            // is returned as the message body, or "" if the user declines or any check or copy
            // fails. base64Str is filled only when a new thumbnail was written.
            base64Str = "";
            string msgBody = "";
            DialogResult dr = msg_selectimg.ShowDialog();
            if (dr == DialogResult.OK)
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(msg_selectimg.FileName);
                // The limit is in megabytes: with maxImageSize 5 the cap is 5 × 1024 × 1024 =
                // 5,242,880 bytes, and a file one byte larger is rejected.
                if (fi.Length > ImageOpera.maxImageSize * 1024 * 1024)
                {
                    Forms.FrmAlert.ShowWarning("发送图片大小不能超过5M！");
                    return "";
                }
                if (!ImageIsOk(msg_selectimg.FileName))
                {
                    Forms.FrmAlert.ShowWarning("发送图片不是标准图片！");
                    return "";
                }
                bool continueFalg = FrmAlert.ShowConfirm("是否立即发送图片？");
                if (!continueFalg)
                {
                    return msgBody;
                }
                string choosePath = msg_selectimg.FileName.ToString();
                //新的图片
                string randomRename = ToolUtils.getRandomId();
                // The new name is a random id plus the type text Doc.getDocType returns for the
                // source path, so repeated sends of the same file never collide.
                string randomImageName = randomRename + "." + Doc.getDocType(choosePath);
                string sendFile = Global.getPath(ConstOperation.message + @"\" + ConstOperation.image) + @"\" + randomImageName;
                try
                {
                    // File.Copy without overwrite throws if the target exists. On failure the name
                    // is cleared, so the method returns "" after the thumbnail attempt.
                    File.Copy(choosePath, sendFile);
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    ExAlert.GetInstance().ShowAlert("出现异常，请重试！", this);
                    randomImageName = "";
                }

                //文件生成缩略图
                try
                {
                    // The thumbnail sits beside the copy, named ImageOpera.thumbFlag followed by
                    // the image name.
                    string thumbimgPath = Global.getPath(ConstOperation.message + @"\" + ConstOperation.image) +
                                            @"\" + ImageOpera.thumbFlag + randomImageName;
                    if (!File.Exists(thumbimgPath))
                    {
                        // MakeThumbnailByMultiple reports success; the thumbnail is encoded as
                        // base64 for the page only when it was written.
                        bool a = ImageOpera.MakeThumbnailByMultiple(sendFile, thumbimgPath, 200L);
                        if (a)
                        {
                            base64Str = ToolUtils.ImageBase64String(thumbimgPath);
                        }
                    }

                }
                catch (Exception e)
                {
                    logger.Error("选择图片生成缩略图失败。" + e);
                }
                msgBody = randomImageName;
            }
            return msgBody;
        }

        /// <summary>
        /// Decides whether a file is an image by its first two bytes, read as one UInt16 in the
        /// machine's little-endian order. Only the four listed codes are accepted. A file shorter
        /// than two bytes makes BitConverter throw, and that, like any read failure, is logged and
        /// returns false.
        /// </summary>
        private bool ImageIsOk(string fileName)
        {
            //false非图片
            try
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader r = new BinaryReader(fs))
                    {
                        //真正判断是否为真实图片的是文件头，而不是扩展名
                        byte[] b = new byte[2];
                        b = r.ReadBytes(2);
                        int typeCode = BitConverter.ToUInt16(b, 0);
                        if (typeCode == 0xD8FF |
                            typeCode == 0x4D42 |
                            typeCode == 0x4947 |
                            typeCode == 0x5089
                            )
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }
        #endregion


        #region 右下角图标闪烁的消息提示

        /// <summary>
        /// Places the popup above the tray icon. It is shifted left of the icon's left edge by half
        /// its width and sits 4 px above the icon's top. Example: icon at X 1800, Y 1040 with a
        /// 300×200 popup gives x 1650, y 836. On a 1920-wide working area 1650 + 300 exceeds the
        /// width, so x is clamped to 1616. The left and top edges are not clamped.
        /// </summary>
        private void ChangeLocation()
        {
            if (frmNotify == null || frmNotify.IsDisposed) return;
            Rectangle r = NotifyIconHelper.GetIconRect(this.icon_tuopan);
            int x = r.X - frmNotify.Width / 2;
            int y = r.Y - frmNotify.Height - 4;
            int workWidth = SystemInformation.WorkingArea.Width;
            if (x + frmNotify.Width > workWidth)
            {
                x = workWidth - frmNotify.Width - 4;
            }
            frmNotify.Location = new Point(x, y);
        }

        /// <summary>
        /// 修改消息提示对话框显示的用户名称
        /// </summary>
        public void ChangeTipUserName()
        {
            if (frmNotify == null || frmNotify.IsDisposed) return;
            frmNotify.SetUserName();
        }

        /// <summary>
        /// Runs notifyIconClick, then tells the page which message to jump to: id, lower-case type
        /// name, team id and project id.
        /// </summary>
        private void frmNotify_Click(object sender, LocationEventArgs e)
        {
            notifyIconClick();
            this.cw.addCSharpToJsEventHandler("cstojs_LocationFromMessageTip", new[] { e.MessageID, e.MessageType.ToString().ToLower(), e.ProjectTeamID, e.ProjectID });
        }

        private void frmNotify_MouseChange(bool isInIcon, bool isInTip)
        {
            // Shows the tip only when the pointer is on the icon, there is something to show and
            // the tip is hidden, then positions it, since ChangeLocation needs the shown size. It
            // hides only when the pointer is in neither place, so moving from the icon onto the
            // tip keeps it open.
            if (isInIcon && frmNotify.HasMessage() && !frmNotify.Visible)
            {
                frmNotify.Show();
                ChangeLocation();
            }
            else if (!isInIcon && !isInTip)
            {
                frmNotify.Hide();
            }
        }

        private void frmNotify_MessageCountChange(bool isFlick)
        {
            // This flag is what the tray-flash loop polls to decide between blinking and the
            // normal icon.
            hasNoreadMessage = frmNotify.HasMessage();
        }

        /// <summary>
        /// 解析新消息内容
        /// </summary>
        /// <param name="data"></param>
        private MessageBody ParseContent(string data)
        {
            // Builds the popup entry from message JSON and throws when content is empty. ID
            // prefers msg_pid over msg_id, so msg_pid "p9" with msg_id "m3" gives "p9". Common
            // types become System messages. The type text "projiect", or any file_name, marks a
            // project message. Everything else is treated as a project-group item. Name and logo
            // come from the cache and stay unset on a cache miss.
            string content = ToolUtils.getJson(data, "content");
            if (string.IsNullOrEmpty(content))
            {
                throw new Exception("message data is empty");
            }
            string type = ToolUtils.getJson(data, "type");
            string piid = ToolUtils.getJson(data, "pi_id");
            string pid = ToolUtils.getJson(data, "proj_id");
            string msgid = ToolUtils.getJson(data, "msg_id");
            string msgpid = ToolUtils.getJson(data, "msg_pid");
            type = type.ToLower();
            MessageBody message = new MessageBody();
            message.PIID = piid;
            message.PID = pid;
            message.ID = string.IsNullOrEmpty(msgpid) ? msgid : msgpid;
            if (!string.IsNullOrEmpty(type) && CommonMessage.IsCommon(type))
            {
                message.MessageType = MessageType.System;
                message.Name = "系统消息";
            }
            else
            {
                // The type is compared after lower-casing against the literal "projiect" as
                // written; the presence of file_name alone also selects this branch.
                if (type.Equals("projiect") || !string.IsNullOrEmpty(ToolUtils.getJson(data, "file_name")))
                {
                    message.MessageType = MessageType.Me;
                    Project_info projectinfo = Cache.getProject(piid, pid);
                    if (projectinfo != null)
                    {
                        string imagePath = Global.getPath(ConstOperation.userimg) + @"\" + projectinfo.logo;
                        message.ImagePath = imagePath;
                        message.Name = projectinfo.proj_name;
                    }
                }
                else
                {
                    message.MessageType = MessageType.ProjectItem;
                    ExProjItemInfo itemInfo = Cache.getProjItem(piid);
                    if (itemInfo != null)
                    {
                        string imagePath = Global.getPath(ConstOperation.userimg) + @"\" + itemInfo.logo;
                        message.ImagePath = imagePath;
                        message.Name = itemInfo.pi_name;
                    }
                }
            }

            return message;
        }

        /// <summary>
        /// 收到新消息时显示消息弹窗
        /// </summary>
        /// <param name="data"></param>
        public void ShowTipNew(string data)
        {
            try
            {
                // Parse failures, including the empty-content exception, are logged by message
                // text only and no entry is added.
                MessageBody message = ParseContent(data);
                if (message == null)
                {
                    throw new ArgumentNullException();
                }
                frmNotify.Add(message);
            }
            catch (Exception ex)
            {
                logger.Error("[ShowTipNew]-" + ex.Message);
            }
        }
        #endregion

        #region 通知提醒 u_online_notice
        /// <summary>
        /// 在首页=listMember 给群组加载成员在线动态
        /// </summary>
        /// <param name="data">在线数据</param>
        public void OnLineNotice(string data)
        {
            // The payload is normally compressed. If unzipping fails the error is logged and the
            // raw text is used as it is.
            try
            {
                data = ToolUtils.UnZip(data);
            }
            catch (Exception ex)
            {
                logger.Error("数据解压缩出现异常" + ex.Message);
            }

            string bdata;
            // Fallback that marks only the current user online; for user u1 it is "{ 'u1':'1'}",
            // which Json.NET accepts despite the single quotes.
            string temp = "{ '" + main_userId + "':'1'}";

            if (String.IsNullOrEmpty(data))
            {
                data = temp;
            }
            else
            {
                try
                {
                    // Empty text, an object with no properties, or anything that does not parse to
                    // a JObject (a JSON array fails the cast) is replaced by the fallback.
                    JObject jo = (JObject)JsonConvert.DeserializeObject(data);
                    if (jo.Count <= 0)
                    {
                        data = temp;
                    }
                }
                catch
                {
                    data = temp;
                }
            }
            bdata = getJoinMember("");
            // The page receives the online map, the member list from getJoinMember("") and the
            // logged-in user id.
            this.cw.addCSharpToJsEventHandler("cstojs_useronline", new[] { data, bdata, Common.ConstOperation.User_Id });
        }
        #endregion

        #region 其他模块
        /// <summary>
        /// 隐藏弹出右键选择
        /// </summary>
        /// <param name="e"></param>
        public bool hideAllNoRight(EventArgs e)
        {
            // Closes the more-panel and the page's context menu on any click, and returns false
            // only for a right mouse button so callers can stop. An event that is not a
            // MouseEventArgs makes the cast throw, which is swallowed, and the method returns
            // true.
            try
            {
                this.panel_more.Hide();
                cw.addCSharpToJsEventHandler("cstojs_HidePageRightMenu", null);
                if (((MouseEventArgs)e).Button == MouseButtons.Right)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
            }
            return true;
        }

        /// <summary>
        /// 联系客服
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pb_kefu_Click(object sender, EventArgs e)
        {
            consult();
        }

        /// <summary>
        /// 添加版本号
        /// </summary>
        public void getSysVer()
        {
            // Sends the configured version string to the page as a one-element argument array.
            string sysVersion = ConstOperation.SysVersion;
            this.cw.addCSharpToJsEventHandler("cstojs_SetSysVer", new[] { sysVersion });
        }
        #endregion

        #region 托盘菜单操作
        /// <summary>
        /// 托盘菜单显示界面操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsm_show_click(object sender, EventArgs e)
        {
            // A right-click on the tray item stops here, so only other clicks act.
            if (!hideAllNoRight(e))
            {
                return;
            }
            // When the window is locked, the unlock dialog is shown modally and topmost instead of
            // the window. unLockIsOpen is set before ShowDialog so repeated clicks do not open it
            // twice.
            if (islock)
            {
                if (!unLockIsOpen)
                {
                    unLockIsOpen = true;
                    ul.user_id = main_userId;
                    ul.username = main_loginName;
                    ul.TopMost = true;
                    ul.ShowDialog();
                }
            }
            else
            {
                this.Show();
                this.WindowState = FormWindowState.Normal;
                this.Activate();
            }
        }

        /// <summary>
        /// 托盘菜单退出按钮操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>     
        private void tsm_exit_click(object sender, EventArgs e)
        {
            if (!hideAllNoRight(e)) return;
            ExitSystem();
        }

        public void ExitSystem()
        {
            // Pending edits in FilePreview.ModifyFileLifeDic need the user's confirmation before
            // exiting; declining leaves everything running.
            if (FilePreview.ModifyFileLifeDic.Count > 0)
            {
                if (!FrmAlert.ShowConfirm("有正在编辑或正在保存中的文件，是否继续退出？"))
                {
                    return;
                }
            }
            // Hides the window, asks the message connection to close on a background task and then
            // blocks the UI thread for one second before saving the window geometry.
            this.Hide();
            Task.Factory.StartNew(() =>
            {
                MessageCore.Send(ConstOperation.CloseMQConnectionKey);
            });
            System.Threading.Thread.Sleep(1000);
            //保存界面窗体大小
            ToolUtils.saveWinInfo(this.Width, this.Height, this.Top, this.Left, main_userId);
            try
            {
                //异步离线
                Task.Factory.StartNew(() =>
                {
                    // The staff-status update runs on its own task while shutdown continues. The
                    // tray icon and clipboard listener are removed before ToolUtils.ExitSystem
                    // ends the process.
                    Module.Popup.Personal.changeProdStaffStatus(this.main_userId, "2", "on");
                });
                this.icon_tuopan.Visible = false;
                Common.Win32.RemoveClipboardFormatListener(this.Handle);
                ToolUtils.ExitSystem();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        #endregion

        #region 提示信息
        /// <summary>
        /// showError and showmsg anchor the alert to the FrmMain singleton, while showMesg anchors
        /// it to this instance; both confirm methods simply return FrmAlert's answer.
        /// </summary>
        public void showError(string msg)
        {
            ExAlert.GetInstance().ShowAlert(msg, FrmMain.GetInstance());
        }
        public bool ShowConfirm(string msg)
        {
            return FrmAlert.ShowConfirm(msg);
        }
        public void showmsg(String msg)
        {
            ExAlert.GetInstance().ShowAlert(msg, FrmMain.GetInstance());
        }

        /// <summary>
        /// 窗口上方提示
        /// </summary>
        /// <param name="str"></param>
        public void showMesg(String str)
        {
            ExAlert.GetInstance().ShowAlert(str, this);
        }

        public bool showConfirm(string mesg)
        {
            return FrmAlert.ShowConfirm(mesg);
        }
        #endregion

        private void pb_close_Click(object sender, EventArgs e)
        {
            // Tells the page to close its temporary search window before the right-click check, so
            // this happens even on a right-click.
            cw.addCSharpToJsEventHandler("cstojs_CloseTempSearchWin", new[] { "" });
            if (!hideAllNoRight(e)) { return; }

            try
            {
                #region 最小化是否退出锁定
                // Reads the user's login config. If its mincloselock value is the string "true",
                // closing also locks the client and hides the transparent overlay form. The update
                // form and main window are hidden only when that config file exists.
                string user_id_temp = ConstOperation.User_Id;
                string _User_config = ToolUtils.getLoginConfigPath(user_id_temp);
                if (Doc.existPath(_User_config))
                {
                    _User_config = SysConfig.ReadValue(_User_config, @"System", "Config");
                    JObject jo_temp = ToolUtils.getJsonObj(_User_config);
                    string objv = jo_temp["mincloselock"] == null ? "" : jo_temp["mincloselock"].ToString();
                    if(objv.Equals("true"))
                    {
                        islock = true;
                        var frm = FrmNewTransForm.GetInstance_Trans();
                        if (frm != null)
                        {
                            frm.Hide();
                        }
                        
                    }
                    #endregion
                    FrmUpdate.HideForm();
                    this.Hide();
                }

            }

            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

    }
}
