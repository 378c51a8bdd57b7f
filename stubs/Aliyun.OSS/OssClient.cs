// Stand-in for the Aliyun OSS SDK: each object is a file <root>/<bucket>/<key>; the endpoint is never contacted.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Aliyun.OSS.Common;

namespace Aliyun.OSS
{
    public class OssClient
    {
        /// <summary>Environment variable naming the storage folder; without it a folder under the temp directory is used.</summary>
        public const string RootVariable = "OSS_LOCAL_ROOT";
        readonly string root;

        /// <summary>
        /// The endpoint, access key ID and secret are all ignored here, and nothing is signed or
        /// sent; the SDK's client uses them to sign each request it sends to that endpoint.
        /// </summary>
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
            root = Environment.GetEnvironmentVariable(RootVariable);
            if (string.IsNullOrEmpty(root)) root = Path.Combine(Path.GetTempPath(), "oss-local");
        }

        string ObjectPath(string bucket, string key) => Path.Combine(root, bucket ?? "") + Path.DirectorySeparatorChar + key;

        string Existing(string bucket, string key)
        {
            string p = ObjectPath(bucket, key);
            if (!File.Exists(p)) throw new OssException("NoSuchKey", "The specified key does not exist: " + key, root);
            return p;
        }

        string UploadDir(string uploadId)
        {
            string d = Path.Combine(root, ".multipart", uploadId ?? "");
            if (string.IsNullOrEmpty(uploadId) || !Directory.Exists(d)) throw new OssException("NoSuchUpload", "The specified upload does not exist: " + uploadId, root);
            return d;
        }

        static FileStream CreateFile(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return File.Create(path);
        }

        public bool DoesObjectExist(string bucketName, string key) => File.Exists(ObjectPath(bucketName, key));

        public ObjectMetadata GetObjectMetadata(string bucketName, string key) =>
            new ObjectMetadata { ContentLength = new FileInfo(Existing(bucketName, key)).Length };

        public OssObject GetObject(string bucketName, string key) => GetObject(new GetObjectRequest(bucketName, key));

        public OssObject GetObject(GetObjectRequest request)
        {
            var fs = new FileStream(Existing(request.BucketName, request.Key), FileMode.Open, FileAccess.Read, FileShare.Read);
            long len = fs.Length, start = request.Start, end = request.End < 0 || request.End >= len ? len - 1 : request.End;
            // Like the service, an unsatisfiable range is ignored and the whole object is returned.
            if (start < 0 || start > end) return new OssObject { Content = fs };
            using (fs)
            {
                var buf = new byte[end - start + 1];
                fs.Seek(start, SeekOrigin.Begin);
                int n = 0, r;
                while (n < buf.Length && (r = fs.Read(buf, n, buf.Length - n)) > 0) n += r;
                return new OssObject { Content = new MemoryStream(buf, 0, n) };
            }
        }

        public void PutObject(string bucketName, string key, string fileToUpload)
        {
            using (var input = File.OpenRead(fileToUpload)) PutObject(bucketName, key, input);
        }

        public void PutObject(string bucketName, string key, Stream content)
        {
            using (var fs = CreateFile(ObjectPath(bucketName, key))) content.CopyTo(fs);
        }

        public InitiateMultipartUploadResult InitiateMultipartUpload(InitiateMultipartUploadRequest request)
        {
            string id = Guid.NewGuid().ToString("N").ToUpperInvariant();
            Directory.CreateDirectory(Path.Combine(root, ".multipart", id));
            return new InitiateMultipartUploadResult { UploadId = id };
        }

        public UploadPartResult UploadPart(UploadPartRequest request)
        {
            string dir = UploadDir(request.UploadId);
            var buf = new byte[request.PartSize];
            int n = 0, r;
            while (n < buf.Length && (r = request.InputStream.Read(buf, n, buf.Length - n)) > 0) n += r;
            byte[] md5;
            using (var h = MD5.Create()) md5 = h.ComputeHash(buf, 0, n);
            if (request.Md5Digest != null && request.Md5Digest != Convert.ToBase64String(md5))
                throw new OssException("InvalidDigest", "The Content-MD5 you specified was invalid.", root);
            File.WriteAllBytes(Path.Combine(dir, request.PartNumber.ToString()), buf.Take(n).ToArray());
            return new UploadPartResult { PartETag = new PartETag(request.PartNumber, Hex(md5)) };
        }

        public PartListing ListParts(ListPartsRequest request)
        {
            // All parts come back in one listing, and NextPartNumberMarker is just the highest
            // part number. The service pages this list instead and reports whether more parts
            // remain.
            var parts = Directory.GetFiles(UploadDir(request.UploadId)).Select(f => new FileInfo(f))
                .Select(f => new Part { PartNumber = int.Parse(f.Name), Size = f.Length, ETag = FileMd5(f.FullName) })
                .OrderBy(p => p.PartNumber).ToList();
            return new PartListing { Parts = parts, NextPartNumberMarker = parts.Count == 0 ? 0 : parts.Last().PartNumber };
        }

        public CompleteMultipartUploadResult CompleteMultipartUpload(CompleteMultipartUploadRequest request)
        {
            string dir = UploadDir(request.UploadId), path = ObjectPath(request.BucketName, request.Key);
            // Only the part numbers of PartETags are used, and the ETag values are never compared
            // with the stored parts. The service rejects a part whose ETag does not match with
            // InvalidPart.
            var files = request.PartETags.OrderBy(p => p.PartNumber).Select(p => Path.Combine(dir, p.PartNumber.ToString())).ToList();
            if (files.Count == 0 || files.Any(f => !File.Exists(f)))
                throw new OssException("InvalidPart", "One or more of the specified parts could not be found.", root);
            using (var fs = CreateFile(path))
                foreach (var f in files) using (var p = File.OpenRead(f)) p.CopyTo(fs);
            Directory.Delete(dir, true);
            // The ETag is the MD5 of the whole joined file, and Location is a file URI. For an
            // object built by multipart upload, the service's ETag is not the MD5 of its content,
            // and Location is the object's URL on the endpoint.
            return new CompleteMultipartUploadResult { ETag = FileMd5(path), Location = new Uri(Path.GetFullPath(path)).AbsoluteUri };
        }

        static string Hex(byte[] b) => BitConverter.ToString(b).Replace("-", "");

        static string FileMd5(string path)
        {
            using (var h = MD5.Create()) using (var fs = File.OpenRead(path)) return Hex(h.ComputeHash(fs));
        }
    }
}

namespace Aliyun.OSS.Common
{
    public class OssException : Exception
    {
        public string ErrorCode { get; }
        public string RequestId { get; }
        public string HostId { get; }
        /// <summary>
        /// RequestId is never set, so it stays null, and HostId carries the local storage folder
        /// rather than the service host a real error names.
        /// </summary>
        public OssException(string errorCode, string message, string hostId) : base(message) { ErrorCode = errorCode; HostId = hostId; }
    }
}

namespace Aliyun.OSS.Util
{
    public static class OssUtils
    {
        /// <summary>Base64 MD5 of the next partSize bytes of the stream, which is left after them.</summary>
        public static string ComputeContentMd5(Stream input, long partSize)
        {
            var buf = new byte[partSize];
            int n = 0, r;
            while (n < buf.Length && (r = input.Read(buf, n, buf.Length - n)) > 0) n += r;
            using (var h = MD5.Create()) return Convert.ToBase64String(h.ComputeHash(buf, 0, n));
        }
    }
}
