using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorreLor.Client.UC
{
    /// <summary>Non-blocking toast: ShowAlert shows the text in a small window over the owner (or the screen) that closes itself after a few seconds.</summary>
    public class ExAlert
    {
        private static readonly ExAlert instance = new ExAlert();

        private const int ShowTime = 2500;

        public static ExAlert GetInstance()
        {
            return instance;
        }

        public void ShowAlert(string msg, Form owner)
        {
            Control ui = owner;
            if (ui == null || ui.IsDisposed || !ui.IsHandleCreated)
                ui = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            if (ui != null && !ui.IsDisposed && ui.IsHandleCreated && ui.InvokeRequired)
                ui.BeginInvoke(new Action(() => Toast(msg, owner)));
            else
                Toast(msg, owner);
        }

        private static void Toast(string msg, Form owner)
        {
            Form f = new Form();
            f.FormBorderStyle = FormBorderStyle.None;
            f.ShowInTaskbar = false;
            f.TopMost = true;
            f.StartPosition = FormStartPosition.Manual;
            f.BackColor = Color.FromArgb(64, 64, 64);
            Label l = new Label();
            l.AutoSize = true;
            l.MaximumSize = new Size(360, 0);
            l.Padding = new Padding(16, 10, 16, 10);
            l.ForeColor = Color.White;
            l.Font = new Font("微软雅黑", 10F);
            l.Text = msg ?? "";
            // Mono's AutoSize keeps a label to one line, cut at MaximumSize: its preferred size at that width wraps.
            l.MinimumSize = l.GetPreferredSize(l.MaximumSize);
            f.Controls.Add(l);
            f.ClientSize = l.PreferredSize;
            Rectangle area = owner != null && !owner.IsDisposed && owner.Visible && owner.WindowState != FormWindowState.Minimized
                ? owner.Bounds : Screen.PrimaryScreen.WorkingArea;
            f.Location = new Point(area.X + (area.Width - f.Width) / 2, area.Y + (area.Height - f.Height) / 2);
            Timer t = new Timer();
            t.Interval = ShowTime;
            // Dispose, not Close: Mono drops the Close of a form while a modal dialog opened after it runs, and the toast would stay.
            t.Tick += (s, e) => { t.Dispose(); f.Dispose(); };
            f.FormClosed += (s, e) => t.Dispose();
            l.Click += (s, e) => f.Close();
            f.Show();
            t.Start();
        }
    }
}
