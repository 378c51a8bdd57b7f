/*
 * Moves files between the local disk and OSS for projects, custom and system templates, message
 * images and user images, using resumable multipart upload and ranged, multi-threaded download.
 * UploadFile and DownLoadFile choose an object key from the request type and pass it to
 * ossUploadFile or ossDownloadChunkedFile. The download side runs ossDownlaodFile, whose pool
 * threads each fetch one byte range through getObject, and then joins the chunk files with
 * hebingFiles. Progress totals and cancel flags are instance fields shared by the calling thread
 * and the worker threads, and each change is pushed through onReportProgress. Failures come back
 * as JSON and are also stored as small text objects under trans_error_log in the bucket, while
 * upload resume state lives in the local File_upload table, keyed by a hash of the file's content
 * and path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Threading;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Reflection;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Util;
using TorreLor.Utils;
using TorreLor.Client.model.projectitem;




using Aliyun.OSS;
using TorreLor.Dapper;
using Alphaleonis.Win32.Filesystem;
using System.Linq;
using TorreLor.Model;

namespace TorreLor.Client.Common.store
{
    public class Store
    {

        /// <summary>
        /// The logger is named after the declaring type, which is found through reflection when the
        /// type is initialized.
        /// </summary>
        private static readonly ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// Builds a path with both a leading and a trailing slash. For pi_id 'p' and proj_id 'q' it
        /// gives '/rdcustom/p/q/rd_custemplate/', and callers strip the first character before
        /// using it as an OSS key.
        /// </summary>
        public static string getCusTemplatePath(string pi_id, string proj_id)
        {
            return storepath + "/" + pi_id + "/" + proj_id + "/" + CusTemplate + "/";
        }

        /// <summary>
        /// Same shape as the custom template path, ending in the message image folder: 'p' and 'q'
        /// give '/rdcustom/p/q/rd_msgimg/'.
        /// </summary>
        public static string getProjMsgImgPath(string pi_id, string proj_id)
        {
            return storepath + "/" + pi_id + "/" + proj_id + "/" + MsgImg + "/";
        }

        /// <summary>
        /// The project root under storepath. getObjectKey and the upload-type branch of UploadFile
        /// append a GUID folder and a GUID file name to it.
        /// </summary>
        public static string getProjectPath(string pi_id, string proj_id)
        {
            return storepath + "/" + pi_id + "/" + proj_id + "/";
        }

        /// <summary>
        /// Does not include storepath or any project id, so every caller gets the same
        /// '/rd_systemplate/'.
        /// </summary>
        public static string getSysTemplatePath()
        {
            return "/" + SysTemplate + "/";
        }

        /// <summary>
        /// These folder names and storepath are public, writable statics. Changing one changes
        /// every key that the path helpers above build, for all instances at once.
        /// </summary>
        public static string CusTemplate = "rd_custemplate";
        public static string MsgImg = "rd_msgimg";
        public static string SysTemplate = "rd_systemplate";

        public static string storepath = "/rdcustom";

        /// <summary>
        /// UserImage and the five values below are the type strings that UploadFile, DownLoadFile
        /// and DownLoadMsgImgFile compare with their type argument. UserImage is tested first in
        /// each method and skips the store-type lookup.
        /// </summary>
        public static string UserImage = "userimage";

        public static string UpLoad = "upload";
        public static string DownLoad = "download";
        public static string Update = "update";
        public static string CusTemplateFile = "custemplate";
        public static string SysTemplateFile = "systemplate";
        public static string MsgImage = "msgimage";

        public static string Lenovo = "lenovo";
        /// <summary>
        /// Compared with the result of ProjItemParameters.getStoreType. The project branches run
        /// their transfer only when a project's store type equals this value.
        /// </summary>
        public static string OSS = "oss";
        public static string RD_TransExe = "RdTrans";

        /// <summary>
        /// getObject returns this value when a range download throws, and downOssPartData retries
        /// only on this exact string.
        /// </summary>
        public static string ErrorInfo = "error";
        /// <summary>
        /// DownloadError and CombineError go into the exception field of the JObject from
        /// ossDownloadChunkedFile: the first for a failed or mismatched transfer, the second for a
        /// merge that left no file.
        /// </summary>
        public static string DownloadError = "downloadError";
        public static string CombineError = "combineError";
        public static string FileNoExist = "fileNoExist";
        public static string success = "success";

        /// <summary>
        /// Receives a percentage from UpLoadReport and DownLoadReport and is skipped while null. It
        /// is invoked on whichever thread reports, including the upload worker and the download
        /// pool threads.
        /// </summary>
        public ReportProgress onReportProgress = null;
        private System.ComponentModel.BackgroundWorker bgWorker = new System.ComponentModel.BackgroundWorker();
        /// <summary>
        /// One client per Store instance, built from the OSSTrans settings. Every upload, download
        /// and error-log call in this class shares it, including calls made from worker threads.
        /// </summary>
        OssClient ossclient = new OssClient(OSSTrans.Endpoint, OSSTrans.AccessKeyId, OSSTrans.AccessKeySecret);

        public Dictionary<string, object> glo_upload_cutFilesList = new Dictionary<string, object>();
        //分块总大小
        public long glo_upload_allsize = 0;
        //已完成大小
        public long glo_upload_currentsize = 0;
        //上传速度
        public long glo_upload_speedsize = 0;
        //是否取消
        public bool glo_upload_iscancel = false;
        //多线程的线程数量
        public int glo_upload_MaxThread = 6;
        //分块上传默认4M
        public long glo_upload_SizeChunk = 4194304;//1024*1024*4;
        //日志信息
        public string glo_upload_info = "";

        //多线程的线程数量
        public int glo_down_MaxThread = 6;
        //文件总大小
        public long glo_down_allsize = 0;
        //已完成大小
        public long glo_down_currentsize = 0;
        //是否取消
        public bool glo_down_iscancel = false;
        //分块下载默认4M
        public int glo_down_SizeChunk = 4194304;//1024*1024*4;
        //记录块的信息
        public List<int[]> glo_down_ChunkList = new List<int[]>();
        //日志信息
        public string glo_down_info = "";

        public ExThreadPool pool = null;

        /// <summary>
        /// Replaced by a new list on each ossDownlaodFile call. Each entry holds an inclusive start
        /// offset and an inclusive end offset for one ranged GET.
        /// </summary>
        public List<long[]> oss_glo_down_ChunkList = new List<long[]>();//oss分块下载开始结束位置记录
        /// <summary>
        /// Created anew by each ossDownlaodFile call, which polls it until no thread is alive.
        /// </summary>
        public ExThreadPool downloadPool = null;

        /// <summary>
        /// With seven characters here, chunk numbers 1 to 999999 all become seven-character names
        /// that start with '1'. For example, chunk 1 gives '1000001' and chunk 12 gives '1000012'.
        /// </summary>
        public static string qianStr = "1000000";  //临时文件的后面的序列号不够六位的补0 parseNames()

        public static string kuaiFlagExt = "_flag";//快上传时seriNumber文件后缀名


        /// <summary>
        /// UploadFile strips the leading slash, so a user image named 'a.png' is stored under the
        /// key 'rduserimage/a.png'.
        /// </summary>
        public static string ImageStroe = "/rduserimage/";

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="type"></param>
        /// <param name="argsDic"></param>
        /// <returns></returns>
        public string UploadFile(string pi_id, string type, Dictionary<string, object> argsDic)
        {
            // Resets the shared upload counters and the cancel flag, so the progress or a cancel
            // from an earlier transfer on this instance does not carry into this one.
            glo_upload_iscancel = false;
            glo_upload_currentsize = 0;
            glo_upload_allsize = 0;
            // localpath is read before the type is examined, so every type needs it in argsDic; a
            // missing key throws KeyNotFoundException.
            string localpath = argsDic["localpath"].ToString();
            // User images skip the existence, in-use and store-type checks and go straight to a
            // single PutObject through OSSTrans.
            if (UserImage.Equals(type))
            {
                OSSTrans trans = new OSSTrans();
                string filename = argsDic["filename"].ToString();
                // The folder and the name are joined first, and then the leading slash is dropped:
                // '/rduserimage/' plus 'a.png' becomes 'rduserimage/a.png'.
                string imageKey = (ImageStroe + filename).Remove(0, 1);
                // Returns whatever OSSTrans.PutObject returns, without the failure logging that
                // the other types get at the end of this method.
                return trans.PutObject(ossclient, localpath, imageKey);
            }

            // A missing file returns a short JSON with result 'noexist' to the caller, while a
            // fuller failure record, carrying errorType 'notexist', is written through
            // uploadErrorLog.
            Alphaleonis.Win32.Filesystem.FileInfo localFile = new Alphaleonis.Win32.Filesystem.FileInfo(localpath);
            if (!localFile.Exists)
            {
                JObject job = new JObject();
                job.Add("result", "noexist");
                JObject errorJob = new JObject();
                errorJob.Add("result", "failed");
                errorJob.Add("errorType", "notexist");
                errorJob.Add("loaclFilepath", localpath);
                errorJob.Add("errorMesg", "上传失败，文件不存在！");
                uploadErrorLog(localpath, errorJob.ToString(), "notexist");
                return job.ToString();
            }
            // A file held open elsewhere is refused the same way, returning result 'inuse' and
            // logging under the error type 'inuse'.
            if (Doc.IsFileInUse(localpath))
            {
                JObject job = new JObject();
                job.Add("result", "inuse");
                JObject errorJob = new JObject();
                errorJob.Add("result", "failed");
                errorJob.Add("errorType", "inuse");
                errorJob.Add("loaclFilepath", localpath);
                errorJob.Add("errorMesg", "上传失败，本地文件被占用！");
                uploadErrorLog(localpath, errorJob.ToString(), "inuse");
                return job.ToString();
            }

            // Only projects whose store type is OSS get an upload below. For any other store type,
            // or a type that matches no branch, uploadResult stays the empty string.
            string storeType = ProjItemParameters.getStoreType(pi_id);
            string objectKey = "";
            // Both names are fresh GUIDs in 32-hex-digit 'N' form, each followed by the type that
            // Doc.getDocType gives for the local file. The key therefore differs on every call,
            // even for the same file, although ossUploadFile may swap it for a key saved by an
            // unfinished upload.
            string localpathMD5 = Guid.NewGuid().ToString("N");
            string objectName = localpathMD5 + "." + Doc.getDocType(localpath);
            string localfileMD5 = Guid.NewGuid().ToString("N");
            string localfileName = localfileMD5 + "." + Doc.getDocType(localpath);
            string sysKey = "";
            string uploadResult = "";
            if (UpLoad.Equals(type))
            {
                string proj_id = argsDic["proj_id"].ToString();
                if (OSS.Equals(storeType))
                {
                    // For pi_id 'p' and proj_id 'q', the key is 'rdcustom/p/q/' plus objectName,
                    // '/', and localfileName, with the leading slash of getProjectPath removed.
                    objectKey = (getProjectPath(pi_id, proj_id) + objectName + "/" + localfileName).Remove(0, 1);
                    uploadResult = ossUploadFile(localpath, objectKey, "", "");
                }
            }
            if (Update.Equals(type))
            {
                if (OSS.Equals(storeType))
                {
                    // Update uploads go under the caller's sys_path instead of a project folder.
                    // The leading slash is removed only when present, so sys_path works with or
                    // without one.
                    sysKey = argsDic["sys_path"].ToString() + "/" + localfileName;
                    if (sysKey.StartsWith("/"))
                    {
                        sysKey = sysKey.Remove(0, 1);
                    }
                    uploadResult = ossUploadFile(localpath, sysKey, "", "");
                }
            }
            if (CusTemplateFile.Equals(type))
            {
                string proj_id = argsDic["proj_id"].ToString();
                if (OSS.Equals(storeType))
                {
                    // Same key shape as a project upload, one level deeper inside the
                    // rd_custemplate folder.
                    objectKey = (getCusTemplatePath(pi_id, proj_id) + objectName + "/" + localfileName).Remove(0, 1);
                    uploadResult = ossUploadFile(localpath, objectKey, "", "");
                }
            }
            if (MsgImage.Equals(type))
            {
                string proj_id = argsDic["proj_id"].ToString();
                string imagename = argsDic["imagename"].ToString();
                if (OSS.Equals(storeType))
                {
                    // Message images keep the caller's imagename as the last key segment, so
                    // uploading the same name again targets the same key.
                    objectKey = (getProjMsgImgPath(pi_id, proj_id) + imagename).Remove(0, 1);
                    uploadResult = ossUploadFile(localpath, objectKey, "", "");
                }
            }
            // A result whose result field is 'failed' is also sent to uploadErrorLog with an empty
            // error type, so the log's object name is just the file hash.
            string resultFlag = ToolUtils.getJson(uploadResult, "result");
            if ("failed".Equals(resultFlag))
            {
                uploadErrorLog(localpath, uploadResult, "");
            }
            return uploadResult;
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="type"></param>
        /// <param name="argsDic"></param>
        /// <returns></returns>
        public bool DownLoadFile(string pi_id, string type, Dictionary<string, object> argsDic)
        {
            // These counters are per instance and shared with ossDownlaodFile and getObject, which
            // fill them in as chunks arrive.
            glo_down_allsize = 0;
            glo_down_currentsize = 0;
            glo_down_iscancel = false;
            OSSTrans trans = new OSSTrans();
            bool flag = false;
            // The 18-character random name gives each call its own temporary chunk folder, below
            // the file or message temp path from Global.getPath.
            string randomName = ToolUtils.getRandomString(18);
            string objectKey = "";
            // User images are fetched in one GetObject call through OSSTrans. They bypass
            // chunking, the hash check and the store-type lookup.
            if (UserImage.Equals(type))
            {
                string localpath = argsDic["localpath"].ToString();
                string filepath = argsDic["filepath"].ToString();
                if (filepath.StartsWith("/"))
                {
                    filepath = filepath.Remove(0, 1);
                }
                return trans.GetObject(ossclient, filepath, localpath);
            }

            string storeType = ProjItemParameters.getStoreType(pi_id);
            // The cloud key is rebuilt as filePath, '/', rev, '.', and the type that
            // Doc.getDocType gives for filePath. This matches the folder/name shape of the keys
            // UploadFile builds.
            if (DownLoad.Equals(type))
            {
                string hashcode = string.Empty;
                // hashcode is optional. When it is absent, an empty string goes to
                // ossDownloadChunkedFile, which then skips the hash comparison.
                if (argsDic.ContainsKey("hashcode"))
                {
                    hashcode = argsDic["hashcode"].ToString();
                }
                string filePath = argsDic["filePath"].ToString();
                string localPath = argsDic["localPath"].ToString();
                string size = argsDic["size"].ToString();
                string rev = argsDic["rev"].ToString();
                // The random folder name means a retry through this method never sees chunks from
                // an earlier call, so every chunk is fetched again.
                string savefold = Global.getPath(ConstOperation.file + "\\" + ConstOperation.temp + "\\" + randomName);
                if (OSS.Equals(storeType))
                {
                    objectKey = filePath + "/" + rev + "." + Doc.getDocType(filePath);
                    if (objectKey.StartsWith("/"))
                    {
                        objectKey = objectKey.Remove(0, 1);
                    }
                    // Only the status field is kept here. The reason text in the JObject is
                    // dropped, unlike DownLoadMsgImgFile, which hands the whole object back.
                    JObject job = ossDownloadChunkedFile(OSSTrans.bucketName, objectKey, localPath, savefold, hashcode);
                    flag = (bool)job["status"];
                }
            }
            else if (CusTemplateFile.Equals(type))
            {
                string filePath = argsDic["filePath"].ToString();
                string localPath = argsDic["localPath"].ToString();
                string size = argsDic["size"].ToString();
                string rev = argsDic["rev"].ToString();
                string savefold = Global.getPath(ConstOperation.file + "\\" + ConstOperation.temp + "\\" + randomName);
                if (OSS.Equals(storeType))
                {
                    objectKey = filePath + "/" + rev + "." + Doc.getDocType(filePath);
                    if (objectKey.StartsWith("/"))
                    {
                        objectKey = objectKey.Remove(0, 1);
                    }
                    JObject job = ossDownloadChunkedFile(OSSTrans.bucketName, objectKey, localPath, savefold, string.Empty);
                    flag = (bool)job["status"];
                }
            }
            else if (MsgImage.Equals(type))
            {
                string localpath = argsDic["localpath"].ToString();
                string filepath = argsDic["filepath"].ToString();
                // filepath is already the full object key; below, it is used once its leading
                // slash has been removed.
                string name = Doc.getName(Doc.getFullName(filepath));
                string savefold = Global.getPath(ConstOperation.message + "\\" + ConstOperation.temp + "\\" + randomName);
                if (OSS.Equals(storeType))
                {
                    if (filepath.StartsWith("/"))
                    {
                        objectKey = filepath.Remove(0, 1);
                    }
                    JObject job = ossDownloadChunkedFile(OSSTrans.bucketName, objectKey, localpath, savefold, string.Empty);
                    flag = (bool)job["status"];
                }
            }
            else if (type.Equals(SysTemplateFile))
            {
                // This branch does not consult storeType, so system templates are fetched from OSS
                // whatever the project's store type is.
                string filePath = argsDic["filePath"].ToString();
                string localPath = argsDic["localPath"].ToString();
                string size = argsDic["size"].ToString();
                string rev = argsDic["rev"].ToString();
                string savefold = Global.getPath(ConstOperation.file + "\\" + ConstOperation.temp + "\\" + randomName);
                objectKey = filePath + "/" + rev + "." + Doc.getDocType(filePath);
                if (objectKey.StartsWith("/"))
                {
                    objectKey = objectKey.Remove(0, 1);
                }
                JObject job = ossDownloadChunkedFile(OSSTrans.bucketName, objectKey, localPath, savefold, string.Empty);
                flag = (bool)job["status"];
            }
            // Stays false when no branch ran, when the project is not on OSS, or when the chunked
            // download failed.
            return flag;
        }

        /// <summary>
        /// 下载消息图片
        /// </summary>
        /// <param name="pi_id"></param>
        /// <param name="type"></param>
        /// <param name="argsDic"></param>
        /// <returns></returns>
        public JObject DownLoadMsgImgFile(string pi_id, string type, Dictionary<string, object> argsDic)
        {
            // Starts as an empty JObject. A type other than MsgImage, or a project not on OSS,
            // therefore returns {} with no status field, and callers have to allow for that.
            JObject job = new JObject();
            glo_down_allsize = 0;
            glo_down_currentsize = 0;
            glo_down_iscancel = false;
            OSSTrans trans = new OSSTrans();
            string randomName = ToolUtils.getRandomString(18);
            string objectKey = "";
            string storeType = ProjItemParameters.getStoreType(pi_id);
            if (MsgImage.Equals(type))
            {
                string localpath = argsDic["localpath"].ToString();
                string filepath = argsDic["filepath"].ToString();
                // Message chunks go to a random folder under the message temp path instead of the
                // file temp path.
                string savefold = Global.getPath(ConstOperation.message + "\\" + ConstOperation.temp + "\\" + randomName);
                if (OSS.Equals(storeType))
                {
                    if (filepath.StartsWith("/"))
                    {
                        objectKey = filepath.Remove(0, 1);
                    }
                    job = ossDownloadChunkedFile(OSSTrans.bucketName, objectKey, localpath, savefold, string.Empty);
                }
            }
            return job;
        }

        /// <summary>
        /// Matches the RemoteCertificateValidationCallback signature. It accepts a server
        /// certificate only when SslPolicyErrors reports no error at all.
        /// </summary>
        public bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
         System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Builds a fresh project key the same way UploadFile does for the upload type: two new
        /// GUID names with the local file's type, under getProjectPath, with the leading slash
        /// removed.
        /// </summary>
        private String getObjectKey(String pi_id, String proj_id, String localpath)
        {
            String localpathMD5 = Guid.NewGuid().ToString("N");
            String objectName = localpathMD5 + "." + Doc.getDocType(localpath);

            String localfileMD5 = Guid.NewGuid().ToString("N");
            String localfileName = localfileMD5 + "." + Doc.getDocType(localpath);

            String objectKey = (getProjectPath(pi_id, proj_id) + objectName + "/" + localfileName).Remove(0, 1);

            return objectKey;
        }

        /// <summary>
        /// Starts a multipart upload on OSS and records hashcode, key and uploadId in the local
        /// File_upload table, so a later call for the same file can find the upload and resume it.
        /// </summary>
        private String initMultipartUploadRequest(String objectKey, String localHashcode)
        {
            InitiateMultipartUploadRequest initRequest = new InitiateMultipartUploadRequest(OSSTrans.bucketName, objectKey);
            InitiateMultipartUploadResult initResult = ossclient.InitiateMultipartUpload(initRequest);
            String uploadId = initResult.UploadId;
            try
            {
                File_upload f_u = new File_upload();
                f_u.hashcode = localHashcode;
                f_u.objectName = objectKey;
                f_u.uploadId = uploadId;
                // If the insert throws, the error is dropped and the upload still proceeds with
                // the new id, but it leaves no resume record.
                FrmMain.GetInstance().PersonalDB.Insert<File_upload>(f_u);
            }
            catch (Exception ex)
            {

            }
            return uploadId;
        }

        /// <summary>
        /// Uploads one file in 4 MiB parts on a background thread while the calling thread polls
        /// progress and waits. It returns a JSON string whose result is success (with path and
        /// rev), failed (with errorType), or cancel. pi_id and proj_id are used only when an
        /// existing object forces a new key, and UploadFile passes empty strings for them.
        /// </summary>
        private String ossUploadFile(String loaclFilepath, String objectName, String pi_id = "", String proj_id = "")
        {
            String uploadId = "";
            String objectKey = "";
            String syspath = "";
            JObject job = new JObject();
            //根据MD5形成hashcode,在数据库中查询是否有相同的hashcode存在，
            string md5 = HashFileUtil.HashFile(loaclFilepath, HashFileUtil.Md5Type);
            // The resume key joins the content MD5 with an MD5 of the path. The same content at
            // another path, or changed content at the same path, therefore starts a fresh upload.
            string local_path = ToolUtils.MD5Encode(loaclFilepath);

            string localHashcode = ToolUtils.MD5Encode(md5 + local_path);
            string str_sql = " select * from File_upload  where hashcode=@hashcode ";
            // SingleOrDefault gives null when no row matches, which means no earlier unfinished
            // upload of this file is known.
            File_upload f_u = FrmMain.GetInstance().PersonalDB.DbConnecttion.Query<File_upload>(str_sql, new { hashcode = localHashcode }).SingleOrDefault();
            // Without a saved row, the caller's key is used and a new multipart upload starts
            // later. With a row, its uploadId and key are reused so the upload can continue where
            // it stopped.
            if (f_u == null)
            {
                uploadId = "";
                objectKey = objectName;
            }
            else
            {
                uploadId = f_u.uploadId;
                objectKey = f_u.objectName;
            }
            try
            {
                // An empty key is reported with errorCode calcsizeerror before any network call is
                // made.
                if (String.IsNullOrEmpty(objectKey))
                {
                    job.Add("result", "failed");
                    job.Add("errorType", "error");
                    job.Add("errorCode", "calcsizeerror");
                    job.Add("loaclFilepath", loaclFilepath);
                    job.Add("errorMesg", "上传失败，计算文件大小异常！");
                    return job.ToString();
                }
                else//在最终容器中是否能找到与上次objectKey一样的
                {
                    try
                    {
                        // A readable object at this key means the earlier upload already finished.
                        // glo_upload_allsize is still 0 here when UploadFile is the caller,
                        // because it is set only after this check, so any object found moves the
                        // upload to a new key.
                        ObjectMetadata metadata = ossclient.GetObjectMetadata(OSSTrans.bucketName, objectKey);
                        long size = metadata.ContentLength;
                        if (size >= glo_upload_allsize)
                        {
                            uploadId = "";
                            objectKey = getObjectKey(pi_id, proj_id, loaclFilepath);                         
                            string sql = "delete from  File_upload  where hashcode =@hashcode ";
                            // The old resume row is deleted together with the key switch, so the
                            // next lookup for this file finds nothing until a new upload records
                            // its own row.
                            int result = FrmMain.GetInstance().PersonalDB.DbConnecttion.Execute(sql, new { hashcode = localHashcode });
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
            catch (Aliyun.OSS.Common.OssException ossEx)
            {
                job = catchOSSUploadException(ossEx, loaclFilepath, objectKey);
                return job.ToString();
            }
            catch (WebException netEx)
            {
                job = catchWebUploadException(netEx, loaclFilepath, objectKey);
                return job.ToString();
            }
            catch (Exception ex)
            {
                job.Remove("result");
                job.Remove("errorType");
                job.Remove("errorCode");
                job.Remove("errorMesg");
                job.Add("result", "failed");
                job.Add("errorType", "otherException");
                job.Add("loaclFilepath", loaclFilepath);
                job.Add("errorMesg", "上传失败，未知错误！");
                logger.Error("上传失败，loaclFilepath："+loaclFilepath);
                logger.Error("上传失败，objectKey："+objectKey);
                logger.Error("异常信息："+ex);
                return job.ToString();
            }


            // syspath, the parent of the final key, becomes the 'path' field of a successful
            // result.
            syspath = Doc.getParentPath(objectKey);
            // Speedfs is the single stream for the whole upload. The worker receives it as its
            // argument, reads parts from it and closes it on success, while this thread reads its
            // Position for progress and treats CanRead turning false as completion.
            System.IO.FileStream Speedfs = Alphaleonis.Win32.Filesystem.File.Open(loaclFilepath, System.IO.FileMode.Open, System.IO.FileAccess.Read,System.IO.FileShare.Read);
            

            // The total size comes from the open stream, after the key decision above.
            glo_upload_allsize = Speedfs.Length;

            // The worker sets this flag on any failure. The worker also replaces the captured job,
            // so the text returned at the end is whatever the worker left in it.
            bool bError = false;

            Thread upriteThread = new Thread(new ParameterizedThreadStart(
                (object Obj) =>
                {
                    try
                    {
                        System.IO.FileStream fs = Obj as System.IO.FileStream;
                        List<PartETag> partETags = new List<PartETag>();
                        
                        //UploadId为NULL时新生成，反之使用原有的UploadId
                        if (String.IsNullOrEmpty(uploadId))
                        {
                            
                            // A fresh multipart upload also writes a new File_upload row through
                            // initMultipartUploadRequest.
                            uploadId = initMultipartUploadRequest(objectKey, localHashcode);
                        }
                        else
                        {
                            // The first ListParts call only checks whether the saved uploadId
                            // still exists on OSS. NoSuchUpload starts a new upload under the same
                            // key, and other OSS errors from this check are ignored.
                            ListPartsRequest listPartsRequest = null;
                            try
                            {
                                ossclient.ListParts(listPartsRequest = new ListPartsRequest(OSSTrans.bucketName, objectKey, uploadId));
                            }
                            catch (Aliyun.OSS.Common.OssException ossEx)
                            {
                                if (ossEx.ErrorCode.Equals("NoSuchUpload"))//在最终容器中找到对应的uploadId时 异常
                                {
                                    uploadId = initMultipartUploadRequest(objectKey, localHashcode);
                                }
                            }
                            // The parts are listed again with the current id. After a fresh start
                            // in the catch above, this returns no parts, and every part is
                            // uploaded.
                            if (uploadId != null && uploadId.Length > 0)
                            {
                                try
                                {
                                    listPartsRequest = new ListPartsRequest(OSSTrans.bucketName, objectKey, uploadId);
                                    PartListing partListing = ossclient.ListParts(listPartsRequest);
                                    //上次有上传上次没有合并的这次上传，记录已上传的块
                                    if (partListing != null && partListing.NextPartNumberMarker > 0)
                                    {
                                        // The ETags of earlier parts are kept in listing order,
                                        // and their count decides below how many leading parts are
                                        // skipped.
                                        IEnumerable<Part> parts = partListing.Parts;
                                        foreach (var part in parts)
                                        {
                                            partETags.Add(part.PartETag);
                                            Console.WriteLine("partNumber:{0}, ETag:{1}, Size:{2}", part.PartNumber, part.ETag, part.Size);
                                        }
                                    }
                                }
                                catch (Aliyun.OSS.Common.OssException ossEx)
                                {
                                    // A listing failure ends the worker with the error record. The
                                    // stream stays open until the waiting loop sees bError and
                                    // closes it.
                                    job = catchOSSUploadException(ossEx, loaclFilepath, objectKey);
                                    bError = true;
                                    return;
                                }
                                catch (WebException netEx)
                                {
                                    job = catchWebUploadException(netEx, loaclFilepath, objectKey);
                                    bError = true;
                                    return;
                                }
                                catch (Exception ex)
                                {
                                    job.Remove("result");
                                    job.Remove("errorType");
                                    job.Remove("errorCode");
                                    job.Remove("errorMesg");
                                    job.Add("result", "failed");
                                    job.Add("errorType", "otherException");
                                    job.Add("loaclFilepath", loaclFilepath);
                                    job.Add("errorMesg", "上传失败，未知错误！");
                                    logger.Error("上传失败，loaclFilepath："+loaclFilepath);
                                    logger.Error("上传失败，objectKey："+objectKey);
                                    logger.Error("异常信息："+ex);
                                    bError = true;
                                    return;
                                }
                            }
                        }

                        try
                        {
                            // The part size is fixed at 4 MiB here, independent of
                            // glo_upload_SizeChunk. For 10,000,000 bytes, 10,000,000 / 4,194,304
                            // is 2 with a remainder, so partCount is 3 and the last part is
                            // 1,611,392 bytes. A zero-length file gives 0 parts and goes straight
                            // to completion with an empty list.
                            long partSize = 1L * 1024 * 1024 * 4;
                            long fileLength = fs.Length;
                            long partCount = fileLength / partSize;
                            if (fileLength % partSize != 0)
                            {
                                partCount++;
                            }
                            for (int i = 0; i < partCount; i++)
                            {
                                long startPos = partSize * i;
                                fs.Seek(startPos, SeekOrigin.Begin);
                                // curPartSize is the smaller of 4 MiB and the bytes left after
                                // startPos, so only the last part can be shorter.
                                long curPartSize = (partSize < fileLength - startPos) ? partSize : (fileLength - startPos);
                                //已经上传的块  跳过
                                if (partETags.Count >= (i + 1))
                                {
                                    // Resuming works by count, not by part number. With 2 parts
                                    // listed, i = 0 and i = 1 are skipped and only their sizes are
                                    // added to progress, so the listed parts have to be parts 1
                                    // and 2.
                                    glo_upload_currentsize += curPartSize;//记录网络速度进度信息
                                    UpLoadReport();
                                    continue;
                                }

                                // The request reads directly from the shared stream. PartNumber is
                                // 1-based, as OSS multipart numbering is.
                                UploadPartRequest uploadPartRequest = new UploadPartRequest(OSSTrans.bucketName, objectKey, uploadId);
                                uploadPartRequest.InputStream = fs;
                                uploadPartRequest.PartSize = curPartSize;
                                uploadPartRequest.PartNumber = i + 1;
                                // The Seek inside the retry loop sets the position back to
                                // startPos before every send, whatever the digest computation or
                                // an earlier failed attempt left it at.
                                string md5Signature = Aliyun.OSS.Util.OssUtils.ComputeContentMd5(fs, curPartSize);
                                uploadPartRequest.Md5Digest = md5Signature;
                                int retryCountMax = 5;
                                // The retry policy depends on the error. RequestTimeTooSkewed
                                // aborts at once. Any other OssException, and any WebException, is
                                // retried with one-second pauses until the counter goes below 0,
                                // which allows 6 retries after the first failure. Cancel is
                                // checked at the start of every attempt.
                                while (true)
                                {
                                    try
                                    {
                                        // On cancel the worker returns without closing the stream
                                        // or setting bError. The waiting loop sees the same flag
                                        // and closes the stream.
                                        if (glo_upload_iscancel)
                                        {
                                            return;
                                        }
                                        fs.Seek(startPos, SeekOrigin.Begin);//重试重新设置起始位置
                                        UploadPartResult uploadPartResult = ossclient.UploadPart(uploadPartRequest);
                                        // A null result is retried after one second without
                                        // counting against retryCountMax.
                                        if (uploadPartResult == null)
                                        {
                                            Thread.Sleep(1000);
                                            continue;
                                        }
                                        // ETags are collected in part order, and
                                        // CompleteMultipartUpload receives them in that order.
                                        partETags.Add(uploadPartResult.PartETag);
                                        break;//跳出该轮循环
                                    }
                                    catch (Aliyun.OSS.Common.OssException ossEx)
                                    {
                                        job = catchOSSUploadException(ossEx, loaclFilepath, objectKey);
                                        if (ossEx.ErrorCode.Equals("RequestTimeTooSkewed"))
                                        {
                                            bError = true;
                                            return;
                                        }
                                        if (retryCountMax < 0)
                                        {
                                            bError = true;
                                            return;
                                        }
                                        Thread.Sleep(1000);
                                        retryCountMax--;
                                    }
                                    catch (WebException netEx)
                                    {
                                        if (retryCountMax-- < 0)
                                        {
                                            job = catchWebUploadException(netEx, loaclFilepath, objectKey);
                                            bError = true;
                                            return;
                                        }
                                        Thread.Sleep(1000);//这判断异常  对应着回拉网络上传速度
                                        continue;
                                    }
                                    catch (Exception ex)
                                    {
                                        job.Remove("result");
                                        job.Remove("errorType");
                                        job.Remove("errorCode");
                                        job.Remove("errorMesg");
                                        job.Add("result", "failed");
                                        job.Add("errorType", "otherException");
                                        job.Add("loaclFilepath", loaclFilepath);
                                        job.Add("errorMesg", "上传失败，未知错误！");
                                        logger.Error("上传失败，loaclFilepath："+loaclFilepath);
                                        logger.Error("上传失败，objectKey："+objectKey);
                                        logger.Error("异常信息："+ex);
                                        bError = true;
                                        return;
                                    }
                                }
                            }

                            // Completion sends every collected ETag, the resumed ones and the new
                            // ones together.
                            CompleteMultipartUploadRequest completeMultipartUploadRequest
                                = new CompleteMultipartUploadRequest(OSSTrans.bucketName, objectKey, uploadId);
                            foreach (PartETag partETag in partETags)
                            {
                                completeMultipartUploadRequest.PartETags.Add(partETag);
                            }
                            CompleteMultipartUploadResult completeResult = ossclient.CompleteMultipartUpload(completeMultipartUploadRequest);
                            // Success needs a result with both Location and ETag non-empty.
                            // Anything else is reported as a failure to obtain the merge result.
                            bool isSuccess = completeResult != null && !string.IsNullOrEmpty(completeResult.Location)
                                                           && !string.IsNullOrEmpty(completeResult.ETag);
                            if (isSuccess)
                            {
                                // rev is taken from the last key segment through the Doc helpers
                                // and returned with path, so the file can be found again later.
                                string rev = Doc.getName(Doc.getFullName(objectKey));
                                job.Remove("result");
                                job.Add("result", "success");
                                job.Add("path", syspath);
                                job.Add("rev", rev);

                                //上传到最终容器成功 则移出本地数据库最终容器里对应上传记录
                                String str_sql0 = " delete from  File_upload  where hashcode =@hashcode ";
                                // The resume record is removed only after OSS confirms the merge.
                                // A row count of zero is logged, but the result stays success.
                                int result0 = FrmMain.GetInstance().PersonalDB.DbConnecttion.Execute(str_sql0, new { hashcode = localHashcode });
                                if (result0 <= 0)
                                {
                                    logger.Error("上传成功删除本地数据库File_uplaod出错");
                                }
                                
                                Console.WriteLine("complete multi part succeeded" + completeResult.Location);
                                try
                                {
                                    // fs and Speedfs are the same stream object. This close is
                                    // what makes CanRead false in the waiting loop and ends it;
                                    // calling Close again on a closed FileStream does nothing.
                                    fs.Close();                                    
                                }
                                catch (Exception ex)
                                {

                                }
                                try
                                {
                                    Speedfs.Close();
                                    Speedfs.Dispose();
                                    //先把文件关闭，否则临时文件删不掉
                                }
                                catch (Exception ex)
                                {

                                }
                            }
                            else
                            {
                                // The stream is left open on this path, and the waiting loop
                                // closes it once it sees bError.
                                job.Remove("result");
                                job.Remove("errorType");
                                job.Remove("errorCode");
                                job.Remove("errorMesg");
                                job.Add("result", "failed");
                                job.Add("errorType", "otherException");
                                job.Add("loaclFilepath", loaclFilepath);
                                job.Add("errorMesg", "上传失败，获取文件合并结果失败！");
                                logger.Error("上传失败，loaclFilepath："+loaclFilepath);
                                logger.Error("上传失败，objectKey："+objectKey);
                                bError = true;
                                return;
                            }
                        }
                        catch (Aliyun.OSS.Common.OssException ossEx)
                        {
                            // Errors from any part or from completion end here. The File_upload
                            // row stays, so a later call for the same file can resume with this
                            // uploadId.
                            job = catchOSSUploadException(ossEx, loaclFilepath, objectKey);
                            bError = true;
                            return;
                        }
                        catch (WebException netEx)
                        {
                            job = catchWebUploadException(netEx, loaclFilepath, objectKey);
                            bError = true;
                            return;
                        }
                        catch (Exception ex)
                        {
                            job.Remove("result");
                            job.Remove("errorType");
                            job.Remove("errorCode");
                            job.Remove("errorMesg");
                            job.Add("result", "failed");
                            job.Add("errorType", "otherException");
                            job.Add("loaclFilepath", loaclFilepath);
                            job.Add("errorMesg", "上传失败，未知错误！");
                            logger.Error("上传失败，loaclFilepath："+loaclFilepath);
                            logger.Error("上传失败，objectKey："+objectKey);
                            logger.Error("异常信息："+ex);
                            bError = true;
                            return;
                        }

                    }
                    catch (Aliyun.OSS.Common.OssException ossEx)
                    {
                        // These outer handlers catch failures from the first stage that escape the
                        // inner handlers, such as an exception from initMultipartUploadRequest.
                        job = catchOSSUploadException(ossEx, loaclFilepath, objectKey);
                        bError = true;
                    }
                    catch (WebException netEx)
                    {
                        job = catchWebUploadException(netEx, loaclFilepath, objectKey);
                        bError = true;
                    }
                    catch (System.IO.DirectoryNotFoundException e)
                    {
                        // A missing directory during the read also pushes a progress report before
                        // the failure is recorded.
                        UpLoadReport();
                        job.Remove("result");
                        job.Remove("errorType");
                        job.Remove("errorCode");
                        job.Remove("errorMesg");
                        job.Add("result", "failed");
                        job.Add("errorType", "notexist");
                        job.Add("loaclFilepath", loaclFilepath);
                        job.Add("errorMesg", "上传失败，文件不存在！");
                        logger.Error("上传失败，loaclFilepath："+loaclFilepath);
                        logger.Error("上传失败，objectKey："+objectKey);
                        logger.Error("异常信息："+e);
                        bError = true;
                    }
                    catch (Exception ex)
                    {
                        job.Remove("result");
                        job.Remove("errorType");
                        job.Remove("errorCode");
                        job.Remove("errorMesg");
                        job.Add("result", "failed");
                        job.Add("errorType", "otherException");
                        job.Add("loaclFilepath", loaclFilepath);
                        job.Add("errorMesg", "上传失败，未知错误！");
                        logger.Error("上传失败，loaclFilepath："+loaclFilepath);
                        logger.Error("上传失败，objectKey："+objectKey);
                        logger.Error("异常信息："+ex);
                        bError = true;
                    }
                }));
            // A background thread does not keep the process alive if the application exits during
            // an upload.
            upriteThread.IsBackground = true;
            upriteThread.Start(Speedfs);
            // Polls every 200 ms. An error or a cancel closes the stream and leaves at once.
            // Otherwise the position is reported, and a stream found closed after the sleep means
            // the worker finished, so progress jumps to 100 percent.
            while (true)
            {
                if (bError)
                {
                    try
                    {
                        Speedfs.Close();
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                    }
                    break;
                }
                if (glo_upload_iscancel)
                {
                    try
                    {
                        job.Remove("result");
                        job.Add("result", "cancel");
                        Speedfs.Close();
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                    }
                    break;
                }
                if(Speedfs.CanRead){
                    // Position is where the worker last read, which is used as the count of bytes
                    // sent. It can move back when a part is re-read for a retry, and the count for
                    // skipped parts is overwritten here.
                    glo_upload_currentsize=Speedfs.Position;
                    UpLoadReport();
                }
            
                Thread.Sleep(200);
                // This check comes after the sleep, so the final report of the full size follows
                // the worker's close by at most 200 ms.
                if (!Speedfs.CanRead)
                {
                    glo_upload_currentsize = glo_upload_allsize;
                    UpLoadReport();
                    break;
                }
            }
            // On success the JSON holds result, path and rev. On cancel, result is replaced by
            // 'cancel' and any other fields already present are kept.
            return job.ToString();
        }

        /// <summary>
        /// 捕获OSS异常，并打印日志
        /// </summary>
        /// <param name="osse"></param>
        /// <param name="loaclFilepath"></param>
        /// <param name="objectKey"></param>
        /// <returns></returns>
        public JObject catchOSSUploadException(Aliyun.OSS.Common.OssException osse, String loaclFilepath, String objectKey)
        {
            // Builds the failure record shared by every upload path: result 'failed', errorType
            // 'ossException' and the OSS error code. errorMesg is added only for the codes listed
            // below, so an unlisted code leaves it out.
            JObject job = new JObject();
            job.Add("result", "failed");
            job.Add("errorType", "ossException");
            job.Add("errorCode", osse.ErrorCode);
            job.Add("loaclFilepath", loaclFilepath);
            switch (osse.ErrorCode)
            {
                case "InvalidDigest":
                    job.Add("errorMesg", "上传失败，上传的块与后台计算不一致！");
                    break;
                case "EntityTooLarge":
                    job.Add("errorMesg", "上传失败，文件总大小超过了5G！");
                    break;
                case "RequestTimeTooSkewed":
                    job.Add("errorMesg", "上传失败，本机时间与服务器时间相差超过15分钟！");
                    break;
                case "RequestTimeout":
                    job.Add("errorMesg", "上传失败，网络请求时间超时！");
                    break;
                case "AccessDenied":
                    job.Add("errorMesg", "上传失败，访问被拒绝！");
                    break;
                case "BucketAlreadyExists":
                    job.Add("errorMesg", "上传失败，Bucket已经存在！");
                    break;
                case "BucketNotEmtpy":
                    job.Add("errorMesg", "上传失败，Bucket不为空！");
                    break;
                case "EntityTooSmall":
                    job.Add("errorMesg", "上传失败，实体过小！");
                    break;
                case "FieldItemTooLong":
                    job.Add("errorMesg", "上传失败，Post 请求中表单域过大！");
                    break;
                case "FileGroupTooLarge":
                    job.Add("errorMesg", "上传失败，文件组过大！");
                    break;
                case "FilePartInterity":
                    job.Add("errorMesg", "上传失败，文件 Part 已改变！");
                    break;
                case "FilePartNotExist":
                    job.Add("errorMesg", "上传失败，文件 Part 不存在！");
                    break;
                case "FilePartStale":
                    job.Add("errorMesg", "上传失败，文件 Part 过时！");
                    break;
                case "IncorrectNumberOfFilesInPOSTRequest":
                    job.Add("errorMesg", "上传失败，Post 请求中文件个数非法！");
                    break;
                case "InternalError":
                    job.Add("errorMesg", "上传失败，OSS内部错误！");
                    break;
                case "InvalidAccessKeyId":
                    job.Add("errorMesg", "上传失败，Access ID不存在！");
                    break;
                case "InvalidArgument":
                    job.Add("errorMesg", "上传失败，参数格式错误！");
                    break;
                case "InvalidBucketName":
                    job.Add("errorMesg", "上传失败，无效的Bucket名字！");
                    break;
                case "InvalidEncryptionAlgorithmError":
                    job.Add("errorMesg", "上传失败，指定的熵编码加密算法错误！");
                    break;
                case "InvalidLinkName":
                    job.Add("errorMesg", "上传失败，Object Link 与指向的 Object 同名！");
                    break;
                case "InvalidObjectName":
                    job.Add("errorMesg", "上传失败，无效的Object名字！");
                    break;
                case "InvalidPart":
                    job.Add("errorMesg", "上传失败，无效的 Part！");
                    break;
                case "InvalidPartOrder":
                    job.Add("errorMesg", "上传失败，无效的 Part 顺序！");
                    break;
                case "InvalidPolicyDocument":
                    job.Add("errorMesg", "上传失败，无效的 Policy 文档！");
                    break;
                case "InvalidTargetBucketForLogging":
                    job.Add("errorMesg", "上传失败，Logging 操作中有无效的目标 bucket！");
                    break;
                case "LinkPartNotExist":
                    job.Add("errorMesg", "上传失败，Object Link 中指向的 Object 不存在！");
                    break;
                case "MalformedPOSTRequest":
                    job.Add("errorMesg", "上传失败，Post 请求的 body 格式非法！");
                    break;
                case "MalformedXML":
                    job.Add("errorMesg", "上传失败，XML格式非法！");
                    break;
                case "MaxPOSTPreDataLengthExceededError":
                    job.Add("errorMesg", "上传失败，Post 请求上传文件内容之外的 body过大！");
                    break;
                case "MethodNotAllowed":
                    job.Add("errorMesg", "上传失败，不支持的方法！");
                    break;
                case "MissingArgument":
                    job.Add("errorMesg", "上传失败，缺少参数！");
                    break;
                case "MissingContentLength":
                    job.Add("errorMesg", "上传失败，缺少内容长度！");
                    break;
                case "NoSuchBucket":
                    job.Add("errorMesg", "上传失败，Bucket不存在！");
                    break;
                case "NoSuchCORSConfiguration":
                    job.Add("errorMesg", "上传失败，CORS规则不存在！");
                    break;
                case "NoSuchKey":
                    job.Add("errorMesg", "上传失败，文件不存在！");//OSS中的 Key(就是objectKey)不存在
                    break;
                case "NoSuchUpload":
                    job.Add("errorMesg", "上传失败，Multipart Upload ID不存在！");
                    break;
                case "NoSuchWebsiteConfiguration":
                    job.Add("errorMesg", "上传失败，源Bucket未设置静态网站托管功能！");
                    break;
                case "NotImplemented":
                    job.Add("errorMesg", "上传失败，无法处理的方法！");
                    break;
                case "NotModified":
                    job.Add("errorMesg", "上传失败，304未修改！");
                    break;
                case "ObjectLinkTooLarge":
                    job.Add("errorMesg", "上传失败，Object Link 中 Object 个数过多！");
                    break;
                case "PreconditionFailed":
                    job.Add("errorMesg", "上传失败，预处理错误！");
                    break;
                case "RequestIsNotMultiPartContent":
                    job.Add("errorMesg", "上传失败，Post 请求 content-type 非法！");
                    break;
                case "SignatureDoesNotMatch":
                    job.Add("errorMesg", "上传失败，签名错误！");
                    break;
                case "TooManyBuckets":
                    job.Add("errorMesg", "上传失败，用户的Bucket数目超过限制！");
                    break;
                default:
                    break;
            }
            // The file and key are logged before the record is returned, so callers that keep only
            // the JObject still leave a trace in the log.
            logger.Error("上传失败，loaclFilepath："+loaclFilepath);
            logger.Error("上传失败，objectKey："+objectKey);
            logger.Error("异常信息："+job.ToString());
            return job;
        }

        /// <summary>
        /// 捕获网络异常，并打印日志
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="loaclFilepath"></param>
        /// <param name="objectKey"></param>
        /// <returns></returns>
        public JObject catchWebUploadException(WebException ex, String loaclFilepath, String objectKey)
        {
            // Same record shape as for OSS errors, with errorType 'webException' and the
            // WebExceptionStatus name as errorCode. Only one status can match, so at most one
            // errorMesg is added, and a status not tested gets none.
            JObject job = new JObject();
            job.Add("result", "failed");
            job.Add("errorType", "webException");
            job.Add("errorCode", ex.Status.ToString());
            job.Add("loaclFilepath", loaclFilepath);
            if (ex.Status == WebExceptionStatus.NameResolutionFailure)
            {
                job.Add("errorMesg", "上传失败，名称解析服务未能解析主机名！");
            }
            if (ex.Status == WebExceptionStatus.ConnectFailure)
            {
                job.Add("errorMesg", "上传失败，未能在传输级联系到远程服务点！");
            }
            if (ex.Status == WebExceptionStatus.ReceiveFailure)
            {
                job.Add("errorMesg", "上传失败，没有从远程服务器接收到完整响应！");
            }
            if (ex.Status == WebExceptionStatus.SendFailure)
            {
                job.Add("errorMesg", "上传失败，未能将完整请求发送到远程服务器！");
            }
            if (ex.Status == WebExceptionStatus.PipelineFailure)
            {
                job.Add("errorMesg", "上传失败，连接未接收到响应即被关闭！");
            }
            if (ex.Status == WebExceptionStatus.RequestCanceled)
            {
                job.Add("errorMesg", "上传失败，请求被取消或者发生了不可分类的错误！");
            }
            if (ex.Status == WebExceptionStatus.ProtocolError)
            {
                job.Add("errorMesg", "上传失败，协议错误！");
            }
            if (ex.Status == WebExceptionStatus.ConnectionClosed)
            {
                job.Add("errorMesg", "上传失败，连接被过早关闭！");
            }
            if (ex.Status == WebExceptionStatus.TrustFailure)
            {
                job.Add("errorMesg", "上传失败，未能验证服务器证书！");
            }
            if (ex.Status == WebExceptionStatus.SecureChannelFailure)
            {
                job.Add("errorMesg", "上传失败，使用 SSL 建立连接时发生错误！");
            }

            if (ex.Status == WebExceptionStatus.ServerProtocolViolation)
            {
                job.Add("errorMesg", "上传失败，此服务器响应不是有效的 HTTP 响应！");
            }
            if (ex.Status == WebExceptionStatus.KeepAliveFailure)
            {
                job.Add("errorMesg", "上传失败，指定 Keep-alive 标头的请求连接被意外关闭！");
            }
            if (ex.Status == WebExceptionStatus.Pending)
            {
                job.Add("errorMesg", "上传失败，内部异步请求挂起！");
            }
            if (ex.Status == WebExceptionStatus.Timeout)
            {
                job.Add("errorMesg", "上传失败，在请求的超时期限内未收到任何响应！");
            }
            if (ex.Status == WebExceptionStatus.ProxyNameResolutionFailure)
            {
                job.Add("errorMesg", "上传失败，名称解析服务未能解析代理主机名！");
            }
            if (ex.Status == WebExceptionStatus.UnknownError)
            {
                job.Add("errorMesg", "上传失败，发生未知类型的异常！");
            }
            if (ex.Status == WebExceptionStatus.MessageLengthLimitExceeded)
            {
                job.Add("errorMesg", "上传失败，当发送请求或从服务器接收响应时，会接收到超出指定限制的消息！");
            }
            if (ex.Status == WebExceptionStatus.CacheEntryNotFound)
            {
                job.Add("errorMesg", "上传失败，未找到指定的缓存项！");
            }
            if (ex.Status == WebExceptionStatus.RequestProhibitedByCachePolicy)
            {
                job.Add("errorMesg", "上传失败，缓存策略不允许该请求！");
            }
            if (ex.Status == WebExceptionStatus.RequestProhibitedByProxy)
            {
                job.Add("errorMesg", "上传失败，代理不允许此请求！");
            }
            logger.Error("上传失败，loaclFilepath："+loaclFilepath);
            logger.Error("上传失败，objectKey："+objectKey);
            logger.Error("异常信息："+job.ToString());
            return job;
        }

        /// <summary>
        /// 上传错误日志到阿里云中
        /// </summary>
        /// <param name="localFilePath"></param>
        /// <param name="errorLog"></param>
        /// <param name="error_type"></param>
        public void uploadErrorLog(String localFilePath, String errorLog, String error_type)
        {
            try
            {
                // The object name uses the file's MD5. If hashing yields an empty string, the path
                // is used instead, with backslashes turned into dots and colons dropped, so
                // C:\docs\a.txt becomes C.docs.a.txt.
                string md5 = HashFileUtil.HashFile(localFilePath, HashFileUtil.Md5Type);
                if ("".Equals(md5))
                {
                    md5 = localFilePath.Replace("\\", ".");
                    md5 = md5.Replace(":", "");
                }
                // error_type is appended directly after the hash, so one file can have a separate
                // log per error type, for example one for 'notexist' and one for 'inuse'.
                String key = "trans_error_log/upload/" + ConstOperation.User_Id + "/" + md5 + error_type + ".txt";
                try
                {
                    // If the object's metadata can be read, a log for this file and error type
                    // already exists and nothing is written. Only a failing metadata call lets a
                    // new log through, so each key is written once.
                    ObjectMetadata metadata = ossclient.GetObjectMetadata(OSSTrans.bucketName, key);
                    long size = metadata.ContentLength;
                    if (size >= 0)
                    {
                        return;
                    }

                }
                catch (Exception ex)
                {
                    //文件不存在，什么都不用做
                }
                byte[] buffer = Encoding.UTF8.GetBytes(errorLog);
                //Create memory stream out of string buffer
                System.IO.MemoryStream stream = new System.IO.MemoryStream(buffer);
                ossclient.PutObject(OSSTrans.bucketName, key,stream);//第二个参数为标签 （文件文件结构中的目录）唯一性
            }
            catch (Exception ex)
            {
                // Any failure, including one from hashing, is only logged locally and never
                // reaches the caller.
                logger.Error("上传的错误日志上传到阿里云失败，错误日志："+errorLog);
            }
        }



        /// <summary>
        /// 上传错误信息到阿里云中
        /// </summary>
        /// <param name="errorLog"></param>
        public void uploadErrorInfo(String errorLog)
        {
            try
            {
                DateTime t1 = DateTime.Now;
                // The key uses the local time down to milliseconds, a 17-digit name. Unlike
                // uploadErrorLog, it is not checked for an existing object before writing.
                String key = "trans_error_log/upload/" + ConstOperation.User_Id + "/" + t1.ToString("yyyyMMddHHmmssfff") + ".txt";
               
                byte[] buffer = Encoding.UTF8.GetBytes(errorLog);
                //Create memory stream out of string buffer
                System.IO.MemoryStream stream = new System.IO.MemoryStream(buffer);
                ossclient.PutObject(OSSTrans.bucketName, key, stream);//第二个参数为标签 （文件文件结构中的目录）唯一性
            }
            catch (Exception ex)
            {
                logger.Error("上传的错误日志上传到阿里云失败，错误日志：" + errorLog);
            }
        }

        /// <summary>
        /// 上传下载错误日志到阿里云中
        /// </summary>
        /// <param name="key"></param>
        /// <param name="fileToDownload"></param>
        /// <param name="savefold"></param>
        /// <param name="errorMessage"></param>
        public void downloadErrorLog(String key, string fileToDownload, string savefold, string errorMessage)
        {
            try
            {
                // The name joins the fourth and fifth key segments without their extensions:
                // 'rdcustom/p/q/abc.docx/def.docx' gives 'abcdef'. A key with fewer than five
                // segments, or without a dot in either of those two, throws and ends in the local
                // log line below.
                String[] keys = key.Split('/');
                String name = keys[3].Substring(0, keys[3].LastIndexOf(".")) + keys[4].Substring(0, keys[4].LastIndexOf("."));
                String uploadkey = "trans_error_log/download/" + ConstOperation.User_Id + "/" + name + ".txt";
                try
                {

                    // As in uploadErrorLog, an existing log under this name stops the write, so
                    // only the first failure for each name is kept.
                    ObjectMetadata metadata = ossclient.GetObjectMetadata(OSSTrans.bucketName, uploadkey);
                    long size = metadata.ContentLength;
                    if (size >= 0)
                    {
                        return;
                    }
                }
                catch (Exception ex)
                {
                    //文件不存在，什么都不用做
                }
                StringBuilder buffer = new StringBuilder();
                // The stored text starts with the key, the target path and the temp folder,
                // followed by the caller's message.
                buffer.Append(String.Format("key: {0}; fileToDownload: {1}. \nsavefold:{2}\n", key, fileToDownload, savefold));
                buffer.Append(errorMessage);

                byte[] bufferByte = Encoding.UTF8.GetBytes(buffer.ToString());
                //Create memory stream out of string buffer
                System.IO.MemoryStream stream = new System.IO.MemoryStream(bufferByte);
                //Upload file onto OSS
                ossclient.PutObject(OSSTrans.bucketName, uploadkey, stream);
            }
            catch (Exception ex)
            {
                logger.Error("下载的错误日志上传到阿里云失败！");
            }
        }

        /// <summary>
        /// 实现分块下载
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="key"></param>
        /// <param name="FileToDownload"></param>
        /// <returns></returns>
        public JObject ossDownloadChunkedFile(string bucketName, string key, string fileToDownload, string savefold,String hashcode)
        {
            // status starts false and isExist starts true. Only the path that merges and, when a
            // hash is given, verifies the file sets status to true.
            JObject job = new JObject();
            job["status"] = false;
            job["isExist"] = true;
            job["exception"] = "";
            try
            {
                long objSize = 0;
                try
                {
                    // The size check runs before any local work. Any OssException here, not only a
                    // missing key, is reported as isExist false with a not-found message, after
                    // catchOssException has logged the real code.
                    ObjectMetadata metadata = ossclient.GetObjectMetadata(bucketName, key);
                    objSize = metadata.ContentLength;
                    // A negative ContentLength is handled the same way as a missing object.
                    if (objSize < 0)
                    {
                        job["status"] = false;
                        job["isExist"] = false;
                        job["exception"] = "文件不存在！";
                        String out_exception = "文件不存在！";
                        downloadErrorLog(key, fileToDownload, savefold, out_exception);
                        return job;
                    }
                }
                catch (Aliyun.OSS.Common.OssException ossEx)
                {
                    // catchOssException already writes a download error log under the same name,
                    // so the downloadErrorLog call below adds nothing when that write succeeded.
                    catchOssException(ossEx, key, fileToDownload, savefold);
                    job["status"] = false;
                    job["isExist"] = false;
                    job["exception"] = "文件不存在！";
                    String out_exception = "文件不存在！";
                    downloadErrorLog(key, fileToDownload, savefold, out_exception);
                    return job;
                }
                // Chunks land in savefold and are merged only when ossDownlaodFile reports every
                // chunk present.
                bool flag = ossDownlaodFile(bucketName, key, fileToDownload, savefold);
                if (flag)
                {
                    //fileInfo文件所在的文件夹即fileToDownload文件
                    string saveas = hebingFiles(savefold, fileToDownload);
                    // hebingFiles returns the target path on success and an empty string on
                    // failure, so this existence test covers both a failed merge and an empty
                    // chunk folder.
                    if (Alphaleonis.Win32.Filesystem.File.Exists(saveas))
                    {
                        // The hash compared here uses HashFileUtil.HashType, not the Md5Type used
                        // for upload keys, so the caller's hashcode has to be of that kind. On a
                        // mismatch the merged file is deleted and savefold is left in place.
                        if (!String.IsNullOrEmpty(hashcode))
                        {
                            //比对hashcode
                            string localhashlocalhash = HashFileUtil.HashFile(fileToDownload, HashFileUtil.HashType);
                            //比对上传文件的HASH码与原文件的HASH码
                            if (string.Compare(localhashlocalhash, hashcode) != 0)
                            {
                                try
                                {
                                    Alphaleonis.Win32.Filesystem.File.Delete(fileToDownload);
                                }
                                catch (Exception ex)
                                {
                                    logger.Error("[下载文件的hashcode与云端不一致时删除本地下载的文件失败]：" + ex);
                                }
                                job["status"] = false;
                                job["exception"] = DownloadError + ":下载的文件与云端文件 hashcode 不一致！";
                                String out_exception = "下载的文件与云端文件 hashcode 不一致！";
                                downloadErrorLog(key, fileToDownload, savefold, out_exception);
                                return job;
                            }
                        }
                        try
                        {
                            // The chunk folder is removed only after a merge that passed any hash
                            // check. Errors from the deletion are ignored, and the result is still
                            // success.
                            Alphaleonis.Win32.Filesystem.Directory.Delete(savefold, true);
                        }
                        catch (Exception ex)
                        {

                        }
                        job["status"] = true;
                        return job;
                    }
                    else
                    {
                        //文件不存在
                        job["status"] = false;
                        // Reached when the merge produced no file at the target path; the chunk
                        // folder is kept.
                        job["exception"] = CombineError;
                        String out_exception = "下载成功后，对比hashcode时文件不存在！";
                        downloadErrorLog(key, fileToDownload, savefold, out_exception);
                        return job;
                    }
                }
                else
                {
                    // Failed or cancelled chunk downloads leave savefold as it is. ossDownlaodFile
                    // skips chunk files already at full length, so a later call with the same
                    // folder would reuse them.
                    job["status"] = false;
                    job["exception"] = DownloadError;
                    return job;
                }
            }
            catch (Exception ex)
            {
                logger.Error(String.Format("[ossDownloadChunkedFile] key: {0}; fileToDownload: {1}. \nsavefold:{2}", key, fileToDownload, savefold), ex);

                job["status"] = false;
                // The full exception text goes back in the exception field and is also stored
                // through downloadErrorLog.
                job["exception"] = ex.ToString();
                downloadErrorLog(key, fileToDownload, savefold, ex.ToString());
                return job;
            }
        }

        /// <summary>
        /// 阿里云分块下载
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="key"></param>
        /// <param name="fileToDownload"></param>
        /// <param name="savefold"></param>
        /// <returns></returns>
        public bool ossDownlaodFile(string bucketName, string key, string fileToDownload, string savefold)
        {
            try
            {
                // glo_down_SizeChunk, 4 MiB by default, sets the range length for every chunk but
                // the last.
                long chunkSize = glo_down_SizeChunk;
                if (!Alphaleonis.Win32.Filesystem.Directory.Exists(savefold))
                {
                    Alphaleonis.Win32.Filesystem.Directory.CreateDirectory(savefold);
                }
                string doctype = Doc.getDocType(fileToDownload);

                ObjectMetadata metadata = ossclient.GetObjectMetadata(bucketName, key);
                long objSize = metadata.ContentLength;

                // The size is read again here and becomes glo_down_allsize, the divisor used by
                // getDownloadProcess.
                glo_down_allsize = objSize;
                int partCount = CalPartCount(objSize, chunkSize);//获取文件分块数 objSize总大小，chunkSize一块的大小
                oss_glo_down_ChunkList = new List<long[]>();//分块下载需要开始结束的位置
                for (int i = 0; i < partCount; i++)
                {
                    long startPos = chunkSize * i;
                    // Ranges are inclusive. For 10,000,000 bytes in 4,194,304-byte chunks they are
                    // 0..4,194,303, 4,194,304..8,388,607 and 8,388,608..9,999,999. A zero-length
                    // object gets the single range 0..-1.
                    long endPos = (chunkSize * i) + ((chunkSize < objSize - startPos) ? chunkSize : (objSize - startPos)) - 1;
                    long[] pos = new long[2];
                    pos[0] = startPos;
                    pos[1] = endPos;
                    oss_glo_down_ChunkList.Add(pos);
                }

                int count = 0;

                // A new pool is built for each call and sized by glo_down_MaxThread.
                downloadPool = new ExThreadPool(glo_down_MaxThread);
                for (var i = 0; i < oss_glo_down_ChunkList.Count; i++)
                {
                    // count is the 1-based chunk number used for file names, so it always equals i
                    // + 1.
                    count++;
                    long[] pos = oss_glo_down_ChunkList[i];
                    var from_byte = pos[0];
                    var to_byte = pos[1];
                    //文件名称
                    string fileName = parseNames(count.ToString()) + "."+ doctype;
                    // Chunk file names come from the chunk number through parseNames plus the
                    // target's type, for example '1000001.docx'. Ordinal order of the names is
                    // therefore chunk order, which hebingFiles relies on.
                    string thisFilepath = Alphaleonis.Win32.Filesystem.Path.Combine(savefold, fileName);
                    
                    //已有数据不进行下载
                    bool isNeedDown = false;
                    // An existing chunk file is accepted when its length equals the range length,
                    // and its bytes count toward progress at once. Any other length triggers a new
                    // download, which overwrites the file.
                    if (Alphaleonis.Win32.Filesystem.File.Exists(thisFilepath))
                    {                        
                        Alphaleonis.Win32.Filesystem.FileInfo fi = new Alphaleonis.Win32.Filesystem.FileInfo(thisFilepath);
                        var fileLen = long.Parse(fi.Length.ToString());
                        var byteLen = to_byte - from_byte + 1;
                        if (byteLen == fileLen)
                        {
                            glo_down_currentsize += fileLen;
                            DownLoadReport();
                            isNeedDown = false;
                        }
                        else
                        {
                            isNeedDown = true;
                        }
                               
                    }
                    else
                    {
                        isNeedDown = true;
                    }     
            
                    if (isNeedDown)
                    {
                        // Each queued job carries everything downOssPartData needs as JSON values,
                        // so the pool threads share no other per-chunk state.
                        JObject job = new JObject();
                        job.Add("temppath", thisFilepath);
                        job.Add("from_byte", from_byte);
                        job.Add("to_byte", to_byte);
                        job.Add("objectKey", key);
                        job.Add("bucketName", bucketName);
                        downloadPool.addThread(new ParameterizedThreadStart(downOssPartData), job);
                    }
                }

                // The wait polls every 200 ms. Cancel returns false at once, while the pool
                // threads stop at their next cancel check.
                downloadPool.startPool();//启动线程池
                //等待下载结果
                while (true)
                {
                    if (glo_down_iscancel)
                        return false;
                    if (downloadPool.isAlive())
                    {
                        Thread.Sleep(200);
                    }
                    else
                    {
                        // A cancel that arrives as the last thread ends is still reported as
                        // failure, before the chunk files are counted.
                        if (glo_down_iscancel)
                            return false;
                        // A chunk that gave up left no file, so the download succeeded only when
                        // every chunk is in savefold.
                        return Alphaleonis.Win32.Filesystem.Directory.GetFiles(savefold).Length == partCount;
                    }
                }
            }
            catch (Aliyun.OSS.Common.OssException ossEx)
            {
                // OSS errors from the setup calls above are logged and stored in the error log by
                // catchOssException.
                catchOssException(ossEx, key, fileToDownload, savefold);
                return false;
            }
            catch (WebException netEx)
            {
                // Builds 'WebExceptionCode:' with the status and a comma, followed by the matching
                // message. A status not tested below leaves only the code.
                string errorInfo = "WebExceptionCode:" + netEx.Status.ToString() + ",";
                if (netEx.Status == WebExceptionStatus.NameResolutionFailure)
                {
                    errorInfo += "下载失败，名称解析服务未能解析主机名！";
                }
                if (netEx.Status == WebExceptionStatus.ConnectFailure)
                {
                    errorInfo += "下载失败，未能在传输级联系到远程服务点！";
                }
                if (netEx.Status == WebExceptionStatus.ReceiveFailure)
                {
                    errorInfo += "下载失败，没有从远程服务器接收到完整响应！";
                }
                if (netEx.Status == WebExceptionStatus.SendFailure)
                {
                    errorInfo += "下载失败，未能将完整请求发送到远程服务器！";
                }
                if (netEx.Status == WebExceptionStatus.PipelineFailure)
                {
                    errorInfo += "下载失败，连接未接收到响应即被关闭！";
                }
                if (netEx.Status == WebExceptionStatus.RequestCanceled)
                {
                    errorInfo += "下载失败，请求被取消或者发生了不可分类的错误！";
                }
                if (netEx.Status == WebExceptionStatus.ProtocolError)
                {
                    errorInfo += "下载失败，协议错误！";
                }
                if (netEx.Status == WebExceptionStatus.ConnectionClosed)
                {
                    errorInfo += "下载失败，连接被过早关闭！";
                }
                if (netEx.Status == WebExceptionStatus.TrustFailure)
                {
                    errorInfo += "下载失败，未能验证服务器证书！";
                }
                if (netEx.Status == WebExceptionStatus.SecureChannelFailure)
                {
                    errorInfo += "下载失败，使用 SSL 建立连接时发生错误！";
                }

                if (netEx.Status == WebExceptionStatus.ServerProtocolViolation)
                {
                    errorInfo += "下载失败，此服务器响应不是有效的 HTTP 响应！";
                }
                if (netEx.Status == WebExceptionStatus.KeepAliveFailure)
                {
                    errorInfo += "下载失败，指定 Keep-alive 标头的请求连接被意外关闭！";
                }
                if (netEx.Status == WebExceptionStatus.Pending)
                {
                    errorInfo += "下载失败，内部异步请求挂起！";
                }
                if (netEx.Status == WebExceptionStatus.Timeout)
                {
                    errorInfo += "下载失败，在请求的超时期限内未收到任何响应！";
                }
                if (netEx.Status == WebExceptionStatus.ProxyNameResolutionFailure)
                {
                    errorInfo += "下载失败，名称解析服务未能解析代理主机名！";
                }
                if (netEx.Status == WebExceptionStatus.UnknownError)
                {
                    errorInfo += "下载失败，发生未知类型的异常！";
                }
                if (netEx.Status == WebExceptionStatus.MessageLengthLimitExceeded)
                {
                    errorInfo += "下载失败，当发送请求或从服务器接收响应时，会接收到超出指定限制的消息！";
                }
                if (netEx.Status == WebExceptionStatus.CacheEntryNotFound)
                {
                    errorInfo += "下载失败，未找到指定的缓存项！";
                }
                if (netEx.Status == WebExceptionStatus.RequestProhibitedByCachePolicy)
                {
                    errorInfo += "下载失败，缓存策略不允许该请求！";
                }
                if (netEx.Status == WebExceptionStatus.RequestProhibitedByProxy)
                {
                    errorInfo += "下载失败，代理不允许此请求！";
                }
                // The text is logged twice, once on its own and once with the key and paths plus
                // the exception, and then stored through downloadErrorLog.
                logger.Error(errorInfo);
                logger.Error(String.Format("[ossDownlaodFile] oss分块下载失败 key: {0}; fileToDownload: {1}. \nsavefold:{2}", key, fileToDownload, savefold), netEx);
                downloadErrorLog(key, fileToDownload, savefold, errorInfo);
                return false;
            }
            catch (Exception ex)
            {
                logger.Error(String.Format("[ossDownlaodFile] oss分块下载失败,OtherException, key: {0}; fileToDownload: {1}. \nsavefold:{2}", key, fileToDownload, savefold), ex);
                downloadErrorLog(key, fileToDownload, savefold, ex.ToString());
                return false;
            }

        }



        /// <summary>
        /// 捕获OSS下载异常，并打印日志
        /// </summary>
        /// <param name="osse"></param>
        public void catchOssException(Aliyun.OSS.Common.OssException osse, String key, string fileToDownload, string savefold)
        {
            // Starts from 'OssErrorCode:', the code and a comma, then appends the message for the
            // listed codes; an unlisted code keeps only this prefix.
            String errorInfo = "OssErrorCode:" + osse.ErrorCode + ",";
            switch (osse.ErrorCode)
            {
                case "InvalidDigest":
                    errorInfo += "下载失败，无效的摘要！";
                    break;
                case "EntityTooLarge":
                    errorInfo += "下载失败，实体太大！";
                    break;
                case "RequestTimeTooSkewed":
                    errorInfo += "下载失败，本机时间与服务器时间相差超过15分钟！";
                    break;
                case "RequestTimeout":
                    errorInfo += "下载失败，网络请求时间超时！";
                    break;
                case "AccessDenied":
                    errorInfo += "下载失败，访问被拒绝！";
                    break;
                case "BucketAlreadyExists":
                    errorInfo += "下载失败，Bucket已经存在！";
                    break;
                case "BucketNotEmtpy":
                    errorInfo += "下载失败，Bucket不为空！";
                    break;
                case "EntityTooSmall":
                    errorInfo += "下载失败，实体过小！";
                    break;
                case "FieldItemTooLong":
                    errorInfo += "下载失败，Post 请求中表单域过大！";
                    break;
                case "FileGroupTooLarge":
                    errorInfo += "下载失败，文件组过大！";
                    break;
                case "FilePartInterity":
                    errorInfo += "下载失败，文件 Part 已改变！";
                    break;
                case "FilePartNotExist":
                    errorInfo += "下载失败，文件 Part 不存在！";
                    break;
                case "FilePartStale":
                    errorInfo += "下载失败，文件 Part 过时！";
                    break;
                case "IncorrectNumberOfFilesInPOSTRequest":
                    errorInfo += "下载失败，Post 请求中文件个数非法！";
                    break;
                case "InternalError":
                    errorInfo += "下载失败，OSS内部错误！";
                    break;
                case "InvalidAccessKeyId":
                    errorInfo += "下载失败，Access ID不存在！";
                    break;
                case "InvalidArgument":
                    errorInfo += "下载失败，参数格式错误！";
                    break;
                case "InvalidBucketName":
                    errorInfo += "下载失败，无效的Bucket名字！";
                    break;
                case "InvalidEncryptionAlgorithmError":
                    errorInfo += "下载失败，指定的熵编码加密算法错误！";
                    break;
                case "InvalidLinkName":
                    errorInfo += "下载失败，Object Link 与指向的 Object 同名！";
                    break;
                case "InvalidObjectName":
                    errorInfo += "下载失败，无效的Object名字！";
                    break;
                case "InvalidPart":
                    errorInfo += "下载失败，无效的 Part！";
                    break;
                case "InvalidPartOrder":
                    errorInfo += "下载失败，无效的 Part 顺序！";
                    break;
                case "InvalidPolicyDocument":
                    errorInfo += "下载失败，无效的 Policy 文档！";
                    break;
                case "InvalidTargetBucketForLogging":
                    errorInfo += "下载失败，Logging 操作中有无效的目标 bucket！";
                    break;
                case "LinkPartNotExist":
                    errorInfo += "下载失败，Object Link 中指向的 Object 不存在！";
                    break;
                case "MalformedPOSTRequest":
                    errorInfo += "下载失败，Post 请求的 body 格式非法！";
                    break;
                case "MalformedXML":
                    errorInfo += "下载失败，XML格式非法！";
                    break;
                case "MaxPOSTPreDataLengthExceededError":
                    errorInfo += "下载失败，Post 请求上传文件内容之外的 body过大！";
                    break;
                case "MethodNotAllowed":
                    errorInfo += "下载失败，不支持的方法！";
                    break;
                case "MissingArgument":
                    errorInfo += "下载失败，缺少参数！";
                    break;
                case "MissingContentLength":
                    errorInfo += "下载失败，缺少内容长度！";
                    break;
                case "NoSuchBucket":
                    errorInfo += "下载失败，Bucket不存在！";
                    break;
                case "NoSuchCORSConfiguration":
                    errorInfo += "下载失败，CORS规则不存在！";
                    break;
                case "NoSuchKey":
                    errorInfo += "下载失败，文件不存在！";//OSS中的 Key不存在
                    break;
                case "NoSuchUpload":
                    errorInfo += "下载失败，Multipart Upload ID不存在！";
                    break;
                case "NoSuchWebsiteConfiguration":
                    errorInfo += "下载失败，源Bucket未设置静态网站托管功能！";
                    break;
                case "NotImplemented":
                    errorInfo += "下载失败，无法处理的方法！";
                    break;
                case "NotModified":
                    errorInfo += "下载失败，304未修改！";
                    break;
                case "ObjectLinkTooLarge":
                    errorInfo += "下载失败，Object Link 中 Object 个数过多！";
                    break;
                case "PreconditionFailed":
                    errorInfo += "下载失败，预处理错误！";
                    break;
                case "RequestIsNotMultiPartContent":
                    errorInfo += "下载失败，Post 请求 content-type 非法！";
                    break;
                case "SignatureDoesNotMatch":
                    errorInfo += "下载失败，签名错误！";
                    break;
                case "TooManyBuckets":
                    errorInfo += "下载失败，用户的Bucket数目超过限制！";
                    break;
                default:
                    break;
            }
            // The log lines include OSS's request and host ids, and the short text is stored
            // through downloadErrorLog, which writes once per name.
            logger.Error(errorInfo);
            logger.Error(String.Format("[ossDownlaodFile] key: {0}; fileToDownload: {1}. \nsavefold:{2}", key, fileToDownload, savefold));
            logger.Error(string.Format("[ossDownlaodFile] Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                osse.ErrorCode, osse.Message, osse.RequestId, osse.HostId), osse);
            downloadErrorLog(key, fileToDownload, savefold, errorInfo);
        }

        /// <summary>
        /// 线程方式 单个线程下载一块
        /// </summary>
        /// <param name="obj"></param>
        public void downOssPartData(Object obj)
        {
            // A job started after cancel returns before sending any request, so the queued chunks
            // finish quickly.
            if (glo_down_iscancel)
            {
                return;
            }
            JObject job = obj as JObject;
            // The values written into the JSON by ossDownlaodFile are read back as strings and
            // parsed to long below.
            String temppath = job["temppath"].ToString();
            String fromByte = job["from_byte"].ToString();
            String toByte = job["to_byte"].ToString();
            String objectKey = job["objectKey"].ToString();
            String bucketName = job["bucketName"].ToString();

            long from_byte = long.Parse(fromByte);
            long to_byte = long.Parse(toByte);
            // Retries the same range with a one-second pause while getObject returns ErrorInfo,
            // 5 times at most; a chunk that still fails leaves no file. Cancelling makes
            // getObject return "cancel" at its next read.
            int retryCountMax = 5;
            while (true)
            {
                // Each attempt reopens the chunk file from the start, so a retry never appends to
                // the bytes of a failed attempt.
                string downRet = getObject(from_byte, to_byte, temppath, bucketName, objectKey);
                if (downRet.Equals(ErrorInfo) && retryCountMax-- > 0)
                {
                    Thread.Sleep(1000);
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// 向oss获取文件块，下载到本地为姓名区间 savepath！
        /// </summary>
        /// <returns></returns>
        public string getObject(long startPos, long endPos, string fileToDownload, string bucketName, string fileKey)
        {
            GetObjectRequest request = null;
            OssObject ossObject = null;
            System.IO.Stream content = null;
            System.IO.FileStream fs = null;

            long down_filesize = 0;
            try
            {
                request = new GetObjectRequest(bucketName, fileKey);
                // SetRange takes an inclusive end, so the request returns endPos - startPos + 1
                // bytes. ossDownlaodFile compares an existing chunk file against that same length.
                request.SetRange(startPos, endPos);
                ossObject = ossclient.GetObject(request);
                content = ossObject.Content;

                //每次缓存读写的大小
                byte[] buffer = new byte[1024 * 64];
                // FileMode.Create truncates any partial chunk left at this path.
                fs = Alphaleonis.Win32.Filesystem.File.Open(fileToDownload, FileMode.Create, FileAccess.ReadWrite);

                int readLength = 0;
                do
                {
                    // Returning here runs the finally block, which closes both streams and deletes
                    // the partial chunk file because the cancel flag is set.
                    if (glo_down_iscancel)
                    {
                        return "cancel";
                    }
                    // Each read is written, flushed and added to the shared progress at once. The
                    // loop ends after a read of 0 bytes, which writes nothing.
                    readLength = content.Read(buffer, 0, buffer.Length);

                    fs.Write(buffer, 0, readLength);
                    fs.Flush();
                    down_filesize += readLength;
                    glo_down_currentsize += readLength;
                    DownLoadReport();

                } while (readLength > 0);

            }
            catch (Exception ex)
            {
                try
                {
                    if (fs != null)
                    {
                        fs.Close();
                    }
                    if (content != null)
                    {
                        content.Close();
                    }
                }
                catch (Exception e)
                {

                }
                //把失败的文件进度 回拉 因为外面已经提前根据对应的文件块里文件大小报告过进度了
                glo_down_currentsize -= down_filesize;
                DownLoadReport();
                // The partial file is deleted, so the final file count in savefold does not
                // include a broken chunk and a retry starts from an empty file.
                Alphaleonis.Win32.Filesystem.File.Delete(fileToDownload);
                logger.Error("oss下载块文件时出错" + ex.Message.ToString());
                return ErrorInfo;
            }
            finally
            {
                try
                {
                    if (fs != null)
                    {
                        fs.Close();
                    }
                    if (content != null)
                    {
                        content.Close();
                    }
                }
                catch (Exception e)
                {

                }
                // A cancel that arrives after the last read still removes the finished chunk, so
                // the file count in ossDownlaodFile falls short.
                if (glo_down_iscancel)
                {
                    Alphaleonis.Win32.Filesystem.File.Delete(fileToDownload);
                }
            }

            // downOssPartData ignores both 'true' here and 'cancel' above, since it retries only
            // on ErrorInfo.
            return "true";
        }

        /// <summary>
        /// 获取文件总块块数量
        /// </summary>
        /// <param name="fileLength"></param>
        /// <param name="partSize"></param>
        /// <returns></returns>
        private static int CalPartCount(long fileLength, long partSize)
        {
            // An empty object still counts as one part, so ossDownlaodFile plans one chunk for it.
            if (fileLength == 0)
            {
                return 1;
            }

            // Ceiling division: 10,000,000 bytes with 4,194,304-byte parts gives 2, plus 1 for the
            // remainder, so 3.
            int partCount = (int)(fileLength / partSize);
            if (fileLength % partSize != 0)
            {
                partCount++;
            }

            return partCount;
        }

        /// <summary>
        /// + 右对齐整数，用0补齐左侧长度不足六位，得到姓名数 
        /// </summary>
        /// <param name="numbers"></param>
        /// <returns></returns>
        public static string parseNames(string numbers)
        {

            int length = numbers.Length;
            // Keeps the first 7 minus length characters of qianStr and appends the number: '12'
            // gives '10000' plus '12', which is '1000012'. A seven-digit number gets no prefix,
            // and a longer one makes Substring throw.
            return qianStr.Substring(0, qianStr.Length - length) + numbers;
        }

        /// <summary>
        /// 合并文件 	foldpath:临时文件夹路径，saveas：文件保存路径
        /// </summary>
        /// <param name="foldpath"></param>
        /// <param name="saveas"></param>
        /// <returns></returns>
        public string hebingFiles(string foldpath, string saveas)
        {
            try
            {
                // The target's folder is created first. Failures here are ignored, and they show
                // up later when File.Create fails.
                Alphaleonis.Win32.Filesystem.FileInfo fi = new Alphaleonis.Win32.Filesystem.FileInfo(saveas); //要合并的文件
                if (!fi.Directory.Exists)
                {
                    fi.Directory.Create();
                }
            }
            catch (Exception ex)
            {

            }
            // Only top-level files are taken. An empty folder returns an empty string, which
            // ossDownloadChunkedFile reads as a merge failure.
            String[] ls = Alphaleonis.Win32.Filesystem.Directory.GetFiles(foldpath, "*", System.IO.SearchOption.TopDirectoryOnly);
            if (ls == null || ls.Length == 0)
            {
                return "";
            }
            // Ordinal sort on the full paths. The folder part is the same for every file, so the
            // order is that of the seven-character chunk names.
            Array.Sort(ls, StringComparer.Ordinal);
            FileStream fc = null;
            try
            {
                // File.Create overwrites any existing file at saveas, so a stale earlier result is
                // replaced.
                fc = Alphaleonis.Win32.Filesystem.File.Create(saveas);
                String temppath = "";
                // Chunks are appended in name order, which is chunk order. Every file at the top
                // level of the folder is merged, so the folder must hold only this download's
                // chunk files, named by parseNames. Any other file would end up inside the result.
                foreach (String f in ls)//按顺序将每一个文件的大小合并成大文件
                {
                    // ls already holds full paths from GetFiles, which are opened in order as they
                    // are.
                    temppath = Alphaleonis.Win32.Filesystem.Path.Combine(foldpath, f);
                    int readLength = 0;
                    FileStream fs = null;
                    BinaryReader br = null;
                    try
                    {

                        fs = Alphaleonis.Win32.Filesystem.File.Open(temppath, FileMode.Open, FileAccess.Read);
                        br = new BinaryReader(fs);
                        //每次缓存读写的大小 
                        byte[] buffer = new byte[1024 * 1024];
                        // Copied through a 1 MiB buffer until Read returns 0.
                        while ((readLength = br.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            fc.Write(buffer, 0, readLength);
                        }

                    }
                    catch (Exception ex)
                    {
                        logger.Error("[hebingFiles]",ex);
                        // A failed chunk read abandons the merge and returns an empty string; the
                        // partly written saveas stays on disk.
                        return "";
                    }
                    finally
                    {
                        try
                        {
                            if (br != null)
                            {
                                br.Close();
                            }
                            if (fs != null)
                            {
                                fs.Close();
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // Failures outside the per-chunk handling, such as from File.Create, also yield an
                // empty string.
                return "";
            }
            finally
            {
                try
                {
                    if (fc != null)
                    {
                        fc.Close();
                    }
                }
                catch (Exception ex)
                {

                }
            }
            // Returns the same saveas path it was given, so callers can test it with File.Exists.
            return saveas;

        }

        /// <summary>
        /// 得到上传速度
        /// </summary>
        /// <returns></returns>
        public string getUplaodSpeed(long old_upload_currentsize)
        {

            // Gives the bytes done since the caller's earlier sample, formatted by
            // ToolUtils.formatSize with '/S' appended. It reads as a per-second rate only when the
            // caller samples once per second.
            string res = ToolUtils.formatSize(glo_upload_currentsize - old_upload_currentsize) + "/S";
            return res;
        }

        /// <summary>
        /// 得到上传速度转化格式 GetTransFormNetSpeed
        /// </summary>
        /// <returns></returns>
        public string getTransFormUplaodSpeed()
        {
            // Formats glo_upload_speedsize the same way as getUplaodSpeed, without any
            // subtraction.
            string res = ToolUtils.formatSize(glo_upload_speedsize) + "/S";
            return res;
        }


        /// <summary>
        /// 得到上传进度
        /// </summary>
        /// <returns></returns>
        public int getUploadProcess()
        {
            double process = 0.0;
            // While nothing is done the ratio stays 0, which also avoids dividing while the total
            // is still 0.
            if (glo_upload_currentsize > 0)
            {
                process = Convert.ToDouble(glo_upload_currentsize) / Convert.ToDouble(glo_upload_allsize);
            }
            int uploadRatio = 0;
            // The '0%' format multiplies by 100 and rounds, and the last character, the percent
            // sign, is cut off: 0.456 becomes '46%' and then 46. Values of 100 or more are
            // reported as 100.
            String fProcess = process.ToString("0%");
            fProcess = fProcess.Substring(0, fProcess.Length - 1);
            uploadRatio = int.Parse(fProcess) >= 100 ? 100 : int.Parse(fProcess);
            return uploadRatio;
        }

        /// <summary>
        /// 得到下载进度
        /// </summary>
        /// <returns></returns>
        public int getDownloadProcess()
        {
            double process = 0.0;
            if (glo_down_currentsize > 0)
            {
                // glo_down_allsize is set by ossDownlaodFile before any chunk bytes are counted,
                // so the divisor is the object size once progress starts.
                process = Convert.ToDouble(glo_down_currentsize) / Convert.ToDouble(glo_down_allsize);
            }
            int uploadRatio = 0;
            String fProcess = process.ToString("0%");
            fProcess = fProcess.Substring(0, fProcess.Length - 1);
            // Same rounding as the upload version, but without the cap at 100.
            uploadRatio = int.Parse(fProcess);
            return uploadRatio;
        }

        /// <summary>
        /// 得到下载速度
        /// </summary>
        /// <returns></returns>
        public string getDownloadSpeed(long old_download_currentsize)
        {
            // Same sampling rule as getUplaodSpeed, applied to the download counter that the pool
            // threads update.
            string res = ToolUtils.formatSize(glo_down_currentsize - old_download_currentsize) + "/S";
            return res;
        }

        /// <summary>
        /// 取消上传，改变取消标记，中断上传
        /// </summary>
        public void cancelUpload()
        {
            Console.WriteLine("我已经取消了 this.cancelUpload=========");
            // Only sets the flag. The upload worker checks it before each part attempt, and the
            // waiting loop in ossUploadFile checks it every 200 ms.
            this.glo_upload_iscancel = true;
        }

        /// <summary>
        /// 取消下载，改变取消标记，中断下载
        /// </summary>
        public void cancelDownload()
        {
            Console.WriteLine("我已经取消了 this.cancelDownload =========");
            // The download wait loop, each queued chunk job, and each 64 KiB read in getObject
            // check this flag.
            this.glo_down_iscancel = true;
        }

        /// <summary>
        /// 进度 下载报告进度
        /// </summary>
        private void DownLoadReport()
        {
            // Runs on the calling thread, which is a pool thread when called from getObject, so
            // the handler cannot assume it is on the UI thread.
            if (onReportProgress != null)
            {
                int process = getDownloadProcess();
                onReportProgress(process);
            }
        }

        /// <summary>
        /// Called from the upload worker for skipped parts and from the waiting loop in
        /// ossUploadFile, always with the rounded and capped percentage.
        /// </summary>
        private void UpLoadReport()
        {
            if (onReportProgress != null)
            {
                int process = getUploadProcess();
                onReportProgress(process);
            }
        }

    }
}
