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
        static StringWriter page;
        static string mq;

        // alice's program as Main_Load and bw_initSystem join it: message objects, page, queue link routed to RecMessage.
        static void Start()
        {
            if (main != null) return;
            mq = "tcp://127.0.0.1:" + TestServer.Host.QueuePort;
            ConstOperation.User_Id = "u1001";
            main = FrmMain.GetInstance();
            main.PersonalDB = DataTests.NewPersonalDb();
            info = new MessageInfo();
            service = new MQMessageService(main.CommonDB, main.PersonalDB, info);
            typeof(FrmMain).GetField("msgInfo", Priv).SetValue(main, info);
            typeof(FrmMain).GetField("messageService", Priv).SetValue(main, service);
            page = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(page));
            main.LoadChrome();
            var window = main.cw.chrome.Handle; // the page loads once the browser has a window
            FrmMain.MessageCore = new MessageCore(mq, mq);
            FrmMain.MessageCore.onReceive += m => Rec(m);
        }

        static void Rec(string m) { typeof(FrmMain).GetMethod("RecMessage", Priv).Invoke(main, new object[] { m, "" }); }

        static void Until(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++) { Application.DoEvents(); Thread.Sleep(50); }
            Assert.True(done());
        }

        // A workspace and project of alice's with bob as member.
        static Project Project()
        {
            var s = TestServer.Host.State;
            lock (s)
            {
                var w = s.CreateWorkspace("u1001", "ws", "", "", "", false);
                var p = s.CreateProject(w.pi_id, "u1001", "chat", "", "1");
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
            bob.onReceive += m => Rec(m);
            bob.Send("{\"user_id\":\"u1002\"}"); // names the link's user to the relay

            service.SendChat(new Msg_InfoEx { Pi_id = p.pi_id, Proj_id = p.proj_id, Type = "text", File_name = "", Content = "{\"type\":\"text\",\"content\":\"hi <b>bob</b>\"}" });

            Until(() => main.PersonalDB.Query<Msg_cache>().Count > 0);
            var row = main.PersonalDB.Query<Msg_cache>().Single();
            Assert.Equal(new[] { p.proj_id, "u1001", "hi bob", "1" }, new[] { row.proj_id, row.send_id, row.scontent, row.data_type });
            // The local chat search bounds send_time by the day.
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            new ReceiveMessage().queryChatRecord(main.PersonalDB, p.pi_id, p.proj_id, today, today, "", "0", "10", "text", "");
            Until(() => page.ToString().Contains("cstojs_GetLoaclChatResult("));
            Assert.Contains(", \"1\")", page.ToString().Split('\n').Single(l => l.StartsWith("js: cstojs_GetLoaclChatResult(")));
        }

        [Fact]
        public void GroupListCommandIsAnsweredWithThePageTheGroupLoadReads()
        {
            Start();
            var p = Project();
            string id;
            lock (TestServer.Host.State) id = (string)TestServer.Host.State.AddMessage("1", p.pi_id, p.proj_id, "u1002", "", "text", "x", null)["msg_id"];

            service.ChangeGroup(p.proj_id, p.pi_id);

            Until(() => page.ToString().Contains("\"init\", \"1\")"));
            Assert.Equal(new[] { id, "2" }, new[] { info.MsgInfoEx.RightPageID, info.MsgInfoEx.RightPageIndex });
        }

        [Fact]
        public void OnlineStatusReadsTheMapOfUsersOnline()
        {
            Start();
            new UserOnLine("127.0.0.1", TestServer.Host.OnlinePort).Start("u1002");
            new UserOnLine("127.0.0.1", TestServer.Host.OnlinePort).Start("u1001");

            Until(() => page.ToString().Split('\n').Any(l => l.StartsWith("js: cstojs_useronline(") && l.Contains("\\\"u1001\\\":\\\"1\\\"") && l.Contains("\\\"u1002\\\":\\\"1\\\"")));
        }
    }
}
