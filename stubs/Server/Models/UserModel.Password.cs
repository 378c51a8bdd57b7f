// Stand-in for the service's server: UserModel password calls (change password).
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class UserModel
    {
        /// <summary>Sets the user's password to password; the old one is then refused by checkPassword.</summary>
        public static JObject setPassword(Call c)
        {
            var u = c.State.User(c["user_id"]);
            if (u == null) return Reply.Fail("201", "用户不存在");
            if (c["password"] == "") return Reply.Fail("202", "密码为空");
            u.password = c["password"];
            return Reply.Ok("");
        }
    }
}
