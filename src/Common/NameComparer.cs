/*
 * Sorts File_info items by name the way the Windows shell does, calling StrCmpLogicalW from
 * Shlwapi.dll so embedded digits compare as numbers, putting "file2" before "file10".
 */
using TorreLor.Model;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace TorreLor.Client.Common
{
    public class NameComparer : IComparer<File_info>
    {
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode, EntryPoint = "StrCmpLogicalW")]
        private static extern int StrCmpLogicalW(string psz1, string psz2);
        public int Compare(File_info filex, File_info filey)
        {
            return StrCmpLogicalW(filex.name, filey.name);
        }
    }
}
