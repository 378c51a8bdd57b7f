using System.Windows.Forms;
using System.Drawing.Drawing2D;
using TorreLor.Client.Properties;

namespace TorreLor.Client.UC
{
    /// <summary>
    /// Tri-state check state for tree nodes. Selected is 0, the default, and Indeterminate covers
    /// partially selected children.
    /// </summary>
    public enum SelectedStatus
    {
        /// <summary>
        /// 全部选择
        /// </summary>
        Selected,
        /// <summary>
        /// 没有选择
        /// </summary>
        NoSelected,
        /// <summary>
        /// 部分选中
        /// </summary>
        Indeterminate
    }
}
