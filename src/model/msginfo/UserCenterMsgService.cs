/*
 * Handles pushed user-center messages by reading user_center_msg_type and forwarding a reshaped
 * payload to the page through main.cw.addCSharpToJsEventHandler. Execute picks the handler, and
 * because the type codes are distinct, at most one runs per message. The helpers parse the payload
 * into File_UserCenter objects with Json.NET, filter or reshape them, and post a cstojs_ event,
 * several with an "mq" marker. Every helper except ReadPoint catches its own exceptions and logs
 * only the message text.
 */
using System;
using TorreLor.Client.Util;
using TorreLor.Utils;
using System.Reflection;
using System.ComponentModel;
using TorreLor.Model;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using TorreLor.Client.Common;
namespace TorreLor.Client.model.msginfo
{
    /// <summary>
    /// 个人中心消息服务，实现系统图标更新显示，右键点击出现个人中心的常用功能
    /// </summary>
    [Description("个人中心消息服务")]
    public class UserCenterMsgService
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());


        public static void Execute(String datas)
        {
            string user_center_msg_type = ToolUtils.getJson(datas, "user_center_msg_type");

            FrmMain main = FrmMain.GetInstance();
            string user_id = ToolUtils.getJson(datas, "user_id");

            #region 文件被置顶
            // Pinned files and change tips share TipChange and are told apart by the "1" or "2"
            // type passed on to the page.
            if (user_center_msg_type.Equals(MsgParameter.FILE_FIXED))
            {
                TipChange(main, datas, "1");
            }
            #endregion

            #region 文件变更提醒已读
            // Both read codes, "2" and "4", clear the tip the same way.
            if (user_center_msg_type.Equals(MsgParameter.FILE_FIXED_READ) || user_center_msg_type.Equals(MsgParameter.FILE_CHANGE_READ))
            {
                ReadPoint(main, datas);
            }
            #endregion

            #region 文件变更提醒
            if (user_center_msg_type.Equals(MsgParameter.FILE_CHANGETIP))
            {
                TipChange(main, datas, "2");
            }
            #endregion

            #region 文件加入收藏
            if (user_center_msg_type.Equals(MsgParameter.FILE_FAV))
            {
                String file_id = ToolUtils.getJson(datas, "file_id");
                // Adding a favourite forwards the raw payload with its file_id; removal goes
                // through CancleFileFavorite because it parses a list of files.
                main.cw.addCSharpToJsEventHandler("cstojs_file_fav", new Object[] { file_id, datas, "mq" });
            }
            #endregion

            #region 取消文件收藏
            if (user_center_msg_type.Equals(MsgParameter.FILE_CANCLE_FAV))
            {
                CancleFileFavorite(main, datas);
            }
            #endregion

            #region 文件使用
            if (user_center_msg_type.Equals(MsgParameter.SUB_FILE_USED))
            {
                FileUsed(main, datas);
            }
            #endregion

            #region 添加文件标识
            if (user_center_msg_type.Equals(MsgParameter.ADD_UPDATE_TIP))
            {
                SetTip(main, datas);
            }
            #endregion

            #region 删除文件
            if (user_center_msg_type.Equals(MsgParameter.DELETE_FILE))
            {
                DeleteFile(main, datas);
            }
            #endregion
            #region 备忘提醒
            if (user_center_msg_type.Equals(MsgParameter.MEMO_REMIND))
            {
                // Memo reminders forward the raw payload; the code "12" comes from
                // MsgParameter.MEMO_REMIND.
                main.cw.addCSharpToJsEventHandler("cstojs_remindMemo", new Object[] { datas });
            }

            #endregion
        }

        /// <summary>
        /// Forwards file_ids and opera_type as two separate arguments without parsing them.
        /// </summary>
        private static void ReadPoint(FrmMain main, string datas)
        {
            //推送给前端取消右下角变更提醒
            String file_id = ToolUtils.getJson(datas, "file_ids");
            String opera_type = ToolUtils.getJson(datas, "opera_type");
            main.cw.addCSharpToJsEventHandler("cstojs_cancleTip", new Object[] { file_id, opera_type });
        }

        private static void CancleFileFavorite(FrmMain main, string datas)
        {
            try
            {
                String json = ToolUtils.getJson(datas, ConstOperation.KeyOfDatas);
                List<File_UserCenter> analyzedFileList = JsonConvert.DeserializeObject<List<File_UserCenter>>(json);
                // File ids are joined with commas, so ids a and b become "a,b"; a null list makes
                // Select throw, and the exception is logged.
                String file_id = String.Join(",", analyzedFileList.Select(m => m.file_id));
                //通知mainform

                main.cw.addCSharpToJsEventHandler("cstojs_canclefav", new Object[] { file_id, "mq" });

            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }

        }

        private static void FileUsed(FrmMain main, string datas)
        {
            try
            {
                // Round-tripping through File_UserCenter drops payload properties the class does
                // not declare, so the page sees only mapped fields; a null result makes
                // fuc.file_id throw into the catch.
                File_UserCenter fuc = JsonConvert.DeserializeObject<File_UserCenter>(datas);
                string _fuc = JsonConvert.SerializeObject(fuc);
                main.cw.addCSharpToJsEventHandler("cstojs_fileused", new Object[] { fuc.file_id, _fuc });
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }

        }

        private static void TipChange(FrmMain main, string datas, string type)
        {
            try
            {
                // The record may be nested under user_center_datas; when that field is empty, the
                // whole payload is parsed instead.
                String json = ToolUtils.getJson(datas, "user_center_datas");
                if (String.IsNullOrEmpty(json))
                {
                    json = datas;
                }
                File_UserCenter fuc = JsonConvert.DeserializeObject<File_UserCenter>(json);
                if (fuc == null) return;
                // Deleted files (del_flag "1") never raise a tip.
                if (fuc.del_flag == "1") return;
                // Only the exact string "false" suppresses the tip: sub_fixed decides for type "1"
                // and sub_changetip for "2", and a null flag lets the tip through. For example,
                // type "2" with sub_changetip "false" posts nothing, whatever sub_fixed holds.
                if (type == "1")
                {
                    if (fuc.sub_fixed == "false") return;
                }
                else if (type == "2")
                {
                    if (fuc.sub_changetip == "false") return;
                }
                string _fuc = JsonConvert.SerializeObject(fuc);
                // Only the file id and the type reach the page.
                main.cw.addCSharpToJsEventHandler("cstojs_changeTip", new Object[] { fuc.file_id, type });
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }

        }
        private static void SetTip(FrmMain main, string datas)
        {
            try
            {
                String json = ToolUtils.getJson(datas, ConstOperation.KeyOfDatas);
                List<File_UserCenter> analyzedFileList = JsonConvert.DeserializeObject<List<File_UserCenter>>(json);
                // The list is serialized again, so only File_UserCenter fields are forwarded; the
                // second argument is an empty string.
                string res = JsonConvert.SerializeObject(analyzedFileList);
                main.cw.addCSharpToJsEventHandler("cstojs_setTip", new Object[] { res, "", "mq" });
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }

        }
        private static void DeleteFile(FrmMain main, string datas)
        {
            try
            {
                File_UserCenter fuc = JsonConvert.DeserializeObject<File_UserCenter>(datas);
                // A payload that parses to null ends here without notifying the page.
                if (fuc == null) return;
                string file = JsonConvert.SerializeObject(fuc);
                main.cw.addCSharpToJsEventHandler("cstojs_deleteFile", new Object[] { file, "mq" });
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }

        }
    }

}
