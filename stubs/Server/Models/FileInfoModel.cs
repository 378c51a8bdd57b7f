// Stand-in for the service's server: FileInfoModel calls (files and folders as File_info rows in State.Files).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static class FileInfoModel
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
    }
}
