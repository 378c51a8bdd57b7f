/*
 * Uploads local files and folders picked through the main form's dialogs, in one of two ways
 * chosen by upload_type. The "common" path checks every file's size and extension and the
 * company's space. It then asks the server about same-name top-level files and creates the needed
 * remote folders on background tasks. Last, it hands one JObject job per file to the transfer
 * form. The "fileConn" path checks the files on a BackgroundWorker and starts a ShowProcess
 * transfer for each one. When a transfer succeeds, it registers the file through
 * FileConn.addFileConn. Both paths read the upload_ fields shared on the singleton, so callers set
 * them before uploadDoc or uploadDir.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using TorreLor.Client.Common;
using TorreLor.Client.Common.ProcessManager;
using TorreLor.Client.Common.store;
using TorreLor.Client.Forms;
using TorreLor.Client.model;
using TorreLor.Client.model.fileinfo;
using TorreLor.Client.Util;
using TorreLor.Model;
using TorreLor.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorreLor.Client.model.filetrans
{
    /// <summary>
    /// One shared instance serves every upload; the four public upload_ fields are copied into each
    /// request and job built below, so they describe whichever upload was set up last.
    /// </summary>
    internal class TransmissionService
    {
        private static ILogger logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

        public static Dictionary<String, string> dicStrDirs = new Dictionary<String, string>();
        private static TransmissionService _instance = null;
        public string upload_parent_id = "";    //上传父ID
        public string upload_type = "";         //上传类型 fileConn附件上传、common普通上传
        public string upload_pi_id = "";        //上传的企业ID
        public string upload_proj_id = "";      //上传的项目ID
        /// <summary>
        /// Captured once when the instance is constructed, so every dialog and alert below uses the
        /// form reference that existed at that moment.
        /// </summary>
        private FrmMain main = FrmMain.GetInstance();
        /// <summary>
        /// Treats x as equal to y when x occurs inside y at a position after index 0. For example,
        /// x "/a" and y "/r/a/b" give IndexOf 2, so they are equal. x "/a" and y "/a/b" give
        /// IndexOf 0, so they are not equal. The relation is therefore not symmetric.
        /// </summary>
        public class StringIndexOfComparer : IEqualityComparer<string>
        {
            public static StringIndexOfComparer IndexOf = new StringIndexOfComparer();

            public bool Equals(string x, string y)
            {
                if (y.IndexOf(x) > 0)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Enumerable.Contains, the caller below, compares element by element through Equals,
            /// so this hash is not consulted there.
            /// </summary>
            public int GetHashCode(string obj)
            {
                return obj.GetHashCode();
            }
        }
        /// <summary>
        /// Set to true at the start of each upload_DoWork. Validation failures and failed transfer
        /// callbacks clear it. upload_RunWorkerCompleted reads it to decide whether to notify the
        /// page, so it is shared by all files of a batch.
        /// </summary>
        private bool canUpload = true;


        public TransmissionService()
        {
        }

        /// <summary>
        /// Lazily creates the singleton on first call; the null check and assignment have no lock
        /// around them.
        /// </summary>
        public static TransmissionService GetInstance()
        {
            if (_instance == null)
                _instance = new TransmissionService();
            return _instance;
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        public void uploadDoc()
        {
            // Only an OK result goes on; closing or cancelling the dialog leaves everything
            // untouched.
            DialogResult result = main.file_upload.ShowDialog();
            if (result == DialogResult.OK)
            {
                //点了确定
                string[] select_files = main.file_upload.FileNames;
                try
                {
                    if (select_files == null || select_files.Length == 0)
                    {
                        UC.ExAlert.GetInstance().ShowAlert("请选择文件!", FrmMain.GetInstance());
                        return;
                    }
                    // Any upload_type other than "fileConn" or "common" falls through both
                    // branches and nothing is uploaded.
                    if ("fileConn".Equals(upload_type))
                    {
                        uploadConnFile(select_files);
                    }
                    else if ("common" == upload_type)
                    {
                        uploadCommonFile(select_files);
                    }
                }
                catch (Exception e) {
                    // Errors are only logged here; uploadConnFile just starts a worker, so
                    // failures inside that worker never reach this catch.
                    logger.Error("上传文件/文件夹异常：", e);
                }
                

            }
        }

        /// <summary>
        /// 上传文件夹
        /// </summary>
        public void uploadDir()
        {
            // The chosen folder is wrapped in a one-element array and always goes down the common
            // path, whatever upload_type holds.
            DialogResult result = main.upLoadFolder.ShowDialog();
            if (result == DialogResult.OK)
            {
                //点了确定
                string[] select_files = new string[1];
                string file_floder = main.upLoadFolder.SelectedPath;
                select_files[0] = file_floder;
                uploadCommonFile(select_files);
            }

        }

        /// <summary>
        /// 检查文件是否为100G过大文件
        /// </summary>
        /// <param name="fileSize"></param>
        /// <param name="maxSize"></param>
        /// <returns>true——过大;false——正常</returns>
        public bool IsMaxFileSize(long fileSize, int maxSize = 100)
        {
            // fileSize is in bytes; integer division by 1024 gives whole kilobytes, compared
            // against maxSize*1024*1024 kilobytes, 104857600 KB for the default 100. A file of
            // 107374182400 bytes gives exactly 104857600 and passes; one more full kilobyte makes
            // it too large.
            return fileSize / 1024L > maxSize * 1024 * 1024;
        }
        //上传普通文件
        /// <summary>
        /// 上传普通文件
        /// </summary>
        /// <param name="select_files"></param>
        public void uploadCommonFile(string[] select_files)
        {
         // Holds the path currently being processed so the PathTooLongException handler can report
         // which one failed.
         string logStr = "";
            try
            {
                model.fileinfo.FileInfo fileInfo = new model.fileinfo.FileInfo();
                Alphaleonis.Win32.Filesystem.FileInfo finfo = null;
                //验证局部文件的大小
                int sizeCode = getAllSelectFileSizeCode(select_files, fileInfo);
                //如果总审计出现故障
                if (sizeCode == -1)
                {
                    UC.ExAlert.GetInstance().ShowAlert("网络异常，请重试!", main);
                    return;
                }
                else if (sizeCode == 1)
                {
                    //如果空间不足
                    FrmScale scale = new FrmScale(UsedStatus.Space, upload_pi_id);
                    scale.ShowDialog();
                    return;
                }
                else if (sizeCode == 2)
                {
                    //如果当前上传文件大小，超过了上传限制
                    FrmScale scale = new FrmScale(UsedStatus.Limit, upload_pi_id);
                    scale.ShowDialog();
                    return;
                }
                else if (sizeCode == 101)
                {
                    //如果当前上传文件大小，超过了100G
                    UC.ExAlert.GetInstance().ShowAlert("暂不支持上传超过100G的文件!", main);
                    return;
                }
                else if (sizeCode == 102)
                {
                    //如果当前上传文件大小，无后缀
                    UC.ExAlert.GetInstance().ShowAlert("暂不支持上传没有后缀的文件!", main);
                    return;
                }

                else if (sizeCode == 103)
                {
                    //如果当前上传文件大小，后缀长度大于9
                    UC.ExAlert.GetInstance().ShowAlert("您上传的文件后缀过长，请修改后重新上传!", main);
                    return;
                }


                //上传文件 file
                List<JObject> fileSends = new List<JObject>();
                //存放所有文件 用于验证重名
                Dictionary<string, string> dict = new Dictionary<string, string>();
                //上传的单个文件信息
                JObject tempUploadFileInfo = new JObject();
                //选择之后的文件名
                string fileName = "";
                //选择之后的文件地址
                string tempFileLocalPath = "";
                //所有剩余的目录
                List<string> listShengyuDir = new List<string>();
                //所有剩余的文件
                List<string> listShengyuDoc = new List<string>();
                //所有的文件夹顶级目录
                List<string> listShengyuBaseDir = new List<string>();

                for (int i = 0; i < select_files.Length; i++)
                {
                    tempFileLocalPath = select_files[i];
                    logStr = tempFileLocalPath;
                    // Applied to both files and folders: for a selected folder this is the
                    // folder's own name, used as the root of its remote paths.
                    fileName = Alphaleonis.Win32.Filesystem.Path.GetFileName(tempFileLocalPath);

                    //文件名 开始的  "~"  和 "~$"  的文件  下载时会有异常 跳过
                    if (fileName.StartsWith("~") || fileName.StartsWith("~$"))
                    {
                        continue;
                    }
                    //将文件添加到dict中 用于自动添加修改文件名
                    if (Alphaleonis.Win32.Filesystem.File.Exists(tempFileLocalPath))
                    {
                        // Dictionary.Add throws ArgumentException if two selected files share a
                        // name; the outer catch then logs it and nothing is uploaded.
                        dict.Add(fileName, tempFileLocalPath);
                    }

                    //选择文件夹情况下处理
                    if (Alphaleonis.Win32.Filesystem.Directory.Exists(tempFileLocalPath))
                    {
                        //添加最顶级目录
                        listShengyuBaseDir.Add(fileName);
                        // AllDirectories returns both files and subfolders at every depth, so each
                        // nested item is visited once.
                        string[] wholeDirFiles = Alphaleonis.Win32.Filesystem.Directory.GetFileSystemEntries(tempFileLocalPath, "*.*", SearchOption.AllDirectories);
                        // An empty folder adds no entries, but its name is already in
                        // listShengyuBaseDir, so createLessDir still creates it remotely.
                        if (wholeDirFiles == null || wholeDirFiles.Length == 0)
                        {
                            continue;
                        }
                        else
                        {
                            string tempParentPath = "";
                            foreach (string tempOneFromDir in wholeDirFiles)
                            {
                                string nameOfOneFromDir = Alphaleonis.Win32.Filesystem.Path.GetFileName(tempOneFromDir);
                                if (nameOfOneFromDir.StartsWith("~") || nameOfOneFromDir.StartsWith("~$"))
                                {
                                    continue;
                                }
                                finfo = new Alphaleonis.Win32.Filesystem.FileInfo(tempOneFromDir);
                                if (fileInfo.isDirPath(tempOneFromDir))
                                {
                                    // The remote path is "/" plus the selected folder's name plus
                                    // the part of the local path below it. Selecting C:\data\proj
                                    // with entry C:\data\proj\src\lib hands "/proj\src\lib" to
                                    // Doc.parsePath.
                                    tempParentPath = TorreLor.Client.Util.Doc.parsePath("/" + fileName + tempOneFromDir.Replace(tempFileLocalPath, ""));

                                    //防止拷贝多余文件夹  tempParentPath
                                    listShengyuDir.Add(tempParentPath);
                                }
                                // Checked independently of the folder test above, not as an else
                                // branch. For a file the parent folder is used, so
                                // C:\data\proj\src\a.txt yields "/proj\src" before parsePath.
                                if (fileInfo.isDocPath(tempOneFromDir))
                                {

                                    Alphaleonis.Win32.Filesystem.FileInfo fsfi = new Alphaleonis.Win32.Filesystem.FileInfo(tempOneFromDir);
                                    String parentP = fsfi.DirectoryName;

                                    tempParentPath = TorreLor.Client.Util.Doc.parsePath("/" + fileName + parentP.Replace(tempFileLocalPath, ""));

                                    //防止拷贝多余文件夹  tempParentPath
                                    listShengyuDoc.Add(tempParentPath);

                                    // Nested files carry their remote parent path and an empty
                                    // infos value, unlike top-level files, whose infos may hold an
                                    // existing record from GetAllFiles.
                                    tempUploadFileInfo = new JObject();
                                    tempUploadFileInfo.Add("upload_localpath", tempOneFromDir);
                                    tempUploadFileInfo.Add("upload_pi_id", upload_pi_id);
                                    tempUploadFileInfo.Add("upload_proj_id", upload_proj_id);
                                    tempUploadFileInfo.Add("upload_parent_id", upload_parent_id);
                                    tempUploadFileInfo.Add("upload_parentpath", tempParentPath);
                                    tempUploadFileInfo.Add("infos", "");
                                    fileSends.Add(tempUploadFileInfo);
                                }
                            }
                        }
                    }
                }


                //检查重名及添加修改重名
                if (dict.Count > 0)
                {
                    // GetAllFiles may show a prompt for each name that already exists and returns
                    // jobs only for the files kept.
                    fileSends.AddRange(GetAllFiles(dict));
                }
                //开始自动创建文件夹
                createLessDir(upload_pi_id, upload_proj_id, upload_parent_id, listShengyuDir, listShengyuDoc, listShengyuBaseDir);
                // The transfer form opens only when at least one job exists; a selection of empty
                // folders still creates those folders.
                if (fileSends.Count > 0)
                {
                    // glo_user_id is set before appendUploadFiles so the jobs are added with the
                    // current user already known to the form.
                    FrmNewTransForm uploadStatusForm = FrmNewTransForm.GetInstance_Trans();
                    uploadStatusForm.glo_user_id = main.main_userId;
                    uploadStatusForm.Show();
                    uploadStatusForm.BringToFront();
                    uploadStatusForm.appendUploadFiles(fileSends);
                }

            }
            catch (PathTooLongException)
            {
                //如果云超过长度  
                UC.ExAlert.GetInstance().ShowAlert("您上传的文件路径过长，请修改后重新上传!", main);
                Store store = new Store();
                string errorCuon = logStr + "您上传的文件路径过长，请修改后重新上传!";
                store.uploadErrorInfo(errorCuon);

                return;
            }
            catch (Exception e)
            {
                //打印
                logger.Error("[main]_uploadCommonFile", e);
            }

        }

        /// <summary>
        /// 统计文件夹里面的总大小
        /// </summary>
        /// <param name="select_files"></param>
        /// <returns></returns>
        private int getAllSelectFileSizeCode(string[] select_files, model.fileinfo.FileInfo fileinfo)
        {
            //文件总大小
            long file_size = 0;
            string path = "";
            for (int i = 0; i <= select_files.Length - 1; i++)
            {
                path = select_files[i];
                bool isDir = fileinfo.isDirPath(path);
                if (isDir)
                {
                    //查所有文件
                    string[] wholeDirFiles = Alphaleonis.Win32.Filesystem.Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);
                    // An exception while reading one folder's files is logged. That folder's
                    // remaining files go unchecked, and the bytes counted so far stay in the
                    // total.
                    try
                    {
                        for (int j = 0; j < wholeDirFiles.Length; j++)
                        {

                            Alphaleonis.Win32.Filesystem.FileInfo finfo = new Alphaleonis.Win32.Filesystem.FileInfo(wholeDirFiles[j]);
                            // A path that no longer exists counts as zero bytes instead of
                            // failing.
                            long tempFileSize = finfo.Exists ? finfo.Length : 0;
                            string tempFileSuffix = finfo.Extension;
                            if (IsMaxFileSize(tempFileSize))
                            {
                                return 101;
                            }

                            // Extension includes the leading dot, so a file with no dot at all
                            // gives an empty string and code 102.
                            if (tempFileSuffix == null || tempFileSuffix.Length == 0)
                            {
                                return 102;
                            }

                            //后缀长度大于9
                            if (tempFileSuffix.Length > 9)
                            {
                                return 103;
                            }

                            file_size = file_size + (finfo.Exists ? finfo.Length : 0);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error("[Tools]_getAllDirSize_查询本地文件夹大小异常:" + e);
                    }
                }
                else
                {
                    // A selected single file gets the same three checks as files found inside
                    // folders.
                    Alphaleonis.Win32.Filesystem.FileInfo finfo = new Alphaleonis.Win32.Filesystem.FileInfo(path);
                    long tempFileSize = finfo.Exists ? finfo.Length : 0;
                    string tempFileSuffix = finfo.Extension;
                    if (IsMaxFileSize(tempFileSize))
                    {
                        return 101;
                    }

                    if (tempFileSuffix == null || tempFileSuffix.Length == 0)
                    {
                        return 102;
                    }

                    //后缀长度大于9
                    if (tempFileSuffix.Length > 9)
                    {
                        return 103;
                    }

                    file_size = file_size + (finfo.Exists ? finfo.Length : 0);
                }
            }
            //查询当前服务器是否可以上传
            return (fileinfo.CheckPIDiskSpace(upload_pi_id, file_size));
        }


        #region 创建文件夹
        /// <summary>
        /// 多线程创建从本地传至云空间的文件夹
        /// </summary>
        /// <param name="upload_pi_id"></param>
        /// <param name="upload_proj_id"></param>
        /// <param name="upload_parent_id"></param>
        /// <param name="listShengyuDir"></param>
        /// <param name="listShengyuDoc"></param>
        private void createLessDir(string upload_pi_id, string upload_proj_id, string upload_parent_id, List<string> listShengyuDir, List<string> listShengyuDoc, List<string> listShengyuBaseDir)
        {
            // The whole job runs as a fire-and-forget task, so the caller never waits for folder
            // creation or learns of its errors.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {

                try
                {
                    //解决空文件夹消失的问题
                    if (listShengyuBaseDir != null && listShengyuBaseDir.Count > 0)
                    {
                        // Each base folder is requested through its own task in createBaseDirName,
                        // so these requests run concurrently and nothing awaits them.
                        listShengyuBaseDir.ForEach((String tempFoldName) => {

                            createBaseDirName(upload_pi_id, upload_proj_id, upload_parent_id, tempFoldName);
                        });
                        //清空上次文件
                        listShengyuBaseDir.Clear();
                    }




                    //第一步等待500ms是为了创建出最顶端的目录
                    System.Threading.Thread.Sleep(500);
                    //将文件夹集合 转换为字符串
                    string lessDirPath = makeLessPathToString(listShengyuDir);
                    //如果不存在需要创建的文件夹 那么不进行创建操作
                    if (lessDirPath == null || lessDirPath.Length <= 0)
                    {
                        return;
                    }
                    // Name/value pairs for the server call; lesspath carries the encoded folder
                    // tree from makeLessPathToString.
                    string[,] parm = {
                        {"pi_id",upload_pi_id},
                        {"proj_id",upload_proj_id},
                        {"parent_id",upload_parent_id},
                        {"create_user",TorreLor.Client.Common.Global.LoginUserId},
                        {"lesspath",lessDirPath}
                        };
                    string retParam = TorreLor.Client.Common.ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.createLessDir, parm);
                    string status = ToolUtils.getJson(retParam, ConstOperation.KeyOfStatus);
                    if (ServerResultStatus.S301.Equals(status))
                    {
                    }
                }
                catch (Exception e)
                {
                    // Failures are written to the console and the log only; uploads already handed
                    // to the transfer form continue.
                    Console.WriteLine("createLessDir"+e.Message);
                    logger.Error("createLessDir", e);
                }
            });

        }

        /// <summary>
        /// 创建文件夹名
        /// </summary>
        /// <param name="piId"></param>
        /// <param name="parentId"></param>
        /// <param name="dirname"></param>
        private void createBaseDirName(String piId, String projId, String parentId, String dirname)
        {
            // Sends one folder-creation request for a single name under parentId, with is_upload
            // and skipexist passed as the string "true". The reply is not read.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {

                try
                {

                    string[,] parm = {
                        {"pi_id",piId},
                        {"proj_id",projId},
                        {"parent_id",parentId},
                        {"name" ,dirname},
                        {"create_user",TorreLor.Client.Common.Global.LoginUserId},
                        {"is_upload","true"},
                        {"skipexist","true"}
                        };
                    TorreLor.Client.Common.ServerOperation.doingMethod(FileInfoPara.FileInfoModel, FileInfoPara.createDir, parm);



                }
                catch (Exception e)
                {
                    // Errors inside the task are only logged; createLessDir goes on to the next
                    // name regardless.
                    Console.WriteLine("createBaseDirName"+e.Message);
                    logger.Error("createBaseDirName", e);
                }
            });
        }
        #endregion


        #region 去除多余数据 并拼接目录记录
        /// <summary>
        /// 剔除文件目录中已包含的文件夹
        /// </summary>
        /// <param name="listShengyuDir"></param>
        /// <param name="listShengyuDoc"></param>
        private void removeLessDirMoreData(List<string> listShengyuDir, List<string> listShengyuDoc)
        {
            // A null or empty folder list is left as is.
            if (listShengyuDir == null || listShengyuDir.Count <= 0)
            {
                return;
            }
            // A folder path is dropped when the comparer reports some document parent path as
            // equal to it, using the substring rule of StringIndexOfComparer.
            listShengyuDir.RemoveAll(ls => listShengyuDoc.Contains(ls, StringIndexOfComparer.IndexOf));
        }


        /// <summary>
        /// 将文件夹集合转换为字符串
        /// </summary>
        /// <param name="listShengyuDir"></param>
        /// <returns></returns>
        private string makeLessPathToString(List<string> listShengyuDir)
        {

            // Groups paths by parent: the part before the last "/" becomes the key and the last
            // segment the value. Each path needs a "/", because LastIndexOf returning -1 would
            // make Substring throw.
            if (listShengyuDir == null || listShengyuDir.Count <= 0)
            {
                return "";
            }
            Dictionary<string, string> dict = new Dictionary<string, string>();

            StringBuilder sbstr = new StringBuilder();
            listShengyuDir.ForEach((String tempPath) =>
            {
                // A path already present as a parent key is not added again. For ["/p/a/c",
                // "/p/a"], the first creates key "/p/a", so "/p/a" itself is then skipped.
                if (!dict.ContainsKey(tempPath))
                {
                    string keyPath = tempPath.Substring(0, tempPath.LastIndexOf("/"));
                    string valuePath = tempPath.Substring(tempPath.LastIndexOf("/") + 1);

                    if (dict.ContainsKey(keyPath))
                    {

                        string newValue = dict[keyPath];
                        // Children of one parent are joined with "@#@", so "/p/a" then "/p/b"
                        // leave {"/p": "a@#@b"}.
                        dict[keyPath] = newValue + "@#@" + valuePath;

                    }
                    else
                    {
                        dict.Add(keyPath, valuePath);
                    }
                }
            });
            listShengyuDir.Clear();
            List<string> listKeys = dict.Keys.ToList();
            // Each group is written as parent "#@#" children followed by "#@@#", in the
            // dictionary's enumeration order. For example, {"/p": "a@#@b", "/p/a": "c"} becomes
            // "/p#@#a@#@b#@@#/p/a#@#c#@@#".
            listKeys.ForEach((String keyPathOne) =>
            {
                sbstr.Append(keyPathOne + "#@#" + dict[keyPathOne]);
                sbstr.Append("#@@#");
            });
            return sbstr.ToString();

        }
        #endregion


        /// <summary>
        /// 整合同文件夹下的文件名，检查重名
        /// 返回所有要上传文件的JObject集合
        /// </summary>
        /// <param name="dict"></param>
        /// <returns></returns>
        private List<JObject> GetAllFiles(Dictionary<string, string> dict)
        {
            List<JObject> fileSend = new List<JObject>();
            try
            {
                string fileName = string.Empty;
                foreach (string name in dict.Keys)
                {
                    // Builds a comma list of all names, then removes the trailing comma. {"a.txt",
                    // "b.doc"} becomes "a.txt,b.doc".
                    fileName += name + ",";
                }

                int k = fileName.LastIndexOf(',');
                if (k > 0)
                    fileName = fileName.Substring(0, k);

                //查看是否重名
                string lockInfo = string.Empty;
                model.fileinfo.FileInfo fileInfo = new model.fileinfo.FileInfo();
                // ret is expected as a JSON list of existing records with matching names, and
                // lockInfo as a JSON list of locks, filled through the ref parameter.
                string ret = fileInfo.CheckFilesNameRepeat(upload_pi_id, upload_proj_id, upload_parent_id, fileName, ref lockInfo);
                // On S301 an empty list is returned, so none of the top-level files is uploaded.
                if (ret.Equals(ServerResultStatus.S301))
                {
                    return fileSend;
                }
                List<File_info> fileInfoList = JsonConvert.DeserializeObject<List<File_info>>(ret);
                List<File_lock> lockList = JsonConvert.DeserializeObject<List<File_lock>>(lockInfo);
                int hisLockCount = 0;
                if (lockList != null && lockList.Count > 0)
                {
                    // Counts only locks held by users other than the current one.
                    hisLockCount = lockList.Count(m => !(m.User_id).Equals(ConstOperation.User_Id));
                }
                // One prompt serves the whole batch. Once its Always flag is set, the dialog is
                // not shown again and the answer kept in PreResult applies to every later
                // conflicting file.
                FrmUpLoadTip uploadTip = new FrmUpLoadTip();
                if (fileInfoList != null)
                {
                  
                    uploadTip.SetTipCount(fileInfoList.Count, hisLockCount);
                }
                uploadTip.HasLockFile = hisLockCount > 0;
                JObject jo = new JObject();
                foreach (KeyValuePair<string, string> kv in dict)
                {
                    jo = new JObject();
                    jo.Add("upload_localpath", kv.Value);
                    jo.Add("upload_pi_id", upload_pi_id);
                    jo.Add("upload_proj_id", upload_proj_id);
                    jo.Add("upload_parent_id", upload_parent_id);
                    jo.Add("upload_parentpath", "");

                    string infos = string.Empty;
                    if (fileInfoList != null && fileInfoList.Count > 0)
                    {
                        // Matching is exact and case-sensitive on the name; files with no existing
                        // record get a job with empty infos.
                        File_info fileInfoItem = fileInfoList.Find(f => { return f.name.Equals(kv.Key); });
                        if (fileInfoItem != null)
                        {
                            if (!uploadTip.Always)
                            {
                                bool isHasLock = true;
                                if (lockList != null && lockList.Count > 0)
                                {
                                    // isHasLock ends up true when no lock on this file_id belongs
                                    // to another user, including when lockList is empty.
                                    isHasLock = !lockList.Exists(m => ((m.File_id == fileInfoItem.file_id) && !m.User_id.Equals(ConstOperation.User_Id)));
                                }
                                uploadTip.SetNewFile(kv.Key, fileInfoItem.newName, isHasLock);
                                DialogResult result = uploadTip.ShowDialog(FrmMain.GetInstance());
                                uploadTip.PreResult = result;
                            }

                            // Cancel skips this file only. No re-checks the lock and, if the file
                            // is free, attaches the existing record as infos. Any other result
                            // keeps infos empty.
                            if (uploadTip.PreResult == DialogResult.Cancel)
                            {
                                continue;
                            }
                            else if (uploadTip.PreResult == DialogResult.No)
                            {
                                if (HasLocked(fileInfoItem.pi_id, fileInfoItem.file_id))
                                {
                                    continue;
                                }
                                infos = JsonConvert.SerializeObject(fileInfoItem);
                            }

                        }
                    }
                    jo.Add("infos", infos);
                    fileSend.Add(jo);
                }
            }
            catch (Exception ex)
            {
                // On an exception the jobs built so far are still returned and queued by the
                // caller.
                logger.Error("TransmissionService.GetAllFiles " + ex.Message);
            }
            return fileSend;
        }

        /// <summary>
        /// Returns true only when the server's code is "true" and the lock's user_id differs from
        /// the current user. In that case the user sees a confirm dialog, and true is returned
        /// whatever they answer.
        /// </summary>
        private bool HasLocked(string pi_id, string file_id)
        {
            FileLock fl = new FileLock();
            string lockistr = fl.isFileLock(pi_id, file_id);
            string isLock = ToolUtils.getJson(lockistr, ConstOperation.KeyOfCode);
            string lockjson = ToolUtils.getJson(lockistr, ConstOperation.KeyOfDatas);
            string lockuser = ToolUtils.getJson(lockjson, "user_id");
            if (isLock.Equals("true") && !lockuser.Equals(ConstOperation.User_Id))
            {
                bool isRetry = FrmAlert.ShowConfirm2("您要上传新版本的文件正处于锁定状态，请解锁后再进行上传");
                return true;
            }
            return false;
        }

        //上传云链
        /// <summary>
        /// 上传云链文件
        /// </summary>
        /// <param name="files"></param>
        public void uploadConnFile(string[] files)
        {
            try
            {
                // DoWork runs on a thread-pool thread. ProgressChanged and RunWorkerCompleted are
                // raised through the synchronization context of the thread that calls
                // RunWorkerAsync.
                BackgroundWorker bgWorker = new BackgroundWorker();
                bgWorker.WorkerReportsProgress = true;
                bgWorker.WorkerSupportsCancellation = true;
                bgWorker.DoWork += upload_DoWork;
                bgWorker.ProgressChanged += upload_ProgressChanged;
                bgWorker.RunWorkerCompleted += upload_RunWorkerCompleted;
                bgWorker.RunWorkerAsync(files);//开始执行异步操作
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        void upload_DoWork(object sender, DoWorkEventArgs e)
        {
            canUpload = true;
            bool isMaxFile = false;
            bool isMaxSix = false;
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            string[] files = (string[])e.Argument;
            // An empty array still completes with canUpload true, so the refresh event is sent to
            // the page.
            if (files == null || files.Length == 0)
            {
                bgWorker.ReportProgress(100, "");
                return;
            }
            foreach (var file in files)
            {
                Alphaleonis.Win32.Filesystem.FileInfo finfo = new Alphaleonis.Win32.Filesystem.FileInfo(file);
                long tempFileSize = finfo.Length;
                string name = Path.GetFileName(file);

                // The checks stop at the first failing file, and then none of the files is
                // uploaded.
                if (IsMaxFileSize(finfo.Length))
                {
                    isMaxFile = true;
                    canUpload = false;
                    break;
                }

                // This test looks for any dot in the name, unlike the Extension test in the common
                // path. A name such as "archive." passes here but would have an empty Extension.
                if (name.IndexOf(".") == -1)
                {
                    canUpload = false;
                    break;
                }

                if (finfo.Extension.Length > 9)
                {
                    canUpload = false;
                    isMaxSix = true;
                    break;
                }
            }
            // The flags decide which single alert is shown; a missing extension is the case left
            // when neither flag is set.
            if (canUpload)
            {
                // Runs on the worker thread and starts one transfer per file before progress is
                // reported as complete.
                UploadConnFileThread(files);
                bgWorker.ReportProgress(100, "");
            }
            else
            {
                if (isMaxFile)
                {
                    UC.ExAlert.GetInstance().ShowAlert("暂不支持上传超过100G的文件!", main);
                }
                else if (isMaxSix)
                {
                    UC.ExAlert.GetInstance().ShowAlert("您上传的文件后缀过长，请修改后重新上传!", main);
                }
                else
                {
                    UC.ExAlert.GetInstance().ShowAlert("暂不支持上传没有后缀的文件!", main);
                }
            }
        }

        void upload_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The message is only converted to text; nothing is displayed.
            string outMessage = e.UserState.ToString();
        }

        void upload_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (canUpload)
            {
                // Tells the page that attachment uploads under upload_parent_id are done, but only
                // while canUpload is still true.
                main.cw.addCSharpToJsEventHandler("cstojs_RefreshConnUploadDone", upload_parent_id);
            }
        }

        /// <summary>
        /// Each file must exist, be writable, have full-control permission and not be in use. A
        /// failure alerts and skips only that file; the others still go on.
        /// </summary>
        public void UploadConnFileThread(object ParObject)
        {
            try
            {
                string[] files = (string[])ParObject;

                foreach (string filePath in files)
                {
                    string name = Path.GetFileName(filePath);
                    if (!Alphaleonis.Win32.Filesystem.File.Exists(filePath))
                    {
                        UC.ExAlert.GetInstance().ShowAlert(StaticOperation.GetShortFileName(name) + "文件不存在!", FrmMain.GetInstance());
                        continue;
                    }

                    if (Util.Doc.IsFileReadonly(filePath))
                    {
                        UC.ExAlert.GetInstance().ShowAlert(StaticOperation.GetShortFileName(name) + "该文件为只读文件，请修改文件属性后再上传!", FrmMain.GetInstance());
                        continue;
                    }

                    if (Util.Doc.IsFileNoPermission(filePath))
                    {
                        UC.ExAlert.GetInstance().ShowAlert(StaticOperation.GetShortFileName(name) + "该文件不具有完全控制权限，请以管理员身份打开云协作进行上传操作!", FrmMain.GetInstance());
                        continue;
                    }

                    if (Util.Doc.IsFileInUse(filePath))
                    {
                        UC.ExAlert.GetInstance().ShowAlert(StaticOperation.GetShortFileName(name) + "文件被占用,请关闭后重试!", FrmMain.GetInstance());
                        continue;
                    }

                    Alphaleonis.Win32.Filesystem.FileInfo finfo = new Alphaleonis.Win32.Filesystem.FileInfo(filePath);
                    long size = finfo.Length;
                    string pi_id = upload_pi_id;//主容器审计的ID
                    string proj_id = upload_proj_id;
                    // file_id here holds upload_parent_id, so progress events and the FileConn
                    // record use the parent's id, not a new file's.
                    ShowProcessModel model = new ShowProcessModel()
                    {
                        pi_id = pi_id,
                        proj_id = proj_id,
                        filePath = filePath,
                        file_id = upload_parent_id,
                        OperateType = OperateType.UpLoadConnFile,

                    };
                    ShowProcess sp = new ShowProcess(model);
                    try
                    {
                        // Every progress report is forwarded to the page with the parent id, the
                        // "uploadConnFile" label, the message and the progress; a completed report
                        // also sends cstojs_processcomplete.
                        sp.onReportInfo += new ReportInfo((ShowProcessResult r) =>
                        {
                            
                            FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_showprocess", model.file_id, "uploadConnFile", r.Message,r.Progress.ToString());
                            if (r.IsCompleted)
                            {
                                FrmMain.GetInstance().cw.addCSharpToJsEventHandler("cstojs_processcomplete", model.file_id);
                            }
                        });

                        // Registered before Start. On a "success" result the returned path and rev
                        // are stored through FileConn; any other result clears canUpload and
                        // alerts.
                        sp.onUpLoadComplete += new UpLoadComplete(() =>
                        {
                            string retJson = sp.Result.Return;
                            string ret = ToolUtils.getJson(retJson, "result");
                            if (ret == "success")
                            {
                                string path = ToolUtils.getJson(retJson, "path");
                                string rev = ToolUtils.getJson(retJson, "rev");
                                TorreLor.Client.model.fileconn.FileConn fc = new TorreLor.Client.model.fileconn.FileConn();
                                fc.pi_id = model.pi_id;
                                fc.proj_id = model.proj_id;
                                fc.file_id = model.file_id;
                                fc.user_id = main.main_userId;
                                fc.name = name;
                                fc.path = path;
                                fc.size = size + "";
                                fc.version = rev;
                                // S301 from addFileConn is retried every 2 seconds, 5 times at most;
                                // cancelling the upload, another status or a sixth S301 ends the loop.
                                int retryCountMax = 5;
                                do
                                {
                                    // Checked before each attempt, so a transfer cancelled during
                                    // the waits is never registered.
                                    if (sp.IsCancel)
                                    {
                                        return;
                                    }
                                  
                                  
                                    string result = fc.addFileConn();
                                    string status = ToolUtils.getJson(result, ConstOperation.KeyOfStatus);
                                    if (ServerResultStatus.S301.Equals(status) && retryCountMax-- > 0)
                                    {
                                        System.Threading.Thread.Sleep(2000);
                                        // Lets pending window messages run during the two-second
                                        // waits between attempts.
                                        Application.DoEvents();
                                        continue;
                                    }
                                    else
                                    {
                                        // Reached with a status other than S301 or once the
                                        // retries are used up; anything but S200 counts as a
                                        // failure.
                                        if (status != ServerResultStatus.S200)
                                        {
                                            canUpload = false;
                                            UC.ExAlert.GetInstance().ShowAlert("上传失败，请稍后重试!", FrmMain.GetInstance());
                                        }
                                        break;
                                    }
                                } while (true);
                            }
                            else
                            {
                                canUpload = false;
                                UC.ExAlert.GetInstance().ShowAlert("上传失败，请稍后重试!", FrmMain.GetInstance());
                            }
                        });
                        // Returns from the whole method, so no later file in the array is started
                        // once the manager reports it is full.
                        if (ShowProcessManager.GetInstance().IsFullAlert())
                            return;
                        sp.Start();
                    }
                    catch (Exception e)
                    {
                        logger.Error("[previewFiles]_previewFiles ：" + e);
                    }

                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }


        /// <summary>
        /// 重名验证
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="proj_id"></param>
        /// <param name="parent_id"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private bool ExistName(string pi_id, string proj_id, string parent_id, string name, string type)
        {
            model.fileinfo.FileFuncInfo fileinfo = new model.fileinfo.FileFuncInfo();
            fileinfo.pi_id = pi_id;
            fileinfo.proj_id = proj_id;
            fileinfo.parent_id = parent_id;
            string result = fileinfo.existPath(name,type);
            string code = ToolUtils.getJson(result, ConstOperation.KeyOfCode);
            if (code.Equals("true"))
            {
                return true;
            }
            else
            {
                return false;
            }

        }
    }
}
