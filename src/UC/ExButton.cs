/*
 * Two independent additions over the standard Button: a one-pixel border painted after the normal
 * button, and a click filter. The filter drops any click arriving within InvalidTime milliseconds
 * of the last click it let through.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorreLor.Client.UC
{
    /// <summary>Button with an optional BorderColor border; clicks within InvalidTime ms of the last accepted one are ignored.</summary>
    public class ExButton : Button
    {
        private Color borderColor = Color.Empty;
        private bool showBorder;
        /// <summary>
        /// Tick count of the last accepted click; ignored clicks leave it unchanged, so the window
        /// runs from the last accepted click.
        /// </summary>
        private int lastClick;
        private bool clicked;

        public Color BorderColor { get { return borderColor; } set { borderColor = value; Invalidate(); } }

        public bool ShowBorder { get { return showBorder; } set { showBorder = value; Invalidate(); } }

        public int InvalidTime { get; set; }

        protected override void OnClick(EventArgs e)
        {
            int now = Environment.TickCount;
            // The unchecked difference stays correct when TickCount wraps past int.MaxValue.
            // Example: InvalidTime 500 and an accepted click at 1000; a click at 1300 gives 300,
            // which is dropped, and a click at 1600 gives 600, which passes.
            if (InvalidTime > 0 && clicked && unchecked(now - lastClick) < InvalidTime) return;
            clicked = true;
            lastClick = now;
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (!showBorder || borderColor.IsEmpty) return;
            // Width - 1 and Height - 1 keep the right and bottom edges inside the control.
            using (Pen p = new Pen(borderColor))
                pevent.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
        }
    }
}
