/*
 * Native text box with an overlay. After each base handling of message 0x000F the control draws
 * the watermark and border on top. The overrides for text, focus and properties invalidate so the
 * overlay follows each change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorreLor.Client.UC
{
    /// <summary>TextBox showing WatermarkTitle while empty and a BorderColor border; SetBlur thickens the border while focused.</summary>
    public class ExWatermarkTextBox : TextBox
    {
        private Color borderColor = Color.Empty;
        private Color watermarkColor = Color.Gray;
        private string watermarkTitle;
        /// <summary>
        /// Default places the watermark top-left with word wrapping.
        /// </summary>
        private TextFormatEx watermarkFormat = TextFormatEx.Default;

        public Color BorderColor { get { return borderColor; } set { borderColor = value; Invalidate(); } }

        public Color WatermarkColor { get { return watermarkColor; } set { watermarkColor = value; Invalidate(); } }

        public string WatermarkTitle { get { return watermarkTitle; } set { watermarkTitle = value; Invalidate(); } }

        public TextFormatEx WatermarkFormat { get { return watermarkFormat; } set { watermarkFormat = value; Invalidate(); } }

        /// <summary>
        /// When true, the focused box gets a second border line inside the first one.
        /// </summary>
        public bool SetBlur { get; set; }

        /// <summary>
        /// Repaints so the watermark appears or disappears as the text empties or fills.
        /// </summary>
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(); }

        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }

        protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            base.WndProc(ref m);
            // The overlay is drawn through CreateGraphics after the base control has painted, so
            // it lies over the native text box drawing.
            if (m.Msg == 0x000F && IsHandleCreated)
                using (Graphics g = CreateGraphics()) PaintOver(g);
        }

        private void PaintOver(Graphics g)
        {
            Rectangle r = ClientRectangle;
            // The watermark shows only while the box is empty and a title is set.
            if (TextLength == 0 && !string.IsNullOrEmpty(watermarkTitle))
            {
                TextFormatFlags f = watermarkFormat == TextFormatEx.VerticalCenter
                    ? TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine
                    : TextFormatFlags.Top | TextFormatFlags.WordBreak;
                // Inset one pixel from the edge, filled with BackColor behind the text.
                TextRenderer.DrawText(g, watermarkTitle, Font, new Rectangle(r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2), watermarkColor, BackColor, f);
            }
            // With BorderStyle None no border is drawn, even when a colour is set.
            if (borderColor.IsEmpty || BorderStyle == BorderStyle.None) return;
            using (Pen p = new Pen(borderColor))
            {
                g.DrawRectangle(p, 0, 0, r.Width - 1, r.Height - 1);
                // A second rectangle one pixel inside the first makes a two-pixel border while
                // focused.
                if (SetBlur && Focused) g.DrawRectangle(p, 1, 1, r.Width - 3, r.Height - 3);
            }
        }
    }
}
