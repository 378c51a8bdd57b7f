/*
 * Shared string constants for the message feature. They cover the method names sent with
 * MsgInfoModel and the numeric codes that pushed messages carry in their type fields. The
 * consumers compare codes with string Equals, so a value such as "01" would not match "1". Each
 * group starts its numbering again, so a value such as "1" means different things depending on
 * which field it is read from.
 */
using System;
using TorreLor.Client.Common;

namespace TorreLor.Client.model.msginfo
{
    class MsgParameter
    {
        public static String emptyStr = "";
        /// <summary>
        /// Model name used together with the method names below in server calls, as in
        /// MsgManage.getAllMesgInfo.
        /// </summary>
        public static String MsgInfoModel = "MsgInfoModel";//Java消息后台使用的Model名
        public static String sendMsg = "sendMsg";
        public static String invOrRefuseAddPiOrProj = "invOrRefuseAddPiOrProj";//处理个人/项目的邀请/同意/拒绝
        public static String getMsgList = "getMsgList";//get allMsg
        public static String getMyMsgList = "getMyMsgList";// get Left Mesg
        public static String getHomeMsgList = "getHomeMsgList";
        public static String getPiHomeMsgList = "getPiHomeMsgList";
        public static String getComHomeMsgList = "getComHomeMsgList";
        /// <summary>
        /// The value and the field name differ in case; calls and comparisons see only the value.
        /// </summary>
        public static String changePiUnreadOrAll = "ChangePiUnreadOrAll";
        public static String changeSysUnreadOrAll = "ChangeSysUnreadOrAll";
        public static String setMesgSatatus = "setMesgSatatus";//设置消息状态为已读或未读
        public static String updateMsgStatus = "updateMsgStatus";//设置消息状态为已读或未读
        public static String updateMongoMsgStatus = "updateMongoMsgStatus";//设置mongo消息状态为已读或未读
        public static String upLeftTreeUnreadNum = "upLeftTreeUnreadNum";//更新消息左侧树的节点
        public static String upComMsgUnreadNum = "upComMsgUnreadNum";//更新右侧消息未读数
        public static String addFailed = "addFailed";
        public static String UpCommonOneMsgStatus = "upCommonOneMsgStatus";
        //消息操作
        public static String msginfoOperate = "msginfoOperate";//消息操作
        public static String getMsgFrCom = "getMsgFrCom";//获取系统右侧消息
        public static String updateMsgType = "updateMsgType"; //更新消息类型

        /// <summary>
        /// Method name that MsgManage.getAllMesgInfo sends with MsgInfoModel.
        /// </summary>
        public static String getAllMesgInfo = "getAllMesgInfo";
        public static string getMesgType = "getMesgType"; //获取消息类型
        public static string getAllNoReadMyMesg = "getAllNoReadMyMesg";//获取左侧消息
        public static string getQuickAnswerList = "getQuickAnswerList";
        public static string InitMessage = "InitMessage";
        public static string HomeMessage = "HomeMessage";
        public static string GroupMessage = "GroupMessage";
        public static string RIGHT_PAGEINDEX = "right_pageindex";
        //初始化消息类型
        public static String SYSTEM_MSG = "1";
        public static String CHAT_MSG = "2";

        public static String PERMISSION_MSG = "3";
        public static String FILE_OPERATE_MSG = "4";
        public static String OTHER_OPERATE = "5";
        public static String USER_CENTER_MSG = "7";
        public static String FILE_INDEX_MSG = "8";
        public static String COLLECT_MODULE_MSG = "9";
        /// <summary>
        /// User-center subtypes "1" to "9", matched by UserCenterMsgService against
        /// user_center_msg_type; they reuse the same digits as the categories above.
        /// </summary>
        public static String FILE_FIXED = "1";
        public static String FILE_FIXED_READ = "2";
        public static String FILE_CHANGETIP = "3";
        public static String FILE_CHANGE_READ = "4";
        public static String FILE_FAV = "5";
        public static String FILE_CANCLE_FAV = "6";
        public static String SUB_FILE_USED = "7";
        public static String ADD_UPDATE_TIP = "8";
        public static String DELETE_FILE = "9";
        //文件操作类型
        public static String FILE_MSG_ADD = "1";
        public static String FILE_MSG_DELETE = "2";
        public static String FILE_MSG_ALTER = "3";
        public static String FILE_MSG_RENAME = "4";
        public static String FILE_MSG_COPY = "5";
        public static String FILE_MSG_CUT = "6";
        public static String LOCK_MSG_ADD = "7";
        public static String LOCK_MSG_DELETE = "8";
        public static String RELEVANTFILE_MSG_ADD = "9";
        public static String RELEVANTFILE_MSG_DELETE = "10";
        public static String RECYCLE_FILE_REBACK = "11";
        public static String RECYCLE_FILE_DELETE = "12";
        public static String RECYCLE_FILE_CLEAN = "13";
        public static String FILE_URL_ADD = "14";
        public static String FILE_URL_DELETE = "15";
        public static String FILE_SUBMIT_AUDIT = "16";
        /// <summary>
        /// MEMO_REMIND is compared by UserCenterMsgService with user_center_msg_type, not with
        /// file_msg_type, so sharing "12" with RECYCLE_FILE_DELETE causes no clash.
        /// </summary>
        public static String MEMO_REMIND = "12";
        /// <summary>
        /// 权限类型
        /// </summary>
        public static String PERMISSION_ROLE_ADD = "1";
        public static String PERMISSION_ROLE_UPDATE = "2";
        public static String PERMISSION_ROLE_DELETE = "3";
        public static String PERMISSION_PROJITEM_UPDATE = "4";
        public static String PERMISSION_PROJECT_UPDATE = "5";
        public static String PERMISSION_FILE_UPDATE = "6";
        /// <summary>
        /// 其他类型
        /// </summary>
        public static string OTHER_PROJITEM_MODIFY = "1";
        public static string OTHER_PROJECT_MODIFY = "2";
        public static string OTHER_PROJECT_MEMBERINVITE = "3";
        public static string OTHER_PROJECT_MEMBERJOIN = "4";
        public static string OTHER_PROJECT_MEMBERQUIT = "5";
        public static string OTHER_PAY_SUCCESS_BUYPACKAGES = "6";
        public static string OTHER_PAY_SUCCESS_RENEW = "7";
        public static string OTHER_PAY_SUCCESS_ADDSPACE = "8";
    

        public static string OTHER_PHONE_VALIDATE = "9";
        public static string OTHER_PHONE_MODIFY = "10";
        public static string OTHER_EMAIL_VALIDATE = "11";
        public static string OTHER_EMAIL_MODIFY = "12";
        public static string OTHER_PROJECT_INVITE_MEMBERJOIN = "14";
        public static string OTHER_PROJITEM_SETTOP = "17";
        public static string OTHER_PROJITEM_DELTOP = "18";
        public static string OTHER_UPDATE_REMARK_NAME = "19";
        public static string OTHER_TIPRENEW = "15";
        public static string OTHER_TIPADDSPACE = "16";
        /// <summary>
        /// 操作数
        /// </summary>
        public static String OPERA_STATUS_NO = "0";
        public static String OPERA_STATUS_YES = "1";
    }
}
