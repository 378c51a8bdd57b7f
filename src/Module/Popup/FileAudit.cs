/*
 * Connects the file-review popup to the server and to the main window. LoadCommitList fetches the
 * files already submitted for review on a background task and hands the reply's datas part to the
 * embedded page through the cstojs_LoadCommitListCallback event. AuditFile and AuditFiles run
 * after a review and take the same steps on the FrmMain singleton: reload the review view, recount
 * pending reviews for the pi_id, then remove review icons. Only the single-file path also unlocks
 * the reviewed document.
 */
using System;
using Alphaleonis.Win32.Filesystem;
using TorreLor.Client.model.fileinfo;
using TorreLor.Client.Util;
using Newtonsoft.Json;
using TorreLor.Model;
using TorreLor.Client.Common;
using System.ComponentModel;
using TorreLor.Client.Module.projectitem;
using TorreLor.Utils;
using System.Reflection;
using System.Threading.Tasks;

namespace TorreLor.Client.Module.Popup
{
    [Description("文件审核模块")]
    public class FileAudit
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());
        #region 提交记录
        /// <summary>
        /// 已提交列表
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="fileIds"></param>
        public void LoadCommitList(String pi_id, string proj_id, string fileIds)
        {
            // The server call runs on a task-pool thread, so this method returns before any reply
            // arrives. Errors are only logged, and the page receives no callback on failure.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string[,] param = new string[,] { { "pi_id", pi_id }, {"proj_id", proj_id }, { "file_ids", fileIds } };
                    string retStr = ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.getFilesById, param);
                    // A null or empty reply raises no callback, so the page is not told anything
                    // in that case.
                    if (!String.IsNullOrEmpty(retStr))
                    {
                        // Only the datas part of the reply is forwarded, and it is passed as a
                        // single string argument.
                        string data = ToolUtils.getJson(retStr, ConstOperation.KeyOfDatas);
                        FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_LoadCommitListCallback", new object[] { data });
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }
            });

        }
        #endregion

        /// <summary>
        /// 单个审核
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="file_id"></param>
        public void AuditFile(string pi_id, string proj_id, string audit_id, string status, string audit_opinion, string file_id)
        {
            FrmMain frm = FrmMain.GetInstance();

            frm.reloadFileAudit();

            frm.getNotAuditNum(pi_id);

            //单个审核会自动将文档解锁
            FileLock fileLock = new FileLock();
            // The file's review icon is removed before the unlock call. unLockDoc gets an empty
            // string as its last argument.
            frm.delIconForAudit(file_id);
            fileLock.unLockDoc(pi_id,proj_id, file_id, "");
        }

        /// <summary>
        /// 批量审核
        /// </summary>
        /// <param name="status"></param>
        /// <param name="audit_opinion"></param>
        /// <param name="files"></param>
        /// <param name="auditids"></param>
        public void AuditFiles(string pi_id, string status, string audit_opinion, string files, string auditids)
        {
            FrmMain frm = FrmMain.GetInstance();

            frm.reloadFileAudit();

            frm.getNotAuditNum(pi_id);

            // The whole files string goes to delIconForAudit in one call. Unlike AuditFile, no
            // document is unlocked here, and status, audit_opinion and auditids are not used.
            frm.delIconForAudit(files);

        }
    }
}
