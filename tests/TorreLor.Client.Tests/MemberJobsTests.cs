/*
 * Exercises the client's member-management console calls end to end against the in-process test
 * server's State. Each test seeds its own workspace and project straight into State under its
 * lock. It then takes a Mark, invokes a CS_Main_ function through TestClient.Call, and waits for
 * the matching cstojs_ script line. Last, it checks the server's ProjectMembers, messages or sent
 * log, or the client's local databases. Answer must be started before a call that opens a modal
 * form, because that call blocks until the form closes. Until polls for effects that finish on
 * other threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Forms;
using TorreLor.Dapper;
using TorreLor.Message;
using TorreLor.Model;
using TorreLor.Server;
using Xunit;

namespace TorreLor.Client.Tests
{
    // Members, invitations, join requests and roles, played as alice (u1001) on her running program.
    public class MemberJobsTests
    {
        /// <summary>
        /// Reading S always starts the client first, so the test host and its State exist before
        /// any seeding.
        /// </summary>
        static State S { get { TestClient.Start(); return TestServer.Host.State; } }

        // A project of owner's in a workspace of its own; members "u1002:1" joined, "u1002:0" invited.
        static Project Proj(string owner, params string[] members)
        {
            lock (S)
            {
                var w = S.CreateWorkspace(owner, "ws12", "", "", "", false);
                // The random six-character suffix keeps project names distinct across tests that
                // share one State.
                var p = S.CreateProject(w.pi_id, owner, "p12-" + Guid.NewGuid().ToString("N").Substring(0, 6), "", "2");
                // An entry such as "u1002:1" splits into the id and the status. Status "1" also
                // adds a workspace member; both statuses add a project member with the project's
                // member role. An entry without a colon throws at m[1].
                foreach (var m in members.Select(x => x.Split(':')))
                {
                    if (m[1] == "1") S.WorkspaceMembers.Add(new WorkspaceMember { pi_id = w.pi_id, user_id = m[0], role_id = "r" });
                    S.ProjectMembers.Add(new ProjectMember { pi_id = w.pi_id, proj_id = p.proj_id, user_id = m[0], role_id = p.proj_id + "_ProjectMemberRoleId", status = m[1] });
                }
                return p;
            }
        }

        /// <summary>
        /// Returns null when the user has no row in the project. Tests use this to show a member
        /// was never added or has been removed.
        /// </summary>
        static string Status(Project p, string uid) { lock (S) { var m = S.ProjectMembers.FirstOrDefault(x => x.proj_id == p.proj_id && x.user_id == uid); return m == null ? null : m.status; } }

        static string Call(string f, params string[] a) { return TestClient.Call("", f, a); }

        // Clicks control of the modal T once it is open (the console call that opens it waits for it).
        static void Answer<T>(string control) where T : Form
        {
            // Polls on a pool thread, because the test thread will be blocked inside the console
            // call that opens the form.
            Task.Run(() =>
            {
                // At most 200 polls of 100 ms, about 20 s. Only a visible form counts, so a form
                // still being built is skipped. If no form appears in time, the task simply ends.
                for (int i = 0; i < 200; i++, Thread.Sleep(100))
                {
                    T f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible);
                    if (f == null) continue;
                    // Looks only at non-public fields reachable from T itself. It does not walk
                    // the base types the way FormsTests.Field does.
                    var c = (Control)typeof(T).GetField(control, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                    // BeginInvoke marshals the click onto the form's UI thread, where its handlers
                    // must run. The pool thread does not wait for it.
                    f.BeginInvoke(new Action(() => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty })));
                    return;
                }
            });
        }

        /// <summary>
        /// Waits up to 200 × 100 ms. The final assertion re-checks, so a timeout fails the test.
        /// </summary>
        static void Until(Func<bool> done) { for (int i = 0; i < 200 && !done(); i++) Thread.Sleep(100); Assert.True(done()); }

        /// <summary>
        /// Builds an inv_jion tip from u1002 to u1001 with opera_status "0". Its msg_id is derived
        /// from the project id, so each project's tip has its own id.
        /// </summary>
        static string Tip(Project p) { return new JObject { ["msg_id"] = "m" + p.proj_id, ["pi_id"] = p.pi_id, ["proj_id"] = p.proj_id, ["send_id"] = "u1002", ["accept_id"] = "u1001", ["type"] = "inv_jion", ["send_time"] = "2020-01-01 10:00:00", ["opera_status"] = "0" }.ToString(); }

        [Fact]
        public void MemberListShowsWhoMayBeManagedAndFillsTheJoinedWorkspaces()
        {
            var p = Proj("u1001", "u1002:1", "u1003:0");
            int m = TestClient.Mark();
            Call("CS_Main_GetProjMemberList", p.pi_id, p.proj_id);
            // Substring(29) drops the 29-character prefix "js: cstojs_getProjMemberList(", and
            // TrimEnd removes the closing parenthesis. The argument is a JSON string literal, so
            // it is parsed once to unquote it and again to read memberList.
            var list = (JArray)JObject.Parse(JToken.Parse(TestClient.Js(m, "cstojs_getProjMemberList(").Substring(29).TrimEnd(')')).ToString())["memberList"];
            // The owner u1001 is listed as joined but not editable, joined u1002 is editable, and
            // pending u1003 is not. Sorting removes any dependence on list order.
            Assert.Equal(new[] { "u1001:1:False", "u1002:1:True", "u1003:0:False" }, list.Select(x => x["user_id"] + ":" + x["status"] + ":" + x["canEdit"]).OrderBy(x => x));
            // The same call also fills Cache.InjoinPIMember off the test thread, hence the
            // polling. ToList takes a snapshot before it is searched.
            Until(() => Common.Cache.InjoinPIMember.ToList().Any(x => x.pi_id == p.pi_id && x.MemberList.Any(u => u.User_id == "u1002")));
        }

        [Fact]
        public void InviteByEmailMakesAPendingMemberAndReachesTheInvitee()
        {
            var p = Proj("u1001");
            var got = new List<string>();
            // A second queue link plays u1002. Its first Send names the link's user, so
            // invitations addressed to u1002 reach the got list.
            var bob = new MessageCore("tcp://127.0.0.1:" + TestServer.Host.QueuePort, "");
            bob.onReceive += x => { lock (got) got.Add(x); };
            bob.Send("{\"user_id\":\"u1002\"}");
            // The lookup matches an address given in a different letter case. An unknown address
            // answers with status 201 instead of a user.
            Assert.Contains("\"user_id\":\"u1002\"", Call("CS_Main_GetUserByEmail", "BOB@example.com"));
            Assert.Contains("\"status\":\"201\"", Call("CS_Main_GetUserByEmail", "nobody@example.com"));

            int m = TestClient.Mark();
            Call("CS_Main_SendInviteByEmail", p.pi_id, p.proj_id, "bob@example.com", "u1002");
            // The quotes are escaped because the member list travels inside the script call as a
            // JSON string.
            Assert.Contains("\\\"u1002\\\"", TestClient.Js(m, "cstojs_getProjMemberList("));
            // An emailed invitation leaves the invitee pending, with status "0", not joined.
            Assert.Equal("0", Status(p, "u1002"));
            Until(() => { lock (got) return got.Any(x => x.Contains("inv_jion") && x.Contains(p.proj_id)); });
        }

        [Fact]
        public void InvitingPastTheSeatLimitIsRefusedWithTheScaleDialog()
        {
            var p = Proj("u1001", "u1002:1"); // the free seats (2) are taken
            // The scale dialog's answer is queued before the call, because the call waits for that
            // dialog.
            Answer<FrmScale>("btn_ok");
            int m = TestClient.Mark();
            Call("CS_Main_InviteMembers", p.pi_id, p.proj_id, "u1003");
            // Waits for the list refresh so the member check below reads the settled State.
            TestClient.Js(m, "cstojs_getProjMemberList(");
            Assert.Null(Status(p, "u1003"));
        }

        [Fact]
        public void ABatchInviteStopsAtTheFirstRefusedIdAndSaysSo()
        {
            var p = Proj("u1001", "u1002:0"); // u1002 is invited already
            int m = TestClient.Mark();
            // The ids are comma separated. u1002 is refused first, and the assertions show u1003
            // is never added after that refusal.
            Call("CS_Main_InviteMembers", p.pi_id, p.proj_id, "u1002,u1003");
            TestClient.Js(m, "cstojs_getProjMemberList(");
            Assert.True(TestClient.Toast("部分成员邀请失败，请重新邀请"));
            Assert.Null(Status(p, "u1003"));
        }

        [Fact]
        public void MultiInviteMailsOrTextsUnknownAccountsAndRefusesOtherText()
        {
            var p = Proj("u1001");
            int m = TestClient.Mark();
            // Three entries: an email address, a mobile number and text that is neither. The
            // handler answers each one by its index.
            Call("CS_Main_MultiInvite", p.pi_id, p.proj_id, "u1001", "[{\"index\":0,\"text\":\"dave@example.org\"},{\"index\":1,\"text\":\"13912345678\"},{\"index\":2,\"text\":\"dave\"}]");
            // Waits for the state of index 2, the last entry, so all three lines have been
            // written.
            TestClient.Js(m, "cstojs_showInviteState(\"2\""); // the states are posted to the UI thread after the handler returns
            Assert.Equal(new[] { "\"0\", \"发送邮件成功\"", "\"1\", \"发送手机成功\"", "\"2\", \"请输入正确的邮箱或者手机号\"" },
                TestClient.Lines(m).Where(l => l.StartsWith("js: cstojs_showInviteState(")).Select(l => l.Substring(27, l.Length - 28)));
            // The server's Sent log holds an email and an SMS for this project. The rejected third
            // entry sends nothing.
            lock (S) Assert.Equal(new[] { "email:dave@example.org", "sms:13912345678" }, S.Sent.Where(x => (string)x["proj_id"] == p.proj_id).Select(x => x["kind"] + ":" + x["to"]));
        }

        [Fact]
        public void RoleChangesOnlyToARoleOfTheProject()
        {
            var p = Proj("u1001", "u1002:1");
            var other = Proj("u1001");
            int m = TestClient.Mark();
            // Role ids have the form project id plus a role suffix. A role of the same project is
            // accepted and reported as True.
            Call("CS_Main_UpdateRole", p.pi_id, p.proj_id, p.proj_id + "_ProjectManagerRoleId", "u1002", "项目管理员");
            Assert.StartsWith("js: cstojs_updateProjRole(\"True\"", TestClient.Js(m, "cstojs_updateProjRole("));
            m = TestClient.Mark();
            // A role id belonging to another project is reported as False. The member keeps the
            // manager role set by the first call.
            Call("CS_Main_UpdateRole", p.pi_id, p.proj_id, other.proj_id + "_ProjectManagerRoleId", "u1002", "项目管理员");
            Assert.StartsWith("js: cstojs_updateProjRole(\"False\"", TestClient.Js(m, "cstojs_updateProjRole("));
            lock (S) Assert.Equal(p.proj_id + "_ProjectManagerRoleId", S.ProjectMember(p.proj_id, "u1002").role_id);
        }

        [Fact]
        public void ManagerRemovesMembersAndInvitationsButAPlainMemberMayNot()
        {
            var p = Proj("u1001", "u1002:1", "u1003:0");
            // Deleting a member asks for confirmation in FrmMemberTip, which is answered here
            // before the call.
            Answer<FrmMemberTip>("btn_ok");
            int m = TestClient.Mark();
            Call("CS_Main_DeleteMember", p.pi_id, p.proj_id, "u1002", "1");
            TestClient.Js(m, "cstojs_getProjMemberList(");
            // Deleting the pending invitation of u1003 goes through its own console call, and no
            // confirmation is answered for it.
            Call("Cs_Main_DeleteInvited", p.pi_id, p.proj_id, "u1003", "1");
            Assert.Null(Status(p, "u1002"));
            Assert.Null(Status(p, "u1003"));

            // In this project u1002 is the owner and u1001 only a joined member. The same delete
            // leaves u1003's status at "1".
            var bobs = Proj("u1002", "u1001:1", "u1003:1");
            Answer<FrmMemberTip>("btn_ok");
            m = TestClient.Mark();
            Call("CS_Main_DeleteMember", bobs.pi_id, bobs.proj_id, "u1003", "1");
            TestClient.Js(m, "cstojs_getProjMemberList(");
            Assert.Equal("1", Status(bobs, "u1003"));
        }

        [Fact]
        public void ApplicationToJoinReachesTheProjectsManager()
        {
            var p = Proj("u1002");
            int m = TestClient.Mark();
            // The project is found by its number, and the 200 reply carries its id.
            Call("CS_Main_ApplyJoinProjectWin", "getProjByPrNumber", p.proj_number);
            Assert.Contains(p.proj_id, TestClient.Js(m, "cstojs_SetApplyWin(\"200\""));
            Call("CS_Main_ApplyJoinProjectWin", "applyToJoinProject", p.proj_number, "let me in");
            TestClient.Js(m, "cstojs_ApplyJoinProjectResult(\"{\\\"status\\\":\\\"200\\\"");
            // The application is stored as an apply_jion message from u1001 addressed to the owner
            // u1002.
            lock (S) Assert.Contains(S.Messages, x => (string)x["type"] == "apply_jion" && (string)x["accept_id"] == "u1002" && (string)x["send_id"] == "u1001" && (string)x["proj_id"] == p.proj_id);
        }

        [Fact]
        public void ApprovalJoinsTheApplicantWhileASeatIsFree()
        {
            var p = Proj("u1001");
            // apply writes an apply_jion message from applicant u to owner u1001, with opera_id
            // set to the project. agree adds operateType and hands it to CS_Main_AddPro, which
            // returns "agree" when the applicant joins and "" when refused.
            Func<string, string> apply = u => { lock (S) return S.AddMessage("3", p.pi_id, p.proj_id, u, "u1001", "apply_jion", "?", new JObject { ["opera_id"] = p.proj_id }).ToString(); };
            Func<string, string> agree = json => { var o = JObject.Parse(json); o["operateType"] = "agree"; return Call("CS_Main_AddPro", o.ToString()); };
            Assert.Equal("agree", agree(apply("u1002")));
            Assert.Equal("1", Status(p, "u1002"));
            Assert.Equal("", agree(apply("u1003"))); // alice and bob hold the free seats
            Assert.Null(Status(p, "u1003"));
        }

        [Fact]
        public void AcceptedInvitationJoinsOnceAndKeepsTheProjectLocally()
        {
            var p = Proj("u1002", "u1001:0");
            var tip = Tip(p);
            int m = TestClient.Mark();
            // Accepting sets u1001's status to "1" and copies the project into the local
            // PersonalDB. Sending the same tip again ends in the beInvitedAlert, not a second
            // join.
            Call("CS_Main_ServerInviteTip", "agree", tip);
            TestClient.Js(m, "cstojs_beInvitedClose(");
            Assert.Equal("1", Status(p, "u1001"));
            Until(() => TestClient.Main.PersonalDB.Query<Project_info>().Any(x => x.proj_id == p.proj_id));
            m = TestClient.Mark();
            Call("CS_Main_ServerInviteTip", "agree", tip);
            TestClient.Js(m, "cstojs_beInvitedAlert(\"网络异常,请重试\")");
        }

        [Fact]
        public void WatcherShowsAPendingInvitationWhoseAgreeJoins()
        {
            var p = Proj("u1002", "u1001:0");
            var db = TestClient.Main.PersonalDB;
            // A pending invitation is stored locally, where the invitation watcher finds it.
            db.Insert(Newtonsoft.Json.JsonConvert.DeserializeObject<ProjInviteMsgInfo>(Tip(p)));
            TestClient.Main.Invoke(new Action(() => Thread.Sleep(2500))); // the watcher's ticks queue up behind a busy UI thread
            Answer<FrmInviteTip>("BtnAgree");
            Until(() => Status(p, "u1001") == "1");
            // After agreeing, the local copy is marked opera_status "1" and the tip is closed.
            Until(() => db.Query<ProjInviteMsgInfo>().Single(x => x.proj_id == p.proj_id).opera_status == "1" && Application.OpenForms["FrmInviteTip"] == null);
            // Waits past several watcher ticks to see that no further tip opens once the only
            // pending invitation is handled.
            Thread.Sleep(3000);
            Assert.Null(Application.OpenForms["FrmInviteTip"]); // and no other tip, empty, follows
        }

        [Fact]
        public void AnInvitationWaitingInTheHomeListOpensTheTipOfAServiceStaffMember()
        {
            var p = Proj("u1002", "u1001:0");
            var alice = S.User("u1001");
            JObject msg;
            // Setting staff under the lock makes u1001 a staff member of node "node". The unread
            // inv_jion message is the one the home list is expected to show.
            lock (S) { alice.staff = "node"; msg = S.AddMessage("3", p.pi_id, p.proj_id, "u1002", "u1001", "inv_jion", "?", new JObject { ["opera_id"] = p.proj_id }); }
            var db = Common.Cache.PersonalOtherDB;
            db.Insert(new StaffInfo { nodeId = "node", nodeName = "node", acct_id = "u1001", username = "alice" });
            try
            {
                Answer<FrmInviteTip>("BtnAgree");
                // Reloading the home messages with an empty argument is what opens FrmInviteTip
                // for the waiting invitation.
                Call("CS_Main_ChangeHomeMsg", "");
                Until(() => Status(p, "u1001") == "1");
                Until(() => { lock (S) return !S.Unread(msg, "u1001"); }); // the agree's task marks that message read
            }
            finally
            {
                // The staff setting and the local StaffInfo row are undone even on failure, so
                // later tests see u1001 as a non-staff user.
                lock (S) alice.staff = "";
                db.DbConnecttion.Execute("delete from StaffInfo where acct_id = @id", new { id = "u1001" });
            }
        }
    }
}
