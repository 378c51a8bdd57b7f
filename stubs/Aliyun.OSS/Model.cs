// Stand-in for the Aliyun OSS SDK: the request and result types the client uses.
using System.Collections.Generic;
using System.IO;

namespace Aliyun.OSS
{
    public class ObjectMetadata { public long ContentLength { get; internal set; } }
    public class OssObject { public Stream Content { get; internal set; } }

    public class GetObjectRequest
    {
        public string BucketName { get; }
        public string Key { get; }
        internal long Start = -1, End = -1;
        public GetObjectRequest(string bucketName, string key) { BucketName = bucketName; Key = key; }
        /// <summary>Inclusive byte positions.</summary>
        public void SetRange(long start, long end) { Start = start; End = end; }
    }

    public class InitiateMultipartUploadRequest
    {
        public string BucketName { get; }
        public string Key { get; }
        public InitiateMultipartUploadRequest(string bucketName, string key) { BucketName = bucketName; Key = key; }
    }

    public class InitiateMultipartUploadResult { public string UploadId { get; internal set; } }

    public class UploadRequestBase
    {
        public string BucketName { get; }
        public string Key { get; }
        public string UploadId { get; }
        public UploadRequestBase(string bucketName, string key, string uploadId) { BucketName = bucketName; Key = key; UploadId = uploadId; }
    }

    public class UploadPartRequest : UploadRequestBase
    {
        public UploadPartRequest(string bucketName, string key, string uploadId) : base(bucketName, key, uploadId) { }
        public Stream InputStream { get; set; }
        public long PartSize { get; set; }
        public int PartNumber { get; set; }
        /// <summary>Base64 MD5 of the part; checked when set.</summary>
        public string Md5Digest { get; set; }
    }

    public class ListPartsRequest : UploadRequestBase
    {
        public ListPartsRequest(string bucketName, string key, string uploadId) : base(bucketName, key, uploadId) { }
    }

    public class CompleteMultipartUploadRequest : UploadRequestBase
    {
        public CompleteMultipartUploadRequest(string bucketName, string key, string uploadId) : base(bucketName, key, uploadId) { }
        public List<PartETag> PartETags { get; } = new List<PartETag>();
    }

    public class PartETag
    {
        public int PartNumber { get; }
        public string ETag { get; }
        public PartETag(int partNumber, string eTag) { PartNumber = partNumber; ETag = eTag; }
    }

    public class UploadPartResult { public PartETag PartETag { get; internal set; } }

    public class Part
    {
        public int PartNumber { get; internal set; }
        public string ETag { get; internal set; }
        public long Size { get; internal set; }
        public PartETag PartETag => new PartETag(PartNumber, ETag);
    }

    public class PartListing
    {
        public int NextPartNumberMarker { get; internal set; }
        public IEnumerable<Part> Parts { get; internal set; }
    }

    public class CompleteMultipartUploadResult
    {
        public string ETag { get; internal set; }
        public string Location { get; internal set; }
    }
}
