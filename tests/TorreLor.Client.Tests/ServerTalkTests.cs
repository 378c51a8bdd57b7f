/*
 * Checks how the client talks to TestServer. It covers four cases: fetching an unknown user into
 * the personal database, taking the message-queue address from the server's configuration, showing
 * the network toast when the server port is closed, and checking the server's clock. Each test
 * borrows the program's databases through TestClient.OwnDbs and hands them back in Dispose. Tests
 * that repoint the client or change the server clock put them back in finally blocks, so later
 * tests see the usual server.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using TorreLor.Client.Common;
using TorreLor.Dapper;
using TorreLor.Model;
using Xunit;

namespace TorreLor.Client.Tests
{
    public class ServerTalkTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test, so the program's databases are captured before each
        /// test and put back by Dispose after it.
        /// </summary>
        private readonly IDisposable programDbs = TestClient.OwnDbs();
        public void Dispose() { programDbs.Dispose(); }

        [Fact]
        public void GetUserFetchesAnUnknownUserFromTheServerAndKeepsItLocally()
        {
            _ = TestServer.Host; // started, and the client pointed at it
            var db = DataTests.NewPersonalDb();
            // The fresh database has no u1002, so its email can only show up there if getUser
            // stored the server's answer locally.
            Cache.PersonalOtherDB = db;

            Assert.Equal("Bob Li", Cache.getUser("u1002").Name);
            Assert.Equal("bob@example.com", db.Query<User_info>().Single(u => u.User_id == "u1002").Email);
        }

        [Fact]
        public void InitSystemConfigTakesTheQueueAddressFromTheServer()
        {
            var host = TestServer.Host;
            // Cleared first, so the assert proves the value came from initSystemConfig and not
            // from an earlier test.
            ConstOperation.MsgMq_FailoverUrl = "";

            SystemConfig.initSystemConfig();

            Assert.Equal("tcp://127.0.0.1:" + host.QueuePort, ConstOperation.MsgMq_FailoverUrl);
        }

        [Fact]
        public void CreateDefaultPiProjShowsTheNetworkMessageWhenTheServerDoesNotAnswer()
        {
            TestClient.Start(); // before the client is pointed at the closed port
            var host = TestServer.Host;
            // Port 0 lets the system pick a free port; once the listener stops, nothing accepts
            // connections on it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int closed = ((IPEndPoint)l.LocalEndpoint).Port; // nothing listens there once stopped
            l.Stop();
            ConstOperation.Created_Proj_Item = "";
            TestServer.PointClientAt("127.0.0.1:" + closed);
            try
            {
                TestClient.Main.createDefaultPiProj();
            }
            finally
            {
                // Restored in finally, so a throwing call does not leave later tests pointed at
                // the dead port.
                TestServer.PointClientAt("127.0.0.1:" + host.Port);
            }
            Assert.True(TestClient.Toast("网络异常，请重试"));
        }

        [Fact]
        public void TimeAllowTipsRefusesAServerClockOutsideFifteenMinutes()
        {
            var host = TestServer.Host;
            var main = TestClient.Main;
            try
            {
                // A server clock 10 minutes ahead is inside the 15-minute window, so it is
                // allowed; 20 minutes behind is outside it, so it is refused.
                host.State.Now = () => DateTime.Now.AddMinutes(10);
                Assert.True(main.TimeAllowTips(15));
                host.State.Now = () => DateTime.Now.AddMinutes(-20);
                Assert.False(main.TimeAllowTips(15));
            }
            finally
            {
                host.State.Now = () => DateTime.Now;
            }
        }
    }
}
