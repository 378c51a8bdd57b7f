using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TorreLor.Dapper;
using TorreLor.Model;
using Xunit;

namespace TorreLor.Client.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStartReachesTheEndOfTheLoadWithTheDatabasesAndTheFunctions()
        {
            TestClient.Start();
            // bw_chrome_load's last page call, past "(5/5) 加载完成": nothing before it threw.
            Assert.Contains(TestClient.Lines(0), l => l.StartsWith("js: cstojs_ShowMainGuide(") || l.StartsWith("js: cstojs_InitAD("));
            string dir = Application.StartupPath;
            Assert.True(File.Exists(Path.Combine(dir, "DmsDataBase.db")));
            var userDb = new DbBase("Data Source=" + Path.Combine(dir, "config", "userInfos", TestClient.UserId, TestClient.UserId + ".db"));
            Assert.Contains(userDb.Query<User_info>(), u => u.User_id == TestClient.UserId);
            // The page's functions are registered: one of them answers from the console.
            Assert.Equal("alice@example.com", (string)JObject.Parse(TestClient.Call("", "CS_Main_GetUserInfo", TestClient.UserId))["email"]);
        }
    }
}
