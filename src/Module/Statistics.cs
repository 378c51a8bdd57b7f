/*
 * Reports client UI actions to the server for usage statistics. The public string constants are
 * the operation types. Submit sends one of them as opera_type to
 * OperaListenerModel/pcOperaStatistics on a background task. Nothing is returned and no reply is
 * read.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using TorreLor.Client.Common;

namespace TorreLor.Client.Module
{
    [Description("PC客户端数据统计")]
    public class Statistics
    {
        /// <summary>
        /// The operation-type constants are sent to the server exactly as written; Submit does not
        /// check that its argument is one of them.
        /// </summary>
        public const String monitor = "monitor";

        public const String contrast = "contrast";

        public const String preview = "preview";

        public const String download = "download";

        public const String reback = "reback";

        public const String upversion = "upversion";

        public const String audit = "audit";

        public const String discuss = "discuss";

        public const String connfile = "connfile";

        public const String formcomment = "formcomment";

        public const String cancelcomment = "cancelcomment";

        public const String mesgcomment = "mesgcomment";

        /// <summary>
        /// 点击上传
        /// </summary>
        public const String uploadclick = "uploadclick";

        /// <summary>
        /// 点击下载
        /// </summary>
        public const String downloadclick = "downloadclick";

        /// <summary>
        /// 点击锁定
        /// </summary>
        public const String lockclick = "lockclick";

        /// <summary>
        /// 点击解锁
        /// </summary>
        public const String unlockclick = "unlockclick";

        /// <summary>
        /// 点击套打模板
        /// </summary>
        public const String prtemplateclick = "prtemplateclick";

        /// <summary>
        /// 点击引用模板
        /// </summary>
        public const String citetemplateclick = "citetemplateclick";
        /// <summary>
        /// 点击订单中心
        /// </summary>
        public const String ordercenterclick = "ordercenterclick";
        /// <summary>
        /// 点击咨询
        /// </summary>
        public const String consultclick = "consultclick";
        /// <summary>
        /// 点击在线客服
        /// </summary>
        public const String onlineserviceclick = "onlineserviceclick";
        /// <summary>
        /// 点击订单付款
        /// </summary>
        public const String orderpayclick = "orderpayclick";
        /// <summary>
        /// 点击订单确认
        /// </summary>
        public const String orderconfirmclick = "orderconfirmclick";
        /// <summary>
        /// 点击帮助
        /// </summary>
        public const String helpclick = "helpclick";

        /// <summary>
        /// 模块名称
        /// </summary>
        private const string ModuleName = "OperaListenerModel";

        /// <summary>
        /// 方法名称
        /// </summary>
        private const string MethodName = "pcOperaStatistics";

        /// <summary>
        /// 参数名称
        /// </summary>
        private const string ParamName = "opera_type";

        /// <summary>
        /// 提交数据
        /// </summary>
        public static void Submit(string operateType)
        {
            // Returns at once without waiting. The caller never sees a server error or an
            // exception thrown inside the task.
            Task.Factory.StartNew(() =>
            {
                // The single name/value pair becomes the request parameter
                // opera_type=<operateType>.
                string[,] para = { { ParamName, operateType } };

                // The reply is discarded.
                var result = ServerOperation.doingMethod(ModuleName, MethodName, para);
            });
        }

    }
}
