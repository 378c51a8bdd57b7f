// Stand-in for the service's server: ProjectItemModel calls (workspaces).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class ProjectItemModel
    {
        /// <summary>Makes the user's default workspace and personal disk (project_type "1") once; datas {pi_id, proj_id}.</summary>
        public static JObject createDefaultPiProj(Call c)
        {
            var s = c.State; var u = s.User(c["user_id"]);
            if (u == null) return Reply.Fail("301", "用户不存在");
            var w = s.Workspaces.FirstOrDefault(x => x.is_default && x.user_id == u.user_id);
            if (w == null)
            {
                w = s.CreateWorkspace(u.user_id, "我的项目组", "", "", c["storepath"], true);
                s.CreateProject(w.pi_id, u.user_id, "个人网盘", "", "1");
            }
            var p = s.Projects.First(x => x.pi_id == w.pi_id && x.project_type == "1" && x.user_id == u.user_id);
            var r = Reply.Ok(new JObject { ["pi_id"] = w.pi_id, ["proj_id"] = p.proj_id });
            r["pi_id"] = w.pi_id; r["proj_id"] = p.proj_id;
            return r;
        }

        /// <summary>datas = the workspaces the user is a member of (ExProjItemInfo).</summary>
        public static JObject getCanSeeProjItem(Call c)
        {
            var s = c.State; string uid = c["user_id"];
            if (s.User(uid) == null) return Reply.Fail("201", "用户不存在");
            return Reply.Ok(new JArray(s.WorkspacesOf(uid).Select(w => s.ItemJson(w, uid))));
        }

        /// <summary>Top-level pay_flag of the workspace as the server keeps it ("0" unpaid unless state says otherwise).</summary>
        public static JObject getPIPayFlag(Call c)
        {
            var w = c.State.Workspaces.FirstOrDefault(x => x.pi_id == c["pi_id"]);
            if (w == null) return Reply.Fail("201", "项目组不存在");
            var r = Reply.Ok(""); r["pay_flag"] = w.pay_flag;
            return r;
        }
    }
}
