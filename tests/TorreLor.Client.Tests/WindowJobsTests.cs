/*
 * Drives the main window's own event handlers from the test thread. They are found by name through
 * reflection and run on the program's UI thread. `Fire` waits for a handler through `Invoke`.
 * `Start` only queues one that opens a modal form, so the test can then find that form with
 * `Shown` and act on it. The tests share the one main form, the server state and the user's
 * settings file. The constructor saves the settings' Config value, and `Dispose` writes it back
 * and leaves the window shown and unlocked. `Until` and `Shown` poll in 50 ms steps, for up to 20
 * and 10 seconds.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Common.store;
using TorreLor.Client.Util;
using TorreLor.Model;
using TorreLor.Server;
using TorreLor.Utils;
using Xunit;
using TorreLor.Dapper;

namespace TorreLor.Client.Tests
{
    /// <summary>The window's tray, menus, lock, buttons and messages, driven on the program's UI thread.</summary>
    public class WindowJobsTests : IDisposable
    {
        static State S { get { return TestServer.Host.State; } }
        static FrmMain Main { get { return TestClient.Main; } }
        static string Settings { get { return ToolUtils.getLoginConfigPath("u1001"); } }
        readonly string savedSettings;

        public WindowJobsTests()
        {
            TestClient.Start();
            // Kept so that `Dispose` can put back whatever a test writes into the settings.
            savedSettings = SysConfig.ReadValue(Settings, "System", "Config");
            // A transfer list that a test made on its own thread (not the program's) can't be hidden from the program's
            // UI thread (Mono waits for an unmap that thread gets): the program makes its own.
            var list = typeof(FrmNewTransForm).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic);
            var made = (FrmNewTransForm)list.GetValue(null);
            // `InvokeRequired` is read on the program's UI thread, so true means another thread
            // made the list.
            if (made != null && Ui(() => made.InvokeRequired)) list.SetValue(null, null);
        }

        // The window shown, unlocked, with the settings it had, whatever a test left.
        public void Dispose()
        {
            SysConfig.WriteValue(Settings, savedSettings, "System", "Config");
            Ui(() => { Main.islock = false; Main.unLockIsOpen = false; Main.Show(); Main.WindowState = FormWindowState.Normal; });
        }

        /// <summary>
        /// `Invoke` blocks until the delegate has run on the UI thread and hands back its result.
        /// </summary>
        static T Ui<T>(Func<T> f) { return (T)Main.Invoke(f); }
        static void Ui(Action a) { Main.Invoke(a); }
        static object Fire(object on, string handler, params object[] args)
        {
            // Handlers may be private, hence the NonPublic flag. Whatever the handler returns is
            // passed back.
            return Ui(() => on.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(on, args));
        }
        // A handler that opens a modal form: started, not waited for.
        static void Start(object on, string handler, params object[] args)
        {
            // `BeginInvoke` returns at once. A modal form opened by the handler would otherwise
            // block the test thread until it closed.
            Main.BeginInvoke(new Action(() => on.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(on, args)));
        }
        static T Get<T>(object on, string field)
        {
            // `GetField` on a derived type does not return a base class's private fields, so each
            // class in the chain is searched on its own.
            for (Type t = on.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null) return (T)f.GetValue(on);
            }
            throw new MissingFieldException(field);
        }
        static Form Shown(string type)
        {
            // 200 tries 50 ms apart give about 10 seconds. Only a visible form of that type name
            // counts.
            for (int i = 0; i < 200; i++, Thread.Sleep(50))
            {
                var f = Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType().Name == type && x.Visible));
                if (f != null) return f;
            }
            throw new TimeoutException(type + " not shown");
        }
        /// <summary>
        /// `s` seconds at 20 checks a second. The closing `Assert` evaluates `ok` once more, so a
        /// timeout fails the test.
        /// </summary>
        static void Until(Func<bool> ok, int s = 20) { for (int i = 0; i < s * 20 && !ok(); i++) Thread.Sleep(50); Assert.True(ok()); }
        static bool Visible { get { return Ui(() => Main.Visible); } }
        static JObject Config() { return JObject.Parse(SysConfig.ReadValue(Settings, "System", "Config")); }
        static void SetText(Control c, string text) { Ui(() => c.Text = text); }
        static readonly EventArgs Left = EventArgs.Empty;
        /// <summary>
        /// Right-button args for the handlers that act differently on a right click; `Left` is
        /// plain `EventArgs`.
        /// </summary>
        static readonly MouseEventArgs Right = new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0);

        [Fact]
        public void TrayShowAndDoubleClickBringBackTheHiddenWindowButNotOnARightClick()
        {
            Ui(Main.Hide);
            // A right click on Show leaves the hidden window hidden.
            Fire(Main, "tsm_show_click", Main, Right);
            Assert.False(Visible);
            Fire(Main, "tsm_show_click", Main, Left);
            Assert.True(Visible);
            Ui(Main.Hide);
            Fire(Main, "notifyIcon1_DoubleClick", Main, Left);
            Assert.True(Visible);
        }

        [Fact]
        public void MoreMenuOpensItsFormsSendsItsPageCallsAndLogsOutUpToTheLoginProgram()
        {
            // Keys the menu labels by their `Tag`. `Cast<Label>` throws if the panel holds any
            // other kind of control.
            var labels = Get<Panel>(Main, "panel_more").Controls.Cast<Label>().ToDictionary(l => (string)l.Tag);
            // System settings: a switch turned off is saved in the user's settings.
            Start(Main, "menu_Click", labels["SystemSetting"], Left);
            var set = Shown("FrmSystemSet");
            // Clearing the first switch saves `canpop` as "false".
            Ui(() => Get<CheckBox[]>(set, "cbx")[0].Checked = false);
            Fire(set, "btn_ok_Click", null, Left);
            Until(() => !Ui(() => set.Visible));
            Assert.Equal("false", (string)Config()["canpop"]);
            foreach (var item in new[] { "ChangePassword:FrmChangePassWord", "About:FrmAbout" })
            {
                // Each item is "label tag:form type name".
                string[] tf = item.Split(':');
                Start(Main, "menu_Click", labels[tf[0]], Left);
                var f = Shown(tf[1]);
                Ui(f.Close);
                Until(() => !Ui(() => f.Visible));
            }
            int m = TestClient.Mark();
            Fire(Main, "menu_Click", labels["SystemHelp"], Left);
            TestClient.Js(m, "cstojs_AddMonDatas(\"helpclick\")");
            Fire(Main, "menu_Click", labels["Feedback"], Left);
            TestClient.Js(m, "cstojs_AddFeedback()");

            // Log out: the session is forgotten and automatic login turned off, then the login program is started.
            string token = ConstOperation.ParaTokenValue;
            // Written first so that logout has a token and an automatic login to remove.
            SysConfig.WriteValue(Settings, "{\"autologin\":\"true\",\"token\":\"t\"}", "System", "Config");
            try
            {
                Fire(Main, "menu_Click", labels["CheckOut"], Left);
                Assert.Equal("", ConstOperation.ParaTokenValue);
                Assert.Equal("{\"autologin\":\"false\"}", Config().ToString(Newtonsoft.Json.Formatting.None));
                // The tray icon is hidden on logout. The finally block shows it again and restores
                // the token.
                Assert.False(Main.icon_tuopan.Visible);
            }
            finally { ConstOperation.ParaTokenValue = token; Ui(() => Main.icon_tuopan.Visible = true); }
        }

        [Fact]
        public void ChangedPasswordIsSetOnTheServerAndTheOldOneIsThenRefused()
        {
            // The server's user object itself, so the new password can be seen on it directly.
            var u = S.User("u1001");
            string old = u.password;
            // Made on the UI thread so its controls belong to the thread the handlers run on.
            var f = Ui(() => new Forms.FrmChangePassWord());
            try
            {
                SetText(Get<Control>(f, "txt_oldpass"), old);
                SetText(Get<Control>(f, "txt_newpass"), "abc12345");
                // A confirmation that differs from the new password shows the mismatch label and
                // leaves the server password unchanged.
                SetText(Get<Control>(f, "txt_renewpass"), "abc1234");
                Fire(f, "btn_ok_Click", null, Left);
                Assert.Equal("两次输入密码不一致", Get<Control>(f, "label_error3").Text);
                Assert.Equal(old, u.password);
                SetText(Get<Control>(f, "txt_renewpass"), "abc12345");
                Fire(f, "btn_ok_Click", null, Left);
                // Polled for up to 20 seconds instead of read once after the click.
                Until(() => u.password == "abc12345");
                // `checkPassword` answers with the strings "true" and "false".
                Assert.Equal("false", Ui(() => f.checkPassword(old, "u1001")));
                Assert.Equal("true", Ui(() => f.checkPassword("abc12345", "u1001")));
            }
            finally { u.password = old; }
        }

        [Fact]
        public void LockSetWithAWordHidesTheWindowAndOnlyTheRightWordShowsItAgain()
        {
            // With no lock word saved, the lock button opens `FrmSetLock` instead of locking.
            SysConfig.WriteValue(Settings, "{}", "System", "Config");
            Start(Main, "pb_lockwin_Click", Main, Left);
            var set = Shown("FrmSetLock");
            SetText(Get<Control>(set, "txt_password"), "w0rd");
            SetText(Get<Control>(set, "txt_repassword"), "w0rd");
            Fire(set, "btn_makesure_Click", null, Left);
            Until(() => !Ui(() => set.Visible));
            // The word is stored DES-encrypted with `KeyWin`, not in plain text.
            Assert.Equal(JiaMi.EncryptDES("w0rd", JiaMi.KeyWin), (string)Config()["lockword"]);
            Assert.True(Visible);

            // Now a word is set, so the same button hides and locks the window.
            Fire(Main, "pb_lockwin_Click", Main, Left);
            Assert.False(Visible);
            Assert.True(Main.islock);
            // Showing a locked window opens `FrmUnLock` instead and keeps the window hidden.
            Start(Main, "tsm_show_click", Main, Left);
            var un = Shown("FrmUnLock");
            Assert.False(Visible);
            Control word = Get<Control>(un, "txt_password");
            SetText(word, "wrong");
            Fire(un, "btn_makesure_Click", null, Left);
            // A wrong word shows the error label and the window stays hidden.
            Assert.Equal("密码错误", Get<Control>(un, "label_passerror").Text);
            Assert.False(Visible);
            SetText(word, "w0rd");
            Fire(un, "btn_makesure_Click", null, Left);
            Until(() => Visible);
            Assert.False(Main.islock);
            Assert.False(Ui(() => un.Visible));
            Until(() => !Main.unLockIsOpen); // once the dialog's loop has ended
            Assert.True(Ui(() => Main.Enabled)); // the window takes clicks again
            // Locked again, the dialog opens again.
            Fire(Main, "pb_lockwin_Click", Main, Left);
            Start(Main, "tsm_show_click", Main, Left);
            // The same unlock form object is opened again instead of a new one.
            Assert.Same(un, Shown("FrmUnLock"));
            SetText(word, "w0rd");
            Fire(un, "btn_makesure_Click", null, Left);
            Until(() => Visible);
        }

        [Fact]
        public void MinimizeOrCloseLocksWhenSetAndForgettingTheWordClearsItWithTheLoginPassword()
        {
            // A lock word together with `mincloselock` "true" makes both minimize and close lock
            // the window.
            SysConfig.WriteValue(Settings, new JObject { ["lockword"] = JiaMi.EncryptDES("w0rd", JiaMi.KeyWin), ["mincloselock"] = "true" }.ToString(), "System", "Config");
            foreach (string button in new[] { "pb_min_Click", "pb_close_Click" })
            {
                Fire(Main, button, Main, Left);
                Assert.False(Visible);
                Assert.True(Main.islock);
                // Unlocked by hand so that the next button starts from a shown, unlocked window.
                Ui(() => { Main.islock = false; Main.Show(); });
            }
            Fire(Main, "pb_close_Click", Main, Left);
            Start(Main, "notifyIcon1_DoubleClick", Main, Left);
            var un = Shown("FrmUnLock");
            // The clear link opens `FrmClearLock` from the unlock form.
            Start(un, "lblClearPwd_Click", null, Left);
            var clear = Shown("FrmClearLock");
            SetText(Get<Control>(clear, "txt_password"), "w0rd");
            Fire(clear, "btn_ok_Click", null, Left);
            // The lock word itself is refused here; the form wants the login password.
            Assert.Equal("密码错误", Get<Control>(clear, "label_error").Text);
            Assert.False(Visible);
            // The login password is taken from the server's user.
            SetText(Get<Control>(clear, "txt_password"), S.User("u1001").password);
            Fire(clear, "btn_ok_Click", null, Left);
            Until(() => Visible);
            // Clearing removes `lockword` from the settings and unlocks the window.
            Assert.Null(Config()["lockword"]);
            Assert.False(Main.islock);
            // Cleared, minimizing no longer locks (nor hides: under Xvfb, with no window manager, it leaves the window as it is).
            Fire(Main, "pb_min_Click", Main, Left);
            Assert.True(Visible);
            Assert.False(Main.islock);
        }

        [Fact]
        public void TitleBarAndToolbarButtonsAndResizing()
        {
            SysConfig.WriteValue(Settings, "{}", "System", "Config");
            var closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
            // A user's close is cancelled and only hides the window; the form is not disposed.
            Fire(Main, "Main_FormClosing", Main, closing);
            Assert.True(closing.Cancel);
            Assert.False(Visible);
            Assert.False(Main.IsDisposed);
            Ui(Main.Show);

            var size = Ui(() => Main.Size);
            Fire(Main, "pb_max_Click", Main, Left);
            // The first click fills the primary screen's working area, and the second puts back
            // the earlier size.
            Assert.Equal(Screen.PrimaryScreen.WorkingArea.Size, Ui(() => Main.Size));
            Fire(Main, "pb_max_Click", Main, Left);
            Assert.Equal(size, Ui(() => Main.Size));
            bool chat = Get<bool>(Main, "hasChatBox");
            Ui(() => Main.Size = new System.Drawing.Size(1200, 800));
            // At 1200x800 the drop panel is 600 wide with the chat box and 950 without.
            Assert.Equal(chat ? 600 : 950, Ui(() => Get<Control>(Main, "panel_drop").Width));
            Ui(() => Main.Size = size);

            int m = TestClient.Mark();
            Fire(Main, "pb_audit_Click", Main, Left);
            TestClient.Js(m, "cstojs_LoadAudit(\"11111\")");
            Fire(Main, "pb_refresh_Click", Main, Left);
            TestClient.Js(m, "cstojs_globleRefresh()");
            Fire(Main, "pbApp_Click", Main, Left);
            TestClient.Js(m, "cstojs_appDownImage(\"click\")");
            var more = Get<Panel>(Main, "panel_more");
            // A left click shows the more panel and a right click hides it.
            Fire(Main, "pb_more_Click", Main, Left);
            Assert.True(Ui(() => more.Visible));
            Fire(Main, "pb_more_Click", Main, Right);
            Assert.False(Ui(() => more.Visible));
        }

        [Fact]
        public void PointerMovedOverTheTitleBarPicturesLeavesTheWindowUp()
        {
            // Each move sets the picture's ImageLocation, which Mono's PictureBox refuses while the last one still loads.
            foreach (Control pb in Get<Panel>(Main, "panel3").Controls)
            {
                var r = Ui(() => pb.RectangleToScreen(pb.ClientRectangle));
                // Sweeps the pointer across each picture in 2-pixel steps along its middle row.
                for (int x = r.Left; x < r.Right; x += 2) Ui(() => Cursor.Position = new System.Drawing.Point(x, r.Top + r.Height / 2));
            }
            // Lets any pending image loads finish before checking that the window is still up.
            Thread.Sleep(500);
            Assert.True(Visible);
        }

        [Fact]
        public void PointerOnTheTrayIconOfTheHiddenWindowOpensTheTipWhoseRowGoesToThePage()
        {
            var tip = FrmNotify.GetInstance();
            var icon = Ui(() => NotifyIconHelper.GetIconRect(Main.icon_tuopan));
            // The pointer starts well away from the icon, so the message alone must not open the
            // tip.
            Ui(() => Cursor.Position = new System.Drawing.Point(icon.Right + 200, icon.Bottom + 200));
            Ui(Main.Hide);
            TestClient.Call("", "CS_Main_ShowBalloonTip", new JObject { ["content"] = "ping", ["type"] = "text", ["pi_id"] = "pi23", ["proj_id"] = "pr23", ["msg_id"] = "tip23", ["send_id"] = "u1002" }.ToString());
            Thread.Sleep(500);
            // The message has arrived but the tip stays closed while the pointer is away.
            Assert.False(Ui(() => tip.Visible));
            Ui(() => Cursor.Position = new System.Drawing.Point(icon.X + icon.Width / 2, icon.Y + icon.Height / 2));
            Until(() => Ui(() => tip.Visible));
            var rows = Get<Panel>(tip, "rows");
            int m = TestClient.Mark();
            Fire(Ui(() => rows.Controls[rows.Controls.Count - 1]), "OnClick", EventArgs.Empty); // the newest message's row
            TestClient.Js(m, "cstojs_LocationFromMessageTip(\"tip23\"");
            Assert.True(Visible);
        }

        [Fact]
        public void SearchBoxSendsTheTextOnceTypingPausesEnterSearchesMoreAndAClickOpensTheList()
        {
            var box = Get<Control>(Main, "exLoginTextBox1");
            int m = TestClient.Mark();
            // Three texts 150 ms apart, then an 800 ms wait. Only one call, with the last text,
            // may reach the page.
            foreach (string t in new[] { "r", "re", "rep" }) { SetText(box, t); Thread.Sleep(150); }
            TestClient.Js(m, "cstojs_FastMateTextChange(");
            Thread.Sleep(800);
            Assert.Equal(new[] { "js: cstojs_FastMateTextChange(\"rep\")" }, TestClient.Lines(m).Where(l => l.Contains("cstojs_FastMateTextChange")).ToArray());
            Fire(Main, "exLoginTextBox1_KeyDown", box, new KeyEventArgs(Keys.Enter));
            // Enter asks the page for more results.
            TestClient.Js(m, "cstojs_SearchMoreDatas(\"\")");
            Fire(Main, "exLoginTextBox1_MouseClick", box, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            // A click opens the search list.
            TestClient.Js(m, "cstojs_OpenTempSearchWin(\"\")");
            SetText(box, "");
        }

        [Fact]
        public void FileDroppedOnThePanelIsUploaded()
        {
            string pi, proj;
            lock (S) { pi = S.CreateWorkspace("u1001", "W18", "", "", Store.storepath, false).pi_id; proj = S.CreateProject(pi, "u1001", "P18", "", "2").proj_id; }
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, "dropped");
            // The personal database is replaced for the duration of the using block.
            using (TestClient.OwnDbs())
            {
                Main.PersonalDB = Cache.PersonalOtherDB = DataTests.NewPersonalDb();
                // Marks the workspace as stored in OSS in the local project info.
                Cache.PersonalOtherDB.Insert(new ExProjItemInfo { pi_id = pi, store_type = Store.OSS });
                // Opening the drop for this project returns an empty string and shows the drop
                // panel.
                Assert.Equal("", TestClient.Call("li_fileinfo", "CS_Main_DropFiles", pi, proj, proj, "list"));
                var panel = Get<Control>(Main, "panel_drop");
                Assert.True(Ui(() => panel.Visible));
                var data = new DataObject(DataFormats.FileDrop, new[] { file });
                // Copy is among the allowed effects, so `DragEnter` can pick it.
                var drop = new DragEventArgs(data, 0, 300, 200, DragDropEffects.Copy, DragDropEffects.None);
                int m = TestClient.Mark();
                Fire(Main, "panel_drop_DragEnter", panel, drop);
                Assert.Equal(DragDropEffects.Copy, drop.Effect);
                // The drop hides the panel and tells the page there are files to upload.
                Fire(Main, "panel_drop_DragDrop", panel, drop);
                TestClient.Js(m, "cstojs_UpDropDoc()");
                Assert.False(Ui(() => panel.Visible));
                TestClient.Call("li_fileinfo", "CS_Main_UpDropFiles");
                // "dropped" is written as 7 bytes, so the uploaded file must have size 7 in the
                // dropped-to project.
                Until(() => { lock (S) return S.Files.Any(f => (string)f["proj_id"] == proj && (string)f["name"] == Path.GetFileName(file) && (long)f["size"] == 7); });
                // The dropped files are cleared once the upload has run.
                Assert.Null(Main.DropFiles);
            }
            File.Delete(file);
        }

        [Fact]
        public void ClipboardChangeTellsThePageWhetherFilesWereCopied()
        {
            string file = Path.GetTempFileName();
            int m = TestClient.Mark();
            // Clipboard calls are made on the UI thread.
            Ui(() => Clipboard.SetData(DataFormats.FileDrop, new[] { file }));
            var msg = System.Windows.Forms.Message.Create(Main.Handle, Win32Helper.WM_CLIPBOARDUPDATE, IntPtr.Zero, IntPtr.Zero);
            // `WM_CLIPBOARDUPDATE` is sent through `DefWndProc`. With files on the clipboard the
            // page is told "outer" and `CopyFiles` holds them.
            Fire(Main, "DefWndProc", msg);
            TestClient.Js(m, "cstojs_chageCopyType(\"outer\")");
            Assert.Equal(new[] { file }, Main.CopyFiles);
            m = TestClient.Mark();
            Ui(() => Clipboard.SetText("text"));
            Fire(Main, "DefWndProc", msg);
            // Plain text on the clipboard is reported as "none".
            TestClient.Js(m, "cstojs_chageCopyType(\"none\")");
            File.Delete(file);
        }

        [Fact]
        public void ScreenshotHotkeyRunsTheCaptureToolAndOpensPaintWithItsResult()
        {
            // The capture tool (tools\CatchScreen.exe) is an outside program not to be had: without it no picture is taken.
            int m = TestClient.Mark();
            Fire(Main, "WndProc", System.Windows.Forms.Message.Create(Main.Handle, Win32Helper.WM_HOTKEY, new IntPtr(100), IntPtr.Zero));
            // With no picture taken, paint is opened with an empty string and the window stays
            // shown.
            TestClient.Js(m, "openPaint(\"\")");
            Assert.True(Visible);
        }

        [Fact]
        public void SecondStartsShowShellMessageShowsTheHiddenWindow()
        {
            Ui(Main.Hide);
            // The message asks the running program to show its window for u1001.
            var cds = new Win32Helper.CopyDataStruct { lpData = DmsKeys.show_shell + "|u1001", cbData = 20 };
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(cds));
            try
            {
                // The struct is copied into unmanaged memory so the message's `lParam` can point
                // at it. The finally block frees it.
                Marshal.StructureToPtr(cds, p, false);
                Fire(Main, "WndProc", System.Windows.Forms.Message.Create(Main.Handle, Win32Helper.WM_COPYDATA, IntPtr.Zero, p));
                Assert.True(Visible);
            }
            finally { Marshal.FreeHGlobal(p); }
        }
    }
}
