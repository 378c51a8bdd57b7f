/*
 * Owner-drawn card-like button. The paint handler splits the padded area into a title half and a
 * content half, then adds a border that turns thicker on hover. Enabled drives the text colour,
 * the border colour and the cursor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorreLor.Client.UC
{
    /// <summary>Clickable panel showing a bold Title above its Content, inside a BorderColor border.</summary>
    public class ExPanelButton : Control
    {
        private Color borderColor = Color.Empty;
        private string title = "", content = "";
        private bool hover;

        public ExPanelButton()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            Cursor = Cursors.Hand;
        }

        public Color BorderColor { get { return borderColor; } set { borderColor = value; Invalidate(); } }

        public string Title { get { return title; } set { title = value ?? ""; Invalidate(); } }

        public string Content { get { return content; } set { content = value ?? ""; Invalidate(); } }

        protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }

        protected override void OnMouseLeave(EventArgs e) { hover = false; Invalidate(); base.OnMouseLeave(e); }

        /// <summary>
        /// The hand cursor shows only while enabled.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e) { Cursor = Enabled ? Cursors.Hand : Cursors.Default; Invalidate(); base.OnEnabledChanged(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Color fore = Enabled ? ForeColor : SystemColors.GrayText;
            // The upper half of the padded area holds the title. Example: Height 60 and Padding 5
            // give a half of (60 - 10) / 2 = 25, so the title covers y 5 to 30 and the content
            // covers y 30 to 55.
            Rectangle r = new Rectangle(Padding.Left, Padding.Top, Width - Padding.Horizontal, (Height - Padding.Vertical) / 2);
            // The bold font is built and disposed on every paint; long text ends in an ellipsis.
            using (Font bold = new Font(Font, FontStyle.Bold))
                TextRenderer.DrawText(e.Graphics, title, bold, r, fore, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            r.Y += r.Height;
            // Content is drawn at 80% of the control's font size.
            using (Font small = new Font(Font.FontFamily, Font.Size * 0.8f))
                TextRenderer.DrawText(e.Graphics, content, small, r, fore, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            if (borderColor.IsEmpty) return;
            // The pen widens to 2 only while hovered and enabled; a disabled button uses the
            // system ControlDark colour.
            using (Pen p = new Pen(Enabled ? borderColor : SystemColors.ControlDark, hover && Enabled ? 2 : 1))
                e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
        }
    }
}
