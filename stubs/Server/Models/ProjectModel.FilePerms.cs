// Stand-in for the service's server: ProjectModel calls of the file-permission window.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class ProjectModel
    {
        /// <summary>datas = the members of proj_id: the member row with the user's name, picture and e-mail and the role name.</summary>
        public static JObject getAllProjMemberList(Call c)
        {
            var s = c.State;
            return Reply.Ok(new JArray(s.ProjectMembers.Where(m => m.pi_id == c["pi_id"] && m.proj_id == c["proj_id"] && m.status == "1").Select(m =>
            {
                var o = JObject.FromObject(m); var u = s.User(m.user_id); var r = s.Role(m.role_id);
                o["name"] = u == null ? "" : u.name; o["user_img"] = u == null ? "" : u.user_img; o["email"] = u == null ? "" : u.email; o["role_name"] = r == null ? "" : r.role_name;
                return o;
            })));
        }
    }
}
