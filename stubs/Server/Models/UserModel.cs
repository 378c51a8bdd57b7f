// Stand-in for the service's server: UserModel calls.
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class UserModel
    {
        public static JObject getUserInfo(Call c)
        {
            var u = c.State.User(c["user_id"]);
            return u == null ? Reply.Fail("201", "用户不存在") : Reply.Ok(u.Json());
        }

        /// <summary>code "true" when password is the user's own; "false" otherwise.</summary>
        public static JObject checkPassword(Call c)
        {
            var u = c.State.User(c["user_id"]);
            if (u == null) return Reply.Fail("201", "用户不存在");
            return u.password == c["password"] ? Reply.Ok("") : Reply.Fail("202", "密码错误");
        }

        /// <summary>isOk "true" when the user is service staff; status "0" free / "1" busy.</summary>
        public static JObject checkUserIsCustom(Call c)
        {
            var u = c.State.User(c["user_id"]);
            if (u == null) return Reply.Fail("201", "用户不存在");
            bool staff = u.staff != "";
            return Reply.Ok(new JObject { ["isOk"] = staff ? "true" : "false", ["status"] = staff ? u.staff_status : "" });
        }

        /// <summary>Sets a staff member's status; datas "true" when set, "false" for a user who is not staff.</summary>
        public static JObject changeProdStaffStatus(Call c)
        {
            var u = c.State.User(c["user_id"]);
            if (u == null) return Reply.Fail("201", "用户不存在");
            if (u.staff == "") return Reply.Ok("false");
            u.staff_status = c["status"];
            return Reply.Ok("true");
        }

        /// <summary>Sets the user's avatar: imgName is the object name the client uploaded under rduserimage/.</summary>
        public static JObject setUserImg(Call c)
        {
            var u = c.State.User(c["userId"]);
            if (u == null) return Reply.Fail("201", "用户不存在");
            if (c["imgName"] == "") return Reply.Fail("202", "图片名称为空");
            u.user_img = c["imgName"];
            return Reply.Ok("");
        }
    }
}
