/*
 * Downloads versions of cloud documents into a local buffer cache and opens them in one of three
 * ways: as a read-only preview of one version or of a related or template file, as a two-version
 * comparison run by a wscript script, or as an editable copy held under a server edit lock. The
 * edit path starts in openFile, which checks that the file exists, its lock state and the open
 * text-editor limit, and then calls openserverFile. openserverFile downloads the file when needed,
 * launches it, records it in ModifyFileLifeDic and hands it to a FileListener, whose result
 * decides whether unLockFile releases the lock. YourChoise inspects the leftover local edit copy
 * and its flag file and returns a DialogResult of the kind openFile takes as dr. Each download is
 * preceded by checkDiskIsOK and runs through a modal FrmShowProcess dialog or a ShowProcess whose
 * progress is forwarded to the embedded JS view. Download logs are posted to the server on
 * background threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorreLor.Client.Util;
using TorreLor.Client.Common.store;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorreLor.Model;
using TorreLor.Client.UC;
using TorreLor.Client.Forms;
using System.Windows.Forms;
using System.Diagnostics;
using Alphaleonis.Win32.Filesystem;
using TorreLor.Client.Common;
using TorreLor.Client.Common.ProcessManager;
using TorreLor.Client.model.log;
using System.Threading;
using TorreLor.Dapper;
using Microsoft.Win32;

namespace TorreLor.Client.model.fileinfo
{
    public class FilePreview
    {
        /// <summary>
        /// A single static logger shared by every instance and by the static unLockFile and
        /// setReadOnly. It is named after the declaring type, which is found through reflection.
        /// </summary>
        private static TorreLor.Utils.ILogger logger = TorreLor.Utils.LoggerFactory.GetLogger(System.Reflection.MethodBase
            .GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// Static table keyed by cloud file id. openserverFile stores a string array in it: pi_id,
        /// proj_id, file id, current user id, lock status and local edit path. A later open of the
        /// same file replaces the earlier entry.
        /// </summary>
        public static Dictionary<string, object> ModifyFileLifeDic = new Dictionary<string, object>();
        /// <summary>
        /// Suffix added to the user-project-file key to name the flag file in the modify-flag
        /// folder. YourChoise and openserverFile test whether that file exists, and openserverFile
        /// creates it and deletes it.
        /// </summary>
        public static string spcialmodifyFlag = ".rdflag";

        /// <summary>
        /// Prefix that parseEditFileName puts in front of every local edit copy's file name. The
        /// same prefix is therefore part of every path looked up in openFrmTxtModify and
        /// ModifyFileLifeDic.
        /// </summary>
        public static string qianStrs = "【云协作编辑】";
        /// <summary>
        /// Separator for the per-file key User_Id-pi_id-proj_id-file_id. For example, users u1, p2,
        /// j3, f4 give "u1-p2-j3-f4", which names both the edit folder and the flag file.
        /// </summary>
        public static string OnlyKeyFlag = "-";

        /// <summary>
        /// Static, so the value is shared across instances. openserverFile sets it from whether the
        /// flag file exists. openFile passes the last value written to the FileListener it builds
        /// for a Yes answer.
        /// </summary>
        public static bool hasspcialmodifyFlag = false;

        public DbBase CommonDB { set; get; }
        public DbBase PersonalDB { set; get; }
        /// <summary>
        /// 差异文件处理
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="filename"></param>
        /// <param name="path"></param>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <param name="rev1"></param>
        /// <param name="rev2"></param>
        /// <param name="v1_size"></param>
        /// <param name="v2_size"></param>
        public void differentFiles(string pi_id, string filename, string path, string v1, string v2, string rev1,
            string rev2, string v1_size, string v2_size, string proj_id, string file_id)
        {
            // The MD5 of the server path names the cache folder, so every version of one server
            // file lands in the same folder and is told apart only by the version tag in the file
            // name.
            string hpath = ToolUtils.MD5Encode(path);
            try
            {

                string doctype = Doc.getDocType(filename);
                string filenamewithoutex = Doc.getName(filename);
                // Cache name pattern name_version.ext. If getName and getDocType split
                // "report.docx" into "report" and "docx", then v1 "v3" gives "report_v3.docx".
                string file1 = filenamewithoutex + "_" + v1 + "." + doctype;
                string bufferfilepath =
                    Global.getBufferPath(ConstOperation.version + "\\" + hpath);
                
                Doc.createDirs(bufferfilepath);

                string localpath1 = bufferfilepath + "\\" + file1;
                // A cached copy is reused as it stands without a size or hash check. That is why a
                // failed or cancelled download deletes its partial file below.
                if (!Doc.existPath(localpath1))
                {
                    // The first character of the local path is taken as the drive for the
                    // free-space check, so the buffer path must begin with a drive letter such as
                    // "C".
                    string p1 = localpath1.Substring(0, 1);
                    bool djs1 = checkDiskIsOK(v1_size, p1);
                    if (!djs1)
                    {
                        return;
                    }

                    FrmShowProcess sp = new FrmShowProcess();
                    try
                    {
                        // The download dialog is filled and shown on the main form's UI thread.
                        // Invoke blocks until ShowDialog returns, so iscancel and result are read
                        // only after the dialog has closed.
                        FrmMain.GetInstance().Invoke(new MethodInvoker(delegate()
                        {
                            sp.size = v1_size;
                            sp.pi_id = pi_id;
                            sp.filepath = localpath1;
                            sp.len_path = path;
                            sp.len_rev = rev1;
                            sp.proj_id = proj_id;
                            sp.file_id = file_id;
                            sp.operaType = "download";
                            sp.TopMost = false;
                            sp.BringToFront();
                            sp.ShowDialog();
                        }));
                    }
                    catch (Exception e)
                    {
                        // If the dialog could not be shown, the comparison stops with only a log
                        // entry, and any partly written file is left in place.
                        logger.Error("[FilePreview]_differentFiles下载异常：" + e);
                        return;
                    }

                    // The dialog reports failure either by iscancel or by a result entry under the
                    // "download" key equal to Store.ErrorInfo. The partial file is deleted so the
                    // cache check above does not later treat it as a good copy.
                    if (sp.iscancel || (sp.result.Count > 0 && Store.ErrorInfo.Equals(sp.result[sp.operaType])))
                    {
                        try
                        {
                            File.Delete(localpath1);
                        }
                        catch (Exception e)
                        {
                            logger.Error("[FilePreview]_differentFiles删除异常：" + e);
                        }

                        return;
                    }
                }

                // The second version follows the same steps as the first: same folder, same name
                // pattern, and its own disk check and dialog.
                var file2 = filenamewithoutex + "_" + v2 + "." + doctype;
                string localpath2 = bufferfilepath + "\\" + file2;

                if (!Doc.existPath(localpath2))
                {
                    string p2 = localpath2.Substring(0, 1);
                    bool djs2 = checkDiskIsOK(v2_size, p2);
                    if (!djs2)
                    {
                        return;
                    }

                    FrmShowProcess sp = new FrmShowProcess();
                    try
                    {
                        FrmMain.GetInstance().Invoke(new MethodInvoker(delegate()
                        {
                            sp.size = v2_size;
                            sp.pi_id = pi_id;
                            sp.filepath = localpath2;
                            sp.len_path = path;
                            sp.len_rev = rev2;
                            sp.proj_id = proj_id;
                            sp.file_id = file_id;
                            sp.operaType = "download";
                            sp.TopMost = false;
                            sp.BringToFront();
                            sp.ShowDialog();
                        }));
                    }
                    catch (Exception e)
                    {
                        logger.Error("[FilePreview]_differentFiles下载异常：" + e);
                        return;
                    }

                    if (sp.iscancel || (sp.result.Count > 0 && Store.ErrorInfo.Equals(sp.result[sp.operaType])))
                    {
                        try
                        {
                            File.Delete(localpath2);
                        }
                        catch (Exception e)
                        {
                            logger.Error("[FilePreview]_differentFiles删除异常：" + e);
                        }

                        return;
                    }

                    // The download log is posted only when the second version had to be
                    // downloaded. Its ids come from the static fields of FrmFileversionForm, not
                    // from this method's parameters.
                    Thread t = new Thread(() =>
                    {
                        string[,] v2Para = new[,] {{"pi_id", Forms.FrmFileversionForm.pi_id}, {"proj_id", Forms.FrmFileversionForm.proj_id},
                            {"user_id", Forms.FrmFileversionForm.user_id}, {"operaobj_id", Forms.FrmFileversionForm.file_id}, {"content", "文件对比下载V1、V2文件"}};
                        ServerOperation.doingMethod(LogParameter.LogModel, LogParameter.addDownFileLog, v2Para);
                    });
                    // A background thread does not keep the process alive and is never joined, so
                    // a failed log call does not affect the comparison.
                    t.IsBackground = true;
                    t.Start();
                }

                // Both versions must be present before the script runs. Marking them read-only
                // keeps edits made in the diff tool out of the cached versions that later calls
                // reuse.
                if (Doc.existPath(localpath1) && Doc.existPath(localpath2))
                {
                    setReadOnly(localpath1);

                    setReadOnly(localpath2);
                }
                else
                {
                    return;
                }

                try
                {
                    RegistryKey classesRoot = Registry.ClassesRoot;
                    try
                    {
                        // Sets the default value of the .js extension key to JSFile before
                        // launching the script. If this fails, for example without write access to
                        // the registry, it is logged and the launch still goes ahead.
                        RegistryKey jsKey = classesRoot.CreateSubKey(".js");
                        jsKey.SetValue("", "JSFile");
                    }
                    catch (Exception e)
                    {
                        logger.Error("[FilePreview]_differentFiles开机自动运行异常1：" + e);
                    }

                    // Arguments are the quoted script path, then the quoted V1 and V2 paths. With
                    // doctype "xlsx" the script is Tools\JS\diff-xls.js; for types that
                    // getJsByDocType does not map, the script name is empty.
                    string param = "\"" + Global.getPath("Tools\\JS") + "\\" +
                                   this.getJsByDocType(doctype) + "\" \"" + localpath1 + "\" \"" +
                                   localpath2 + "\"";
                    Process go1 = new Process();
                    go1.StartInfo.FileName = "wscript";
                    go1.StartInfo.Arguments = param;
                    // wscript is started directly rather than through the shell, and the method
                    // does not wait for it to exit.
                    go1.StartInfo.UseShellExecute = false;
                    go1.Start();
                    // Tells the JS view that a comparison was started, under the "contrast" tag.
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_AddMonDatas", new object[] { "contrast" });
                }
                catch (Exception e)
                {
                    logger.Error("[FilePreview]_differentFiles开机自动运行异常2：" + e);
                    MessageBox.Show("error = " + e.Message);
                }
            }
            catch (Exception e)
            {
                logger.Error("[FilePreview]_differentFiles_Error：" + e);
            }
        }

        private static void setReadOnly(string filePath)
        {
            try
            {
                // ORs ReadOnly into the existing attributes so that hidden, archive and similar
                // flags are kept. Any error is logged and not thrown, so callers go on to open the
                // file anyway.
                File.SetAttributes(filePath, File.GetAttributes(filePath) | System.IO.FileAttributes.ReadOnly);
            }
            catch (Exception e)
            {
                logger.Error("[FilePreview]_setReadOnly：" + e);
            }
        }

        public string getJsByDocType(string doctype)
        {
            // The match ignores case, so "DOCX" and "docx" both give diff-doc.js. Any other
            // extension, including an empty one, gives an empty string.
            doctype = doctype.ToLower();
            if (doctype.Equals("doc") || doctype.Equals("docx"))
            {
                return "diff-doc.js";
            }
            else if (doctype.Equals("xls") || doctype.Equals("xlsx"))
            {
                return "diff-xls.js";
            }
            else if (doctype.Equals("ppt") || doctype.Equals("pptx"))
            {
                return "diff-ppt.js";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 版本文件预览
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="file_id"></param>
        /// <param name="v1"></param>
        /// <param name="rev"></param>
        /// <param name="parent_id"></param>
        /// <returns></returns>
        public string previewFiles(string pi_id, string proj_id, string file_id, string v1, string rev,
            string parent_id, string hashcode, string v_size, bool isLockOpen = false, bool isMonitor = false)
        {
            // Existence is checked against the server before anything else. When it fails,
            // CheckNetWork.current_status decides which alert is shown: a network failure or a
            // deleted or moved file.
            FileInfoCheck fileChk = new FileInfoCheck(pi_id, proj_id, file_id, parent_id);
            if (!fileChk.isExistDirOrDoc())
            {
                if (!CheckNetWork.current_status)
                {
                    ExAlert.GetInstance().ShowAlert("网络连接失败!", FrmMain.GetInstance());
                }
                else
                {
                    ExAlert.GetInstance().ShowAlert("文件已被删除或移动!", FrmMain.GetInstance());
                }

                return "";
            }

            // Path, name and size come from the server's current file info, not from the caller.
            // The cache folder and disk check therefore always follow the server's view.
            var jo = fileChk.getFileInfo();
            var path = jo.GetValue("path").ToString();
            var filename = jo.GetValue("name").ToString();
            string size = jo.GetValue("size").ToString();
            var hpath = ToolUtils.MD5Encode(path);
            try
            {
                // Names containing characters that Doc.hasSpecialStr rejects are refused before
                // any folder is created.
                if (Doc.hasSpecialStr(filename))
                {
                    ExAlert.GetInstance().ShowAlert(StaticOperation.GetShortFileName(filename) + "文件名不支持特殊字符，请重命名后再操作！",
                        FrmMain.GetInstance());
                    return "";
                }

                bool hasRev;
                // v1 may carry "version,rev". For "v3,120", v1 becomes "v3" and hasRev is true.
                // For "v3," hasRev is false but the caller's v_size is kept. Without a comma,
                // hasRev is false and v_size is replaced by the server size.
                if (v1.IndexOf(",") >= 0)
                {
                    var v1rev = v1.Split(',');
                    v1 = v1rev[0];
                    hasRev = v1rev[1].Length > 0;
                }
                else
                {
                    hasRev = false;
                    v_size = size;
                }

                string doctype = Doc.getDocType(filename);
                string filenamewithoutex = Doc.getName(filename);
                var file = filenamewithoutex + "_" + v1 + "." + doctype;
                // Previews are cached under file\version\<md5 of path>, a different folder from
                // the one differentFiles uses, so the two features do not share downloaded copies.
                string bufferfilepath =
                    Global.getBufferPath(ConstOperation.file + "\\" + ConstOperation.version) + "\\" + hpath;

                Doc.createDirs(bufferfilepath);
                string localpath = bufferfilepath + "\\" + file;

                // Only the file name is measured here, not the full local path built above.
                if (ToolUtils.IsPathTooLong(filename))
                {
                    ExAlert.GetInstance().ShowAlert("路径名或文件名长度大于系统限制,请选择其它路径", FrmMain.GetInstance());
                    return "";
                }

                // The server's latest rev, version and modify fields are kept for the reply.
                // rev_old keeps the caller's rev so that the end of the method can tell whether
                // the download switched to the latest revision.
                string rev_new = jo.GetValue("rev").ToString();
                string version_new = jo.GetValue("version").ToString();
                string modify_time_new = jo.GetValue("modify_time").ToString();
                string modify_user_new = jo.GetValue("modify_user").ToString();
                string rev_old = rev;

                if (!Doc.existPath(localpath))
                {
                    // With a file id and no explicit rev, the target becomes the server's latest
                    // version: name "_v" + version_new and rev = rev_new. For example, if the
                    // caller asked "v3" and the server is at 5 with rev 120, the name becomes
                    // "..._v5.ext" and rev becomes "120".
                    if (!"".Equals(file_id))
                    {
                        if (hasRev)
                        {
                            file = filenamewithoutex + "_" + v1 + "." + doctype;
                            localpath = bufferfilepath + "\\" + file;
                        }
                        else
                        {
                            file = filenamewithoutex + "_v" + version_new + "." + doctype;
                            localpath = bufferfilepath + "\\" + file;
                            rev = rev_new;
                        }
                    }

                    string p = localpath.Substring(0, 1);
                    // The free-space check uses the server's current size even when an older
                    // version is being fetched.
                    bool okOfDisk = checkDiskIsOK(size, p);
                    if (!okOfDisk)
                    {
                        return "";
                    }

                    bool SaveFlag;
                    // Both helpers return false on cancel or on a download error. CanSave_New also
                    // returns false when the process manager is full. An explicit rev uses the
                    // modal dialog; the latest version uses ShowProcess with progress shown in the
                    // JS view.
                    if (hasRev)
                    {
                        SaveFlag = CanSave_Old(isLockOpen, pi_id, proj_id, file_id, path, rev, localpath, v_size,
                            hashcode);
                    }
                    else
                    {
                        SaveFlag = CanSave_New(isLockOpen, pi_id, proj_id, file_id, path, rev, localpath, v_size,
                            hashcode);
                    }

                    if (!SaveFlag)
                    {
                        return "";
                    }


                    // The preview download log is posted on a background thread that is never
                    // joined, and only when a download actually took place.
                    Thread t = new Thread(() =>
                    {
                        string[,] para = new[,]
                        {
                            {"pi_id", pi_id}, {"proj_id", proj_id}, {"user_id", ConstOperation.User_Id},
                            {"operaobj_id", file_id}, {"content", "版本预览"}
                        };
                        ServerOperation.doingMethod(LogParameter.LogModel, LogParameter.addDownFileLog, para);
                    });
                    t.IsBackground = true;
                    t.Start();
                }

                // Existence is checked again because the cached-copy path and the download path
                // both end here. A missing file at this point means the download produced nothing.
                if (Doc.existPath(localpath))
                {
                    setReadOnly(localpath);

                    string cmd = "\"" + localpath + "\"";
                    // The quoted path is handed to the shell, so the file opens in whatever
                    // program is registered for its extension.
                    Process.Start(cmd);
                    // Records the file in the main form's used-file list with the "preview" tag.
                    // The JS view is told only when the caller passes isMonitor.
                    FrmMain.GetInstance().AddOrUpdateSubUsedFile(pi_id, proj_id, file_id, "preview");

                    if (isMonitor)
                    {
                        FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_AddMonDatas",
                            new object[] { "preview" });
                    }
                }
                else
                {
                    ExAlert.GetInstance().ShowAlert("下载失败！", FrmMain.GetInstance());
                }

                // rev differs from rev_old only after the latest-version switch above. In that
                // case the reply is built from the server's latest metadata with "lock" set to
                // "1"; otherwise the server info is returned unchanged.
                if (!rev_old.Equals(rev))
                {
                    JObject job = new JObject();
                    job.Add("rev", rev_new);
                    job.Add("size", size);
                    job.Add("version", version_new);
                    job.Add("modify_time", modify_time_new);
                    job.Add("modify_user", modify_user_new);
                    job.Add("file_id", file_id);
                    job.Add("lock", "1");
                    return job.ToString();
                }
                else
                {
                    return jo.ToString();
                }
            }
            catch (Exception e)
            {
                // Any exception after the existence check is logged and the caller gets an empty
                // string, the same value as for a refusal.
                logger.Error("[previewFiles]_differentFiles Error：" + e);
            }

            return "";
        }

        private bool CanSave_New(bool isLockOpen, string pi_id, string proj_id, string file_id, string path,
            string rev, string localpath, string v_size, string hashcode)
        {
            // Bundles the download request for ShowProcess. OperateType.DownLoad marks it as a
            // plain download, and hashcode and IsLockOpen are passed through from previewFiles.
            ShowProcessModel info = new ShowProcessModel
            {
                IsLockOpen = isLockOpen,
                pi_id = pi_id,
                proj_id = proj_id,
                file_id = file_id,
                path = path,
                rev = rev,
                filePath = localpath,
                size = v_size,
                hashcode = hashcode,
                OperateType = OperateType.DownLoad
            };
            ShowProcess sp = new ShowProcess(info);

            //下载
            try
            {
                // Each progress report is forwarded to the JS view with the file id, "download",
                // the message and the progress value. A completion event follows when the report
                // is marked completed.
                sp.onReportInfo += (ShowProcessResult r) =>
                {
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_showprocess",
                        new object[] { file_id, "download", r.Message, r.Progress.ToString() });
                    if (r.IsCompleted)
                    {
                        FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_processcomplete",
                            new object[] { file_id });
                    }
                };
                // When the process manager reports full, the method returns false before Start, so
                // nothing is downloaded and there is no file to clean up.
                if (ShowProcessManager.GetInstance().IsFullAlert())
                {
                    return false;
                }

                // The checks below read IsCancel and Result directly after Start returns, so the
                // download outcome must be settled by then.
                sp.Start();
            }
            catch (Exception ex)
            {
                logger.Error("[previewFiles]_previewFiles ：" + ex);
            }

            // A cancel or any error message counts as failure. The partial file is deleted so
            // previewFiles' cache check will not reuse it, and delete errors are ignored.
            if (sp.IsCancel || !string.IsNullOrEmpty(sp.Result.ErrorMessage))
            {
                try
                {
                    File.Delete(localpath);
                }
                catch (Exception)
                {
                }

                return false;
            }

            return true;
        }

        private bool CanSave_Old(bool isLockOpen, string pi_id, string proj_id, string file_id, string path,
            string rev, string localpath, string v_size, string hashcode)
        {
            // Same modal download dialog as in differentFiles, plus isLockOpen. Exceptions from
            // Invoke are ignored, so the result depends only on the dialog's fields afterwards.
            FrmShowProcess sp = new FrmShowProcess();
            try
            {
                FrmMain.GetInstance().Invoke(new MethodInvoker(delegate()
                {
                    sp.isLockOpen = isLockOpen;
                    sp.size = v_size;
                    sp.pi_id = pi_id;
                    sp.filepath = localpath;
                    sp.len_path = path;
                    sp.len_rev = rev;
                    sp.proj_id = proj_id;
                    sp.file_id = file_id;
                    sp.operaType = "download";
                    sp.TopMost = false;
                    sp.BringToFront();
                    sp.ShowDialog();
                }));
            }
            catch (Exception)
            {
            }

            // Failure is detected the same way as in differentFiles: cancel, or a "download"
            // result equal to Store.ErrorInfo. The partial file is removed.
            if (sp.iscancel || (sp.result.Count > 0 && Store.ErrorInfo.Equals(sp.result[sp.operaType])))
            {
                try
                {
                    File.Delete(localpath);
                }
                catch (Exception)
                {
                }

                return false;
            }

            return true;
        }

        public string previewConnFile(string pi_id, string proj_id, string file_id, string filename, string path,
            string v1, string rev, string size, string operaType = null)
        {
            // Unlike previewFiles, there is no server existence check. Name, path and size are
            // taken from the caller, but the cache layout file\version\<md5 of path>\name_v1.ext
            // is the same.
            var hpath = ToolUtils.MD5Encode(path);
            try
            {
                string doctype = Doc.getDocType(filename);
                string filenamewithoutex = Doc.getName(filename);
                var file = filenamewithoutex + "_" + v1 + "." + doctype;
                var bufferfilepath =
                    Global.getBufferPath(ConstOperation.file + "\\" + ConstOperation.version) + "\\" + hpath;

                Doc.createDirs(bufferfilepath);
                string localpath = bufferfilepath + "\\" + file;

                // An existing cached copy skips the disk check, the download and the log, and goes
                // straight to opening.
                bool flag = false;
                if (File.Exists(localpath))
                {
                    flag = true;
                }

                string rev_old = rev;

                if (!flag)
                {
                    string p = localpath.Substring(0, 1);
                    var okOfDisk = checkDiskIsOK(size, p);
                    if (!okOfDisk)
                    {
                        return "";
                    }

                    // When operaType equals Store.SysTemplateFile the download is typed
                    // DownloadSys; any other value, including null, uses DownLoad.
                    ShowProcessModel info = new ShowProcessModel
                    {
                        pi_id = pi_id,
                        proj_id = proj_id,
                        file_id = file_id,
                        path = path,
                        rev = rev,
                        filePath = localpath,
                        size = size,
                        OperateType = Store.SysTemplateFile.Equals(operaType)
                            ? OperateType.DownloadSys
                            : OperateType.DownLoad
                    };
                    ShowProcess ssp = new ShowProcess(info);
                    //下载
                    try
                    {
                        ssp.onReportInfo += (ShowProcessResult r) =>
                        {
                            FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_showprocess",
                                new object[] { file_id, "download", r.Message, r.Progress.ToString() });
                            if (r.IsCompleted)
                            {
                                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_processcomplete",
                                    new object[] { file_id });
                            }
                        };
                        // When the process manager is full, the method returns with no download
                        // and no file opened.
                        if (ShowProcessManager.GetInstance().IsFullAlert())
                        {
                            return "";
                        }

                        ssp.Start();
                    }
                    catch (Exception e)
                    {
                        logger.Error("[previewFiles]_openserverFile3 ：" + e);
                    }


                    // On cancel or error, the partial file is deleted so it is not later taken for
                    // a cached copy, and the caller gets an empty string.
                    if (ssp.IsCancel || !string.IsNullOrEmpty(ssp.Result.ErrorMessage))
                    {
                        try
                        {
                            File.Delete(localpath);
                        }
                        catch (Exception)
                        {
                        }

                        return "";
                    }

                    // Logged with an empty proj_id, as a template or related-file preview.
                    Thread t = new Thread(() =>
                    {
                        string[,] para = new[,]
                        {
                            {"pi_id", pi_id}, {"proj_id", ""}, {"user_id", ConstOperation.User_Id},
                            {"operaobj_id", file_id}, {"content", "模板或关联文件预览"}
                        };
                        ServerOperation.doingMethod(LogParameter.LogModel, LogParameter.addDownFileLog, para);
                    });
                    t.IsBackground = true;
                    t.Start();
                }

                if (Doc.existPath(localpath))
                {
                    // The file is set read-only before opening so the viewer cannot write back
                    // into the cache.
                    setReadOnly(localpath);

                    Process.Start(localpath);
                }

                if (!rev_old.Equals(rev))
                {
                    return "";
                }

                return "";
            }
            catch (Exception e)
            {
                logger.Error("[previewFiles]_previewConnFile Error_Error：" + e);
            }

            return "";
        }

        public DialogResult YourChoise(string modifyArgs)
        {
            // Locals start as empty strings so that the exception path still has defined values.
            // The result is decided only by the two local files checked below.
            string modify_time = "";
            string mid = "";
            String file_id = "",
                filename = "",
                path = "",
                filePath = "",
                rev = "",
                pi_id = "",
                proj_id = "",
                doc_type = "",
                version = "",
                pid = "",
                parent_id = "";
            FileLock locakOfDoc = new FileLock();

            string modifyguidflagFlag = "";
            String OnlyKeyFoldName = "";
            try
            {
                // modify_time, file_id, filename, path, rev, pi_id, proj_id, doc_type, version and
                // parent_id are required. A missing one throws inside the try, which logs and
                // returns None. mid and filePath are optional.
                JObject joargument = ToolUtils.getJsonObj(modifyArgs);
                modify_time = joargument["modify_time"].ToString();
                mid = joargument["mid"] != null ? joargument["mid"].ToString() : "";
                file_id = joargument["file_id"].ToString();
                filename = joargument["filename"].ToString();
                path = joargument["path"].ToString();
                filePath = joargument["filePath"] == null ? "" : joargument["filePath"].ToString();
                rev = joargument["rev"].ToString();
                pi_id = joargument["pi_id"].ToString();
                proj_id = joargument["proj_id"].ToString();
                doc_type = joargument["doc_type"].ToString();
                version = joargument["version"].ToString();
                pid = joargument["file_id"].ToString();
                parent_id = joargument["parent_id"].ToString();

                StringBuilder OnlyKeyFoldName_sb = new StringBuilder("");
                // Builds the same per-file key that openFile and openserverFile build, so all
                // three locate the same edit folder and flag file.
                OnlyKeyFoldName_sb.Append(ConstOperation.User_Id).Append(OnlyKeyFlag)
                    .Append(pi_id).Append(OnlyKeyFlag)
                    .Append(proj_id).Append(OnlyKeyFlag)
                    .Append(file_id);
                OnlyKeyFoldName = OnlyKeyFoldName_sb.ToString();
                modifyguidflagFlag = $"{OnlyKeyFoldName}{spcialmodifyFlag}";

                // Path of the local edit copy: buffer\file\content\<key>\ followed by the prefixed
                // file name with spaces removed.
                var modifyArgsPath = parseEditFileName(OnlyKeyFoldName, filename);
                // The flag file lives in the modify-flag folder under the key plus ".rdflag".
                // openserverFile writes it when it opens a file for editing.
                string modifyguidflagPath = Path.Combine(new string[]
                {
                    Global.getBufferPath(ConstOperation.file + "\\" + ConstOperation.content + "\\" +
                                         ConstOperation.content_modifyFlagFold),
                    modifyguidflagFlag
                });

                Alphaleonis.Win32.Filesystem.FileInfo modifyfileinfo = new Alphaleonis.Win32.Filesystem.FileInfo(modifyArgsPath);
                // For text files, an existing copy always gives None, so text edits never produce
                // the Yes answer that makes openFile upload the leftover copy.
                string[] arrayOfTextFileEx = { ".txt" };
                int getFileExingArrayPos = Array.IndexOf(arrayOfTextFileEx, modifyfileinfo.Extension.ToLower());
                if (getFileExingArrayPos != -1 && File.Exists(modifyArgsPath))
                {
                    return DialogResult.None;
                }

                // For other types, the copy must exist and not be in use. It gives Yes only when
                // the flag file is also present; every other case gives None. This method never
                // returns No.
                if (File.Exists(modifyArgsPath) && !Doc.IsFileInUse(modifyArgsPath))
                {
                    if (File.Exists(modifyguidflagPath))
                    {
                        return DialogResult.Yes;
                    }

                    return DialogResult.None;
                }
            }
            catch (Exception e)
            {
                logger.Error("[previewFiles]_openFile Error_Error：" + e);
            }

            return DialogResult.None;
        }

        public string openFile(string modifyArgs, DialogResult dr)
        {
            String OnlyKeyFoldName = "";

            string s = "";
            JObject jsonObj = new JObject();
            // These keys are read outside any try, so a missing file_id, pi_id, proj_id or
            // parent_id throws to the caller instead of returning an empty string.
            JObject joargument = ToolUtils.getJsonObj(modifyArgs);
            string file_id = joargument["file_id"].ToString();
            string pi_id = joargument["pi_id"].ToString();
            string proj_id = joargument["proj_id"].ToString();
            string parent_id = joargument["parent_id"].ToString();

            //打开文件先判断，文件是否存在
            FileInfoCheck fileChk = new FileInfoCheck(pi_id, proj_id, file_id, parent_id);

            //请求网络错误时文件校验
            if (fileChk.NetIsError)
            {
                // If the existence request itself failed, an alert is shown and "" returned before
                // any lock is taken.
                ExAlert.GetInstance().ShowAlert("网络请求失败!", FrmMain.GetInstance());
                return s;
            }

            //判断文件或者文件夹是否存在
            var jos = fileChk.getFileInfo();
            // Either a null info object or a negative existence flag stops the open.
            if (jos == null || !fileChk.isExistInfo)
            {
                ExAlert.GetInstance().ShowAlert("您操作的文件不存在!", FrmMain.GetInstance());
                return s;
            }

            string filename = jos.GetValue("name").ToString();

            StringBuilder OnlyKeyFoldName_sb = new StringBuilder("");
            OnlyKeyFoldName_sb.Append(ConstOperation.User_Id).Append(OnlyKeyFlag)
                .Append(pi_id).Append(OnlyKeyFlag)
                .Append(proj_id).Append(OnlyKeyFlag)
                .Append(file_id);
            OnlyKeyFoldName = OnlyKeyFoldName_sb.ToString();

            #region 超出最大文件打开数量

            // The text-editor count is checked before the file type is known. Below the maximum, a
            // path already marked open in openFrmTxtModify is refused. At or above the maximum,
            // this call is refused with an alert.
            var txtModifyArgsPath = parseEditFileName(OnlyKeyFoldName, filename);
            if (ConstOperation.openFrmTxtModifyNowSize < ConstOperation.openFrmTxtModifyMaxSize)
            {
                var isFindToMap = ConstOperation.openFrmTxtModify.ContainsKey(txtModifyArgsPath)
                    ? ConstOperation.openFrmTxtModify[txtModifyArgsPath]
                    : false;
                if (isFindToMap)
                {
                    ExAlert.GetInstance().ShowAlert("该文件已被打开!", FrmMain.GetInstance());
                    return s;
                }
            }
            else
            {
                ExAlert.GetInstance().ShowAlert("最多只能打开5个TXT文件!", FrmMain.GetInstance());
                return s;
            }

            #endregion

            if (ToolUtils.IsPathTooLong(filename))
            {
                ExAlert.GetInstance().ShowAlert("路径名或文件名长度大于系统限制,请选择其它路径", FrmMain.GetInstance());
            }

            // Every path that reaches the try below leaves fileStatus as "lockByMe" and adds a
            // lockStatus property to jos. openserverFile requires that property.
            string fileStatus = "lockByMeed";
            string lockby = fileChk.getLockInfo();
            bool lked = fileChk.hasLock();
            bool islockbyself = fileChk.isLockBySelf();
            // Locked by another user: their name is looked up in Cache and a tip dialog is shown
            // on the UI thread. OK reopens the file as a read-only preview of the caller's version
            // (with a "v" prefix) and rev through FrmMain.previewFiles. Both answers return "".
            if (lked && !islockbyself)
            {
                fileStatus = "lockByOther";
                User_info user_info = Cache.getUser(lockby);
                string info = "此文件已被用户" + user_info.Name + "锁定,\n可以只读方式打开!";
                Forms.FrmLockTip frm = new Forms.FrmLockTip(info, "提示");
                FrmMain f = FrmMain.GetInstance();
                f.Invoke(new Action(() =>
                {
                    if (frm.ShowDialog(f) == DialogResult.OK)
                    {
                        string version = joargument["version"] == null
                            ? ""
                            : "v" + joargument["version"].ToString();
                        string rev = joargument["rev"] == null ? "" : joargument["rev"].ToString();
                        FrmMain.GetInstance().previewFiles(pi_id, proj_id, file_id, version,
                            rev, parent_id, true);
                    }
                }));
                return s;
            }
            else if (!lked)
            {
                FileLock fl = new FileLock();
                // Asks the server for an EDITORLOCK for the current user. S200 means the lock was
                // granted. S301 is reported as a network failure, and any other status as a lock
                // failure.
                String flockContent = fl.lockDoc(pi_id, proj_id, file_id, ConstOperation.User_Id, FileInfoPara.EDITORLOCK);
                string seFlag = ToolUtils.getJson(flockContent, ConstOperation.KeyOfStatus);

                if (ServerResultStatus.S200.Equals(seFlag))
                {
                    fileStatus = "lockByMe";
                    JObject lockJo = new JObject();
                    lockJo.Add("pi_id", pi_id);
                    lockJo.Add("proj_id", proj_id);
                    lockJo.Add("file_id", file_id);
                    lockJo.Add("lockStatus", "addlock");
                    // Tells the main form that this file is now locked, using an "addlock"
                    // payload.
                    FrmMain.GetInstance().toUpLockingFile(lockJo.ToString());
                    jos.Add("lockStatus", fileStatus);
                }
                else
                {
                    if (ServerResultStatus.S301.Equals(seFlag))
                    {
                        ExAlert.GetInstance().ShowAlert("网络请求失败!", FrmMain.GetInstance());
                        return s;
                    }

                    ExAlert.GetInstance().ShowAlert("文件锁定失败!", FrmMain.GetInstance());
                    return s;
                }
            }
            else
            {
                // Already locked by this user, for example by an earlier edit session. The lock is
                // reused and announced to the main form as if it had just been taken.
                if (islockbyself)
                {
                    fileStatus = "lockByMe";
                    JObject lockJo = new JObject();
                    lockJo.Add("pi_id", pi_id);
                    lockJo.Add("proj_id", proj_id);
                    lockJo.Add("file_id", file_id);
                    lockJo.Add("lockStatus", "addlock");
                    FrmMain.GetInstance().toUpLockingFile(lockJo.ToString());
                    jos.Add("lockStatus", fileStatus);
                }
            }

            try
            {
                // With a local edit copy present, dr decides: Yes uploads the copy first, No
                // re-downloads it (isreloading "true"), and None opens what is there. Without a
                // copy, the file is opened normally, which downloads it.
                if (File.Exists(txtModifyArgsPath))
                {
                    if (DialogResult.Yes == dr)
                    {
                        FileListener listener = new FileListener();
                        listener.joFileInfo = jos;
                        listener.filepath = txtModifyArgsPath;
                        listener.hasspcialmodifyFlag = hasspcialmodifyFlag;
                        // Tries to upload the leftover local copy manually. The listener gets the
                        // hasspcialmodifyFlag value left by the most recent openserverFile call.
                        JObject result = listener.AfterFaild_UpdateFile(FileListener.UploadTypeOfManual);
                        string iscancel = ToolUtils.getJson(result.ToString(), "iscancel");
                        string hashcode = ToolUtils.getJson(result.ToString(), "hashcode");
                        string isOk = ToolUtils.getJson(result.ToString(), "isOk");
                        // isOk is compared without case. Anything other than "true" means the
                        // upload did not succeed, and the file is opened from the server without
                        // uploading.
                        if (string.Compare("true", isOk, true) != 0)
                        {
                            s = openserverFile(modifyArgs, jos, "false");
                        }
                        else
                        {
                            // An empty hashcode after a successful upload means the listener
                            // returned no new file data, so the reply is rebuilt from the server
                            // info fetched earlier.
                            if ("".Equals(hashcode))
                            {
                                jsonObj.Add("isOk", isOk);
                                jsonObj.Add("modify_user", ConstOperation.User_Id);
                                jsonObj.Add("modify_time", jos.GetValue("modify_time").ToString());
                                jsonObj.Add("file_id", file_id);
                                jsonObj.Add("rev", jos.GetValue("rev").ToString());
                                jsonObj.Add("hashcode", jos.GetValue("hashcode").ToString());
                                jsonObj.Add("size", jos.GetValue("size").ToString());
                                jsonObj.Add("version", jos.GetValue("version").ToString());
                                result = jsonObj;
                            }

                            if (!"cancel".Equals(iscancel))
                            {
                                FrmMain.GetInstance().upDataFile(result.ToString());
                                // The info is fetched again because the upload changed rev and
                                // hashcode on the server. lockStatus is added again because the
                                // new object does not carry it.
                                jos = new FileInfoCheck(pi_id, proj_id, file_id, parent_id).getFileInfo();
                                jos.Add("lockStatus", fileStatus);
                                s = openserverFile(modifyArgs, jos, "false");
                            }
                            else
                            {
                                // Cancelling the upload releases the edit lock taken above and
                                // returns the listener's result without opening the file.
                                unLockFile(jsonObj, pi_id, proj_id, file_id, ConstOperation.User_Id, fileStatus);
                                s = result.ToString();
                            }
                        }
                    }

                    if (DialogResult.No == dr)
                    {
                        s = openserverFile(modifyArgs, jos, "true");
                    }

                    if (dr == DialogResult.None)
                    {
                        s = openserverFile(modifyArgs, jos, "false");
                    }
                }
                else
                {
                    s = openserverFile(modifyArgs, jos, "false");
                }
            }
            catch (Exception e)
            {
                // Any failure during upload or open is logged, and the caller gets an empty
                // string.
                logger.Error("[previewFiles]_openFile Error：" + e);
                s = "";
            }

            return s;
        }


        /// <summary>
        /// 临时文件夹基础名字
        /// </summary>
        public string parseEditFileName(string OnlyKeyFoldName, string name)
        {
            // Adds the prefix, then removes ASCII spaces and U+3000 ideographic spaces from the
            // whole name. For example, "my report.docx" is stored as the prefix followed by
            // "myreport.docx".
            string qianStr = qianStrs + name;
            var modifyArgsPath_name = qianStr
                .Replace(" ", "")
                .Replace("\u3000", "");
            // Every edit copy gets its own folder named by the per-file key, so two users or two
            // projects with the same file name do not collide.
            string modifyArgsPath_path = Global.getBufferPath(ConstOperation.file +
                                                              "\\" + ConstOperation.content) + "\\" +
                                         OnlyKeyFoldName;

            string modifyArgsPath = modifyArgsPath_path + "\\" + modifyArgsPath_name;
            return modifyArgsPath;
        }

        private string openserverFile(string modifyArgs, JObject joFileInfo, string isreloading)
        {
            // jsonObj is the reply on early exits. unLockFile fills it with "lock" and "file_id"
            // when it releases the lock.
            JObject jsonObj = new JObject();
            JObject joargument = ToolUtils.getJsonObj(modifyArgs);
            // A mid of "m_open" or an absent mid opens the file normally. Any other value runs the
            // Windows "Open with" dialog instead and then stops.
            string mid = joargument["mid"] != null ? joargument["mid"].ToString() : "";

            // All values are read from the server info. openFile adds lockStatus to it before
            // calling this method, so GetValue("lockStatus") finds it.
            var cloud_file_id = joFileInfo.GetValue("file_id").ToString();
            var filename = joFileInfo.GetValue("name").ToString();
            var size = joFileInfo.GetValue("size").ToString();
            var rev = joFileInfo.GetValue("rev").ToString();
            var hashcode = joFileInfo.GetValue("hashcode").ToString();
            var version = joFileInfo.GetValue("version").ToString();
            var pi_id = joFileInfo.GetValue("pi_id").ToString();
            var proj_id = joFileInfo.GetValue("proj_id").ToString();
            var lockStatusValue = joFileInfo.GetValue("lockStatus").ToString();
            var cangetfilefromremote = true;

            string hashcode_local = "";
            string modifyguidflag = "";
            string FlagFoldName = "";
            string OnlyKeyFoldName = "";

            var modifyArgsPath = "";
            string modifyFlagPath = "";
            try
            {
                //文件存储空间磁盘
                var bufferDir = Global.getBufferPath(ConstOperation.file + "\\" + ConstOperation.content);
                string parent_id = joFileInfo.GetValue("parent_id").ToString();
                //标识符文件名
                StringBuilder OnlyKeyFoldName_sb = new StringBuilder("");
                OnlyKeyFoldName_sb.Append(ConstOperation.User_Id).Append(OnlyKeyFlag)
                    .Append(pi_id).Append(OnlyKeyFlag)
                    .Append(proj_id).Append(OnlyKeyFlag)
                    .Append(cloud_file_id);
                OnlyKeyFoldName = OnlyKeyFoldName_sb.ToString();
                FlagFoldName = $"{OnlyKeyFoldName}{spcialmodifyFlag}";


                //看看这个用户是否是正常编辑
                string currentOneDirName = bufferDir + "\\" + OnlyKeyFoldName;
                // The per-key folder is created before the download because ShowProcess writes the
                // file directly into it.
                bool ExistCurrentOneDirName = Directory.Exists(currentOneDirName);
                if (!ExistCurrentOneDirName)
                {
                    Directory.CreateDirectory(currentOneDirName);
                }


                modifyArgsPath = parseEditFileName(OnlyKeyFoldName, filename);


                //修改飘红所需要的文件路径
                modifyFlagPath = Global.getBufferPath(ConstOperation.file +
                                                      "\\" + ConstOperation.content + "\\" +
                                                      ConstOperation.content_modifyFlagFold);
                if (!Directory.Exists(modifyFlagPath))
                {
                    Directory.CreateDirectory(modifyFlagPath);
                }

                //飘红名字
                modifyguidflag = Path.Combine(new string[]
                {
                    Global.getBufferPath(ConstOperation.file +
                                         "\\" + ConstOperation.content + "\\" +
                                         ConstOperation.content_modifyFlagFold),
                    FlagFoldName
                });

                // The flag file is created further down when this method opens a file and deleted
                // only when the local lock check fails. Its presence therefore means an earlier
                // edit session for this user and file left it behind.
                if (File.Exists(modifyguidflag))
                {
                    //是飘红历史截屏
                    hasspcialmodifyFlag = true;
                }
                else
                {
                    //协作飘红
                    hasspcialmodifyFlag = false;
                }


                //文件已经存在
                if (File.Exists(modifyArgsPath))
                {
                    //获取不用后台线程
                    hashcode_local = HashFileUtil.HashFile(modifyArgsPath, HashFileUtil.HashType);
                    // The local copy differs from the server. A backup named from the copy's
                    // last-write time (format yyyyMMddHHmmss) is made in the same folder before
                    // any download overwrites it. An existing backup with that name is not copied
                    // again.
                    if (!hashcode_local.Equals(hashcode))
                    {
                        //备份文件
                        try
                        {
                            Alphaleonis.Win32.Filesystem.FileInfo srcfile = new Alphaleonis.Win32.Filesystem.FileInfo(modifyArgsPath);
                            string fileformatmoditytime = srcfile.LastWriteTime.ToString("yyyyMMddHHmmss");
                            string hfileformatmoditytime = srcfile.DirectoryName + "\\副本" + fileformatmoditytime +
                                                           "_" +
                                                           srcfile.Name;
                            Alphaleonis.Win32.Filesystem.FileInfo hisfile = new Alphaleonis.Win32.Filesystem.FileInfo(hfileformatmoditytime);
                            if (!hisfile.Exists)
                            {
                                logger.Error("文件备份：" + hfileformatmoditytime);
                                srcfile.CopyTo(hfileformatmoditytime);
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.Error("文件备份失败，请修改云端文件名称：",
                                ex);
                        }
                    }

                    //不需要下载
                    if (hashcode_local.Equals(hashcode) || Doc.IsFileInUse(modifyArgsPath))
                    {
                        // No download when the hashes match, or when another program holds the
                        // copy open. An in-use copy is kept even if it differs from the server.
                        cangetfilefromremote = false;
                    }
                }


                var fj = new Alphaleonis.Win32.Filesystem.FileInfo(modifyArgsPath);
                string[] arrayOfTextFileEx = { ".txt" };
                // The index is 0 for a ".txt" copy and -1 for anything else. Later branches use it
                // to choose the internal text editor and the text listener.
                int getFileExingArrayPos = Array.IndexOf(arrayOfTextFileEx, fj.Extension.ToLower());
                // A download happens when a reload is forced, when no copy exists, or when a
                // download is allowed and there is no flag file. A flag file therefore keeps a
                // differing, idle local copy in place.
                if (isreloading.Equals("true")
                    || !fj.Exists
                    || (cangetfilefromremote && !hasspcialmodifyFlag))
                {
                    string p = modifyArgsPath.Substring(0, 1);
                    // A failed disk check releases the edit lock before returning, so the server
                    // lock does not outlive the aborted open.
                    bool okOfDisk = checkDiskIsOK(size, p);
                    if (!okOfDisk)
                    {
                        logger.Error("磁盘空间不够 checkDiskIsOK");
                        jsonObj = unLockFile(jsonObj, pi_id, proj_id, cloud_file_id, ConstOperation.User_Id,
                            lockStatusValue);
                        return jsonObj.ToString();
                    }

                    // OperateType.OpenFile marks this as an edit download. Its progress is
                    // forwarded to the JS view under "openfile".
                    ShowProcessModel info = new ShowProcessModel
                    {
                        pi_id = pi_id,
                        proj_id = proj_id,
                        file_id = cloud_file_id,
                        path = joFileInfo.GetValue("path").ToString(),
                        rev = rev,
                        filePath = modifyArgsPath,
                        size = size,
                        OperateType = OperateType.OpenFile
                    };
                    ShowProcess sspm = new ShowProcess(info);
                    try
                    {
                        sspm.onReportInfo += (ShowProcessResult r) =>
                        {
                            FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_showprocess",
                                new object[] { cloud_file_id, "openfile", r.Message, r.Progress.ToString() });
                            if (r.IsCompleted)
                            {
                                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_processcomplete",
                                    new object[] { cloud_file_id });
                            }
                        };
                        // Unlike the preview paths, this download has no IsFullAlert check before
                        // Start.
                        sspm.Start();
                    }
                    catch (Exception e)
                    {
                        logger.Error("[previewFiles]_openserverFile3 ：" + e);
                    }

                    // A cancelled or failed download deletes the partial copy and releases the
                    // edit lock.
                    if (sspm.IsCancel || !string.IsNullOrEmpty(sspm.Result.ErrorMessage))
                    {
                        try
                        {
                            File.Delete(modifyArgsPath);
                        }
                        catch (Exception e)
                        {
                            logger.Error("[previewFiles]_openserverFile4：" + e);
                        }

                        jsonObj = unLockFile(jsonObj, pi_id, proj_id, cloud_file_id, ConstOperation.User_Id,
                            lockStatusValue);
                        return jsonObj.ToString();
                    }

                    Thread dt = new Thread(() =>
                    {
                        string[,] para = new[,]
                        {
                            {"pi_id", pi_id}, {"proj_id", proj_id}, {"user_id", ConstOperation.User_Id},
                            {"operaobj_id", cloud_file_id}, {"content", "编辑文件"}
                        };
                        ServerOperation.doingMethod(LogParameter.LogModel, LogParameter.addDownFileLog, para);
                    });
                    dt.IsBackground = true;
                    dt.Start();
                }

                // Covers both the download path and the cached path: with no local copy, the lock
                // is released and an alert shown.
                if (!File.Exists(modifyArgsPath))
                {
                    ExAlert.GetInstance().ShowAlert("文件下载失败!", FrmMain.GetInstance());
                    jsonObj = unLockFile(jsonObj, pi_id, proj_id, cloud_file_id, ConstOperation.User_Id,
                        lockStatusValue);
                    return jsonObj.ToString();
                }


                // When a flag file exists or the server sent no hash, the hash of the local copy
                // is used instead. This is the value the listener's result is compared with
                // further down.
                if (hasspcialmodifyFlag || hashcode.Equals("") || hashcode == null)
                {
                    //获取不用后台线程
                    hashcode = HashFileUtil.HashFile(modifyArgsPath, HashFileUtil.HashType);
                }

                var hocc = "";
                // Extension with a leading dot, for example ".docx". It is used for the Office
                // check and for the "Open with" call on non-Office files.
                hocc = "." + Doc.getDocType(modifyArgsPath);
                try
                {
                    // Creates the flag file for this edit session when none exists. If writing it
                    // fails, a warning is shown and the current jsonObj is returned before the
                    // file is opened.
                    if (!hasspcialmodifyFlag)
                    {
                        File.WriteAllText(modifyguidflag, "");
                    }
                }
                catch (Exception)
                {
                    FrmAlert.ShowWarning("内部错误，请重试！");
                    return jsonObj.ToString();
                }

                //判断是office文件
                bool isOfficeFile = ToolUtils.isOfficeFile(hocc.ToLower());
                if (isOfficeFile)
                {
                    try
                    {
                        // For Office files, the normal mode opens the copy through the shell. Any
                        // other mid shows "Open with" for the full path, polls every 300 ms until
                        // that dialog closes, waits one more second, warns the user, releases the
                        // lock and returns.
                        if ("m_open".Equals(mid) || "".Equals(mid))
                        {
                            Process.Start(fj.FullName);
                        }
                        else
                        {
                            String switchFileModel = "shell32,OpenAs_RunDLL " + modifyArgsPath;
                            Process process11 = Process.Start("rundll32.exe", switchFileModel);
                            while (!process11.HasExited)
                            {
                                System.Threading.Thread.Sleep(300);
                            }

                            System.Threading.Thread.Sleep(1000);
                            FrmAlert.ShowWarning("此步骤做为设置默认程序打开，请重新双击打开文件。如果有其他提示请点击取消。");

                            jsonObj = unLockFile(jsonObj, pi_id, proj_id, cloud_file_id, ConstOperation.User_Id,
                                lockStatusValue);
                            return jsonObj.ToString();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    try
                    {
                        if ("m_open".Equals(mid) || "".Equals(mid))
                        {
                            // In normal mode, text files open in the main form's own editor on the
                            // UI thread, and other files open through the shell.
                            if (getFileExingArrayPos != -1)
                            {
                                FrmMain.GetInstance().Invoke(new MethodInvoker(delegate()
                                {
                                    FrmMain.GetInstance().openTxtFile(
                                        fj.DirectoryName + "\\" + fj.Name, joFileInfo);
                                }));
                            }
                            else
                            {
                                Process.Start(fj.FullName);
                            }
                        }
                        else
                        {
                            // "Open with" for non-Office files is given only the extension, then
                            // follows the same wait, warn and unlock steps as the Office branch.
                            String switchFileModel = "shell32,OpenAs_RunDLL " + hocc;
                            Process process_ = Process.Start("rundll32.exe", switchFileModel);
                            while (!process_.HasExited)
                            {
                                System.Threading.Thread.Sleep(300);
                            }

                            System.Threading.Thread.Sleep(1000);
                            FrmAlert.ShowWarning("此步骤做为设置默认程序打开，请重新双击打开文件。如果有其他提示请点击取消。");

                            jsonObj = unLockFile(jsonObj, pi_id, proj_id, cloud_file_id, ConstOperation.User_Id,
                                lockStatusValue);
                            return jsonObj.ToString();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }


                // Records the file as "modify" in the main form's used-file list before the local
                // lock check, so the entry exists even if that check fails.
                FrmMain.GetInstance().AddOrUpdateSubUsedFile(pi_id, proj_id, cloud_file_id, "modify");

                if ("m_open".Equals(mid) || "".Equals(mid))
                {
                    if (getFileExingArrayPos == -1)
                    {
                        // For non-text files, Doc.localFileIsLocked is called with 30. When it
                        // returns false, the server lock is released, the flag file is deleted and
                        // the user is told to edit a downloaded copy and upload it by hand.
                        bool isFileLock_ = Doc.localFileIsLocked(modifyArgsPath, 30);
                        if (!isFileLock_)
                        {
                            logger.Error("[previewFiles]_openserverFile NoLock 文件没有被锁定 ：" + modifyArgsPath);
                            jsonObj = unLockFile(jsonObj, pi_id, proj_id, cloud_file_id, ConstOperation.User_Id,
                                lockStatusValue);
                            File.Delete(modifyguidflag);

                            FrmAlert.ShowWarning("文件无法锁定，请下载编辑或另存为，手动上传！");
                            return jsonObj.ToString();
                        }
                    }
                }

                //这部分的内容是用来在文件修改后自动同步的
                string[] s = new[]
                {
                    pi_id, proj_id, cloud_file_id, ConstOperation.User_Id, lockStatusValue,
                    modifyArgsPath
                };
                // Removing and then adding is the same as replacing the entry, so the most recent
                // open of a file id wins.
                if (ModifyFileLifeDic.ContainsKey(cloud_file_id))
                {
                    ModifyFileLifeDic.Remove(cloud_file_id);
                    ModifyFileLifeDic.Add(cloud_file_id, s);
                }
                else
                {
                    ModifyFileLifeDic.Add(cloud_file_id, s);
                }

                // The listener gets the server info, the local path, the last-write time read
                // after any download, and the flag state. Its Start methods return a JObject that
                // is read right away below.
                FileListener threadDoc = new FileListener();

                threadDoc.joFileInfo = joFileInfo;
                threadDoc.filepath = modifyArgsPath;
                fj = new Alphaleonis.Win32.Filesystem.FileInfo(modifyArgsPath);
                var modifyTime = fj.LastWriteTime;
                threadDoc.oldModifyTime = modifyTime;
                threadDoc.hasspcialmodifyFlag = hasspcialmodifyFlag;

                JObject j = null;


                if (getFileExingArrayPos == -1)
                {
                    j = threadDoc.StartCheckModifyDoc();
                }
                else
                {
                    j = threadDoc.StartCheckModifyTxt();
                }

                bool isCancel = false;

                // Only an "iscancel" value of "cancel" keeps the lock. A missing key throws, is
                // ignored, and counts as not cancelled.
                try
                {
                    var seflag = j["iscancel"].ToString();
                    if (seflag.Equals("cancel"))
                    {
                        isCancel = true;
                    }
                }
                catch (Exception)
                {
                }


                var hashcode_iscancel_Async = ToolUtils.getJson(j.ToString(), "hashcode");

                // An empty listener hash, or one equal to the expected hash, means no new content
                // was saved. The reply is then replaced by the server's rev, file_id, modify_time,
                // size and version.
                if (hashcode_iscancel_Async == "" || hashcode_iscancel_Async.Equals(hashcode))
                {
                    jsonObj.Add("rev", rev);
                    jsonObj.Add("file_id", joFileInfo.GetValue("file_id").ToString());
                    jsonObj.Add("modify_time",
                        joFileInfo.GetValue("modify_time").ToString());
                    jsonObj.Add("size", joFileInfo.GetValue("size").ToString());
                    jsonObj.Add("version", joFileInfo.GetValue("version").ToString());
                    if (j.Property("isOk") == null)
                    {
                        j.Add("isOk", true);
                    }
                    else
                    {
                        j["isOk"] = true;
                    }

                    j = jsonObj;
                }

                // Unless cancelled, the edit lock is released through unLockFile, which may add
                // "lock":"0" and file_id to the reply.
                if (!isCancel)
                {
                    j = unLockFile(j, pi_id, proj_id, cloud_file_id, ConstOperation.User_Id, lockStatusValue);
                }


                return j.ToString();
            }
            catch (Exception e)
            {
                // Exceptions are logged, and the reply holds whatever jsonObj had gathered; the
                // lock is not released on this path.
                logger.Error("[previewFiles]_openserverFile5 ：" + e);
            }

            return jsonObj.ToString();
        }

        public static JObject unLockFile(JObject jos, string pi_id, string proj_id, string file_id, string userId,
            string lockStatus)
        {
            FileLock locakOfDoc = new FileLock();
            //通过锁定判断，打开是哪种人的方式

            string FileLockInfo = locakOfDoc.getFileLockInfo(pi_id, proj_id, file_id, userId);

            // Only a S200 reply whose lock_type is EDITORLOCK leads to unLockDoc. Any other lock
            // type, or a failed query, leaves the lock as it is and adds no "lock" property.
            string a = ToolUtils.getJson(FileLockInfo, ConstOperation.KeyOfStatus);
            if (a.Equals(ServerResultStatus.S200))
            {
                String lock_info = ToolUtils.getJson(FileLockInfo, ConstOperation.KeyOfDatas);
                String lock_type = ToolUtils.getJson(lock_info, "lock_type");

                if (lock_type.Equals(FileInfoPara.EDITORLOCK))
                {
                    string seFlag = locakOfDoc.unLockDoc(pi_id, proj_id, file_id, userId);

                    //解锁后，状态不变
                    if (jos.Property("lock") == null || jos.Property("lock").ToString() == "")
                    {
                        // "lock":"0" is added only when the reply has no lock property yet. An
                        // existing value, such as the "1" from previewFiles, stays as it is.
                        jos.Add("lock", "0");
                    }
                }
            }


            // file_id is added when absent, so every reply names the file. jos is changed in place
            // and also returned.
            if (jos.Property("file_id") == null || jos.Property("file_id").ToString() == "")
            {
                jos.Add("file_id", file_id);
            }

            return jos;
        }


        /// <summary>
        /// 判断是否被锁定
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="file_id"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public int fileStatus(string filename, string pi_id, string file_id, string userId, string proj_id,
            string version, string rev, string parent_id)
        {
            try
            {
                // Returns 1 when unlocked and 2 when locked by userId. It returns 0 when locked by
                // someone else (after the read-only prompt) or on any exception.
                int status = 1;

                string lockUserId = "";

                FileLock locakOfDoc = new FileLock();
                String isFileLock = locakOfDoc.isFileLock(pi_id, file_id);
                string a = ToolUtils.getJson(isFileLock, ConstOperation.KeyOfCode);

                // The lock query puts the string "true" under the code key when the file is
                // locked, and the lock holder's user_id sits inside the data key.
                if (a.Equals("true"))
                {
                    String assess_info = ToolUtils.getJson(isFileLock, ConstOperation.KeyOfDatas);
                    lockUserId = ToolUtils.getJson(assess_info, "user_id");
                    if (!lockUserId.Equals(userId))
                    {
                        User_info user = Cache.getUser(lockUserId);
                        string info = "此文件已被用户" + user.Name + "锁定,\n可以只读方式打开!";
                        Forms.FrmLockTip frm = new Forms.FrmLockTip(info, "提示");
                        FrmMain f = FrmMain.GetInstance();
                        // The prompt runs on the main form's thread. OK opens a read-only preview
                        // of "v" + version at the given rev. The method returns 0 whichever button
                        // is pressed.
                        f.Invoke(new Action(() =>
                        {
                            if (frm.ShowDialog(f) == DialogResult.OK)
                            {
                                FrmMain.GetInstance().previewFiles(pi_id, proj_id, file_id, "v" + version,
                                    rev, parent_id, true);
                            }
                        }));

                        return 0;
                    }
                    else
                    {
                        status = status + 1;
                    }
                }

                return status;
            }
            catch (Exception e)
            {
                logger.Error("[previewFiles]_fileStatus ：" + e);
                return 0;
            }
        }

        public bool checkDiskIsOK(string size, string diskName)
        {
            try
            {
                // Sizes above 4194304 need twice their size in free space. For example, "5000000"
                // needs 10000000 free, while "1000" needs only 1000.
                double fileSize = double.Parse(size);
                if (fileSize > 4194304)
                {
                    fileSize = fileSize * 2;
                }

                // diskName is the drive character taken from the local path, such as "C". Too
                // little space shows a warning and returns false.
                double freeSpace = ToolUtils.getFreeSpace(diskName);
                if (freeSpace < fileSize)
                {
                    FrmAlert.ShowWarning("本地存储空间不足，无法打开文件，请清理磁盘空间后再试！");
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                // An unparsable size or a failed free-space query returns true, so the download
                // goes ahead without the check.
                return true;
            }
        }
    }
}
