// Stand-in for the service's server: UserPayModel calls (the workspace's bought product).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static class UserPayModel
    {
        /// <summary>Top-level user_space = the workspace's space in GB.</summary>
        public static JObject queryProjItemProd(Call c)
        {
            var w = c.State.Workspaces.FirstOrDefault(x => x.pi_id == c["pi_id"]);
            if (w == null) return Reply.Fail("301", "项目组不存在");
            var r = Reply.Ok("");
            r["user_space"] = w.user_space;
            return r;
        }
    }
}
