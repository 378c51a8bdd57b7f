/*
 * Sorts Project_info objects by proj_name using StrCmpLogicalW from Shlwapi, which compares runs
 * of digits as numbers, so "p2" comes before "p10".
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TorreLor.Model;

namespace TorreLor.Client.Module.project
{
    public class ProjNameComparer : IComparer<Project_info>
    {
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int StrCmpLogicalW(string psz1, string psz2);

        public int Compare(Project_info proj1, Project_info proj2)
        {
            return StrCmpLogicalW(proj1.proj_name, proj2.proj_name);
        }
    }
}
