/*
 * Deletes cached files and folders under the client's buffer and message folders, either all of
 * them or only entries older than a day count. The clear overloads build folder paths from the
 * shared static path fields and hand each path to the matching DeleteFolder overload. DeleteFolder
 * walks the tree depth-first, clearing a file's read-only flag before deleting it and deleting a
 * subfolder after its contents. AutoClear runs the timed clear with 30 days when the system
 * setting allows it. doWork is a separate walker that uses the shared dateNum and maxSize limits
 * to count deletions and sum bytes.
 */
using Alphaleonis.Win32.Filesystem;
using TorreLor.Client.model.systemset;
using TorreLor.Utils;
using System;
using FileAttributes = System.IO.FileAttributes;

namespace TorreLor.Client.Common
{
    class ClearTempFile
    {
        /// <summary>
        /// The logger is named after the full name of the declaring type.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

        public static int dateNum = 7;
        /// <summary>
        /// 512000 * 1024 = 524,288,000 bytes (500 MB), used by doWork both as a per-file limit and
        /// as a per-tree total.
        /// </summary>
        public static long maxSize = 512000 * 1024;

        /// <summary>
        /// Evaluated once, when the type is initialized, so a later change to the buffer path is
        /// not picked up.
        /// </summary>
        public static string fileTempPath = Global.getBufferPath(ConstOperation.file);
        /// <summary>
        /// Both suffixes begin with a backslash because they are appended to fileTempPath by plain
        /// string concatenation.
        /// </summary>
        public static string temp = @"\temp";
        public static string version = @"\version";
        /// <summary>
        /// 清理缓存
        /// </summary>
        /// <returns></returns>
        public static bool clear(bool isDelFull)
        {
            try
            {
                string filePath = fileTempPath + temp;
                string packPath = fileTempPath + version;

                DirectoryInfo thisDir = new DirectoryInfo(filePath);
                DirectoryInfo thisDir2 = new DirectoryInfo(packPath);

                // The first exception from DeleteFolder skips the version folder, is logged, and
                // makes the method return false.
                DeleteFolder(filePath, isDelFull);
                DeleteFolder(packPath, isDelFull);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return false;
            }
        }
        public static bool clear(int time = 0)
        {
            try
            {
                string filePath = fileTempPath + temp;
                string packPath = fileTempPath + version;
                // With time = 0 every entry is deleted; with a positive value only entries older
                // than that many days are deleted.
                DeleteFolder(filePath, time);
                DeleteFolder(packPath, time);

                //删除文件缓存
                string messagePath = Global.getPath(ConstOperation.message);
                filePath = Path.Combine(messagePath, "temp");
                DeleteFolder(filePath, time);
                string imagePath = Path.Combine(messagePath, "image");
                DeleteFolder(imagePath, time);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return false;
            }
        }
        /// <summary>
        /// 自动清理
        /// </summary>
        public static void AutoClear()
        {
            try
            {
                if (SystemSetPara.canAutoCache)
                {
                    // 30 days: a file last written 40 days ago is deleted, one written 10 days ago
                    // is kept.
                    clear(30);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }
        /// <summary>
        /// 递归删除目录文件
        /// </summary>
        /// <param name="theDirInfo">目录</param>
        /// <param name="flag">temp为缓存目录</param>
        /// <returns></returns>
        private static long[] doWork(DirectoryInfo theDirInfo, string flag)
        {
            // A missing folder yields an empty array rather than { count, size }.
            long[] result = new long[] { };
            FileSystemInfo[] infos = null;
            if (theDirInfo.Exists)
            {
                infos = theDirInfo.GetFileSystemInfos();
            }
            else
            {
                return result;
            }
            long countNum = 0;
            long sizeNum = 0;
            foreach (var i in infos)
            {
                DirectoryInfo dir = i as DirectoryInfo;
                FileInfo file = i as FileInfo;
                if (dir != null)
                {
                    long[] values = doWork(dir, "");
                    // The byte total includes files in the subtree whether or not they were
                    // deleted.
                    sizeNum += values[1];
                    // The subfolder's entry count is read after the recursive pass and compared
                    // with its deletion count, so an empty subfolder whose pass deleted nothing
                    // gives 0 == 0 and is removed.
                    if (dir.GetFileSystemInfos().Length == values[0])
                    {
                        try
                        {
                            dir.Delete();
                            countNum++;
                        }
                        catch (Exception)
                        {
                            // A deletion that succeeds on the retry is not added to countNum, and
                            // the continue skips the remaining checks for this entry.
                            RemoveReadonlyAttribute(dir);
                            try
                            {
                                dir.Delete();
                            }
                            catch (Exception ex)
                            {
                                Logger.Error(dir.FullName + ex);
                            }
                            continue;
                        }

                    }
                }
                if (file != null)
                {
                    var date = file.LastWriteTime;

                    var nowDate = System.DateTime.Now;
                    var timeSpan = nowDate.Subtract(date);
                    sizeNum += file.Length;
                    // TimeSpan.Days is truncated to whole days. With dateNum 7, a file aged 7.9
                    // days gives 7 and is kept, while one aged 8 days is deleted. A file at or
                    // above maxSize is deleted at any age.
                    if (timeSpan.Days > dateNum || file.Length >= maxSize)
                    {
                        try
                        {
                            file.Delete();
                            countNum++;
                        }
                        catch (Exception)
                        {
                            RemoveReadonlyAttribute(file);
                            try
                            {
                                file.Delete();
                            }
                            catch (Exception ex)
                            {
                                Logger.Error(file.FullName + ex);
                            }
                            continue;
                        }
                    }
                }
                // Only the top-level call can pass "temp", because recursive calls pass an empty
                // flag. The check runs after each entry once the running byte total exceeds
                // maxSize.
                if ("temp".Equals(flag) && sizeNum > maxSize)
                {
                    try
                    {
                        dir.Delete(true);
                    }
                    catch (Exception)
                    {
                        RemoveReadonlyAttribute(dir);
                        try
                        {
                            dir.Delete(true);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(dir.FullName + ex);
                        }
                    }
                }
            }
            result = new long[] { countNum, sizeNum };
            return result;
        }

        public static void RemoveReadonlyAttribute(FileSystemInfo info)
        {
            DirectoryInfo dir = info as DirectoryInfo;
            FileInfo file = info as FileInfo;
            if (dir != null)
            {
                try
                {
                    if ((dir.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        dir.Attributes = FileAttributes.Normal;
                    foreach (var fi in dir.GetFiles())
                        if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            fi.Attributes = FileAttributes.Normal;
                    // Files are cleared one level at a time, and the recursion reaches nested
                    // folders. Any failure is swallowed so the caller can still try the deletion.
                    foreach (var di in dir.GetDirectories())
                        RemoveReadonlyAttribute(di);
                }
                catch (Exception) { }
            }
            if (file != null)
            {
                try
                {
                    if ((file.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        file.Attributes = FileAttributes.Normal;
                }
                catch (Exception) { }
            }
        }
        /// <summary>
        /// 获取文件或目录大小
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static long FileSize(string filePath)
        {
            long len = 0;

            // A file returns its length in bytes. For a folder, the byte sum of all nested entries
            // is converted to whole megabytes.
            if (!File.Exists(filePath))
            {
                string[] fileList = Directory.GetFileSystemEntries(filePath);
                foreach (string item in fileList)
                {
                    len += FileSizeBytes(item);
                }
            }
            else
            {
                FileInfo info = new FileInfo(filePath);
                return info.Length;
            }
            // Integer division truncates: 3,500,000 bytes / 1,048,576 gives 3.
            return len / (1024 * 1024);

        }

        /// <summary>
        /// Returns raw bytes, recursing through folders, so only FileSize applies the megabyte
        /// conversion.
        /// </summary>
        private static long FileSizeBytes(string filePath)
        {
            if (File.Exists(filePath))
                return new FileInfo(filePath).Length;
            long len = 0;
            foreach (string item in Directory.GetFileSystemEntries(filePath))
                len += FileSizeBytes(item);
            return len;
        }
        /// <summary>
        /// 清理文件
        /// </summary>
        /// <param name="dir">路径</param>
        /// <param name="isDelFull">是否全部删除，否则只删除7天前的文件</param>
        public static void DeleteFolder(string dir, bool isDelFull)
        {
            // A missing folder is silently ignored. Any exception after this point propagates to
            // the caller.
            if (!Directory.Exists(dir)) return;
            foreach (string directory in Directory.GetFileSystemEntries(dir))
            {
                if (File.Exists(directory))
                {
                    //如果 非全部删除 并且文件修改时间在7天内，则继续
                    var f = new FileInfo(directory);
                    if (!isDelFull)
                    {
                        // A file written within the last 7 days is kept unless isDelFull is set.
                        if (f.LastWriteTime > DateTime.Now.AddDays(-7)) continue;
                    }
                    // FileAttributes.ToString() lists flag names separated by commas, for example
                    // "ReadOnly, Archive", so the substring test finds ReadOnly among other flags.
                    if (f.Attributes.ToString().IndexOf("ReadOnly") != -1)
                        f.Attributes = FileAttributes.Normal;
                    File.Delete(directory);
                }
                else
                {
                    DirectoryInfo d = new DirectoryInfo(directory);
                    if (d.GetFileSystemInfos().Length != 0)
                    {
                        // Contents are handled first because Directory.Delete below removes only a
                        // folder with no entries.
                        DeleteFolder(d.FullName, isDelFull);
                    }


                    if (!isDelFull)
                    {
                        // The folder's own LastWriteTime is checked after its contents have been
                        // processed.
                        if (d.LastWriteTime > DateTime.Now.AddDays(-7)) continue;
                    }
                    Directory.Delete(directory);
                }
            }
        }

        public static void DeleteFolder(string dir, int time = 0)
        {
            if (!Directory.Exists(dir)) return;
            foreach (string directory in Directory.GetFileSystemEntries(dir))
            {
                if (File.Exists(directory))
                {
                    //如果 指定了天数 并且文件修改时间在该天数内，则继续
                    var f = new FileInfo(directory);
                    if (time > 0)
                    {
                        // For example, with time = 30 a file is kept while its LastWriteTime lies
                        // within the last 30 days.
                        if (f.LastWriteTime > DateTime.Now.AddDays((-time))) continue;
                    }
                    // Read-only is cleared first so that File.Delete can remove the file.
                    if (f.Attributes.ToString().IndexOf("ReadOnly") != -1)
                        f.Attributes = FileAttributes.Normal;
                    File.Delete(directory);
                }
                else
                {
                    DirectoryInfo d = new DirectoryInfo(directory);
                    // Recursion happens when the folder holds any entries, and
                    // Directory.Delete is non-recursive, so a folder is removed only once it is
                    // empty. Any exception propagates to the caller.
                    if (d.GetFileSystemInfos().Length != 0)
                    {
                        DeleteFolder(d.FullName, time);
                    }

                    if (time > 0)
                    {
                        // The same day window applies to folders, so with time > 0 a recent folder
                        // stays even when its old files were removed.
                        if (d.LastWriteTime > DateTime.Now.AddDays((-time))) continue;
                    }
                    Directory.Delete(directory);
                }
            }
        }
    }
}
