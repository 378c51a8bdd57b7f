// Stand-in for the service's server: SysTemplateModel calls (the system templates of seed.json).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class SysTemplateModel
    {
        /// <summary>datas = the template {template_id, name} of template_id; 201 when there is none.</summary>
        public static JObject getSysTemplateInfo(Call c)
        {
            var t = c.State.SysTemplates.FirstOrDefault(x => (string)x["template_id"] == c["template_id"]);
            return t == null ? Reply.Fail("201", "模板不存在") : Reply.Ok(t);
        }
    }
}
