// Stand-in for the service's server: UserCenterModel calls (the personal centre: favourites, reminders, used and new files).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class UserCenterModel
    {
        static string S(JObject o, string k) { return o == null ? "" : (string)o[k] ?? ""; }
        static JObject File(State s, string fid) { return s.Files.FirstOrDefault(f => S(f, "file_id") == fid); }

        /// <summary>The user's row for file f (a new one, all off, when none; kept only when add).</summary>
        static JObject Row(State s, string uid, JObject f, bool add)
        {
            var r = s.UserCenter.FirstOrDefault(x => S(x, "user_id") == uid && S(x, "file_id") == S(f, "file_id"));
            if (r != null) return r;
            r = new JObject { ["user_id"] = uid, ["file_id"] = f["file_id"], ["pi_id"] = f["pi_id"], ["proj_id"] = f["proj_id"], ["sub_fav_time"] = "", ["sub_use_time"] = "",
                ["sub_fixed"] = "false", ["sub_fixed_type"] = "", ["sub_fixed_time"] = "", ["sub_fixed_weekday"] = "", ["fixed_read"] = "", ["sub_changetip"] = "false", ["change_read"] = "", ["sub_change_settime"] = "" };
            if (add) s.UserCenter.Add(r);
            return r;
        }

        /// <summary>The user's rows of the files in file_ids.</summary>
        static List<JObject> Rows(Call c)
        {
            var ids = c["file_ids"].Split(',');
            return c.State.UserCenter.Where(r => S(r, "user_id") == c["user_id"] && ids.Contains(S(r, "file_id"))).ToList();
        }

        /// <summary>A file, not deleted, of a project the user is a member of; null otherwise.</summary>
        static JObject Usable(State s, string uid, string fid)
        {
            var f = File(s, fid);
            return f != null && S(f, "del_flag") == "0" && s.ProjectMember(S(f, "proj_id"), uid) != null ? f : null;
        }

        /// <summary>Whether the fixed reminder fell due after it was last read: sub_fixed_time a date and time is due once then; a time of day
        /// daily, or on the weekdays (1 Monday … 7 Sunday, comma list) of sub_fixed_weekday.</summary>
        static bool FixedUnread(State s, JObject r)
        {
            DateTime t, now = s.Now(); string when = S(r, "sub_fixed_time"), days = "," + S(r, "sub_fixed_weekday") + ",";
            if (S(r, "sub_fixed") != "true" || !DateTime.TryParse(when, out t)) return false;
            Func<DateTime, bool> due = d => d <= now && (when.Length > 8 || days == ",," || days.Contains("," + (((int)d.DayOfWeek + 6) % 7 + 1) + ","));
            for (int i = 0; i < 8 && when.Length <= 8 && !due(t); i++) t = t.AddDays(-1);
            return due(t) && string.CompareOrdinal(S(r, "fixed_read"), t.ToString("yyyy-MM-dd HH:mm:ss")) < 0;
        }

        /// <summary>Whether the file changed (modify_time) since its change reminder was last read.</summary>
        static bool ChangeUnread(State s, JObject r) { return S(r, "sub_changetip") == "true" && S(r, "change_read") != S(File(s, S(r, "file_id")), "modify_time"); }

        /// <summary>File_UserCenter: the file's fields and the user's sub_ fields; sub_changetip_point / sub_fixed_point "0" unread, "1" read.</summary>
        static JObject Out(State s, JObject r)
        {
            var o = (JObject)(File(s, S(r, "file_id")) ?? new JObject { ["file_id"] = r["file_id"], ["pi_id"] = r["pi_id"], ["proj_id"] = r["proj_id"], ["type"] = "1", ["del_flag"] = "1" }).DeepClone();
            foreach (var p in r.Properties().Where(p => p.Name.StartsWith("sub_"))) o[p.Name] = p.Value;
            o["sub_changetip_point"] = ChangeUnread(s, r) ? "0" : "1";
            o["sub_fixed_point"] = FixedUnread(s, r) ? "0" : "1";
            return o;
        }

        /// <summary>New files for the user: files of the user's projects (of pi / proj when given) made by others and not used by the user yet.</summary>
        static IEnumerable<JObject> New(State s, string uid, string pi, string proj)
        {
            return s.Files.Where(f => S(f, "type") == "1" && S(f, "del_flag") == "0" && S(f, "create_user") != uid && (pi == "" || S(f, "pi_id") == pi)
                && (proj == "" || S(f, "proj_id") == proj) && s.ProjectMember(S(f, "proj_id"), uid) != null && S(Row(s, uid, f, false), "sub_use_time") == "");
        }

        /// <summary>query_type 1 fixed reminders, 2 change reminders, 3 favourites, 4 used, 5 new files (another: every row), of pi_id / proj_id
        /// when given; top-level fixedCount / changeCount = the unread reminders among the user's rows there.</summary>
        public static JObject getUserCenterDatas(Call c)
        {
            var s = c.State; string uid = c["user_id"], q = c["query_type"], pi = c["pi_id"], proj = c["proj_id"];
            var rows = s.UserCenter.Where(r => S(r, "user_id") == uid && (pi == "" || S(r, "pi_id") == pi) && (proj == "" || S(r, "proj_id") == proj)).ToList();
            var list = q == "5" ? New(s, uid, pi, proj).Select(f => Row(s, uid, f, false)) : rows.Where(r => q == "1" ? S(r, "sub_fixed") == "true"
                : q == "2" ? S(r, "sub_changetip") == "true" : q == "3" ? S(r, "sub_fav_time") != "" : q == "4" ? S(r, "sub_use_time") != "" : true);
            var reply = Reply.Ok(new JArray(list.Select(r => Out(s, r))));
            reply["fixedCount"] = rows.Count(r => FixedUnread(s, r));
            reply["changeCount"] = rows.Count(r => ChangeUnread(s, r));
            return reply;
        }

        /// <summary>datas = the user's File_UserCenter of file_id (201 when there is no such file).</summary>
        public static JObject getUserCenterDatasByFileIdAndUserId(Call c)
        {
            var f = File(c.State, c["file_id"]);
            return f == null ? Reply.Fail("201", "文件不存在") : Reply.Ok(Out(c.State, Row(c.State, c["user_id"], f, false)));
        }

        /// <summary>Favourites a file of one of the user's projects (201 otherwise); datas = its File_UserCenter.</summary>
        public static JObject addFavoriteFile(Call c)
        {
            var s = c.State; var f = Usable(s, c["user_id"], c["file_id"]);
            if (f == null) return Reply.Fail("201", "无权收藏该文件");
            var r = Row(s, c["user_id"], f, true);
            r["sub_fav_time"] = s.Millis();
            return Reply.Ok(Out(s, r));
        }

        /// <summary>Records that the user used (opened) a file of one of the user's projects (201 otherwise); datas = its File_UserCenter.</summary>
        public static JObject addOrUpdateSubUsedFile(Call c)
        {
            var s = c.State; var f = Usable(s, c["user_id"], c["file_id"]);
            if (f == null) return Reply.Fail("201", "文件不存在");
            var r = Row(s, c["user_id"], f, true);
            r["sub_use_time"] = s.Millis();
            return Reply.Ok(Out(s, r));
        }

        public static JObject cancelFavFilesInfo(Call c)
        {
            foreach (var r in Rows(c)) r["sub_fav_time"] = "";
            return Reply.Ok("");
        }

        /// <summary>opera_type "1" the fixed reminders, "2" the change reminders (another: both) of file_ids read as of now.</summary>
        public static JObject setFileTipRead(Call c) { return Tip(c, true); }

        /// <summary>As setFileTipRead, back to unread.</summary>
        public static JObject setFileTipUnRead(Call c) { return Tip(c, false); }

        static JObject Tip(Call c, bool read)
        {
            var s = c.State; string op = c["opera_type"];
            foreach (var r in Rows(c))
            {
                if (op != "2") r["fixed_read"] = read ? s.Stamp() : "";
                if (op != "1") r["change_read"] = read ? S(File(s, S(r, "file_id")), "modify_time") : "";
            }
            return Reply.Ok("");
        }

        /// <summary>Top-level tipsCount = how many of file_ids have an unread reminder.</summary>
        public static JObject hasFixedOrChangeTip(Call c)
        {
            var reply = Reply.Ok("");
            reply["tipsCount"] = Rows(c).Count(r => FixedUnread(c.State, r) || ChangeUnread(c.State, r));
            return reply;
        }

        /// <summary>Sets the reminders of file_ids (files of the user's projects; 201 when none is): sub_fixed "true" with sub_fixed_type, _time and
        /// _weekday; sub_changetip "true" tells of changes from now on; datas = their File_UserCenter rows.</summary>
        public static JObject addOrUpdateFileTip(Call c)
        {
            var s = c.State; string uid = c["user_id"];
            var rows = c["file_ids"].Split(',').Select(id => Usable(s, uid, id)).Where(f => f != null).Select(f => Row(s, uid, f, true)).ToList();
            if (rows.Count == 0) return Reply.Fail("201", "无权设置该文件的提醒");
            foreach (var r in rows)
            {
                foreach (var k in new[] { "sub_fixed", "sub_fixed_type", "sub_fixed_time", "sub_fixed_weekday" }) r[k] = c[k];
                r["fixed_read"] = s.Stamp();
                if (S(r, "sub_changetip") != "true" && c["sub_changetip"] == "true") { r["change_read"] = S(File(s, S(r, "file_id")), "modify_time"); r["sub_change_settime"] = s.Millis(); }
                r["sub_changetip"] = c["sub_changetip"];
            }
            return Reply.Ok(new JArray(rows.Select(r => Out(s, r))));
        }

        /// <summary>Drops the user's rows of deleted (or vanished) files.</summary>
        public static JObject clearDeleteFiles(Call c)
        {
            var s = c.State;
            s.UserCenter.RemoveAll(r => S(r, "user_id") == c["user_id"] && S(File(s, S(r, "file_id")) ?? new JObject { ["del_flag"] = "1" }, "del_flag") != "0");
            return Reply.Ok("");
        }

        /// <summary>datas = the user's new files of pi_id / proj_id (File_info rows).</summary>
        public static JObject getNewFiles(Call c) { return Reply.Ok(new JArray(New(c.State, c["user_id"], c["pi_id"], c["proj_id"]).Select(f => f.DeepClone()))); }
    }
}
