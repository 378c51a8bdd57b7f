// Stand-in for the service's server: MsgInfoModel calls (chat).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class MsgInfoModel
    {
        /// <summary>Stores a project member's chat message and pushes it (mq_module "2") to the project's other members; datas = the message.</summary>
        public static JObject sendMsg(Call c)
        {
            var s = c.State; string uid = c["send_id"], proj = c["proj_id"];
            var pm = s.ProjectMember(proj, uid);
            if (pm == null || pm.pi_id != c["pi_id"]) return Reply.Fail("301", "不是项目成员");
            var m = s.AddMessage("1", pm.pi_id, proj, uid, c["accept_id"], c["type"], c["content"],
                new JObject { ["opera_id"] = c["opera_id"], ["file_name"] = c["file_name"], ["is_pub"] = c["is_pub"] });
            c.Host.Relay.Notify(s.ProjectUsers(proj).Where(u => u != uid), "2", null, m);
            return Reply.Ok(m);
        }

        /// <summary>datas = the quick answers of the customer service.</summary>
        public static JObject getQuickAnswerList(Call c) { return Reply.Ok(new JArray(c.State.QuickAnswers)); }

        /// <summary>Changes a custom quick reply's content; datas = the reply {custom_id, user_id, create_time, modify_time, content}.</summary>
        public static JObject updateCustomMesgById(Call c)
        {
            var r = c.State.CustomReplies.FirstOrDefault(x => (string)x["custom_id"] == c["custom_id"]);
            if (r == null) return Reply.Fail("201", "快速回复不存在");
            r["content"] = c["content"]; r["modify_time"] = c.State.Stamp();
            return Reply.Ok(r);
        }
    }
}
