/*
 * Panel that paints its normal content first and then a border line in BorderColor. The border's
 * shape follows PanelStyle.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TorreLor.Client.UC
{
    /// <summary>Panel drawing a BorderColor border: all sides (Back/Default/Custom), top line (Top), bottom line (Title), none (None).</summary>
    public class ExPanel : Panel
    {
        private Color borderColor = Color.Empty;
        /// <summary>
        /// With the Default style a new panel draws a full border as soon as BorderColor is set.
        /// </summary>
        private PanelStyle panelStyle = PanelStyle.Default;

        public ExPanel()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }

        public Color BorderColor { get { return borderColor; } set { borderColor = value; Invalidate(); } }

        public PanelStyle PanelStyle { get { return panelStyle; } set { panelStyle = value; Invalidate(); } }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // No border when the colour is empty or the style is None.
            if (borderColor.IsEmpty || panelStyle == PanelStyle.None) return;
            Rectangle r = ClientRectangle;
            using (Pen p = new Pen(borderColor))
            {
                // Top draws row 0 and Title draws the last row, Height - 1, each across the full
                // width. Every other style gets a rectangle inset by one pixel so its right and
                // bottom edges stay visible.
                if (panelStyle == PanelStyle.Top) e.Graphics.DrawLine(p, 0, 0, r.Width, 0);
                else if (panelStyle == PanelStyle.Title) e.Graphics.DrawLine(p, 0, r.Height - 1, r.Width, r.Height - 1);
                else e.Graphics.DrawRectangle(p, 0, 0, r.Width - 1, r.Height - 1);
            }
        }
    }
}
