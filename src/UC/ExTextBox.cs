using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorreLor.Client.UC
{
    /// <summary>TextBox whose border is drawn in the highlight colour while the mouse is over it when HotTrack is on.</summary>
    public class ExTextBox : TextBox
    {
        private bool hover;

        public bool HotTrack { get; set; }

        protected override void OnMouseEnter(EventArgs e) { hover = true; base.OnMouseEnter(e); if (HotTrack) Invalidate(); }

        protected override void OnMouseLeave(EventArgs e) { hover = false; base.OnMouseLeave(e); if (HotTrack) Invalidate(); }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == 0x000F && HotTrack && hover && IsHandleCreated)
                using (Graphics g = CreateGraphics())
                    g.DrawRectangle(SystemPens.Highlight, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }
    }
}
