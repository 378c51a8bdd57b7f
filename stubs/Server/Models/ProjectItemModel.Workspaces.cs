// Stand-in for the service's server: ProjectItemModel calls of the workspace jobs (info, edit, pin, leave, members, space).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class ProjectItemModel
    {
        static Workspace Ws(State s, string pi) { return s.Workspaces.FirstOrDefault(w => w.pi_id == pi); }

        /// <summary>The workspace's creator or a member holding its manager role (…_ProjectItemRoleId).</summary>
        internal static bool IsWsManager(State s, Workspace w, string uid)
        {
            var m = s.WorkspaceMember(w.pi_id, uid);
            return w.user_id == uid || (m != null && (m.role_id ?? "").EndsWith("_ProjectItemRoleId"));
        }

        /// <summary>datas = the workspace (as user_id sees it when a member), its fields also at top level; 301 when unknown.</summary>
        public static JObject getProjItem(Call c)
        {
            var s = c.State; var w = Ws(s, c["pi_id"]);
            if (w == null) return Reply.Fail("301", "项目组不存在");
            var d = s.WorkspaceMember(w.pi_id, c["user_id"]) != null ? s.ItemJson(w, c["user_id"]) : JObject.FromObject(w);
            var r = Reply.Ok(d); r.Merge(d);
            return r;
        }

        /// <summary>datas = user_id's workspace role (Role_info); 201 when not a member.</summary>
        public static JObject getPermsFromPItemByUser(Call c)
        {
            var s = c.State; var m = s.WorkspaceMember(c["pi_id"], c["user_id"]); var r = m == null ? null : s.Role(m.role_id);
            return r == null ? Reply.Fail("201", "不是项目组成员") : Reply.Ok(JObject.FromObject(r));
        }

        /// <summary>datas {creatorId, adminsId [{user_id}]}.</summary>
        public static JObject getAdminOrCreatorPi(Call c)
        {
            var s = c.State; var w = Ws(s, c["pi_id"]);
            if (w == null) return Reply.Fail("301", "项目组不存在");
            var admins = s.WorkspaceMembers.Where(m => m.pi_id == w.pi_id && m.status == "1" && IsWsManager(s, w, m.user_id));
            return Reply.Ok(new JObject { ["creatorId"] = w.user_id, ["adminsId"] = new JArray(admins.Select(m => new JObject { ["user_id"] = m.user_id })) });
        }

        /// <summary>
        /// Name, info and logo change only by a manager (the other members are told, mq "5"/"1"); any member may set the own
        /// remark name (update_remark "true"). 301 for an empty name, a non-member or a refused change.
        /// </summary>
        public static JObject updateProjItem(Call c)
        {
            var s = c.State; var w = Ws(s, c["pi_id"]); string uid = c["user_id"];
            var m = w == null ? null : s.WorkspaceMember(w.pi_id, uid);
            if (m == null) return Reply.Fail("301", "不是项目组成员");
            if (c["pi_name"].Trim() == "") return Reply.Fail("301", "项目组名称不能为空");
            bool change = c["pi_name"] != w.pi_name || c["pi_info"] != w.pi_info || c["logo"] != w.logo;
            if (change && !IsWsManager(s, w, uid)) return Reply.Fail("301", "无权限修改项目组信息");
            if (c["update_remark"] == "true") m.remark_name = c["remark_name"];
            if (change)
            {
                w.pi_name = c["pi_name"]; w.pi_info = c["pi_info"]; w.logo = c["logo"];
                c.Host.Relay.Notify(s.WorkspaceMembers.Where(x => x.pi_id == w.pi_id && x.status == "1" && x.user_id != uid).Select(x => x.user_id), "5", "1",
                    new JObject { ["user_id"] = uid, ["pi_id"] = w.pi_id, ["pi_name"] = w.pi_name, ["pi_info"] = w.pi_info, ["logo"] = w.logo });
            }
            return Reply.Ok(s.ItemJson(w, uid));
        }

        /// <summary>Pins the workspace for user_id (topdatetime now) and tells that user (mq "5"/"17").</summary>
        public static JObject setTopProjItemByUser(Call c)
        {
            var m = c.State.WorkspaceMember(c["pi_id"], c["user_id"]);
            if (m == null) return Reply.Fail("301", "不是项目组成员");
            m.topdatetime = c.State.Stamp();
            c.Host.Relay.Notify(new[] { m.user_id }, "5", "17", new JObject { ["user_id"] = m.user_id, ["pi_id"] = m.pi_id, ["topdatetime"] = m.topdatetime });
            return Reply.Ok("");
        }

        /// <summary>Unpins it (mq "5"/"18", the ids inside datas).</summary>
        public static JObject delTopProjItem(Call c)
        {
            var m = c.State.WorkspaceMember(c["pi_id"], c["user_id"]);
            if (m == null) return Reply.Fail("301", "不是项目组成员");
            m.topdatetime = "";
            c.Host.Relay.Notify(new[] { m.user_id }, "5", "18", new JObject { ["datas"] = new JObject { ["user_id"] = m.user_id, ["pi_id"] = m.pi_id } });
            return Reply.Ok("");
        }

        /// <summary>200 when password is user_id's, 201 otherwise.</summary>
        public static JObject verifyPassword(Call c)
        {
            var u = c.State.User(c["user_id"]);
            return u != null && u.password == c["password"] ? Reply.Ok("") : Reply.Fail("201", "密码错误");
        }

        /// <summary>
        /// Takes accept_id (else user_id) out of the workspace and all its projects: by itself (send_id = accept_id), never the
        /// creator nor an owner of a project there; or by a manager. The projects' other members are told (mq "5"/"5").
        /// </summary>
        public static JObject delMemberFromPiPr(Call c)
        {
            var s = c.State; var w = Ws(s, c["pi_id"]); string who = c["accept_id"] != "" ? c["accept_id"] : c["user_id"], by = c["send_id"];
            var m = w == null ? null : s.WorkspaceMember(w.pi_id, who);
            if (m == null) return Reply.Fail("301", "不是项目组成员");
            if (who == w.user_id) return Reply.Fail("301", "项目组创建人不能退出项目组");
            if (who != by && !IsWsManager(s, w, by)) return Reply.Fail("301", "无权限移除项目组成员");
            if (s.Projects.Any(p => p.pi_id == w.pi_id && p.user_id == who)) return Reply.Fail("301", "必须移交所有项目才能退出项目组");
            m.status = "2";
            foreach (var pm in s.ProjectMembers.Where(x => x.pi_id == w.pi_id && x.user_id == who && x.status == "1").ToList())
            {
                pm.status = "2";
                c.Host.Relay.Notify(s.ProjectUsers(pm.proj_id), "5", "5", JObject.FromObject(pm));
            }
            return Reply.Ok("");
        }

        /// <summary>datas = per workspace user_id is in: {pi_id, pi_name, MemberList [its members (User_info)]}.</summary>
        public static JObject getJoinItemAndMemberList(Call c)
        {
            var s = c.State; string uid = c["user_id"];
            if (s.User(uid) == null) return Reply.Fail("201", "用户不存在");
            return Reply.Ok(new JArray(s.WorkspacesOf(uid).Select(w => new JObject
            {
                ["pi_id"] = w.pi_id, ["pi_name"] = w.pi_name,
                ["MemberList"] = new JArray(s.WorkspaceMembers.Where(m => m.pi_id == w.pi_id && m.status == "1").Select(m => s.User(m.user_id)).Where(u => u != null).Select(u => u.Json())),
            })));
        }

        /// <summary>
        /// The workspace's member list the page hands to CS_Main_ProjectItemMember("getmember"): datas [MemberInfo], user_id = the
        /// creator, perms = user_id's role perms, rolesDatas = the workspace roles, userCount.
        /// </summary>
        public static JObject getPIMemberList(Call c)
        {
            var s = c.State; var w = Ws(s, c["pi_id"]); var me = w == null ? null : s.WorkspaceMember(w.pi_id, c["user_id"]);
            if (me == null) return Reply.Fail("301", "不是项目组成员");
            var ms = s.WorkspaceMembers.Where(m => m.pi_id == w.pi_id && m.status == "1").ToList();
            var r = Reply.Ok(new JArray(ms.Select(m =>
            {
                var u = s.User(m.user_id).Json(); var role = s.Role(m.role_id);
                u["role_id"] = m.role_id; u["role_name"] = role == null ? "" : role.role_name; u["status"] = "已加入";
                return u;
            })));
            var myRole = s.Role(me.role_id);
            r["user_id"] = w.user_id; r["perms"] = myRole == null ? "" : myRole.perm_type; r["userCount"] = ms.Count.ToString();
            r["rolesDatas"] = new JArray(s.Roles.Where(x => x.pi_id == w.pi_id && x.type == "1").Select(JObject.FromObject));
            return r;
        }

        /// <summary>fileSum = bytes of the workspace's files not deleted; isFull against its space (UserPayModel.queryProjItemProd).</summary>
        public static JObject getSizeAndCount(Call c)
        {
            var s = c.State; var w = Ws(s, c["pi_id"]);
            if (w == null) return Reply.Fail("301", "项目组不存在");
            long sum = s.Files.Where(f => (string)f["pi_id"] == w.pi_id && (string)f["type"] == "1" && (string)f["del_flag"] == "0").Sum(f => (long?)f["size"] ?? 0);
            var r = Reply.Ok(""); r["fileSum"] = sum.ToString(); r["isFull"] = (sum > long.Parse(w.user_space) << 30).ToString().ToLower();
            r["userCount"] = s.WorkspaceMembers.Count(m => m.pi_id == w.pi_id && m.status == "1").ToString();
            return r;
        }

        /// <summary>Sets the workspace's use_flag ("9" = over its space).</summary>
        public static JObject changeProdItemUseflag(Call c)
        {
            var w = Ws(c.State, c["pi_id"]);
            if (w == null) return Reply.Fail("301", "项目组不存在");
            w.use_flag = c["use_flag"];
            return Reply.Ok("");
        }
    }
}
