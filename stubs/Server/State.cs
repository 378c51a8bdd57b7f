// Stand-in for the service's server: its in-memory state (users from users.json, what the service's staff publish from seed.json; everything else made by the calls).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server
{
    public class User
    {
        public string user_id, login_name, name, email, phone, sex, company, dept, job, user_img = "";
        public string password, staff = "", staff_status = "0"; // staff: service-staff node name, "" for ordinary users
        public JObject Json() { var o = JObject.FromObject(this); o.Remove("password"); o.Remove("staff"); o.Remove("staff_status"); return o; }
    }
    public class Workspace
    {
        public string pi_id, pi_name, pi_info = "", logo = "", pi_number, create_time, store_type = "oss", user_id, use_flag = "1", pay_flag = "0";
        [JsonIgnore] public string storepath;
        [JsonIgnore] public bool is_default;
        [JsonIgnore] public string user_space = "1"; // its space in GB: the free space, as billing answers unpaid (UserPayModel.queryProjItemProd)
    }
    public class WorkspaceMember { public string pi_id, user_id, role_id, status = "1", remark_name = "", topdatetime = ""; }
    public class Project { public string pi_id, proj_id, proj_name, proj_info = "", proj_number, logo = "", proj_temp_type = "", project_type, user_id, create_time; }
    public class ProjectMember { public int id; public string pi_id, proj_id, user_id, role_id, status, call_time, join_time; }
    public class Role { public string role_id, role_name, perm_type, pi_id, proj_id = "", type; }

    public partial class State
    {
        public List<User> Users;
        public List<Workspace> Workspaces = new List<Workspace>();
        public List<WorkspaceMember> WorkspaceMembers = new List<WorkspaceMember>();
        public List<Project> Projects = new List<Project>();
        public List<ProjectMember> ProjectMembers = new List<ProjectMember>();
        public List<Role> Roles = new List<Role>();
        // Rows in the client's shapes, added by later calls: File_info (pi_id, proj_id, del_flag …),
        // Msg_cache (+ data_type "1" chat / "2" person / "3" system, accept_id), File_perms (pi_id, user_id …).
        public List<JObject> Files = new List<JObject>(), Messages = new List<JObject>(), FilePerms = new List<JObject>();
        int memberSeq;
        long numberSeq = 10000000;
        public Func<DateTime> Now = () => DateTime.Now;

        public State(string usersFile)
        {
            Users = JsonConvert.DeserializeObject<List<User>>(File.ReadAllText(usersFile));
            // What the service's staff publish, from seed.json beside the users file.
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(usersFile), "seed.json")));
            Func<string, List<JObject>> read = k => seed[k].ToObject<List<JObject>>();
            HelpProblems = read("help_problems"); QuickAnswers = read("quick_answers"); CustomReplies = read("custom_replies");
            Consults = read("consults"); Ads = read("ads"); SysTemplates = read("sys_templates");
        }

        public string NewId() { return Guid.NewGuid().ToString("N"); }
        public string Millis() { return new DateTimeOffset(Now()).ToUnixTimeMilliseconds().ToString(); }
        public string Stamp() { return Now().ToString("yyyy-MM-dd HH:mm:ss"); }
        public User User(string id) { return Users.FirstOrDefault(u => u.user_id == id); }
        public Role Role(string id) { return Roles.FirstOrDefault(r => r.role_id == id); }
        public WorkspaceMember WorkspaceMember(string pi, string uid) { return WorkspaceMembers.FirstOrDefault(m => m.pi_id == pi && m.user_id == uid && m.status == "1"); }
        public ProjectMember ProjectMember(string proj, string uid) { return ProjectMembers.FirstOrDefault(m => m.proj_id == proj && m.user_id == uid && m.status == "1"); }
        public IEnumerable<Workspace> WorkspacesOf(string uid) { return Workspaces.Where(w => WorkspaceMember(w.pi_id, uid) != null); }
        public IEnumerable<string> ProjectUsers(string proj) { return ProjectMembers.Where(m => m.proj_id == proj && m.status == "1").Select(m => m.user_id).Distinct(); }
        public IEnumerable<Project> ProjectsOf(string uid, string pi) { return Projects.Where(p => p.pi_id == pi && ProjectMember(p.proj_id, uid) != null); }

        // ExProjItemInfo as one user sees it (remark name and pin are per member).
        public JObject ItemJson(Workspace w, string uid)
        {
            var o = JObject.FromObject(w); var m = WorkspaceMember(w.pi_id, uid);
            o["remark_name"] = m.remark_name; o["topdatetime"] = m.topdatetime;
            return o;
        }

        /// <summary>Stores a Msg_cache-shaped row (data_type "1" chat, "2" personal, "3" system; status "0" unread) and returns it.</summary>
        public JObject AddMessage(string dataType, string pi, string proj, string sendId, string acceptId, string type, string content, JObject extra)
        {
            var m = new JObject
            {
                ["msg_id"] = NewId(), ["pi_id"] = pi, ["proj_id"] = proj, ["send_id"] = sendId, ["accept_id"] = acceptId, ["send_time"] = Stamp(), ["type"] = type,
                ["content"] = content, ["scontent"] = System.Text.RegularExpressions.Regex.Replace(content, "<[^>]*>", ""), ["opera_id"] = "", ["status"] = "0",
                ["is_multi"] = "0", ["is_pub"] = "", ["file_name"] = "", ["remark"] = "", ["data_type"] = dataType,
            };
            if (extra != null) m.Merge(extra);
            Messages.Add(m);
            return m;
        }

        public Workspace CreateWorkspace(string owner, string name, string info, string logo, string storepath, bool isDefault)
        {
            var w = new Workspace { pi_id = NewId(), pi_name = name, pi_info = info ?? "", logo = logo ?? "", pi_number = (++numberSeq).ToString(), create_time = Millis(), storepath = storepath, user_id = owner, is_default = isDefault };
            var r = new Role { role_id = w.pi_id + "_ProjectItemRoleId", role_name = "项目组管理员", perm_type = "'piaddpr':'true'", pi_id = w.pi_id, type = "1" };
            Workspaces.Add(w); Roles.Add(r);
            WorkspaceMembers.Add(new WorkspaceMember { pi_id = w.pi_id, user_id = owner, role_id = r.role_id });
            return w;
        }

        public Project CreateProject(string pi, string owner, string name, string info, string type)
        {
            var p = new Project { pi_id = pi, proj_id = NewId(), proj_name = name, proj_info = info ?? "", proj_number = (++numberSeq).ToString(), project_type = type, user_id = owner, create_time = Millis() };
            var r = new Role { role_id = p.proj_id + "_ProjectManagerRoleId", role_name = "项目管理员", perm_type = "'prupdatepr':'true','prmember':'true','prfomanage':'true','prfoview':'true'", pi_id = pi, proj_id = p.proj_id, type = "2" };
            Projects.Add(p); Roles.Add(r);
            ProjectMembers.Add(new ProjectMember { id = ++memberSeq, pi_id = pi, proj_id = p.proj_id, user_id = owner, role_id = r.role_id, status = "1", call_time = Stamp(), join_time = Stamp() });
            return p;
        }

        // The personal centre: one row per (user_id, file_id) with the user's sub_ fields (UserCenterModel).
        public List<JObject> UserCenter = new List<JObject>();
        // Member seats of a workspace: the billing stand-in answers unpaid, so every workspace has the free seats only.
        public int FreeSeats = 2;
        // E-mail and SMS invitations the service would send: {kind "email"/"sms", to, pi_id, proj_id, content, time}.
        public List<JObject> Sent = new List<JObject>();
        public int NextMemberId() { return ++memberSeq; }
        // Billing and service: pay codes issued by /getpaycode (status "0": never paid here), help topics
        // {prob_id, prob_title, prob_type, del_flag}, quick answers, custom replies {custom_id, user_id, content …},
        // customer-service consults {service_id, user_id, finish "0"/"1"}, operation counts.
        public List<JObject> PayOrders = new List<JObject>(), HelpProblems, QuickAnswers, CustomReplies, Consults;
        // Ads (yxz_ads: {ad_id, ad_key, ad_url, ad_status, effect_status, position_index, on_date, off_date}) and system templates {template_id, name}.
        public List<JObject> Ads, SysTemplates;
        public Dictionary<string, int> OperaCounts = new Dictionary<string, int>();
        // Edit locks {pi_id, proj_id, file_id, user_id, lock_type, lock_time}; the operation log {pi_id, proj_id, operaobj_id,
        // user_id, content, opera_time}; file links {conn_id, pi_id, proj_id, file_id, name, path, size, version, user_id, create_time};
        // external links {pi_id, proj_id, file_id, user_id, link_time}; audits {audit_id, pi_id, proj_id, file_id, name, apper, auditor,
        // joiners, status ("0" waiting, else decided), apply_time, audit_opinion, audit_time}.
        public List<JObject> Locks = new List<JObject>();
        public List<JObject> Logs = new List<JObject>(), Conns = new List<JObject>(), FileUrls = new List<JObject>(), Audits = new List<JObject>();
    }
}
