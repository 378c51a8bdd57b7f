/*
 * Collects static file-system helpers built on the AlphaFS library: path string handling,
 * existence and type checks, name validation by creating and removing a probe entry, ACL changes,
 * copying, recursive deletion and exclusive file locks. A file counts as lockable when it can be
 * opened with FileShare.None. lockLocalSystemFileOnModify keeps that open stream in the shared
 * lockListFiles dictionary until unlockLocalSystemFileOnModify closes it, so the two are meant to
 * be called in pairs with the same pi_id and fileid. DeleteDir must be the entry point for
 * deletion, because it sets the m_strRoot and longDirNum state that the recursive _delete reads.
 */
using TorreLor.Client.Common;
using TorreLor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;

namespace TorreLor.Client.Util
{
    class Doc
    {
        private const int OF_READWRITE = 2;
        private const int OF_SHARE_DENY_NONE = 0x40;
        private static readonly ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

        private static readonly IntPtr HFILE_ERROR = new IntPtr(-1);

        /// <summary>
        /// Root folder of the deletion in progress; DeleteDir sets it and _delete moves over-long
        /// folders directly under it.
        /// </summary>
        private static string m_strRoot;

        [DllImport("kernel32.dll")]
        private static extern IntPtr _lopen(string lpPathName, int iReadWrite);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// 获取文件名
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string getFullName(String path)
        {
            if (path == null || path.Length == 0)
                return null;
            else if (path.Equals("/")) //根目录
            {
                return path;
            }
            else
            {
                path = parsePath(path);
                int index = path.LastIndexOf("/");
                if (index >= 0)
                    return path.Substring(index + 1);
                else
                    return path;
            }
        }

        /// <summary>
        /// 获取文件名
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string getName(String filename)
        {
            if (filename == null || filename.Length == 0)
                return null;
            else
            {
                int index = filename.LastIndexOf(".");
                if (index < 0)
                    return filename;
                return filename.Substring(0, index);
            }
        }

        /// <summary>
        /// 获取文件类型
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string getDocType(String path)
        {
            if (path == null || path.Length == 0)
            {
                return null;
            }
            else
            {
                int index = path.LastIndexOf(".");
                return path.Substring(index + 1);
            }
        }

        /// <summary>
        /// 字符串反斜杠改为正斜杠
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static String parsePath(String path)
        {
            // First collapses runs of forward slashes one at a time ("a///b" becomes "a//b", then
            // "a/b"), then turns each backslash into a forward slash. Because the collapsing runs
            // first, slashes produced from backslashes are not collapsed.
            int pos = 0;
            while ((pos = path.IndexOf("//")) >= 0)
            {
                path = path.Substring(0, pos) + path.Substring(pos + 1);
            }
            while ((pos = path.IndexOf("\\")) >= 0)
            {
                path = path.Substring(0, pos) + "/" + path.Substring(pos + 1);
            }
            return path;
        }

        /// <summary>
        /// 判断目录是否存在
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool existPath(String path)
        {
            try
            {
                if (Alphaleonis.Win32.Filesystem.File.Exists(path))
                {
                    return true;
                }
                else if (Alphaleonis.Win32.Filesystem.Directory.Exists(path))
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// 判断指定的路径是否为文件目录
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool isDir(String path)
        {
            try
            {
                if (Alphaleonis.Win32.Filesystem.File.Exists(path))
                {
                    return false;
                }
                else if (Alphaleonis.Win32.Filesystem.Directory.Exists(path))
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// 创建单层文件目录
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool createDir(String path)
        {
            // Any existing entry, even a file with that name, counts as success and nothing is
            // created.
            if (existPath(path))
            {
                return true;
            }
            return Alphaleonis.Win32.Filesystem.Directory.CreateDirectory(path).Exists;
        }

        /// <summary>
        /// 创建多层文件目录
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool createDirs(String path)
        {
            // Creates any missing parent directories along the way, and raises no error if the
            // directory already exists.
            return Alphaleonis.Win32.Filesystem.Directory.CreateDirectory(path).Exists;
        }

        /// <summary>
        /// 获取父目录路径。
        /// </summary>
        /// <param name="path"></param>
        /// <returns>备注：根目录返回空。</returns>
        public static String getParentPath(String path)
        {
            if (path == null || path.Length == 0)
                return "";
            else if (path.Equals("/"))//根目录
                return "";
            else
            {
                int index = path.LastIndexOf("/");
                if (index < 0)
                {
                    return "";
                }
                else if (index == 0)
                {
                    return "/";
                }
                else
                {
                    return path.Substring(0, index);
                }
            }
        }

        /**
      * 判断文件是否正在被使用
      * 
      * @param fileName
      * @return
      */
        public static bool IsFileInUse(string fileName)
        {
            // A missing file is reported as in use, the opposite of canLockLocalFile, which
            // reports a missing file as not lockable.
            if (!Alphaleonis.Win32.Filesystem.File.Exists(fileName))
            {
                return true;
            }
            System.IO.FileStream fs = null;
            try
            {
                // The probe is an open with FileShare.None. Any exception, whatever its cause, is
                // read as "in use", and a successful open is closed again at once.
                fs = Alphaleonis.Win32.Filesystem.File.Open(fileName, System.IO.FileMode.Append, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
                return false;
            }
            catch
            {
                return true;
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
        }

        /// <summary>
        /// 判断一个文件是否可以进行加锁
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool canLockLocalFile(string fileName)
        {
            // Makes the same exclusive-open probe as IsFileInUse with the opposite sense, but a
            // missing file gives false and errors from closing the stream are swallowed.
            if (!Alphaleonis.Win32.Filesystem.File.Exists(fileName))
            {
                return false;
            }
            bool canLock = false;
            System.IO.FileStream fs = null;
            try
            {
                fs = Alphaleonis.Win32.Filesystem.File.Open(fileName, System.IO.FileMode.Append, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
                canLock = true;
            }
            catch
            {
                canLock = false;
            }
            finally
            {
                try
                {
                    if (fs != null)
                        fs.Close();
                }
                catch (Exception ex) { }
            }
            if (canLock)
            {
                return true;
            }
            return canLock;
        }

        /// <summary>
        /// 判断文件是否为只读状态
        /// </summary>
        /// <param name="fileName"></param>
        public static bool IsFileReadonly(string fileName)
        {
            try
            {
                // Errors such as a missing file are logged and reported as not read-only.
                Alphaleonis.Win32.Filesystem.FileInfo fileInfo = new Alphaleonis.Win32.Filesystem.FileInfo(fileName);
                if (fileInfo.IsReadOnly)
                    return true;
            }
            catch (FileNotFoundException e)
            {
                logger.Error(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return false;
        }

        /// <summary>
        /// 如果文件权限不够，解锁权限
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsFileNoPermission(string fileName)
        {
            try
            {
                // Has a side effect: on success the file's ACL is written back with an added Allow
                // FullControl rule for the current Windows identity. The method returns false when
                // reading and writing the ACL both succeed, and true when any step throws.
                Alphaleonis.Win32.Filesystem.FileInfo fi = new Alphaleonis.Win32.Filesystem.FileInfo(fileName);

                var fileSecurity = fi.GetAccessControl();
                // Both log lines use the Error level even on the success path.
                logger.Error("fileSecurity：" + fileSecurity+ "------------------------" + fileSecurity + "------------------------");
                // Full control goes to the signed-in account alone, so the check widens no other user's access.
                fileSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(System.Security.Principal.WindowsIdentity.GetCurrent().Name, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
                fi.SetAccessControl(fileSecurity);
                logger.Error("fileSecurity：------------------------" + fileSecurity + "------------------------");
                return false;
            }
            catch (Exception ex)
            {
                logger.Error("文件操作权限问题：文件名：" + fileName + "---------------错误日志：" + ex.Message + "------------------------");
                return true;
            }
            
        }

        /// <summary>
        /// 判断指定的输入字符串是否包含特殊字符
        /// </summary>
        /// <param name="s_Name"></param>
        /// <returns></returns>
        public static bool hasSpecialStr(string s_Name)
        {
            // Passes type "1", so the probe is a file and not a folder. Any name that check_reName
            // refuses, or that fails to be created, counts as containing special characters.
            return !check_reName(s_Name, "1");//根据返回值判断有无特殊符号,为0时是文件夹，为1时是文件
        }        

        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="descPath"></param>
        /// <returns></returns>
        public static bool copyFile(string srcPath, string descPath, bool isOverWrite)
        {
            if (string.IsNullOrEmpty(srcPath))
            {
                return false;
            }
            if (string.IsNullOrEmpty(descPath))
            {
                return false;
            }
            try
            {
                Alphaleonis.Win32.Filesystem.File.Copy(srcPath, descPath, isOverWrite);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void DeleteDir(string strPath)
        {
            // Sets the shared root and resets the temporary-name counter before recursing; _delete
            // depends on both.
            m_strRoot = strPath;

            longDirNum = 0;            

            _delete(strPath);

        }
        /// <summary>
        /// Folders whose path is 160 characters or longer are first moved to a short name under the
        /// root and then handled again. Shorter folders are emptied depth-first and then removed.
        /// Exceptions are not caught and reach the caller of DeleteDir.
        /// </summary>
        private static  void _delete(string strFolder)
        {
            //获取文件路径的长度                        
            if (strFolder.Length >= 160)
            {
                int pos = strFolder.LastIndexOf(@"\");
                // A long path with no backslash is left alone; the method returns without deleting
                // it.
                if (pos == -1)
                {
                    return;
                }


                // Each long folder gets the next number as its name: with root "C:\r", the first
                // one becomes "C:\r\1", the next "C:\r\2".
                longDirNum++;

                //设置临时文件路径
                string sNewPath = m_strRoot + "\\" + longDirNum;

                //将文件夹改名为根目录下的字符，以便删除过长的目录
                Alphaleonis.Win32.Filesystem.Directory.Move(strFolder, sNewPath);

                //递归改名
                _delete(sNewPath);
            }
            else
            {
                //如果要删除的文件夹长度小于160，可直接删除
                string[] strFiles = Alphaleonis.Win32.Filesystem.Directory.GetFiles(strFolder);
                if (strFiles.Length != 0)
                {
                    for (int i = 0; i < strFiles.Length; i++)
                    {
                        Alphaleonis.Win32.Filesystem.FileInfo f = new Alphaleonis.Win32.Filesystem.FileInfo(strFiles[i]);
                        // Attributes are reset to Normal before each delete so that read-only or
                        // hidden files can also be removed.
                        f.Attributes = System.IO.FileAttributes.Normal;
                        Alphaleonis.Win32.Filesystem.File.Delete(strFiles[i]);
                    }
                }
                //递归删除子文件夹
                string[] strDirs = Alphaleonis.Win32.Filesystem.Directory.GetDirectories(strFolder);
                if (strDirs.Length != 0)
                {
                    for (int j = 0; j < strDirs.Length; j++)
                    {
                        // Subfolders are handled before the current folder is deleted, so the
                        // current folder is empty when Directory.Delete runs.
                        _delete(strDirs[j]);
                    }
                }
                //删除当前文件夹
                Alphaleonis.Win32.Filesystem.Directory.Delete(strFolder);
            }

        }

        /// <summary>
        /// 检查创建一个文件/文件夹是否合法 0:文件夹   其他:文件
        /// </summary>
        /// <param name="checkName"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool check_reName(string checkName, string type)
        {
            // Builds a probe path "<buffer path>\temp\<checkName>" and tests whether that entry
            // can really be created.
            string path_Product = TorreLor.Client.Common.Global.getBufferPath(Common.ConstOperation.file);
            string path_file = "\\temp";
            string path_Temp = path_Product + path_file + "\\" + checkName;
            try
            {
                // After full-path normalisation the probe's parent must be exactly the temp
                // folder, compared case-insensitively. A name such as "a\b" gives a parent of
                // "temp\a", and a name containing ".." can resolve elsewhere; in both cases the
                // name is refused with false.
                if (!string.Equals(Alphaleonis.Win32.Filesystem.Path.GetDirectoryName(Alphaleonis.Win32.Filesystem.Path.GetFullPath(path_Temp)), Alphaleonis.Win32.Filesystem.Path.GetFullPath(path_Product + path_file), StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                // A null or empty type, or "0", means a folder; any other value means a file.
                if (string.IsNullOrEmpty(type) || "0".Equals(type))
                {
                    Alphaleonis.Win32.Filesystem.Directory.CreateDirectory(path_Temp);
                }
                else
                {
                    // The file is written with a single space so that a real file exists on disk;
                    // characters the file system rejects make this throw, and the name is refused.
                    Alphaleonis.Win32.Filesystem.File.WriteAllText(path_Temp, " "); //创建文件
                }
            }
            catch (Exception ex)
            {
                return false;
            }

            // The probe is deleted outside the try block, so a failure here throws to the caller
            // instead of returning false.
            if (string.IsNullOrEmpty(type) || "0".Equals(type))
            {
                Alphaleonis.Win32.Filesystem.Directory.Delete(path_Temp);
            }
            else
            {
                Alphaleonis.Win32.Filesystem.File.Delete(path_Temp);   //删除文件
            }
            return true;
        }

        /**
    * 判断本地文件是否处于被锁，全目录
    * @param filepath
    * @return
    */
        public static bool localFileIsLocked(string filepath, int second)
        {
            // Polls every 200 ms, so the loop allows about 5 × second ticks, which is roughly
            // `second` seconds. time is increased before the checks, and second = 0 returns false
            // at once.
            int time = 0;
            while (true) //检测second秒内的window锁定状态
            {
                time++;
                if ((time) >= (5 * second))
                {
                    return false;
                }
                //检测window锁定
                bool lockfile = !(canLockLocalFile(filepath));
                if (lockfile)
                {
                    // A lock seen during the first ten ticks (about two seconds) is ignored unless
                    // it is also the last tick. With second = 3 the limit is 15: a lock seen at
                    // tick 11 returns true, and so does one seen at tick 14, because 14 + 1 >= 15.
                    // With second = 1 only tick 4 can return true.
                    if (time > 10 || time + 1 >= 5 * second)
                    {
                        return true;
                    }
                }
                System.Threading.Thread.Sleep(200);
            }
        }


        /// <summary>
        /// 给文件加锁
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static bool lockLocalSystemFileOnModify(string pi_id, string fileid, string filepath)
        {
            if (!Alphaleonis.Win32.Filesystem.File.Exists(filepath))
            {
                return false;
            }
            System.IO.FileStream fs = null;
            // The key is pi_id and fileid joined with no separator, and
            // unlockLocalSystemFileOnModify must build it the same way.
            string key = pi_id + fileid;
            bool lockSuccess = false;
            // An earlier lock under the same key is closed and removed first; this also keeps the
            // later Add from throwing on a duplicate key.
            if (lockListFiles.ContainsKey(key))
            {
                unlockLocalSystemFileOnModify(pi_id, fileid);
                lockListFiles.Remove(key);
            }
            object[] obj = new object[2];
            // Makes up to 301 exclusive-open attempts, 200 ms apart (about one minute), and
            // silently ignores each failure.
            for (int i = 0; i <= 300; i++)
            {
                try
                {
                    fs = Alphaleonis.Win32.Filesystem.File.Open(filepath, System.IO.FileMode.Append, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
                    lockSuccess = true;

                    obj[0] = filepath;
                    // The stream is deliberately left open; holding it is what keeps other
                    // processes out until unlockLocalSystemFileOnModify closes it.
                    obj[1] = fs;
                    break;
                }
                catch (Exception ex)
                {

                }
                System.Threading.Thread.Sleep(200);
            }

            if (!lockSuccess)
            {
                //加锁失败，返回失败
                return false;
            }
            lockListFiles.Add(key, obj);
            return true;
        }

        /// <summary>
        /// 解锁文件
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="fileid"></param>
        /// <returns></returns>
        public static bool unlockLocalSystemFileOnModify(string pi_id,string fileid)
        {
            string key = pi_id + fileid;
            if (!lockListFiles.ContainsKey(key))
            {
                return true;
            }
            try
            {
                object[] os = lockListFiles[key];
                //关闭文件流
                if (os != null && os.Length > 1)
                {
                    System.IO.FileStream fs = os[1] as System.IO.FileStream;
                    if (fs != null)
                    {
                        fs.Close();
                        
                        return true;
                    }
                }
            }catch(Exception ex)
            {

            }
            return false;
            
        }

        public static string SpecialStr = "\\/:*?”<>|";
        /// <summary>
        /// Counter for the temporary folder names used by _delete; DeleteDir resets it to zero for
        /// each call.
        /// </summary>
        private static int longDirNum = 0;

        //文件锁列表
        public static Dictionary<string, Object[]> lockListFiles = new Dictionary<string, Object[]>();
    }
}
