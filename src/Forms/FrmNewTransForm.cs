/*
 * A single worker thread walks the shared items list. Add starts it, and it ends itself once no
 * pending item remains. The items list is also the lock for the worker field, so an Add either
 * finds the running worker or starts a new one. Each TransItem carries its own Store, progress and
 * state, and SetState pushes changes to its row through Ui. Remove flags items and cancels their
 * Store, and the worker checks removed once the transfer returns. Folder downloads queue their
 * children back through appendDownFiles, so items run in the order they were queued.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Common.store;
using TorreLor.Client.Forms;
using TorreLor.Client.model.fileinfo;
using TorreLor.Client.model.fileversion;
using TorreLor.Client.model.log;
using TorreLor.Client.Util;
using TorreLor.Utils;

namespace TorreLor.Client
{
    /// <summary>
    /// The transfer list: uploads and downloads run one after another through Store on a
    /// background thread, each shown as a row with its progress and state. An upload is then
    /// registered on the server (a new file, or a new version when infos holds the existing file).
    /// </summary>
    public class FrmNewTransForm : FrmBaseFormEx
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger("TorreLor.Client.FrmNewTransForm");
        /// <summary>
        /// The one instance GetInstance_Trans hands out; a new one replaces it once it has been
        /// disposed.
        /// </summary>
        private static FrmNewTransForm instance;
        private readonly ListView lv_trans = new ListView();
        /// <summary>
        /// Every queued item, finished ones included; guarded by locking the list itself.
        /// </summary>
        private readonly List<TransItem> items = new List<TransItem>();
        /// <summary>
        /// Null while no worker runs; it is set and cleared only under the items lock.
        /// </summary>
        private Thread worker;

        /// <summary>
        /// User id written into created files, new versions and download logs; when null,
        /// ConstOperation.User_Id is used.
        /// </summary>
        public string glo_user_id { get; set; }

        private class TransItem
        {
            public bool upload;
            public JObject info;
            public string folder;
            public string pi_id, proj_id, name, state = "等待中";
            public int progress;
            /// <summary>
            /// removed is set by Remove and read by the worker after a transfer; done is set by the
            /// worker whatever the outcome.
            /// </summary>
            public bool removed, done;
            public Store store = new Store();
            public ListViewItem row;
        }

        public FrmNewTransForm()
        {
            lblTitle.Text = "传输列表";
            ClientSize = new Size(560, 360);
            lv_trans.Dock = DockStyle.Fill;
            lv_trans.View = View.Details;
            lv_trans.FullRowSelect = true;
            lv_trans.Columns.Add("文件名", 250);
            lv_trans.Columns.Add("类型", 60);
            lv_trans.Columns.Add("进度", 60);
            lv_trans.Columns.Add("状态", 160);
            splitContainer1.Panel2.Controls.Add(lv_trans);
        }

        public static FrmNewTransForm GetInstance_Trans()
        {
            if (instance == null || instance.IsDisposed) instance = new FrmNewTransForm();
            return instance;
        }

        /// <summary>Closing only hides the list, so transfers go on and the list keeps them.</summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a user close becomes a hide; other close reasons go on and close the form.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }

        /// <summary>Queues the files handed on by TransmissionService (upload_localpath, upload_pi_id, upload_proj_id, upload_parent_id, upload_parentpath, infos).</summary>
        public void appendUploadFiles(List<JObject> fileSends)
        {
            foreach (JObject jo in fileSends)
            {
                // The display name is the file part of the local path, e.g. C:\a\b.txt gives
                // b.txt.
                Add(new TransItem { upload = true, info = jo, pi_id = (string)jo["upload_pi_id"], proj_id = (string)jo["upload_proj_id"],
                    name = Path.GetFileName((string)jo["upload_localpath"]) });
            }
        }

        /// <summary>Queues the file records (JSON, as getFilesById returns them) for download into s_FoldPath; a folder brings its content.</summary>
        public void appendDownFiles(string[] downFiles, string s_FoldPath)
        {
            foreach (string f in downFiles)
            {
                JObject jo = ToolUtils.getJsonObj(f);
                // Each string is parsed as one JSON record; folder is the local directory the
                // entry is written into.
                Add(new TransItem { info = jo, folder = s_FoldPath, pi_id = (string)jo["pi_id"], proj_id = (string)jo["proj_id"], name = (string)jo["name"] });
            }
        }

        /// <summary>Stops and drops the transfers of a workspace or project (id is a pi_id or proj_id).</summary>
        public void removeitem(string id)
        {
            // Because both fields are tested, removing by a workspace id also drops the items of
            // every project in it that carry that pi_id.
            Remove(t => t.pi_id == id || t.proj_id == id);
        }

        /// <summary>Stops and drops the transfers of a deleted project.</summary>
        public void removepi(string proj_id)
        {
            Remove(t => t.proj_id == proj_id);
        }

        public bool isDoingWork()
        {
            // True while any item is neither finished nor removed, the one in progress included.
            lock (items) return items.Exists(t => !t.done && !t.removed);
        }

        private void Add(TransItem t)
        {
            lock (items)
            {
                items.Add(t);
                if (worker == null)
                {
                    worker = new Thread(Work) { IsBackground = true };
                    worker.Start();
                }
            }
            // The row is built later on the UI thread from t.name, t.progress and t.state as they
            // are at that moment, so a state set earlier still shows.
            Ui(() =>
            {
                t.row = new ListViewItem(new[] { t.name, t.upload ? "上传" : "下载", t.progress + "%", t.state });
                lv_trans.Items.Add(t.row);
            });
        }

        private void Remove(Predicate<TransItem> match)
        {
            List<TransItem> gone;
            lock (items)
            {
                // Matches leave the list under the lock, so Work never picks them; an item already
                // transferring is stopped through its Store below.
                gone = items.FindAll(match);
                items.RemoveAll(match);
            }
            foreach (TransItem t in gone)
            {
                t.removed = true;
                t.store.cancelUpload();
                t.store.cancelDownload();
                Ui(() => { if (t.row != null) lv_trans.Items.Remove(t.row); });
            }
        }

        private void Work()
        {
            while (true)
            {
                TransItem t;
                lock (items)
                {
                    t = items.Find(i => !i.done && !i.removed);
                    if (t == null)
                    {
                        // Clearing worker inside the same lock as the empty check means an Add
                        // that comes right after starts a new thread instead of queueing behind a
                        // finished one.
                        worker = null;
                        return;
                    }
                }
                try
                {
                    // Repeated values are skipped and values above 100 are clamped, e.g. 130 shows
                    // as 100%.
                    t.store.onReportProgress = p =>
                    {
                        if (p == t.progress) return;
                        t.progress = Math.Min(p, 100);
                        SetState(t, t.upload ? "正在上传" : "正在下载");
                    };
                    if (t.upload) Upload(t); else Download(t);
                }
                catch (Exception ex)
                {
                    // An exception marks only this item failed; the loop goes on to the next item.
                    logger.Error("[FrmNewTransForm]_Work", ex);
                    SetState(t, t.upload ? "上传失败" : "下载失败");
                }
                // done is set after failure or cancel too, so an item is never retried.
                t.done = true;
            }
        }

        private void Upload(TransItem t)
        {
            JObject jo = t.info;
            string local = (string)jo["upload_localpath"];
            // An empty infos means a new file; otherwise it is the existing file's JSON, whose
            // path and file_id make this upload a new version.
            string infos = (string)jo["infos"] ?? "";
            Dictionary<string, object> args = new Dictionary<string, object> { { "localpath", local }, { "proj_id", t.proj_id } };
            string fpath = ToolUtils.getJson(infos, "path");
            // sys_path is sent only for a new version (Store.Update); a first upload uses
            // Store.UpLoad.
            if (infos != "") args.Add("sys_path", fpath);
            string ret = t.store.UploadFile(t.pi_id, infos == "" ? Store.UpLoad : Store.Update, args);
            string r = ToolUtils.getJson(ret, "result");
            // removed is tested first, so a Remove during the transfer shows as cancelled whatever
            // Store returned.
            if (t.removed || r == "cancel")
            {
                SetState(t, "已取消");
                return;
            }
            if (r != "success")
            {
                string msg = ToolUtils.getJson(ret, "errorMesg");
                // The server's errorMesg is shown when present.
                SetState(t, msg != "" ? msg : "上传失败");
                return;
            }
            SetState(t, "正在保存");
            string user = glo_user_id ?? ConstOperation.User_Id;
            // Size and hash come from the local file after the upload; the timestamp is local time
            // in yyyy/MM/dd HH:mm:ss.
            string size = new System.IO.FileInfo(local).Length.ToString();
            string hashcode = HashFileUtil.HashFile(local, HashFileUtil.HashType);
            string now = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            string rev = ToolUtils.getJson(ret, "rev");
            string result;
            if (infos == "")
            {
                string[,] para = {
                    {"pi_id", t.pi_id}, {"proj_id", t.proj_id}, {"parent_id", (string)jo["upload_parent_id"]}, {"parentpath", (string)jo["upload_parentpath"] ?? ""},
                    {"name", t.name}, {"size", size}, {"create_user", user}, {"create_time", now}, {"doc_type", Doc.getDocType(local)},
                    {"type", FileTransTag.Type_file}, {"path", ToolUtils.getJson(ret, "path")}, {"rev", rev}, {"hashcode", hashcode} };
                // A new file record takes the storage path returned by the upload; a new version
                // keeps the existing file's path with the new rev.
                result = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.createFile, para);
            }
            else
            {
                string[,] para = {
                    {"modify_user", user}, {"modify_time", now}, {"pi_id", t.pi_id}, {"proj_id", t.proj_id}, {"file_id", ToolUtils.getJson(infos, "file_id")},
                    {"rev", rev}, {"path", fpath}, {"size", size}, {"doc_type", Doc.getDocType(local)}, {"hashcode", hashcode}, {"descript", "上传新版本"} };
                result = ServerOperation.doingMethod(FileversionParameter.FileVersionModel, FileversionParameter.addFileVersion, para);
            }
            if (!ServerResultStatus.S200.Equals(ToolUtils.getJson(result, ConstOperation.KeyOfStatus)))
            {
                SetState(t, "上传失败");
                return;
            }
            t.progress = 100;
            SetState(t, "上传完成");
            // Only a newly created file is pushed to the main window, using the record the server
            // returned.
            if (infos == "") FrmMain.GetInstance().refreshFiles(ToolUtils.getJson(result, ConstOperation.KeyOfDatas));
        }

        private void Download(TransItem t)
        {
            JObject jo = t.info;
            string file_id = (string)jo["file_id"];
            // Type 0 marks a folder; its entry completes as soon as its children are queued, not
            // when they finish.
            if ((string)jo["type"] == "0")
            {
                // A folder: made locally, its content (FileInfoModel.getDownDirInfos, the records below it) queued behind it.
                string dir = Path.Combine(t.folder, t.name);
                // CreateDirectory does not fail on an existing folder, so a download into an
                // existing tree merges with it.
                Directory.CreateDirectory(dir);
                string[,] para = { { "pi_id", t.pi_id }, { "proj_id", t.proj_id }, { "parent_id", file_id } };
                string ret = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.getDownDirInfos, para);
                if (!ServerResultStatus.S200.Equals(ToolUtils.getJson(ret, ConstOperation.KeyOfStatus)))
                {
                    SetState(t, "下载失败");
                    return;
                }
                List<string> children = new List<string>();
                foreach (JToken c in ToolUtils.getJsonArrayObj(ToolUtils.getJson(ret, ConstOperation.KeyOfDatas))) children.Add(c.ToString());
                // Called from the worker thread, this goes through Add, which finds the worker
                // running and starts no second thread.
                appendDownFiles(children.ToArray(), dir);
                t.progress = 100;
                SetState(t, "下载完成");
                return;
            }
            // Files, but not folders, require ToolUtils.TimeAllow(15) to pass first; otherwise the
            // item stops with a message asking to correct the local time.
            if (!ToolUtils.TimeAllow(15))
            {
                SetState(t, "计算机时间与服务器时间误差较大，请修改本地时间后重试");
                return;
            }
            string target = Path.Combine(t.folder, t.name);
            string bare = Path.GetFileNameWithoutExtension(t.name), ext = Path.GetExtension(t.name);
            // An existing file is never overwritten; numbered names are tried until one is free,
            // e.g. a.txt, then a(1).txt, a(2).txt.
            for (int n = 1; File.Exists(target); n++) target = Path.Combine(t.folder, bare + "(" + n + ")" + ext);
            Dictionary<string, object> args = new Dictionary<string, object> {
                { "filePath", (string)jo["path"] }, { "localPath", target }, { "size", (string)jo["size"] ?? "" }, { "rev", (string)jo["rev"] } };
            string hashcode = (string)jo["hashcode"];
            // hashcode is passed only when the record has one.
            if (!string.IsNullOrEmpty(hashcode)) args.Add("hashcode", hashcode);
            bool ok = t.store.DownLoadFile(t.pi_id, Store.DownLoad, args);
            // removed is checked before the Store result.
            if (t.removed)
            {
                SetState(t, "已取消");
                return;
            }
            if (!ok)
            {
                SetState(t, "下载失败");
                return;
            }
            t.progress = 100;
            SetState(t, "下载完成");
            // A download log is sent after success; its reply is not checked.
            string[,] log = { { "pi_id", t.pi_id }, { "proj_id", t.proj_id }, { "user_id", glo_user_id ?? ConstOperation.User_Id }, { "operaobj_id", file_id }, { "content", "下载文件" } };
            ServerOperation.doingMethod(LogParameter.LogModel, LogParameter.addDownFileLog, log);
        }

        private void SetState(TransItem t, string state)
        {
            t.state = state;
            Ui(() =>
            {
                // A missing row means Add's UI step has not run yet; it will pick up the stored
                // state and progress when it does.
                if (t.row == null) return;
                t.row.SubItems[2].Text = t.progress + "%";
                t.row.SubItems[3].Text = state;
            });
        }

        private void Ui(Action a)
        {
            // After dispose, updates are dropped; BeginInvoke queues the update without blocking
            // the worker.
            if (IsDisposed) return;
            if (InvokeRequired) BeginInvoke(a); else a();
        }
    }
}
