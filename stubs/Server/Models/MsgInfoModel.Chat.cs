// Stand-in for the service's server: MsgInfoModel message lists, read status and types.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorreLor.Server.Models
{
    public static partial class MsgInfoModel
    {
        const int PageSize = 20;

        /// <summary>An older page of a project's chat (AddGroupHistory); top-level right_pageindex is the page given, datas the messages.</summary>
        public static JObject getMsgList(Call c)
        {
            var s = c.State; string uid = c["user_id"], proj = c["proj_id"], opera = c["opera_id"];
            var pm = s.ProjectMember(proj, uid);
            if (pm == null || pm.pi_id != c["pi_id"]) return Reply.Fail("301", "不是项目成员");
            int index; if (!int.TryParse(c["right_pageindex"], out index)) index = 2;
            string key = c["search_mesg"] == "true" ? c["key_word"] : "";
            var rows = s.Messages.Where(m => (string)m["data_type"] == "1" && (string)m["proj_id"] == proj && (opera == "" || (string)m["opera_id"] == opera) && ((string)m["content"]).Contains(key)).ToList();
            var page = State.PageBefore(rows, c["right_pageid"], index.ToString(), PageSize);
            var r = Reply.Ok(new JArray(page));
            r["right_pageindex"] = index; r["extend"] = page.Count > 0 ? page[0]["msg_id"] : ""; r["msg_count"] = rows.Count.ToString();
            return r;
        }

        /// <summary>An older page of the personal messages to user_id (of workspace pi_id when given; status "0" the unread ones).</summary>
        public static JObject getPiHomeMsgList(Call c) { return HomePage(c, "2", "pageId", "pageindex", "piDBQueryStatus", "getPiHomeMsgList"); }

        /// <summary>An older page of the system messages to user_id (status "0" the unread ones).</summary>
        public static JObject getComHomeMsgList(Call c) { return HomePage(c, "3", "com_pageId", "comPageindex", "commonDBQueryStatus", "getComHomeMsgList"); }

        static JObject HomePage(Call c, string dataType, string pageId, string pageIndex, string queried, string method)
        {
            var s = c.State; string uid = c["user_id"], pi = c["pi_id"], st = c["status"];
            if (s.User(uid) == null) return Reply.Fail("201", "用户不存在");
            var rows = s.Messages.Where(m => (string)m["data_type"] == dataType && State.ToUser(m, uid) && (dataType == "3" || pi == "" || (string)m["pi_id"] == pi) && (st != "0" || (string)m["status"] == "0")).ToList();
            int index; if (!int.TryParse(c[pageIndex], out index)) index = 2;
            var page = State.PageBefore(rows, c[pageId], index.ToString(), PageSize);
            var r = Reply.Ok(new JArray(Enumerable.Reverse(page)));
            r["extend"] = new JObject { ["serverMethod"] = method, [queried] = true, [pageIndex] = index, [pageId] = page.Count > 0 ? page[0]["msg_id"] : "", ["dateFlag"] = s.Stamp() };
            return r;
        }

        /// <summary>
        /// Marks messages read by user_id as type says: upPersonOneMsg / upCommonOneMsg the message msg_id, upPiMsg the personal messages and
        /// chats of workspace pi_id, upProMsg those of project proj_id, upAllComMsg the system messages; datas = the user's unread count.
        /// </summary>
        public static JObject updateMsgStatus(Call c)
        {
            var s = c.State; string uid = c["user_id"], type = c["type"];
            Func<JObject, bool> which;
            if (type == "upPersonOneMsg" || type == "upCommonOneMsg") which = m => (string)m["msg_id"] == c["msg_id"];
            else if (type == "upPiMsg") which = m => (string)m["pi_id"] == c["pi_id"] && (string)m["data_type"] != "3";
            else if (type == "upProMsg") which = m => (string)m["proj_id"] == c["proj_id"] && (string)m["data_type"] != "3";
            else if (type == "upAllComMsg") which = m => (string)m["data_type"] == "3";
            else return Reply.Fail("201", "未知的类型");
            var rows = s.Messages.Where(m => which(m) && s.Unread(m, uid)).ToList();
            if ((type == "upPersonOneMsg" || type == "upCommonOneMsg") && !s.Messages.Any(m => which(m) && (State.ToUser(m, uid) || s.ProjectMember((string)m["proj_id"], uid) != null)))
                return Reply.Fail("201", "消息不存在");
            foreach (var m in rows) s.MarkRead(m, uid);
            return Reply.Ok(s.UnreadCount(uid).ToString());
        }

        /// <summary>Marks the message msg_id (an @ message to several users) read by user_id; datas = the user's unread count.</summary>
        public static JObject updateMongoMsgStatus(Call c)
        {
            var s = c.State; string uid = c["user_id"];
            var m = s.Messages.FirstOrDefault(x => (string)x["msg_id"] == c["msg_id"] && s.Unread(x, uid));
            if (m != null) s.MarkRead(m, uid);
            return Reply.Ok(s.UnreadCount(uid).ToString());
        }

        /// <summary>Changes the type of the message msg_id of workspace pi_id sent by send_id (a card in the chat, once acted on).</summary>
        public static JObject updateMsgType(Call c)
        {
            var m = c.State.Messages.FirstOrDefault(x => (string)x["msg_id"] == c["msg_id"] && (string)x["pi_id"] == c["pi_id"] && (string)x["send_id"] == c["send_id"]);
            if (m == null) return Reply.Fail("201", "消息不存在");
            m["type"] = c["type"];
            return Reply.Ok(m);
        }

        /// <summary>The messages msgIds (comma-separated) of project proj_id, for a member of it; datas = those messages.</summary>
        public static JObject extractMsgInfo(Call c)
        {
            var s = c.State;
            var pm = s.ProjectMember(c["proj_id"], c["user_id"]);
            if (pm == null || pm.pi_id != c["pi_id"]) return Reply.Fail("301", "不是项目成员");
            var ids = c["msgIds"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var rows = s.Messages.Where(m => (string)m["proj_id"] == c["proj_id"] && ids.Contains((string)m["msg_id"])).ToList();
            if (ids.Length == 0 || rows.Count != ids.Length) return Reply.Fail("201", "消息不存在");
            return Reply.Ok(new JArray(rows));
        }
    }
}
