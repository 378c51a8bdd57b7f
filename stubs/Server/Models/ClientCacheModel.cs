// Stand-in for the service's server: ClientCacheModel calls (the client's bulk cache; datas compressed with Reply.Zip).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class ClientCacheModel
    {
        /// <summary>The keys Cache.initCacheDatas reads, built from the state for user_id.</summary>
        public static JObject getClientCacheData(Call c)
        {
            var s = c.State; string uid = c["user_id"];
            if (s.User(uid) == null) return Reply.Fail("201", "用户不存在");
            var pis = s.WorkspacesOf(uid).ToList();
            var related = new HashSet<string> { uid };
            var d = new JObject
            {
                ["status"] = "200",
                ["datas_ProjItemList"] = new JArray(pis.Select(w => s.ItemJson(w, uid))),
                ["datas_skills"] = "", // no usage tips are kept; "" (not []) makes the client skip them
                ["datas_TopCategories"] = new JArray(s.SysTemplates),
            };
            foreach (var w in pis)
            {
                string pi = w.pi_id;
                related.UnionWith(s.WorkspaceMembers.Where(m => m.pi_id == pi && m.status == "1").Select(m => m.user_id));
                d["datas_" + pi + "_ProjItemPerms"] = RoleJson(s, s.WorkspaceMember(pi, uid).role_id);
                var projs = s.ProjectsOf(uid, pi).ToList();
                d["datas_" + pi + "_ProjList"] = JArray.FromObject(projs);
                foreach (var p in projs)
                {
                    var members = s.ProjectMembers.Where(m => m.proj_id == p.proj_id).ToList();
                    related.UnionWith(members.Select(m => m.user_id));
                    d["datas_" + pi + p.proj_id + "_MyProjPerm"] = RoleJson(s, s.ProjectMember(p.proj_id, uid).role_id);
                    d["datas_" + pi + p.proj_id + "_MyProjMember"] = JArray.FromObject(members);
                }
                d["datas_" + pi + "_FilePerms"] = new JArray(s.FilePerms.Where(f => (string)f["pi_id"] == pi && (string)f["user_id"] == uid));
            }
            d["datas_StaffList"] = new JArray(s.Users.Where(u => u.staff != "").GroupBy(u => u.staff).Select(g => new JObject
            {
                ["nodeId"] = g.Key, ["nodeName"] = g.Key,
                ["staffList"] = new JArray(g.Select(u => new JObject { ["acct_id"] = u.user_id, ["username"] = u.login_name, ["name"] = u.name, ["phone"] = u.phone, ["email"] = u.email, ["status"] = u.staff_status })),
            }));
            d["datas_UsersInfo"] = new JArray(s.Users.Where(u => related.Contains(u.user_id)).Select(u => u.Json()));
            return Reply.Ok(c["dataCompress"] == "1" ? (JToken)Reply.Zip(d) : d);
        }

        /// <summary>ids = "pi_proj,…" of projects the user is in; getFileDatas → {fileDatas}, otherwise {chatMsgDatas, personMsgDatas, commonMsgDatas}.</summary>
        public static JObject getSearchCacheData(Call c)
        {
            var s = c.State; string uid = c["user_id"];
            var ids = new HashSet<string>(c["ids"].Split(',').Where(x => s.ProjectMembers.Any(m => m.pi_id + "_" + m.proj_id == x && m.user_id == uid && m.status == "1")));
            var pis = new HashSet<string>(c["pi_ids"].Split(','));
            System.Func<JObject, bool> inIds = r => ids.Contains(r["pi_id"] + "_" + r["proj_id"]), toMe = r => ("," + r["accept_id"] + ",").Contains("," + uid + ",");
            var d = c["modelmethod"] == "getFileDatas"
                ? new JObject { ["fileDatas"] = new JArray(s.Files.Where(f => inIds(f) && (string)f["del_flag"] == "0")) }
                : new JObject
                {
                    ["chatMsgDatas"] = new JArray(s.Messages.Where(m => (string)m["data_type"] == "1" && inIds(m))),
                    ["personMsgDatas"] = new JArray(s.Messages.Where(m => (string)m["data_type"] == "2" && pis.Contains((string)m["pi_id"]) && toMe(m))),
                    ["commonMsgDatas"] = new JArray(s.Messages.Where(m => (string)m["data_type"] == "3" && toMe(m))),
                };
            return Reply.Ok(Reply.Zip(d));
        }

        static JToken RoleJson(State s, string roleId) { var r = s.Role(roleId); return r == null ? (JToken)"" : JObject.FromObject(r); }
    }
}
