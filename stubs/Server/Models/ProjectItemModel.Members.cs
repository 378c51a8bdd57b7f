// Stand-in for the service's server: ProjectItemModel calls of the member jobs (join requests; the workspace reads they make).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class ProjectItemModel
    {
        /// <summary>200 when user_id may ask to join the project of pi_number (a project number); 201 already a member, 202 no such project.</summary>
        public static JObject existsUserInProjItem(Call c)
        {
            var s = c.State; var p = s.Projects.FirstOrDefault(x => x.proj_number == c["pi_number"] && x.project_type != "1");
            if (p == null) return Reply.Fail("202", "项目不存在");
            return s.ProjectMember(p.proj_id, c["user_id"]) != null ? Reply.Fail("201", "您已是该项目成员") : Reply.Ok("");
        }

        // ---- Workspace reads the member jobs also make (the workspace/project issue answers them too: keep one copy) ----

        /// <summary>datas = per workspace user_id is in: {pi_id, pi_name, MemberList [the workspace's members]}.</summary>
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

        /// <summary>datas = the workspace (as user_id sees it when a member), its fields also at top level.</summary>
        public static JObject getProjItem(Call c)
        {
            var s = c.State; var w = s.Workspaces.FirstOrDefault(x => x.pi_id == c["pi_id"]);
            if (w == null) return Reply.Fail("301", "项目组不存在");
            var d = s.WorkspaceMember(w.pi_id, c["user_id"]) != null ? s.ItemJson(w, c["user_id"]) : JObject.FromObject(w);
            var r = Reply.Ok(d); r.Merge(d);
            return r;
        }

        /// <summary>datas {creatorId, adminsId [{user_id}]}.</summary>
        public static JObject getAdminOrCreatorPi(Call c)
        {
            var s = c.State; var w = s.Workspaces.FirstOrDefault(x => x.pi_id == c["pi_id"]);
            if (w == null) return Reply.Fail("301", "项目组不存在");
            var admins = s.WorkspaceMembers.Where(m => m.pi_id == w.pi_id && m.status == "1" && (m.role_id ?? "").Contains("ProjectItemRoleId"));
            return Reply.Ok(new JObject { ["creatorId"] = w.user_id, ["adminsId"] = new JArray(admins.Select(m => new JObject { ["user_id"] = m.user_id })) });
        }
    }
}
