// Stand-in for the service's server: FileRecycledModel calls. A File_info row in the recycle bin has del_flag "1" and its recycled_id
// (FileInfoModel.deleteFile); the rows that were below it have del_flag "1" and bin_of = that recycled_id.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class FileRecycledModel
    {
        /// <summary>datas = the bin rows of pi_id (and proj_id when given), by field (delete_time when none), descending unless sort is "asc".</summary>
        public static JObject getRecycledList(Call c)
        {
            string field = c["field"] == "" ? "delete_time" : c["field"];
            var rows = c.State.Files.Where(f => (string)f["pi_id"] == c["pi_id"] && (c["proj_id"] == "" || (string)f["proj_id"] == c["proj_id"]) && f["recycled_id"] != null);
            System.Func<JObject, string> key = f => f[field] == null ? "" : f[field].Type == JTokenType.Integer ? ((long)f[field]).ToString("D20") : (string)f[field];
            return Reply.Ok(new JArray(c["sort"] == "asc" ? rows.OrderBy(key, System.StringComparer.Ordinal) : rows.OrderByDescending(key, System.StringComparer.Ordinal)));
        }

        /// <summary>Removes for good the bin rows of recycled_ids (a batch) with the rows below them; datas = how many bin rows.</summary>
        public static JObject deleteRecord(Call c) { return Purge(c, "12"); }

        /// <summary>As deleteRecord (the bin emptied batch by batch).</summary>
        public static JObject clearRecycled(Call c) { return Purge(c, "13"); }

        /// <summary>
        /// Puts the bin rows of recycled_ids (a batch) back with the rows below them, into parent_id (the project's root when empty)
        /// when their folder is gone; datas = {recycled_id: those put back, isFaile: how many were not in the bin}.
        /// </summary>
        public static JObject rebackRecord(Call c)
        {
            var s = c.State; var ids = c["recycled_ids"].Split(',');
            var back = s.Files.Where(f => (string)f["pi_id"] == c["pi_id"] && (string)f["del_flag"] == "1" && ids.Contains((string)f["recycled_id"])).ToList();
            var done = back.Select(f => (string)f["recycled_id"]).ToArray();
            foreach (var f in back)
            {
                if ((string)f["parent_id"] != (string)f["proj_id"] && !s.Files.Any(x => (string)x["file_id"] == (string)f["parent_id"] && (string)x["del_flag"] == "0"))
                    f["parent_id"] = c["parent_id"] == "" ? f["proj_id"] : c["parent_id"];
                foreach (var x in s.Files.Where(x => (string)x["bin_of"] == (string)f["recycled_id"])) { x["del_flag"] = "0"; x.Remove("bin_of"); }
                f["del_flag"] = "0"; f.Remove("recycled_id"); f.Remove("delete_user"); f.Remove("delete_time");
            }
            c.Host.Relay.Notify(s.ProjectUsers(c["proj_id"]), "4", "11", new JObject { ["pi_id"] = c["pi_id"], ["proj_id"] = c["proj_id"], ["recycled_ids"] = string.Join(",", done), ["user_id"] = c["user_id"] });
            return Reply.Ok(new JObject { ["recycled_id"] = string.Join(",", done), ["isFaile"] = ids.Length - done.Length });
        }

        static JObject Purge(Call c, string msgType)
        {
            var s = c.State; var ids = c["recycled_ids"].Split(',');
            var gone = s.Files.Where(f => (string)f["pi_id"] == c["pi_id"] && (string)f["del_flag"] == "1" && (ids.Contains((string)f["recycled_id"]) || ids.Contains((string)f["bin_of"]))).ToList();
            s.Files.RemoveAll(gone.Contains);
            s.Locks.RemoveAll(l => gone.Any(f => (string)f["file_id"] == (string)l["file_id"]));
            c.Host.Relay.Notify(s.ProjectUsers(c["proj_id"]), "4", msgType, new JObject { ["pi_id"] = c["pi_id"], ["proj_id"] = c["proj_id"], ["recycled_ids"] = c["recycled_ids"], ["user_id"] = c["opera_user"] });
            return Reply.Ok(gone.Count(f => f["recycled_id"] != null));
        }
    }
}
