/*
 * String constants for the online-service feature: a model name, the getServerList method name and
 * three status strings, all exposed as public static fields.
 */
using TorreLor.Client.Common;

namespace TorreLor.Client.model.onlineservice
{
   public class OnlineServiceParameters
    {
       public static string OnlineServiceModel = "OnlineServeModel";



        /// <summary>
        /// 邀请加入企业获取在线客服列表
        /// </summary>
        public static string getServerList = "getServerList";

        /// <summary>
        /// 已经邀请过的
        /// </summary>
        public static string ALREADYJOINED = "alreadyJoined";

        //已经被移除
        public static string ALREADYREMOVED = "alreadyRemoved";

        /// <summary>
        /// 成功
        /// </summary>
        public static string REMOVESUCCESSED = "removeSuccessed";
    }



}
