/*
 * Runs the client's upload, download, restore and delete paths against the test server. Each test
 * instance gets a fresh workspace W with project P, fresh personal databases placed into the
 * running program, and a temp folder; Dispose puts the program's databases back and deletes the
 * folder. Uploads and downloads start on the program's UI thread through OnUi. WaitFor polls until
 * the server's file rows or the transfer list reach the expected state. Modal prompts are answered
 * by a UI-thread timer in Answering.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Common.store;
using TorreLor.Client.model.filerecycled;
using TorreLor.Client.model.filetrans;
using TorreLor.Dapper;
using TorreLor.Model;
using TorreLor.Server;
using Xunit;

namespace TorreLor.Client.Tests
{
    public class TransferTests : IDisposable
    {
        private readonly State state = TestServer.Host.State;
        private readonly Workspace w;
        private readonly Project p;
        /// <summary>
        /// This initializer runs before the constructor replaces the databases, so it captures the
        /// program's own, which Dispose restores.
        /// </summary>
        private readonly IDisposable programDbs = TestClient.OwnDbs();
        /// <summary>
        /// A new random temp folder for each test instance.
        /// </summary>
        private readonly string local = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public TransferTests()
        {
            w = state.CreateWorkspace("u1001", "W", "", "", Store.storepath, false);
            p = state.CreateProject(w.pi_id, "u1001", "P", "", "2");
            FrmMain main = TestClient.Main;
            // WaitFor gives up after 20 s without failing, so a monitor that stays offline shows
            // up later as a failed assertion.
            WaitFor(() => CheckNetWork.current_status); // the program's network monitor sees the server (again)
            // One new personal database serves both FrmMain and Cache.
            main.PersonalDB = Cache.PersonalOtherDB = DataTests.NewPersonalDb();
            // Stores the workspace's store type as OSS in that database.
            Cache.PersonalOtherDB.Insert(new ExProjItemInfo { pi_id = w.pi_id, store_type = Store.OSS });
        }

        public void Dispose()
        {
            programDbs.Dispose();
            // An IOException while deleting the folder is ignored.
            try { Directory.Delete(local, true); } catch (IOException) { }
        }

        [Fact]
        public void UploadedFilesAndFoldersAreRegisteredAndReportedDone()
        {
            File.WriteAllText(Path.Combine(local, "a.txt"), "aaa");
            Directory.CreateDirectory(Path.Combine(local, "D", "sub"));
            Directory.CreateDirectory(Path.Combine(local, "D", "empty"));
            File.WriteAllText(Path.Combine(local, "D", "sub", "b.txt"), "bb");

            // One call uploads a single file and a folder tree.
            Upload(Path.Combine(local, "a.txt"), Path.Combine(local, "D"));

            // Waits for both rows to read the done state and for the empty folder to be registered
            // too.
            WaitFor(() => Rows("a.txt", "b.txt").All(r => r == "上传完成") && Named("empty") != null);
            Assert.Equal(new[] { "上传完成", "上传完成" }, Rows("a.txt", "b.txt"));
            Assert.False(FrmNewTransForm.GetInstance_Trans().isDoingWork());
            Assert.Equal(3L, (long)Named("a.txt")["size"]);
            // a.txt is under the project, sub and empty are under D, and b.txt is under sub.
            Assert.Equal(new[] { p.proj_id, Id("D"), Id("D"), Id("sub") }, new[] { "a.txt", "sub", "empty", "b.txt" }.Select(n => (string)Named(n)["parent_id"]));
        }

        [Fact]
        public void AClashingFileGoesUpAsANewFileOrAsANewVersionAsChosen()
        {
            string e = Path.Combine(local, "e.txt");
            File.WriteAllText(e, "e");
            Upload(e);
            WaitFor(() => Named("e.txt") != null);
            // The rev of the first upload, to compare after the new version.
            string rev = (string)Named("e.txt")["rev"];
            File.WriteAllText(e, "e2");

            // Yes to the clash prompt uploads a separate file e(1).txt; exactly one prompt is
            // answered.
            Assert.Equal(1, Answering(DialogResult.Yes, () => Upload(e)));
            WaitFor(() => Named("e(1).txt") != null);
            Assert.Equal(p.proj_id, (string)Named("e(1).txt")["parent_id"]);

            // No makes e.txt version 2, with a new rev and the 2-byte content "e2".
            Assert.Equal(1, Answering(DialogResult.No, () => Upload(e)));
            WaitFor(() => (string)Named("e.txt")["version"] == "2");
            Assert.NotEqual(rev, (string)Named("e.txt")["rev"]);
            Assert.Equal(2L, (long)Named("e.txt")["size"]);
        }

        [Fact]
        public void DownloadWritesTheFile()
        {
            File.WriteAllText(Path.Combine(local, "c.txt"), "downloaded");
            Upload(Path.Combine(local, "c.txt"));
            WaitFor(() => Named("c.txt") != null);
            var main = TestClient.Main;
            ((FolderBrowserDialog)typeof(FrmMain).GetField("folder_downfile", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main)).SelectedPath = local + "/to";
            Directory.CreateDirectory(local + "/to");

            // The wait runs inside Answering, so the timer keeps answering prompts until the row
            // reads the done state.
            Answering(DialogResult.OK, () =>
            {
                OnUi(() => main.getDocListByIds(w.pi_id, p.proj_id, Id("c.txt")));
                WaitFor(() => Rows("c.txt").Contains("下载完成"));
            });

            Assert.Equal("downloaded", File.ReadAllText(local + "/to/c.txt"));
        }

        [Fact]
        public void RestoreRunsEveryBatchThroughTheDialogAndCountsTheFailures()
        {
            var bin = Bin(11);
            // The leading "gone" and "x" ids are not on the server, so the 12 entries (12 types of
            // "1") give 11 restored and 1 failure, as the toast reports.
            TestClient.Main.rebackRecord("gone," + Ids(bin, "recycled_id"), "x," + Ids(bin, "file_id"), string.Join(",", Enumerable.Repeat("1", 12)), p.proj_id);

            Assert.All(bin, f => Assert.Equal("0", (string)f["del_flag"]));
            Assert.True(TestClient.Toast("成功还原文件“11”项、 失败“1”项!"));
        }

        [Fact]
        public void DeleteStopsAtTheBatchAfterTheNetworkDrops()
        {
            var bin = Bin(25);
            var old = Console.Out;
            // The first delete feedback line switches the network flag off; all console output is
            // swallowed until the finally block.
            Console.SetOut(new DropNetworkOn("cstojs_FeedbackOfRecyDeleteRecord"));
            try { TestClient.Main.deleteRecord(Ids(bin, "recycled_id"), Ids(bin, "file_id")); }
            finally { Console.SetOut(old); CheckNetWork.current_status = true; }

            // 15 of the 25 rows are still on the server, so 10 were deleted before the process
            // stopped.
            lock (state) Assert.Equal(15, bin.Count(state.Files.Contains));
            Assert.True(TestClient.Toast("删除失败！"));
        }

        private class DropNetworkOn : StringWriter
        {
            private readonly string marker;
            public DropNetworkOn(string marker) { this.marker = marker; }
            /// <summary>
            /// Only WriteLine is overridden to check for the marker; the text written is kept by
            /// the StringWriter.
            /// </summary>
            public override void WriteLine(string value) { if (value != null && value.Contains(marker)) CheckNetWork.current_status = false; }
        }

        private JObject[] Bin(int n)
        {
            // The static recycle-bin context must point at W, P and u1001 before restore or
            // delete.
            FileRecycled.Pi_id = w.pi_id; FileRecycled.Proj_id = p.proj_id; FileRecycled.UserId = "u1001";
            // Each row is a deleted file (del_flag "1") of 1 byte, under P, with its own file_id
            // and recycled_id.
            var rows = Enumerable.Range(0, n).Select(i => new JObject { ["file_id"] = state.NewId(), ["pi_id"] = w.pi_id, ["proj_id"] = p.proj_id, ["parent_id"] = p.proj_id,
                ["name"] = i + ".txt", ["type"] = "1", ["size"] = 1L, ["del_flag"] = "1", ["recycled_id"] = state.NewId() }).ToArray();
            lock (state) state.Files.AddRange(rows);
            return rows;
        }

        private static string Ids(JObject[] rows, string key) { return string.Join(",", rows.Select(r => (string)r[key])); }

        /// <summary>Runs a, answering every modal form it opens on the program's UI thread with r; returns how many it answered.</summary>
        private static int Answering(DialogResult r, Action a)
        {
            // n counts the modal forms found on each tick, so a form still open at a second tick
            // counts again.
            int n = 0;
            Timer timer = null;
            OnUi(() =>
            {
                // The timer is created on the UI thread and fires there every 200 ms, so it can
                // close modal forms that block that thread.
                timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => { n++; f.DialogResult = r; });
                timer.Start();
            });
            // The timer is stopped on the UI thread even if a throws.
            try { a(); } finally { OnUi(() => timer.Stop()); }
            return n;
        }

        /// <summary>Runs a on the program's UI thread, where the page's calls run, so the forms it opens (the transfer list among them) belong to that thread.</summary>
        private static void OnUi(Action a) { TestClient.Main.Invoke(a); }

        private void Upload(params string[] paths)
        {
            var ts = TransmissionService.GetInstance();
            // Uploads go into the root of P.
            ts.upload_pi_id = w.pi_id; ts.upload_proj_id = p.proj_id; ts.upload_parent_id = p.proj_id;
            OnUi(() => ts.uploadCommonFile(paths));
        }

        private JObject Named(string name)
        {
            // Returns the first file in W with that name, or null if there is none.
            lock (state) return state.Files.FirstOrDefault(f => (string)f["pi_id"] == w.pi_id && (string)f["name"] == name);
        }

        private string Id(string name) { return (string)Named(name)["file_id"]; }

        /// <summary>The states the transfer list shows for the files named.</summary>
        private static string[] Rows(params string[] names)
        {
            // Reads the private list view of the transfer window; sub-item 3 holds each row's
            // state.
            var lv = (ListView)typeof(FrmNewTransForm).GetField("lv_trans", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(FrmNewTransForm.GetInstance_Trans());
            return lv.Items.Cast<ListViewItem>().Where(r => names.Contains(r.Text)).Select(r => r.SubItems[3].Text).ToArray();
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls with Application.DoEvents until condition holds or 20 s pass, then returns
            // without error.
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 20000) Application.DoEvents();
        }
    }
}
