/*
 * Drives the running client through its console bridge against the in-process test server. Each
 * test first writes workspaces, projects and memberships straight into the shared server State
 * under lock(S), and waits for the client's local cache when the call under test reads it. It then
 * plays page calls with Call and, after taking a Mark, waits with Js for the script lines the
 * client prints back. Names carry a fresh GUID fragment, so tests sharing one server and one
 * client never collide. Where the page itself would post to the server, Post builds the body
 * through the client and sends it over HTTP. File dialogs and the info window are answered from
 * background threads that find the open form and act on it through BeginInvoke.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Forms;
using TorreLor.Server;
using Xunit;

namespace TorreLor.Client.Tests
{
    /// <summary>Workspaces and projects, played on the page's console against the server replacement.</summary>
    public class ProjectJobsTests
    {
        /// <summary>
        /// The server state is shared by every test, so each read or write of it in this class
        /// happens inside lock(S).
        /// </summary>
        static State S { get { return TestServer.Host.State; } }
        /// <summary>
        /// Plays a call in the frame named by an empty string; the result is the text after
        /// "return:", or null when the client printed "error:".
        /// </summary>
        static string Call(string f, params string[] a) { return TestClient.Call("", f, a); }
        /// <summary>
        /// Returns the first printed script line after mark that contains text, waiting up to 30 s
        /// for it.
        /// </summary>
        static string Js(int mark, string text) { return TestClient.Js(mark, text); }
        /// <summary>
        /// Takes the text between the first '(' and the last ')' of a printed script call and
        /// parses it as a JSON array, so string arguments come back unescaped: f("a", "1") gives
        /// ["a","1"]. This only works while the client prints each argument as a JSON literal.
        /// </summary>
        static JArray Args(string js) { int i = js.IndexOf('('); return JArray.Parse("[" + js.Substring(i + 1, js.LastIndexOf(')') - i - 1) + "]"); }

        // A workspace of owner's named uniquely, member (if any) a plain member of it.
        static Workspace Ws(string owner, string member)
        {
            // Without the pause, two workspaces made back to back could get the same millisecond,
            // and the newest-first assertion could not tell them apart.
            Thread.Sleep(2); // create_time (ms) orders the list
            lock (S)
            {
                // The name is "ws" plus the first 8 hex digits of a new GUID.
                var w = S.CreateWorkspace(owner, "ws" + Guid.NewGuid().ToString("N").Substring(0, 8), "", "", "", false);
                // The member row added next refers to this role id (pi_id + "_member"), so the
                // role is created in the same workspace first.
                S.Roles.Add(new Role { role_id = w.pi_id + "_member", role_name = "成员", perm_type = "", pi_id = w.pi_id, type = "1" });
                // A null member leaves the owner as the workspace's only member.
                if (member != null) S.WorkspaceMembers.Add(new WorkspaceMember { pi_id = w.pi_id, user_id = member, role_id = w.pi_id + "_member" });
                return w;
            }
        }

        /// <summary>
        /// Creates a project in w owned by owner, and optionally adds member to it with role "m"
        /// and status "1".
        /// </summary>
        static Project Proj(Workspace w, string owner, string member)
        {
            lock (S)
            {
                var p = S.CreateProject(w.pi_id, owner, "p" + Guid.NewGuid().ToString("N").Substring(0, 8), "", "2");
                if (member != null) S.ProjectMembers.Add(new ProjectMember { pi_id = w.pi_id, proj_id = p.proj_id, user_id = member, role_id = "m", status = "1" });
                return p;
            }
        }

        // Waits for the local cache to hold pi (the program's cache refresh, asked for at once instead of in 30 s).
        static void Synced(string pi)
        {
            // Forces the cache refresh up to 30 times, 500 ms apart (about 15 s), and stops as
            // soon as the list text contains pi. The Assert that follows reports the failure if it
            // never appears.
            for (int i = 0; i < 30 && !Call("CS_Main_GetLocalPIList").Contains(pi); i++) { Cache.initCacheDatas(null); Thread.Sleep(500); }
            Assert.Contains(pi, Call("CS_Main_GetLocalPIList"));
        }

        // What the page does with the arguments CS_Main_DealAjaxArgs built: posts them to the server itself.
        static JObject Post(string module, string method, object data)
        {
            // CS_Main_DealAjaxArgs returns the request body the client would send for module and
            // method, with data serialized to JSON.
            string body = Call("CS_Main_DealAjaxArgs", module, method, JsonConvert.SerializeObject(data));
            // Posts that body to /entrance on the loopback port of the test server and parses the
            // reply as a JSON object.
            using (var wc = new WebClient()) return JObject.Parse(wc.UploadString("http://127.0.0.1:" + TestServer.Host.Port + "/entrance", body));
        }

        // Answers the next file dialog (Mono's: a CommonDialog.DialogForm whose owner is the FileDialog) with path.
        static void Choosing(string path)
        {
            // The thread runs in the background so the test can go on to make the call that opens
            // the dialog. It checks up to 100 times, 100 ms apart (about 10 s), and gives up
            // without error if no dialog appears.
            new Thread(() =>
            {
                const BindingFlags Priv = BindingFlags.Instance | BindingFlags.NonPublic;
                for (int i = 0; i < 100; i++)
                {
                    Thread.Sleep(100);
                    // The dialog is found by its runtime type name, since that type is not public.
                    var f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType().Name == "DialogForm");
                    if (f == null) continue;
                    // The private owner field leads from the dialog form to the FileDialog that
                    // holds the name box and the button.
                    var d = f.GetType().GetField("owner", Priv).GetValue(f);
                    // The controls belong to the dialog's UI thread, so typing the path and
                    // clicking open/save are posted to that thread through BeginInvoke.
                    f.BeginInvoke(new Action(() =>
                    {
                        ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Priv).GetValue(d)).Text = path;
                        ((Button)typeof(FileDialog).GetField("openSaveButton", Priv).GetValue(d)).PerformClick();
                    }));
                    // Only the first dialog found is answered; a later one would stay open.
                    return;
                }
            }) { IsBackground = true }.Start();
        }

        // The logo limits: a new project's logo may be 1 MB (1048576 bytes), a workspace's must be smaller; the upload goes to storage.
        [Fact]
        public void ALogoOf1MBIsTakenForANewProjectButRefusedForAWorkspaceWhoseSmallerLogoIsStored()
        {
            // A workspace owned by u1001 with no other member.
            var w = Ws("u1001", null);
            Synced(w.pi_id);
            // Writes a temporary .png file of n zero bytes and returns its path.
            Func<int, string> file = n => { string f = System.IO.Path.GetTempFileName() + ".png"; System.IO.File.WriteAllBytes(f, new byte[n]); return f; };
            // Takes a mark, arms the dialog answer with a file of the given size, runs the call
            // that opens the dialog, and returns the arguments of the first script line matching
            // js.
            Func<int, Action, string, JArray> pick = (size, call, js) => { int m = TestClient.Mark(); Choosing(file(size)); call(); return Args(Js(m, js)); };
            // Opens the file picker of the new-project window.
            Action create = () => Call("CS_Main_CreateProjectWin", "openFile");
            // Runs the workspace logo update from the li_projitem frame, as u1001 for w.
            Action logo = () => TestClient.Call("li_projitem", "CS_Main_updatePiLogo", "u1001", w.pi_id, w.pi_name, "");
            // 1 << 20 is 1048576 bytes, exactly 1 MB, which the new project takes.
            var ok = pick(1 << 20, create, "cstojs_ProjUploadLogoResult(");
            Assert.Equal("200", (string)ok[0]);
            // The second argument is the image address that Global.initUserProjItemImage builds
            // from the fourth.
            Assert.Equal(Global.initUserProjItemImage((string)ok[3]), (string)ok[1]);
            // One byte more (1048577) is refused, with the message as the third argument.
            Assert.Equal("请上传3M以下图片", (string)pick((1 << 20) + 1, create, "cstojs_ProjUploadLogoResult(")[2]);
            // The same 1048576 bytes are refused for the workspace, with the message as the second
            // argument of the error line for w.
            Assert.Equal("上传失败，请上传1M以下图片", (string)pick(1 << 20, logo, "cstojs_ShowErrorMsgForPiTab(\"" + w.pi_id)[1]);
            // A 100-byte logo is accepted; the second argument of the success line is the updated
            // workspace as JSON.
            var done = JObject.Parse((string)pick(100, logo, "cstojs_UpdatePISuccess(\"" + w.pi_id)[1]);
            // The logo sent back must be the address built from the logo the server stored for w.
            lock (S) Assert.Equal(Global.initUserProjItemImage(w.logo), (string)done["logo"]);
            // Checked so the comparison above is not between two addresses built from an empty
            // logo.
            Assert.NotEqual("", w.logo);
        }

        [Fact]
        public void WorkspacesAreListedNewestFirstWithTheirCreatorProjectsAndRoles()
        {
            // bobs is created last and is owned by u1002 with u1001 as a member; p is a project in
            // mine.
            var mine = Ws("u1001", null); var p = Proj(mine, "u1001", null); var bobs = Ws("u1002", "u1001");
            Synced(bobs.pi_id);
            var ids = JArray.Parse(Call("CS_Main_GetLocalPIList")).Select(x => (string)x["pi_id"]).ToList();
            // bobs is newer, so it must come before mine.
            Assert.True(ids.IndexOf(bobs.pi_id) < ids.IndexOf(mine.pi_id));
            Assert.Equal(bobs.pi_name, (string)JObject.Parse(Call("CS_Main_GetLocalProjItemInfo", bobs.pi_id))["pi_name"]);
            Assert.Equal("u1002", Call("CS_Main_GetPICreater", bobs.pi_id));
            // Called from the li_usercenter frame; it returns the id of p, the only project in
            // mine.
            Assert.Equal(p.proj_id, TestClient.Call("li_usercenter", "CS_Main_GetProjItem", mine.pi_id));
            // u1001 manages its own workspace, but not the workspace owned by u1002.
            Assert.Equal(new[] { "true", "false" }, new[] { Call("CS_Main_IsProjItemManager", mine.pi_id, "u1001"), Call("CS_Main_IsProjItemManager", bobs.pi_id, "u1001") });
            // The creator's role id is pi_id + "_ProjectItemRoleId", not the "_member" role that
            // Ws adds.
            Assert.Equal(mine.pi_id + "_ProjectItemRoleId", (string)JObject.Parse(Call("CS_Main_GetPermsFromPItemByUser", mine.pi_id))["role_id"]);
        }

        // The workspace's info as FrmProjItemInfo fetches it; name, info and logo change by its manager only, the remark by any member.
        [Fact]
        public void WorkspaceInfoIsShownAndRenamedByItsManagerOnlyWhileAMemberSetsAnOwnRemark()
        {
            // w is u1001's own workspace; b is owned by u1002, with u1001 as a plain member.
            var w = Ws("u1001", null); var b = Ws("u1002", "u1001");
            Synced(b.pi_id);
            int m = TestClient.Mark();
            Call("CS_Main_GetProjItemInfo", w.pi_id, "");
            // The second argument of the info line holds the workspace under "datas", and its
            // pi_number must match the server's.
            Assert.Equal(w.pi_number, (string)JObject.Parse((string)Args(Js(m, "cstojs_SetProjItemInfoWin(\"" + w.pi_id))[1])["datas"]["pi_number"]);
            // A null remark sends an empty remark with the flag "false" (a rename only); any other
            // remark is sent with the flag "true". The result is the parsed second argument of the
            // success line.
            Func<Workspace, string, string, JObject> update = (x, name, remark) =>
            {
                int n = TestClient.Mark();
                TestClient.Call("li_projitem", "CS_Main_updateProjItemInfo", "u1001", x.pi_id, name, "", "", remark ?? "", remark == null ? "false" : "true");
                return JObject.Parse((string)Args(Js(n, "cstojs_UpdatePISuccess(\"" + x.pi_id))[1]);
            };
            // The manager's rename succeeds with status 200.
            Assert.Equal("200", (string)update(w, "Team", null)["status"]);
            Assert.Equal("Team", (string)JObject.Parse(Call("CS_Main_GetLocalProjItemInfo", w.pi_id))["pi_name"]);
            // A name of only a space is refused with 301.
            Assert.Equal("301", (string)update(w, " ", null)["status"]);
            // u1001 is only a member of b, so its rename is refused.
            Assert.Equal("301", (string)update(b, "Mine now", null)["status"]);
            // A remark with the name left unchanged is accepted and sent back.
            Assert.Equal("mine", (string)update(b, b.pi_name, "mine")["remark_name"]);
            // On the server, w is renamed, b keeps its name, and the remark is stored on u1001's
            // member row in b.
            lock (S) Assert.Equal(new[] { "Team", b.pi_name, "mine" }, new[] { w.pi_name, b.pi_name, S.WorkspaceMember(b.pi_id, "u1001").remark_name });
            // ToPIInfo opens the info window for the workspace; the call returns when it is closed.
            FrmProjItemInfo shown = null;
            // CS_Main_ToPIInfo blocks until the window closes. This thread waits up to about 10 s
            // for the window, then closes it on its own thread so the call can return.
            new Thread(() =>
            {
                for (int i = 0; i < 100 && shown == null; i++) { Thread.Sleep(100); shown = Application.OpenForms.OfType<FrmProjItemInfo>().FirstOrDefault(); }
                if (shown != null) shown.BeginInvoke(new Action(shown.Close));
            }) { IsBackground = true }.Start();
            Call("CS_Main_ToPIInfo", w.pi_id);
            // The window that opened must be the one for w.
            Assert.Equal(w.pi_id, shown.commonDto.PiId);
        }

        // The pin is stored by the server and comes back through the queue, which updates the local list.
        [Fact]
        public void PinningListsTheWorkspaceFirstAndUnpinningReleasesItAndANonMemberIsRefused()
        {
            var w = Ws("u1001", null); var p = Proj(w, "u1001", null);
            Synced(w.pi_id);
            int m = TestClient.Mark();
            Call("CS_Main_ChangeGroupMsg", p.proj_id, w.pi_id); // the page's message list names alice's link to the queue
            // Waiting for the message list line makes sure the link is set up before pinning.
            Js(m, "cstojs_LoadFaileOrSuccessMessageList(");
            m = TestClient.Mark();
            // An empty second argument pins the workspace.
            Assert.Equal("200", Call("CS_Main_StickProjItem", w.pi_id, ""));
            Js(m, "cstojs_StickProjItem(\"" + w.pi_id);
            // The drop-down list puts the pinned workspace first.
            Assert.Equal(w.pi_id, (string)JArray.Parse(Call("CS_Main_GetProjItemForDrop"))[0]["pi_id"]);
            m = TestClient.Mark();
            // The argument "stick" unpins a workspace that is already pinned.
            Assert.Equal("200", Call("CS_Main_StickProjItem", w.pi_id, "stick"));
            Js(m, "cstojs_RemoveStick(\"" + w.pi_id);
            // After unpinning, the local row's topdatetime is empty.
            Assert.Equal("", (string)JObject.Parse(Call("CS_Main_GetLocalProjItemInfo", w.pi_id))["topdatetime"]);
            // The new workspace of u1002 has no member, so u1001 is refused with 301.
            Assert.Equal("301", Call("CS_Main_StickProjItem", Ws("u1002", null).pi_id, ""));
        }

        [Fact]
        public void LeavingAWorkspaceNeedsThePasswordAndIsRefusedToItsCreatorAndToAProjectOwner()
        {
            // b: u1001 is a member, plus a project owned by u1002. own: created by u1001. b2:
            // u1001 is a member and owns a project in it.
            var b = Ws("u1002", "u1001"); Proj(b, "u1002", "u1001"); var own = Ws("u1001", null); var b2 = Ws("u1002", "u1001"); Proj(b2, "u1001", null);
            // b2 was created last, so waiting for it is taken to cover the two created before it.
            Synced(b2.pi_id);
            int m = TestClient.Mark();
            // A wrong password only prints validateFail with "201".
            Call("CS_Main_QuitProjItemWin", "quitProjItem", "wrong", b.pi_id);
            Js(m, "cstojs_validateFail(\"201\")");
            // The attempts on own and b2 are checked at the end on the server.
            Call("CS_Main_QuitProjItemWin", "quitProjItem", "alice123", own.pi_id);
            Call("CS_Main_QuitProjItemWin", "quitProjItem", "alice123", b2.pi_id);
            m = TestClient.Mark();
            Call("CS_Main_QuitProjItemWin", "quitProjItem", "alice123", b.pi_id);
            // A successful leave sends the page to the user centre with an empty project and "0".
            Js(m, "cstojs_usercenter(\"" + b.pi_id + "\", \"\", \"0\")");
            Assert.DoesNotContain(b.pi_id, Call("CS_Main_GetLocalPIList"));
            Assert.Equal("[]", Call("CS_Main_AddProject", b.pi_id));
            // Of the three, only u1001's membership of b was removed.
            lock (S) Assert.Equal(new[] { false, true, true }, new[] { b, own, b2 }.Select(x => S.WorkspaceMember(x.pi_id, "u1001") != null));
        }

        // The page posts getPIMemberList and hands the reply over; the cache keeps the members of the joined workspaces.
        [Fact]
        public void WorkspaceMembersAreListedFromTheServerReplyAndTheCache()
        {
            // The owner u1001 and member u1002 are in both the workspace and its project.
            var w = Ws("u1001", "u1002"); var p = Proj(w, "u1001", "u1002");
            Synced(w.pi_id);
            var reply = Post("ProjectItemModel", "getPIMemberList", new { pi_id = w.pi_id, user_id = "u1001" });
            int m = TestClient.Mark();
            // Hands the server's reply to the client, which passes the list on to the page.
            Call("CS_Main_ProjectItemMember", "getmember", reply.ToString());
            var list = JObject.Parse((string)Args(Js(m, "cstojs_getProjectItemMemberList("))[0]);
            // Only u1002 is marked as removable; the owner is not.
            Assert.Equal("u1002", string.Join(",", list["projectMemberList"].Where(x => (bool)x["canDel"]).Select(x => (string)x["user_id"])));
            Call("CS_Main_GetProjMemberList", w.pi_id, p.proj_id); // the page's project member list, which refreshes the cached workspace members
            string members = "";
            // The cache refresh is asynchronous, so this checks up to 50 times, 100 ms apart, for
            // u1002's display name.
            for (int i = 0; i < 50 && !members.Contains("Bob Li"); i++) { Thread.Sleep(100); members = Call("CS_Main_GetLocalProjectMember", "single", w.pi_id); }
            Assert.Contains("Bob Li", members);
            Assert.Contains("u1002", Call("CS_Main_GetLocalMembers"));
            // u1003 is not a member, so the server refuses it with 301.
            Assert.Equal("301", (string)Post("ProjectItemModel", "getPIMemberList", new { pi_id = w.pi_id, user_id = "u1003" })["status"]);
        }

        [Fact]
        public void ProjectInfoComesFromTheServerWhenNotCachedAndTheDiskIsTheUsersOwn()
        {
            // No Synced here, so the client has to fetch the project from the server.
            var b = Ws("u1002", "u1001"); var p = Proj(b, "u1002", "u1001");
            int m = TestClient.Mark();
            Call("CS_Main_GetProjInfoWithPerm", b.pi_id, p.proj_id, "u1001");
            // The tab line ends with the workspace name, the project name, the creator's display
            // name, two empty values and "false".
            Assert.EndsWith(", \"" + b.pi_name + "\", \"" + p.proj_name + "\", \"Bob Li\", \"\", \"\", \"false\")", Js(m, "cstojs_SetProjToFileTab(\"" + p.proj_id));
            Assert.Equal(p.proj_name, (string)JObject.Parse(Call("CS_Main_GetProjName", b.pi_id, p.proj_id))["proj_name"]);
            // u1001 does not manage p, is not its only manager, and p is not u1001's disk.
            Assert.Equal(new[] { "false", "false", "false" }, new[] { Call("CS_Main_IsProjManager", b.pi_id, p.proj_id, "u1001"), TestClient.Call("li_fileinfo", "CS_Main_OnlyProjManager", b.pi_id, p.proj_id, "u1001"), Call("CS_Main_IsMyDisk", b.pi_id, p.proj_id) });
            // The disk info names the user's own workspace and project, which count as their disk,
            // with the update permission set.
            var disk = JObject.Parse(Call("CS_Main_GetDiskInfo"));
            Assert.Equal("true", Call("CS_Main_IsMyDisk", (string)disk["pi_id"], (string)disk["proj_id"]));
            Assert.Contains("'prupdatepr':'true'", Call("CS_Main_GetPermsFromPorjByUser", (string)disk["pi_id"], (string)disk["proj_id"]));
        }

        [Fact]
        public void CreatedProjectsAreListedByNameAndAnEmptyNameOrAMemberWithoutPiaddprIsRefused()
        {
            var w = Ws("u1001", null); var b = Ws("u1002", "u1001");
            // The owner may create projects in w.
            Assert.Equal("true", Call("CS_Main_CanCreateProject", w.pi_id));
            // Creates a project and returns the result line from character 28 on. "js: " (4
            // characters) plus "cstojs_ProjCreateResult(" (24) are dropped, leaving the arguments
            // and the closing parenthesis.
            Func<Workspace, string, string> create = (x, name) =>
            {
                int m = TestClient.Mark();
                Call("CS_Main_CreateProjectWin", "createProject", x.pi_id, "", name, "", "");
                return Js(m, "cstojs_ProjCreateResult(").Substring(28);
            };
            Assert.Equal("\"200\", \"\")", create(w, "Beta"));
            Assert.Equal("\"200\", \"\")", create(w, "Alpha"));
            // Beta was created first, yet the list is sorted by name, so Alpha comes first.
            Assert.Equal(new[] { "Alpha", "Beta" }, JArray.Parse(Call("CS_Main_AddProject", w.pi_id)).Select(x => (string)x["proj_name"]));
            // A blank name is refused with 201.
            Assert.Equal("\"201\", \"项目名称不能为空\")", create(w, " "));
            // u1001 is only a member of b, without the create permission.
            Assert.Equal("\"201\", \"无权限创建项目\")", create(b, "Gamma"));
            // Only Alpha and Beta were created in the two workspaces.
            lock (S) Assert.Equal(2, S.Projects.Count(x => x.pi_id == w.pi_id || x.pi_id == b.pi_id));
        }

        // The page posts updateProject itself; ProjectInfoWin then updates the local row.
        [Fact]
        public void ProjectInfoIsEditedOnlyWithTheUpdatePermAndTheTrimmedNameIsKeptLocally()
        {
            var w = Ws("u1001", null); var p = Proj(w, "u1001", null); var b = Ws("u1002", "u1001"); var bp = Proj(b, "u1002", "u1001");
            Synced(b.pi_id);
            // u1001 manages w, so it holds the update permission on p.
            Assert.Equal("true", Call("CS_Main_ProjectInfoWin", "hasUpdateProjPerm", w.pi_id, p.proj_id));
            Assert.Equal("false", Call("CS_Main_GetUpdatePrPerm", b.pi_id, bp.proj_id));
            // The server refuses the update on bp, which u1001 may not edit.
            Assert.Equal("301", (string)Post("ProjectModel", "updateProject", new { pi_id = b.pi_id, proj_id = bp.proj_id, user_id = "u1001", proj_name = "x" })["status"]);
            // The server accepts the untrimmed name for u1001's own project.
            Assert.Equal("200", (string)Post("ProjectModel", "updateProject", new { pi_id = w.pi_id, proj_id = p.proj_id, user_id = "u1001", proj_name = " New " })["status"]);
            int m = TestClient.Mark();
            // The client is given the untrimmed name as well, but sends the trimmed one to the
            // page and keeps it in its local row.
            Call("CS_Main_ProjectInfoWin", "updateInfo", w.pi_id, p.proj_id, " New ", "info", "", "");
            Js(m, "cstojs_UpdateProjName(\"" + w.pi_id + "\", \"" + p.proj_id + "\", \"New\")");
            Assert.Equal("New", (string)JObject.Parse(Call("CS_Main_GetLocalProjInfo", w.pi_id, p.proj_id))["proj_name"]);
        }

        [Fact]
        public void DeletingAProjectNeedsThePasswordAndItsOwnerAndTakesItFromTheLocalList()
        {
            var w = Ws("u1001", null); var p = Proj(w, "u1001", null); var b = Ws("u1002", "u1001"); var bp = Proj(b, "u1002", "u1001");
            Synced(b.pi_id);
            int m = TestClient.Mark();
            // getProj puts the project's name into the delete window.
            Call("CS_Main_DeleteProjWin", "getProj", w.pi_id, p.proj_id);
            Js(m, "cstojs_SetDeleteProjWin(\"" + p.proj_name + "\")");
            // A wrong password gives 201 and u1001's password gives 200.
            Assert.Equal(new[] { "201", "200" }, new[] { Call("CS_Main_DeleteProjWin", "validatePassword", "x"), Call("CS_Main_DeleteProjWin", "validatePassword", "alice123") });
            // The project in b is owned by u1002, so its deletion is refused.
            Assert.Equal("301", (string)Post("ProjectModel", "deleteProject", new { pi_id = b.pi_id, proj_id = bp.proj_id, user_id = "u1001" })["status"]);
            Assert.Equal("200", (string)Post("ProjectModel", "deleteProject", new { pi_id = w.pi_id, proj_id = p.proj_id, user_id = "u1001" })["status"]);
            m = TestClient.Mark();
            // After the server has deleted it, the client closes the project's tabs and drops it
            // locally.
            Call("CS_Main_DeleteProjWin", "deleteProject", w.pi_id, p.proj_id);
            Js(m, "cstojs_RemoveAllTab(");
            Assert.Equal("[]", Call("CS_Main_AddProject", w.pi_id));
        }

        [Fact]
        public void QuittingAProjectLeavesItButItsOwnerIsRefused()
        {
            // p1 and a second project are owned by u1002, with u1001 as a member; mine is owned by
            // u1001 in the same workspace b.
            var b = Ws("u1002", "u1001"); var p1 = Proj(b, "u1002", "u1001"); Proj(b, "u1002", "u1001"); var mine = Proj(b, "u1001", null);
            Synced(b.pi_id);
            TorreLor.Client.model.project.ProjectParameter.PersonalDB = null; // as before anything set it: getProj hands it on
            int m = TestClient.Mark();
            Call("CS_Main_QuitProjWin", "getProj", b.pi_id, p1.proj_id);
            // The quit window is given the project name and "false".
            Js(m, "cstojs_SetQuitProjWin(\"" + p1.proj_name + "\", \"false\")");
            // u1001 owns mine, so quitting it must leave the membership in place (checked at the
            // end).
            Call("CS_Main_QuitProjWin", "quitProject", b.pi_id, mine.proj_id, "false");
            m = TestClient.Mark();
            Call("CS_Main_QuitProjWin", "quitProject", b.pi_id, p1.proj_id, "false");
            // A successful quit sends the page to the user centre with b, p1 and "1".
            Js(m, "cstojs_usercenter(\"" + b.pi_id + "\", \"" + p1.proj_id + "\", \"1\")");
            Assert.DoesNotContain(p1.proj_id, Call("CS_Main_AddProject", b.pi_id));
            // On the server, only the membership of p1 is gone.
            lock (S) Assert.Equal(new[] { false, true }, new[] { p1, mine }.Select(x => S.ProjectMember(x.proj_id, "u1001") != null));
        }

        [Fact]
        public void HandingOverAProjectNeedsThePasswordAndAMemberAsTheNewOwner()
        {
            var w = Ws("u1001", "u1002"); var p = Proj(w, "u1001", "u1002");
            int m = TestClient.Mark();
            // A wrong password gives status 201 and an error message.
            Call("CS_Main_TurnProjectWin", "validatePassword", w.pi_id, p.proj_id, "u1001", "x");
            Js(m, "cstojs_validateTurnResult(\"201\", \"密码错误，请重新输入\", \"\")");
            m = TestClient.Mark();
            Call("CS_Main_TurnProjectWin", "validatePassword", w.pi_id, p.proj_id, "u1001", "alice123");
            // The right password gives 200, and the line also carries u1002's display name as a
            // candidate.
            Assert.Contains("Bob Li", Js(m, "cstojs_validateTurnResult(\"200\""));
            m = TestClient.Mark();
            Call("CS_Main_TurnProjectWin", "turnProject", w.pi_id, p.proj_id, "u1001", "u1003");
            // u1003 is not a project member, so the handover is refused with 301.
            Js(m, "cstojs_TurnResult(\"301\", \"新负责人不是项目成员\"");
            m = TestClient.Mark();
            Call("CS_Main_TurnProjectWin", "turnProject", w.pi_id, p.proj_id, "u1001", "u1002");
            // Both lines are looked for from the same mark, so their order is not checked.
            Js(m, "cstojs_SetProjCreaterName(\"" + p.proj_id + "\", \"Bob Li\")");
            Js(m, "cstojs_TurnResult(\"200\"");
            // The server's project now belongs to u1002.
            lock (S) Assert.Equal("u1002", p.user_id);
        }

        [Fact]
        public void RecentProjectsListTheLastEnteredFirstAndOneCanBeRemoved()
        {
            // A random workspace id makes these two entries this test's own.
            string pi = Guid.NewGuid().ToString("N");
            Call("Cs_Main_addEnterProj", pi, "a");
            // More than a second apart, so "b" is entered later than "a".
            Thread.Sleep(1100);
            Call("Cs_Main_addEnterProj", pi, "b");
            int m = TestClient.Mark();
            Call("Cs_Main_getEnterProjList");
            // The closure reads m when it runs, so after m is reset below, it looks only at the
            // list printed after the removal.
            Func<JToken> first = () => JArray.Parse((string)Args(Js(m, "cstojs_showRencenEnterProb("))[0])[0];
            var b = first();
            // The newest entry is "b": its pi_id and proj_id joined give pi + "b".
            Assert.Equal(pi + "b", (string)b["pi_id"] + b["proj_id"]);
            m = TestClient.Mark();
            // Removing the entry by its id leaves "a" first.
            Call("Cs_Main_delEnterProj", (string)b["id"]);
            Assert.Equal(pi + "a", (string)first()["pi_id"] + first()["proj_id"]);
        }

        // The space check of uploads and copies (FileInfo.CheckPIDiskSpace) against the free space the unpaid workspace has.
        [Fact]
        public void AWorkspaceHasTheFreeSpaceSoMoreIsRefusedAndAFullOneIsMarkedLimited()
        {
            // gb is 1073741824 bytes (1 << 30).
            var w = Ws("u1001", null); long gb = 1L << 30;
            var files = new TorreLor.Client.model.fileinfo.FileInfo();
            // One byte under gb gives 0, one byte over gives 1, and an unknown workspace gives -1.
            Assert.Equal(new[] { 0, 1, -1 }, new[] { files.CheckPIDiskSpace(w.pi_id, gb - 1), files.CheckPIDiskSpace(w.pi_id, gb + 1), files.CheckPIDiskSpace("none", 0) });
            // Adds an undeleted file of gb + 1 bytes to w, filling its space.
            lock (S) S.Files.Add(new JObject { ["pi_id"] = w.pi_id, ["proj_id"] = "", ["type"] = "1", ["del_flag"] = "0", ["size"] = gb + 1 });
            // With the space full, even 0 more bytes gives 2.
            Assert.Equal(2, files.CheckPIDiskSpace(w.pi_id, 0));
            // The check also marked the server's workspace with use_flag "9".
            Assert.Equal("9", w.use_flag);
        }
    }
}
