// Stand-in for the service's server: FileInfoModel calls of the upload, open and version jobs.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class FileInfoModel
    {
        /// <summary>200 when every id of file_id (comma list) is a live file or folder of pi_id, else 201.</summary>
        public static JObject existDirOrDoc(Call c)
        {
            var ids = c["file_id"].Split(',');
            bool all = ids.All(id => Live(c.State, c["pi_id"], id) != null);
            return all ? Reply.Ok("") : Reply.Fail("201", "文件不存在");
        }
    }
}
