// Stand-in for the service's server: a file's version history (State.Versions), kept by addFileVersion.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class FileVersionModel
    {
        /// <summary>datas = the versions of the live file file_id in pi_id, newest first (the file itself when it never had another); 201 when it is gone.</summary>
        public static JObject getFileVersionList(Call c)
        {
            var s = c.State;
            var f = s.Files.FirstOrDefault(x => (string)x["pi_id"] == c["pi_id"] && (string)x["file_id"] == c["file_id"] && (string)x["del_flag"] == "0");
            if (f == null) return Reply.Fail("201", "文件不存在");
            var kept = s.Versions.Where(v => (string)v["file_id"] == c["file_id"]).ToList();
            if (kept.Count == 0) kept.Add(Snapshot(f, ""));
            return Reply.Ok(new JArray(kept.OrderByDescending(v => int.Parse((string)v["version"]))));
        }

        /// <summary>Keeps the version f now has, once.</summary>
        static void Keep(State s, JObject f, string descript)
        {
            if (!s.Versions.Any(v => (string)v["file_id"] == (string)f["file_id"] && (string)v["version"] == (string)f["version"])) s.Versions.Add(Snapshot(f, descript));
        }

        static JObject Snapshot(JObject f, string descript)
        {
            var v = new JObject { ["descript"] = descript };
            foreach (var k in new[] { "file_id", "pi_id", "version", "rev", "path", "size", "hashcode", "modify_user", "modify_time" }) v[k] = f[k];
            return v;
        }
    }
}
