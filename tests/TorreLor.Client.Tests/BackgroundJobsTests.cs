/*
 * Drives the running client's timer handlers and background loop bodies directly and checks what
 * they do against the in-memory server state S. Each test sets up rows in S or files on disk, then
 * fires a handler through Run (by reflection, on the UI thread) or calls a loop body outright. It
 * then waits with Until or TestClient.Js for a window, a toast, a page call or a server row. The
 * program, its page and the server are one instance shared by every test. For that reason the
 * finally blocks put back shared state such as releases, sys.ini, the server clock, workspaces and
 * the server address.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Common.store;
using TorreLor.Client.Forms;
using TorreLor.Client.model.filetrans;
using TorreLor.Dapper;
using TorreLor.Server;
using Xunit;

namespace TorreLor.Client.Tests
{
    // The jobs the program's timers and background loops run: each handler or loop body is called
    // on the running program instead of waiting for its interval.
    public class BackgroundJobsTests
    {
        /// <summary>
        /// Changes to its lists are made under lock (S), as in the other test classes that reach
        /// the same object.
        /// </summary>
        static State S { get { return TestServer.Host.State; } }
        static FrmMain Main { get { return TestClient.Main; } }
        static string SysIni { get { return Path.Combine(Application.StartupPath, "config", "sys.ini"); } }
        /// <summary>
        /// Application.OpenForms belongs to the UI thread, so it is read there through Main.Invoke
        /// and copied into an array before coming back.
        /// </summary>
        static Form[] Forms() { return (Form[])Main.Invoke(new Func<Form[]>(() => Application.OpenForms.Cast<Form>().ToArray())); }
        /// <summary>
        /// Returns the first visible form of type T, or null. A created but hidden instance does
        /// not count, so waiting on this waits for the window to appear.
        /// </summary>
        static T Shown<T>() where T : Form { return Forms().OfType<T>().FirstOrDefault(f => f.Visible); }
        /// <summary>
        /// Polls every 50 ms for up to s seconds (s * 20 tries, so 400 for the default 20 s), then
        /// asserts ok() once more so that a timeout fails the test.
        /// </summary>
        static void Until(Func<bool> ok, int s = 20) { for (int i = 0; i < s * 20 && !ok(); i++) Thread.Sleep(50); Assert.True(ok()); }
        /// <summary>
        /// Looks up an instance method by name, private ones included, and invokes it on the UI
        /// thread as a timer would; this is how private handlers such as timer_update_Tick are
        /// fired without waiting for their interval.
        /// </summary>
        static void Run(object on, string method, params object[] args)
        {
            var m = on.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            Main.Invoke(new Action(() => m.Invoke(on, args)));
        }

        /// <summary>
        /// Each tick reads the releases in S. One plain newer release opens FrmUpdate. With 1.0.2
        /// marked must-update and 1.0.3 plain, FrmMustUpdateWar opens and sysversion becomes 1.0.3,
        /// the newest release rather than the one carrying the flag.
        /// </summary>
        [Fact]
        public void UpdateAnswerOpensTheTipOrTheMustUpdateWindowWhichStaysInForce()
        {
            Assert.NotNull(Main);
            // Kept so finally can write it back, since the tick rewrites sys.ini, which is read
            // here as JSON.
            string ini = File.ReadAllText(SysIni);
            try
            {
                lock (S) S.Releases.Add(new JObject { ["sys_version"] = "1.0.1", ["must_update"] = "0", ["downurl"] = "" });
                // A null sender and EventArgs.Empty fill the (sender, e) signature of the Tick
                // handler.
                Run(Main, "timer_update_Tick", null, EventArgs.Empty);
                Until(() => Shown<FrmUpdate>() != null);
                Assert.Equal("1.0.1", (string)JObject.Parse(File.ReadAllText(SysIni))["sysversion"]);

                // A must-update release followed by a plain one: the answer is still a must-update.
                lock (S) S.Releases.AddRange(new[] { new JObject { ["sys_version"] = "1.0.2", ["must_update"] = "1" }, new JObject { ["sys_version"] = "1.0.3", ["must_update"] = "0" } });
                Run(Main, "timer_update_Tick", null, EventArgs.Empty);
                Until(() => Shown<FrmMustUpdateWar>() != null);
                Assert.Equal("1.0.3", (string)JObject.Parse(File.ReadAllText(SysIni))["sysversion"]);
                // Closed, it comes back at the next check.
                var war = Shown<FrmMustUpdateWar>();
                // The window is closed on its own thread, so the next tick has to open a new one,
                // which Until then waits for.
                war.Invoke(new Action(war.Close));
                Run(Main, "timer_update_Tick", null, EventArgs.Empty);
                Until(() => Shown<FrmMustUpdateWar>() != null);
            }
            finally
            {
                // Clears the releases so later ticks find nothing newer, then restores sys.ini and
                // closes any update window. It also resets the static FrmUpdate.UpdateState, which
                // would otherwise carry over into later tests.
                lock (S) S.Releases.Clear();
                File.WriteAllText(SysIni, ini);
                Main.Invoke(new Action(() => { foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f is FrmUpdate || f is FrmMustUpdateWar).ToList()) f.Close(); }));
                FrmUpdate.UpdateState = UpdateState.None;
            }
        }
        /// <summary>
        /// The allowed skew is 15 minutes. With the server clock 16 minutes ahead, the upload call
        /// returns "" with the DateDifferentAgain toast and the watcher's tick shows DateDifferent;
        /// at 14 minutes ahead, TimeAllow(15) passes.
        /// </summary>
        [Fact]
        public void AClockPastTheAllowedSkewRefusesAnUploadAndTheWatcherWarns()
        {
            // A fresh watcher whose Timer_Elapsed is called directly below, with null for both of
            // its arguments.
            var watcher = new TimeAllowCheck();
            try
            {
                // S.Now feeds the server's Millis and Stamp, so shifting it moves the times the
                // server reports through them.
                S.Now = () => DateTime.Now.AddMinutes(16);
                Assert.Equal("", TestClient.Call("li_fileinfo", "CS_Main_UploadDoc", "pi", "proj", "parent", "guid"));
                Assert.True(TestClient.Toast(ConstOperation.DateDifferentAgain));
                Run(watcher, "Timer_Elapsed", null, null);
                Assert.True(TestClient.Toast(ConstOperation.DateDifferent));
                S.Now = () => DateTime.Now.AddMinutes(14);
                Assert.True(Util.ToolUtils.TimeAllow(15));
            }
            finally { S.Now = () => DateTime.Now; }
        }

        /// <summary>
        /// The workspace exists only on the server at first. initCacheDatas, run here
        /// synchronously, copies it into the local cache. After the name is changed in place, the
        /// next run replaces the cached row and calls cstojs_InitAllUserToHtml on the page.
        /// </summary>
        [Fact]
        public void AChangeOnTheServerReachesTheLocalCacheAtTheNextRefresh()
        {
            Workspace w;
            Assert.NotNull(Main);
            lock (S) w = S.CreateWorkspace(TestClient.UserId, "Before", "", "", "", false);
            try
            {
                Cache.initCacheDatas(new System.ComponentModel.BackgroundWorker()); // the body of Cache's 30 s loop
                Assert.Equal("Before", (string)JObject.Parse(TestClient.Call("", "CS_Main_GetLocalProjItemInfo", w.pi_id))["pi_name"]);
                // Workspace rows are objects held in S, so setting the field is the whole
                // server-side change.
                lock (S) w.pi_name = "After";
                // The following TestClient.Js looks only at page calls made after this mark, so a
                // call from the first refresh cannot satisfy the wait.
                int mark = TestClient.Mark();
                Cache.initCacheDatas(new System.ComponentModel.BackgroundWorker());
                Assert.Equal("After", (string)JObject.Parse(TestClient.Call("", "CS_Main_GetLocalProjItemInfo", w.pi_id))["pi_name"]);
                TestClient.Js(mark, "cstojs_InitAllUserToHtml");
            }
            finally
            {
                // Removes the workspace and its memberships, then refreshes once more so the local
                // cache is rebuilt without it before the next test.
                lock (S) { S.Workspaces.Remove(w); S.WorkspaceMembers.RemoveAll(m => m.pi_id == w.pi_id); }
                Cache.initCacheDatas(new System.ComponentModel.BackgroundWorker());
            }
        }
        /// <summary>
        /// The object's bytes are 16 random ones, so its SHA-1 will not be the one the client
        /// checks for. The damaged Chrome.zip already in tools must also be gone afterwards.
        /// </summary>
        [Fact]
        public void TheBundledBrowserIsReadFromObjectStorageAndRefusedWhenItsHashDiffers()
        {
            Assert.NotNull(Main);
            string obj = Path.Combine(Environment.GetEnvironmentVariable("OSS_LOCAL_ROOT") ?? Path.Combine(Path.GetTempPath(), "oss-local"), "rd-test1", "update", "ext", "Chrome_58.0.3029.81.zip");
            string tools = Path.Combine(Application.StartupPath, "tools"), temp = Path.Combine(Application.StartupPath, "Torrelor_file", "temp");
            byte[] bytes = Guid.NewGuid().ToByteArray();
            Directory.CreateDirectory(Path.GetDirectoryName(obj));
            Directory.CreateDirectory(tools);
            File.WriteAllBytes(Path.Combine(tools, "Chrome.zip"), new byte[] { 1 }); // a damaged earlier download
            File.WriteAllBytes(obj, bytes);
            try
            {
                new Module.onlinebrowser.OnlineBrowser().initBrowser(); // the body of Main_Load's 5 s loop
                // Read in full (its chunks are kept), then deleted for its SHA-1, and never unpacked.
                Assert.Contains(Directory.GetDirectories(temp), d => Directory.GetFiles(d).OrderBy(f => f).SelectMany(File.ReadAllBytes).SequenceEqual(bytes));
                Assert.False(File.Exists(Path.Combine(tools, "Chrome.zip")));
                Assert.False(Directory.Exists(Path.Combine(tools, "Chrome")));
                Assert.True(TestClient.Toast("内置浏览器下载失败，正在重试!"));
            }
            finally { File.Delete(obj); }
        }
        /// <summary>
        /// Pointing the client at a port with no listener makes the monitor send
        /// cstojs_netToggle("1") and clear current_status within 15 s; once pointed back, it sends
        /// "0" and sets the status again. The second wait sits after finally so the address is
        /// restored even if the first part fails.
        /// </summary>
        [Fact]
        public void TheNetworkMonitorTellsThePageWhenTheServerGoesAndComesBack()
        {
            Assert.NotNull(Main);
            int mark = TestClient.Mark();
            try
            {
                TestServer.PointClientAt("127.0.0.1:1"); // nothing answers there
                TestClient.Js(mark, "cstojs_netToggle(\"1\")", 15);
                Assert.False(CheckNetWork.current_status);
            }
            finally { TestServer.PointClientAt("127.0.0.1:" + TestServer.Host.Port); }
            TestClient.Js(mark, "cstojs_netToggle(\"0\")", 15);
            Assert.True(CheckNetWork.current_status);
        }

        /// <summary>
        /// Disposing the browser control makes it go away. The page-load call and a
        /// CS_Main_GetUserInfo answer naming the expected user show that a new control is serving
        /// page calls.
        /// </summary>
        [Fact]
        public void ABrowserThatWentAwayIsLoadedAgainAndAnswersThePage()
        {
            // Held to compare by reference, because Main.cw.chrome must be a different control
            // afterwards.
            var old = Main.cw.chrome;
            int mark = TestClient.Mark();
            Main.Invoke(new Action(old.Dispose));
            TestClient.Js(mark, "cstojs_SetMainIsLoadDone", 30); // the 5 s check of bw_initSystem reloaded the page
            Assert.NotSame(old, Main.cw.chrome);
            Assert.Contains("Alice", TestClient.Call("", "CS_Main_GetUserInfo", TestClient.UserId));
            Thread.Sleep(3500); // the check for failed updates that the page load starts 3 s later is over before a test leaves a flag
        }

        /// <summary>
        /// An upload through the transfer list stores version 1 on the server. The test then leaves
        /// the edited copy and its .rdflag as a failed edit would, and checkFileFailUpdate uploads
        /// that copy as version 2 of 6 bytes and removes the flag.
        /// </summary>
        [Fact]
        public void AnEditWhoseUploadFailedGoesUpAsANewVersionAtTheNextStart()
        {
            Assert.NotNull(Main);
            Workspace w; Project p;
            lock (S) { w = S.CreateWorkspace(TestClient.UserId, "W", "", "", Store.storepath, false); p = S.CreateProject(w.pi_id, TestClient.UserId, "P", "", "2"); }
            string local = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".txt");
            File.WriteAllText(local, "v1");
            // OwnDbs scopes the local databases to this block. A fresh personal DB holding only
            // this workspace, stored as OSS, gives the upload its store type.
            using (TestClient.OwnDbs())
            {
                Main.PersonalDB = Cache.PersonalOtherDB = DataTests.NewPersonalDb();
                Cache.PersonalOtherDB.Insert(new TorreLor.Model.ExProjItemInfo { pi_id = w.pi_id, store_type = Store.OSS });
                var ts = TransmissionService.GetInstance(); // the upload path of the transfer list
                ts.upload_pi_id = w.pi_id; ts.upload_proj_id = p.proj_id; ts.upload_parent_id = p.proj_id;
                Main.Invoke((MethodInvoker)(() => ts.uploadCommonFile(new[] { local }))); // on the UI thread, as the page's calls run
                Func<JObject> file = () => { lock (S) return S.Files.FirstOrDefault(f => (string)f["pi_id"] == w.pi_id); };
                // Waits until the server row exists and has a non-empty rev, since the buffer is
                // keyed by its file_id.
                Until(() => file() != null && (string)file()["rev"] != "");

                // The edited copy in the buffer and its flag, as an edit whose upload failed leaves them.
                string key = TestClient.UserId + "-" + w.pi_id + "-" + p.proj_id + "-" + (string)file()["file_id"];
                // The content buffer lies under the parent of the program folder, not inside it.
                string content = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Torrelor_file", "content");
                Directory.CreateDirectory(Path.Combine(content, key));
                Directory.CreateDirectory(Path.Combine(content, "mflag"));
                File.WriteAllText(Path.Combine(content, key, "【云协作编辑】" + Path.GetFileName(local)), "edited");
                File.WriteAllText(Path.Combine(content, "mflag", key + ".rdflag"), "");
                int mark = TestClient.Mark();
                new Module.fileinfo.FileCheckUpdateFail().checkFileFailUpdate(); // what bw_chrome_load's Task runs 3 s after the page load
                TestClient.Js(mark, "cstojs_Updatefile");
                Assert.Equal("2", (string)file()["version"]);
                // "edited" is 6 bytes against 2 for "v1", so the size shows that the buffered copy
                // is what went up.
                Assert.Equal(6L, (long)file()["size"]);
                Assert.False(File.Exists(Path.Combine(content, "mflag", key + ".rdflag")));
            }
        }
    }
}
