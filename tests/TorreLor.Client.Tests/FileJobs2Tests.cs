/*
 * Drives file operations of the running client against the in-process test server: delete to the
 * recycle bin, locks, properties and log, linked files, per-file rights, audit, and restoring and
 * clearing the bin. Each test builds its rows directly in the server's State with Row, Bin and
 * Lock, always under lock (s) because that State is shared with the server. It then calls the
 * page's CS_Main_ handlers through TestClient.Call and checks their return strings, the toasts, or
 * the script sent to the page after a TestClient.Mark.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Common.store;
using TorreLor.Client.Forms;
using TorreLor.Dapper;
using TorreLor.Model;
using TorreLor.Server;
using Xunit;

namespace TorreLor.Client.Tests
{
    /// <summary>Delete, locks, properties and log, file links, file permissions, audit, recycle bin.</summary>
    public class FileJobs2Tests
    {
        /// <summary>
        /// The server's live state, the same object the host answers requests from.
        /// </summary>
        private readonly State s = TestServer.Host.State;
        private readonly string pi, proj;

        public FileJobs2Tests()
        {
            TestClient.Start();
            // xUnit builds a new instance for every test, so each test gets its own workspace and
            // project owned by u1001, and rows from other tests do not show up in its lists.
            lock (s) { pi = s.CreateWorkspace("u1001", "W14", "", "", "/rdcustom", false).pi_id; proj = s.CreateProject(pi, "u1001", "P14", "", "2").proj_id; }
        }

        [Fact]
        public void DeleteSendsTheConfirmedFilesWithWhatIsInTheirFoldersToTheBin()
        {
            JObject d = Row("D"), inD = Row("in.txt", Id(d)), f = Row("f.txt");
            // MakeSureDelete opens a modal FrmAlert; when Answering closes it with Cancel the
            // handler returns "false", and with OK it returns "true".
            Assert.Equal("false", Answering(DialogResult.Cancel, () => Call("MakeSureDelete", "false", pi, proj, "", "", "2", "")));
            Assert.Equal("true", Answering(DialogResult.OK, () => Call("MakeSureDelete", "false", pi, proj, "", "", "2", "")));

            // The types "0,1" match the ids in order: d is a folder, f a file, as Row types them.
            Call("DeleteFile", pi, proj, proj, Id(d) + "," + Id(f), "0,1", "u1001", "", "D");

            lock (s)
            {
                Assert.All(new[] { d, inD, f }, x => Assert.Equal("1", (string)x["del_flag"]));
                // in.txt was not in the request but is binned with its folder, and its bin_of
                // points to the folder's recycled_id.
                Assert.Equal((string)d["recycled_id"], (string)inD["bin_of"]);
                Assert.NotNull(f["recycled_id"]);
            }
        }

        [Fact]
        public void DeleteIsRefusedForAFileLockedByAnotherAndToAMemberWhoseDeleteRightWasTaken()
        {
            JObject locked = Row("locked.txt");
            // A lock held by u1002 must block u1001's delete.
            lock (s) s.Locks.Add(Lock(locked, "u1002"));
            Call("DeleteFile", pi, proj, proj, Id(locked), "1", "u1001", "", "locked.txt");
            Assert.True(TestClient.Toast("“locked.txt”已被他人锁定，不能删除"));

            // Bob's project, alice a member with its writers' role; bob took her delete right on folder F.
            string bpi, bproj;
            lock (s)
            {
                bpi = s.CreateWorkspace("u1002", "W14b", "", "", "/rdcustom", false).pi_id;
                bproj = s.CreateProject(bpi, "u1002", "P14b", "", "2").proj_id;
                // The role of the member row that CreateProject added last.
                s.ProjectMembers.Add(new ProjectMember { pi_id = bpi, proj_id = bproj, user_id = "u1001", role_id = s.ProjectMembers.Last().role_id, status = "1" });
            }
            JObject other = Row("other.txt", null, bpi, bproj), folder = Row("F", null, bpi, bproj), inside = Row("inside.txt", Id(folder), bpi, bproj);
            // A rights row on folder F, not on the file, taking the delete right from u1001.
            lock (s) s.FilePerms.Add(new JObject { ["pi_id"] = bpi, ["proj_id"] = bproj, ["file_id"] = Id(folder), ["perms_id"] = "p" + bpi, ["user_id"] = "u1001", ["perms_type"] = "{\"delete\":\"false\"}" });

            // other.txt has no rights row and is deleted; inside.txt, deleted with F as its
            // parent, is refused through the folder's row.
            Call("DeleteFile", bpi, bproj, bproj, Id(other), "1", "u1001", "", "other.txt");
            Call("DeleteFile", bpi, bproj, Id(folder), Id(inside), "1", "u1001", "", "inside.txt");
            Assert.True(TestClient.Toast("您没有删除“inside.txt”的权限"));
            // Nor may she give it back: only the workspace's or the project's manager sets rights.
            Call("PermsConfig", bpi, bproj, Id(inside), "inside.txt", "1");
            int m = TestClient.Mark();
            TestClient.Call("", "CS_Main_FilePermsSave", "u1001", "", "{\"delete\":\"true\"}");
            // "201" is the refusal; a successful save answers "200", as in
            // FilePermissionsListTheMembersAndSaveAMembersRights.
            Assert.Equal("js: cstojs_fileLimitSaveCallBack(\"201\", \"\")", TestClient.Js(m, "cstojs_fileLimitSaveCallBack("));
            // Only other.txt went to the bin.
            lock (s) Assert.Equal(new[] { "1", "0" }, new[] { other, inside }.Select(x => (string)x["del_flag"]));
        }

        [Fact]
        public void ALockShowsInTheListsUntilItsHolderUnlocks()
        {
            JObject d = Row("LD"), f = Row("l.txt", Id(d));
            Assert.Contains("\"status\":\"200\"", Call("LockDoc", pi, proj, Id(f), "u1001"));
            // The id list holds "none" before the real file id.
            Assert.Contains("\"user_id\":\"u1001\"", Call("GetFileIsLock", pi, "none," + Id(f)));
            // The folder reports a locked file because l.txt inside it is locked.
            Assert.Equal("true", Call("HasLockFile", pi, proj, Id(d)));
            Assert.Contains(Id(f), Call("GetLockList", pi, proj));
            Assert.Equal("false", Call("HasUnlockFile", pi, Id(f)));

            Assert.Equal("true", Call("UnLockDoc", pi, proj, Id(f), "u1001"));
            // After unlocking, IsFileLock answers "201" and HasUnlockFile turns true.
            Assert.Contains("\"status\":\"201\"", Call("IsFileLock", pi, Id(f)));
            Assert.Equal("true", Call("HasUnlockFile", pi, Id(f)));
        }

        [Fact]
        public void OnlyTheHolderUnlocksAndNobodyTakesAnothersLock()
        {
            JObject b = Row("b.txt"), a = Row("a.txt"), free = Row("free.txt");
            lock (s) s.Locks.Add(Lock(b, "u1002"));
            // Locking a file already held by u1002 answers "201", and u1001 cannot unlock it.
            Assert.Contains("\"status\":\"201\"", Call("LockDoc", pi, proj, Id(b), "u1001"));
            Assert.Equal("false", Call("UnLockDoc", pi, proj, Id(b), "u1001"));
            Assert.True(TestClient.Toast("您不是锁定者，不能解锁!"));
            Call("LockDoc", pi, proj, Id(a), "u1001");
            // A batch holding one own lock and one foreign lock fails as a whole: both locks are
            // still there afterwards, a.txt's included.
            Assert.Equal("false", Call("UnLockDocs", pi, proj, Id(a) + "," + Id(b), "u1001"));
            Assert.True(TestClient.Toast("您不是锁定者，不能解锁！"));
            lock (s) Assert.Equal(2, s.Locks.Count(l => (string)l["file_id"] == Id(a) || (string)l["file_id"] == Id(b)));

            // Unlocking a file that has no lock still answers "true", with its own toast.
            Assert.Equal("true", Call("UnLockDoc", pi, proj, Id(free), "u1001"));
            Assert.True(TestClient.Toast("该文件已经解锁!"));
        }

        [Fact]
        public void PropertiesAndTheOperationLogTellWhoDidWhat()
        {
            JObject d = Row("PD"), f = Row("p.txt", Id(d));
            Call("LockDoc", pi, proj, Id(f), "u1001");
            // The properties carry the lock holder's id.
            Assert.Contains("\"lock_user\":\"u1001\"", Call("GetDocProcpertie", pi, proj, Id(f)));

            int m = TestClient.Mark();
            Call("DocProperties", Id(f), pi, "p.txt", proj);
            // The properties dialog names the locker by display name, not by id.
            Assert.Contains("Alice Wang锁定于", TestClient.Js(m, "cstojs_fileProperties("));
            m = TestClient.Mark();
            Call("DirProperties", Id(d), pi);
            // The folder's properties count its one file.
            Assert.Contains("1个", TestClient.Js(m, "cstojs_fileProperties("));
            m = TestClient.Mark();
            Call("DocOperationLog", pi, proj, Id(f));
            // The file's log lists the lock taken above.
            Assert.Contains("锁定了文件", TestClient.Js(m, "cstojs_operateLog("));
        }

        [Fact]
        public void FileLinksAreListedOpenedAndDeleted()
        {
            JObject f = Row("host.txt");
            // The key follows the workspace's "/rdcustom" store path from the constructor, then
            // workspace, project and file name.
            string key = "rdcustom/" + pi + "/" + proj + "/l14.txt";
            // The object name is the key plus "/" plus the version plus the extension, so the link
            // row below, with path "/" + key and version "r14", points at this object.
            new Aliyun.OSS.OssClient("", "", "").PutObject(OSSTrans.bucketName, key + "/r14.txt", new MemoryStream(Encoding.UTF8.GetBytes("linked")));
            var k = new JObject { ["conn_id"] = "k" + pi, ["pi_id"] = pi, ["proj_id"] = proj, ["file_id"] = Id(f), ["name"] = "linked.txt", ["path"] = "/" + key, ["size"] = "6", ["version"] = "r14", ["user_id"] = "u1001" };
            lock (s) s.Conns.Add(k);
            Assert.Contains("linked.txt", Call("GetFileConnList", pi, proj, Id(f)));

            // OpenConnFile reads the store type from Cache.PersonalOtherDB, so a personal database
            // marking this workspace as OSS storage is swapped in; OwnDbs puts the old one back.
            using (TestClient.OwnDbs())
            {
                Cache.PersonalOtherDB = DataTests.NewPersonalDb();
                Cache.PersonalOtherDB.Insert(new ExProjItemInfo { pi_id = pi, store_type = Store.OSS });
                // The handler takes the link row as JSON written with single quotes.
                Call("OpenConnFile", k.ToString().Replace("\"", "'"));
                // Opening the link writes its log entry asynchronously, so the test waits for it
                // in State.
                WaitFor(() => { lock (s) return s.Logs.Any(l => (string)l["operaobj_id"] == "k" + pi && (string)l["content"] == "模板或关联文件预览"); });
            }
            // The handler name is spelled as the client defines it.
            Assert.Contains("\"status\":\"200\"", Call("DelteleConn", pi, proj, "k" + pi, Id(f)));
            Assert.DoesNotContain("linked.txt", Call("GetFileConnList", pi, proj, Id(f)));
        }

        [Fact]
        public void FilePermissionsListTheMembersAndSaveAMembersRights()
        {
            JObject f = Row("perm.txt");
            // u1002 joins the project, so the rights dialog lists him.
            lock (s) s.ProjectMembers.Add(new ProjectMember { pi_id = pi, proj_id = proj, user_id = "u1002", role_id = "", status = "1" });
            int m = TestClient.Mark();
            Call("PermsConfig", pi, proj, Id(f), "perm.txt", "1");
            Assert.Contains("Bob Li", TestClient.Js(m, "cstojs_fileLimit("));

            m = TestClient.Mark();
            // Saves rights for user u1002 on the file that PermsConfig opened.
            TestClient.Call("", "CS_Main_FilePermsSave", "u1002", "", "{\"delete\":\"false\"}");
            Assert.Contains("u1002", TestClient.Js(m, "cstojs_fileLimitSaveCallBack(\"200\""));
            // The save leaves exactly one rights row for the file, holding the JSON sent.
            lock (s) Assert.Equal("{\"delete\":\"false\"}", (string)s.FilePerms.Single(p => (string)p["file_id"] == Id(f))["perms_type"]);
        }

        [Fact]
        public void AFileSentForAuditIsCountedUntilItIsDecided()
        {
            JObject f = Row("audit.txt");
            var main = TestClient.Main;
            var files = new JObject { ["pi_id"] = pi, ["proj_id"] = proj, ["file_ids"] = Id(f), ["file_id"] = Id(f), ["apper"] = "u1002", ["auditor"] = "u1001" };
            // Post goes the way the page's own request goes, through CS_Main_DealAjaxArgs.
            Post("addFileAudit", files);
            Assert.Equal("true", Call("GetFileisAudit", pi, "none," + Id(f)));
            TestClient.Call("", "CS_Main_GetNotAuditNum", pi);
            // Once an audit is pending, the audit icon's image path turns red; the update is
            // asynchronous, hence the wait.
            WaitFor(() => main.normalAuditPng.Contains("red"));
            int m = TestClient.Mark();
            TestClient.Call("", "CS_Main_Audit", "init", files.ToString());
            Assert.Contains("audit.txt", TestClient.Js(m, "cstojs_LoadCommitListCallback("));

            // The audit_id the server assigned, needed to decide this audit; status "1" is the
            // decision.
            lock (s) files["audit_id"] = s.Audits.Single(a => (string)a["file_id"] == Id(f))["audit_id"];
            files["status"] = "1";
            Post("setFileAuditStatus", files);
            TestClient.Call("", "CS_Main_Audit", "single", files.ToString());
            TestClient.Js(m, "cstojs_DelIconForAudit(\"" + Id(f));
            // Once it is decided, nothing is pending and the icon loses its red path.
            WaitFor(() => !main.normalAuditPng.Contains("red"));
            Assert.Equal("false", Call("GetFileisAudit", pi, Id(f)));
        }

        [Fact]
        public void TheRecycleBinListsRestoresAndClears()
        {
            // g is a binned folder with in.txt binned along with it through bin_of, and z a binned
            // file.
            JObject g = Bin(Row("aaa14")), inG = Row("in.txt", Id(g)), z = Bin(Row("zzz14.txt"));
            lock (s) { inG["del_flag"] = "1"; inG["bin_of"] = g["recycled_id"]; }
            int m = TestClient.Mark();
            Call("GetRecycledList", pi, proj, "asc", "name", "1");
            string list = TestClient.Js(m, "cstojs_LoadRecycledList(");
            // Sorted by name ascending, aaa14 comes before zzz14.txt; in.txt is not listed on its
            // own because it belongs to g's bin entry.
            Assert.True(list.IndexOf("aaa14") < list.IndexOf("zzz14.txt") && !list.Contains("in.txt"));

            // Restoring g brings in.txt back with it.
            TestClient.Call("", "CS_Main_RebackRecord", (string)g["recycled_id"], Id(g), "0", proj);
            Assert.True(TestClient.Toast("成功还原文件“1”项、 失败“0”项!"));
            lock (s) Assert.Equal(new[] { "0", "0" }, new[] { g, inG }.Select(x => (string)x["del_flag"]));

            m = TestClient.Mark();
            // Clearing removes z from the server's files entirely, not just from the list.
            TestClient.Call("", "CS_Main_ClearRecycled", (string)z["recycled_id"], Id(z));
            Assert.True(TestClient.Toast("清空成功！"));
            lock (s) Assert.DoesNotContain(z, s.Files);
            Assert.DoesNotContain("zzz14.txt", TestClient.Js(m, "cstojs_LoadRecycledList("));
        }

        /// <summary>
        /// Every handler here is addressed on the li_fileinfo control with the CS_Main_ prefix.
        /// </summary>
        private string Call(string function, params string[] args) { return TestClient.Call("li_fileinfo", "CS_Main_" + function, args); }

        private static string Id(JObject f) { return (string)f["file_id"]; }

        /// <summary>A file (type "1") or folder (no extension) of the test's project (or of rpi/rproj), under parent (the project's root when null).</summary>
        private JObject Row(string name, string parent = null, string rpi = null, string rproj = null)
        {
            lock (s)
            {
                // A row with no parent gets its project's id as parent_id, so the project id
                // serves as the project's root folder.
                var f = new JObject
                {
                    ["file_id"] = s.NewId(), ["pi_id"] = rpi ?? pi, ["proj_id"] = rproj ?? proj, ["parent_id"] = parent ?? rproj ?? proj, ["name"] = name, ["size"] = 5L,
                    ["type"] = name.Contains(".") ? "1" : "0", ["version"] = "1", ["create_user"] = "u1001", ["create_time"] = s.Millis(),
                    ["modify_user"] = "u1001", ["modify_time"] = s.Millis(), ["del_flag"] = "0",
                };
                s.Files.Add(f);
                return f;
            }
        }

        /// <summary>
        /// Marks the row as in the bin with a fresh recycled_id and a delete time.
        /// </summary>
        private JObject Bin(JObject f) { lock (s) { f["del_flag"] = "1"; f["recycled_id"] = s.NewId(); f["delete_time"] = s.Millis(); } return f; }

        /// <summary>
        /// A handleLock row for the file's workspace, project and id, held by user; the caller adds
        /// it to State.
        /// </summary>
        private JObject Lock(JObject f, string user) { return new JObject { ["pi_id"] = f["pi_id"], ["proj_id"] = f["proj_id"], ["file_id"] = f["file_id"], ["user_id"] = user, ["lock_type"] = "handleLock", ["lock_time"] = s.Millis() }; }

        /// <summary>The page's own request: the body CS_Main_DealAjaxArgs builds, posted to the server.</summary>
        private static void Post(string method, JObject data)
        {
            string body = TestClient.Call("", "CS_Main_DealAjaxArgs", "FileAuditModel", method, data.ToString());
            // Posted to the test server's /entrance on the loopback address.
            new WebClient().UploadString("http://127.0.0.1:" + TestServer.Host.Port + "/entrance", body);
        }

        /// <summary>Runs call while a modal FrmAlert, opened on the program's UI thread, is answered with r.</summary>
        private static string Answering(DialogResult r, Func<string> call)
        {
            // call() blocks on the modal dialog, so a pool thread polls for it every 50 ms, up to
            // 200 times (about 10 seconds).
            Task.Run(() =>
            {
                for (int i = 0; i < 200; i++, Thread.Sleep(50))
                {
                    FrmAlert a = null;
                    try { a = Application.OpenForms.OfType<FrmAlert>().FirstOrDefault(f => f.Visible); } catch (InvalidOperationException) { } // changed meanwhile
                    // The result is set through Invoke on the form's UI thread; setting
                    // DialogResult closes a modal form.
                    if (a != null) { a.Invoke((MethodInvoker)(() => a.DialogResult = r)); return; }
                }
            });
            return call();
        }

        /// <summary>
        /// Polls for up to 20 seconds, then asserts, so a timeout fails the test here.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 20000) Thread.Sleep(50);
            Assert.True(condition());
        }
    }
}
