/*
 * Add merges a repeat of the same message type, project group and project into one newest entry,
 * summing their counts. Every change rebuilds all rows through Changed on the form's thread.
 * Changed resizes the tip to fit, hides it when empty and reports through onMessageCountChange
 * whether anything is left. The mouse timer starts with the first onMouseChange subscriber. Every
 * 200 ms it compares the pointer with the tray icon rectangle and the tip bounds, and raises the
 * handler only when one of the two flags changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using TorreLor.Client.Common;
using TorreLor.Client.Forms;
using TorreLor.Model;

namespace TorreLor.Client
{
    /// <summary>
    /// Tray message tip: unread messages grouped by type, project group and project. A click on a row reports it
    /// through onLocation and removes it; while someone listens to onMouseChange the pointer is watched over the
    /// tray icon and the tip.
    /// </summary>
    public class FrmNotify : Form
    {
        /// <summary>
        /// The one instance GetInstance hands out; a new one replaces it after dispose.
        /// </summary>
        private static FrmNotify instance;
        /// <summary>
        /// Newest first; guarded by its own lock because HasMessage reads it without switching
        /// threads.
        /// </summary>
        private readonly List<MessageBody> messages = new List<MessageBody>();
        private readonly Label lblUser = new Label();
        private readonly Panel rows = new Panel();
        private readonly Timer mouseTimer = new Timer();
        private MouseChangeHandler mouseChange;
        /// <summary>
        /// Last reported pointer state; the handler runs only when one of these differs from a new
        /// reading.
        /// </summary>
        private bool inIcon, inTip;

        public event LoactionHandler onLocation;

        public event MessageCountChangeHandler onMessageCountChange;

        public event MouseChangeHandler onMouseChange
        {
            add { mouseChange += value; mouseTimer.Start(); }
            remove { mouseChange -= value; }
        }

        public static FrmNotify GetInstance()
        {
            if (instance == null || instance.IsDisposed) instance = new FrmNotify();
            return instance;
        }

        private FrmNotify()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            BackColor = Color.White;
            Font = new Font("微软雅黑", 9F);
            Size = new Size(240, 32);
            lblUser.Dock = DockStyle.Top;
            lblUser.Height = 30;
            lblUser.Padding = new Padding(8, 0, 0, 0);
            lblUser.TextAlign = ContentAlignment.MiddleLeft;
            lblUser.BackColor = Color.FromArgb(8, 160, 241);
            lblUser.ForeColor = Color.White;
            rows.Dock = DockStyle.Fill;
            Controls.Add(rows);
            Controls.Add(lblUser);
            mouseTimer.Interval = 200;
            mouseTimer.Tick += mouseTimer_Tick;
            // Reading Handle creates the window handle now, so InvokeRequired and BeginInvoke work
            // in Add and Read before the tip is ever shown.
            IntPtr h = Handle;
        }

        public void SetUserName()
        {
            User_info user = Cache.getUser(ConstOperation.User_Id);
            lblUser.Text = user == null ? "" : user.Name;
        }

        public bool HasMessage()
        {
            lock (messages) return messages.Count > 0;
        }

        public void Add(MessageBody message)
        {
            // Calls from other threads are posted to the UI thread and return at once.
            if (InvokeRequired) { BeginInvoke(new Action<MessageBody>(Add), message); return; }
            lock (messages)
            {
                // Merge example: an entry with Number 3 and a new message with Number 2 for the
                // same type, PIID and PID leave one entry at the front with Number 5.
                MessageBody old = messages.Find(m => m.MessageType == message.MessageType && m.PIID == message.PIID && m.PID == message.PID);
                if (old != null)
                {
                    messages.Remove(old);
                    message.Number += old.Number;
                }
                messages.Insert(0, message);
            }
            Changed();
        }

        /// <summary>Drops the entries of this project group (and project, when given) read elsewhere; PiMe reads ProjectItem entries and ProjectMe reads Me entries.</summary>
        public void Read(string pi_id, string proj_id, MessageType type)
        {
            if (InvokeRequired) { BeginInvoke(new Action<string, string, MessageType>(Read), pi_id, proj_id, type); return; }
            int n;
            // Matches the group, then the project unless proj_id is empty, then the type or its
            // widened case; e.g. Read(pi, "", PiMe) drops PiMe and ProjectItem entries of every
            // project in pi.
            lock (messages)
                n = messages.RemoveAll(m => m.PIID == pi_id && (string.IsNullOrEmpty(proj_id) || m.PID == proj_id)
                    && (m.MessageType == type || (type == MessageType.PiMe && m.MessageType == MessageType.ProjectItem)
                        || (type == MessageType.ProjectMe && m.MessageType == MessageType.Me)));
            // Nothing is redrawn when no entry matched.
            if (n > 0) Changed();
        }

        private void Changed()
        {
            rows.SuspendLayout();
            // Old rows are copied out and disposed after Clear, because Clear alone does not
            // dispose them.
            Control[] old = new Control[rows.Controls.Count];
            rows.Controls.CopyTo(old, 0);
            rows.Controls.Clear();
            foreach (Control c in old) c.Dispose();
            List<MessageBody> list;
            lock (messages) list = new List<MessageBody>(messages);
            // Rows docked to Top stack with the last one added on top, so adding from the end puts
            // list[0], the newest, first.
            for (int i = list.Count - 1; i >= 0; i--) rows.Controls.Add(Row(list[i]));
            rows.ResumeLayout();
            // Example: 3 messages give 30 + 36 * 3 + 2 = 140 pixels.
            Height = lblUser.Height + 36 * list.Count + 2;
            if (list.Count == 0) Hide();
            if (onMessageCountChange != null) onMessageCountChange(list.Count > 0);
        }

        private Control Row(MessageBody m)
        {
            Panel row = new Panel { Dock = DockStyle.Top, Height = 36, Cursor = Cursors.Hand };
            PictureBox pic = new PictureBox { Bounds = new Rectangle(8, 4, 28, 28), SizeMode = PictureBoxSizeMode.StretchImage };
            // The bytes are read into memory first, so the Image does not hold the file open; any
            // failure leaves the picture empty.
            try { if (!string.IsNullOrEmpty(m.ImagePath) && File.Exists(m.ImagePath)) pic.Image = Image.FromStream(new MemoryStream(File.ReadAllBytes(m.ImagePath))); }
            catch (Exception) { }
            Label name = new Label { Bounds = new Rectangle(42, 0, Width - 90, 36), TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = true, Text = m.Name };
            Label count = new Label { Bounds = new Rectangle(Width - 46, 0, 40, 36), TextAlign = ContentAlignment.MiddleRight, ForeColor = Color.Red, Text = m.Number.ToString() };
            row.Controls.AddRange(new Control[] { pic, name, count });
            // The handler is attached to every child as well, because a click on a child control
            // does not reach the panel.
            foreach (Control c in new Control[] { row, pic, name, count }) c.Click += (s, e) => RowClick(m);
            return row;
        }

        private void RowClick(MessageBody m)
        {
            // The entry is removed and the count reported before onLocation runs.
            lock (messages) messages.Remove(m);
            Changed();
            Hide();
            if (onLocation != null) onLocation(this, new LocationEventArgs(m.ID, m.MessageType, m.PIID, m.PID));
        }

        private void mouseTimer_Tick(object sender, EventArgs e)
        {
            Point p = Cursor.Position;
            bool icon = false;
            // Any failure locating the tray icon counts as the pointer not being over it.
            try { icon = NotifyIconHelper.GetIconRect(FrmMain.GetInstance().icon_tuopan).Contains(p); }
            catch (Exception) { }
            // The tip counts only while it is visible.
            bool tip = Visible && Bounds.Contains(p);
            if (icon == inIcon && tip == inTip) return;
            inIcon = icon;
            inTip = tip;
            if (mouseChange != null) mouseChange(icon, tip);
        }
    }
}
