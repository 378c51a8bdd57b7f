/*
 * Covers browsing, creating, renaming, copying, moving and saving to the personal disk through the
 * running client's li_fileinfo handlers, against rows the test puts straight into the server's
 * State. The constructor waits until the client is online, swaps in a fresh Cache.PersonalOtherDB
 * and copies the blank office templates to where the client looks for them. It then makes a
 * workspace on Store.storepath and a project owned by u1001. Dialogs that block a call, such as
 * FrmScale, are answered by Answer from a pool thread, and WaitFor both waits and asserts.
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
using TorreLor.Server;
using Xunit;

namespace TorreLor.Client.Tests
{
    /// <summary>Browse folders and files, create a folder or an Office file, rename, copy, move, save to my disk.</summary>
    public class FileJobsTests : IDisposable
    {
        private readonly State s = TestServer.Host.State;
        private readonly string pi, proj;
        // The program's databases are given back after each test (SaveToMyDisk reads the personal disk from them).
        private readonly IDisposable programDbs;

        public FileJobsTests()
        {
            TestClient.Start();
            WaitFor(() => CheckNetWork.current_status); // the lists are asked for online only
            // OwnDbs is taken before PersonalOtherDB is replaced, so Dispose puts the program's
            // own database back.
            programDbs = TestClient.OwnDbs();
            Cache.PersonalOtherDB = DataTests.NewPersonalDb();
            // The blank templates beside the program (under dotnet test the test host's folder).
            string temp = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "officeTemp");
            Directory.CreateDirectory(temp);
            // Overwrites any template left from an earlier run.
            foreach (var f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "officeTemp"))) File.Copy(f, Path.Combine(temp, Path.GetFileName(f)), true);
            // Using Store.storepath rather than a fixed path keeps the server's storage keys in
            // line with the client's.
            lock (s) { pi = s.CreateWorkspace("u1001", "W13", "", "", Store.storepath, false).pi_id; proj = s.CreateProject(pi, "u1001", "P13", "", "2").proj_id; }
        }

        public void Dispose() { programDbs.Dispose(); }

        [Fact]
        public void AFoldersListShowsFoldersFirstWithTheirParentsAndTheUsersRights()
        {
            // b.txt is created before a.txt, so an order of a.txt before b.txt comes from the
            // sort, not from insertion order.
            JObject d = Row("D"), b = Row("b.txt", Id(d)), a = Row("a.txt", Id(d)), sub = Row("S", Id(d));
            int m = TestClient.Mark();
            Call("GetDirList", new JObject { ["pi_id"] = pi, ["proj_id"] = proj, ["parent_id"] = Id(d), ["pageIndex"] = "0", ["sortname"] = "name", ["sorttype"] = "asc" }.ToString(), "getDirList");
            string list = TestClient.Js(m, "cstojs_GetDirList(");
            // Expected order: folder S first, then a.txt, then b.txt; IndexOf(sub) > 0 also proves
            // S is present.
            Assert.True(list.IndexOf(Id(sub)) > 0 && list.IndexOf(Id(sub)) < list.IndexOf(Id(a)) && list.IndexOf(Id(a)) < list.IndexOf(Id(b)));
            // The call's result is not used; the test only waits for the script that adds the
            // folder-list icons.
            TestClient.Js(m, "cstojs_AddFoldListIcon(");
            m = TestClient.Mark();
            TestClient.Call("", "CS_Main_GetLeftDirList", pi, proj, proj, "0");
            Assert.Contains(Id(d), TestClient.Js(m, "cstojs_AddFoldListToProj("));

            Assert.Contains("b.txt", Call("GetDirOrDoc", pi, proj, Id(b)));
            string parents = Call("GetFileParent", pi, proj, Id(sub));
            Assert.True(parents.IndexOf(Id(d)) < parents.IndexOf(Id(sub)));
            // The owner's rights on a file allow modify, and GetAFilePerm reports the owner as
            // manager.
            Assert.Contains("\"modify\":\"true\"", Call("GetFilePerms", pi, proj, Id(a), "u1001", Id(d)));
            Assert.Equal("ismanager", Call("GetAFilePerm", pi, proj, Id(a)));
            Assert.Equal("Bob Li", Call("GetUserName", "u1002"));
            Assert.Contains("Bob Li", TestClient.Call("li_fileaudit", "CS_Main_GetUserInfoById", "u1002"));

            // With its parent folder in the bin, S has a deleted ancestor, so the lookup returns
            // "" and shows the toast.
            Bin(d);
            Assert.Equal("", Call("GetFileParentOfNoDel", pi, proj, Id(sub)));
            Assert.True(TestClient.Toast("文件或路径已被删除！"));
        }

        [Fact]
        public void AMemberDoesNotSeeWhatIsHiddenFromHimAndGetsHisRoleOrFileRights()
        {
            string bpi, bproj;
            lock (s)
            {
                bpi = s.CreateWorkspace("u1002", "W13b", "", "", Store.storepath, false).pi_id;
                bproj = s.CreateProject(bpi, "u1002", "P13b", "", "2").proj_id;
                // The view role's perm_type is written with single quotes.
                s.Roles.Add(new Role { role_id = bproj + "_view", role_name = "查看", perm_type = "'prfoview':'true'", pi_id = bpi, proj_id = bproj, type = "2" });
                s.ProjectMembers.Add(new ProjectMember { pi_id = bpi, proj_id = bproj, user_id = "u1001", role_id = bproj + "_view", status = "1" });
            }
            JObject d = Row("BD", null, bpi, bproj), seen = Row("seen.txt", Id(d), bpi, bproj), hidden = Row("hidden.txt", Id(d), bpi, bproj);
            // A rights row for u1001 marking hidden.txt not visible.
            lock (s) s.FilePerms.Add(new JObject { ["pi_id"] = bpi, ["proj_id"] = bproj, ["file_id"] = Id(hidden), ["perms_id"] = "h" + bpi, ["user_id"] = "u1001", ["perms_type"] = "{\"novisible\":\"true\"}" });

            // The hidden ids for the folder include hidden.txt, so the list below leaves it out.
            Assert.Contains(Id(hidden), Call("GetCurrentDirMyNoiVsible", bpi, bproj, Id(d), "u1001"));
            int m = TestClient.Mark();
            Call("GetDirList", new JObject { ["pi_id"] = bpi, ["proj_id"] = bproj, ["parent_id"] = Id(d), ["pageIndex"] = "0", ["sortname"] = "name", ["sorttype"] = "asc" }.ToString(), "getDirList");
            string list = TestClient.Js(m, "cstojs_GetDirList(");
            Assert.True(list.Contains("seen.txt") && !list.Contains("hidden.txt"));
            // For hidden.txt the file's own rights row, with its perms_id, is returned rather than
            // the role.
            Assert.Contains("h" + bpi, Call("GetAFilePerm", bpi, bproj, Id(hidden)));
            // seen.txt has no rights row, so u1001 gets the view role, which does not allow
            // modify.
            Assert.Contains("\"modify\":\"false\"", Call("GetFilePerms", bpi, bproj, Id(seen), "u1001", Id(d)));
        }

        [Fact]
        public void AFolderAndAnOfficeFileAreCreatedUnderTheirParent()
        {
            JObject d = Row("CD");
            Assert.Equal("true", Call("CheckReName", "new", "0"));
            // A name containing a NUL character is refused.
            Assert.Equal("false", Call("CheckReName", "a\0b", "0"));
            // The answer is JSON carrying the new folder's id under datas.file_id.
            string made = Call("CreateDir", pi, proj, Id(d), "new", "u1001", "2026-12-14 09:00:00");
            lock (s) Assert.Equal("new", (string)s.Files.Single(f => (string)f["file_id"] == (string)JObject.Parse(made)["datas"]["file_id"] && (string)f["parent_id"] == Id(d))["name"]);
            Assert.Contains("\"code\":\"true\"", Call("ExistPath", pi, proj, Id(d), "new", "0"));
            // The same name under the same parent is refused with "201".
            Assert.Contains("\"status\":\"201\"", Call("CreateDir", pi, proj, Id(d), "new", "u1001", ""));

            var doc = JObject.Parse(Call("CreateOfficeFile", pi, proj, Id(d), "new.doc", "u1001", "", "doc"))["datas"];
            // The store key is the row's path without its leading slash, then "/" + rev + ".doc";
            // for path "/a/b" and rev "r1" that gives "a/b/r1.doc".
            string key = ((string)doc["path"]).TrimStart('/') + "/" + doc["rev"] + ".doc";
            Assert.True(new Aliyun.OSS.OssClient("", "", "").DoesObjectExist(OSSTrans.bucketName, key));
            lock (s) Assert.Contains(s.Files, f => (string)f["name"] == "new.doc" && (string)f["parent_id"] == Id(d) && (string)f["doc_type"] == "doc");

            int m = TestClient.Mark();
            Call("Async_CreateDir", "async", "0", pi, proj, Id(d), "u1001", "");
            // The payload reaches the script as an escaped JSON string, hence the backslashed
            // quotes.
            Assert.Contains("\\\"name\\\":\\\"async\\\"", TestClient.Js(m, "cstojs_Async_CreateDir("));
            Call("Async_CreateOfficeFile", "async.xls", "1", pi, proj, Id(d), "u1001", "", "xls", "icon", "u1001");
            Assert.Contains("\\\"name\\\":\\\"async.xls\\\"", TestClient.Js(m, "cstojs_Async_CreateOfficeFile("));
            m = TestClient.Mark();
            Call("Async_CreateDir", "it's", "0", pi, proj, Id(d), "u1001", "");
            // The apostrophe never reaches the script as written.
            Assert.DoesNotContain("it's", TestClient.Js(m, "cstojs_Async_CreateDir("));
            Call("Async_CreateDir", "x\0y", "0", pi, proj, Id(d), "u1001", "");
            Assert.True(TestClient.Toast("文件夹名不合法！"));
        }

        [Fact]
        public void NothingIsCreatedInAWorkspaceOverItsSpace()
        {
            // 2L << 30 is 2,147,483,648 bytes on one row.
            Row("big.bin")["size"] = 2L << 30;
            // Answer must start before the call, since the call blocks while FrmScale is open.
            Answer<FrmScale>("btn_ok");
            Assert.Equal("{\"code\":\"false\"}", Call("CreateOfficeFile", pi, proj, proj, "full.txt", "u1001", "", "txt"));
            WaitFor(() => !Application.OpenForms.OfType<FrmScale>().Any());
            // The refusal also leaves the workspace's use_flag at "9".
            lock (s) Assert.Equal("9", s.Workspaces.Single(w => w.pi_id == pi).use_flag);
            lock (s) Assert.DoesNotContain(s.Files, f => (string)f["name"] == "full.txt");
        }

        [Fact]
        public void ARenameToANameTakenInTheFolderIsRefused()
        {
            JObject d = Row("RD"), a = Row("a.txt", Id(d)), b = Row("b.txt", Id(d));
            // "true" from ReNameExistPath means the name is already taken in the folder.
            Assert.Contains("\"code\":\"true\"", Call("ReNameExistPath", pi, proj, Id(d), "b.txt", "1"));
            Assert.Equal("false", Call("ReName", Id(a), pi, proj, "b.txt"));
            Assert.Contains("\"status\":\"201\"", Call("ReNameExistPath", pi, proj, Id(d), "c.txt", "1"));
            Assert.Equal("true", Call("ReName", Id(a), pi, proj, "c.txt"));
            lock (s) Assert.Equal(new[] { "c.txt", "b.txt" }, new[] { a, b }.Select(f => (string)f["name"]));

            lock (s) s.Locks.Add(new JObject { ["pi_id"] = pi, ["proj_id"] = proj, ["file_id"] = Id(b), ["user_id"] = "u1002", ["lock_type"] = "handleLock", ["lock_time"] = s.Millis() });
            // A lock held by u1002 blocks the rename, and the name stays unchanged.
            Assert.Equal("false", Call("ReName", Id(b), pi, proj, "d.txt"));
            lock (s) Assert.Equal("b.txt", (string)b["name"]);
        }

        [Fact]
        public void FilesAreCopiedIntoAnotherProjectMovedAndSavedToMyDisk()
        {
            string opi, oproj;
            lock (s)
            {
                opi = s.CreateWorkspace("u1001", "W13o", "", "", Store.storepath, false).pi_id;
                oproj = s.CreateProject(opi, "u1001", "P13o", "", "2").proj_id;
            }
            JObject d = Row("CP"), c = Row("c.txt", Id(d)), mv = Row("m.txt"), to = Row("TO", null, opi, oproj), within = Row("W");

            // Copies folder CP with its contents into folder TO of another workspace; the copies
            // take the target project's id.
            Call("DoCopy", Id(d), pi, proj, Id(to), opi, oproj, "u1001", "CP");
            lock (s)
            {
                var copy = s.Files.Single(f => (string)f["parent_id"] == Id(to));
                Assert.Equal("CP", (string)copy["name"]);
                Assert.Contains(s.Files, f => (string)f["parent_id"] == (string)copy["file_id"] && (string)f["name"] == "c.txt" && (string)f["proj_id"] == oproj);
            }
            // Moves m.txt from the root into folder W.
            Assert.Contains("\"status\":\"200\"", Call("CutFile", pi, proj, Id(within), Id(mv), "u1001", proj));
            lock (s) Assert.Equal(Id(within), (string)mv["parent_id"]);

            Call("SaveToMyDisk", Id(c), pi, proj);
            Assert.True(TestClient.Toast("保存成功,可前往个人网盘查看！"));
            // The saved copy sits at the root of u1001's project of type "1": its parent_id equals
            // that project's id.
            lock (s) Assert.Contains(s.Files, f => s.Projects.Any(p => p.project_type == "1" && p.user_id == "u1001" && p.proj_id == (string)f["proj_id"] && p.proj_id == (string)f["parent_id"]) && (string)f["name"] == "c.txt");
        }

        [Fact]
        public void ACopyIsRefusedWithoutTheRightOrSpaceAndAMoveIntoItselfIsRefused()
        {
            string bpi, bproj;
            lock (s)
            {
                bpi = s.CreateWorkspace("u1002", "W13c", "", "", Store.storepath, false).pi_id;
                bproj = s.CreateProject(bpi, "u1002", "P13c", "", "2").proj_id;
                // u1001 holds the project's manager role, yet the file's rights row below still
                // takes the copy right away.
                s.ProjectMembers.Add(new ProjectMember { pi_id = bpi, proj_id = bproj, user_id = "u1001", role_id = bproj + "_ProjectManagerRoleId", status = "1" });
            }
            JObject secret = Row("secret.txt", null, bpi, bproj);
            lock (s) s.FilePerms.Add(new JObject { ["pi_id"] = bpi, ["proj_id"] = bproj, ["file_id"] = Id(secret), ["perms_id"] = "c" + bpi, ["user_id"] = "u1001", ["perms_type"] = "{\"copy\":\"false\"}" });
            int m = TestClient.Mark();
            Call("DoCopy", Id(secret), bpi, bproj, proj, pi, proj, "u1001", "secret.txt");
            Assert.True(TestClient.Toast("您没有复制“secret.txt”的权限"));
            // Even a refused copy sends the page the script that marks the copy complete.
            TestClient.Js(m, "cstojs_SetCopyCompleteIsTrue(");

            JObject f = Row("f.txt"), d = Row("MD"), inD = Row("inD", Id(d));
            // A row of (1L << 30) - 7 bytes fills the workspace, so the 5-byte copy of f.txt below
            // brings up FrmScale and does not go through.
            Row("big.bin")["size"] = (1L << 30) - 7;
            Answer<FrmScale>("btn_ok");
            Call("DoCopy", Id(f), pi, proj, proj, pi, proj, "u1001", "f.txt");
            // Moving folder MD into its own child inD is refused with "201", and MD stays at the
            // root.
            Assert.Contains("\"status\":\"201\"", Call("CutFile", pi, proj, Id(inD), Id(d), "u1001", proj));
            lock (s)
            {
                // f.txt still exists only once in this workspace, so no copy was made.
                Assert.Single(s.Files, x => (string)x["name"] == "f.txt" && (string)x["pi_id"] == pi);
                Assert.DoesNotContain(s.Files, x => (string)x["proj_id"] == proj && (string)x["name"] == "secret.txt");
                Assert.Equal(proj, (string)d["parent_id"]);
            }
        }

        private string Call(string function, params string[] args) { return TestClient.Call("li_fileinfo", "CS_Main_" + function, args); }

        private static string Id(JObject f) { return (string)f["file_id"]; }

        /// <summary>A file (type "1") or folder (no extension) of the test's project (or of rpi/rproj), under parent (the project's root when null).</summary>
        private JObject Row(string name, string parent = null, string rpi = null, string rproj = null)
        {
            lock (s)
            {
                // Besides what FileJobs2Tests sets, rows here carry doc_type, path, rev and
                // hashcode.
                var f = new JObject
                {
                    ["file_id"] = s.NewId(), ["pi_id"] = rpi ?? pi, ["proj_id"] = rproj ?? proj, ["parent_id"] = parent ?? rproj ?? proj, ["name"] = name, ["size"] = 5L,
                    ["type"] = name.Contains(".") ? "1" : "0", ["version"] = "1", ["create_user"] = "u1001", ["create_time"] = s.Millis(),
                    ["modify_user"] = "u1001", ["modify_time"] = s.Millis(), ["del_flag"] = "0", ["doc_type"] = "txt", ["path"] = "", ["rev"] = "", ["hashcode"] = "",
                };
                s.Files.Add(f);
                return f;
            }
        }

        /// <summary>
        /// Marks the row as in the bin with a fresh recycled_id.
        /// </summary>
        private void Bin(JObject f) { lock (s) { f["del_flag"] = "1"; f["recycled_id"] = s.NewId(); } }

        /// <summary>Clicks control of the modal form T once it is shown on the program's UI thread.</summary>
        private static void Answer<T>(string control) where T : Form
        {
            Task.Run(() =>
            {
                for (int i = 0; i < 200; i++, Thread.Sleep(50))
                {
                    T f = null;
                    try { f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible); } catch (InvalidOperationException) { } // changed meanwhile
                    if (f == null) continue;
                    // The control is read from the form's private field of that name.
                    var c = (Control)typeof(T).GetField(control, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                    // OnClick is protected, so it is invoked by reflection, and through
                    // BeginInvoke so that the click runs on the form's UI thread; the watcher
                    // returns without waiting for it.
                    f.BeginInvoke(new Action(() => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty })));
                    return;
                }
            });
        }

        /// <summary>
        /// Polls every 50 ms for up to 20 seconds, then asserts the condition.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 20000) Thread.Sleep(50);
            Assert.True(condition());
        }
    }
}
