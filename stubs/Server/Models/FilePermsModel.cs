// Stand-in for the service's server: FilePermsModel calls (State.FilePerms: File_perms rows {pi_id, proj_id, file_id, perms_id, user_id,
// perms_type = JSON text of the flags}) and the rights they give, worked out as the client's FilePermsManage.getFilePerms does.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class FilePermsModel
    {
        static readonly string[] Names = { "createdoc", "uploaddoc", "download", "copy", "remove", "delete", "furl", "rollback", "modify", "preview", "novisible" };

        /// <summary>datas = the permission rows set on file_id.</summary>
        public static JObject getPermissionList(Call c) { return Reply.Ok(new JArray(c.State.FilePerms.Where(p => (string)p["pi_id"] == c["pi_id"] && (string)p["file_id"] == c["file_id"]))); }

        /// <summary>
        /// Sets the flags perms_type of user_id on file_id (the row perms_id, else the member's row there, else a new one) when operate_userid
        /// manages the workspace or the project; datas = the row, which the member is sent (mq_module "3", perm_msg_type "6"). Else 201.
        /// </summary>
        public static JObject updatePermission(Call c)
        {
            var s = c.State;
            if (!Manages(s, c["pi_id"], c["proj_id"], c["operate_userid"])) return Reply.Fail("201", "您没有设置文件权限的权限");
            var row = s.FilePerms.FirstOrDefault(p => c["perms_id"] != "" && (string)p["perms_id"] == c["perms_id"])
                ?? s.FilePerms.FirstOrDefault(p => (string)p["file_id"] == c["file_id"] && (string)p["user_id"] == c["user_id"]);
            if (row == null) s.FilePerms.Add(row = new JObject { ["pi_id"] = c["pi_id"], ["proj_id"] = c["proj_id"], ["file_id"] = c["file_id"], ["perms_id"] = s.NewId(), ["user_id"] = c["user_id"] });
            row["perms_type"] = JObject.Parse(c["perms_type"]).ToString(Newtonsoft.Json.Formatting.None);
            c.Host.Relay.Notify(new[] { (string)row["user_id"] }, "3", "6", row);
            return Reply.Ok(row);
        }

        /// <summary>datas = the ids of the live files in file_id that user_id may not see (flag novisible).</summary>
        public static JObject getCurrentDirMyNoVisible(Call c)
        {
            var s = c.State;
            return Reply.Ok(new JArray(s.Files.Where(f => (string)f["pi_id"] == c["pi_id"] && (string)f["parent_id"] == c["file_id"] && (string)f["del_flag"] == "0" && Can(s, f, c["user_id"], "novisible")).Select(f => f["file_id"])));
        }

        /// <summary>Whether flag is "true" for user_id on f.</summary>
        internal static bool Can(State s, JObject f, string uid, string flag) { return (string)Flags(s, f, uid)[flag] == "true"; }

        /// <summary>All flags (but novisible) for the workspace's or project's manager; else the row nearest f (f, then its folders); else by project role: all for prfomanage, preview for prfoview, none.</summary>
        static JObject Flags(State s, JObject f, string uid)
        {
            string pi = (string)f["pi_id"], proj = (string)f["proj_id"];
            if (Manages(s, pi, proj, uid)) return Set(n => n != "novisible");
            for (var x = f; x != null; x = s.Files.FirstOrDefault(y => (string)y["file_id"] == (string)x["parent_id"]))
            {
                var row = s.FilePerms.FirstOrDefault(p => (string)p["file_id"] == (string)x["file_id"] && (string)p["user_id"] == uid);
                if (row != null) return JObject.Parse((string)row["perms_type"]);
            }
            var m = s.ProjectMember(proj, uid); var r = m == null ? null : s.Role(m.role_id); string pt = r == null ? "" : r.perm_type;
            return pt.Contains("'prfomanage':'true'") ? Set(n => n != "novisible") : Set(n => n == "preview" && pt.Contains("'prfoview':'true'"));
        }

        static JObject Set(System.Func<string, bool> on) { return new JObject(Names.Select(n => new JProperty(n, on(n) ? "true" : "false"))); }

        internal static bool Manages(State s, string pi, string proj, string uid) { return s.Workspaces.Any(w => w.pi_id == pi && w.user_id == uid) || s.Projects.Any(p => p.proj_id == proj && p.user_id == uid); }
    }
}
