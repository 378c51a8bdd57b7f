/*
 * Shows a borderless progress window that runs one file transfer on backgroundWorker1 and closes
 * itself when the transfer reports its outcome. Callers set the public fields (operaType,
 * filepath, len_path, len_rev, pi_id and the others) before the form loads, because
 * ShowProcess_Load reads filepath and starts the worker, and DoWork reads the rest. DoWork runs on
 * a pool thread. It creates a Store, picks a download or upload call by operaType, and stores the
 * reply or a marker in result under operaType. It then reports progress with one of the upload_*
 * or down_* tokens as UserState. ProgressChanged runs on the UI thread, reads that token together
 * with result[operaType], sets lb_info and closes the window. Clicking label2 cancels the transfer
 * and, depending on operaType, backs the file up to the desktop or deletes it.
 */
using TorreLor.Client.Common;
using TorreLor.Client.Common.store;
using TorreLor.Client.model.fileinfo;
using TorreLor.Client.model.fileversion;
using TorreLor.Client.Util;
using TorreLor.Client.UC;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Alphaleonis.Win32.Filesystem;

namespace TorreLor.Client.Forms {
    public partial class FrmShowProcess : Form {

        /// <summary>
        /// Invoked on the worker thread after a successful upVersion, uploadcustemplate or
        /// uploadConnFile reply. Those branches report the final 100 percent upload_true only when
        /// this delegate is set; when it is null they stop after the 99 percent upload_doing
        /// report.
        /// </summary>
        public UpLoadComplete onUpLoadComplete;

        /// <summary>
        /// submitRdCloudUpdateInfo indexes this by modify_user, modify_time, pi_id, proj_id,
        /// file_id, path, size, doc_type, hashcode and descript. If any key is missing it throws
        /// KeyNotFoundException, which that method swallows, and no version record is sent.
        /// </summary>
        public Dictionary<String, String> dic_UpdateInfo = new Dictionary<String, String>();// 供存储更新信息使用
        /// <summary>
        /// Holds the raw reply of the last addFileVersion request sent by submitRdCloudUpdateInfo,
        /// including each S301 retry.
        /// </summary>
        public string updateInfoResult = "";

        /// <summary>
        /// Both flags only choose the lb_info text in ShowProcess_Load, and isloadothertxt is
        /// checked first, so it wins when both are true.
        /// </summary>
        public bool isloadothertxt = false;
        public bool isLockOpen = false;

        /// <summary>
        /// These tokens travel as the UserState of ReportProgress, and ProgressChanged compares
        /// them with Equals, so each must stay distinct from the others and from the empty string
        /// that plain progress reports use.
        /// </summary>
        public static String upload_doing = "upload_doing";
        public static String upload_true = "upload_true";
        public static String upload_false = "upload_false";
        public static String upload_cancel = "upload_cancel";

        /// <summary>
        /// DoWork reports down_true or down_false, always at 100 percent, once a download call
        /// returns.
        /// </summary>
        public static String down_doing = "down_doing";
        public static String down_true = "down_true";
        public static String down_false = "down_false";
        public static String down_cancel = "down_cancel";

        /// <summary>
        /// DoWork sets this to "upload" or "download" from operaType. It then decides which Store
        /// cancel method label2_Click calls and which progress getter check_File_Speed reads. While
        /// it is still empty, neither is called.
        /// </summary>
        public String opera_type = "";
        /// <summary>
        /// Assigned only inside DoWork, so it is null until the worker thread starts; label2_Click
        /// dereferences it only when opera_type is non-empty, which DoWork sets after this
        /// assignment.
        /// </summary>
        private Store showStore = null;
        /// <summary>
        /// Set by label2_Click on the UI thread. It is read on other threads by the Store progress
        /// handler, the retry loop of the update branch and check_File_Speed.
        /// </summary>
        public bool iscancel = false;

        public String url = "";
        /// <summary>
        /// Local file path. It is the local side of every Store call, and the source of the
        /// displayed name. It is also the file deleted on cancel or on a network error, and the
        /// file copied by saveFileToDesk.
        /// </summary>
        public String filepath = "";
        public String operaType = "";
        /// <summary>
        /// Keyed by operaType. DoWork stores a marker or RequestTimeTooSkewed for downloads and the
        /// raw reply for uploads, and ProgressChanged searches result[operaType] for
        /// Store.ErrorInfo or RequestTimeTooSkewed.
        /// </summary>
        public Dictionary<String, String> result = new Dictionary<String, String>();
        /// <summary>
        /// Recomputed in ShowProcess_Load from filepath, so any value set before loading is
        /// overwritten.
        /// </summary>
        public String filename = "";
        public String pi_id = "";
        public String proj_id = "";
        public String file_id = "";
        public String size = "";

        /// <summary>
        /// Lets the network-failure alert in ProgressChanged appear at most once per window, even
        /// though progress reports keep arriving.
        /// </summary>
        public Boolean isNetError = false;
        /// <summary>
        /// len_path is sent as filePath for downloads and as sys_path for updates, and len_rev as
        /// the rev of a download.
        /// </summary>
        public String len_path = "";
        public String len_rev = "";
        public int down_size = 4194304;

        public FrmShowProcess() {
            // FormFontSet.SetFont walks this.Controls, so it has to run after InitializeComponent
            // has created and added the controls.
            InitializeComponent();

            // 设置字体
            TorreLor.Client.Common.FormFontSet.SetFont(this.Controls);
            // 设置主窗体在上
            BringToFront();
            // 防止滑动条闪烁
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        private void ShowProcess_Load(object sender, EventArgs e) {
            // The relabelled cancel button matches label2_Click, which backs the file up to the
            // desktop when operaType is "update".
            if ("update".Equals(operaType)) {
                label2.Text = "取消并备份";
            }
            filename = TorreLor.Client.Util.Doc.getFullName(filepath);
            // An empty name returns before RunWorkerAsync, so no transfer starts and the window
            // keeps its designer text.
            if (string.IsNullOrEmpty(filename))
                return;
            // Every occurrence of FilePreview.qianStrs is removed before the length check, so the
            // 20-character limit applies to the cleaned name.
            filename = filename.Replace(FilePreview.qianStrs, "");
            // A name of 20 characters or more is cut to its first 20 characters plus " ...". For
            // example, a 27-character name shows as 20 characters followed by " ...", and an
            // exactly 20-character name also gets the suffix.
            if (filename.Length >= 20)
            {
                filename=filename.Substring(0, 20) + " ...";
            }
            //如果判断当前是否有文件没有上传成功  的提示
            if (isloadothertxt)
            {
                lb_info.Text = string.Format("上次未保存文件正在上传：{0}", filename);
            }
            else
            {
                if (isLockOpen)
                {
                    lb_info.Text = string.Format("正在只读打开...请稍候");
                }
                else
                {
                    lb_info.Text = string.Format("正在努力加载...请稍候");
                }
            }
           
            // Starts DoWork on a pool thread. All transfer work happens there, and ProgressChanged
            // is marshalled back to this UI thread.
            backgroundWorker1.RunWorkerAsync();

            // indexNumbers starts at 1 and the loop returns when it reaches 5, so the window is
            // raised four times, 500 ms apart, over about two seconds.
            int indexNumbers = 1;
            Task.Factory.StartNew(() => {
                while (true) {
                    if (indexNumbers == 5) {//只需运行5次即可（经验值）     
                        return;
                    }
                    try {
                        // BeginInvoke posts to the UI thread because the loop runs on a pool
                        // thread. If the window has already been disposed, BeginInvoke throws; the
                        // empty catch absorbs that and the loop runs out its count.
                        this.BeginInvoke(new Action(() => {
                            // Setting TopMost on and then off raises the window above other
                            // windows without leaving it permanently topmost.
                            TopMost = true;
                            // 处理该窗体消息队列中的所有窗体消息
                            this.BringToFront();
                            TopMost = false;
                        }));
                    } catch (Exception) {

                    }
                    System.Threading.Thread.Sleep(500);
                    indexNumbers++;
                }
            });

        }
        //开启线程
        private void check_File_Speed() {

            // Polls the Store every 500 ms on a pool thread. Each reading is posted to the UI
            // thread, and values below 100 are forwarded through backgroundWorker1.ReportProgress
            // with an empty token.
            Task.Factory.StartNew(() => {

                Boolean canExit = false;
                while (true) {

                    try {
                        this.BeginInvoke(new Action(() => {
                            int a = 0;
                            if (showStore != null) {
                                if (opera_type.Equals("upload")) {
                                    a = showStore.getUploadProcess();
                                } else if (opera_type.Equals("download")) {
                                    a = showStore.getDownloadProcess();
                                }

                                // canExit is set inside the posted callback, so the pool thread
                                // may see it only on a later pass, after a further 500 ms sleep.
                                if (a == 100) {
                                    canExit = true;
                                } else if (a < 100) {
                                    backgroundWorker1.ReportProgress(a, "");
                                }
                            }
                        }));
                    } catch (Exception) {
                    }


                    // The loop ends once a posted callback has read 100, or once label2_Click has
                    // set iscancel; otherwise it keeps polling.
                    if (canExit) {
                        return;
                    }

                    if (this.iscancel) {
                        return;
                    }

                    System.Threading.Thread.Sleep(500);
                }

            });

        }

        /// <summary>
        /// 上传成功后提交云端的版本信息
        /// </summary>
        /// <param name="json"></param>
        public void submitRdCloudUpdateInfo(String json) {
            // Any exception, from JSON parsing, a missing dic_UpdateInfo key or the server call,
            // ends the method silently, and the version record is then not submitted.
            try {
                String result = ToolUtils.getJson(json, "result");
                // Only a "success" upload reply leads to a version record; any other reply returns
                // without contacting the server.
                if (result == "success") {
                    String rev = ToolUtils.getJson(json, "rev");
                    // Name/value pairs for addFileVersion. rev comes from the upload reply and
                    // every other value from dic_UpdateInfo.
                    String[,] para = {
                                    {"modify_user",this.dic_UpdateInfo["modify_user"]},
                                    {"modify_time",dic_UpdateInfo["modify_time"]},
                                    {"pi_id",dic_UpdateInfo["pi_id"]},
                                    {"proj_id",dic_UpdateInfo["proj_id"]},
                                    {"file_id",dic_UpdateInfo["file_id"]},
                                    {"rev",rev},
                                    {"path",this.dic_UpdateInfo["path"]},
                                    {"size",this.dic_UpdateInfo["size"]},
                                    {"doc_type",this.dic_UpdateInfo["doc_type"]},
                                    {"hashcode",this.dic_UpdateInfo["hashcode"]},
                                    {"descript",this.dic_UpdateInfo["descript"]}
                                };
                    // k counts attempts, but the loop has no cap. It repeats while the server
                    // answers S301, waiting 2 seconds each time, and ends on any other status.
                    int k = 0;
                    while (true) {
                        k++;
                        // Runs synchronously on the caller's thread, which is the worker thread
                        // when called from DoWork's update branch, so DoWork's next report waits
                        // for it.
                        this.updateInfoResult = ServerOperation.doingMethod(FileversionParameter.FileVersionModel, FileversionParameter.addFileVersion, para);
                        /*如果A文件打开状态，强制替换该文件后会出现：本地文件加载完成，服务器反馈的状态码为 S301 */
                        String r_S = ToolUtils.getJson(updateInfoResult, ConstOperation.KeyOfStatus);
                        if (r_S.Equals(ServerResultStatus.S301)) {
                            System.Threading.Thread.Sleep(2000);
                        } else
                            break;
                    }
                }
            } catch (Exception) {
             }
        }

        private void ShowProcess_Paint(object sender, PaintEventArgs e) {
            // The form has FormBorderStyle None, so this draws its only visible border, in silver,
            // around the full Width and Height.
            BaseDraw.drawBorder(e, new Rectangle(0, 0, Width, Height), Color.Silver);
        }

        private void label2_MouseDown(object sender, MouseEventArgs e) {
            // Shifting the text down while the mouse is held gives the label a pressed look;
            // MouseUp restores MiddleCenter.
            label2.TextAlign = ContentAlignment.BottomCenter;
        }

        private void label2_MouseUp(object sender, MouseEventArgs e) {
            label2.TextAlign = ContentAlignment.MiddleCenter;
        }

        private void label2_Click(object sender, EventArgs e) {
            // Cancels the Store transfer first so the blocking call in DoWork can return. When
            // opera_type is still empty, because DoWork has not reached its branch, neither Store
            // method is called.
            if (opera_type.Equals("upload")) {
                showStore.cancelUpload();
            } else if (opera_type.Equals("download")) {
                showStore.cancelDownload();
            }
            // iscancel stops the Store progress handler from reporting and ends the update retry
            // loop; CancelAsync only sets CancellationPending, which only that loop checks.
            iscancel = true;
            backgroundWorker1.CancelAsync();//取消后台线程操作
            // Sleeps on the UI thread, so no ProgressChanged callback runs during these 500 ms.
            System.Threading.Thread.Sleep(500);//给线程正确关闭时间
            if (operaType.Equals("update")) {
                try {
                    saveFileToDesk();
                 } catch (Exception) { }
            }
            // The local file is deleted for download, custemplatedownload, systemplatedownload,
            // downloadConnFile and any operaType not listed here; uploads, updates, upVersion and
            // openfile keep it. A delete that fails because the file is still open is ignored.
            if (!operaType.Equals("uploadcustemplate") && !operaType.Equals("update") && !operaType.Equals("uploadConnFile") && !operaType.Equals("openfile") && !operaType.Equals("upVersion")) {
                try {
                    Alphaleonis.Win32.Filesystem.File.Delete(filepath);
                 } catch (Exception) { }//当文件没有关闭时，这个地方会出异常，捕获掉就可以了
            }

            // The form is disposed before Close, so whatever DoWork reports afterwards has no
            // window left to update.
            this.Dispose();
            this.Close();
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e) {
            // A new Store is created for each run on the worker thread; label2_Click and
            // check_File_Speed reach it through showStore.
            showStore = new Store();
            // Store progress is forwarded with an empty token, so ProgressChanged only moves the
            // bar and runs its result-based checks. After a cancel, these reports stop.
            showStore.onReportProgress += (int p) => {
                if (!iscancel) {
                    this.backgroundWorker1.ReportProgress(p, "");
                }
            };

            BackgroundWorker worker = (BackgroundWorker)sender;
            // Clears any entry left for this operation, so the Add calls in the upload branches
            // below cannot hit a duplicate key.
            if (result.ContainsKey(operaType)) {
                result.Remove(operaType);
            }
            if (operaType.Equals("download")) {
                opera_type = "download";
                String path = Global.getBufferPath(ConstOperation.file + "\\" + ConstOperation.temp + "\\" + len_rev);
                Boolean isok = false;
                Dictionary<String, Object> paras_d = new Dictionary<string, object>();
                paras_d.Add("filePath", len_path);
                paras_d.Add("rev", len_rev);
                paras_d.Add("localPath", filepath);
                paras_d.Add("size", size);
                paras_d.Add("pi_id", pi_id);
                paras_d.Add("proj_id", proj_id);
                paras_d.Add("file_id", file_id);
                // The marker is stored before the download starts, so result[operaType] exists
                // when ProgressChanged looks it up during the transfer.
                if (!result.ContainsKey("download")) {
                    result.Add("download", "download");
                }
                // When ToolUtils.TimeAllow(15) returns false, no request is made. The entry
                // becomes RequestTimeTooSkewed, and the down_false branch of ProgressChanged then
                // shows the local-clock message instead of a plain failure.
                if (!ToolUtils.TimeAllow(15)) {
                    isok = false;
                    result["download"] = "RequestTimeTooSkewed";
                } else {
                    // Blocks the worker thread until the transfer ends; the percentages reported
                    // meanwhile arrive through onReportProgress.
                    isok = showStore.DownLoadFile(pi_id, Store.DownLoad, paras_d);
                    result["download"] = "download";
                }
                if (isok) {
                    worker.ReportProgress(100, down_true);
                } else {
                    worker.ReportProgress(100, down_false);
                }
            }
            else if (operaType.Equals("openfile")) {//打开文件
                // Follows the same path as "download" under its own result key; the difference is
                // that label2_Click does not delete filepath when an openfile transfer is
                // cancelled.
                opera_type = "download";
                String path = Global.getBufferPath(ConstOperation.file + "\\" + ConstOperation.temp + "\\" + len_rev);
                Boolean isok = false;
                Dictionary<String, Object> paras_d = new Dictionary<string, object>();
                paras_d.Add("filePath", len_path);
                paras_d.Add("rev", len_rev);
                paras_d.Add("localPath", filepath);
                paras_d.Add("size", size);
                paras_d.Add("pi_id", pi_id);
                paras_d.Add("proj_id", proj_id);
                paras_d.Add("file_id", file_id);
                if (!result.ContainsKey("openfile")) {
                    result.Add("openfile", "openfile");
                }
                if (!ToolUtils.TimeAllow(15)) {
                    isok = false;
                    result["openfile"] = "RequestTimeTooSkewed";
                } else {
                    isok = showStore.DownLoadFile(pi_id, Store.DownLoad, paras_d);
                    result["openfile"] = "openfile";
                }
                if (isok) {
                    worker.ReportProgress(100, FrmShowProcess.down_true);
                } else {
                    worker.ReportProgress(100, FrmShowProcess.down_false);
                }
            }
            else if (operaType.Equals("update")) {
                opera_type = "upload";
                // This loop has no attempt limit and ends when the reply's result is "success" or
                // "cancel", or when the user cancels during a wait. Every other reply reports
                // upload_false at 0 percent and waits 2 seconds before uploading again. ProgressChanged keeps the window open on
                // upload_false for "update", so the user sees the retries.
                while (true) {
                    // The parameters are rebuilt on every attempt and hold only sys_path and
                    // localpath for Store.Update.
                    Dictionary<String, Object> paras_u = new Dictionary<string, object>();
                    paras_u.Add("sys_path", len_path);
                    paras_u.Add("localpath", filepath);
                    String retInfo = showStore.UploadFile(pi_id, Store.Update, paras_u);
                    Console.WriteLine("retInfo = " + retInfo);
                    // The entry is replaced on every attempt, so ProgressChanged always checks the
                    // latest reply for Store.ErrorInfo.
                    if (result.ContainsKey("update"))
                        result.Remove("update");
                    result.Add("update", retInfo);
                    String kt_result = ToolUtils.getJson(retInfo, "result");
                    if (kt_result.Equals("success")) {
                        //上传成功后还需更新服务器上的版本信息
                        worker.ReportProgress(99, FrmShowProcess.upload_doing);
                        submitRdCloudUpdateInfo(retInfo); // 要先执行“submitRdCloudUpdateInfo” 方法，否则会出现更新服务器信息StreamReader.EndOfStream 的异常
                        worker.ReportProgress(100, FrmShowProcess.upload_true);// 再更新本地的进度条
                        break;//成功了就退出来
                    } else if (kt_result.Equals("cancel")) {
                        worker.ReportProgress(100, FrmShowProcess.upload_cancel);
                        break;
                    } else {
                        if (kt_result.Equals("failed")) {
                            worker.ReportProgress(0, FrmShowProcess.upload_false);
                        } else {
                            worker.ReportProgress(0, FrmShowProcess.upload_false);
                        }
                        System.Threading.Thread.Sleep(2000);
                        if (iscancel || worker.CancellationPending) {
                            break;
                        }
                    }
                }
            } else if (operaType.Equals("upVersion")) {
                opera_type = "upload";
                Dictionary<String, Object> paras_u = new Dictionary<string, object>();
                paras_u.Add("sys_path", len_path);
                paras_u.Add("localpath", filepath);
                String retInfo = showStore.UploadFile(pi_id, Store.Update, paras_u);
                // Add cannot collide here, because the entry for operaType was removed at the
                // start of DoWork; the stored value is the raw reply, which ProgressChanged
                // searches for Store.ErrorInfo.
                result.Add("upVersion", retInfo);
                String kt_result = ToolUtils.getJson(retInfo, "result");
                if (kt_result.Equals("success")) {
                    worker.ReportProgress(99, FrmShowProcess.upload_doing);
                    // The callback runs on this worker thread, not the UI thread, and upload_true
                    // is reported only after it returns.
                    if (onUpLoadComplete != null) {
                        onUpLoadComplete();
                        worker.ReportProgress(100, FrmShowProcess.upload_true);
                    }
                } else if (kt_result.Equals("cancel")) {
                    worker.ReportProgress(100, FrmShowProcess.upload_cancel);
                } else if (kt_result.Equals("failed")) {
                    worker.ReportProgress(100, FrmShowProcess.upload_false);
                }
                else {
                    worker.ReportProgress(100, FrmShowProcess.upload_false);
                }
            }
            else if (operaType.Equals("custemplatedownload")) {
                // Unlike the project downloads, this sends no pi_id, proj_id or file_id, and uses
                // Store.CusTemplateFile.
                opera_type = "download";
                String path = Global.getBufferPath(ConstOperation.file + "\\" + ConstOperation.temp + "\\" + len_rev);
                Boolean isok = false;
                Dictionary<String, Object> paras_d = new Dictionary<string, object>();
                paras_d.Add("filePath", len_path);
                paras_d.Add("rev", len_rev);
                paras_d.Add("localPath", filepath);
                paras_d.Add("size", size);
                if (!result.ContainsKey("custemplatedownload")) {
                    // The entry starts empty here rather than holding its own name; either way the
                    // key exists before ProgressChanged looks it up.
                    result.Add("custemplatedownload", "");
                }

                if (!ToolUtils.TimeAllow(15)) {
                    isok = false;
                    result["custemplatedownload"] = "RequestTimeTooSkewed";
                } else {
                    isok = showStore.DownLoadFile(pi_id, Store.CusTemplateFile, paras_d);
                    result["custemplatedownload"] = "custemplatedownload";
                }

                if (isok) {
                    worker.ReportProgress(100, FrmShowProcess.down_true);
                } else {
                    worker.ReportProgress(100, FrmShowProcess.down_false);
                }
            } else if (operaType.Equals("systemplatedownload")) {
                opera_type = "download";
                String path = Global.getBufferPath(ConstOperation.file + "\\" + ConstOperation.temp + "\\" + len_rev);
                Boolean isok = false;
                Dictionary<String, Object> paras_d = new Dictionary<string, object>();
                paras_d.Add("filePath", len_path);
                paras_d.Add("rev", len_rev);
                paras_d.Add("localPath", filepath);
                paras_d.Add("size", size);
                if (!result.ContainsKey("systemplatedownload")) {
                    result.Add("systemplatedownload", "systemplatedownload");
                }
                if (!ToolUtils.TimeAllow(15)) {
                    isok = false;
                    result["systemplatedownload"] = "RequestTimeTooSkewed";
                } else {

                    // Store.SysTemplateFile selects the system template source; the rest matches
                    // custemplatedownload.
                    isok = showStore.DownLoadFile(pi_id, Store.SysTemplateFile, paras_d);
                    result["systemplatedownload"] = "systemplatedownload";
                }

                if (isok) {
                    worker.ReportProgress(100, FrmShowProcess.down_true);
                } else {
                    worker.ReportProgress(100, FrmShowProcess.down_false);
                }
            }
            else if (operaType.Equals("uploadcustemplate")) {
                opera_type = "upload";

                // Template uploads send proj_id and localpath instead of sys_path.
                Dictionary<String, Object> paras_u = new Dictionary<string, object>();
                paras_u.Add("proj_id", proj_id);
                paras_u.Add("localpath", filepath);
                String retInfo = showStore.UploadFile(pi_id, Store.CusTemplateFile, paras_u);

                result.Add("uploadcustemplate", retInfo);
                String rT = ToolUtils.getJson(retInfo, "result");
                if (rT.Equals("success")) {
                    worker.ReportProgress(99, FrmShowProcess.upload_doing);
                    if (onUpLoadComplete != null) {
                        onUpLoadComplete();
                        worker.ReportProgress(100, FrmShowProcess.upload_true);
                    }
                } else if (rT.Equals("cancel")) {
                    worker.ReportProgress(100, FrmShowProcess.upload_cancel);
                } else if (rT.Equals("failed")) {
                    worker.ReportProgress(100, FrmShowProcess.upload_false);
                }
                else {
                    worker.ReportProgress(100, FrmShowProcess.upload_false);
                }
            }
            else if (operaType.Equals("uploadConnFile")) {
                opera_type = "upload";
                Dictionary<String, Object> paras_u = new Dictionary<string, object>();
                paras_u.Add("proj_id", proj_id);
                paras_u.Add("localpath", filepath);
                // Uses the same Store call and target as uploadcustemplate; the two differ only in
                // their result key and are handled alike in ProgressChanged.
                String retInfo = showStore.UploadFile(pi_id, Store.CusTemplateFile, paras_u);

                result.Add("uploadConnFile", retInfo);
                String rT = ToolUtils.getJson(retInfo, "result");
                if (rT.Equals("success")) {
                    worker.ReportProgress(99, FrmShowProcess.upload_doing);

                    if (onUpLoadComplete != null) {
                        onUpLoadComplete();
                        worker.ReportProgress(100, FrmShowProcess.upload_true);
                    }
                } else if (rT.Equals("cancel")) {
                    worker.ReportProgress(100, FrmShowProcess.upload_cancel);
                } else if (rT.Equals("failed")) {
                    worker.ReportProgress(100, FrmShowProcess.upload_false);
                }
                else {
                    worker.ReportProgress(100, FrmShowProcess.upload_false);
                }

            }
            else if (operaType.Equals("downloadConnFile")) {
                opera_type = "download";
                String path = Global.getBufferPath(ConstOperation.file + "\\" + ConstOperation.temp + "\\" + len_rev);
                Boolean isok = false;
                Dictionary<String, Object> paras_d = new Dictionary<string, object>();
                paras_d.Add("filePath", len_path);
                paras_d.Add("rev", len_rev);
                paras_d.Add("localPath", filepath);
                paras_d.Add("size", size);
                if (!result.ContainsKey("downloadConnFile")) {
                    result.Add("downloadConnFile", "downloadConnFile");
                }
                if (!ToolUtils.TimeAllow(15)) {
                    isok = false;
                    result["downloadConnFile"] = "RequestTimeTooSkewed";
                } else {

                    // Downloads through Store.CusTemplateFile with the same parameters as
                    // custemplatedownload.
                    isok = showStore.DownLoadFile(pi_id, Store.CusTemplateFile, paras_d);
                    result["downloadConnFile"] = "downloadConnFile";
                }

                if (isok) {
                    worker.ReportProgress(100, FrmShowProcess.down_true);
                } else {
                    worker.ReportProgress(100, FrmShowProcess.down_false);
                }
            }
        }

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // Every ReportProgress call shown passes a string, either empty or one of the tokens,
            // so ToString is never called on null.
            String action = e.UserState.ToString();
            int percentage = e.ProgressPercentage;
            Console.WriteLine(percentage);
            // ProgressBar keeps its default maximum of 100, so larger values are clamped before
            // being assigned.
            if (percentage > 100)
                percentage = 100;

            progressBar1.Show();
            progressBar1.Value = percentage;
            //网络链接异常
            //判断网络是否正常连接，返回属性值
            if (result.Count > 0 && !operaType.Equals("upVersion") && !operaType.Equals("update")) {
                // A reply carrying Store.ErrorInfo only counts as a network failure while
                // CheckNetWork reports no connection. In that case the local file is deleted for
                // downloads and the window closes.
                if (result[operaType].IndexOf(Store.ErrorInfo) > -1 && !CheckNetWork.current_status) {
                    //正在下载的时候，对方退出了             
                    lb_info.Text = "网络连接异常！";
                    // ExAlert is shown over FrmMain at most once per window; any exception from
                    // the alert is ignored so the cleanup below still runs.
                    try {
                        if (!isNetError) {
                            isNetError = true;
                            ExAlert.GetInstance().ShowAlert("网络连接失败!", FrmMain.GetInstance());
                        }
                    } catch (Exception) { }
                    //删除文件
                    if (!operaType.Equals("uploadcustemplate") && !operaType.Equals("uploadConnFile")) {
                        // Uploads keep their local source file; on this path the downloads,
                        // including openfile, lose their partial file.
                        try {
                            Alphaleonis.Win32.Filesystem.File.Delete(filepath);
                        } catch (Exception) { }
                    }
                    // The later checks in this same callback still run after the form is closed.
                    this.Dispose();
                    this.Close();
                }
            }

            //版本上传
            if (operaType.Equals("upVersion")) {
                // When the upVersion reply contains Store.ErrorInfo, the window shows a failure
                // message and an alert over FrmMain and then closes. If the reply also contains
                // RequestTimeTooSkewed, the message points to the local clock.
                if (result.Count > 0 && result[operaType].IndexOf(Store.ErrorInfo) > -1) {
                    string info1 = "上传失败！";
                    if (result[operaType].IndexOf("RequestTimeTooSkewed") > -1) {//超时
                        info1 = "计算机时间与服务器时间误差较大，请修改本地时间后重试";
                    }
                    lb_info.Text = info1;

                    ExAlert.GetInstance().ShowAlert("上传新版本失败!", FrmMain.GetInstance());
                    this.Dispose();
                    this.Close();
                } else {
                    // Without an error marker, upload_doing keeps the window open, and each final
                    // token closes it after setting its message.
                    if (action.Equals(upload_doing)) {
                        lb_info.Text = "请勿取消，正在上传 " + filename;
                    } else if (action.Equals(upload_false)) {
                        lb_info.Text = "上传失败！";
                        this.Dispose();
                        this.Close();
                    } else if (action.Equals(upload_true)) {
                        lb_info.Text = "上传完成！";
                        this.Dispose();
                        this.Close();
                    } else if (action.Equals(upload_cancel)) {
                        lb_info.Text = "您已取消！";
                        this.Dispose();
                        this.Close();
                    }
                }
            }

            //文件下载
            if (operaType.Equals("download") || operaType.Equals("openfile") || operaType.Equals("custemplatedownload") || operaType.Equals("downloadConnFile") || operaType.Equals("systemplatedownload")) {
                if (action.Equals(down_doing)) {
                    lb_info.Text = "正在下载文件 " + filename;
                } else if (action.Equals(down_true)) {
                    lb_info.Text = "文件下载完成！";
                    this.Dispose();
                    this.Close();
                } else if (action.Equals(down_false)) {
                    string info1 = "下载失败！";
                    // The key exists because each download branch of DoWork stores its marker
                    // before reporting.
                    string result_download = result[operaType];
                    if (result_download.Equals("RequestTimeTooSkewed")) {
                        info1 = "计算机时间与服务器时间误差较大，请修改本地时间后重试";
                    }
                    lb_info.Text = info1;
                    // DoEvents repaints lb_info before the 2-second sleep blocks the UI thread;
                    // without it the failure text would not be drawn before the window closes.
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(2000);
                    this.Dispose();
                    this.Close();
                } else if (action.Equals(down_cancel)) {
                    lb_info.Text = "您已取消！";
                    this.Dispose();
                    this.Close();
                }
            }

            //进行文件更新
            if (operaType.Equals("update")) {
                // An error reply during an update keeps the window open with a progress message
                // while DoWork retries. isNetError is set here, but no alert is shown.
                if (result.Count > 0 && result[operaType].IndexOf(Store.ErrorInfo) > -1) {
                    string info1 = "正在努力上传...请稍候..." + filename;
                    if (result[operaType].IndexOf("RequestTimeTooSkewed") > -1) {//超时
                        info1 = "计算机时间与服务器时间误差较大，请修改本地时间后重试";
                    }
                    lb_info.Text = info1;
                    try {
                        if (!isNetError) {
                            isNetError = true;
                        }
                    } catch (Exception) { }
                }
                else {
                    if (action.Equals(upload_doing)) {
                        lb_info.Text = "正在努力上传...请稍候..." + filename;
                    } else if (action.Equals(upload_false)) {
                        // upload_false does not close the window for updates, because the DoWork
                        // loop uploads again after 2 seconds.
                        lb_info.Text = "网络不稳定...正在努力上传..." + filename;
                    } else if (action.Equals(upload_true)) {
                        lb_info.Text = "更新版本完成！";
                        this.Dispose();
                        this.Close();
                    } else if (action.Equals(upload_cancel)) {
                        lb_info.Text = "您已取消！";
                        this.Dispose();
                        this.Close();
                    }
                }

            }

            if ((operaType.Equals("uploadcustemplate") || operaType.Equals("uploadConnFile"))) {

                if (action.Equals(upload_doing)) {
                    lb_info.Text = "请勿取消，正在上传 " + filename;
                } else if (action.Equals(upload_false)) {
                    string info1 = "上传失败！";
                    // result.Count guards the lookup; the RequestTimeTooSkewed text, if present,
                    // comes from the upload reply itself.
                    if (result.Count > 0 && result[operaType].IndexOf("RequestTimeTooSkewed") > -1) {//超时
                        info1 = "计算机时间与服务器时间误差较大，请修改本地时间后重试";
                    }
                    lb_info.Text = info1;
                    // The failure text is painted, shown for 5 seconds while the UI thread sleeps,
                    // and pumped once more before closing.
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(5000);// 显示变更信息为5000毫秒
                    Application.DoEvents();
                    this.Dispose();
                    this.Close();
                } else if (action.Equals(upload_true)) {
                    lb_info.Text = "上传完成！";
                    this.Dispose();
                    this.Close();
                } else if (action.Equals(upload_cancel)) {
                    lb_info.Text = "您已取消！";
                    this.Dispose();
                    this.Close();
                }
            }

        }

        /// <summary>
        /// Nothing happens on completion; every close in this form comes from ProgressChanged or
        /// label2_Click.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {


        }

        private void ShowProcess_MouseDown(object sender, MouseEventArgs e) {
            // The form has no title bar, so dragging with the left button moves it through
            // RenderHelper.MoveWindow.
            if (e.Button == MouseButtons.Left) {
                RenderHelper.MoveWindow(this);
            }
        }

        private void savebutton_Click(object sender, EventArgs e) {
            // Runs the same desktop backup that label2_Click performs for updates.
            saveFileToDesk();
        }

        /// <summary>
        /// 备份文件 保存到   桌面
        /// </summary>
        private void saveFileToDesk() {
            try {
                // The backup always goes to the current user's desktop folder.
                String newFileToPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                String path2 = filepath; //本地文件全路径
                // 把文件名拼接起来
                string desFileName = "备份文件" + ToolUtils.getTime() + "_" + TorreLor.Client.Util.Doc.getFullName(filepath);
                string toFilePath = Path.Combine(newFileToPath, desFileName);
                // The last argument allows overwriting, so a name that already exists on the
                // desktop is replaced.
                Alphaleonis.Win32.Filesystem.File.Copy(path2, toFilePath, true);
                //检查备份文件是否成功
                if (Alphaleonis.Win32.Filesystem.File.Exists(toFilePath)) {
                    // Explorer's /select switch opens the desktop folder with the backup
                    // highlighted; this only happens when the copy can be found afterwards.
                    System.Diagnostics.Process.Start("Explorer.exe", "/select,\"" + toFilePath + "\"");//直接定位文件(备份文件)
                }
            } catch (Exception) {

            }


        }
    }
}
