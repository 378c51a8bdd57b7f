/*
 * Retries sending buffered documents back to the server after an earlier send failed. It finds
 * flag files for the current user in the modify-flag folder under the content buffer, and for each
 * flag with a matching document folder it fetches the server's record and compares hashes. If the
 * hashes match, it deletes the flag. Otherwise it hands the file to FileListener for an automatic
 * upload and, unless that upload was cancelled, passes the result through FilePreview.unLockFile
 * and posts it to the main window's script bridge on the UI thread. A failure on one flag is
 * logged and the loop moves to the next flag.
 */
using Alphaleonis.Win32.Filesystem;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.model.fileinfo;
using TorreLor.Client.Util;
using TorreLor.Utils;
using System;
using System.Windows.Forms;

namespace TorreLor.Client.Module.fileinfo
{
    public class FileCheckUpdateFail
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// 检查是否有上次没有回传的文件，并回传
        /// </summary>
        public void checkFileFailUpdate()
        {
            // Any exception outside the per-flag loop, including one from locating the buffer or
            // listing the flag folder, is swallowed without logging.
            try
            {
                String pi_id = "";
                String proj_id = "";
                String file_id = "";
                String hashcode = "";
                String modify_time = "";
                String path = "";
                String doc_type = "";
                String TempBufferPath = Global.getBufferPath(ConstOperation.file + "\\" + ConstOperation.content);

                String fileModifyFlagFold = Path.Combine(TempBufferPath, ConstOperation.content_modifyFlagFold);
                String User_Id = ConstOperation.User_Id;
                // Flags are matched by the current user's ID followed by a dash, so flags left by
                // other users on the same machine are ignored.
                String[] oprFlagFiles = Directory.GetFiles(fileModifyFlagFold, User_Id + "-*", System.IO.SearchOption.TopDirectoryOnly);
                if (oprFlagFiles == null || oprFlagFiles.Length == 0)
                {
                    return;
                }

                bool hasspcialmodifyFlag = false;
                string spDocPath = "";
                string spOprFlagFile = "";
                string spDocFile = "";
                String docJson;
                String StatusCodeKey;
                foreach (String ctiFile in oprFlagFiles)
                {
                    try
                    {
                        hasspcialmodifyFlag = File.Exists(ctiFile);
                        if (!hasspcialmodifyFlag)
                        {
                            continue;
                        }
                        Alphaleonis.Win32.Filesystem.FileInfo fileinfoCti = new Alphaleonis.Win32.Filesystem.FileInfo(ctiFile);

                        // The name derived from the flag file also names a sibling document folder
                        // directly under the buffer path. A flag with no such folder is skipped
                        // but not deleted.
                        spOprFlagFile = Doc.getName(fileinfoCti.Name);
                        spDocPath = Path.Combine(TempBufferPath, spOprFlagFile);
                        if (!Directory.Exists(spDocPath))
                        {
                            continue;
                        }
                        //3:检查文件是否回传
                        //1.1拼接出获取文件信息url中传递的参数params
                        String[] arr = spOprFlagFile.Split('-');
                        // The name is read as dash-separated segments, with segment 0 the part
                        // before the first dash. For example, "u1-p9-j3-f7" gives pi_id p9,
                        // proj_id j3 and file_id f7. A name with fewer than four segments throws
                        // here, and the per-flag catch logs it.
                        pi_id = arr[1];
                        proj_id = arr[2];
                        file_id = arr[3];
                        
                        //1.2拼接访问路由，访问后台,获取文件信息
                        docJson = FrmMain.GetInstance().getDirOrDoc(pi_id, proj_id, file_id);
                        StatusCodeKey = ToolUtils.getJson(docJson, ConstOperation.KeyOfStatus);
                        // A non-200 status leaves the flag in place, so the same flag is tried
                        // again on the next run.
                        if (!StatusCodeKey.Equals(ServerResultStatus.S200))
                        {
                            continue;
                        }
                        //1.3提取data值、
                        String jsonMessage = ToolUtils.getJson(docJson, ConstOperation.KeyOfDatas);
                        JObject jo = ToolUtils.getJsonObj(jsonMessage);
                        //1.4提取hashcode、rev、name等值
                        String file_name = ((JToken)jo["name"]).ToString();
                        // The local copy's name is the server name with the FilePreview.qianStrs
                        // prefix and every ASCII and full-width (U+3000) space removed. If no file
                        // has that name, the flag is skipped.
                        file_name = FilePreview.qianStrs + file_name.Replace(" ","").Replace("　","");
                        spDocFile = Path.Combine(spDocPath, file_name);

                        doc_type = Doc.getDocType(spDocFile);
                        if (!File.Exists(spDocFile))
                        {
                            continue;
                        }
                        // A file that cannot be locked, for example because it is still open
                        // elsewhere, keeps its flag for a later pass.
                        bool canlockfile = Doc.canLockLocalFile(spDocFile);
                        if (!canlockfile)
                        {
                            continue;
                        }
                        String rev = ((JToken)jo["rev"]).ToString();
                        String server_hashcode = ((JToken)jo["hashcode"]).ToString();
                        hashcode = HashFileUtil.HashFile(spDocFile, HashFileUtil.HashType);
                        // Matching hashes mean the server already holds this content, so only the
                        // flag is removed and nothing is uploaded.
                        if (server_hashcode.Equals(hashcode))
                        {
                            File.Delete(ctiFile);
                            continue;
                        }

                        //更新文件
                        path = ((JToken)jo["path"]).ToString();
                        JObject joFileInfo = new JObject();
                        joFileInfo.Add("pi_id", pi_id);
                        joFileInfo.Add("proj_id", proj_id);
                        joFileInfo.Add("file_id", file_id);
                        joFileInfo.Add("hashcode", hashcode);
                        joFileInfo.Add("modify_time", modify_time);
                        joFileInfo.Add("path", path);
                        joFileInfo.Add("doc_type", doc_type);
                        FileListener fl = new FileListener();
                        fl.joFileInfo = joFileInfo;
                        fl.filepath = spDocFile;
                        // This is always true at this point, because the loop continues earlier
                        // whenever the flag file does not exist.
                        fl.hasspcialmodifyFlag = hasspcialmodifyFlag;
                        JObject data = fl.AfterFaild_UpdateFile(FileListener.UploadTypeOfAuto);

                        //检查是否取消，并解锁
                        bool iscancel = false;
                        // A response without an "iscancel" key makes the ToString call throw. That
                        // exception is swallowed and iscancel stays false, so the
                        // unlock-and-notify path still runs.
                        try
                        {
                            String iscancelStr = ((JToken)data["iscancel"]).ToString();
                            if (iscancelStr.Equals("cancel"))
                            {
                                iscancel = true;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        if (!iscancel)
                        {
                            //解锁文件
                            data = FilePreview.unLockFile(data, pi_id, proj_id, file_id, ConstOperation.User_Id, "");
                            // Invoke runs the script-bridge call on the form's UI thread and
                            // blocks this thread until it finishes, so the flags are handled one
                            // after another.
                            FrmMain.GetInstance().Invoke(new MethodInvoker(() =>
                            {
                                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_Updatefile", data.ToString());
                            }));
                        }
                    }
                    catch (Exception ex01)
                    {
                        // The flag is not deleted, so this document is retried the next time the
                        // check runs.
                        logger.Error("[checkFileFailUpdate] OnlyKeyFoldName = " + spOprFlagFile, ex01);
                        //进行下一个文件的操作
                        continue;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
