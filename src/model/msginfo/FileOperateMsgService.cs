/*
 * Turns a pushed file-operation message, given as a JSON string, into calls into the embedded
 * page. dealFileOperateMsg reads file_msg_type and, for the matching MsgParameter code, forwards
 * the whole payload to main.cw.addCSharpToJsEventHandler under a cstojs_ event name. Because the
 * codes are distinct, at most one branch runs per message. Add, copy and delete also call
 * UpdateFileCount, which raises cstojs_updatefilescount so the page can adjust the project's file
 * count. The main form singleton supplies both the page bridge and the current user id.
 */
using System;
using TorreLor.Client.Util;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.model.fileinfo;
using Newtonsoft.Json;
using TorreLor.Dapper;
using TorreLor.Client.model.project;

namespace TorreLor.Client.model.msginfo
{
   /// <summary>
    /// 消息服务
    /// </summary>
    class FileOperateMsgService
    {
        /// <summary>
        /// 实时推送消息的业务处理
        /// </summary>
        /// <param name="datas">推送的数据</param>
        public static void dealFileOperateMsg(String datas)
        {
            //文件消息类型
            String file_msg_type = ToolUtils.getJson(datas, "file_msg_type");

            // Every branch reaches the page through main.cw on this instance.
            FrmMain main = FrmMain.GetInstance();
            // Stays empty unless the delete branch sets it; UpdateFileCount treats any value other
            // than "deleFile" as an add-style change.
            String args = "";
            FileInfo tempFileInfo = new FileInfo();

            String OfficeFileType = "doc,docx,pdf,xls,xlsx,ppt,pptx,txt"; //是否是office文件

            String doc_type = ToolUtils.getJson(datas, "doc_type"); //文件类型
            #region 添加
            // Each case is a separate if rather than else-if; since the codes "1" to "16" all
            // differ, only one can match, and an unknown code posts nothing.
            if (file_msg_type.Equals(MsgParameter.FILE_MSG_ADD))
            {
                String create_user = ToolUtils.getJson(datas, "create_user");
                if (create_user.Equals(main.main_userId))
                {
                    //上传成功后的操作
                }

                String modify_user = ToolUtils.getJson(datas, "modify_user");
                // For an add, the page gets the new file first and the count update second.
                main.cw.addCSharpToJsEventHandler("cstojs_AddUpLoadFile", new Object[] { datas });
                UpdateFileCount(datas, main, args);
            }
            #endregion
            #region 删除
            if (file_msg_type.Equals(MsgParameter.FILE_MSG_DELETE))
            {
                String user_id = ToolUtils.getJson(datas, "user_id");
                if (user_id.Equals(main.main_userId))
                {

                }
                // This marker sends UpdateFileCount down its delete path, which reads file_ids
                // instead of file_id.
                args = "deleFile";
                // Here the count is updated before the page is told to remove the files, the
                // reverse of the add order.
                UpdateFileCount(datas, main, args);
                main.cw.addCSharpToJsEventHandler("cstojs_DeleteFilesFromMq", new Object[] { datas });
            }
            #endregion
            #region 修改
            if (file_msg_type.Equals(MsgParameter.FILE_MSG_ALTER))
            {
                String modify_user = ToolUtils.getJson(datas, "modify_user");
                // Alter, rename, cut, lock and relevant-file changes only forward the payload and
                // leave the file count alone.
                main.cw.addCSharpToJsEventHandler("cstojs_AlterFileFromMq", new Object[] { datas });
            }
            #endregion
            #region 重命名
            if (file_msg_type.Equals(MsgParameter.FILE_MSG_RENAME))
            {
                String modify_user = ToolUtils.getJson(datas, "modify_user");
                if (modify_user.Equals(main.main_userId))
                {

                }
                main.cw.addCSharpToJsEventHandler("cstojs_RenameFileFromMq", new Object[] { datas });
            }
            #endregion
            #region 复制
            if (file_msg_type.Equals(MsgParameter.FILE_MSG_COPY))
            {
                String create_user = ToolUtils.getJson(datas, "create_user");
                if (create_user.Equals(main.main_userId))
                {

                }
                main.cw.addCSharpToJsEventHandler("cstojs_CopyFileFromMq", new Object[] { datas });
                // A copy is counted like an add: args is still empty at this point, so
                // UpdateFileCount takes its non-delete path.
                UpdateFileCount(datas, main, args);
            }
            #endregion
            #region 剪切
            if (file_msg_type.Equals(MsgParameter.FILE_MSG_CUT))
            {
                String user_id = ToolUtils.getJson(datas, "user_id");
                if (user_id.Equals(main.main_userId))
                {

                }
                main.cw.addCSharpToJsEventHandler("cstojs_CutFileFromMq", new Object[] { datas });
            }
            #endregion
            #region 加锁
            if (file_msg_type.Equals(MsgParameter.LOCK_MSG_ADD))
            {
                String user_id = ToolUtils.getJson(datas, "user_id");
                if (user_id.Equals(main.main_userId))
                {

                }
                main.cw.addCSharpToJsEventHandler("cstojs_AddLockFromMq", new Object[] { datas });
            }
            #endregion
            #region 提交审核
            if (file_msg_type.Equals(MsgParameter.FILE_SUBMIT_AUDIT))
            {
                String apper = ToolUtils.getJson(datas, "apper");
                if (apper.Equals(main.main_userId))
                {

                }
                // Submitting for audit raises the same cstojs_AddLockFromMq event as adding a
                // lock, so the page receives both under one event name.
                main.cw.addCSharpToJsEventHandler("cstojs_AddLockFromMq", new Object[] { datas });
            }
            #endregion
            #region 文件解锁
            if (file_msg_type.Equals(MsgParameter.LOCK_MSG_DELETE))
            {
                String user_id = ToolUtils.getJson(datas, "user_id");
                if (user_id.Equals(main.main_userId))
                {

                }
                main.cw.addCSharpToJsEventHandler("cstojs_DeleteLockFromMq", new Object[] { datas });
            }
            #endregion
            #region 添加关联文件
            if (file_msg_type.Equals(MsgParameter.RELEVANTFILE_MSG_ADD))
            {
                String user_id = ToolUtils.getJson(datas, "user_id");
                if (user_id.Equals(main.main_userId))
                {

                }
                main.cw.addCSharpToJsEventHandler("cstojs_AddRelevantFileFromMq", new Object[] { datas });
            }
            #endregion
            #region 删除关联文件
            if (file_msg_type.Equals(MsgParameter.RELEVANTFILE_MSG_DELETE))
            {
                String user_id = ToolUtils.getJson(datas, "user_id");
                if (user_id.Equals(main.main_userId))
                {

                }
                main.cw.addCSharpToJsEventHandler("cstojs_DeleteRelevantFileFromMq", new Object[] { datas });
            }
            #endregion

            #region 删除回收站文件
            // The three recycle-bin cases differ only in the event name they post.
            if (file_msg_type.Equals(MsgParameter.RECYCLE_FILE_DELETE))
            {
                String user_id = ToolUtils.getJson(datas, "user_id");
                if (user_id.Equals(main.main_userId))
                {

                }
                main.cw.addCSharpToJsEventHandler("cstojs_DeleteRecycleFileFromMq", new Object[] { datas });
            }
            #endregion


            #region 清除回收站文件
            if (file_msg_type.Equals(MsgParameter.RECYCLE_FILE_CLEAN))
            {
                String user_id = ToolUtils.getJson(datas, "user_id");
                if (user_id.Equals(main.main_userId))
                {

                }
                main.cw.addCSharpToJsEventHandler("cstojs_CleanRecycleFileFromMq", new Object[] { datas });
            }
            #endregion

            #region 回收站文件还原
            if (file_msg_type.Equals(MsgParameter.RECYCLE_FILE_REBACK))
            {
                String user_id = ToolUtils.getJson(datas, "user_id");
                if (user_id.Equals(main.main_userId))
                {

                }
                main.cw.addCSharpToJsEventHandler("cstojs_RebackRecycleFileFromMq", new Object[] { datas });
            }
            #endregion
            #region 添加url
            // URL changes skip the user lookup entirely and just forward the payload.
            if (file_msg_type.Equals(MsgParameter.FILE_URL_ADD))
            {
                main.cw.addCSharpToJsEventHandler("cstojs_AddFileUrlFromMq", new Object[] { datas });
            }
            #endregion
            #region 删除url
            if (file_msg_type.Equals(MsgParameter.FILE_URL_DELETE))
            {
                main.cw.addCSharpToJsEventHandler("cstojs_DeleteFileUrlFromMq", new Object[] { datas });
            }
            #endregion
        }

        /// <summary>
        /// Reads pi_id, proj_id and type from the same payload; the fourth argument tells the page
        /// the source, "mqDEL" for deletes and "mq" otherwise.
        /// </summary>
        private static void UpdateFileCount(String datas, FrmMain main, String args)
        {
            //更新项目下文件数
            String pi_id = ToolUtils.getJson(datas, "pi_id");
            String proj_id = ToolUtils.getJson(datas, "proj_id");
            String type = ToolUtils.getJson(datas, "type");
            // Only the exact "deleFile" marker takes the delete path; the add and copy branches
            // pass an empty string.
            if (args.Equals("deleFile"))
            {

                String file_id = ToolUtils.getJson(datas, "file_ids");
                main.cw.addCSharpToJsEventHandler("cstojs_updatefilescount", new Object[] { file_id, pi_id, proj_id, "mqDEL" });
            }
            else
            {
                // Folders (type "0") return before anything is posted, so only real files change
                // the count; the delete path makes no such check.
                String file_id = ToolUtils.getJson(datas, "file_id");
                /*如果文件类型为type = 0，表明是文件夹，不需要更新*/
                if (type == "0") return;
                main.cw.addCSharpToJsEventHandler("cstojs_updatefilescount", new Object[] { file_id, pi_id, proj_id, "mq" });
            }
        }
    }
}
