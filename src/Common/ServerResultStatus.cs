using TorreLor.Client.Forms;
using TorreLor.Utils;
using TorreLor.Client.Common;

namespace TorreLor.Client.Common
{
    /// <summary>
    /// Codes are compared as strings, not numbers; the fields are static but not readonly, so they
    /// can be reassigned at runtime.
    /// </summary>
    public class ServerResultStatus
    {



        /// <summary>
        /// 通用成功，不需要登录和提示
        /// </summary>
        public static string S200 = "200";
         
        
        /// <summary>
        /// 通用失败，需要提示，不需要登录
        /// </summary>
        public static string S201 = "201";

        /// <summary>
        /// 需要提示，需要重新登录，需要关闭软件
        /// </summary>
        public static string S202 = "202";

        /// <summary>
        /// 需要下载客户端
        /// </summary>
        public static string S203 = "203";

        /// <summary>
        /// 需要下载客户端,并且不可用
        /// </summary>
        public static string S204 = "204";

        /// <summary>
        /// 需要更新客户端,可用
        /// </summary>
        public static string S205 = "205";


        /// <summary>
        /// 需要更新客户端,不可用
        /// </summary>
        public static string S206 = "206";


        /// <summary>
        /// 锁定，已经绑定过机器码
        /// </summary>
        public static string S301 = "301";

    }
}
