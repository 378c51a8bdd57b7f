using System.Windows.Forms;
using TorreLor.Model;

namespace TorreLor.Client.Forms
{
    /// <summary>
    /// 退出登出
    /// </summary>
    public delegate void CustomerClose();//自定义退出、
}
