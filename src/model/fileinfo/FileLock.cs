/*
 * A client for the server's file-lock module. Each method packs its arguments into name/value
 * pairs and calls ServerOperation.doingMethod with FileInfoPara.FileLockModel and one method name.
 * Most methods return the raw reply string, or "" after a logged exception. HasLockFile instead
 * parses the status, and getPath builds a path next to the executable.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TorreLor.Client.Common;
using System.Reflection;
using TorreLor.Utils;
using TorreLor.Client.Util;
namespace TorreLor.Client.model.fileinfo
{
    class FileLock
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());
        public String lockDoc(String pi_id, String proj_id, String file_id,String user_id,String lockType)
        {
            try
            {
                // lockType is sent as lock_type; the values it accepts are decided by the server.
                String[,] para ={ { "pi_id",pi_id },{ "proj_id", proj_id }, { "file_id", file_id },{ "user_id", user_id },{"lock_type",lockType } ,};
                
                String result = ServerOperation.doingMethod(FileInfoPara.FileLockModel, FileInfoPara.addFileLock, para);
                return result;
            }
            catch (Exception e) { logger.Error("[FileLock]_lockDoc" + e); }
            return "";
        }
        public String unLockDoc(String pi_id, String proj_id, String file_id,String user_id)
        {
            String result = "";
            try
            {
                String[,] para ={ { "pi_id", pi_id }, { "proj_id", proj_id }, { "file_id", file_id }, { "user_id", user_id} };
                 result = ServerOperation.doingMethod(FileInfoPara.FileLockModel, FileInfoPara.removeFileLock, para);
            }
            catch (Exception e) { logger.Error("[FileLock]unLockDoc" + e); }
            return result;
        }
        public String getFileLockInfo(String pi_id, String proj_id, String file_id, String user_id)
        {
            String result = "";
            try
            {
                String[,] para ={ { "pi_id", pi_id }, { "proj_id", proj_id }, { "file_id", file_id }, { "user_id", user_id },};
                 result = ServerOperation.doingMethod(FileInfoPara.FileLockModel, FileInfoPara.getFileLockInfo, para);
            }
            catch (Exception e) { logger.Error("[FileLock]_getFileLockInfo" + e); }
            return result;
        }
        public String getFileLockInfos(String pi_id, String proj_id, String file_id, String user_id)
        {
            String result = "";
            try
            {
                // The file_id argument is sent under the name file_ids.
                String[,] para ={ { "pi_id", pi_id }, { "proj_id", proj_id }, { "file_ids", file_id }, { "user_id", user_id },};
                result = ServerOperation.doingMethod(FileInfoPara.FileLockModel, FileInfoPara.getFileLockInfos, para);
            }
            catch (Exception e) { logger.Error("[FileLock]_getFileLockInfos" + e); }
            return result;
        }
        public String isFileLock(String pi_id, String file_id)
        {
            String result = "";
            try
            {
                String[,] para ={ { "pi_id", pi_id }, { "file_id", file_id } };
                result = ServerOperation.doingMethod(FileInfoPara.FileLockModel, FileInfoPara.isLockFile, para);
            }
            catch (Exception e) { logger.Error("[FileLock]_isFileLock" + e); }
            return result;
        }
        /// <summary>
        /// Returns true when the reply status is 200 and false for any other status.
        /// </summary>
        public Boolean HasLockFile(string pi_id, string proj_id, string file_ids)
        {
            try
            {
                String[,] para ={ { "pi_id", pi_id }, { "proj_id", proj_id }, { "file_ids", file_ids } };

                String result = ServerOperation.doingMethod(FileInfoPara.FileLockModel, FileInfoPara.hasLockFile, para);
                String status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                if (ServerResultStatus.S200.Equals(status))
                {
                    return true;
                }

                return false; ;
            }
            catch (Exception e) { logger.Error("[FileLock]_HasLockFile" + e); }
            // An exception also yields true, so a failed call looks the same as a positive answer
            // to callers.
            return true;
        }
        public string hasUnlockFile(string pi_id, string file_id)
        {
            
            String result = "";
            try
            {
                String[,] para ={ { "pi_id", pi_id }, { "file_id", file_id } ,};
                 result = ServerOperation.doingMethod(FileInfoPara.FileLockModel, FileInfoPara.hasUnlockFile, para);
            }
            catch (Exception e) { logger.Error("[FileLock]_hasUnlockFile" + e); }
            return result;
        }
        public String getLockList(String pi_id, String proj_id)
        {
            try
            {
                String[,] para ={ { "pi_id", pi_id }, { "proj_id", proj_id } };
                String result = ServerOperation.doingMethod(FileInfoPara.FileLockModel, FileInfoPara.getLockList, para);
                // A null or empty reply is turned into "".
                return (result != null && result.Length > 0) ? result : "";
            }
            catch (Exception e) { logger.Error("[FileLock]_getLockList" + e); }
            return "";
        }        
        public string getPath(String path)
        {
            // No separator is inserted. With the executable in C:\app, "\data" gives C:\app\data
            // but "data" gives C:\appdata.
            return Path.GetDirectoryName(Application.ExecutablePath) + path;
        }
    }
}
