/*
 * Collects string names for a server-side template module and its operations, in the same
 * module-plus-method-name form that the other parameter classes in these files pass to
 * ServerOperation.doingMethod.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Windows.Forms;

using TorreLor.Utils;


namespace TorreLor.Client.model.custemplate
{
    /// <summary>
    ///  服务器端Model操作参数常量
    /// </summary>
    class CusTemplatePara
    {
        public CusTemplatePara()
        {
        }

        /// <summary>
        /// 模板文件摸块以及方法参数
        /// </summary>
        public static string CusTemplateModel = "CusTemplateModel";

        /// <summary>
        /// Each operation value equals its field name. These are static fields that are not
        /// readonly, so an assignment anywhere changes the value for every later reader in the
        /// process.
        /// </summary>
        public static string existPath = "existPath";
        public static string createDir = "createDir";
        public static string createFile = "createFile";
        public static string rename = "rename";
        public static string delete = "delete";
        public static string getDirList = "getDirList";
        public static string getSelectedCusSize = "getSelectedCusSize";


    }
}
