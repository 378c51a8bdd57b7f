/*
 * Fully owner-drawn button control. The mouse handlers set hover and press flags and invalidate;
 * OnPaint then picks one image from those flags and draws the caption over it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorreLor.Client.UC
{
    /// <summary>Button drawn from images: BackgroundImage normally, ImageHover under the mouse, ImagePress while pressed, ButtonText centred on top.</summary>
    public class ExImageButton : Control
    {
        public delegate void ClickEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Hides Control.Click; OnClick raises the base event first and then this one.
        /// </summary>
        public new event ClickEventHandler Click;

        private Image imageHover, imagePress;
        private string buttonText = "";
        private bool hover, press;

        public ExImageButton()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor, true);
        }

        public string ButtonText { get { return buttonText; } set { buttonText = value ?? ""; Invalidate(); } }

        public string DisplayType { get; set; }

        public Image ImageHover { get { return imageHover; } set { imageHover = value; Invalidate(); } }

        public Image ImagePress { get { return imagePress; } set { imagePress = value; Invalidate(); } }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (Click != null) Click(this, e);
        }

        protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }

        /// <summary>
        /// Leaving clears press too, so dragging out with the button held shows the normal image
        /// again.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e) { hover = press = false; Invalidate(); base.OnMouseLeave(e); }

        /// <summary>
        /// Only the left button shows the pressed image; OnMouseUp clears it for any button.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) { if (e.Button == MouseButtons.Left) { press = true; Invalidate(); } base.OnMouseDown(e); }

        protected override void OnMouseUp(MouseEventArgs e) { press = false; Invalidate(); base.OnMouseUp(e); }

        /// <summary>
        /// Replaces default background painting: only a colour with nonzero alpha is filled, so a
        /// transparent BackColor leaves the area unpainted before OnPaint.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (BackColor.A > 0)
                using (SolidBrush b = new SolidBrush(BackColor)) e.Graphics.FillRectangle(b, ClientRectangle);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Priority is pressed, then hover, then BackgroundImage; a missing state image falls
            // back to the next one.
            Image img = (press && imagePress != null) ? imagePress : (hover && imageHover != null) ? imageHover : BackgroundImage;
            if (img != null) e.Graphics.DrawImage(img, ClientRectangle);
            // A non-empty ButtonText wins over Text.
            string text = buttonText.Length > 0 ? buttonText : Text;
            // Disabled buttons draw their text in the system grey.
            TextRenderer.DrawText(e.Graphics, text, Font, ClientRectangle, Enabled ? ForeColor : SystemColors.GrayText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
            base.OnPaint(e);
        }
    }
}
