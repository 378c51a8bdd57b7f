// Stand-in for the service's server: GET /oss/<key> serves the object <key> of the bucket from the object-storage stand-in's
// folder ($OSS_LOCAL_ROOT, else oss-local in the temp directory), as the page reads chat images and avatars (OssChatMsgImageUrl, OssImageUrl).
using System;
using System.IO;
using System.Net;

namespace TorreLor.Server
{
    public partial class ServerHost
    {
        void ServeObject(HttpListenerContext ctx, string key)
        {
            string root = Environment.GetEnvironmentVariable("OSS_LOCAL_ROOT");
            if (string.IsNullOrEmpty(root)) root = Path.Combine(Path.GetTempPath(), "oss-local");
            string file = Path.Combine(root, Settings()["bucketName"]) + Path.DirectorySeparatorChar + Uri.UnescapeDataString(key);
            Console.WriteLine("GET /oss/" + key + " -> " + (File.Exists(file) ? 200 : 404));
            try
            {
                if (!File.Exists(file)) ctx.Response.StatusCode = 404;
                else
                {
                    var bytes = File.ReadAllBytes(file);
                    ctx.Response.ContentLength64 = bytes.Length;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                ctx.Response.Close();
            }
            catch (Exception) { }
        }
    }
}
