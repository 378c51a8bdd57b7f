/*
 * Callback type that takes one ShowProcessResult and returns nothing.
 */
using System.Windows.Forms;

namespace TorreLor.Client.Common.ProcessManager
{
    public delegate void ReportInfo(ShowProcessResult message);//显示下载之类的信息
}
