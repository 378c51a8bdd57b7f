/*
 * Drives the client program against the test server's in-memory state: each test builds its own
 * workspace and project, starts uploads, downloads, version uploads, opens and previews through
 * the client's "CS_Main_" calls, and then checks the server's rows (Files, Locks, Logs,
 * Workspaces) and the bytes on disk. Rows that need no upload are put straight into s.Files by
 * Folder. Real uploads go through Uploaded. Calls that open dialogs are wrapped in Answering or
 * Picking, which close those dialogs from a background thread while the call blocks the UI thread.
 * Every asynchronous result is polled with WaitFor, and the tests lock s whenever they touch the
 * server's state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Common.store;
using TorreLor.Client.Forms;
using TorreLor.Client.model.filetrans;
using TorreLor.Dapper;
using TorreLor.Model;
using TorreLor.Server;
using Xunit;

namespace TorreLor.Client.Tests
{
    /// <summary>Upload files and folders, versions, download, open / preview / edit.</summary>
    public class FileTransferJobsTests : IDisposable
    {
        /// <summary>
        /// The running server's state, which all tests share; each read or write below is done
        /// under lock(s).
        /// </summary>
        private readonly State s = TestServer.Host.State;
        private readonly string pi, proj;
        private readonly IDisposable programDbs = TestClient.OwnDbs();
        /// <summary>
        /// A fresh, randomly named folder in the temp directory for the local files this test
        /// writes; Dispose deletes it.
        /// </summary>
        private readonly string local = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public FileTransferJobsTests()
        {
            // Makes a non-default workspace owned by u1001 and a project of type "2" in it.
            // CreateWorkspace and CreateProject also add u1001 as an active member with the admin
            // roles, so every test runs in its own pi and proj.
            lock (s) { pi = s.CreateWorkspace("u1001", "W13", "", "", Store.storepath, false).pi_id; proj = s.CreateProject(pi, "u1001", "P13", "", "2").proj_id; }
            FrmMain main = TestClient.Main;
            // Waits for the client to report its network as up before the test drives it.
            WaitFor(() => CheckNetWork.current_status);
            // Gives the main form and Cache.PersonalOtherDB the same fresh personal database, so
            // rows inserted through the cache (such as File_perms below) are the ones the client
            // reads.
            main.PersonalDB = Cache.PersonalOtherDB = DataTests.NewPersonalDb();
            Cache.PersonalOtherDB.Insert(new ExProjItemInfo { pi_id = pi, store_type = Store.OSS });
        }

        /// <summary>
        /// Removes this workspace's rows from the transfer list and releases the databases. A
        /// locked file makes the folder deletion throw IOException, which is ignored.
        /// </summary>
        public void Dispose()
        {
            FrmNewTransForm.GetInstance_Trans().removeitem(pi);
            programDbs.Dispose();
            try { Directory.Delete(local, true); } catch (IOException) { }
        }

        [Fact]
        public void UploadsThroughTheDialogsTheDropAndTheCopiedFilesLandInTheFolder()
        {
            JObject f = Folder("F");
            // The file under "D/" places a subfolder D in the local folder, so the folder upload
            // carries a folder as well as a file.
            string a = Write("t13a.txt", "aaa"), b = Write("t13b.txt", "bb"), c = Write("t13c.txt", "c"), d = Write("D/t13d.txt", "dddd");
            Picking(a, () => Call("UploadDoc", Id(f), "common", pi, proj));
            // The folder dialog's path is preset, and Answering then presses OK on it.
            TestClient.Main.upLoadFolder.SelectedPath = Path.Combine(local, "D");
            Answering(DialogResult.OK, () => Call("UploadDir", Id(f), "common", pi, proj));
            // DropFiles is called with the target (workspace, project, folder F) before the
            // dropped paths are set and UpDropFiles runs.
            Call("DropFiles", pi, proj, Id(f), "list");
            TestClient.Main.DropFiles = new[] { b };
            Call("UpDropFiles");
            TestClient.Main.CopyFiles = new[] { c };
            Call("CopyOuter", pi, proj, Id(f));

            // The uploads finish asynchronously, so the test waits for all four rows before it
            // checks where they landed.
            WaitFor(() => Named("t13d.txt") != null && Named("t13a.txt") != null && Named("t13b.txt") != null && Named("t13c.txt") != null);
            // The three single files land directly in F, and t13d.txt lands in the uploaded folder
            // D, which itself sits in F.
            Assert.Equal(new[] { Id(f), Id(f), Id(f), Id(Named("D")) }, new[] { "t13a.txt", "t13b.txt", "t13c.txt", "t13d.txt" }.Select(n => (string)Named(n)["parent_id"]));
            Assert.Equal(Id(f), (string)Named("D")["parent_id"]);
            Assert.Equal("true", Call("ExistDirOrDoc", Id(f), pi, proj));

            // Leaving the workspace drops its rows from the transfer list.
            var lv = (ListView)typeof(FrmNewTransForm).GetField("lv_trans", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(FrmNewTransForm.GetInstance_Trans());
            // Counts the transfer list's rows that carry these four names. The count is read
            // through lv.Invoke because the list view belongs to another thread.
            Func<int> rows = () => (int)lv.Invoke(new Func<int>(() => lv.Items.Cast<ListViewItem>().Count(r => new[] { "t13a.txt", "t13b.txt", "t13c.txt", "t13d.txt" }.Contains(r.Text))));
            Assert.Equal(4, rows());
            TestClient.Call("", "CS_Main_RemoveTranspi", pi);
            WaitFor(() => rows() == 0);
        }

        [Fact]
        public void AFileTheUserMayReadIsLinkedToAFileThroughTheDialog()
        {
            JObject host = Folder("host13.txt");
            // Type "1" turns the row into a file, so it can be the host of a link.
            lock (s) host["type"] = "1";
            string link = Write("t13link.txt", "link");
            // The "fileConn" mode of UploadDoc links the picked file to host rather than placing
            // it in a folder.
            Picking(link, () => Call("UploadDoc", Id(host), "fileConn", pi, proj));
            WaitFor(() => Call("GetFileConnList", pi, proj, Id(host)).Contains("t13link.txt"));
            // The permission check before the upload gives no other user write access to the file.
            Assert.False(new Mono.Unix.UnixFileInfo(link).FileAccessPermissions.HasFlag(Mono.Unix.FileAccessPermissions.OtherWrite));
        }

        [Fact]
        public void AnUploadPastTheWorkspacesSpaceIsRefused()
        {
            string a = Write("t13a.txt", "a");
            // 1L << 30 is 1,073,741,824 bytes, exactly the workspace's free 1 GB (user_space "1"),
            // so even the one-byte t13a.txt cannot fit.
            JObject big = Folder("big.bin"); // a file that fills the 1 GB of the free space
            lock (s) { big["type"] = "1"; big["size"] = 1L << 30; }
            Call("DropFiles", pi, proj, proj, "list");
            // Each attempt re-arms the dropped file, answers every dialog with OK and keeps the
            // first control text containing 空间 in the form that was answered.
            Func<string> refusal = () =>
            {
                TestClient.Main.DropFiles = new[] { a };
                string text = null;
                Answering(DialogResult.OK, () => Call("UpDropFiles"), f => text = f.Controls.Cast<Control>().SelectMany(Texts).FirstOrDefault(x => x.Contains("空间")));
                return text;
            };
            Assert.Equal("当前项目组剩余空间不足，无法完成此操作。\n请扩容空间后再试。", refusal());
            // With one byte over the limit, the second message is expected, and the workspace's
            // use_flag becomes "9".
            lock (s) big["size"] = (1L << 30) + 1; // already past it: the workspace is marked over its space
            Assert.Equal("当前项目组已用空间超出上限，上传、新建和复制已受限。\n请扩容空间后再试。", refusal());
            lock (s) Assert.Equal("9", s.Workspaces.First(w => w.pi_id == pi).use_flag);
            // Leaves time for any upload row to appear before the test asserts that none did.
            Thread.Sleep(500);
            Assert.Null(Named("t13a.txt"));
        }

        private static System.Collections.Generic.IEnumerable<string> Texts(Control c) { return All(c).Select(x => x.Text); }

        /// <summary>
        /// Yields c and then all of its descendants, depth first, so Texts sees labels nested
        /// inside panels.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> All(Control c) { return new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(All)); }

        /// <summary>The contents of f in the object store (the OSS stand-in's folder).</summary>
        private static string Stored(JObject f)
        {
            string root = Environment.GetEnvironmentVariable("OSS_LOCAL_ROOT") ?? Path.Combine(Path.GetTempPath(), "oss-local");
            // Looks in each bucket folder under the root for the path without its leading slash,
            // with a file named by the current rev plus the path's extension. For example, path
            // "/x/t13v.txt" with rev "r2" gives <bucket>/x/t13v.txt/r2.txt. Because the current
            // rev is used, the newest version's contents are read.
            return File.ReadAllText(Directory.GetDirectories(root).Select(b => Path.Combine(b, ((string)f["path"]).TrimStart('/'), f["rev"] + Path.GetExtension((string)f["path"]))).First(File.Exists));
        }

        /// <summary>A file uploaded to the project's top (as TransferTests does, on the program's UI thread), with its contents in the object store.</summary>
        private JObject Uploaded(string name, string text)
        {
            var ts = TransmissionService.GetInstance();
            // Sets the singleton's upload target to the project's top (parent_id = proj) before
            // the upload starts.
            ts.upload_pi_id = pi; ts.upload_proj_id = proj; ts.upload_parent_id = proj;
            string path = Write(name, text);
            // The upload runs on the program's UI thread, through Invoke.
            TestClient.Main.Invoke((MethodInvoker)(() => ts.uploadCommonFile(new[] { path })));
            WaitFor(() => Named(name) != null);
            return Named(name);
        }

        [Fact]
        public void ANewVersionGoesUpAndTheHistoryListsBoth()
        {
            JObject v = Uploaded("t13v.txt", "one");
            string two = Write("new/t13v.txt", "two!");
            // UploadVersion opens a file dialog, which is answered with the second file.
            Picking(two, () => Call("UploadVersion", pi, proj, Id(v), proj));
            Assert.True(TestClient.Toast("上传新版本成功!"));
            lock (s) Assert.Equal("2", (string)v["version"]);
            Assert.Equal("two!", Stored(v));

            string[][] rows = null;
            Answering(DialogResult.OK, () => Call("DoVersion", pi, Id(v), proj, "", "", "txt"), f =>
            {
                var lv = f.Controls.Cast<Control>().SelectMany(All).OfType<ListView>().First();
                // The history list fills asynchronously, so the test pumps events for up to 50 ×
                // 50 ms until it has two rows.
                for (int i = 0; i < 50 && lv.Items.Count < 2; i++) { Application.DoEvents(); Thread.Sleep(50); }
                rows = lv.Items.Cast<ListViewItem>().Select(r => new[] { r.SubItems[0].Text, r.SubItems[4].Text }).ToArray();
            });
            // Newest first: column 0 holds the version and column 4 the remark, which only the
            // uploaded version has.
            Assert.Equal(new[] { new[] { "2", "上传新版本" }, new[] { "1", "" } }, rows);

            // In bob's project, where alice's right to change the file was taken, no version goes up.
            string bproj;
            // A project owned by u1002 in the same workspace, which u1001 does not belong to.
            lock (s) bproj = s.CreateProject(pi, "u1002", "Pb", "", "2").proj_id;
            JObject x = Folder("x.txt", bproj);
            // The client's own File_perms row denies u1001 "modify" on x, and the upload is
            // refused before any dialog opens.
            Cache.PersonalOtherDB.Insert(new File_perms { Pi_id = pi, Proj_id = bproj, File_id = Id(x), User_id = "u1001", Perms_type = "{\"modify\":\"false\"}" });
            Call("UploadVersion", pi, bproj, Id(x), bproj);
            Assert.True(TestClient.Toast("您没有权限!"));
            lock (s) Assert.Equal("1", (string)x["version"]);
        }

        [Fact]
        public void DownloadsGoToTheChosenFolderByteForByte()
        {
            JObject a = Uploaded("t13a.txt", "alpha"), b = Uploaded("t13b.txt", "beta");
            string to = Directory.CreateDirectory(Path.Combine(local, "to")).FullName;
            ((FolderBrowserDialog)typeof(FrmMain).GetField("folder_downfile", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(TestClient.Main)).SelectedPath = to;

            var files = new JArray(new[] { a, b }.Select(f => new JObject { ["pi_id"] = pi, ["proj_id"] = proj, ["file_id"] = f["file_id"] }));
            // The folder dialog opens only after the call returns, so atLeast: 1 keeps Answering
            // running until it has answered it.
            Answering(DialogResult.OK, () => TestClient.Call("li_usercenter", "CS_Main_DownloadFiles2", files.ToString()), atLeast: 1); // the folder dialog opens after the call
            // Also waits for the transfer list to go idle, so both files are fully written before
            // they are read.
            WaitFor(() => File.Exists(Path.Combine(to, "t13a.txt")) && File.Exists(Path.Combine(to, "t13b.txt")) && !FrmNewTransForm.GetInstance_Trans().isDoingWork());
            Assert.Equal(new[] { "alpha", "beta" }, new[] { "t13a.txt", "t13b.txt" }.Select(n => File.ReadAllText(Path.Combine(to, n))));
            lock (s) Assert.Contains(s.Logs, l => (string)l["operaobj_id"] == Id(a) && (string)l["user_id"] == "u1001");

            // A linked file ({name, path, version = its rev}) comes down through a ShowProcess; the name taken gets "(1)".
            int m = TestClient.Mark();
            // A linked file is named by the version set to a's rev. t13a.txt already exists in the
            // target folder, so the copy is saved as t13a(1).txt.
            var conn = new JObject { ["name"] = "t13a.txt", ["pi_id"] = pi, ["path"] = a["path"], ["version"] = a["rev"], ["size"] = "5", ["conn_id"] = "c1" };
            Answering(DialogResult.OK, () => Call("DownloadFile", conn.ToString()));
            TestClient.Js(m, "cstojs_processcomplete(\"c1\")");
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(to, "t13a(1).txt")));
        }

        [Fact]
        public void AnOpenedTextFileIsEditedAndItsSaveGoesUpAsANewVersionThenUnlocked()
        {
            JObject e = Uploaded("t13e.txt", "hello");
            int m = TestClient.Mark();
            var args = new JObject { ["file_id"] = e["file_id"], ["filename"] = "t13e.txt", ["pi_id"] = pi, ["proj_id"] = proj, ["parent_id"] = proj,
                ["modify_time"] = e["modify_time"], ["rev"] = e["rev"], ["path"] = e["path"], ["doc_type"] = "txt", ["version"] = "1" };
            Call("OpenFile", args.ToString());
            FrmTxtModify editor = null;
            WaitFor(() => (editor = Application.OpenForms.OfType<FrmTxtModify>().FirstOrDefault()) != null);
            // Opening the file for editing leaves an edit lock on the server held by u1001.
            lock (s) Assert.Contains(s.Locks, l => (string)l["file_id"] == Id(e) && (string)l["user_id"] == "u1001");
            Func<string, Control> control = n => (Control)typeof(FrmTxtModify).GetField(n, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);
            // The editor's private controls are read and changed on the editor's own thread; the
            // save starts the upload of a new version.
            editor.Invoke((MethodInvoker)(() => { Assert.Equal("hello", control("txt_content").Text); control("txt_content").Text = "hello, edited"; ((Button)control("btn_save")).PerformClick(); }));
            WaitFor(() => (string)editor.Invoke(new Func<string>(() => control("label_status").Text)) == "已保存");

            lock (s) Assert.Equal("2", (string)e["version"]);
            Assert.Equal("hello, edited", Stored(e));
            editor.BeginInvoke((MethodInvoker)editor.Close);
            // Closing the editor sends cstojs_Updatefile to the page, after which the lock is
            // removed.
            TestClient.Js(m, "cstojs_Updatefile(");
            WaitFor(() => { lock (s) return !s.Locks.Any(l => (string)l["file_id"] == Id(e)); });
            lock (s) Assert.DoesNotContain(s.Locks, l => (string)l["file_id"] == Id(e));
        }

        [Fact]
        public void CheckCanOpenAndPreviewFollowTheLockAndTheServerCopy()
        {
            JObject p = Uploaded("t13p.txt", "preview me");
            // CanOpen's arguments in the order the call takes them: name, workspace, file, user,
            // project, version, rev and parent.
            string[] canOpen = { "t13p.txt", pi, Id(p), "u1001", proj, "1", (string)p["rev"], proj };
            Assert.Equal("true", Call("CanOpen", canOpen));
            var check = JObject.Parse(Call("CheckFile", pi, proj, Id(p), proj));
            // An unlocked file that exists gives isExist true and an empty lockInfo.
            Assert.Equal(new object[] { true, "" }, new object[] { (bool)check["isExist"], (string)check["lockInfo"] });

            int m = TestClient.Mark();
            Call("PreviewFiles", pi, proj, Id(p), "v1", (string)p["rev"], proj);
            TestClient.Js(m, "cstojs_processcomplete(\"" + Id(p) + "\")");
            // The preview is logged asynchronously with the content 版本预览, so the test polls for
            // it.
            WaitFor(() => { lock (s) return s.Logs.Any(l => (string)l["operaobj_id"] == Id(p) && (string)l["content"] == "版本预览"); });

            // Locked by bob: CheckFile says who, and CanOpen offers the read-only open (FrmLockTip), here declined.
            lock (s) s.Locks.Add(new JObject { ["pi_id"] = pi, ["proj_id"] = proj, ["file_id"] = Id(p), ["user_id"] = "u1002", ["lock_type"] = "handleLock", ["lock_time"] = s.Millis() });
            Assert.Equal("u1002", (string)JObject.Parse(Call("CheckFile", pi, proj, Id(p), proj))["lockInfo"]);
            string answer = null;
            // Exactly one dialog opens while the file is locked by u1002, and declining it makes
            // CanOpen answer "false".
            Assert.Equal(1, Answering(DialogResult.Cancel, () => answer = Call("CanOpen", canOpen)));
            Assert.Equal("false", answer);
            // The lock is removed so the template step below runs on an unlocked file.
            lock (s) s.Locks.RemoveAll(l => (string)l["file_id"] == Id(p));

            // A template page: with no browser chosen it opens inside (the page's own frame), with the user's token; the check time is kept.
            m = TestClient.Mark();
            Call("JumpToWebTemplate", pi, proj, proj, "/tpl/a.docx", proj, "sys", "true");
            string js = TestClient.Js(m, "cstojs_doLoadOnlineServer(");
            Assert.Contains("/web/systemplate?loginType=pcclient&pi_id=" + pi + "&proj_id=" + proj, js);
            Assert.Contains("&token_id=token-u1001", js);
            // The template check is recorded once, as an Ad_tip row keyed check_systemplate for
            // this project.
            Assert.Single(Cache.PersonalOtherDB.Query<Ad_tip>(), t => t.key == "check_systemplate" && t.proj_id == proj);
        }

        private string Write(string name, string text)
        {
            // Names may carry subfolders ("D/t13d.txt"), whose folders are created first.
            string path = Path.Combine(local, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Adds a row straight to the server, a folder (type "0") by default, at the project's top
        /// unless a parent is given. Size is a long so that tests can later put 1L &lt;&lt; 30 in
        /// it.
        /// </summary>
        private JObject Folder(string name, string parent = null)
        {
            lock (s)
            {
                var f = new JObject
                {
                    ["file_id"] = s.NewId(), ["pi_id"] = pi, ["proj_id"] = proj, ["parent_id"] = parent ?? proj, ["name"] = name, ["size"] = 0L, ["type"] = "0",
                    ["doc_type"] = "", ["path"] = "", ["version"] = "1", ["rev"] = "", ["create_user"] = "u1001", ["create_time"] = s.Millis(),
                    ["modify_user"] = "u1001", ["modify_time"] = s.Millis(), ["del_flag"] = "0", ["hashcode"] = "",
                };
                s.Files.Add(f);
                return f;
            }
        }

        /// <summary>
        /// Every call goes through TestClient.Call with "li_fileinfo" and gets the "CS_Main_"
        /// prefix.
        /// </summary>
        private string Call(string function, params string[] args) { return TestClient.Call("li_fileinfo", "CS_Main_" + function, args); }

        private static string Id(JObject f) { return (string)f["file_id"]; }

        private JObject Named(string name)
        {
            // Only non-deleted rows of this test's workspace count, so names reused in other
            // tests' workspaces do not match; the result is null when no row matches.
            lock (s) return s.Files.FirstOrDefault(f => (string)f["pi_id"] == pi && (string)f["name"] == name && (string)f["del_flag"] == "0");
        }

        /// <summary>Runs call, answering every modal form it opens (from another thread, as the call blocks the UI thread) with r; returns how many.</summary>
        private static int Answering(DialogResult r, Action call, Action<Form> seen = null, int atLeast = 0)
        {
            int n = 0; bool done = false;
            var t = Task.Run(() =>
            {
                while (!Volatile.Read(ref done))
                {
                    Thread.Sleep(100);
                    Form[] open = null;
                    // Enumerating OpenForms throws InvalidOperationException while forms open or
                    // close, and that poll is skipped.
                    try { open = Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToArray(); } catch (InvalidOperationException) { continue; }
                    // Setting DialogResult on the form's own thread closes the modal form; a form
                    // that closes before the Invoke runs throws, and that exception is swallowed.
                    foreach (var f in open) { try { f.Invoke((MethodInvoker)(() => { seen?.Invoke(f); f.DialogResult = r; })); Interlocked.Increment(ref n); } catch (Exception) { } }
                }
            });
            // The finally block stops the poller even when call or the wait fails, so no
            // background task is left answering dialogs.
            try { call(); WaitFor(() => Volatile.Read(ref n) >= atLeast); } finally { Volatile.Write(ref done, true); t.Wait(); }
            return n;
        }

        /// <summary>Runs call, answering the file dialog it opens by typing path and pressing its open button (Mono's dialog).</summary>
        private static void Picking(string path, Action call)
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.NonPublic;
            var t = Task.Run(() =>
            {
                // Pressed again until the dialog is gone: a press while it still fills its file list may be lost.
                for (int i = 0, seen = 0; i < 200 && seen < 5; i++, Thread.Sleep(300))
                {
                    Form form = null;
                    try { form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "DialogForm"); } catch (InvalidOperationException) { }
                    if (form == null) { if (seen > 0) seen++; continue; }
                    seen = 1;
                    // Mono's dialog form keeps its FileDialog in the private field owner, whose
                    // private combo box and button are used to type the path and press open.
                    var dialog = (FileDialog)form.GetType().GetField("owner", any).GetValue(form);
                    Func<string, object> field = n => typeof(FileDialog).GetField(n, any).GetValue(dialog);
                    try { form.Invoke((MethodInvoker)(() => { if (!form.Visible) return; ((ComboBox)field("fileNameComboBox")).Text = path; ((Button)field("openSaveButton")).PerformClick(); })); } catch (Exception) { }
                }
            });
            call();
            t.Wait();
        }

        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            // Pumps this thread too: a form another test made from its thread (the transfer list) posts its updates here.
            while (!condition() && watch.ElapsedMilliseconds < 20000) { Application.DoEvents(); Thread.Sleep(50); }
            Assert.True(condition(), "timed out");
        }
    }
}
