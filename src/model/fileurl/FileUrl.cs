/*
 * Asks the server for the file URL of one project in a project group and returns the datas field
 * of the JSON reply, or null when the reply's status is not S200.
 */
using TorreLor.Client.Common;
using TorreLor.Client.UC;
using TorreLor.Client.Util;
using Alphaleonis.Win32.Filesystem;
using System;
using System.Windows.Forms;
using TorreLor.Utils;

namespace TorreLor.Client.model.fileurl
{
    class FileUrl
    {

        public string getFileUrlByProjId(string pi_id, string proj_id)
        {
            string[,] param = { { "pi_id", pi_id }, { "proj_id", proj_id } };
            string result = ServerOperation.doingMethod(FileUrlParameter.FileUrlModel,
                    FileUrlParameter.getFileUrlByProjId, param);
            string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
            if (status.Equals(ServerResultStatus.S200))
            {
                string url = ToolUtils.getJson(result, ConstOperation.KeyOfDatas);
                return url;
            }
            else {
                // Every status other than S200 yields null, so callers must check for null before
                // using the URL.
                return null;
            }
        }
    }
}
