/*
 * Orders File_UserCenter items by sub_fav_time using the Windows logical string comparison, so
 * numbers inside the time strings are compared by value rather than character by character.
 */
using TorreLor.Client.model.fileinfo;
using TorreLor.Model;
using System;
using System.Runtime.InteropServices;

namespace TorreLor.Client.Module.fileinfo
{
    public class FavTimeComparer : System.Collections.Generic.IComparer<File_UserCenter>
    {

        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int StrCmpLogicalW(String psz1, String psz2);

        /// <summary>
        /// 收藏时间（子功能）比较
        /// </summary>
        public int Compare(File_UserCenter filex, File_UserCenter filey)
        {
            return StrCmpLogicalW(filex.sub_fav_time, filey.sub_fav_time);
        }
    }
}
