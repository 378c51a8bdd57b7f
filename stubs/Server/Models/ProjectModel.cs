// Stand-in for the service's server: ProjectModel calls of the project jobs (create, info, edit, delete, quit, hand over).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class ProjectModel
    {
        static Project ProjectOf(State s, string pi, string proj) { return s.Projects.FirstOrDefault(p => p.proj_id == proj && (pi == "" || p.pi_id == pi)); }

        /// <summary>The project's owner or a manager of its workspace.</summary>
        static bool OwnsOrManages(State s, Project p, string uid)
        {
            var w = s.Workspaces.FirstOrDefault(x => x.pi_id == p.pi_id);
            return p.user_id == uid || (w != null && ProjectItemModel.IsWsManager(s, w, uid));
        }

        static void TellMembers(Call c, Project p, string except, string type, JObject fields)
        {
            c.Host.Relay.Notify(c.State.ProjectUsers(p.proj_id).Where(u => u != except), "5", type, fields);
        }

        /// <summary>
        /// A project (project_type "2") in pi_id, owned by user_id, who must manage the workspace or hold 'piaddpr' there; 301 for an
        /// empty name or a refusal. Top-level proj_id.
        /// </summary>
        public static JObject createProject(Call c)
        {
            var s = c.State; string uid = c["user_id"];
            var w = s.Workspaces.FirstOrDefault(x => x.pi_id == c["pi_id"]); var m = w == null ? null : s.WorkspaceMember(w.pi_id, uid);
            if (m == null) return Reply.Fail("301", "不是项目组成员");
            var role = s.Role(m.role_id);
            if (!ProjectItemModel.IsWsManager(s, w, uid) && (role == null || !role.perm_type.Contains("'piaddpr':'true'"))) return Reply.Fail("301", "无权限创建项目");
            if (c["proj_name"].Trim() == "") return Reply.Fail("301", "项目名称不能为空");
            var p = s.CreateProject(w.pi_id, uid, c["proj_name"].Trim(), c["proj_info"], "2");
            p.logo = c["logo"]; p.proj_temp_type = c["proj_temp_type"];
            var r = Reply.Ok(JObject.FromObject(p)); r["proj_id"] = p.proj_id;
            return r;
        }

        /// <summary>datas = the project; top-level projMemberList = its members; 301 when unknown.</summary>
        public static JObject getProjectInfoByPjId(Call c)
        {
            var s = c.State; var p = ProjectOf(s, c["pi_id"], c["proj_id"]);
            if (p == null) return Reply.Fail("301", "项目不存在或已被删除");
            var r = Reply.Ok(JObject.FromObject(p)); r["projMemberList"] = JArray.FromObject(s.ProjectMembers.Where(m => m.proj_id == p.proj_id && m.status == "1"));
            return r;
        }

        /// <summary>datas = the project with user_id's role (role_id, role_name, perm_type).</summary>
        public static JObject getProjectInfoWithPerm(Call c)
        {
            var s = c.State; var p = ProjectOf(s, c["pi_id"], c["proj_id"]);
            if (p == null) return Reply.Fail("301", "项目不存在或已被删除");
            var d = JObject.FromObject(p); var pm = s.ProjectMember(p.proj_id, c["user_id"]); var r = pm == null ? null : s.Role(pm.role_id);
            d["role_id"] = r == null ? "" : r.role_id; d["role_name"] = r == null ? "" : r.role_name; d["perm_type"] = r == null ? "" : r.perm_type;
            return Reply.Ok(d);
        }

        /// <summary>datas = user_id's role in the project (Role_info); 201 when not a member.</summary>
        public static JObject getMyProjPermission(Call c)
        {
            var s = c.State; var pm = s.ProjectMember(c["proj_id"], c["user_id"]); var r = pm == null || pm.pi_id != c["pi_id"] ? null : s.Role(pm.role_id);
            return r == null ? Reply.Fail("201", "不是项目成员") : Reply.Ok(JObject.FromObject(r));
        }

        /// <summary>datas = user_id's personal disk (project_type "1"); 201 when none.</summary>
        public static JObject getPersionDisk(Call c)
        {
            var p = c.State.Projects.FirstOrDefault(x => x.project_type == "1" && x.user_id == c["user_id"]);
            return p == null ? Reply.Fail("201", "个人网盘不存在") : Reply.Ok(JObject.FromObject(p));
        }

        /// <summary>The system templates are only read at the start, so none was updated: 201.</summary>
        public static JObject querySysTemplateHasUpdate(Call c) { return Reply.Fail("201", "没有更新"); }

        /// <summary>datas = the projects of the workspace [{user_id, proj_id, proj_name}].</summary>
        public static JObject getAllProjListByPiId(Call c)
        {
            return Reply.Ok(new JArray(c.State.Projects.Where(p => p.pi_id == c["pi_id"]).Select(p => new JObject { ["user_id"] = p.user_id, ["proj_id"] = p.proj_id, ["proj_name"] = p.proj_name })));
        }

        /// <summary>200 when password is user_id's, 201 otherwise.</summary>
        public static JObject verifyPassword(Call c)
        {
            var u = c.State.User(c["user_id"]);
            return u != null && u.password == c["password"] ? Reply.Ok("") : Reply.Fail("201", "密码错误");
        }

        /// <summary>user_id leaves the project; its owner cannot (301). The other members are told (mq "5"/"5").</summary>
        public static JObject exitProject(Call c)
        {
            var s = c.State; var p = ProjectOf(s, c["pi_id"], c["proj_id"]); var pm = p == null ? null : s.ProjectMember(p.proj_id, c["user_id"]);
            if (pm == null) return Reply.Fail("301", "不是项目成员");
            if (p.user_id == pm.user_id) return Reply.Fail("301", "项目负责人不能退出项目，请先移交项目");
            pm.status = "2";
            TellMembers(c, p, pm.user_id, "5", JObject.FromObject(pm));
            return Reply.Ok("");
        }

        /// <summary>Deletes the project (not a personal disk) with its members and roles: only its owner or a workspace manager.</summary>
        public static JObject deleteProject(Call c)
        {
            var s = c.State; var p = ProjectOf(s, c["pi_id"], c["proj_id"]);
            if (p == null) return Reply.Fail("301", "项目不存在或已被删除");
            if (p.project_type == "1" || !OwnsOrManages(s, p, c["user_id"])) return Reply.Fail("301", "无权限删除该项目");
            s.Projects.Remove(p);
            s.ProjectMembers.RemoveAll(m => m.proj_id == p.proj_id);
            s.Roles.RemoveAll(r => r.proj_id == p.proj_id);
            return Reply.Ok("");
        }

        /// <summary>
        /// Name, info, logo and template of the project by its owner, a workspace manager or a member whose role has 'prupdatepr';
        /// the other members are told (mq "5"/"2"). 301 for an empty name or a refusal.
        /// </summary>
        public static JObject updateProject(Call c)
        {
            var s = c.State; var p = ProjectOf(s, c["pi_id"], c["proj_id"]); string uid = c["user_id"];
            var pm = p == null ? null : s.ProjectMember(p.proj_id, uid); var r = pm == null ? null : s.Role(pm.role_id);
            if (pm == null) return Reply.Fail("301", "不是项目成员");
            if (!OwnsOrManages(s, p, uid) && (r == null || !r.perm_type.Contains("'prupdatepr':'true'"))) return Reply.Fail("301", "无权限修改项目信息");
            if (c["proj_name"].Trim() == "") return Reply.Fail("301", "项目名称不能为空");
            p.proj_name = c["proj_name"].Trim(); p.proj_info = c["proj_info"].Trim(); p.proj_temp_type = c["proj_temp_type"];
            if (c["logo"] != "") p.logo = c["logo"];
            TellMembers(c, p, uid, "2", new JObject { ["user_id"] = uid, ["pi_id"] = p.pi_id, ["proj_id"] = p.proj_id, ["proj_name"] = p.proj_name, ["proj_info"] = p.proj_info, ["logo"] = p.logo });
            return Reply.Ok(JObject.FromObject(p));
        }

        /// <summary>With user_id's password: datas = the project's members [{user_id, name, role_id, role_name}]; 201 for a wrong password.</summary>
        public static JObject verifyPswdAndGetPrMberList(Call c)
        {
            var s = c.State; var u = s.User(c["user_id"]);
            if (u == null || u.password != c["password"]) return Reply.Fail("201", "密码错误");
            var p = ProjectOf(s, c["pi_id"], c["proj_id"]);
            if (p == null) return Reply.Fail("301", "项目不存在或已被删除");
            return Reply.Ok(new JArray(s.ProjectMembers.Where(m => m.proj_id == p.proj_id && m.status == "1").Select(m =>
            {
                var r = s.Role(m.role_id);
                return new JObject { ["user_id"] = m.user_id, ["name"] = s.User(m.user_id) == null ? "" : s.User(m.user_id).name, ["role_id"] = m.role_id, ["role_name"] = r == null ? "" : r.role_name };
            })));
        }

        /// <summary>
        /// Hands the project from send_id (its owner or a workspace manager) to user_id, a member: the new owner gets the manager
        /// role, the former owner the member role. 301 otherwise.
        /// </summary>
        public static JObject setProjManager(Call c)
        {
            var s = c.State; var p = ProjectOf(s, c["pi_id"], c["proj_id"]);
            if (p == null) return Reply.Fail("301", "项目不存在或已被删除");
            if (!OwnsOrManages(s, p, c["send_id"])) return Reply.Fail("301", "无权限移交该项目");
            var to = s.ProjectMember(p.proj_id, c["user_id"]); var from = s.ProjectMember(p.proj_id, p.user_id);
            if (to == null) return Reply.Fail("301", "新负责人不是项目成员");
            string memberRole = p.proj_id + "_ProjectMemberRoleId";
            if (s.Role(memberRole) == null) s.Roles.Add(new Role { role_id = memberRole, role_name = "项目成员", perm_type = "'prfoview':'true'", pi_id = p.pi_id, proj_id = p.proj_id, type = "2" });
            if (from != null && from != to) from.role_id = memberRole;
            to.role_id = p.proj_id + "_ProjectManagerRoleId";
            p.user_id = to.user_id;
            return Reply.Ok("");
        }
    }
}
