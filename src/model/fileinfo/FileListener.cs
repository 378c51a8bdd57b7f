/*
 * Decides whether a project file opened locally has really changed and, if it has, uploads it as a
 * new revision, returning a JObject whose isOk flag reports the outcome. Callers must set
 * joFileInfo, filepath and oldModifyTime first: joFileInfo supplies the ids, stored hash, path and
 * doc_type, and oldModifyTime is the baseline write time. StartCheckModifyDoc waits until the file
 * can be locked, then compares hash and write time and runs the upload through ShowProcess.
 * StartCheckModifyTxt instead blocks on the static formStatus map until other code marks the path
 * done, then takes its result from txtFileResult. updateTxtFile and AfterFaild_UpdateFile upload
 * directly, and the per-file modify flag file in the buffer folder is deleted after a successful
 * upload.
 */
using Alphaleonis.Win32.Filesystem;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Common.ProcessManager;
using TorreLor.Client.Forms;
using TorreLor.Client.Util;
using TorreLor.Utils;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace TorreLor.Client.model.fileinfo
{
    /// <summary>
    /// One instance describes one watched file, while the two static dictionaries are shared by
    /// every instance and by whatever code completes text-file edits.
    /// </summary>
    class FileListener
    {
        /// <summary>
        /// Named after the declaring type through reflection so that log lines identify this class.
        /// </summary>
        public static readonly ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());
        /// <summary>
        /// 自动上传类型
        /// </summary>
        public static string UploadTypeOfAuto = "auto";
        /// <summary>
        /// 手动上传类型
        /// </summary>
        public static string UploadTypeOfManual = "manual";

        /// <summary>
        /// 文件路径 -> 是否已处理完成
        /// </summary>
        public static Dictionary<string, bool> formStatus = new Dictionary<string, bool>();
        /// <summary>
        /// 文件路径 -> 保存结果
        /// </summary>
        public static Dictionary<string, JObject> txtFileResult = new Dictionary<string, JObject>();
        /// <summary>     
        /// 文件信息
        /// </summary>     
        public JObject joFileInfo;
        /// <summary>
        /// 文件路径
        /// </summary>
        public string filepath;
        public bool hasmodify = false;
        /// <summary>
        /// 是否存在特殊的修改文件标识
        /// </summary>
        public bool hasspcialmodifyFlag = false;
        /// <summary>
        /// Baseline write time: a change is only counted when the file's current LastWriteTime is
        /// strictly later than this value.
        /// </summary>
        public DateTime oldModifyTime;
        /// <summary>
        /// 第二次 检查判断 文件是否出现改变
        /// </summary>
        /// <returns></returns>

        public JObject StartCheckModifyDoc()
        {
            string userId = ConstOperation.User_Id;
            // GetValue returns null for a missing key, so any absent field here throws before the
            // try block and reaches the caller instead of producing an isOk false result.
            string pi_id = joFileInfo.GetValue("pi_id").ToString(); ;
            string proj_id = joFileInfo.GetValue("proj_id").ToString();
            string file_id = joFileInfo.GetValue("file_id").ToString();
            string hashcode = joFileInfo.GetValue("hashcode").ToString();
            string modify_time = joFileInfo.GetValue("modify_time").ToString();
            string fpath = joFileInfo.GetValue("path").ToString();
            string doc_type = joFileInfo.GetValue("doc_type").ToString();

            FileLock req = new FileLock();
            JObject jo = new JObject();
            jo.Add("isOk", false);
            string keyStr = "";
            StringBuilder sb = new StringBuilder("");
            // Unique key made of user id, pi_id, proj_id and file_id joined by OnlyKeyFlag; for
            // example user u1 with ids p, j and f gives u1+flag+p+flag+j+flag+f.
            sb.Append(ConstOperation.User_Id).Append(FilePreview.OnlyKeyFlag).Append(pi_id).Append(FilePreview.OnlyKeyFlag).Append(proj_id).Append(FilePreview.OnlyKeyFlag).Append(file_id);
            keyStr = sb.ToString();
            
            string spFileName = keyStr + FilePreview.spcialmodifyFlag;
            // The flag file sits in the buffer's file\content\modify-flag folder under the key
            // plus spcialmodifyFlag, and it is removed once an upload succeeds or no change is
            // found.
            string spFilepath = Path.Combine(Global.getBufferPath(ConstOperation.file + "\\" + ConstOperation.content + "\\" + ConstOperation.content_modifyFlagFold), spFileName);
            bool check = true;
            try
            {



                string extension = "." + Doc.getDocType(filepath);
                bool isOfficeFile = ToolUtils.isOfficeFile(extension);
                int trytimes = 0;
                // Outer polling loop: it only exits through a return or an exception, so the call
                // blocks until the file becomes lockable.
                while (true)
                {
                    Alphaleonis.Win32.Filesystem.FileInfo fi = new Alphaleonis.Win32.Filesystem.FileInfo(this.filepath);
                    DateTime NewModifyTime = fi.LastWriteTime;
                    bool CanLockLocalFile = Doc.canLockLocalFile(filepath);

                    // Lockability must hold on four checks in a row about one second apart.
                    // trytimes goes 0→1→2→3 with a sleep after each step, and on the fourth
                    // lockable check it falls through; any failed check resets the counter.
                    if (CanLockLocalFile && (trytimes < 3))
                    {
                        trytimes++;
                        System.Threading.Thread.Sleep(1000);
                        continue;
                    }
                    // Reset here so that a later pass through the outer loop, after a failed lock,
                    // starts counting again from zero.
                    trytimes = 0;
                    if (CanLockLocalFile)
                    {
                        logger.Error("[File is no locked] check file is changed...");
                        string HashCodeOfNewFile = "";
                        bool HashCodeIsChange = false, ModifyTimeIsChange = false;
                        trytimes = 0;
                        // Gives the saved content up to three reads one second apart. It stops
                        // early as soon as the hash differs from the stored one and the write time
                        // is newer.
                        while (true)
                        {
                            trytimes++;
                            fi = new Alphaleonis.Win32.Filesystem.FileInfo(this.filepath);
                            NewModifyTime = fi.LastWriteTime;
                            HashCodeOfNewFile = HashFileUtil.HashFile(filepath, HashFileUtil.HashType);
                            HashCodeIsChange = hashcode.Equals(HashCodeOfNewFile) ? false : true;
                            // DateTime.Compare returns 1 only when NewModifyTime is later, so an
                            // equal or older timestamp never counts as modified.
                            ModifyTimeIsChange = (DateTime.Compare(NewModifyTime, oldModifyTime) == 1) ? true : false;
                            // && binds tighter than ||, so this reads as (both changed) or (third
                            // attempt reached).
                            if (HashCodeIsChange && ModifyTimeIsChange || trytimes >= 3)
                            {
                                break;
                            }
                            System.Threading.Thread.Sleep(1000);
                        }
                        logger.Error("[File is no locked] HashCodeIsChange = " + HashCodeIsChange.ToString() +
                            " ModifyTimeIsChange = " +
                            ModifyTimeIsChange.ToString());
                        // Both conditions are required: a new timestamp with identical content, or
                        // different content with an old timestamp, is not uploaded.
                        if (HashCodeIsChange && ModifyTimeIsChange)
                        {
                            fi = new Alphaleonis.Win32.Filesystem.FileInfo(this.filepath);
                            String size = fi.Length.ToString();
                            // The upload carries the file's own last-write time, formatted
                            // yyyy/MM/dd HH:mm:ss, rather than the current time.
                            modify_time = NewModifyTime.ToString("yyyy/MM/dd HH:mm:ss");
                           
                            // Upload payload sent to the server. rev is left empty, and descript
                            // marks the upload as a new version produced by a modification.
                            Dictionary<string, string> UploadJsons = new Dictionary<string, string>();
                            UploadJsons.Add("modify_user", userId);
                            UploadJsons.Add("modify_time", modify_time);
                            UploadJsons.Add("pi_id", pi_id);
                            UploadJsons.Add("proj_id", proj_id);
                            UploadJsons.Add("file_id", file_id);
                            UploadJsons.Add("rev", "");
                            UploadJsons.Add("path", fpath);
                            UploadJsons.Add("size", size);
                            UploadJsons.Add("doc_type", doc_type);
                            UploadJsons.Add("hashcode", HashCodeOfNewFile);
                            UploadJsons.Add("descript", "修改生成新版本");


                            ShowProcessModel spm = new ShowProcessModel()
                            {
                                pi_id = pi_id,
                                proj_id = proj_id,
                                file_id = file_id,
                                path = fpath,
                                filePath = this.filepath,
                                UpdateInfo = UploadJsons,
                                OperateType = OperateType.Update
                            };
                            ShowProcess sp = new ShowProcess(spm);
                            // Waits without a time limit for a free slot in the shared process
                            // manager, polling every 500 ms.
                            while (true)
                            {
                                bool r = ShowProcessManager.GetInstance().IsFull();
                                if (!r)
                                {
                                    break;
                                }
                                System.Threading.Thread.Sleep(500);
                            }
                            // Relays each progress report to the embedded page as
                            // cstojs_showprocess with file id, "update", message and progress
                            // text, and also sends cstojs_processcomplete once the report says it
                            // is completed.
                            sp.onReportInfo += new ReportInfo((ShowProcessResult r) =>
                            {
                                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_showprocess", new object[] { file_id, "update", r.Message, r.Progress + "" });
                                if (r.IsCompleted)
                                {

                                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_processcomplete", new object[] { file_id });
                                }
                            });
                            // IsCancel and Result are read as soon as Start returns, so the rest
                            // of this branch relies on Start returning only after the upload has
                            // finished or been cancelled.
                            sp.Start();
                            if (sp.IsCancel)
                            {
                                // A cancelled upload is reported with iscancel and an empty
                                // hashcode while isOk stays false.
                                jo.Add("iscancel", "cancel");
                                jo.Add("hashcode", "");
                                return jo;
                            }
                            // Two replies are checked: Return must have result "success" and
                            // carries rev, and UpdateResult must have status S200 and carries the
                            // datas object.
                            string serverJson = sp.Result.Return;
                            Console.WriteLine("json lis = " + serverJson);
                            string re = ToolUtils.getJson(serverJson, "result");
                            if (re == "success")
                            {
                                string rev = ToolUtils.getJson(serverJson, "rev");
                                string uploadResult = sp.Result.UpdateResult;
                                string status = ToolUtils.getJson(uploadResult, ConstOperation.KeyOfStatus);
                                // Only this path sets isOk true. Any other result or status falls
                                // through to return jo holding just isOk false.
                                if (status.Equals(ServerResultStatus.S200))
                                {
                                    string datas = ToolUtils.getJson(uploadResult, ConstOperation.KeyOfDatas);
                                    string st_time = ToolUtils.getJson(datas, "modify_time");
                                    try
                                    {
                                        // A failure to delete the flag file is only logged and
                                        // does not turn a successful upload into a failure.
                                        File.Delete(spFilepath);
                                    }
                                    catch (Exception e_3)
                                    {
                                        logger.Error("[FileListener]_listener3：" + e_3);
                                    }
                                    string datastr = ToolUtils.getJson(uploadResult, ConstOperation.KeyOfDatas);
                                    string cVersion = ToolUtils.getJson(datastr, "cVersion");
                                    jo["isOk"] = true;
                                    jo.Add("modify_user", userId);
                                    // Uses the server's modify_time from datas, not the local
                                    // timestamp, converted to a long through
                                    // Tools.ConvertDataTimeToLong.
                                    jo.Add("modify_time", Tools.ConvertDataTimeToLong(Convert.ToDateTime(st_time)));
                                    jo.Add("file_id", file_id);
                                    jo.Add("rev", rev);
                                    jo.Add("hashcode", HashCodeOfNewFile);
                                    jo.Add("size", size);
                                    jo.Add("version", cVersion);
                                    return jo;
                                }
                            }
                            return jo;
                        }
                        // Reached when the checks found no change. Unless the special modify flag
                        // is set, the file is hashed again and the flag file is deleted if it
                        // still counts as unchanged.
                        try
                        {
                            if (!hasspcialmodifyFlag)
                            {
                                Alphaleonis.Win32.Filesystem.FileInfo finew = new Alphaleonis.Win32.Filesystem.FileInfo(this.filepath);
                                NewModifyTime = fi.LastWriteTime;
                                HashCodeOfNewFile = HashFileUtil.HashFile(filepath, HashFileUtil.HashType);
                                HashCodeIsChange = hashcode.Equals(HashCodeOfNewFile) ? false : true;
                                ModifyTimeIsChange = (DateTime.Compare(NewModifyTime, oldModifyTime) == 1) ? true : false;
                                if (!(HashCodeIsChange && ModifyTimeIsChange))
                                {
                                    File.Delete(spFilepath);
                                }
                            }
                        }
                        catch (Exception e_3)
                        {
                            logger.Error("[FileListener]_listener5：" + e_3);
                        }
                        // The no-change path returns isOk false with no other keys.
                        return jo;
                    }
                    else
                    {
                        // Not lockable yet, usually because another program still holds the file,
                        // so the check is retried every second with no upper bound.
                        System.Threading.Thread.Sleep(1000);
                        continue;
                    }
                }
            }
            catch (Exception e_1)
            {
                // Any exception inside the polling, hashing or upload ends the call with the isOk
                // false result built at the start.
                logger.Error("[FileListener]_listener6：" + e_1);
                return jo;
            }
        }

        /// <summary>
        /// 检查指定文本类型的文件是否改变
        /// </summary>
        /// <returns></returns>
        public JObject StartCheckModifyTxt()
        {
            
            // Same key and flag file path construction as in StartCheckModifyDoc, so both methods
            // handle the same flag file for a given user and file.
            string pi_id = joFileInfo.GetValue("pi_id").ToString(); ;
            string proj_id = joFileInfo.GetValue("proj_id").ToString();
            string file_id = joFileInfo.GetValue("file_id").ToString();
            
            string keyStr = "";
            StringBuilder sb = new StringBuilder("");
            sb.Append(ConstOperation.User_Id).Append(FilePreview.OnlyKeyFlag).Append(pi_id).Append(FilePreview.OnlyKeyFlag).Append(proj_id).Append(FilePreview.OnlyKeyFlag).Append(file_id);
            keyStr = sb.ToString();
            string spFileName = keyStr + FilePreview.spcialmodifyFlag;
            string spFilepath = Path.Combine(Global.getBufferPath(ConstOperation.file + "\\" + ConstOperation.content + "\\" + ConstOperation.content_modifyFlagFold), spFileName);
            // Collapses doubled backslashes into single ones, e.g. C:\\dir\\a.txt becomes
            // C:\dir\a.txt. Code that sets formStatus or txtFileResult must use this same
            // normalised form or the wait never ends.
            string fpath = filepath.Replace("\\\\", "\\");
            // Registers the path as pending and overwrites any earlier entry for the same path.
            formStatus[fpath] = false;
            JObject jo = new JObject();
            jo.Add("isOk", false);
            try
            {
                while (true)
                {
                    
                    // Blocks until other code sets the entry to true. If that code removes the
                    // entry instead, the indexer throws KeyNotFoundException and the catch below
                    // returns isOk false.
                    if (formStatus[fpath])
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(1000);
                }
                // Done-ness alone yields isOk true. If a stored result exists it replaces jo
                // entirely, so the returned isOk is then whatever that stored object holds.
                jo["isOk"] = true;
                // Both map entries are removed here so that a later call for the same path starts
                // clean.
                formStatus.Remove(fpath);
                if (txtFileResult.ContainsKey(fpath))
                {
                    jo = txtFileResult[fpath];
                    txtFileResult.Remove(fpath);
                }
                try
                {
                    // The flag file is deleted on every completed wait, whatever the stored result
                    // says.
                    File.Delete(spFilepath);
                }
                catch (Exception e_3)
                {
                    logger.Error("[FileListener]_listener3：" + e_3);
                }
                return jo;
            }
            catch (Exception e_1)
            {
                logger.Error("[FileListener]_listener6：" + e_1);
                return jo;
            }
        }

        /// <summary>
        /// Compares the file with the stored hash and baseline time and uploads it if both changed.
        /// Unlike StartCheckModifyDoc it does not wait for a lock and does not touch the flag file.
        /// </summary>
        public JObject updateTxtFile(string opera_type)
        {
            string userId = ConstOperation.User_Id;
            string pi_id = joFileInfo.GetValue("pi_id").ToString(); ;
            string proj_id = joFileInfo.GetValue("proj_id").ToString();
            string file_id = joFileInfo.GetValue("file_id").ToString();
            // A missing hashcode becomes the empty string, so any real hash of the file counts as
            // a content change.
            string hashcode = joFileInfo.GetValue("hashcode")==null?"":joFileInfo.GetValue("hashcode").ToString();
            string modify_time = joFileInfo.GetValue("modify_time").ToString();
            string fpath = joFileInfo.GetValue("path").ToString();
            string doc_type = joFileInfo.GetValue("doc_type").ToString();
            Alphaleonis.Win32.Filesystem.FileInfo fi = new Alphaleonis.Win32.Filesystem.FileInfo(this.filepath);
            DateTime NewModifyTime = fi.LastWriteTime;
            JObject jo = new JObject();
            jo.Add("isOk", false);
            string HashCodeOfNewFile = "";
            bool HashCodeIsChange = false, ModifyTimeIsChange = false;
            int trytimes = 0;
            // Up to four reads 100 ms apart, because the loop breaks only when trytimes exceeds 3:
            // attempts 1, 2, 3 and 4, with a sleep after the first three.
            while (true)
            {
                trytimes++;
                fi = new Alphaleonis.Win32.Filesystem.FileInfo(this.filepath);
                NewModifyTime = fi.LastWriteTime;
                HashCodeOfNewFile = HashFileUtil.HashFile(filepath, HashFileUtil.HashType);
                HashCodeIsChange = hashcode.Equals(HashCodeOfNewFile) ? false : true;
                ModifyTimeIsChange = (DateTime.Compare(NewModifyTime, oldModifyTime) == 1) ? true : false;
                // Same precedence as elsewhere: both changed, or the attempt limit was reached.
                if (HashCodeIsChange && ModifyTimeIsChange || trytimes > 3)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }
            logger.Error("[File is no locked] HashCodeIsChange = " + HashCodeIsChange.ToString() +
                " ModifyTimeIsChange = " +
                ModifyTimeIsChange.ToString());
            // The upload runs only when both hash and timestamp changed. Otherwise the method
            // returns isOk false without uploading.
            if (HashCodeIsChange && ModifyTimeIsChange)
            {
                fi = new Alphaleonis.Win32.Filesystem.FileInfo(this.filepath);
                String size = fi.Length.ToString();
                modify_time = NewModifyTime.ToString("yyyy/MM/dd HH:mm:ss");

                Dictionary<string, string> UploadJsons = new Dictionary<string, string>();
                UploadJsons.Add("modify_user", userId);
                UploadJsons.Add("modify_time", modify_time);
                UploadJsons.Add("pi_id", pi_id);
                UploadJsons.Add("proj_id", proj_id);
                UploadJsons.Add("file_id", file_id);
                UploadJsons.Add("rev", "");
                UploadJsons.Add("path", fpath);
                UploadJsons.Add("size", size);
                UploadJsons.Add("doc_type", doc_type);
                UploadJsons.Add("hashcode", HashCodeOfNewFile);
                UploadJsons.Add("descript", "修改生成新版本");


                ShowProcessModel spm = new ShowProcessModel()
                {
                    pi_id = pi_id,
                    proj_id = proj_id,
                    file_id = file_id,
                    path = fpath,
                    filePath = this.filepath,
                    UpdateInfo = UploadJsons,
                    OperateType = OperateType.Update
                };
                ShowProcess sp = new ShowProcess(spm);
                // Blocks until the process manager has a free slot, polling every 500 ms.
                while (true)
                {
                    bool r = ShowProcessManager.GetInstance().IsFull();
                    if (!r)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(500);
                }
                sp.onReportInfo += new ReportInfo((ShowProcessResult r) =>
                {
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_showprocess", new object[] { file_id, "update", r.Message, r.Progress + "" });
                    if (r.IsCompleted)
                    {

                        FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_processcomplete", new object[] { file_id });
                    }
                });
                // The cancel flag and results are read right after Start returns, in the same way
                // as in StartCheckModifyDoc.
                sp.Start();
                if (sp.IsCancel)
                {
                    jo.Add("iscancel", "cancel");
                    jo.Add("hashcode", "");
                    return jo;
                }
                string serverJson = sp.Result.Return;
                Console.WriteLine("json lis = " + serverJson);
                string re = ToolUtils.getJson(serverJson, "result");
                // Success needs result "success" in Return and status S200 in UpdateResult.
                // Anything else returns isOk false.
                if (re == "success")
                {
                    string rev = ToolUtils.getJson(serverJson, "rev");
                    string uploadResult = sp.Result.UpdateResult;
                    string status = ToolUtils.getJson(uploadResult, ConstOperation.KeyOfStatus);
                    if (status.Equals(ServerResultStatus.S200))
                    {
                        string datas = ToolUtils.getJson(uploadResult, ConstOperation.KeyOfDatas);
                        string st_time = ToolUtils.getJson(datas, "modify_time");
                        string datastr = ToolUtils.getJson(uploadResult, ConstOperation.KeyOfDatas);
                        string cVersion = ToolUtils.getJson(datastr, "cVersion");


                        jo["isOk"] = true;
                        jo.Add("modify_user", userId);
                        // The stored modify_time is the server's value from datas converted to a
                        // long, not the local write time.
                        jo.Add("modify_time", Tools.ConvertDataTimeToLong(Convert.ToDateTime(st_time)));
                        jo.Add("file_id", file_id);
                        jo.Add("rev", rev);
                        jo.Add("hashcode", HashCodeOfNewFile);
                        jo.Add("size", size);
                        jo.Add("version", cVersion);
                        // Only the "save" operation pushes the finished result, as a JSON string,
                        // to the page through cstojs_Updatefile. Other callers receive it only as
                        // the return value.
                        if ("save".Equals(opera_type))
                        {
                            FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_Updatefile", new object[] { jo.ToString() });
                        }
                        return jo;
                    }
                }
                return jo;
            }
            return jo;
        }



        /// <summary>
        /// 未保存文件，上传
        /// </summary>
        /// <param name="uploadtype">FileListener.UploadTypeOfAuto / UploadTypeOfManual </param>
        /// <returns></returns>
        public JObject AfterFaild_UpdateFile(string uploadtype)
        {
            string userId = ConstOperation.User_Id;
            string pi_id = joFileInfo.GetValue("pi_id").ToString(); ;
            string proj_id = joFileInfo.GetValue("proj_id").ToString();
            string file_id = joFileInfo.GetValue("file_id").ToString();
            string hashcode = joFileInfo.GetValue("hashcode").ToString();
            string modify_time = joFileInfo.GetValue("modify_time").ToString();
            string path = joFileInfo.GetValue("path").ToString();
            string doc_type = joFileInfo.GetValue("doc_type").ToString();
            // Unlike the other methods, jo starts with no keys, and isOk is only added on the
            // cancel and success paths.
            JObject jo = new JObject();
            string keyStr = "";
            StringBuilder sb = new StringBuilder("");
            sb.Append(ConstOperation.User_Id).Append(FilePreview.OnlyKeyFlag).Append(pi_id).Append(FilePreview.OnlyKeyFlag).Append(proj_id).Append(FilePreview.OnlyKeyFlag).Append(file_id);
            keyStr = sb.ToString();
            string spFileName = keyStr + FilePreview.spcialmodifyFlag;
            string spFilepath = Path.Combine(Global.getBufferPath(ConstOperation.file + "\\" + ConstOperation.content + "\\" + ConstOperation.content_modifyFlagFold), spFileName);

            // The hash is taken from the current content and sent as the new hashcode whether or
            // not it differs from the stored one.
            string HashCodeOfNewFile = HashFileUtil.HashFile(filepath, HashFileUtil.HashType);
            Alphaleonis.Win32.Filesystem.FileInfo fi = new Alphaleonis.Win32.Filesystem.FileInfo(this.filepath);
            String size = fi.Length.ToString();
            // The upload time is the current local clock, not the file's LastWriteTime.
            modify_time = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

            Dictionary<string, string> datas = new Dictionary<string, string>();
            datas.Add("modify_user", userId);
            datas.Add("modify_time", modify_time);
            datas.Add("pi_id", pi_id);
            datas.Add("proj_id", proj_id);
            datas.Add("file_id", file_id);
            datas.Add("rev", "");
            datas.Add("path", path);
            datas.Add("size", size);
            datas.Add("doc_type", doc_type);
            datas.Add("hashcode", HashCodeOfNewFile);
            bool isloadothertxt = false;
            string uploadResult = "";
            string result = "";
            // Auto mode shows a modal FrmShowProcess. Control.Invoke runs the lambda on the main
            // form's UI thread and blocks until ShowDialog closes, so the form's fields can be
            // read safely afterwards.
            if (uploadtype.Equals(UploadTypeOfAuto))
            {
                isloadothertxt = true;
                datas.Add("descript", "自动上传未保存文件");

                //加载提示窗
                TorreLor.Client.Forms.FrmShowProcess sp = new TorreLor.Client.Forms.FrmShowProcess();
                FrmMain.GetInstance().Invoke(new MethodInvoker(() =>
                {

                    // The dialog gets the upload data before ShowDialog. isloadothertxt is true
                    // only in this auto branch.
                    sp.isloadothertxt = isloadothertxt;
                    sp.len_path = path;
                    sp.pi_id = pi_id;
                    sp.file_id = file_id;
                    sp.filepath = filepath;
                    sp.operaType = "update";
                    sp.dic_UpdateInfo = datas;
                    sp.TopMost = false;
                    sp.BringToFront();
                    sp.ShowDialog();

                }));
                // Closing the dialog by cancel returns isOk false with iscancel and an empty
                // hashcode.
                if (sp.iscancel)
                {
                    jo.Add("isOk", false);
                    jo.Add("iscancel", "cancel");
                    jo.Add("hashcode", "");
                    return jo;
                }
                // The dialog stores its server reply under its operaType key, which was set to
                // "update" above.
                result = sp.result[sp.operaType];
                uploadResult = sp.updateInfoResult;
            }
            else if (uploadtype.Equals(UploadTypeOfManual))
            {
                isloadothertxt = false;
                datas.Add("descript", "手动上传未保存文件");
                ShowProcessModel spm = new ShowProcessModel()
                {
                    pi_id = pi_id,
                    proj_id = proj_id,
                    file_id = file_id,
                    path = path,
                    filePath = this.filepath,
                    UpdateInfo = datas,
                    OperateType = OperateType.Update
                };
                ShowProcess sp = new ShowProcess(spm);
                while (true)
                {
                    // Waits without a time limit for a free process slot, polling every 500 ms.
                    bool r = ShowProcessManager.GetInstance().IsFull();
                    if (!r)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(500);
                }
                sp.onReportInfo += new ReportInfo((ShowProcessResult r) =>
                {
                    FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_showprocess", new object[] { file_id, "update", r.Message, r.Progress + "" });
                    if (r.IsCompleted)
                    {

                        FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_processcomplete", new object[] { file_id });
                    }
                });
                sp.Start();
                if (sp.IsCancel)
                {
                    jo.Add("isOk", false);
                    jo.Add("iscancel", "cancel");
                    jo.Add("hashcode", "");
                    return jo;
                }
                // Both branches leave the same pair behind: result holds result/rev and
                // uploadResult holds status/datas, so the checks below handle either mode.
                result = sp.Result.Return;
                uploadResult = sp.Result.UpdateResult;
            }


            // An uploadtype that matches neither constant leaves result and uploadResult as empty
            // strings before they are parsed here.
            string re = ToolUtils.getJson(result, "result");
            if (re == "success")
            {
                string rev = ToolUtils.getJson(result, "rev");
                string status = ToolUtils.getJson(uploadResult, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    try
                    {
                        // The flag file is removed only after a confirmed S200, and a deletion
                        // failure is only logged.
                        File.Delete(spFilepath);
                    }
                    catch (Exception e_3)
                    {
                        logger.Error("[FileListener]_AfterFaild_UpdateFile：" + e_3);
                    }
                    string datastr = ToolUtils.getJson(uploadResult, ConstOperation.KeyOfDatas);
                    string cVersion = ToolUtils.getJson(datastr, "cVersion");

                    jo.Add("isOk", true);
                    jo.Add("modify_user", userId);
                    // Builds the Unix epoch start, 1970-01-01 00:00:00, through
                    // TimeZone.ToLocalTime so it can be subtracted from the local DateTime.Now.
                    DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1,0,0,0));
                    // Ticks are 100 ns, so dividing by 10000 gives milliseconds; for example one
                    // second after the epoch is 10,000,000 ticks, giving 1000. Present-day values
                    // have 13 digits.
                    long t = (DateTime.Now.Ticks - startTime.Ticks) / 10000;   //除10000调整为13位     
                    // Unlike the other methods, modify_time here is the local upload moment as a
                    // millisecond string, not the server's time.
                    jo.Add("modify_time", t.ToString());
                    jo.Add("file_id", file_id);
                    jo.Add("rev", rev);
                    jo.Add("hashcode", HashCodeOfNewFile);
                    jo.Add("size", size);
                    jo.Add("version", cVersion);
                    return jo;
                }
            }
            // Failed uploads return jo without an isOk key, so callers must treat a missing isOk
            // as failure.
            return jo;
        }


    }
}
