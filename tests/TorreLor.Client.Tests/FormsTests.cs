/*
 * Drives the client's WinForms dialogs from xUnit tests. Private control fields are read by
 * reflection, and clicks are raised through the protected Control.OnClick. A modal dialog blocks
 * the calling thread, so Answering starts a WinForms timer before making the blocking call. The
 * timer's ticks are pumped by the dialog's own message loop, click the named control once, and
 * abort the dialog if it lingers. Each test instance starts the shared client in its constructor,
 * so TestClient.Main and the test server exist before any form is built.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TorreLor.Client.Common;
using TorreLor.Client.Forms;
using Xunit;

namespace TorreLor.Client.Tests
{
    public class FormsTests
    {
        // The program runs first: its UI thread is the first to open windows, as when it is started.
        public FormsTests() { TestClient.Start(); }

        [Fact]
        public void ShowConfirmAnswersTheButtonPressed()
        {
            FrmMain main = TestClient.Main;
            // OK makes ShowConfirm return true and Cancel makes it return false. The same prompt
            // is asked in both calls, so only the button decides.
            Assert.True(Answering<FrmAlert, bool>("btnOK", () => main.ShowConfirm("删除?")));
            Assert.False(Answering<FrmAlert, bool>("btnCancel", () => main.ShowConfirm("删除?")));
        }

        [Fact]
        public void LockedDuplicateOffersNoNewVersionAndTheChoiceAnswersTheDialog()
        {
            var tip = new FrmUpLoadTip();
            // With false as the third argument, SetNewFile leaves btnNewVersion disabled. The
            // assertion below checks this.
            tip.SetNewFile("a.txt", "a(1).txt", false);
            Assert.False(Field(tip, "btnNewVersion").Enabled);
            // btnNewFile closes the dialog with Yes. pb_close on a fresh dialog closes it with
            // Cancel, and no other button is pressed.
            Assert.Equal(DialogResult.Yes, Answering<FrmUpLoadTip, DialogResult>("btnNewFile", tip.ShowDialog));
            Assert.Equal(DialogResult.Cancel, Answering<FrmUpLoadTip, DialogResult>("pb_close", new FrmUpLoadTip().ShowDialog));
        }

        [Fact]
        public void ChangePasswordRefusesAnEmptyOrWrongOldPasswordAsTheServerChecksIt()
        {
            // The form checks the old password for this user id, so the right password is read
            // from u1001's record on the test server.
            ConstOperation.User_Id = "u1001";
            string right = TestServer.Host.State.User("u1001").password;
            var f = new FrmChangePassWord();
            Control old = Field(f, "txt_oldpass"), error1 = Field(f, "label_error1");
            // The first click, with the old-password box empty, puts the empty-password message in
            // label_error1.
            Click(Field(f, "btn_ok"));
            Assert.Equal("请输入密码", error1.Text);
            old.Text = right + "x";
            Click(Field(f, "btn_ok")); // within InvalidTime of the first click: ignored
            Assert.Equal("请输入密码", error1.Text);
            // Calling the handler directly, rather than through Click, reaches the wrong-password
            // check without waiting out the interval that swallowed the second click.
            MethodInfo submit = f.GetType().GetMethod("btn_ok_Click", BindingFlags.Instance | BindingFlags.NonPublic);
            submit.Invoke(f, new object[] { null, EventArgs.Empty });
            Assert.Equal("密码错误", error1.Text);
            old.Text = right;
            submit.Invoke(f, new object[] { null, EventArgs.Empty });
            // With the right old password, label_error1 is cleared. The new password is still
            // empty, so the complaint moves to label_error2.
            Assert.Equal("", error1.Text);
            Assert.Equal("请输入新密码", Field(f, "label_error2").Text);
        }

        [Fact]
        public void CreateProjItemRefusesAnEmptyName()
        {
            var f = new FrmCreateProjItem();
            Click(Field(f, "imageButton1"));
            Assert.Equal("项目组名称不能为空", Field(f, "label_validate1").Text);
            // The refused submit leaves the button enabled, so the user can correct the name and
            // try again.
            Assert.True(Field(f, "imageButton1").Enabled);
        }

        /// <summary>
        /// Searches from the runtime type up through each base type. DeclaredOnly makes each step
        /// look only at that type's own fields, so a private field declared on a base form is still
        /// found. The result is null when no type declares the name, and the cast throws if the
        /// field is not a Control.
        /// </summary>
        private static Control Field(Form f, string name)
        {
            for (Type t = f.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (fi != null) return (Control)fi.GetValue(f);
            }
            return null;
        }

        private static void Click(Control c)
        {
            // Raises the Click event as a user click would, without needing the control to be
            // shown or focused.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });
        }

        /// <summary>Runs call, which opens a modal T; a timer in its loop clicks the control, and aborts the dialog if it is still open 2 s later.</summary>
        private static R Answering<T, R>(string control, Func<R> call) where T : Form
        {
            int ticks = 0;
            // A System.Windows.Forms.Timer ticks on the thread that created it. Its ticks are
            // served by the modal dialog's message loop, so the lambda runs while call() is still
            // blocked.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                T f = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (f == null) return;
                // ticks only advances once the dialog is open. The first such tick clicks the
                // control. On the 21st tick (about 2.1 s at 100 ms), DialogResult is set to Abort,
                // which closes the modal and lets call() return.
                if (ticks++ == 0) Click(Field(f, control));
                else if (ticks > 20) f.DialogResult = DialogResult.Abort;
            };
            timer.Start();
            // The timer is disposed even when call throws, so it cannot fire in a later test.
            try { return call(); }
            finally { timer.Dispose(); }
        }
    }
}
