/*
 * Builds a borderless dialog base: a split container with a fixed 36-pixel coloured title strip
 * and a body panel. Subclasses add their controls to Panel2 and set ClientSize after this
 * constructor. Pressing the left button on the strip or title records the cursor's offset from the
 * window's corner. Moving the mouse keeps that offset, and release ends the drag. OnPaint draws a
 * one-pixel border in the padding ring left around the docked container.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TorreLor.Client.Forms
{
    /// <summary>Borderless base of the dialogs: title bar (splitContainer1.Panel1 with lblTitle and pb_close) that drags the window, body in Panel2.</summary>
    public partial class FrmBaseFormEx : Form
    {
        protected SplitContainer splitContainer1;
        protected PictureBox pb_close;
        protected Label lblTitle;
        private Point dragOffset;
        private bool dragging;

        public FrmBaseFormEx()
        {
            splitContainer1 = new SplitContainer();
            pb_close = new PictureBox();
            lblTitle = new Label();
            ((ISupportInitialize)splitContainer1).BeginInit();
            // Layout is suspended while the properties are set and resumed at the end, avoiding
            // repeated layout passes.
            splitContainer1.SuspendLayout();
            SuspendLayout();
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.Orientation = Orientation.Horizontal;
            // With Panel1 fixed, a later change of ClientSize only resizes the body panel.
            splitContainer1.FixedPanel = FixedPanel.Panel1;
            splitContainer1.IsSplitterFixed = true;
            splitContainer1.SplitterWidth = 1;
            splitContainer1.Size = new Size(400, 300);
            splitContainer1.SplitterDistance = 36;
            splitContainer1.Panel1.BackColor = Color.FromArgb(8, 160, 241);
            lblTitle.AutoSize = true;
            lblTitle.ForeColor = Color.White;
            lblTitle.Font = new Font("微软雅黑", 10.5F);
            lblTitle.Location = new Point(12, 9);
            pb_close.Size = new Size(24, 24);
            // The position is computed from the initial width of 400; the right anchor keeps the
            // button at the corner when a subclass resizes the form.
            pb_close.Location = new Point(splitContainer1.Width - 32, 6);
            pb_close.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pb_close.Cursor = Cursors.Hand;
            // The close glyph is painted as text in the title font rather than loaded as an image.
            pb_close.Paint += (s, e) => TextRenderer.DrawText(e.Graphics, "×", lblTitle.Font, pb_close.ClientRectangle, Color.White,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            pb_close.Click += (s, e) => Close();
            splitContainer1.Panel1.Controls.Add(pb_close);
            splitContainer1.Panel1.Controls.Add(lblTitle);
            // Only the strip and the title get drag handlers, so a press on pb_close closes the
            // window instead of starting a drag.
            foreach (Control c in new Control[] { splitContainer1.Panel1, lblTitle })
            {
                c.MouseDown += title_MouseDown;
                c.MouseMove += title_MouseMove;
                c.MouseUp += (s, e) => dragging = false;
            }
            FormBorderStyle = FormBorderStyle.None;
            // The one-pixel padding keeps the docked container off the edge, so the border drawn
            // in OnPaint stays visible.
            Padding = new Padding(1);
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = splitContainer1.Size;
            Controls.Add(splitContainer1);
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            ResumeLayout(false);
        }

        private void title_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            dragging = true;
            // Window at (100,50) and cursor at (130,60) give offset (30,10).
            dragOffset = new Point(Control.MousePosition.X - Left, Control.MousePosition.Y - Top);
        }

        private void title_MouseMove(object sender, MouseEventArgs e)
        {
            // Screen coordinates are used because the control moves with the window. With that
            // offset, a cursor at (200,90) puts the window at (170,80).
            if (dragging) Location = new Point(Control.MousePosition.X - dragOffset.X, Control.MousePosition.Y - dragOffset.Y);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.FromArgb(200, 200, 200), ButtonBorderStyle.Solid);
        }
    }
}
