using System;
using System.Reflection;
using System.Windows.Forms;
using TorreLor.Client.Forms;
using Xunit;

namespace TorreLor.Client.Tests
{
    public class FrmUpLoadTipTests
    {
        [Fact]
        public void LockedDuplicateOffersNoNewVersionAndTheChoiceAnswersTheDialog()
        {
            var tip = new FrmUpLoadTip();
            tip.SetNewFile("a.txt", "a(1).txt", false);
            Assert.False(Field(tip, "btnNewVersion").Enabled);
            Assert.Equal(DialogResult.Yes, ShowAndClick(tip, "btnNewFile"));
            Assert.Equal(DialogResult.Cancel, ShowAndClick(new FrmUpLoadTip(), "pb_close"));
        }

        private static Control Field(Form f, string name)
        {
            for (Type t = f.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (fi != null) return (Control)fi.GetValue(f);
            }
            return null;
        }

        private static DialogResult ShowAndClick(Form f, string control)
        {
            MethodInfo onClick = typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic);
            f.Shown += (s, e) => onClick.Invoke(Field(f, control), new object[] { EventArgs.Empty });
            var guard = new Timer { Interval = 5000 };
            guard.Tick += (s, e) => { guard.Stop(); f.DialogResult = DialogResult.Abort; };
            guard.Start();
            return f.ShowDialog();
        }
    }
}
