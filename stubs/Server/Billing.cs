// Stand-in for the service's billing side (the addresses getpaycode and payurl of Settings): pay codes are issued for a
// workspace's owner and a paying member and kept as unpaid orders; nothing here ever marks an order or a workspace paid.
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server
{
    public static class Billing
    {
        /// <summary>/getpaycode (pi_id, acct_id = owner, pay_acct_id = payer, pay_mode 1–5) → {result_code "1", pay_code} or {result_code "0", message}; /pay (c) → the order.</summary>
        public static JObject Answer(State s, string path, NameValueCollection q)
        {
            if (path == "/pay")
            {
                var o = s.PayOrders.FirstOrDefault(x => (string)x["pay_code"] == q["c"]);
                return o == null ? Reply.Fail("201", "订单不存在") : (JObject)o.DeepClone();
            }
            var w = s.Workspaces.FirstOrDefault(x => x.pi_id == q["pi_id"]);
            string why = w == null ? "项目组不存在" : w.user_id != q["acct_id"] ? "不是项目组所有者" : s.WorkspaceMember(w.pi_id, q["pay_acct_id"] ?? "") == null ? "不是项目组成员"
                : !new[] { "1", "2", "3", "4", "5" }.Contains(q["pay_mode"]) ? "购买类型错误" : null;
            if (why != null) return new JObject { ["result_code"] = "0", ["message"] = why };
            var order = new JObject { ["pay_code"] = s.NewId(), ["pi_id"] = w.pi_id, ["acct_id"] = w.user_id, ["pay_acct_id"] = q["pay_acct_id"], ["pay_mode"] = q["pay_mode"], ["status"] = "0", ["create_time"] = s.Stamp() };
            s.PayOrders.Add(order);
            return new JObject { ["result_code"] = "1", ["pay_code"] = order["pay_code"] };
        }
    }
}
