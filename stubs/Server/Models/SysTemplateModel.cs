// Stand-in for the service's server: SysTemplateModel calls. No system templates are kept (ClientCacheModel sends none).
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class SysTemplateModel
    {
        /// <summary>201: there is no template of that id.</summary>
        public static JObject getSysTemplateInfo(Call c) { return Reply.Fail("201", "模板不存在"); }
    }
}
