using System.Drawing;
using System.Windows.Forms;

namespace TorreLor.Client.Common
{
    public class FormFontSet
    {
        /// <summary>Gives every control, children included, the client font family 微软雅黑 at its own size and style.</summary>
        public static void SetFont(Control.ControlCollection controls)
        {
            foreach (Control c in controls)
            {
                Font f = c.Font;
                if (f.Name != "微软雅黑") c.Font = new Font("微软雅黑", f.Size, f.Style, f.Unit, 134);
                SetFont(c.Controls);
            }
        }
    }
}
