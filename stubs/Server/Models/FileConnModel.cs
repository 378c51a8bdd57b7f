// Stand-in for the service's server: FileConnModel calls (links of uploaded files to a file, State.Conns).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class FileConnModel
    {
        /// <summary>Links the uploaded file (path, name, size, version = its rev in the object store) to file_id; datas = the link. 201 when file_id is gone.</summary>
        public static JObject addFileConn(Call c)
        {
            var s = c.State;
            if (!s.Files.Any(f => (string)f["pi_id"] == c["pi_id"] && (string)f["file_id"] == c["file_id"] && (string)f["del_flag"] == "0")) return Reply.Fail("201", "文件不存在");
            var k = new JObject { ["conn_id"] = s.NewId(), ["create_time"] = s.Millis() };
            foreach (var n in new[] { "pi_id", "proj_id", "file_id", "name", "path", "size", "version", "user_id" }) k[n] = c[n];
            s.Conns.Add(k);
            c.Host.Relay.Notify(s.ProjectUsers(c["proj_id"]), "4", "9", k);
            return Reply.Ok(k);
        }

        /// <summary>datas = the links of file_id (a comma list) in pi_id.</summary>
        public static JObject getFileConnList(Call c) { return Reply.Ok(new JArray(c.State.Conns.Where(k => (string)k["pi_id"] == c["pi_id"] && c["file_id"].Split(',').Contains((string)k["file_id"])))); }

        /// <summary>Removes the link conn_id; 201 when there is none.</summary>
        public static JObject delFileConn(Call c)
        {
            var k = c.State.Conns.FirstOrDefault(x => (string)x["pi_id"] == c["pi_id"] && (string)x["conn_id"] == c["conn_id"]);
            if (k == null) return Reply.Fail("201", "关联文件不存在");
            c.State.Conns.Remove(k);
            c.Host.Relay.Notify(c.State.ProjectUsers((string)k["proj_id"]), "4", "10", new JObject { ["pi_id"] = k["pi_id"], ["proj_id"] = k["proj_id"], ["file_id"] = k["file_id"], ["conn_id"] = k["conn_id"], ["user_id"] = c["user_id"] });
            return Reply.Ok(k);
        }

        /// <summary>datas = the links in pi_id and proj_id.</summary>
        public static JObject getConnListByProjId(Call c) { return Reply.Ok(new JArray(c.State.Conns.Where(k => (string)k["pi_id"] == c["pi_id"] && (string)k["proj_id"] == c["proj_id"]))); }
    }
}
