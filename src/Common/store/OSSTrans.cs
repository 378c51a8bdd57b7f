/*
 * Uploads and downloads single files to Alibaba Cloud OSS through an OssClient the caller passes
 * in, always using the shared static bucketName. PutObject skips keys that already exist and
 * returns a JSON status string. GetObject streams an object into a local file and returns false
 * when the key is missing or an error occurs.
 */
using Aliyun.OSS;
using Aliyun.OSS.Common;
using TorreLor.Message;
using TorreLor.Model;
using TorreLor.Utils;
using System;
using System.IO;
using System.Reflection;

namespace TorreLor.Client.Common.store
{
    class OSSTrans
    {
        // 上传文件
        public static string AccessKeyId = "YOUR_ACCESS_KEY_ID";
        public static string AccessKeySecret = "YOUR_ACCESS_KEY_SECRET";
        public static string Endpoint = "http://oss-cn-beijing.aliyuncs.com";
        /// <summary>
        /// Both methods read this shared static field at call time, and it starts empty.
        /// </summary>
        public static string bucketName = "";
        private static readonly ILogger logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());

        public string PutObject(OssClient ossclient, string fileToUpload, string objectKey)
        {
            Newtonsoft.Json.Linq.JObject result = new Newtonsoft.Json.Linq.JObject();
            try
            {
                // An existing key is never overwritten. A second upload to the same key does
                // nothing and still reports success.
                bool flag = ossclient.DoesObjectExist(bucketName, objectKey);
                if (!flag)
                {
                    ossclient.PutObject(bucketName, objectKey, fileToUpload);
                    Console.WriteLine("Put object succeeded");
                }
                result.Add("result", Store.success);
            }
            catch (Aliyun.OSS.Common.OssException ex)
            {
                logger.Error(string.Format("Put object failed, {0}", ex));
                result.Add("result", Store.ErrorInfo);
                // Only OSS service errors add errorCode; any other exception returns just the
                // error result.
                result.Add("errorCode", ex.ErrorCode);
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Put object failed, {0}", ex));
                result.Add("result", Store.ErrorInfo);
            }
            // Returns JSON text such as {"result": ...}, with errorCode added when OSS rejected
            // the request.
            return result.ToString();
        }

        /// <summary>
        /// 下载存储
        /// </summary>
        /// <param name="ossclient"></param>
        /// <param name="key"></param>
        /// <param name="fileToDownload"></param>
        public bool GetObject(OssClient ossclient, string key, string fileToDownload)
        {
            try
            {
                // A missing key returns false before any local file is created.
                bool flag = ossclient.DoesObjectExist(bucketName, key);
                if (!flag)
                {
                    return false;
                }
                OssObject obj = ossclient.GetObject(bucketName, key);
                using (Stream stream = obj.Content)
                {
                    // FileMode.Create replaces any existing file at the target path.
                    using (FileStream outputStream = Alphaleonis.Win32.Filesystem.File.Open(fileToDownload, FileMode.Create))
                    {
                        int bufferSize = 4096;
                        byte[] buffer = new byte[bufferSize];
                        do
                        {
                            // bufferSize is reused to hold the byte count of each read. The loop
                            // stops after Read returns 0, and that last pass writes zero bytes.
                            bufferSize = stream.Read(buffer, 0, bufferSize);
                            outputStream.Write(buffer, 0, bufferSize);
                        }
                        while (bufferSize != 0);
                    }
                }
                Console.WriteLine("Get object succeeded");
                return true;
            }
            catch (OssException ex)
            {
                // Logs the OSS error code, message, request ID and host ID, which identify the
                // failed request on the service side.
                logger.Error(string.Format("Failed with error code: {0}; Error info: {1},nRequestID:{2},tHostID:{3}",
                   ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId));
                return false;
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Failed with error info: {0}", ex));
                return false;
            }
        }
    }



}
