using TorreLor.Client.Common;
using TorreLor.Client.Util;
using TorreLor.Utils;

namespace TorreLor.Client.model.systemset
{
    /// <summary>
    /// The user's system settings (JSON in [System] Config of the user's settings file): a switch
    /// is on unless its value is "false".
    /// </summary>
    public static class SystemSetPara
    {
        /// <summary>Whether old buffer files are cleared automatically (key autocache).</summary>
        public static bool canAutoCache { get { return IsOn("autocache"); } }

        /// <summary>Whether a sound plays on new messages (key canplay).</summary>
        public static bool canRunPlay { get { return IsOn("canplay"); } }

        /// <summary>Whether a tip pops up on new messages (key canpop).</summary>
        public static bool canRunPop { get { return IsOn("canpop"); } }

        private static bool IsOn(string key)
        {
            string config = SysConfig.ReadValue(ToolUtils.getLoginConfigPath(ConstOperation.User_Id), "System", "Config");
            return !"false".Equals(ToolUtils.getJson(config, key).ToLower());
        }
    }
}
