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

    }
}
