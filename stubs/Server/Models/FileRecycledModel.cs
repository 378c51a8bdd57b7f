// Stand-in for the service's server: FileRecycledModel calls. A File_info row in the recycle bin has del_flag "1" and its recycled_id.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static class FileRecycledModel
    {
        /// <summary>Removes for good the bin rows of recycled_ids (a batch); datas = how many.</summary>
        public static JObject deleteRecord(Call c)
        {
            var ids = c["recycled_ids"].Split(',');
            return Reply.Ok(c.State.Files.RemoveAll(f => (string)f["pi_id"] == c["pi_id"] && (string)f["del_flag"] == "1" && ids.Contains((string)f["recycled_id"])));
        }

        /// <summary>Puts the bin rows of recycled_ids (a batch) back; datas = {recycled_id: those put back, isFaile: how many were not in the bin}.</summary>
        public static JObject rebackRecord(Call c)
        {
            var ids = c["recycled_ids"].Split(',');
            var back = c.State.Files.Where(f => (string)f["pi_id"] == c["pi_id"] && (string)f["del_flag"] == "1" && ids.Contains((string)f["recycled_id"])).ToList();
            var done = back.Select(f => (string)f["recycled_id"]).ToArray();
            foreach (var f in back) { f["del_flag"] = "0"; f.Remove("recycled_id"); }
            return Reply.Ok(new JObject { ["recycled_id"] = string.Join(",", done), ["isFaile"] = ids.Length - done.Length });
        }
    }
}
