using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TorreLor.Client.Helper
{
    public static class ImageHelper
    {
        /// <summary>Shows the picture box as a circle (its region becomes the inscribed ellipse).</summary>
        public static void DrawCircleImg(PictureBox pictureBox)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddEllipse(0, 0, pictureBox.Width, pictureBox.Height);
            pictureBox.Region = new System.Drawing.Region(path);
        }
    }
}
