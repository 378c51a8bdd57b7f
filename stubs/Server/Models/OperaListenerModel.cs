// Stand-in for the service's server: OperaListenerModel calls (client operation statistics).
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class OperaListenerModel
    {
        /// <summary>Counts one operation of type opera_type.</summary>
        public static JObject pcOperaStatistics(Call c)
        {
            if (c["opera_type"] == "") return Reply.Fail("202", "操作类型为空");
            int n;
            c.State.OperaCounts.TryGetValue(c["opera_type"], out n);
            c.State.OperaCounts[c["opera_type"]] = n + 1;
            return Reply.Ok("");
        }
    }
}
