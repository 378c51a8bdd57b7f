// Stand-in for the service's server: FileVersionModel calls (a new version replaces the File_info row's content fields).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class FileVersionModel
    {
        /// <summary>The live file file_id gets the uploaded version (rev, path, size, doc_type, hashcode) and version + 1; datas = its File_info, with cVersion = the new version and modify_time as a date.</summary>
        public static JObject addFileVersion(Call c)
        {
            var s = c.State;
            var f = s.Files.FirstOrDefault(x => (string)x["pi_id"] == c["pi_id"] && (string)x["file_id"] == c["file_id"] && (string)x["del_flag"] == "0");
            if (f == null) return Reply.Fail("201", "文件不存在");
            long size; long.TryParse(c["size"], out size);
            Keep(s, f, "");
            f["version"] = (int.Parse((string)f["version"]) + 1).ToString();
            f["rev"] = c["rev"]; f["path"] = c["path"]; f["size"] = size; f["doc_type"] = c["doc_type"]; f["hashcode"] = c["hashcode"];
            f["modify_user"] = c["modify_user"]; f["modify_time"] = s.Millis();
            Keep(s, f, c["descript"]);
            // The editors (FileListener) read the new version as cVersion and the time as a date.
            var d = (JObject)f.DeepClone(); d["cVersion"] = f["version"]; d["modify_time"] = s.Stamp();
            return Reply.Ok(d);
        }
    }
}
