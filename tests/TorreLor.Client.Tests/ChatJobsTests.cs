/*
 * Exercises chat, message lists, unread counts and notifications through the client's page calls,
 * with u1002's side acted out directly on the server state S. Open gives each test a fresh
 * workspace and project shared by u1001 and u1002, waits for the local cache to list it and
 * switches the chat panel to it. Messages from u1002 are made on the server with BobSays or
 * S.AddMessage. Results are read from the JS calls the client makes to its page (Js after a mark,
 * with Args to parse their arguments), from S.Messages and State.UnreadCount, and from the local
 * Msg_info table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Common.store;
using TorreLor.Dapper;
using TorreLor.Model;
using TorreLor.Server;
using Xunit;

namespace TorreLor.Client.Tests
{
    // Chat, message lists, unread counts and notifications; bob (u1002) is played by the server.
    public class ChatJobsTests
    {
        static State S { get { return TestServer.Host.State; } }
        /// <summary>
        /// M(name, arg1, …) forwards the call name and the remaining strings to TestClient.Call,
        /// with an empty first argument.
        /// </summary>
        static string M(params string[] a) { return TestClient.Call("", a[0], a.Skip(1).ToArray()); }
        static string Js(int mark, string text) { return TestClient.Js(mark, text); }
        /// <summary>
        /// Takes the text between the first '(' and the last ')' of a recorded JS call and parses
        /// it as a JSON array, so cstojs_SetMsgNum("5") gives ["5"]. Arguments that hold JSON come
        /// back as strings to parse again.
        /// </summary>
        static JArray Args(string js) { int i = js.IndexOf('('); return JArray.Parse("[" + js.Substring(i + 1, js.LastIndexOf(')') - i - 1) + "]"); }
        static Form[] Forms() { return (Form[])TestClient.Main.Invoke(new Func<Form[]>(() => Application.OpenForms.Cast<Form>().ToArray())); }
        static void Until(Func<bool> ok, int s = 30) { for (int i = 0; i < s * 20 && !ok(); i++) Thread.Sleep(50); Assert.True(ok()); }
        /// <summary>
        /// Builds compact JSON {"type":"text","content":t}, the shape in which a text chat message
        /// is sent.
        /// </summary>
        static string Text(string t) { return new JObject { ["type"] = "text", ["content"] = t }.ToString(Newtonsoft.Json.Formatting.None); }
        /// <summary>
        /// Copies this project's chat rows (data_type "1") under the lock, oldest first, so callers
        /// can read the copy without holding S.
        /// </summary>
        static List<JObject> Chat(string proj) { lock (S) return S.Messages.Where(m => (string)m["proj_id"] == proj && (string)m["data_type"] == "1").ToList(); }

        // A workspace and project of alice's with bob as member, in alice's local cache; the chat panel switched to it.
        static Project Open()
        {
            Project p;
            lock (S)
            {
                // A random name keeps each test's workspace apart in the lists.
                var w = S.CreateWorkspace("u1001", "ws" + Guid.NewGuid().ToString("N").Substring(0, 8), "", "", "", false);
                p = S.CreateProject(w.pi_id, "u1001", "chat", "", "2");
                // Both rows are active (WorkspaceMember's status defaults to "1"), which is what
                // the WorkspaceMember and ProjectMember lookups require.
                S.WorkspaceMembers.Add(new WorkspaceMember { pi_id = w.pi_id, user_id = "u1002", role_id = "r" });
                S.ProjectMembers.Add(new ProjectMember { pi_id = w.pi_id, proj_id = p.proj_id, user_id = "u1002", role_id = "r", status = "1" });
            }
            // Runs the cache refresh up to 30 times, 500 ms apart (about 15 s), until the local
            // workspace list includes the new pi_id.
            for (int i = 0; i < 30 && !M("CS_Main_GetLocalPIList").Contains(p.pi_id); i++) { Cache.initCacheDatas(null); Thread.Sleep(500); }
            int m = TestClient.Mark();
            // Switches the chat panel to the project and waits for its list to load, so each test
            // starts on its own project.
            M("CS_Main_ChangeGroupMsg", p.proj_id, p.pi_id);
            Js(m, "cstojs_LoadFaileOrSuccessMessageList(");
            return p;
        }

        // What bob's client sends: MsgInfoModel.sendMsg as u1002 on the server, which pushes it to the project's other members.
        static JObject BobSays(Project p, string text)
        {
            var args = new JObject { ["send_id"] = "u1002", ["pi_id"] = p.pi_id, ["proj_id"] = p.proj_id, ["content"] = text, ["type"] = "text", ["accept_id"] = "" };
            // Call bundles the host, state and arguments for the server handler, which runs under
            // lock (S) like the tests' own changes.
            lock (S) return TorreLor.Server.Models.MsgInfoModel.sendMsg(new Call { Host = TestServer.Host, State = S, Args = args });
        }

        /// <summary>
        /// Sends as u1001 and returns the page call that answers. Content gets a new-message call;
        /// an empty send gets cstojs_FeedbackOfsendMesg and adds nothing to S.
        /// </summary>
        static string Send(Project p, string content, string type = "text")
        {
            int m = TestClient.Mark();
            M("CS_Main_SendMsg", "", "", content, type, "", "", p.pi_id);
            return Js(m, content == "" ? "cstojs_FeedbackOfsendMesg(" : "cstojs_AddNewGroupMessage(");
        }

        /// <summary>
        /// A send by u1001 raises u1002's unread count by one, because State.Unread counts another
        /// member's unread chat. Setting u1001's membership status to "0" makes S.ProjectMember
        /// miss that user, so the server refuses the send. The client then keeps the message in
        /// Msg_info with Status '2', where it can be resent or deleted.
        /// </summary>
        [Fact]
        public void TextReachesTheOtherMemberAnEmptyOneIsRefusedAndAFailedOneIsKeptAndResent()
        {
            var p = Open();
            int bobUnread; lock (S) bobUnread = S.UnreadCount("u1002");
            // The message passed to the page carries the bare text, not the JSON that Text built.
            Assert.Equal("hi bob", (string)JObject.Parse((string)Args(Send(p, Text("hi bob")))[0])["content"]);
            lock (S) Assert.Equal(bobUnread + 1, S.UnreadCount("u1002"));
            Send(p, "");
            // The pause gives any late row time to appear before Single checks that only the first
            // message is there.
            Thread.Sleep(1000);
            Assert.Single(Chat(p.proj_id));

            // Refused by the server (alice out of the project): kept as a failed send in Msg_info and listed so.
            ProjectMember me; lock (S) { me = S.ProjectMember(p.proj_id, "u1001"); me.status = "0"; }
            int m = TestClient.Mark();
            M("CS_Main_SendMsg", "", "", Text("again"), "text", "", "", p.pi_id);
            Assert.Contains("sendedFaile", Js(m, "cstojs_LoadRightMessageList("));
            var db = TestClient.Main.PersonalDB;
            // Status '2' is the local mark of a failed send, and Single checks that the project
            // has exactly one.
            var failed = db.DbConnecttion.Query<Msg_info>("select * from Msg_info where Proj_id=@p and Status='2'", new { p = p.proj_id }).Single();
            Assert.Equal("again", (string)JObject.Parse(M("CS_Main_GetReSendFaileMsg", failed.Id.ToString()))["Content"]);
            lock (S) me.status = "1";
            m = TestClient.Mark();
            M("CS_Main_ReSendFaileMsg", failed.Id.ToString(), Text("again"));
            // On success the page is told to drop the failed entry by its local id, and the
            // Msg_info row is deleted, as checked below.
            Js(m, "cstojs_DeletElementOfSdMsgFaile(\"" + failed.Id + "\")");
            Until(() => Chat(p.proj_id).Any(x => (string)x["content"] == "again"));
            Assert.Empty(db.DbConnecttion.Query<Msg_info>("select * from Msg_info where Proj_id=@p", new { p = p.proj_id }));
            // A failed one may also be dropped.
            lock (S) me.status = "0";
            m = TestClient.Mark();
            M("CS_Main_SendMsg", "", "", Text("drop"), "text", "", "", p.pi_id);
            Js(m, "cstojs_LoadRightMessageList(");
            lock (S) me.status = "1";
            failed = db.DbConnecttion.Query<Msg_info>("select * from Msg_info where Proj_id=@p", new { p = p.proj_id }).Single();
            Assert.Equal(failed.Id.ToString(), M("CS_Main_DeletSendFaileMsg", failed.Id.ToString()));
            // The first delete answers the id; a second delete of the same id answers "" because
            // the row is already gone.
            Assert.Equal("", M("CS_Main_DeletSendFaileMsg", failed.Id.ToString()));
        }

        /// <summary>
        /// The image is copied to where MsgSendimg leaves images and then sent. Fetched from
        /// OssChatMsgImageUrl under the project's image path plus its name, it must equal the PNG
        /// byte for byte.
        /// </summary>
        [Fact]
        public void AnImageIsSentThroughStorageServedBackAndOpenedFromTheServer()
        {
            var p = Open();
            string png = Path.GetTempPath() + Guid.NewGuid().ToString("N") + ".png";
            using (var b = new System.Drawing.Bitmap(400, 100)) b.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            // The image as MsgSendimg leaves it in message\image (its file dialog is played in the demonstration, not here).
            string name = Guid.NewGuid().ToString("N") + ".png", dir = Path.Combine(Application.StartupPath, "message", "image");
            Directory.CreateDirectory(dir);
            File.Copy(png, Path.Combine(dir, name));
            var content = new JObject { ["type"] = "image", ["content"] = "<img src=\"" + name + "\">", ["images"] = new JArray(new JObject { ["name"] = name, ["src"] = "" }) };
            Send(p, content.ToString(Newtonsoft.Json.Formatting.None), "image");
            // The storage key drops any leading '/' from the path that getProjMsgImgPath builds.
            string key = (Store.getProjMsgImgPath(p.pi_id, p.proj_id) + name).TrimStart('/');
            using (var wc = new WebClient()) Assert.Equal(File.ReadAllBytes(png), wc.DownloadData(ConstOperation.OssChatMsgImageUrl + key));

            // Opened from the server once gone from the folder (image names only; ../ stays out of it).
            File.Delete(Path.Combine(dir, name));
            M("CS_Main_OpenImage", "../" + name, "m1", "download");
            Until(() => File.Exists(Path.Combine(dir, name)));
            M("CS_Main_ProjectIsOpen", "open");
        }

        /// <summary>
        /// Twenty-two messages from u1002 reach the client, and reading the project lowers the
        /// unread count by exactly 22. The panel then holds the newest 20, and the page before them
        /// holds the remaining 22 − 20 = 2, oldest first.
        /// </summary>
        [Fact]
        public void BobsMessageArrivesItsUnreadCountGoesUpAndDownAsReadAndOlderPagesLoad()
        {
            var p = Open();
            int m = TestClient.Mark();
            for (int i = 0; i < 22; i++) BobSays(p, "hello " + i);
            Js(m, "hello 21");
            // Asks the client for the workspace's unread number and returns the first argument of
            // the cstojs_SetMsgNum it answers with.
            Func<string> count = () => { int n = TestClient.Mark(); M("CS_Main_UpLeftTreeUnreadNum", p.pi_id); return (string)Args(Js(n, "cstojs_SetMsgNum("))[0]; };
            // The server's count for u1001, taken after all 22 have arrived, is the number the
            // client must show.
            int before; lock (S) before = S.UnreadCount("u1001");
            Assert.Equal(before.ToString(), count());
            m = TestClient.Mark();
            // Marks the project's messages read. The client answers with the home status call and
            // then a new cstojs_SetMsgNum, both after the same mark.
            M("CS_Main_UpdateMsgStatus", p.pi_id, p.proj_id, "", "upProMsg", p.pi_id, "false");
            Js(m, "cstojs_upHomeMsgStatusAndNum(\"\", \"" + p.pi_id);
            Assert.Equal((before - 22).ToString(), (string)Args(Js(m, "cstojs_SetMsgNum("))[0]);
            // A card's type changes once acted on (msg_id, pi_id, type, send_id).
            string id = (string)Chat(p.proj_id)[0]["msg_id"];
            // Row 0 is "hello 0", sent by u1002. The change is accepted ("true") with u1002 as
            // send_id and refused ("false") with u1001.
            Assert.Equal(new[] { "true", "false" }, new[] { M("CS_Main_UpdateMsgType", id, p.pi_id, "agree", "u1002"), M("CS_Main_UpdateMsgType", id, p.pi_id, "agree", "u1001") });
            Assert.Equal("agree", (string)Chat(p.proj_id)[0]["type"]);

            // The panel loads the newest 20; the page before them holds the first 2.
            m = TestClient.Mark();
            M("CS_Main_ChangeGroupMsg", p.proj_id, p.pi_id);
            // Argument 0 holds the loaded rows, and argument 3 holds the project's total of 22.
            var first = Args(Js(m, "cstojs_LoadFaileOrSuccessMessageList("));
            Assert.Equal(new[] { "20", "22" }, new[] { JObject.Parse((string)first[0])["datas"].Count().ToString(), (string)first[3] });
            m = TestClient.Mark();
            // Asks for the page before the oldest loaded row.
            M("CS_Main_AddRightMesg", "", "");
            var old = JObject.Parse((string)Args(Js(m, "cstojs_LoadRightMessageList("))[0]);
            Assert.Equal(new[] { "hello 0", "hello 1" }, old["datas"].Select(x => (string)x["content"]));
            // A discussion on a file lists the messages on it only.
            lock (S) S.AddMessage("1", p.pi_id, p.proj_id, "u1002", "", "text", "on the file", new JObject { ["opera_id"] = "f1" });
            m = TestClient.Mark();
            M("CS_Main_Taolun", p.proj_id, p.pi_id, "f1");
            Assert.Equal(new[] { "on the file" }, JObject.Parse((string)Args(Js(m, "cstojs_LoadFaileOrSuccessMessageList("))[0])["datas"].Select(x => (string)x["content"]));
            m = TestClient.Mark();
            // An existing msg_id answers "200"; a list with an unknown id added answers "201".
            M("CS_Main_ExtractMsgInfo", p.pi_id, p.proj_id, id);
            M("CS_Main_ExtractMsgInfo", p.pi_id, p.proj_id, id + ",nosuch");
            Js(m, "cstojs_ExtractMsgInfoResult(\"200\")"); Js(m, "cstojs_ExtractMsgInfoResult(\"201\")");

            // The home list of the workspace's personal messages: the newest 20 by the queue, the older ones by the server.
            lock (S) for (int i = 0; i < 21; i++) S.AddMessage("2", p.pi_id, p.proj_id, "u1002", "u1001", "text", "note " + i, null);
            m = TestClient.Mark();
            M("CS_Main_ChangeHomeMsg", p.pi_id);
            Js(m, "cstojs_LoadHomeMsg(");
            m = TestClient.Mark();
            M("CS_Main_AddHomeMsgOld", "personMesg");
            var home = Args(Js(m, "cstojs_LoadHomeMsg("));
            Assert.Equal(new[] { "note 0" }, JObject.Parse((string)home[0])["datas"].Select(x => (string)x["content"]));
            Assert.Equal("getPiHomeHistory", (string)home[3]);
        }

        /// <summary>
        /// With the main window shown, CS_Main_JudgeWindowMin answers "false" and mid0 is not
        /// tipped. A balloon for mid1 from u1002 is queued and sets hasNoreadMessage, while mid2
        /// from u1001 itself is not queued. Cs_Main_CancelFilcker for the project then removes
        /// mid1.
        /// </summary>
        [Fact]
        public void AnotherUsersMessageIsTippedAndFlashesUntilReadButNotOnesOwnNorWhileTheWindowIsShown()
        {
            var main = TestClient.Main;
            var notify = FrmNotify.GetInstance();
            Func<string, string, string> msg = (id, from) => new JObject { ["content"] = "ping", ["type"] = "text", ["pi_id"] = "pi1", ["proj_id"] = "pr1", ["msg_id"] = id, ["send_id"] = from }.ToString();
            // Reads FrmNotify's private messages list by reflection to see whether a message id is
            // queued.
            Func<string, bool> tipped = id => ((List<MessageBody>)typeof(FrmNotify).GetField("messages", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(notify)).Any(x => x.ID == id);
            Assert.Equal("false", M("CS_Main_JudgeWindowMin", msg("mid0", "u1002")));
            M("CS_Main_ShowBalloonTip", msg("mid1", "u1002"));
            M("CS_Main_ShowBalloonTip", msg("mid2", "u1001"));
            Until(() => tipped("mid1") && main.hasNoreadMessage);
            Assert.False(tipped("mid0") || tipped("mid2"));
            M("Cs_Main_CancelFilcker", "pi1", "pr1", "upPersonOneMsg", "false");
            Until(() => !tipped("mid1"));
        }

        /// <summary>
        /// The do-not-disturb value lands in the local record for u1001 and is then restored ("0"
        /// when it was empty). CS_Main_SetCustomStatus answers "false" while the server user has no
        /// staff value, and "true", setting staff_status, once it has one.
        /// </summary>
        [Fact]
        public void DoNotDisturbIsKeptLocallyAndBusyIsSetForStaffOnly()
        {
            var main = TestClient.Main;
            string old = main.main_disturb;
            M("CS_Main_SetUserDisturb", "1");
            Assert.Equal("1", main.getUserDisturb("u1001").disturb);
            M("CS_Main_SetUserDisturb", old == "" ? "0" : old);
            Assert.Equal("false", M("CS_Main_SetCustomStatus", "1"));
            var alice = S.User("u1001");
            lock (S) alice.staff = "node";
            try
            {
                Assert.Equal("true", M("CS_Main_SetCustomStatus", "1"));
                Assert.Equal("1", alice.staff_status);
            }
            finally { lock (S) { alice.staff = ""; alice.staff_status = "0"; } }
        }
    }
}
