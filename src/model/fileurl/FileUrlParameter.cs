/*
 * Names the server model and method used to fetch file URLs, and shows a file link guide once,
 * using an empty marker file under the Global path to remember that it was shown.
 */
using Alphaleonis.Win32.Filesystem;
using TorreLor.Client.Common;
using TorreLor.Client.Util;
using TorreLor.Utils;
using System;

namespace TorreLor.Client.model.fileurl
{
    class FileUrlParameter
    {
        private static readonly Utils.ILogger logger = LoggerFactory
                .GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

        public static String FileUrlModel = "FileUrlModel";

        public static String getFileUrlByProjId = "getFileUrlByProjId";

        private static string filePath = Global.getPath("filelink.ad");

        public static void initFileLinkGuide()
        {
            if (!Alphaleonis.Win32.Filesystem.File.Exists(filePath))
            {
                // Creating the marker before raising the JS event makes later calls skip the
                // guide; Dispose closes the handle at once because the file is left empty.
                Alphaleonis.Win32.Filesystem.File.Create(filePath).Dispose();
                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_ShowFileLinkGuide",
                        new object[] {""});
            }
        }
    }
}
