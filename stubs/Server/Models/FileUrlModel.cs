// Stand-in for the service's server: FileUrlModel calls (external links of files, State.FileUrls).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class FileUrlModel
    {
        /// <summary>datas = the external links in pi_id and proj_id.</summary>
        public static JObject getFileUrlByProjId(Call c) { return Reply.Ok(new JArray(c.State.FileUrls.Where(u => (string)u["pi_id"] == c["pi_id"] && (string)u["proj_id"] == c["proj_id"]))); }
    }
}
