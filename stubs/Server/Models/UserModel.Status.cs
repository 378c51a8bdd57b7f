// Stand-in for the service's server: UserModel busy / free status of service staff.
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class UserModel
    {
        /// <summary>Sets a staff member's busy / free status (read back by checkUserIsCustom); datas "false" for a user who is not staff.</summary>
        public static JObject changeCustomStatus(Call c)
        {
            var u = c.State.User(c["user_id"]);
            if (u == null) return Reply.Fail("201", "用户不存在");
            if (u.staff == "") return Reply.Ok("false");
            u.staff_status = c["status"];
            return Reply.Ok("true");
        }
    }
}
