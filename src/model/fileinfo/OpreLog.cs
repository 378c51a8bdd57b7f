/*
 * Fetches a file's operation log from the server's log module and returns the raw reply, sending
 * file_id as operaobj_id and not catching exceptions. getPath appends path to the executable's
 * directory without adding a separator.
 */
using System.Windows.Forms;
using TorreLor.Client.Common;
using System.IO;

namespace TorreLor.Client.model.fileinfo
{
    class OpreLog
    {
        public string getOperationLog(string pi_id, string proj_id, string file_id)
        {
            string[,] para ={ { "pi_id",pi_id},{"proj_id",proj_id },{ "operaobj_id",file_id } };
             
            string result = ServerOperation.doingMethod(FileInfoPara.LogModel, FileInfoPara.getOperationLog, para);

            return result;

        }
        public string getPath(string path)
        {
            return Path.GetDirectoryName(Application.ExecutablePath) + path;
        }
       
    }
}
