/*
 * Holds the string codes that tag message types and a check for whether a code belongs to the
 * common set. IsCommon accepts ten of the eleven constants. The Obsolete addFailed is the one left
 * out, so IsCommon("addFailed") returns false.
 */
using System;

namespace TorreLor.Client
{
    /// <summary>
    /// 常见消息类型
    /// </summary>
    public class CommonMessage
    {
        /// <summary>
        /// 邀请加入项目消息
        /// </summary>
        public const string inv_jion = "inv_jion";

        /// <summary>
        /// 申请加入项目消息
        /// </summary>
        public const string apply_jion = "apply_jion";

        /// <summary>
        /// 将成员移除项目消息
        /// </summary>
        public const string deletepimember = "deletepimember";

        /// <summary>
        /// 公告信息
        /// </summary>
        public const string comnotice = "comnotice";

        /// <summary>
        /// 系統通知信息
        /// </summary>
        public const string systemmesg = "systemmesg";

        /// <summary>
        /// 同意接受通知
        /// </summary>
        public const string agree = "agree";

        /// <summary>
        /// 拒绝通知
        /// </summary>
        public const string refuse = "refuse";

        /// <summary>
        ///通知失效
        /// </summary>
        public const string invalid = "invalid";

        /// <summary>
        ///通知失效
        /// </summary>
        public const string reload = "reload";

        /// <summary>
        /// 笔记存储成功
        /// </summary>
        [Obsolete]
        public const string addFailed = "addFailed";

        /// <summary>
        /// 被恢复出项目
        /// </summary>
        public const string delporjmember = "delporjmember";

        /// <summary>
        /// 判断某消息是否属于 常见消息
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsCommon(string type)
        {
            // Null and the empty string throw. A whitespace-only value such as " " passes this
            // guard, matches nothing below and returns false.
            if (String.IsNullOrEmpty(type))
            {
                // The single-string ArgumentNullException constructor takes a parameter name, so
                // this text is reported as the parameter name rather than as the message.
                throw new ArgumentNullException("type is null or empty");
            }

            // string.Equals here is ordinal and case-sensitive. "agree" matches, but "Agree" or "
            // agree" does not. The codes are tried in turn until one matches.
            if (type.Equals(CommonMessage.inv_jion)
                || type.Equals(CommonMessage.apply_jion)
                || type.Equals(CommonMessage.deletepimember)
                || type.Equals(CommonMessage.comnotice)
                || type.Equals(CommonMessage.systemmesg)
                || type.Equals(CommonMessage.agree)
                || type.Equals(CommonMessage.refuse)
                || type.Equals(CommonMessage.invalid)
                || type.Equals(CommonMessage.reload)
                || type.Equals(CommonMessage.delporjmember))
            {
                return true;
            }

            return false;
        }
    }
}
