// Stand-in for the service's server: FileInfoModel calls (files and folders as File_info rows in State.Files).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class FileInfoModel
    {
        /// <summary>Files of parent_id whose names are in namestr: 200 with datas = [File_info + newName (the next free name)] and lock_files = [], else 201.</summary>
        public static JObject checkFilesNameRepeat(Call c)
        {
            var names = c["namestr"].Split(',');
            var same = Children(c.State, c["parent_id"]).Where(f => (string)f["type"] == "1" && names.Contains((string)f["name"]))
                .Select(f => { var o = (JObject)f.DeepClone(); o["newName"] = FreeName(c.State, c["parent_id"], (string)f["name"]); return o; }).ToList();
            if (same.Count == 0) return Reply.Fail("201", "");
            var r = Reply.Ok(new JArray(same));
            r["lock_files"] = new JArray();
            return r;
        }

        /// <summary>A folder named name under parent_id; datas = its File_info. An existing one is 201, or with skipexist="true" is answered as made.</summary>
        public static JObject createDir(Call c)
        {
            var s = c.State;
            var old = Children(s, c["parent_id"]).FirstOrDefault(f => (string)f["type"] == "0" && (string)f["name"] == c["name"]);
            if (old != null && c["skipexist"] != "true") return Reply.Fail("201", "文件夹已存在");
            return Reply.Ok(old ?? Add(s, c["pi_id"], c["proj_id"], c["parent_id"], c["name"], "0", c["create_user"]));
        }

        /// <summary>lesspath = "/a#@#b@#@c#@@#/a/b#@#d#@@#…" (a parent path below parent_id, "#@#", its leaves joined by "@#@"): makes every missing folder.</summary>
        public static JObject createLessDir(Call c)
        {
            foreach (var entry in c["lesspath"].Split(new[] { "#@@#" }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                var pl = entry.Split(new[] { "#@#" }, System.StringSplitOptions.None);
                foreach (var leaf in pl[1].Split(new[] { "@#@" }, System.StringSplitOptions.RemoveEmptyEntries))
                    Folder(c.State, c["pi_id"], c["proj_id"], c["parent_id"], pl[0] + "/" + leaf, c["create_user"]);
            }
            return Reply.Ok("");
        }

        /// <summary>Registers an uploaded file (path, rev, hashcode from the object store) in the folder parentpath below parent_id, made if missing; a taken name gets the next free one. datas = the File_info.</summary>
        public static JObject createFile(Call c)
        {
            var s = c.State;
            string parent = Folder(s, c["pi_id"], c["proj_id"], c["parent_id"], c["parentpath"], c["create_user"]);
            var f = Add(s, c["pi_id"], c["proj_id"], parent, FreeName(s, parent, c["name"]), "1", c["create_user"]);
            long size; long.TryParse(c["size"], out size);
            f["size"] = size; f["doc_type"] = c["doc_type"]; f["path"] = c["path"]; f["rev"] = c["rev"]; f["hashcode"] = c["hashcode"];
            return Reply.Ok(f);
        }

        /// <summary>datas = the File_info rows of file_ids (comma list) in pi_id.</summary>
        public static JObject getFilesById(Call c)
        {
            var ids = c["file_ids"].Split(',');
            return Reply.Ok(new JArray(c.State.Files.Where(f => (string)f["pi_id"] == c["pi_id"] && ids.Contains((string)f["file_id"]) && (string)f["del_flag"] == "0")));
        }

        static System.Collections.Generic.IEnumerable<JObject> Children(State s, string parent)
        {
            return s.Files.Where(f => (string)f["parent_id"] == parent && (string)f["del_flag"] == "0");
        }

        static string FreeName(State s, string parent, string name)
        {
            string ext = System.IO.Path.GetExtension(name), bare = name.Substring(0, name.Length - ext.Length), n = name;
            for (int i = 1; Children(s, parent).Any(f => (string)f["name"] == n); i++) n = bare + "(" + i + ")" + ext;
            return n;
        }

        /// <summary>The id of the folder at path ("/a/b") below parent, made where missing.</summary>
        static string Folder(State s, string pi, string proj, string parent, string path, string user)
        {
            foreach (var name in path.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                var f = Children(s, parent).FirstOrDefault(x => (string)x["type"] == "0" && (string)x["name"] == name) ?? Add(s, pi, proj, parent, name, "0", user);
                parent = (string)f["file_id"];
            }
            return parent;
        }

        static JObject Add(State s, string pi, string proj, string parent, string name, string type, string user)
        {
            string now = s.Millis();
            var f = new JObject
            {
                ["file_id"] = s.NewId(), ["pi_id"] = pi, ["proj_id"] = proj, ["parent_id"] = parent, ["name"] = name, ["size"] = 0L, ["type"] = type,
                ["doc_type"] = "", ["path"] = "", ["version"] = "1", ["rev"] = "", ["create_time"] = now, ["create_user"] = user,
                ["modify_time"] = now, ["modify_user"] = user, ["del_flag"] = "0", ["remark1"] = "", ["remark2"] = "", ["hashcode"] = "",
            };
            s.Files.Add(f);
            return f;
        }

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

        // Delete to the recycle bin, properties.
        /// <summary>
        /// Moves file_ids (with what lies below them) to the recycle bin: each gets del_flag "1", a recycled_id, delete_user and
        /// delete_time, the rows below del_flag "1" and bin_of = that recycled_id. 201 (nothing deleted) when one is gone, may not
        /// be deleted by user_id (FilePermsModel.Can) or holds a lock of another user.
        /// </summary>
        public static JObject deleteFile(Call c)
        {
            var s = c.State; string uid = c["user_id"];
            var rows = c["file_ids"].Split(',').Select(id => s.Files.FirstOrDefault(f => (string)f["pi_id"] == c["pi_id"] && (string)f["file_id"] == id && (string)f["del_flag"] == "0")).ToList();
            if (rows.Contains(null)) return Reply.Fail("201", "文件不存在或已被删除");
            foreach (var f in rows)
            {
                if (!FilePermsModel.Can(s, f, uid, "delete")) return Reply.Fail("201", "您没有删除“" + f["name"] + "”的权限");
                if (Tree(s, f).Any(x => s.Locks.Any(l => (string)l["file_id"] == (string)x["file_id"] && (string)l["user_id"] != uid))) return Reply.Fail("201", "“" + f["name"] + "”已被他人锁定，不能删除");
            }
            foreach (var f in rows)
            {
                string rid = s.NewId();
                foreach (var x in Tree(s, f).ToList()) { x["del_flag"] = "1"; if (x != f) x["bin_of"] = rid; }
                f["recycled_id"] = rid; f["delete_user"] = uid; f["delete_time"] = s.Millis();
            }
            c.Host.Relay.Notify(s.ProjectUsers(c["proj_id"]), "4", "2", new JObject { ["pi_id"] = c["pi_id"], ["proj_id"] = c["proj_id"], ["parent_id"] = c["parent_id"], ["file_ids"] = c["file_ids"], ["user_id"] = uid });
            return Reply.Ok(c["file_ids"]);
        }

        /// <summary>
        /// datas = the File_info of file_id (in the bin too) with lock_user/lock_time, link_user/link_time and, for a folder, size and
        /// count of the files below it; top-level isexist = not deleted. 201 when there is no such file.
        /// </summary>
        public static JObject getFileAttr(Call c)
        {
            var s = c.State;
            var f = s.Files.FirstOrDefault(x => (string)x["pi_id"] == c["pi_id"] && (string)x["file_id"] == c["file_id"]);
            if (f == null) return Reply.Fail("201", "文件不存在");
            var d = (JObject)f.DeepClone();
            var l = s.Locks.FirstOrDefault(x => (string)x["file_id"] == c["file_id"]);
            var u = s.FileUrls.FirstOrDefault(x => (string)x["file_id"] == c["file_id"]);
            d["lock_user"] = l == null ? "" : l["user_id"]; d["lock_time"] = l == null ? "" : l["lock_time"];
            d["link_user"] = u == null ? "" : u["user_id"]; d["link_time"] = u == null ? "" : u["link_time"];
            if ((string)f["type"] == "0")
            {
                var files = Tree(s, f).Where(x => (string)x["type"] == "1").ToList();
                d["size"] = files.Sum(x => (long)x["size"]); d["count"] = files.Count;
            }
            var r = Reply.Ok(d);
            r["isexist"] = (string)f["del_flag"] == "0";
            return r;
        }

        /// <summary>f and the live rows below it.</summary>
        internal static System.Collections.Generic.IEnumerable<JObject> Tree(State s, JObject f)
        {
            yield return f;
            foreach (var x in Children(s, (string)f["file_id"]).ToList()) foreach (var y in Tree(s, x)) yield return y;
        }
    }
}
