// Stand-in for the service's server: FileInfoModel calls of browsing, creating, renaming, copying and moving.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class FileInfoModel
    {
        const int PageSize = 50;

        /// <summary>
        /// datas = the live rows in parent_id of pi_id (folders only for list_obj "0"), folders first, sorted by sortname
        /// (name, size, modify_time, create_time; default name) and sorttype, PageSize a page from pageIndex 0; for a user_id
        /// who is not a manager (ismanager) the rows that user may not see (novisible) are left out.
        /// </summary>
        public static JObject getDirList(Call c)
        {
            var s = c.State; string sort = c["sortname"] == "" ? "name" : c["sortname"];
            var rows = Children(s, c["parent_id"]).Where(f => (string)f["pi_id"] == c["pi_id"] && (c["list_obj"] != "0" || (string)f["type"] == "0"));
            if (c["user_id"] != "" && c["ismanager"] != "true") rows = rows.Where(f => !FilePermsModel.Can(s, f, c["user_id"], "novisible"));
            Func<JObject, IComparable> key = f => sort == "size" ? (IComparable)((long?)f["size"] ?? 0) : sort.EndsWith("_time") ? (IComparable)long.Parse((string)f[sort] ?? "0") : (string)f[sort] ?? "";
            var sorted = c["sorttype"] == "desc" ? rows.OrderBy(f => (string)f["type"]).ThenByDescending(key) : rows.OrderBy(f => (string)f["type"]).ThenBy(key);
            int page; int.TryParse(c["pageIndex"], out page);
            return Reply.Ok(new JArray(sorted.Skip(page * PageSize).Take(PageSize).Select(f => f.DeepClone())));
        }

        /// <summary>datas = the live row file_id of pi_id; 201 when it is gone.</summary>
        public static JObject getDirOrDoc(Call c)
        {
            var f = Live(c.State, c["pi_id"], c["file_id"]);
            return f == null ? Reply.Fail("201", "文件不存在或已被删除") : Reply.Ok(f.DeepClone());
        }

        /// <summary>
        /// datas = the folders from the project's root down to file_id, and file_id itself, [{file_id, name, parent_id, type, del_flag}].
        /// With del_flag "0": 202 when one of them is deleted. 201 when there is no such file.
        /// </summary>
        public static JObject getFileParent(Call c)
        {
            var s = c.State; var chain = new List<JObject>();
            for (var x = s.Files.FirstOrDefault(f => (string)f["pi_id"] == c["pi_id"] && (string)f["file_id"] == c["file_id"]); x != null; x = s.Files.FirstOrDefault(f => (string)f["file_id"] == (string)x["parent_id"]))
                chain.Insert(0, x);
            if (chain.Count == 0) return Reply.Fail("201", "文件不存在");
            if (c["del_flag"] == "0" && chain.Any(f => (string)f["del_flag"] != "0")) return Reply.Fail("202", "文件或路径已被删除");
            return Reply.Ok(new JArray(chain.Select(f => new JObject { ["file_id"] = f["file_id"], ["name"] = f["name"], ["parent_id"] = f["parent_id"], ["type"] = f["type"], ["del_flag"] = f["del_flag"] })));
        }

        /// <summary>The search reads the rows themselves (searchFile), so there is no separate index to mark: 200.</summary>
        public static JObject updateFileDelFlagForES(Call c) { return Reply.Ok(""); }

        /// <summary>200 (code "true", datas = the row) when parent_id holds a live row named name of type (any type when empty); else 201.</summary>
        public static JObject existPath(Call c)
        {
            var f = Children(c.State, c["parent_id"]).FirstOrDefault(x => (string)x["name"] == c["name"] && (c["type"] == "" || (string)x["type"] == c["type"]));
            return f == null ? Reply.Fail("201", "不存在") : Reply.Ok(f.DeepClone());
        }

        /// <summary>The rename's clash check: 200 (code "true") when parent_id holds a live row named name, of any type; else 201.</summary>
        public static JObject reName_existPath(Call c)
        {
            var f = Children(c.State, c["parent_id"]).FirstOrDefault(x => (string)x["name"] == c["name"]);
            return f == null ? Reply.Fail("201", "不存在") : Reply.Ok(f.DeepClone());
        }

        /// <summary>
        /// Renames file_id to name for modify_user; datas = the row, top-level isRootChild; the members are told (mq "4"/"4").
        /// 201 when the file is gone, the name is empty or taken in its folder, the user may not modify it or another user locks it.
        /// </summary>
        public static JObject reName(Call c)
        {
            var s = c.State; var f = Live(s, c["pi_id"], c["file_id"]); string uid = c["modify_user"], name = c["name"].Trim();
            if (f == null) return Reply.Fail("201", "文件不存在或已被删除");
            if (name == "") return Reply.Fail("201", "名称不能为空");
            if (Children(s, (string)f["parent_id"]).Any(x => x != f && (string)x["name"] == name)) return Reply.Fail("201", "“" + name + "”已存在");
            if (!FilePermsModel.Can(s, f, uid, "modify")) return Reply.Fail("201", "您没有重命名“" + f["name"] + "”的权限");
            if (s.Locks.Any(l => (string)l["file_id"] == (string)f["file_id"] && (string)l["user_id"] != uid)) return Reply.Fail("201", "“" + f["name"] + "”已被他人锁定");
            f["name"] = name; f["modify_user"] = uid; f["modify_time"] = s.Millis();
            Tell(c, f, "4", uid);
            var r = Reply.Ok(f.DeepClone()); r["isRootChild"] = ((string)f["parent_id"] == (string)f["proj_id"]).ToString().ToLower();
            return r;
        }

        /// <summary>
        /// Registers a new Office file made from a blank template (uploaded to path, rev, hashcode) in parent_id; a taken name gets the
        /// next free one. datas = the row; the members are told (mq "4"/"1"). 201 when the user may not create files there.
        /// </summary>
        public static JObject createOfficeFile(Call c)
        {
            var s = c.State;
            if (!FilePermsModel.Can(s, Target(s, c["pi_id"], c["proj_id"], c["parent_id"]), c["create_user"], "createdoc")) return Reply.Fail("201", "您没有新建文件的权限");
            var f = Add(s, c["pi_id"], c["proj_id"], c["parent_id"], FreeName(s, c["parent_id"], c["name"]), "1", c["create_user"]);
            long size; long.TryParse(c["size"], out size);
            f["size"] = size; f["doc_type"] = c["doc_type"]; f["path"] = c["path"]; f["rev"] = c["rev"]; f["hashcode"] = c["hashcode"];
            Tell(c, f, "1", c["create_user"]);
            return Reply.Ok(f.DeepClone());
        }

        /// <summary>Top-level selectSize = the bytes of the files in file_id (a comma list, folders with what they hold) of pi_id; 201 when one is gone.</summary>
        public static JObject getSelectedfoldSize(Call c)
        {
            var rows = c["file_id"].Split(',').Select(id => Live(c.State, c["pi_id"], id)).ToList();
            if (rows.Contains(null)) return Reply.Fail("201", "文件不存在或已被删除");
            var r = Reply.Ok(""); r["selectSize"] = rows.SelectMany(f => Tree(c.State, f)).Where(f => (string)f["type"] == "1").Sum(f => (long?)f["size"] ?? 0).ToString();
            return r;
        }

        /// <summary>
        /// Copies fromfile_ids of frompi_id (folders with what they hold) into tofile_id ("root": the project's root) of topi_id/toproj_id
        /// for user_id: new rows with the next free names, the copies of files keeping their stored object (path, rev, hashcode).
        /// datas = the new top rows; toproj's members are told (mq "4"/"5"). 201 when one is gone or holds the target, user_id may
        /// not copy it or may not add to the target.
        /// </summary>
        public static JObject doCopy(Call c)
        {
            var s = c.State; string uid = c["user_id"], to = c["tofile_id"] == "root" || c["tofile_id"] == "" ? c["toproj_id"] : c["tofile_id"];
            var rows = c["fromfile_ids"].Split(',').Select(id => Live(s, c["frompi_id"], id)).ToList();
            if (rows.Contains(null)) return Reply.Fail("201", "文件不存在或已被删除");
            if (!FilePermsModel.Can(s, Target(s, c["topi_id"], c["toproj_id"], to), uid, "uploaddoc")) return Reply.Fail("201", "您没有向目标文件夹添加文件的权限");
            if (rows.Any(f => Tree(s, f).Any(x => (string)x["file_id"] == to))) return Reply.Fail("201", "不能将文件夹复制到自身或其子文件夹下");
            var bad = rows.FirstOrDefault(f => !FilePermsModel.Can(s, f, uid, "copy"));
            if (bad != null) return Reply.Fail("201", "您没有复制“" + bad["name"] + "”的权限");
            var made = rows.Select(f => CopyTree(s, f, c["topi_id"], c["toproj_id"], to, uid)).ToList();
            foreach (var f in made) Tell(c, f, "5", uid);
            return Reply.Ok(new JArray(made.Select(f => f.DeepClone())));
        }

        /// <summary>
        /// Moves file_id (a comma list) of pi_id from fromproj_id into the folder parent_id of toproj_id (the same workspace) for user_id,
        /// with what the folders hold; a taken name gets the next free one. datas = the moved rows; both projects' members are told
        /// (mq "4"/"6"). 201 when one is gone, is the target or holds it, user_id may not move it or add to the target, or another user locks it.
        /// </summary>
        public static JObject moveFile(Call c)
        {
            var s = c.State; string uid = c["user_id"], to = c["parent_id"];
            var rows = c["file_id"].Split(',').Select(id => Live(s, c["pi_id"], id)).ToList();
            if (rows.Contains(null)) return Reply.Fail("201", "文件不存在或已被删除");
            if (!FilePermsModel.Can(s, Target(s, c["pi_id"], c["toproj_id"], to), uid, "uploaddoc")) return Reply.Fail("201", "您没有向目标文件夹添加文件的权限");
            foreach (var f in rows)
            {
                var tree = Tree(s, f).ToList();
                if (tree.Any(x => (string)x["file_id"] == to)) return Reply.Fail("201", "不能将“" + f["name"] + "”移动到自身或其子文件夹下");
                if (!FilePermsModel.Can(s, f, uid, "remove")) return Reply.Fail("201", "您没有移动“" + f["name"] + "”的权限");
                if (tree.Any(x => s.Locks.Any(l => (string)l["file_id"] == (string)x["file_id"] && (string)l["user_id"] != uid))) return Reply.Fail("201", "“" + f["name"] + "”已被他人锁定，不能移动");
            }
            foreach (var f in rows.Where(f => (string)f["parent_id"] != to))
            {
                foreach (var x in Tree(s, f).ToList()) { x["proj_id"] = c["toproj_id"]; foreach (var l in s.Locks.Where(l => (string)l["file_id"] == (string)x["file_id"])) l["proj_id"] = c["toproj_id"]; }
                f["name"] = FreeName(s, to, (string)f["name"]); f["parent_id"] = to; f["modify_user"] = uid; f["modify_time"] = s.Millis();
                var m = (JObject)f.DeepClone(); m["user_id"] = uid; m["fromproj_id"] = c["fromproj_id"];
                c.Host.Relay.Notify(s.ProjectUsers(c["fromproj_id"]).Union(s.ProjectUsers(c["toproj_id"])), "4", "6", m);
            }
            return Reply.Ok(new JArray(rows.Select(f => f.DeepClone())));
        }

        static JObject Live(State s, string pi, string id) { return s.Files.FirstOrDefault(f => (string)f["pi_id"] == pi && (string)f["file_id"] == id && (string)f["del_flag"] == "0"); }

        /// <summary>The folder id of proj (its root when id is the project's id), as a row the rights are worked out on.</summary>
        static JObject Target(State s, string pi, string proj, string id)
        {
            return Live(s, pi, id) ?? new JObject { ["file_id"] = id, ["pi_id"] = pi, ["proj_id"] = proj, ["parent_id"] = "" };
        }

        static JObject CopyTree(State s, JObject f, string pi, string proj, string parent, string uid)
        {
            var n = Add(s, pi, proj, parent, FreeName(s, parent, (string)f["name"]), (string)f["type"], uid);
            foreach (var k in new[] { "size", "doc_type", "path", "rev", "hashcode" }) n[k] = f[k] ?? n[k];
            foreach (var x in Children(s, (string)f["file_id"]).ToList()) CopyTree(s, x, pi, proj, (string)n["file_id"], uid);
            return n;
        }

        static void Tell(Call c, JObject f, string type, string uid)
        {
            var m = (JObject)f.DeepClone(); m["user_id"] = uid;
            c.Host.Relay.Notify(c.State.ProjectUsers((string)f["proj_id"]), "4", type, m);
        }
    }
}
