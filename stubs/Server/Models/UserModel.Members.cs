// Stand-in for the service's server: UserModel.getUserInfoByEmail (invitations by e-mail).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class UserModel
    {
        /// <summary>The user with this e-mail, as datas and at top level (callers read the whole body as User_info); 201 when none.</summary>
        public static JObject getUserInfoByEmail(Call c)
        {
            var u = c.State.Users.FirstOrDefault(x => c["email"] != "" && string.Equals(x.email, c["email"], StringComparison.OrdinalIgnoreCase));
            if (u == null) return Reply.Fail("201", "用户不存在");
            var r = Reply.Ok(u.Json()); r.Merge(u.Json());
            return r;
        }
    }
}
