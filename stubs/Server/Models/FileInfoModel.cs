// Stand-in for the service's server: FileInfoModel calls (State.Files rows in the client's File_info shape).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static class FileInfoModel
    {
        /// <summary>
        /// The search (searchDirList's page-chosen method, or searchFile): folders and files, not deleted, whose name holds name, of proj_ids
        /// (else proj_id, else every project of pi_id) that user_id is a member of, under parent_id when given; 50 a page from pageIndex 0;
        /// 201 for an empty name.
        /// </summary>
        public static JObject searchFile(Call c)
        {
            var s = c.State; string name = c["name"].Trim(), pid = c["parent_id"];
            if (name == "") return Reply.Fail("201", "请输入搜索内容");
            var projs = (c["proj_ids"] != "" ? c["proj_ids"] : c["proj_id"]).Split(',').Where(p => p != "").ToList();
            if (projs.Count == 0) projs = s.Projects.Where(p => p.pi_id == c["pi_id"]).Select(p => p.proj_id).ToList();
            Func<JObject, string, string> f = (o, k) => (string)o[k] ?? "";
            Func<JObject, bool> under = o => { for (var x = o; x != null; x = s.Files.FirstOrDefault(y => f(y, "file_id") == f(x, "parent_id"))) if (f(x, "parent_id") == pid) return true; return false; };
            int page; int.TryParse(c["pageIndex"], out page);
            var hits = s.Files.Where(o => f(o, "del_flag") == "0" && projs.Contains(f(o, "proj_id")) && s.ProjectMember(f(o, "proj_id"), c["user_id"]) != null
                && f(o, "name").IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0 && (pid == "" || under(o)));
            return Reply.Ok(new JArray(hits.OrderBy(o => f(o, "type")).ThenBy(o => f(o, "name")).Skip(page * 50).Take(50).Select(o => o.DeepClone())));
        }
    }
}
