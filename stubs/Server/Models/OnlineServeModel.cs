// Stand-in for the service's server: OnlineServeModel calls (customer service and its orders).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class OnlineServeModel
    {
        /// <summary>200 when login_user's consult with the staff member service_id is finished; 202 while not; 201 for no such staff member.</summary>
        public static JObject firstComIsFinish(Call c)
        {
            var staff = c.State.User(c["service_id"]);
            if (staff == null || staff.staff == "") return Reply.Fail("201", "客服不存在");
            bool done = c.State.Consults.Any(x => (string)x["service_id"] == staff.user_id && (string)x["user_id"] == c["login_user"] && (string)x["finish"] == "1");
            return done ? Reply.Ok("true") : Reply.Fail("202", "咨询未完成");
        }

        /// <summary>datas = the order (a pay code issued by /getpaycode; status "0" unpaid); 201 for none.</summary>
        public static JObject getOrder(Call c)
        {
            var o = c.State.PayOrders.FirstOrDefault(x => (string)x["pay_code"] == c["order_id"]);
            return o == null ? Reply.Fail("201", "订单不存在") : Reply.Ok(o);
        }
    }
}
