/*
 * Shows a file's version list and uploads new versions. The static ids choose the file and must be
 * set before the window is shown. LoadVersions copies them, fetches the list on a background
 * thread, builds the rows and hands them to the UI thread. uploadNewVersion runs on the main
 * window's thread. It gets the file's cloud path, lets the user pick a local file of the same
 * type, and has FrmShowProcess upload it and then submit the version record. The record's status
 * decides the message shown and whether the list reloads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.model.fileversion;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using TorreLor.Utils;

namespace TorreLor.Client.Forms
{
    /// <summary>
    /// A file's version history (FileVersionModel.getFileVersionList) for the file named by the
    /// static ids, and uploadNewVersion: a chosen local file uploaded through FrmShowProcess
    /// ("upVersion") and recorded as the file's new version.
    /// </summary>
    public class FrmFileversionForm : FrmBaseFormEx
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger("TorreLor.Client.Forms.FrmFileversionForm");
        /// <summary>
        /// These ids are static, so every instance shares them, and a change affects the next
        /// LoadVersions of any open window.
        /// </summary>
        public static string pi_id { get; set; }
        public static string proj_id { get; set; }
        public static string file_id { get; set; }
        public static string user_id { get; set; }
        public static string verdoc_type { get; set; }
        public string permsstr { get; set; }
        public string allUserInfoObj { get; set; }
        private readonly ListView lv_version = new ListView();

        public FrmFileversionForm()
        {
            Name = "FrmFileversionForm";
            lblTitle.Text = "历史版本";
            ClientSize = new Size(600, 360);
            lv_version.Dock = DockStyle.Fill;
            lv_version.View = View.Details;
            lv_version.FullRowSelect = true;
            lv_version.Columns.Add("版本", 60);
            lv_version.Columns.Add("修改人", 100);
            lv_version.Columns.Add("修改时间", 150);
            lv_version.Columns.Add("大小", 80);
            lv_version.Columns.Add("说明", 190);
            splitContainer1.Panel2.Controls.Add(lv_version);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The list loads each time the window is first shown.
            LoadVersions();
        }

        private void LoadVersions()
        {
            // The ids are copied before the thread starts, so a later change of the statics cannot
            // mix ids within one request.
            string pi = pi_id, proj = proj_id, file = file_id;
            new Thread(() =>
            {
                List<ListViewItem> rows = new List<ListViewItem>();
                try
                {
                    string[,] para = { { "pi_id", pi }, { "proj_id", proj }, { "file_id", file } };
                    string ret = ServerOperation.doingMethod(FileversionParameter.FileVersionModel, FileversionParameter.getFileVersionList, para);
                    // On a failed status the alert is shown and the return skips the update below,
                    // so the list keeps its previous rows.
                    if (!ServerResultStatus.S200.Equals(ToolUtils.getJson(ret, ConstOperation.KeyOfStatus)))
                    {
                        ExAlert.GetInstance().ShowAlert("获取历史版本失败，请稍后再试", this);
                        return;
                    }
                    foreach (JToken v in ToolUtils.getJsonArrayObj(ToolUtils.getJson(ret, ConstOperation.KeyOfDatas)))
                    {
                        string uid = (string)v["modify_user"] ?? "";
                        // Names come from Cache.getUser; an empty name falls back to showing the
                        // raw user id.
                        string name = uid == "" ? "" : Cache.getUser(uid).Name;
                        long size;
                        // A numeric size such as "2048" goes through ToolUtils.formatSize, while a
                        // non-numeric one is shown as received.
                        rows.Add(new ListViewItem(new[] { (string)v["version"], string.IsNullOrEmpty(name) ? uid : name, (string)v["modify_time"],
                            long.TryParse((string)v["size"], out size) ? ToolUtils.formatSize(size) : (string)v["size"], (string)v["descript"] }));
                    }
                }
                catch (Exception ex)
                {
                    // After an exception, the rows gathered so far are still shown, because
                    // control continues to the update below.
                    logger.Error("[FrmFileversionForm]_LoadVersions", ex);
                }
                // This check skips the update when the window was closed during the fetch.
                if (IsDisposed) return;
                BeginInvoke(new Action(() =>
                {
                    lv_version.Items.Clear();
                    lv_version.Items.AddRange(rows.ToArray());
                }));
            }) { IsBackground = true }.Start();
        }

        /// <summary>Lets the user pick a local file of the same type and uploads it as the next version of the file; reload refreshes this window's list afterwards.</summary>
        public void uploadNewVersion(string pi_id, string proj_id, string file_id, bool reload)
        {
            FrmMain main = FrmMain.GetInstance();
            // A call from another thread is re-run on the main window's thread, and Invoke waits
            // for it to finish.
            if (main.InvokeRequired)
            {
                main.Invoke(new Action(() => uploadNewVersion(pi_id, proj_id, file_id, reload)));
                return;
            }
            model.fileinfo.FileInfo fileInfo = new model.fileinfo.FileInfo();
            fileInfo.pi_id = pi_id;
            fileInfo.proj_id = proj_id;
            // The parameters here shadow the static ids; the cloud path is looked up for these
            // arguments.
            string ret = fileInfo.getDirOrDoc(file_id);
            string datas = ToolUtils.getJson(ret, ConstOperation.KeyOfDatas);
            string path = ToolUtils.getJson(datas, "path");
            // A failed status or an empty path is both reported as a network error.
            if (!ServerResultStatus.S200.Equals(ToolUtils.getJson(ret, ConstOperation.KeyOfStatus)) || path == "")
            {
                ExAlert.GetInstance().ShowAlert("网络异常，请重试!", main);
                return;
            }
            string local;
            using (OpenFileDialog dialog = new OpenFileDialog { Title = "上传新版本", Multiselect = false })
            {
                // Cancelling the file picker ends the method silently.
                if (dialog.ShowDialog(main) != DialogResult.OK) return;
                local = dialog.FileName;
            }
            // Doc types are compared case-insensitively.
            string doc_type = Doc.getDocType(local);
            // The stored object keeps the extension of the cloud path, so a new version must be of the same type.
            if (!doc_type.Equals(Doc.getDocType(path), StringComparison.OrdinalIgnoreCase))
            {
                ExAlert.GetInstance().ShowAlert("请选择与原文件类型相同的文件!", main);
                return;
            }
            FrmShowProcess sp = new FrmShowProcess();
            sp.pi_id = pi_id;
            sp.proj_id = proj_id;
            sp.file_id = file_id;
            sp.filepath = local;
            sp.len_path = path;
            sp.operaType = "upVersion";
            // The record carries the size in bytes and a hash of the local file, with the local
            // time as the modification time.
            sp.dic_UpdateInfo = new Dictionary<string, string> {
                { "modify_user", ConstOperation.User_Id }, { "modify_time", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") },
                { "pi_id", pi_id }, { "proj_id", proj_id }, { "file_id", file_id }, { "path", path },
                { "size", new System.IO.FileInfo(local).Length.ToString() }, { "doc_type", doc_type },
                { "hashcode", HashFileUtil.HashFile(local, HashFileUtil.HashType) }, { "descript", "上传新版本" } };
            // Once the upload finishes, the version record is submitted with the upload result
            // stored under "upVersion".
            sp.onUpLoadComplete = () => sp.submitRdCloudUpdateInfo(sp.result["upVersion"]);
            sp.ShowDialog(main);
            // When the user cancelled the progress window, no message is shown.
            if (sp.iscancel) return;
            bool ok = ServerResultStatus.S200.Equals(ToolUtils.getJson(sp.updateInfoResult, ConstOperation.KeyOfStatus));
            // A failed upload is already reported by FrmShowProcess; here the outcome of the version record is.
            if (ok) ExAlert.GetInstance().ShowAlert("上传新版本成功!", main);
            else if (sp.result.ContainsKey("upVersion") && ToolUtils.getJson(sp.result["upVersion"], "result") == "success")
                ExAlert.GetInstance().ShowAlert("上传新版本失败!", main);
            // The reload only happens on success with the window still open. It uses the static
            // ids, not this method's arguments.
            if (ok && reload && !IsDisposed) LoadVersions();
        }
    }
}
