/*
 * Tests the client's user-center and search calls against a shared test server. Each test puts
 * files or messages straight into `TestServer.Host.State` while holding its lock. It then calls a
 * page function through `TestClient.Call` and checks the JavaScript line the client answers with.
 * `Js` takes a mark before the call and passes it to `TestClient.Js` with the expected start of
 * the reply, so the reply is looked for only among lines written after the call. A random tag goes
 * into every file name, search text and history type, so tests that share the one server and cache
 * find only their own rows.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Forms;
using Xunit;

namespace TorreLor.Client.Tests
{
    public class UserCenterSearchTests
    {
        /// <summary>
        /// Frame names the calls are sent to: `U` for the user center, `S` for search.
        /// </summary>
        const string U = "li_usercenter", S = "li_search";
        /// <summary>
        /// Eight hex characters of a new GUID. xUnit builds a new instance for each test, so each
        /// test gets its own tag.
        /// </summary>
        readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 8);

        // A new project of owner's (alice is in it when owner is u1001) holding files bob made, named tag + name.
        JObject[] Files(string owner, params string[] names)
        {
            // The server's handlers read this same state, so everything below runs under its lock.
            var s = TestServer.Host.State;
            lock (s)
            {
                var w = s.CreateWorkspace(owner, "uc", "", "", "", false);
                var p = s.CreateProject(w.pi_id, owner, "uc", "", "2");
                // Every file is made by u1002 with `del_flag` "0", and its parent is the project
                // itself. `size` is a number here, while the cached copy in the search test gets a
                // string.
                var fs = names.Select(n => new JObject { ["file_id"] = s.NewId(), ["pi_id"] = w.pi_id, ["proj_id"] = p.proj_id, ["parent_id"] = p.proj_id, ["name"] = tag + n, ["size"] = 1,
                    ["type"] = "1", ["doc_type"] = "txt", ["create_time"] = s.Millis(), ["create_user"] = "u1002", ["modify_time"] = s.Millis(), ["modify_user"] = "u1002", ["del_flag"] = "0" }).ToArray();
                // The rows go straight into the server's file list, without passing through the
                // client.
                s.Files.AddRange(fs);
                return fs;
            }
        }

        static string Id(JObject f) { return (string)f["file_id"]; }

        /// <summary>
        /// Takes the mark first so that `TestClient.Js` cannot match a line printed before this
        /// call.
        /// </summary>
        static string Js(string frame, string fn, string wait, params string[] args)
        {
            int m = TestClient.Mark();
            TestClient.Call(frame, fn, args);
            return TestClient.Js(m, wait);
        }

        [Fact]
        public void TwoFavouritesAreListedAndOneIsCancelledAndBobsFilesAreNew()
        {
            var f = Files("u1001", "a.txt", "b.txt");
            string pi = (string)f[0]["pi_id"], proj = (string)f[0]["proj_id"];
            // Each favourite add answers with `cstojs_file_fav("<id>`. The reply carries the
            // file's name and so the tag.
            foreach (var x in f) Assert.Contains(tag, Js(U, "CS_Main_AddFavoriteFile", "cstojs_file_fav(\"" + Id(x), pi, Id(x)));
            // With "3" the list holds the favourites, as the asserts before and after the cancel
            // show.
            string list = Js(U, "CS_Main_GetFileList", "cstojs_GetFileList(", pi, proj, "3");
            Assert.True(list.Contains(Id(f[0])) && list.Contains(Id(f[1])));
            Js(U, "CS_Main_UpdateFavFilesInfo", "cstojs_canclefav(\"" + Id(f[0]), Id(f[0]));
            list = Js(U, "CS_Main_GetFileList", "cstojs_GetFileList(", pi, proj, "3");
            Assert.True(!list.Contains(Id(f[0])) && list.Contains(Id(f[1])));
            // The ids appear as an array inside a JavaScript string, so its quotes arrive
            // backslash-escaped. Both files were made by u1002 and are reported in creation order.
            Assert.Contains("[\\\"" + Id(f[0]) + "\\\",\\\"" + Id(f[1]) + "\\\"]", Js("li_fileinfo", "CS_Main_UpdateFilescCount", "cstojs_updatefilescount(", pi, proj));
        }

        [Fact]
        public void SearchFindsPartOfANameOnTheServerOnlyInOwnProjectsAndThenInTheLocalCache()
        {
            var f = Files("u1001", "report.txt", "other.txt");
            // A matching name in a project owned by u1002, which u1001 is not part of.
            var bobs = Files("u1002", "report.txt");
            string pi = (string)f[0]["pi_id"], proj = (string)f[0]["proj_id"];
            // `proj_ids` names both projects, yet only the own project's match may come back. The
            // text "tag+rep" matches "report.txt" and not "other.txt".
            string found = Js(S, "CS_Main_SearchDirList", "cstojs_SearchDirList(", "pi_id=" + pi + "&proj_id=&parent_id=&proj_ids=" + proj + "," + bobs[0]["proj_id"] + "&pageIndex=0", tag + "rep", "searchFile");
            Assert.True(found.Contains(Id(f[0])) && !found.Contains(Id(f[1])) && !found.Contains(Id(bobs[0])));
            // A copy, so the server's row keeps its numeric size while the cached row gets "1".
            var row = (JObject)f[0].DeepClone();
            row["size"] = "1";
            TestClient.Call("", "Cs_addFileInfo", row.ToString());
            // Searches the local cache filled just above, not the server.
            string local = Js(S, "CS_Main_GetLocalFileInfo", "cstojs_GetLoaclFileResultForFast(", pi, proj, "", "file_name", "", "", tag + "rep", "0", "10", "fast_search");
            Assert.True(local.Contains(Id(f[0])) && local.EndsWith(", \"1\")"));
        }

        [Fact]
        public void OthersFilesAreRefusedAndAnEmptySearchOrUnknownFileIsAnsweredEmpty()
        {
            var bobs = Files("u1002", "x.txt");
            // A favourite on another user's file is answered with a null `file_id`, and no
            // `UserCenter` row is stored.
            Assert.Contains("\\\"file_id\\\":null", Js(U, "CS_Main_AddFavoriteFile", "cstojs_file_fav(\"" + Id(bobs[0]), (string)bobs[0]["pi_id"], Id(bobs[0])));
            lock (TestServer.Host.State) Assert.DoesNotContain(TestServer.Host.State.UserCenter, r => (string)r["file_id"] == Id(bobs[0]));
            // An empty query gets an empty result and "201" as the second argument.
            Assert.Equal("js: cstojs_SearchDirList(\"\", \"201\")", Js(S, "CS_Main_SearchDirList", "cstojs_SearchDirList(", "pi_id=&proj_id=&parent_id=&proj_ids=&pageIndex=0", "", "searchFile"));
            // The tag is no file id, so the lookup returns an empty string.
            Assert.Equal("", TestClient.Call(U, "CS_Main_GetDatasByFileId", tag));
        }

        [Fact]
        public void RemindersTurnUnreadWhenDueOrChangedAndReadAgain()
        {
            var f = Files("u1001", "tip.txt")[0];
            Assert.Contains(Id(f), Js(U, "CS_Main_AddOrUpdateFileTip", "cstojs_setTip(", (string)f["pi_id"], Id(f), "true", "1", "00:00", "true", "", "1"));
            // A newly set tip is not yet unread. `SetFileTipUnRead` makes it so and
            // `SetFileTipRead` clears it again.
            Assert.Equal("false", TestClient.Call(U, "CS_Main_HasFixedOrChangeTip", Id(f)));
            TestClient.Call(U, "CS_Main_SetFileTipUnRead", Id(f), "1");
            Assert.Equal("true", TestClient.Call(U, "CS_Main_HasFixedOrChangeTip", Id(f)));
            Js(U, "CS_Main_SetFileTipRead", "cstojs_cancleTip(\"" + Id(f), Id(f), "1");
            Assert.Equal("false", TestClient.Call(U, "CS_Main_HasFixedOrChangeTip", Id(f)));
            // `f` is the very object held in `S.Files`, so this changes the server's row. List
            // type "2" then reports `hasChange`.
            lock (TestServer.Host.State) f["modify_time"] = "1";
            Assert.Contains("\\\"hasChange\\\":true", Js(U, "CS_Main_GetFileList", "cstojs_GetFileList(", (string)f["pi_id"], (string)f["proj_id"], "2"));
        }

        [Fact]
        public void DeletedFilesAreClearedOnlyAfterTheConfirm()
        {
            var f = Files("u1001", "gone.txt")[0];
            Js(U, "CS_Main_AddFavoriteFile", "cstojs_file_fav(\"" + Id(f), (string)f["pi_id"], Id(f));
            // Looks under the lock each time it is called, so it sees the state after each clear.
            Func<bool> kept = () => { lock (TestServer.Host.State) return TestServer.Host.State.UserCenter.Any(r => (string)r["file_id"] == Id(f)); };
            lock (TestServer.Host.State) f["del_flag"] = "1";
            int m = TestClient.Mark();
            Answer(DialogResult.Cancel);
            // After Cancel the row stays and nothing since the mark shows the loading step.
            Assert.True(kept() && !TestClient.Lines(m).Any(l => l.Contains("cstojs_clearLoading")));
            Answer(DialogResult.OK);
            // Still searches from the mark taken before Cancel; the Cancel run printed no
            // `cstojs_clearDone`.
            Assert.Equal("js: cstojs_clearDone(true)", TestClient.Js(m, "cstojs_clearDone("));
            Assert.False(kept());
        }

        // Plays ClearDeleteFiles and answers its confirm from the UI thread once it is open.
        static void Answer(DialogResult r)
        {
            // The timer is queued on the UI thread before the call, so it is in place when the
            // confirm opens. Its 100 ms ticks keep running inside the dialog's modal loop. Setting
            // `DialogResult` closes the modal `FrmAlert` with that answer, and the timer disposes
            // itself at the first hit.
            TestClient.Main.BeginInvoke((Action)(() =>
            {
                var t = new Timer { Interval = 100 };
                t.Tick += (s, e) => { var a = Application.OpenForms.OfType<FrmAlert>().FirstOrDefault(); if (a != null) { t.Dispose(); a.DialogResult = r; } };
                t.Start();
            }));
            TestClient.Call(U, "CS_Main_ClearDeleteFiles");
        }

        [Fact]
        public void ChatRecordsOfOwnProjectsAreCachedAndFoundByAWord()
        {
            var s = TestServer.Host.State;
            JObject[] ps;
            lock (s)
            {
                // Each of u1001 and u1002 gets a workspace, a project and one text message
                // containing the tag.
                ps = new[] { "u1001", "u1002" }.Select(o => { var w = s.CreateWorkspace(o, "c", "", "", "", false); var p = s.CreateProject(w.pi_id, o, "c", "", "2"); return s.AddMessage("1", w.pi_id, p.proj_id, o, "", "text", "say " + tag, null); }).ToArray();
            }
            // Cache key of a message's project, in the form "pi_proj".
            Func<JObject, string> ids = m => m["pi_id"] + "_" + m["proj_id"];
            // Both projects are offered to the cache, but only the message of u1001's own project
            // is expected in the search.
            Cache.addCacheForFileOrMsg(TestClient.Main.PersonalDB, ids(ps[0]) + "," + ids(ps[1]), (string)ps[0]["pi_id"], "");
            string pis = ps[0]["pi_id"] + "," + ps[1]["pi_id"];
            string hit = Js(S, "CS_Main_GetLocalChatRecord", "cstojs_GetLoaclChatResult(", pis, "", "", "", tag, "0", "10", "text", "");
            Assert.True(hit.Contains((string)ps[0]["msg_id"]) && hit.EndsWith(", \"1\")"));
            // With empty paging arguments and no frame, the reply ends with "chat_search" instead
            // of a count.
            Assert.EndsWith("\"chat_search\")", Js("", "CS_Main_GetLocalChatRecord", "cstojs_GetLoaclChatResult(", pis, "", "", "", tag, "", "", "text", ""));
        }

        [Fact]
        public void SearchHistoryKeepsTheLastFiveTextsAndIsDeletedByType()
        {
            // Seven adds with "a" twice, all under the tag as their type.
            foreach (var t in new[] { "a", "b", "c", "d", "e", "f", "a" }) TestClient.Call("", "CS_Main_AddSearchRecord", t, tag);
            // Counts "se_text" by splitting: n occurrences give n+1 pieces, so five entries give 6
            // - 1 = 5.
            Assert.Equal(5, Js("", "CS_Main_FindSearchRecord", "cstojs_GetSearchRecord(", tag).Split(new[] { "se_text" }, StringSplitOptions.None).Length - 1);
            TestClient.Call("", "CS_Main_DelSearchRecord", tag);
            Assert.Equal("js: cstojs_GetSearchRecord(\"[]\")", Js("", "CS_Main_FindSearchRecord", "cstojs_GetSearchRecord(", tag));
            int m = TestClient.Mark();
            // An empty type prints no `cstojs_GetSearchRecord`, as the check after the tab calls
            // shows.
            TestClient.Call("", "CS_Main_FindSearchRecord", "");
            TestClient.Call("", "CS_Main_AddSearchTab", tag);
            Assert.Contains(tag, TestClient.Call("", "CS_Main_QuerySearchTab"));
            Assert.DoesNotContain(TestClient.Lines(m), l => l.Contains("cstojs_GetSearchRecord"));
            // The value is passed straight on to the page's text-change function.
            Assert.Equal("js: cstojs_FastMateTextChange(\"" + tag + "\")", Js("", "CS_Main_Add_exLoginTextBox1Value", "cstojs_FastMateTextChange(", tag));
        }
    }
}
