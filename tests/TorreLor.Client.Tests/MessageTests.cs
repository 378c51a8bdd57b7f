/*
 * Tests the client's chat path through the test server's queue relay. Start reads FrmMain's
 * private msgInfo and messageService by reflection once and keeps them in static fields shared by
 * every test. Rec feeds a raw queue message into FrmMain's private RecMessage, as the program does
 * when one arrives. Each test sends or seeds a message, then polls the local database, the
 * recorded script lines or the shared MessageInfo until the result appears.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TorreLor.Client.Common;
using TorreLor.Client.Module.msginfo;
using TorreLor.Client.model.msginfo;
using TorreLor.Dapper;
using TorreLor.Message;
using TorreLor.Model;
using TorreLor.Server;
using Xunit;

namespace TorreLor.Client.Tests
{
    public class MessageTests
    {
        const BindingFlags Priv = BindingFlags.Instance | BindingFlags.NonPublic;
        static FrmMain main;
        static MQMessageService service;
        static MessageInfo info;
        static string mq;

        // alice's running program, with the message objects Main_Load and bw_initSystem made.
        static void Start()
        {
            // Later calls reuse the objects cached by the first call.
            if (main != null) return;
            main = TestClient.Main;
            mq = "tcp://127.0.0.1:" + TestServer.Host.QueuePort;
            info = (MessageInfo)typeof(FrmMain).GetField("msgInfo", Priv).GetValue(main);
            service = (MQMessageService)typeof(FrmMain).GetField("messageService", Priv).GetValue(main);
        }

        static void Rec(string m) { typeof(FrmMain).GetMethod("RecMessage", Priv).Invoke(main, new object[] { m, "" }); }

        static void Until(Func<bool> done)
        {
            // Polls at most 300 × 50 ms, about 15 s, and the final assertion re-checks.
            for (int i = 0; i < 300 && !done(); i++) Thread.Sleep(50);
            Assert.True(done());
        }

        // A workspace and project of alice's with bob as member.
        static Project Project()
        {
            var s = TestServer.Host.State;
            lock (s)
            {
                var w = s.CreateWorkspace("u1001", "ws", "", "", "", false);
                var p = s.CreateProject(w.pi_id, "u1001", "chat", "", "2");
                // u1002 is added as a joined member, so chats in this project are relayed to that
                // user.
                s.ProjectMembers.Add(new ProjectMember { pi_id = w.pi_id, proj_id = p.proj_id, user_id = "u1002", role_id = "r", status = "1" });
                return p;
            }
        }

        [Fact]
        public void ChatSentReachesTheOtherMemberAndIsCachedAsChat()
        {
            Start();
            var p = Project();
            var bob = new MessageCore(mq, mq);
            // Whatever reaches u1002's link is passed to the program's RecMessage, so the row
            // cached locally is the one the relay delivered to the other member.
            bob.onReceive += m => Rec(m);
            bob.Send("{\"user_id\":\"u1002\"}"); // names the link's user to the relay

            service.SendChat(new Msg_InfoEx { Pi_id = p.pi_id, Proj_id = p.proj_id, Type = "text", File_name = "", Content = "{\"type\":\"text\",\"content\":\"hi <b>bob</b>\"}" });

            Until(() => main.PersonalDB.Query<Msg_cache>().Any(m => m.proj_id == p.proj_id));
            var row = main.PersonalDB.Query<Msg_cache>().Single(m => m.proj_id == p.proj_id);
            // The cached text has the HTML tags removed from the content, and data_type is "1".
            Assert.Equal(new[] { p.proj_id, "u1001", "hi bob", "1" }, new[] { row.proj_id, row.send_id, row.scontent, row.data_type });
            // The local chat search bounds send_time by the day.
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            int mark = TestClient.Mark();
            // Both date bounds are today, so the search covers the row cached just above.
            new ReceiveMessage().queryChatRecord(main.PersonalDB, p.pi_id, p.proj_id, today, today, "", "0", "10", "text", "");
            Assert.EndsWith(", \"1\")", TestClient.Js(mark, "cstojs_GetLoaclChatResult("));
        }

        [Fact]
        public void GroupListCommandIsAnsweredWithThePageTheGroupLoadReads()
        {
            Start();
            var p = Project();
            string id;
            // Seeds one server message in the project from u1002 and keeps its id.
            lock (TestServer.Host.State) id = (string)TestServer.Host.State.AddMessage("1", p.pi_id, p.proj_id, "u1002", "", "text", "x", null)["msg_id"];

            int mark = TestClient.Mark();
            service.ChangeGroup(p.proj_id, p.pi_id);

            // The group load ends with a script call whose last arguments are "init" and "1".
            // After it, MessageInfo's right page starts at the seeded message with page index "2".
            TestClient.Js(mark, "\"init\", \"1\")");
            Assert.Equal(new[] { id, "2" }, new[] { info.MsgInfoEx.RightPageID, info.MsgInfoEx.RightPageIndex });
        }

        [Fact]
        public void OnlineStatusReadsTheMapOfUsersOnline()
        {
            Start();
            int mark = TestClient.Mark();
            // A second online connection, for u1002, makes the pushed online map list both users
            // with status "1".
            new UserOnLine("127.0.0.1", TestServer.Host.OnlinePort).Start("u1002");

            Until(() => TestClient.Lines(mark).Any(l => l.StartsWith("js: cstojs_useronline(") && l.Contains("\\\"u1001\\\":\\\"1\\\"") && l.Contains("\\\"u1002\\\":\\\"1\\\"")));
        }
    }
}
