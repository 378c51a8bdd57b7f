using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TorreLor.Client.UC
{
    /// <summary>
    /// 界面样式
    /// </summary>
    public enum PanelStyle
    {
        /// <summary>
        /// None is 0 and sits below Default, which is set explicitly to 1; the later members follow
        /// on as 2 to 5.
        /// </summary>
        None=0,
        Default = 1,//系统默认
        Back,//整体背景
        Top,//顶部背景
        Title,//标题栏自定义
        Custom//自定义背景
    }
}
