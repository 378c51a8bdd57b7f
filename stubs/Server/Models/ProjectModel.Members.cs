// Stand-in for the service's server: ProjectModel calls for project members, invitations, join requests and roles.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class ProjectModel
    {
        internal static Project Proj(State s, string pi, string proj) { return s.Projects.FirstOrDefault(p => p.proj_id == proj && (pi == "" || p.pi_id == pi)); }

        /// <summary>The project's owner, the workspace's creator or manager, or a member whose role has prmember.</summary>
        internal static bool CanManage(State s, Project p, string uid)
        {
            var w = s.Workspaces.FirstOrDefault(x => x.pi_id == p.pi_id); var wm = s.WorkspaceMember(p.pi_id, uid); var pm = s.ProjectMember(p.proj_id, uid);
            var r = pm == null ? null : s.Role(pm.role_id);
            return uid == p.user_id || (w != null && w.user_id == uid) || (wm != null && (wm.role_id ?? "").Contains("ProjectItemRoleId"))
                || (r != null && (r.perm_type ?? "").Contains("'prmember':'true'"));
        }

        static Role EnsureRole(State s, string id, string name, string perm, string pi, string proj, string type)
        {
            var r = s.Role(id);
            if (r == null) s.Roles.Add(r = new Role { role_id = id, role_name = name, perm_type = perm, pi_id = pi, proj_id = proj, type = type });
            return r;
        }

        /// <summary>The role an invited or approved member gets.</summary>
        internal static Role MemberRole(State s, Project p) { return EnsureRole(s, p.proj_id + "_ProjectMemberRoleId", "项目成员", "'prfoview':'true'", p.pi_id, p.proj_id, "2"); }

        static IEnumerable<string> SeatHolders(State s, string pi)
        {
            return s.WorkspaceMembers.Where(m => m.pi_id == pi && m.status == "1").Select(m => m.user_id)
                .Union(s.ProjectMembers.Where(m => m.pi_id == pi && (m.status == "0" || m.status == "1")).Select(m => m.user_id));
        }

        /// <summary>Seat limit: a user who holds no seat in the workspace yet needs a free one.</summary>
        internal static bool Full(State s, string pi, string uid) { var h = SeatHolders(s, pi).ToList(); return !h.Contains(uid) && h.Count >= s.FreeSeats; }

        static ProjectMember Row(State s, Project p, string uid) { return s.ProjectMembers.FirstOrDefault(m => m.proj_id == p.proj_id && m.user_id == uid && (m.status == "0" || m.status == "1")); }

        static ProjectMember Invite(State s, Project p, string uid)
        {
            var pm = new ProjectMember { id = s.NextMemberId(), pi_id = p.pi_id, proj_id = p.proj_id, user_id = uid, role_id = MemberRole(s, p).role_id, status = "0", call_time = s.Stamp(), join_time = "" };
            s.ProjectMembers.Add(pm);
            return pm;
        }

        /// <summary>Makes uid a joined member of p and of its workspace; true when the workspace membership is new.</summary>
        static bool Join(State s, Project p, string uid)
        {
            var pm = Row(s, p, uid) ?? Invite(s, p, uid);
            pm.status = "1"; pm.join_time = s.Stamp();
            if (s.WorkspaceMember(p.pi_id, uid) != null) return false;
            var r = EnsureRole(s, p.pi_id + "_PiMemberRoleId", "项目组成员", "'piaddpr':'false'", p.pi_id, "", "1");
            s.WorkspaceMembers.Add(new WorkspaceMember { pi_id = p.pi_id, user_id = uid, role_id = r.role_id });
            return true;
        }

        /// <summary>A system message (type, opera_id = the project) stored for and pushed to one user.</summary>
        static void Sys(Call c, string type, Project p, string from, string to, string content)
        {
            c.Host.Relay.Notify(new[] { to }, "1", null, c.State.AddMessage("3", p.pi_id, p.proj_id, from, to, type, content, new JObject { ["opera_id"] = p.proj_id }));
        }

        /// <summary>A member row pushed as mq_module "5" (other_msg_type 3 invited, 4 joined/changed, 5 removed) to the project's members and uid.</summary>
        static void Push(Call c, Project p, string sub, ProjectMember pm, string actor)
        {
            var to = c.State.ProjectUsers(p.proj_id).Concat(new[] { pm.user_id }).Where(u => u != actor).Distinct();
            c.Host.Relay.Notify(to, "5", sub, JObject.FromObject(pm));
        }

        static string Name(State s, string uid) { var u = s.User(uid); return u == null ? "" : u.name; }

        static JArray Members(State s, Project p) { return new JArray(s.ProjectMembers.Where(m => m.proj_id == p.proj_id && (m.status == "0" || m.status == "1")).Select(m => { var o = JObject.FromObject(m); o["name"] = Name(s, m.user_id); return o; })); }

        /// <summary>datas {roleList, projInfoMap, projMemberList [{user_id, name, role_name, status, sex, role_id}]}.</summary>
        public static JObject getRoleAndPjMbIdAndAllPjMbList(Call c)
        {
            var s = c.State; var p = Proj(s, c["pi_id"], c["proj_id"]);
            if (p == null) return Reply.Fail("301", "项目不存在或已被删除");
            MemberRole(s, p);
            var list = s.ProjectMembers.Where(m => m.proj_id == p.proj_id && (m.status == "0" || m.status == "1")).Select(m =>
            {
                var u = s.User(m.user_id); var r = s.Role(m.role_id);
                return new JObject { ["user_id"] = m.user_id, ["name"] = u == null ? "" : u.name, ["sex"] = u == null ? "" : u.sex, ["role_id"] = m.role_id, ["role_name"] = r == null ? "" : r.role_name, ["status"] = m.status };
            });
            return Reply.Ok(new JObject
            {
                ["roleList"] = JArray.FromObject(s.Roles.Where(r => r.proj_id == p.proj_id && r.type == "2")),
                ["projInfoMap"] = JObject.FromObject(p), ["projMemberList"] = new JArray(list),
            });
        }

        /// <summary>Invites one user (user_id, or the user of email) by send_id: 201 extend prnotexist / existinpr / hasinvite / memberfull.</summary>
        public static JObject projInvMember(Call c)
        {
            var s = c.State; var p = Proj(s, c["pi_id"], c["proj_id"]);
            var u = c["user_id"] != "" ? s.User(c["user_id"]) : s.Users.FirstOrDefault(x => c["email"] != "" && x.email == c["email"]);
            if (p == null) return Extend("prnotexist");
            if (!CanManage(s, p, c["send_id"])) return Reply.Fail("301", "您没有邀请成员的权限");
            if (u == null) return Reply.Fail("301", "用户不存在");
            var pm = Row(s, p, u.user_id);
            if (pm != null) return Extend(pm.status == "1" ? "existinpr" : "hasinvite");
            if (Full(s, p.pi_id, u.user_id)) return Extend("memberfull");
            Push(c, p, "3", Invite(s, p, u.user_id), c["send_id"]);
            Sys(c, "inv_jion", p, c["send_id"], u.user_id, c["content"]);
            return Reply.Ok("");
        }

        static JObject Extend(string why) { var r = Reply.Fail("201", why); r["extend"] = why; return r; }

        /// <summary>Invites workspace members (user_ids) to the project; 301 when the project or a member does not exist.</summary>
        public static JObject addProjMembersAndSendMsg(Call c)
        {
            var s = c.State; var p = Proj(s, c["pi_id"], c["proj_id"]);
            var ids = c["user_ids"].Split(',').Where(x => x != "").Distinct().ToList();
            if (p == null || ids.Count == 0 || ids.Any(x => s.WorkspaceMember(p.pi_id, x) == null)) return Reply.Fail("301", "项目或项目成员不存在");
            if (!CanManage(s, p, c["send_id"])) return Reply.Fail("301", "您没有邀请成员的权限");
            foreach (var uid in ids.Where(x => Row(s, p, x) == null))
            {
                Push(c, p, "3", Invite(s, p, uid), c["send_id"]);
                Sys(c, c["type"], p, c["send_id"], uid, c["content"]);
            }
            return Reply.Ok("");
        }

        /// <summary>An invitation sent by e-mail (recorded, not sent); 201 + memberfull when no seat is free, 202 without an address.</summary>
        public static JObject sendEmail(Call c) { return Record(c, "email", c["email"]); }

        /// <summary>An invitation sent by SMS (recorded, not sent), as sendEmail.</summary>
        public static JObject sendSMSForProj(Call c) { return Record(c, "sms", c["phone"]); }

        static JObject Record(Call c, string kind, string to)
        {
            var s = c.State; var p = Proj(s, c["pi_id"], c["proj_id"]);
            if (p == null) return Reply.Fail("301", "项目不存在或已被删除");
            if (to == "") return Reply.Fail("202", "地址为空");
            if (Full(s, p.pi_id, "")) return Extend("memberfull");
            s.Sent.Add(new JObject { ["kind"] = kind, ["to"] = to, ["pi_id"] = p.pi_id, ["proj_id"] = p.proj_id, ["from"] = c["user_id"], ["content"] = "邀请您加入" + p.proj_name + "项目", ["time"] = s.Stamp() });
            return Reply.Ok("");
        }

        /// <summary>The invited user_id answers send_id's invitation: agree joins (datas {msg, operateType, piInfo, projInfo, addPiMbIsStatus, projectMember}), refuse withdraws it.</summary>
        public static JObject agreeOrRefuseAddProj(Call c)
        {
            var s = c.State; var p = Proj(s, c["pi_id"], c["proj_id"]); string uid = c["user_id"];
            if (p == null) return Reply.Fail("301", "项目不存在或已被删除");
            var pm = Row(s, p, uid);
            if (pm == null || pm.status != "0") return Reply.Fail("301", pm == null ? "邀请已失效" : "您已是该项目成员");
            bool agree = c["operateType"] == "agree";
            var d = new JObject { ["operateType"] = agree ? "agree" : "refuse" };
            if (agree)
            {
                bool newPi = Join(s, p, uid);
                d["msg"] = "您已加入" + p.proj_name + "项目"; d["addPiMbIsStatus"] = newPi ? "ok" : "";
                d["piInfo"] = newPi ? s.ItemJson(s.Workspaces.First(w => w.pi_id == p.pi_id), uid).ToString() : "";
                d["projInfo"] = JObject.FromObject(p).ToString(); d["projectMember"] = Members(s, p);
                Push(c, p, "4", pm, uid);
            }
            else
            {
                s.ProjectMembers.Remove(pm);
                d["msg"] = "您已拒绝加入" + p.proj_name + "项目"; d["dlePiMbIsStatus"] = "ok";
                Push(c, p, "5", pm, uid);
            }
            Sys(c, agree ? "agree" : "refuse", p, uid, c["send_id"], Name(s, uid) + (agree ? "已同意加入" : "已拒绝加入") + p.proj_name + "项目");
            return Reply.Ok(d);
        }

        /// <summary>Withdraws an invitation (status "0"): datas {removeProMemberStatus "removeSuccessed"}.</summary>
        public static JObject delInvSatuseProjMember(Call c)
        {
            var s = c.State; var p = Proj(s, c["pi_id"], c["proj_id"]);
            var pm = p == null ? null : Row(s, p, c["user_id"]);
            if (pm == null || pm.status != "0") return Reply.Fail("301", "该邀请不存在或成员已加入");
            s.ProjectMembers.Remove(pm);
            Push(c, p, "5", pm, "");
            return Reply.Ok(new JObject { ["removeProMemberStatus"] = "removeSuccessed" });
        }

        /// <summary>send_id removes the joined member user_id (not the owner); the member is told.</summary>
        public static JObject delProjMember(Call c)
        {
            var s = c.State; var p = Proj(s, c["pi_id"], c["proj_id"]);
            if (p == null) return Reply.Fail("301", "项目不存在或已被删除");
            if (!CanManage(s, p, c["send_id"])) return Reply.Fail("301", "您没有删除成员的权限");
            var pm = s.ProjectMember(p.proj_id, c["user_id"]);
            if (pm == null) return Reply.Fail("301", "该成员不在项目中");
            if (pm.user_id == p.user_id) return Reply.Fail("301", "不能删除项目负责人");
            Push(c, p, "5", pm, c["send_id"]);
            s.ProjectMembers.Remove(pm);
            Sys(c, "delporjmember", p, c["send_id"], pm.user_id, c["sendName"] + "将您移出了" + p.proj_name + "项目");
            return Reply.Ok("");
        }

        /// <summary>Gives the member user_id (invited or joined, not the owner) the project's role role_id; the member's client is told.</summary>
        public static JObject updateProjMember(Call c)
        {
            var s = c.State; var p = Proj(s, c["pi_id"], c["proj_id"]); var r = s.Role(c["role_id"]);
            var pm = p == null ? null : Row(s, p, c["user_id"]);
            if (pm == null) return Reply.Fail("301", "该成员不在项目中");
            if (r == null || r.proj_id != p.proj_id) return Reply.Fail("301", "角色不存在");
            if (pm.user_id == p.user_id) return Reply.Fail("301", "不能修改项目负责人的角色");
            pm.role_id = r.role_id;
            c.Host.Relay.Notify(new[] { pm.user_id }, "3", "5", new JObject { ["role_id"] = r.role_id, ["roleName"] = r.role_name, ["perm_type"] = r.perm_type, ["type"] = r.type, ["pi_id"] = p.pi_id, ["proj_id"] = p.proj_id, ["user_id"] = pm.user_id });
            Push(c, p, "4", pm, "");
            return Reply.Ok("");
        }

        /// <summary>The project of proj_number: top-level isPitemOrProject "project", logo and the project's fields; 201 when none.</summary>
        public static JObject getProjInfoByNum(Call c)
        {
            var p = c.State.Projects.FirstOrDefault(x => x.proj_number == c["proj_number"] && x.project_type != "1");
            if (p == null) return Reply.Fail("201", "项目不存在");
            var r = Reply.Ok(JObject.FromObject(p));
            r.Merge(JObject.FromObject(p)); r["isPitemOrProject"] = "project";
            return r;
        }

        /// <summary>send_id asks to join the project of proj_number: an apply_jion message to each member who may manage it.</summary>
        public static JObject applyJoinProject(Call c)
        {
            var s = c.State; var p = s.Projects.FirstOrDefault(x => x.proj_number == c["proj_number"] && x.project_type != "1"); string uid = c["send_id"];
            if (p == null) return Reply.Fail("201", "项目不存在");
            if (s.ProjectMember(p.proj_id, uid) != null) return Reply.Fail("201", "您已是该项目成员");
            string text = c["name"] + "申请加入" + p.proj_name + "项目" + (c["remark"] == "" ? "" : "：" + c["remark"]);
            foreach (var m in s.ProjectUsers(p.proj_id).Where(m => CanManage(s, p, m)).ToList()) Sys(c, "apply_jion", p, uid, m, text);
            return Reply.Ok(new JObject { ["msg"] = "申请已发送，请等待项目管理员审核" });
        }

        /// <summary>user_id approves or refuses send_id's request msg_id; agree joins send_id (seat limit: 201 memberfull) and pushes it the project.</summary>
        public static JObject joinToProjByApply(Call c)
        {
            var s = c.State; var p = Proj(s, c["pi_id"], c["proj_id"]); string uid = c["send_id"];
            var msg = s.Messages.FirstOrDefault(m => (string)m["msg_id"] == c["msg_id"] && (string)m["type"] == "apply_jion");
            if (p == null || msg == null) return Reply.Fail("301", "申请不存在");
            if (!CanManage(s, p, c["user_id"])) return Reply.Fail("301", "您没有审批的权限");
            if (msg["handled"] != null || s.ProjectMember(p.proj_id, uid) != null) return Reply.Fail("201", "该申请已处理");
            bool agree = c["operateType"] == "agree";
            if (agree && Full(s, p.pi_id, uid)) return Extend("memberfull");
            foreach (var m in s.Messages.Where(m => (string)m["msg_id"] != null && (string)m["type"] == "apply_jion" && (string)m["proj_id"] == p.proj_id && (string)m["send_id"] == uid)) m["handled"] = c["operateType"];
            if (agree)
            {
                bool newPi = Join(s, p, uid);
                var d = new JObject
                {
                    ["msg"] = "您已加入" + p.proj_name + "项目", ["operateType"] = "agree", ["addPiMbIsStatus"] = newPi ? "ok" : "",
                    ["piInfo"] = newPi ? s.ItemJson(s.Workspaces.First(w => w.pi_id == p.pi_id), uid).ToString() : "", ["projInfo"] = JObject.FromObject(p).ToString(), ["projectMember"] = Members(s, p),
                };
                c.Host.Relay.Notify(new[] { uid }, "5", "14", new JObject { ["pi_id"] = p.pi_id, ["proj_id"] = p.proj_id, ["user_id"] = uid, ["datas"] = d });
                Push(c, p, "3", s.ProjectMember(p.proj_id, uid), c["user_id"]);
            }
            Sys(c, agree ? "agree" : "refuse", p, c["user_id"], uid, Name(s, c["user_id"]) + (agree ? "用户已同意您加入" : "用户已拒绝您加入") + p.proj_name + "项目");
            return Reply.Ok(new JObject { ["msg"] = agree ? "已同意" + Name(s, uid) + "加入项目" : "已拒绝该申请", ["operateType"] = agree ? "agree" : "refuse" });
        }

    }
}
