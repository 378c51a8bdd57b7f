/*
 * Orders items by create_time using the Windows logical string comparison. Both items must really
 * be File_info instances, because the casts throw InvalidCastException for any other
 * File_UserCenter.
 */
using TorreLor.Client.model.fileinfo;
using TorreLor.Model;
using System;
using System.Runtime.InteropServices;

namespace TorreLor.Client.Module.fileinfo
{
    public class CreateTimeComparer : System.Collections.Generic.IComparer<File_UserCenter>
    {
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int StrCmpLogicalW(String psz1, String psz2);

        /// <summary>
        /// 创建时间（子功能）比较
        /// </summary>
        public int Compare(File_UserCenter filex, File_UserCenter filey)
        {
            return StrCmpLogicalW(((File_info)filex).create_time, ((File_info)filey).create_time);
        }

    }
}
