/*
 * Drives the running program's shell functions through its console. M sends a function name and
 * its arguments through TestClient.Call and returns the printed result, while TestClient.Mark and
 * Js check the page calls printed after a point. Server-side effects are read from TestServer's
 * State S, which is locked whenever a test changes its lists. Modal forms block the call that
 * opens them, so When and Choose start a background watcher before the blocking M call; the
 * watcher acts on the form on the UI thread once it appears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Module;
using TorreLor.Server;
using Xunit;

namespace TorreLor.Client.Tests
{
    // The shell's jobs (relay, refresh, alerts, ads, user info, send keys, payment, service, browser, help) on the running program's console.
    public class ShellJobsTests
    {
        static State S { get { return TestServer.Host.State; } }
        static string Dir { get { return Application.StartupPath; } }
        static string Web { get { return "http://127.0.0.1:" + TestServer.Host.Port; } }
        static string Id() { return Guid.NewGuid().ToString("N"); }
        // The start sets the shell's values (the ads among them) from the server: it runs before a test sets its own.
        public ShellJobsTests() { TestClient.Start(); }
        /// <summary>
        /// The first argument is the function name and the rest are its arguments; the frame is
        /// left empty.
        /// </summary>
        static string M(params string[] a) { return TestClient.Call("", a[0], a.Skip(1).ToArray()); }
        /// <summary>
        /// OpenForms is read on the UI thread through Invoke, because forms open and close there
        /// and the list could change under a reader on another thread.
        /// </summary>
        static Form[] Forms() { return (Form[])TestClient.Main.Invoke(new Func<Form[]>(() => Application.OpenForms.Cast<Form>().ToArray())); }

        // Once a form of that type is open (a modal one holds the UI thread), act runs on the UI thread.
        static void When(string type, Action<Form> act)
        {
            // The watcher needs its own thread because the call that opens the form blocks the
            // test thread until the form is dismissed.
            new Thread(() =>
            {
                // Polls every 50 ms for up to 300 tries, about 15 seconds; if no form appears it
                // stops quietly and the test fails on its own wait.
                for (int i = 0; i < 300; i++, Thread.Sleep(50))
                {
                    var f = Forms().FirstOrDefault(x => x.GetType().Name == type && x.Visible);
                    // The extra 200 ms lets the form finish showing; BeginInvoke queues act on the
                    // form's UI thread without waiting for it.
                    if (f != null) { Thread.Sleep(200); f.BeginInvoke(new Action(() => act(f))); return; }
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The buttons are private instance fields of the form, so they are reached by field name
        /// through reflection.
        /// </summary>
        static void Press(Form f, string b) { ((Button)f.GetType().GetField(b, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f)).PerformClick(); }
        static IEnumerable<Control> All(Control c) { return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x))); }

        // Mono's open-file dialog: the name typed into its box, then Open.
        static void Choose(string file) { When("DialogForm", f => { All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file; f.AcceptButton.PerformClick(); }); }
        /// <summary>
        /// An absence cannot be polled for, so this waits a fixed 1.5 s and then checks that no
        /// such js line was printed since mark.
        /// </summary>
        static bool NoJs(int mark, string text) { Thread.Sleep(1500); return !TestClient.Lines(mark).Any(l => l.StartsWith("js: " + text)); }
        /// <summary>
        /// Polls every 50 ms for up to s seconds (s*20 tries), then asserts once more so a late
        /// success still passes.
        /// </summary>
        static void Until(Func<bool> ok, int s = 30) { for (int i = 0; i < s * 20 && !ok(); i++) Thread.Sleep(50); Assert.True(ok()); }

        [Fact]
        public void RelayedRequestIsAnsweredWhenPostedAndALostSessionAsksOnce()
        {
            // The console returns the relayed request body, and posting it to the server's
            // /entrance must answer with u1002's data.
            string body = M("CS_Main_DealAjaxArgs", "UserModel", "getUserInfo", "{\"user_id\":\"u1002\"}");
            Assert.Equal("Bob Li", (string)JObject.Parse(new WebClient().UploadString(Web + "/entrance", body))["datas"]["name"]);
            // The counter is reset so that two missing-token calls in a row can be shown to open
            // only one login tip.
            ServerOperation.OutOfSessionTimes = 0;
            M("CS_Main_AjaxTokenMissing"); M("CS_Main_AjaxTokenMissing");
            Until(() => Forms().Any(f => f.GetType().Name == "FrmToLogin_tip"), 5);
            // The pause leaves time for a second tip to open, if one did, before the tips are
            // counted.
            Thread.Sleep(500);
            var tip = Forms().Where(f => f.GetType().Name == "FrmToLogin_tip").ToArray();
            Assert.Single(tip);
            tip[0].Invoke(new Action(tip[0].Close));
        }

        [Fact]
        public void RefreshAndShellStateAreKept()
        {
            int m = TestClient.Mark();
            M("CS_Main_RefreshAllContent");
            TestClient.Js(m, "cstojs_globleRefresh()");
            Assert.Equal("true", M("CS_Main_IsRefresh"));
            ConstOperation.IS_REFRESH = false;
            // The flag is set true, read back with an empty argument, and then set false again for
            // later tests.
            M("CS_Main_QueryFileIndex", "true");
            Assert.Equal("true", M("CS_Main_QueryFileIndex", ""));
            M("CS_Main_QueryFileIndex", "false");
            M("CS_Main_GetAndShowUserInfo");
            TestClient.Js(m, "cstojs_InitUserInfo(\"" + S.User("u1001").name);
        }

        [Fact]
        public void ConfirmAnswersThePressedButtonAndMessagesShowAToast()
        {
            // Each watcher is started before its ShowConfirm call, since that call blocks until a
            // button is pressed; OK answers true and Cancel answers false.
            When("FrmAlert", f => Press(f, "btnOK"));
            Assert.Equal("true", M("CS_Main_ShowConfirm", "删除?"));
            When("FrmAlert", f => Press(f, "btnCancel"));
            Assert.Equal("false", M("CS_Main_ShowConfirm", "删除?"));
            When("FrmAlert", f => Press(f, "btnOK"));
            Assert.Equal("", TestClient.Call("li_fileinfo", "CS_Main_ShowAlert", "已锁定"));
            string text = Id();
            M("CS_Main_ShowMesg", text);
            // The message shows as a form holding a control with this unique text.
            Until(() => Forms().Any(f => f.Controls.Cast<Control>().Any(c => c.Text == text)), 5);
        }

        [Fact]
        public void ClosedAdStaysHiddenAndTipsAndPopupsAreTurnedOff()
        {
            string a = Id();
            // Two shown ads with fresh keys: after closing the first, its isShow must be false and
            // the second's true.
            ConstOperation.AdList = new List<AdModel> { new AdModel { Key = a, Status = "1" }, new AdModel { Key = Id(), Status = "1" } };
            M("CS_Main_AdvertisementClose", a);
            var ads = JObject.Parse(M("CS_Main_AdvertisementInit"));
            // Emptied right after reading, so later tests do not inherit these ads.
            ConstOperation.AdList = new List<AdModel>();
            Assert.Equal(new[] { false, true }, ads["data"].Select(x => (bool)x["isShow"]));
            M("CS_Main_SetIsShowActivityTip", "1"); // writes the user's settings file
            M("Cs_Main_noPopups");
            Assert.Equal("false", M("Cs_Main_getPopusSet"));
            M("CS_Main_SetTipClose", "main");
            Assert.Contains("\"hasmaintip\": \"false\"", File.ReadAllText(Path.Combine(Dir, "config", "sys.ini")));
            Assert.Equal("0", M("CS_Main_GetIsShowActivityTip")); // 2020-08-03 to 09-09 by the server's clock
        }

        [Fact]
        public void AvatarChosenIsUploadedAndKeptByTheServerButNotOneOver3M()
        {
            string png = Path.GetTempPath() + Id() + ".png", big = png + ".png";
            using (var b = new System.Drawing.Bitmap(80, 80)) b.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            int m = TestClient.Mark();
            Choose(png);
            // Choose is started first, because setimage opens the file dialog and waits on it.
            M("CS_Main_Personal", "setimage", "");
            string img = S.User("u1001").user_img;
            Assert.EndsWith("/oss/rduserimage/" + img + "\")", TestClient.Js(m, "cstojs_refreshUserImage(\"u1001\""));
            // 3 MiB plus one byte, just over the limit, so this upload must be refused and the
            // server must keep the first image.
            File.WriteAllBytes(big, new byte[3 * 1024 * 1024 + 1]);
            m = TestClient.Mark();
            Choose(big);
            M("CS_Main_Personal", "setimage", "");
            TestClient.Js(m, "cstojs_personalAlert(\"请上传3M以下图片!\")");
            Assert.Equal(img, S.User("u1001").user_img);
        }

        [Fact]
        public void NameUpdateReachesThePageAndTheCacheAndALikeIsKeptForTheDay()
        {
            var u = S.User("u1001").Json();
            u["name"] = "Alice 17";
            int m = TestClient.Mark();
            M("CS_Main_Personal", "update", u.ToString());
            TestClient.Js(m, "cstojs_refreshUserName(\"Alice 17\"");
            Assert.Equal("Alice 17", (string)JObject.Parse(M("CS_Main_GetUserInfo", "u1001"))["name"]);
            // The server's own user data is sent back, so the name change does not carry into
            // later tests.
            M("CS_Main_Personal", "update", S.User("u1001").Json().ToString());
            string who = Id();
            M("Cs_Main_addPersonLike", who, "2030-01-01");
            // A like is kept per person and day: it is found for the day it was added and not for
            // the next day.
            Assert.Equal(new[] { "true", "false" }, new[] { M("Cs_Main_findPersonLike", who, "2030-01-01"), M("Cs_Main_findPersonLike", who, "2030-01-02") });
        }

        [Fact]
        public void SendKeySwitchIsKeptInTheFileFromTheFirstSave()
        {
            // Deleting the file makes the first save create it.
            File.Delete(Path.Combine(Dir, "shortkey.ini"));
            Assert.Equal("true", M("CS_Main_UpdateShortKeyConfig", "br", "send"));
            Assert.Equal("br", (string)JObject.Parse(M("CS_Main_GetShortKeyConfig"))["enter"]);
            M("CS_Main_UpdateShortKeyConfig", "br", "send");
            Assert.Contains("enter=br", File.ReadAllText(Path.Combine(Dir, "shortkey.ini")));
            Assert.Equal("send", (string)JObject.Parse(M("CS_Main_GetShortKeyConfig"))["ctrlenter"]);
            // Puts back the pair the file started with.
            M("CS_Main_UpdateShortKeyConfig", "send", "br");
        }

        [Fact]
        public void UnpaidWorkspacePaysThroughAPayCodeThatStaysUnpaid()
        {
            var w = S.Workspaces.First(x => x.is_default && x.user_id == "u1001");
            // The default workspace is unpaid and answers 0; an unknown id answers empty.
            Assert.Equal("0", M("CS_Main_GetPIPayFlag", w.pi_id));
            Assert.Equal("", M("CS_Main_GetPIPayFlag", Id()));
            // The count taken before the call picks out the single order the call adds.
            int n = S.PayOrders.Count;
            M("CS_Main_MesgWinPay", w.pi_id, "tipReNew");
            var o = S.PayOrders.Skip(n).Single();
            // pi_id, acct_id, pay_acct_id, pay_mode and status are compared in that order, with
            // u1001 paying for its own workspace in mode 1 and status 0; the workspace's pay_flag
            // stays 0.
            Assert.Equal(new[] { w.pi_id, "u1001", "u1001", "1", "0", "0" }, new[] { "pi_id", "acct_id", "pay_acct_id", "pay_mode", "status" }.Select(k => (string)o[k]).Concat(new[] { w.pay_flag }));
            int m = TestClient.Mark();
            M("CS_Main_QueryOrderStatus", (string)o["pay_code"], "msg1", "u1003");
            // The status reaches the page as JSON escaped inside a string, hence the escaped
            // quotes.
            Assert.Contains("\\\"status\\\":\\\"0\\\"", TestClient.Js(m, "cstojs_ToOrderPay("));
        }

        [Fact]
        public void PaidWorkspaceOverItsLimitBuysSpaceAndTheDailyTipIsMarked()
        {
            // Created under the lock and marked as paid with pay_flag 2.
            Workspace w; lock (S) { w = S.CreateWorkspace("u1001", "paid17", "", "", "", false); w.pay_flag = "2"; }
            Assert.Equal("2", M("CS_Main_GetPIPayFlag", w.pi_id));
            int m = TestClient.Mark();
            M("CS_Main_TipProjItemLimit", w.pi_id, "2");
            TestClient.Js(m, "cstojs_showLimitTip(\"" + w.pi_id);
            Until(() => Cache.getProjItem(w.pi_id) != null, 45); // brought here by the cache refresh
            M("CS_Main_MesgWinPay", w.pi_id, "tipAddSpace");
            // tipAddSpace adds an order with pay_mode 2 for this workspace.
            Assert.Equal("2", (string)S.PayOrders.Single(o => (string)o["pi_id"] == w.pi_id)["pay_mode"]);
            m = TestClient.Mark();
            M("CS_Main_TipProjItemLimit", w.pi_id, "2");
            // After the first tip, the same day's tip is not shown again.
            Assert.True(NoJs(m, "cstojs_showLimitTip(\"" + w.pi_id));
        }

        [Fact]
        public void CustomerServiceAnswersFromTheServer()
        {
            string id = Id();
            lock (S)
            {
                // A finished consult between u1003 and u1001, plus a quick answer and a custom
                // reply sharing one id.
                S.Consults.Add(new JObject { ["service_id"] = "u1003", ["user_id"] = "u1001", ["finish"] = "1" });
                S.QuickAnswers.Add(new JObject { ["id"] = id });
                S.CustomReplies.Add(new JObject { ["custom_id"] = id, ["user_id"] = "u1001", ["content"] = "稍等" });
            }
            int m = TestClient.Mark();
            M("CS_Main_OnlineService", "pi", "proj");
            TestClient.Js(m, "cstojs_doLoadOnlineServer(\"" + Web + "/web/onlineserve?login_type=pcclient&pi_id=pi&proj_id=proj&login_user=u1001");
            // u1003 has a finished consult and answers 200; u1002 has none and answers 201.
            Assert.Equal(new[] { "200", "201" }, new[] { M("CS_Main_FirstComIsFinish", "u1003"), M("CS_Main_FirstComIsFinish", "u1002") });
            Assert.Equal(new[] { "true", "false" }, new[] { M("CS_Main_IsSever", "u1003"), M("CS_Main_IsSever", "u1002") });
            Assert.Contains(id, M("CS_Main_GetQuickAnswerList"));
            Assert.Equal("马上", (string)JObject.Parse(M("CS_Main_GetCustomerFastReplayUpdate", id, "马上"))["model"]["content"]);
            // An unknown id gives result 0 and a null model.
            Assert.Equal("{\"result\":0,\"model\":null}", M("CS_Main_GetCustomerFastReplayUpdate", Id(), "x"));
        }

        [Fact]
        public void ChosenBrowserOpensLaterPagesUntilItIsGone()
        {
            // A shell script stands in for the browser and appends each URL it gets to log; it is
            // registered under the current user's App Paths key.
            string log = Path.GetTempPath() + Id(), fox = log + ".sh", key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\firefox.exe";
            File.WriteAllText(fox, "#!/bin/sh\necho \"$1\" >> " + log + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + fox).WaitForExit();
            Registry.CurrentUser.CreateSubKey(key).SetValue("", fox);
            try
            {
                Assert.Equal(fox, (string)JObject.Parse(M("CS_Main_GetListBrowser"))["firefox"]);
                M("CS_Main_SetDefaultAndOpenBrowser", "true", "firefox", Web + "/a");
                M("CS_Main_OpenUrlToWeb", Web + "/b");
                // Two lines mean both the chosen page and the later one went through the script.
                Until(() => File.Exists(log) && File.ReadAllLines(log).Length == 2);
                Assert.Equal(new[] { Web + "/a", Web + "/b" }, File.ReadAllLines(log));
            }
            finally { Registry.CurrentUser.DeleteSubKeyTree(key, false); }
            // Once the key is removed, the page is loaded through the shell's own page call.
            int m = TestClient.Mark();
            M("CS_Main_OpenUrlToWeb", Web + "/c");
            TestClient.Js(m, "cstojs_doLoadOnlineServer(\"" + Web + "/c\")");
            // The saved browser choice is deleted so it does not reach later tests.
            File.Delete(Path.Combine(Dir, "config", "default_browser.ini"));
        }

        [Fact]
        public void HelpQuestionIsFoundByAWordOnceASession()
        {
            string word = Id(), late = Id();
            // Ids are 1700 plus the current count, so each added problem gets a distinct one;
            // del_flag 1 marks the deleted one, which the search must not return.
            Action<string, string> add = (t, del) => { lock (S) S.HelpProblems.Add(new JObject { ["prob_id"] = 1700 + S.HelpProblems.Count, ["prob_title"] = t, ["prob_type"] = "1", ["del_flag"] = del }); };
            add("如何" + word, "0"); add("旧" + word, "1");
            ConstOperation.QUERY_HELP_PROBLEM = "true"; // a new session
            int m = TestClient.Mark();
            M("CS_Main_GetLocalHelpProblem", word);
            string js = TestClient.Js(m, "cstojs_GetLocalHelpProblem(\"" + word);
            // The page call's arguments are wrapped in brackets and parsed as a JSON array; the
            // second item is the result list as a JSON string, which is parsed again.
            var found = JArray.Parse((string)JArray.Parse("[" + js.Substring(js.IndexOf('(') + 1).TrimEnd(')') + "]")[1]);
            Assert.Equal("如何" + word, (string)found.Single()["prob_title"]);
            m = TestClient.Mark();
            M("CS_Main_GetLocalHelpProblem", "");
            // An empty word lists every question, including the one found above.
            Assert.Contains(word, TestClient.Js(m, "cstojs_GetLocalHelpProblem(\"\""));
            add(late, "0"); // fetched once a session: not asked for again
            m = TestClient.Mark();
            M("CS_Main_GetLocalHelpProblem", late);
            // The question added late is not found, and the list is empty.
            TestClient.Js(m, "cstojs_GetLocalHelpProblem(\"" + late + "\", \"[]\")");
        }
    }
}
