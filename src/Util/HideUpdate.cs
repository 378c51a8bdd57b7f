using TorreLor.Client.Common;
using TorreLor.Client.Forms;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace TorreLor.Client.Util
{
    /// <summary>
    /// 更新
    /// </summary>
    public class HideUpdate
    {
        /// <summary>
        /// 执行后台更新任务
        /// </summary>
        public void RunHideUpdate()
        {
            try
            {
                // An empty version string is sent when asking the server for update info.
                string resInfo = getUpdateInfo("");
                if (resInfo == null || resInfo.Length == 0)
                {
                    return;
                }
                JObject jsonObj = ToolUtils.getJsonObj(resInfo);
                // A missing field becomes "".
                string _downurl = jsonObj.Property("downurl") == null ? "" : jsonObj["downurl"].ToString();
                string _sys_version = jsonObj.Property("sys_version") == null ? "" : jsonObj["sys_version"].ToString();
                string _updateFileName = "";
                if (_downurl == null || _downurl.Length == 0)
                {
                    // Fallback when the server gives no URL. The 6 random characters make each
                    // request URL differ, and the local name comes from sys_version.
                    _downurl = "http://cloud.update-server.example/download_update.jsp?" + ToolUtils.getRandomString(6);
                    _updateFileName = "update_offical_" + _sys_version + ".zip";
                }
                else
                {
                    // The local name is the text after the last "/" of the URL, query string
                    // included, e.g. ".../pkg/v2.zip" gives "v2.zip".
                    _updateFileName = Doc.getFullName(_downurl);
                }

                string _updateFilePath = Global.getPath(_updateFileName);
                // The result is ignored. If the file already exists, nothing is downloaded.
                downloadFile(_downurl, _updateFilePath);
            }
            catch (Exception e)
            {
            }
        }

        #region
        /// <summary>
        /// 获取更新内容
        /// </summary>
        /// <param name="s_Version"></param>
        /// <returns></returns>
        public string getUpdateInfo(string s_Version)
        {
            // The request body is passed through ParamEncrypt and sent with a 10 s timeout.
            // Returns the datas field only on status 200, otherwise "".
            JObject _json = new JObject();
            _json.Add(ConstOperation.ParaModelName, "UpdateModel");
            _json.Add(ConstOperation.ParaModelMethod, "getUpdateInfoByVersion");
            _json.Add(ConstOperation.loginType, ConstOperation.loginTypeValue);
            _json.Add("sys_version", s_Version);
            string jsonStr = ToolUtils.ParamEncrypt(_json.ToString());
            try
            {
                string requestUrl = ConstOperation.getUrl();
                Request request = new Request();
                string response = request.submitRequest(requestUrl, Request.POST, jsonStr, 10000, ConstOperation.ParaTokenValue);

                string status = ToolUtils.getJson(response, ConstOperation.KeyOfStatus);
                if (status.Equals(ServerResultStatus.S200))
                {
                    string dataObjStr = ToolUtils.getJson(response, ConstOperation.KeyOfDatas);
                    return dataObjStr;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
              
                return "";
            }

        }
        #endregion
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url">文件路径</param>
        /// <param name="saveFileName">保存路径</param>
        /// <returns></returns>
        public static bool downloadFile(string url, string saveFileName)
        {
           
            try
            {
                // An existing file is taken as already downloaded and is never fetched again.
                if (Alphaleonis.Win32.Filesystem.File.Exists(saveFileName))
                {
                    return true;
                }
            }
            catch(Exception ex)
            {

            }
            Stream stream = null;
            try
            {
                //创建Web访问对象
                System.Net.HttpWebRequest myRequest = (HttpWebRequest)HttpWebRequest.Create(new Uri(url));
                // 判断是否需要使用代理
                if (FrmProxy.isOpenProxy)
                {
                    myRequest.UseDefaultCredentials = true;
                    myRequest.Proxy = Global.proxy;
                }
                else {
                    myRequest.Proxy = null;
                }

                myRequest.Timeout = 30000;
                myRequest.ReadWriteTimeout = 30000;

                System.Net.HttpWebResponse myResponse = (HttpWebResponse)myRequest.GetResponse();

                System.IO.Stream ReceiveStream = myResponse.GetResponseStream();
                //创建本地文件写入流
                stream = Alphaleonis.Win32.Filesystem.File.Open(saveFileName, FileMode.Create, FileAccess.ReadWrite);
                // Copies in 1 KB blocks until Read returns 0 at the end of the response.
                byte[] bArr = new byte[1024];

                int size = ReceiveStream.Read(bArr, 0, bArr.Length);
                while (size > 0)
                {
                    stream.Write(bArr, 0, size);
                    size = ReceiveStream.Read(bArr, 0, bArr.Length);
                }
                stream.Close();
                ReceiveStream.Close();
                return true;
            }
            catch (Exception requestEx)
            {
                try
                {
                    // The partial file is closed and removed so that a later call does not treat
                    // it as a finished download.
                    if (stream != null)
                    {
                        stream.Close();
                    }
                    Alphaleonis.Win32.Filesystem.File.Delete(saveFileName);
                    Alphaleonis.Win32.Filesystem.File.Delete(saveFileName);
                }
                catch (Exception ex)
                {
                }
                return false;
            }
        }
    }
}
