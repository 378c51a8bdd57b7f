// Stand-in for the service's server: FileAuditModel calls (State.Audits, one row a file sent for audit). The page posts addFileAudit,
// the decisions and the lists itself (CS_Main_DealAjaxArgs builds the body); a file waiting for audit is locked for the applicant.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class FileAuditModel
    {
        /// <summary>
        /// Sends the live files file_ids of pi_id/proj_id by apper to auditor (joiners as given): a waiting row each, the file locked for
        /// apper (lock_type "auditLock"); datas = the rows. 201 (none sent) when one is gone, already waiting or locked by another user.
        /// </summary>
        public static JObject addFileAudit(Call c)
        {
            var s = c.State; string apper = c["apper"];
            var files = c["file_ids"].Split(',').Select(id => s.Files.FirstOrDefault(f => (string)f["pi_id"] == c["pi_id"] && (string)f["file_id"] == id && (string)f["del_flag"] == "0")).ToList();
            if (files.Contains(null)) return Reply.Fail("201", "文件不存在");
            var busy = files.FirstOrDefault(f => Waiting(c, (string)f["file_id"]) != null || s.Locks.Any(l => (string)l["file_id"] == (string)f["file_id"] && (string)l["user_id"] != apper));
            if (busy != null) return Reply.Fail("201", "“" + busy["name"] + "”正在审核或已被他人锁定");
            var rows = files.Select(f => new JObject
            {
                ["audit_id"] = s.NewId(), ["pi_id"] = c["pi_id"], ["proj_id"] = f["proj_id"], ["file_id"] = f["file_id"], ["name"] = f["name"], ["apper"] = apper, ["auditor"] = c["auditor"],
                ["joiners"] = c["joiners"], ["status"] = "0", ["apply_time"] = s.Millis(), ["audit_opinion"] = "", ["audit_time"] = "",
            }).ToList();
            foreach (var a in rows)
            {
                s.Audits.Add(a);
                s.Locks.RemoveAll(l => (string)l["file_id"] == (string)a["file_id"]);
                s.Locks.Add(new JObject { ["pi_id"] = a["pi_id"], ["proj_id"] = a["proj_id"], ["file_id"] = a["file_id"], ["user_id"] = apper, ["lock_type"] = "auditLock", ["lock_time"] = a["apply_time"] });
            }
            c.Host.Relay.Notify(s.ProjectUsers(c["proj_id"]), "4", "16", new JObject { ["pi_id"] = c["pi_id"], ["proj_id"] = c["proj_id"], ["file_ids"] = c["file_ids"], ["apper"] = apper, ["auditor"] = c["auditor"] });
            return Reply.Ok(new JArray(rows));
        }

        /// <summary>Decides the waiting row audit_id: status, audit_opinion; the file's audit lock is released. 201 when it is not waiting.</summary>
        public static JObject setFileAuditStatus(Call c)
        {
            var a = c.State.Audits.FirstOrDefault(x => (string)x["audit_id"] == c["audit_id"] && (string)x["status"] == "0");
            if (a == null) return Reply.Fail("201", "审核记录不存在或已审核");
            a["status"] = c["status"]; a["audit_opinion"] = c["audit_opinion"]; a["audit_time"] = c.State.Millis();
            c.State.Locks.RemoveAll(l => (string)l["file_id"] == (string)a["file_id"] && (string)l["lock_type"] == "auditLock");
            return Reply.Ok(a);
        }

        /// <summary>setFileAuditStatus for each of auditids; datas = how many were decided.</summary>
        public static JObject setFilesAuditStatus(Call c)
        {
            int n = 0;
            foreach (var id in c["auditids"].Split(',')) { c.Args["audit_id"] = id; if ((string)setFileAuditStatus(c)["status"] == "200") n++; }
            return Reply.Ok(n);
        }

        /// <summary>200 with datas = the waiting row when file_id waits for audit, else 201.</summary>
        public static JObject isAuditFile(Call c) { var a = Waiting(c, c["file_id"]); return a == null ? Reply.Fail("201", "") : Reply.Ok(a); }

        /// <summary>datas = how many rows of pi_id wait for auditor.</summary>
        public static JObject getNotAuditNum(Call c) { return Reply.Ok(Mine(c, "auditor").Count(a => (string)a["status"] == "0").ToString()); }

        /// <summary>datas = the rows of pi_id auditor audits (status when given), newest first.</summary>
        public static JObject getMyAuditList(Call c) { return Reply.Ok(new JArray(Mine(c, "auditor").Where(a => c["status"] == "" || (string)a["status"] == c["status"]).Reverse())); }

        /// <summary>datas = the rows of pi_id apper sent, newest first.</summary>
        public static JObject getMyApplyList(Call c) { return Reply.Ok(new JArray(Mine(c, "apper").Reverse())); }

        static System.Collections.Generic.IEnumerable<JObject> Mine(Call c, string who)
        {
            return c.State.Audits.Where(a => (string)a["pi_id"] == c["pi_id"] && ("," + a[who] + ",").Contains("," + c[who] + ","));
        }

        static JObject Waiting(Call c, string id) { return c.State.Audits.FirstOrDefault(a => (string)a["pi_id"] == c["pi_id"] && (string)a["file_id"] == id && (string)a["status"] == "0"); }
    }
}
