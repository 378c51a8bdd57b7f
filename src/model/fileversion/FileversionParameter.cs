/*
 * Names the server model and the method names for file version work (add, download, view, roll
 * back, diff, list, and fetch by version), which are passed as strings to server calls.
 */
using System;

namespace TorreLor.Client.model.fileversion
{
    class FileversionParameter
    {
        public static string emptyStr = "";

        public static String FileVersionModel = "FileVersionModel";

        public static String addFileVersion = "addFileVersion";

        public static String downFileVersion = "downFileVersion";

        public static String viewFileVersion = "viewFileVersion";

        public static String rollbackFileVersion = "rollbackFileVersion";

        public static String diffFileVersion = "diffFileVersion";

        public static String getFileVersionList = "getFileVersionList";

        public static String getFileVersionByVer = "getFileVersionByVer";
    }
}
