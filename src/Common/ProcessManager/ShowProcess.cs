/*
 * Runs one file transfer synchronously on the calling thread and reports through events. Start
 * chooses upload or download from OperateType, keeps the transfer registered in ShowProcessManager
 * while the work runs, runs Upload or Download through its own Store, and ends with a completed
 * report holding the final message and progress 100. Cancle, called from another thread while
 * Start runs, sets IsCancel and asks the store to stop both directions; the final message then
 * reads as cancelled. A successful update upload also posts the file's version record to the
 * server.
 */
using System;
using System.Collections.Generic;
using TorreLor.Client.Common.store;
using TorreLor.Client.Forms;
using TorreLor.Client.model.fileversion;
using TorreLor.Client.Util;
using TorreLor.Utils;

namespace TorreLor.Client.Common.ProcessManager
{
    /// <summary>
    /// One transfer without a window: Start runs it on the calling thread through Store, reports
    /// progress with onReportInfo and leaves the outcome in Result; Cancle stops it.
    /// </summary>
    public class ShowProcess
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger("TorreLor.Client.Common.ProcessManager.ShowProcess");
        /// <summary>
        /// Left as given, except that Upload overwrites the rev entry of UpdateInfo.
        /// </summary>
        private readonly ShowProcessModel info;
        private readonly Store store = new Store();

        /// <summary>
        /// Raised on the thread that runs Start.
        /// </summary>
        public event ReportInfo onReportInfo;
        public event UpLoadComplete onUpLoadComplete;

        public ShowProcess(ShowProcessModel info)
        {
            this.info = info;
            Result = new ProcessResult();
        }

        /// <summary>
        /// ShowProcessManager looks transfers up by this key; transfers with equal pi_id, proj_id
        /// and file_id share one key, and Find returns the first.
        /// </summary>
        public string Key { get { return info.pi_id + "-" + info.proj_id + "-" + info.file_id; } }
        public bool IsCancel { get; private set; }
        public ProcessResult Result { get; private set; }

        public void Start()
        {
            // Any OperateType at or above Update counts as an upload, so the order of the enum
            // decides the direction.
            bool upload = (int)info.OperateType >= (int)OperateType.Update;
            string doing = upload ? "正在上传" : (info.IsLockOpen ? "正在只读打开" : "正在下载");
            // Store progress is capped at 99, so only the final report, sent once the outcome is
            // known, shows 100.
            store.onReportProgress = p => Report(false, doing, Math.Min(p, 99));
            // Registered before the work and removed in finally, so IsFull counts this transfer
            // exactly while it runs, even when it throws.
            ShowProcessManager.GetInstance().Add(this);
            try
            {
                if (upload) Upload(); else Download();
            }
            catch (Exception ex)
            {
                logger.Error("[ShowProcess]_Start", ex);
                // Exception details go only to the log; the user sees a generic failure text.
                Result.ErrorMessage = upload ? "上传失败！" : "下载失败！";
            }
            finally
            {
                ShowProcessManager.GetInstance().Remove(this);
            }
            // Cancellation outranks an error and an error outranks success, e.g. a cancelled
            // upload that also set ErrorMessage still ends with 您已取消！.
            string end = IsCancel ? "您已取消！" : Result.ErrorMessage != "" ? Result.ErrorMessage : upload ? "上传完成！" : "下载完成！";
            Report(true, end, 100);
        }

        public void Cancle()
        {
            // IsCancel is set before the store is stopped, so Upload and Download, seeing the
            // failed or cancelled result, report a cancellation rather than a failure; both stop
            // calls are made whatever the direction.
            IsCancel = true;
            store.cancelUpload();
            store.cancelDownload();
        }

        private void Report(bool completed, string message, int progress)
        {
            // The handler is copied first, so an unsubscribe between the check and the call cannot
            // lead to calling null.
            ReportInfo handler = onReportInfo;
            if (handler != null) handler(new ShowProcessResult(completed, message, progress.ToString()));
        }

        private void Download()
        {
            // When TimeAllow(15) fails, the download stops before any transfer and the clock
            // message becomes the result.
            if (!ToolUtils.TimeAllow(15))
            {
                Result.ErrorMessage = "计算机时间与服务器时间误差较大，请修改本地时间后重试";
                return;
            }
            // System templates, customer templates and connected files each have their own store
            // type; every other download uses Store.DownLoad.
            string type = info.OperateType == OperateType.DownloadSys ? Store.SysTemplateFile
                : info.OperateType == OperateType.DownLoadConnFile || info.OperateType == OperateType.CustomerTemplateDownLoad ? Store.CusTemplateFile
                : Store.DownLoad;
            Dictionary<string, object> args = new Dictionary<string, object> {
                { "filePath", info.path }, { "localPath", info.filePath }, { "size", info.size ?? "" }, { "rev", info.rev } };
            // hashcode is passed only when it is non-empty.
            if (!string.IsNullOrEmpty(info.hashcode)) args.Add("hashcode", info.hashcode);
            bool ok = store.DownLoadFile(info.pi_id, type, args);
            // A failure after Cancle is left without an error message, so Start reports it as
            // cancelled.
            if (!ok && !IsCancel) Result.ErrorMessage = "下载失败！";
        }

        private void Upload()
        {
            Dictionary<string, object> args = new Dictionary<string, object> { { "localpath", info.filePath } };
            string type = Store.Update;
            // Customer-template and connected-file uploads are tied to a project through proj_id;
            // all other uploads carry the cloud path as sys_path.
            if (info.OperateType == OperateType.UpLoadConnFile || info.OperateType == OperateType.UpLoadCustomerTemplate)
            {
                type = Store.CusTemplateFile;
                args.Add("proj_id", info.proj_id);
            }
            else
            {
                args.Add("sys_path", info.path);
            }
            Result.Return = store.UploadFile(info.pi_id, type, args);
            string ret = ToolUtils.getJson(Result.Return, "result");
            // A "cancel" result or a call to Cancle marks the transfer cancelled, even when the
            // store finished.
            if (ret == "cancel" || IsCancel)
            {
                IsCancel = true;
                return;
            }
            if (ret != "success")
            {
                string msg = ToolUtils.getJson(Result.Return, "errorMesg");
                // The server's errorMesg is shown when present; otherwise a generic text is shown.
                Result.ErrorMessage = msg != "" ? msg : "上传失败！";
                return;
            }
            Report(false, "正在上传", 99);
            // Only plain updates that carry a version record post it; the new rev from the store
            // reply replaces the record's rev.
            if (info.OperateType == OperateType.Update && info.UpdateInfo != null)
            {
                info.UpdateInfo["rev"] = ToolUtils.getJson(Result.Return, "rev");
                // The dictionary is flattened into the {name, value} rows that
                // ServerOperation.doingMethod reads.
                string[,] para = new string[info.UpdateInfo.Count, 2];
                int i = 0;
                foreach (KeyValuePair<string, string> kv in info.UpdateInfo)
                {
                    para[i, 0] = kv.Key;
                    para[i++, 1] = kv.Value;
                }
                // As FrmShowProcess does: the version record is posted again while the server answers 301.
                while (true)
                {
                    Result.UpdateResult = ServerOperation.doingMethod(FileversionParameter.FileVersionModel, FileversionParameter.addFileVersion, para);
                    // doingMethod also returns 301 when the server cannot be reached, so the post
                    // is retried every 2 seconds as long as 301 comes back and Cancle has not been
                    // called.
                    if (IsCancel || !ServerResultStatus.S301.Equals(ToolUtils.getJson(Result.UpdateResult, ConstOperation.KeyOfStatus))) break;
                    System.Threading.Thread.Sleep(2000);
                }
            }
            // Fires only after a successful upload that was not cancelled, once any version record
            // has been posted, whatever that post answered, and before Start's final report.
            UpLoadComplete complete = onUpLoadComplete;
            if (complete != null) complete();
        }
    }
}
