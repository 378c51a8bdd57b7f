/*
 * Orders File_UserCenter items by sub_change_settime using the Windows shell's logical comparison,
 * which ignores case and compares digit runs by numeric value, so "2" sorts before "10".
 */
using TorreLor.Client.model.fileinfo;
using TorreLor.Model;
using System;
using System.Runtime.InteropServices;

namespace TorreLor.Client.Module.fileinfo
{
    public class ChangeTimeComparer : System.Collections.Generic.IComparer<File_UserCenter>
    {
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int StrCmpLogicalW(String psz1, String psz2);


        /// <summary>
        /// 变更时间（子功能）比较
        /// </summary>
        public int Compare(File_UserCenter filex, File_UserCenter filey)
        {
            return StrCmpLogicalW(filex.sub_change_settime, filey.sub_change_settime);
        }
    }
}
