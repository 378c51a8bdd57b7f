// Stand-in for the service's server: FileLockModel calls (State.Locks: {pi_id, proj_id, file_id, user_id, lock_type, lock_time}).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class FileLockModel
    {
        /// <summary>Locks the live file file_id for user_id (lock_type); datas = the lock. 201 when it is gone or another user holds it.</summary>
        public static JObject addFileLock(Call c)
        {
            var s = c.State;
            var f = s.Files.FirstOrDefault(x => (string)x["pi_id"] == c["pi_id"] && (string)x["file_id"] == c["file_id"] && (string)x["del_flag"] == "0");
            if (f == null) return Reply.Fail("201", "文件不存在");
            var l = Lock(c, c["file_id"]);
            if (l != null && (string)l["user_id"] != c["user_id"]) return Reply.Fail("201", "文件已被他人锁定");
            if (l == null) s.Locks.Add(l = new JObject { ["pi_id"] = c["pi_id"], ["proj_id"] = f["proj_id"], ["file_id"] = c["file_id"], ["user_id"] = c["user_id"], ["lock_type"] = c["lock_type"], ["lock_time"] = s.Millis() });
            Notify(c, "7", l);
            return Reply.Ok(l);
        }

        /// <summary>Removes the locks of file_id (a comma list); 202 (none removed) when one is held by another user than user_id.</summary>
        public static JObject removeFileLock(Call c)
        {
            var locks = c["file_id"].Split(',').Select(id => Lock(c, id)).Where(l => l != null).ToList();
            if (locks.Any(l => (string)l["user_id"] != c["user_id"])) return Reply.Fail("202", "您不是锁定者，不能解锁");
            c.State.Locks.RemoveAll(locks.Contains);
            if (locks.Count > 0) Notify(c, "8", new JObject { ["pi_id"] = c["pi_id"], ["proj_id"] = locks[0]["proj_id"], ["file_id"] = c["file_id"], ["user_id"] = c["user_id"] });
            return Reply.Ok("");
        }

        /// <summary>datas = the lock of file_id; 201 (code "false") when it is not locked.</summary>
        public static JObject getFileLockInfo(Call c) { var l = Lock(c, c["file_id"]); return l == null ? Reply.Fail("201", "文件未锁定") : Reply.Ok(l); }

        /// <summary>datas = the locks of file_ids; 201 when none is locked.</summary>
        public static JObject getFileLockInfos(Call c)
        {
            var locks = c["file_ids"].Split(',').Select(id => Lock(c, id)).Where(l => l != null).ToList();
            return locks.Count == 0 ? Reply.Fail("201", "文件未锁定") : Reply.Ok(new JArray(locks));
        }

        /// <summary>200 with datas = the lock when file_id is locked, else 201.</summary>
        public static JObject isLockFile(Call c) { return getFileLockInfo(c); }

        /// <summary>200 when one of file_ids, or a file below one of them, is locked; else 201.</summary>
        public static JObject hasLockFile(Call c)
        {
            var s = c.State;
            var rows = s.Files.Where(f => (string)f["pi_id"] == c["pi_id"] && (string)f["del_flag"] == "0" && c["file_ids"].Split(',').Contains((string)f["file_id"]));
            return rows.SelectMany(f => FileInfoModel.Tree(s, f)).Any(f => Lock(c, (string)f["file_id"]) != null) ? Reply.Ok("") : Reply.Fail("201", "没有锁定的文件");
        }

        /// <summary>201 when one of file_id (a comma list) is not locked (any more), else 200.</summary>
        public static JObject hasUnlockFile(Call c) { return c["file_id"].Split(',').Any(id => Lock(c, id) == null) ? Reply.Fail("201", "有已解锁的文件") : Reply.Ok(""); }

        /// <summary>datas = the locks in pi_id and proj_id.</summary>
        public static JObject getLockList(Call c) { return Reply.Ok(new JArray(c.State.Locks.Where(l => (string)l["pi_id"] == c["pi_id"] && (string)l["proj_id"] == c["proj_id"]))); }

        static JObject Lock(Call c, string id) { return c.State.Locks.FirstOrDefault(l => (string)l["pi_id"] == c["pi_id"] && (string)l["file_id"] == id); }

        static void Notify(Call c, string type, JObject l) { c.Host.Relay.Notify(c.State.ProjectUsers((string)l["proj_id"]), "4", type, l); }
    }
}
