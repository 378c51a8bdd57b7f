// Stand-in for the service's server: SysConfigModel calls.
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class SysConfigModel
    {
        /// <summary>datas = every setting as [{k, v}]; with k, also top-level k and v (301 for an unknown k).</summary>
        public static JObject getParameter(Call c)
        {
            var set = c.Host.Settings();
            string k = c["k"], v;
            var list = new JArray();
            foreach (var p in set) list.Add(new JObject { { "k", p.Key }, { "v", p.Value } });
            var r = Reply.Ok(list);
            if (k == "") return r;
            if (!set.TryGetValue(k, out v)) return Reply.Fail("301", "参数不存在：" + k);
            r["k"] = k; r["v"] = v;
            return r;
        }
    }
}
