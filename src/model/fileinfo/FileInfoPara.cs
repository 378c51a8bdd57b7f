/*
 * Holds the string names that client code sends to the server to choose a model and a method, plus
 * the extensions and relative paths of blank Office and text templates. FileInfoCheck, for
 * example, passes FileInfoModel and getFileAttr to ServerOperation.doingMethod. The fields are
 * public static and not readonly, so any code can reassign them at run time, and every later
 * request that reads them would then send the new value.
 */
using TorreLor.Client.Common;
using TorreLor.Client.Util;

namespace TorreLor.Client.model.fileinfo
{
    /// <summary>
    /// Apart from its empty constructor, every member is static, so an instance carries no state.
    /// </summary>
    class FileInfoPara
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public FileInfoPara()
        { 
            
        }

        //文件操作服务器

        public static string FileInfoModel = "FileInfoModel";
        /// <summary>
        /// These values are sent as plain text, so each must match the server's method name
        /// exactly, including case.
        /// </summary>
        public static string getDirList = "getDirList";
        public static string createDir = "createDir";
        public static string batchCreateDir = "batchCreateDir";
        public static string createFile = "createFile";
        public static string createOfficeFile = "createOfficeFile";
        public static string createTemplate = "createTemplate";//模板存盘
        public static string reName = "reName";
        public static string copyFile = "copyFile";
        public static string copyDir = "copyDir";
        public static string moveFile = "moveFile";
        public static string deleteFile = "deleteFile";
        public static string downFile = "downFile";
        public static string isFile = "isFile";
        public static string getFileAttr = "getFileAttr";
        public static string existPath = "existPath";
        public static string createLessDir = "createLessDir";
        //服务器上模版地址
        public static string word = "doc";
        public static string ppt = "ppt";
        public static string excel = "xls";
        public static string txt = "txt";
        /// <summary>
        /// These paths begin with a backslash. Path.Combine treats such a second argument as rooted
        /// and drops the base, so plain string concatenation is what keeps a base folder in front.
        /// </summary>
        public static string wordPath = "\\officeTemp\\doc.doc";
        public static string pptPath = "\\officeTemp\\ppt.ppt";
        public static string excelPath = "\\officeTemp\\xls.xls";
        public static string txtPath = "\\officeTemp\\txt.txt";
        public static string searchFile = "searchFile";
        public static string getFileParent = "getFileParent";
        public static string getDirOrDoc = "getDirOrDoc";
        //加锁解锁服务器

        public static string FileLockModel = "FileLockModel";
        public static string addFileLock = "addFileLock";
        public static string removeFileLock = "removeFileLock";
        public static string isLockFile = "isLockFile";
        public static string hasLockFile = "hasLockFile";
        public static string getFileLockInfo = "getFileLockInfo";
        public static string getFileLockInfos = "getFileLockInfos";
        public static string getLockList = "getLockList";
        //扫描协同同步服务器
        public static string doCopy = "doCopy";
        public static string getDownDirInfos = "getDownDirInfos";
        public static string existDirOrDoc = "existDirOrDoc";
        public static string LogModel = "LogModel";
        public static string getOperationLog = "getOperationLog";
        public static string getSelectedfoldSize = "getSelectedfoldSize";
        public static string hasUnlockFile = "hasUnlockFile";
        public static string reName_existPath = "reName_existPath";
        public static string getFilesById = "getFilesById";
        public static string SyncProj = "SyncProj";
        public static string SyncFolder = "SyncFolder";
        public static string getFolderCatalogInfo = "getFolderCatalogInfo";
        /// <summary>
        /// Here the field name is upper case but the value is camel case, so callers must use the
        /// field rather than retype its name.
        /// </summary>
        public static string EDITORLOCK = "editorLock";
        public static string HANDLELOCK = "handleLock";
        //软删除需要更新ES中的状态值delflag
        public static string updateFileDelFlagForES = "updateFileDelFlagForES";
    }
}
