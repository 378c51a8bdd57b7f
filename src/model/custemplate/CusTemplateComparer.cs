/*
 * Orders template objects by their Name using the Windows shell's logical string comparison, so
 * runs of digits compare by numeric value and "t2" sorts before "t10".
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using TorreLor.Utils;
using TorreLor.Model;
using System.Runtime.InteropServices;

namespace TorreLor.Client.model.custemplate
{
    public class CusTemplateComparer : IComparer<Cus_template>
    {
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        static extern int StrCmpLogicalW(string psz1, string psz2);

        public int Compare(Cus_template cusx, Cus_template cusy)
        {
            return StrCmpLogicalW(cusx.Name, cusy.Name);
        }
    }  
}
