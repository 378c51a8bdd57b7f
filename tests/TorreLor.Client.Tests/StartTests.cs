using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Dapper;
using TorreLor.Model;
using Xunit;

namespace TorreLor.Client.Tests
{
    public class StartTests
    {
        // The page: the browser stand-in reads its lines from Console.In.
        private class Page : TextReader
        {
            public readonly BlockingCollection<string> Lines = new BlockingCollection<string>();
            public override string ReadLine() { return Lines.Take(); }
        }

        [DllImport("libc")] private static extern int unlink(string path);
        [DllImport("libc")] private static extern int symlink(string target, string path);

        [Fact]
        public void TheStartReachesTheEndOfTheLoadWithTheDatabasesAndTheFunctions()
        {
            TestServer.Host.GetType();
            string dir = Application.StartupPath, userDb = Path.Combine(dir, "config", "userInfos", "u1001", "u1001.db");
            File.Delete(Path.Combine(dir, "DmsDataBase.db"));
            File.Delete(userDb);
            // The wait picture is read (by libgdiplus, past MONO_IOMAP) by the literal name "<exe dir>\image\\loading.gif", beside the test host here.
            string gif = Global.getPath("image\\\\loading.gif");
            unlink(gif);
            symlink(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "image", "loading.gif"), gif);
            var page = new Page();
            var output = new StringWriter();
            TextReader oldIn = Console.In; TextWriter oldOut = Console.Out;
            Console.SetIn(page); Console.SetOut(output);
            try
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                FrmMain main = FrmMain.GetInstance();
                main.main_userId = "u1001";
                main.main_loginName = "alice";
                ConstOperation.ParaTokenValue = "tok";
                ConstOperation.ServiceTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                Global.LoginUserId = "u1001";
                Global.initAllLocalDirs();
                main.Show();
                Pump(() => output.ToString().Contains("js: cstojs_SetMainIsLoadDone()"));
                // bw_chrome_load's last page call, past "(5/5) 加载完成": nothing before it threw.
                Assert.Matches(@"js: cstojs_(ShowMainGuide|InitAD)\(", output.ToString());

                Assert.True(File.Exists(Path.Combine(dir, "DmsDataBase.db")));
                Assert.Contains(new DbBase("Data Source=" + userDb).Query<User_info>(), u => u.User_id == "u1001");
                page.Lines.Add("[\"\", \"CS_Main_GetUserInfo\", \"u1001\"]");
                Pump(() => output.ToString().Contains("return:"));
                string ret = output.ToString();
                Assert.Equal("alice@example.com", (string)JObject.Load(new JsonTextReader(new StringReader(ret.Substring(ret.IndexOf("return:") + 7))))["email"]);
            }
            finally
            {
                page.Lines.Add(null);
                Console.SetIn(oldIn); Console.SetOut(oldOut);
            }
        }

        private static void Pump(Func<bool> done)
        {
            for (var sw = Stopwatch.StartNew(); !done() && sw.Elapsed.TotalSeconds < 60; Thread.Sleep(50))
                Application.DoEvents();
        }
    }
}
