/*
 * Sorts ExProjItemInfo objects by pi_name using StrCmpLogicalW from Shlwapi, which compares runs
 * of digits as numbers, so "a2" comes before "a10".
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TorreLor.Model;

namespace TorreLor.Client.Module.projectitem
{
    public class ProjItemComparer : IComparer<ExProjItemInfo>
    {
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int StrCmpLogicalW(string psz1, string psz2);

        public int Compare(ExProjItemInfo pi1, ExProjItemInfo pi2)
        {
            return StrCmpLogicalW(pi1.pi_name, pi2.pi_name);
        }
    }
}
