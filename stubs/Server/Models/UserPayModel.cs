// Stand-in for the service's server: UserPayModel calls. The billing side never marks anything paid, so every workspace has the free space.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class UserPayModel
    {
        /// <summary>Top-level user_space (GB) and pay_flag of the workspace; 301 when unknown.</summary>
        public static JObject queryProjItemProd(Call c)
        {
            var w = c.State.Workspaces.FirstOrDefault(x => x.pi_id == c["pi_id"]);
            if (w == null) return Reply.Fail("301", "项目组不存在");
            var r = Reply.Ok(""); r["user_space"] = w.user_space; r["pay_flag"] = w.pay_flag;
            return r;
        }
    }
}
