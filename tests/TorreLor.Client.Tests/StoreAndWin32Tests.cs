/*
 * Exercises the client's file store against an OSS object store kept in a local folder named by
 * OSS_LOCAL_ROOT, with the bucket taken from the server's configuration. It checks round trips,
 * resuming recorded multipart uploads, and failure when stored data vanishes midway. NewStore
 * comes first in each store test: it loads the system config, installs a personal database holding
 * workspace pi1 on OSS into both FrmMain and Cache, and empties the store folder. The last two
 * tests check natural name order and the short-key defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TorreLor.Client.Common;
using TorreLor.Client.Common.store;
using Aliyun.OSS;
using TorreLor.Client.Module;
using TorreLor.Client.Util;
using TorreLor.Dapper;
using TorreLor.Model;
using Xunit;

namespace TorreLor.Client.Tests
{
    public class StoreAndWin32Tests : IDisposable
    {
        // Each test puts its own databases into the running program; they are given back after it.
        private readonly IDisposable programDbs = TestClient.OwnDbs();
        public void Dispose() { programDbs.Dispose(); }

        /// <summary>A workspace stored on OSS, the bucket the server sets and a fresh local object store.</summary>
        private static Store NewStore(List<int> progress)
        {
            // Reading Host starts the server if needed and points the client at it before the
            // config is fetched.
            _ = TestServer.Host;
            SystemConfig.initSystemConfig();
            var db = DataTests.NewPersonalDb();
            db.Insert(new ExProjItemInfo { pi_id = "pi1", store_type = Store.OSS });
            TestClient.Main.PersonalDB = db;
            Cache.PersonalOtherDB = db;
            // Emptied so that objects and multipart records from a previous test cannot affect
            // this one.
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
            Environment.SetEnvironmentVariable("OSS_LOCAL_ROOT", Root);
            var store = new Store();
            // Progress may be reported from several threads, so the list is locked.
            store.onReportProgress = p => { lock (progress) progress.Add(p); };
            return store;
        }

        private static readonly string Root = Path.Combine(Path.GetTempPath(), "store-tests-oss");

        private static string TempFile(byte[] bytes)
        {
            // Each call overwrites the same file name, so a test keeps only one source file at a
            // time.
            string path = Path.Combine(Path.GetTempPath(), "store-tests.bin");
            File.WriteAllBytes(path, bytes);
            return path;
        }

        [Fact]
        public void UploadThenDownloadRoundTripsTheBytesAndReportsProgress()
        {
            var up = new List<int>();
            var store = NewStore(up);
            // 5 MiB plus 7 bytes: with 512 KiB chunks that is 10 full chunks and one of 7 bytes,
            // the 11 of the download below. Seed 1 makes the content repeatable.
            var bytes = new byte[5 * 1024 * 1024 + 7];
            new Random(1).NextBytes(bytes);
            string src = TempFile(bytes);

            var res = JObject.Parse(store.UploadFile("pi1", Store.UpLoad, new Dictionary<string, object> { { "localpath", src }, { "proj_id", "p1" } }));
            Assert.Equal("success", (string)res["result"]);
            Assert.Equal("dms", OSSTrans.bucketName);
            Assert.Equal(100, up.Last());

            var down = new List<int>();
            store.onReportProgress = p => { lock (down) down.Add(p); };
            store.glo_down_SizeChunk = 512 * 1024; // 11 chunks, joined in chunk order whatever order the folder lists them in
            string dst = src + ".down";
            Assert.True(store.DownLoadFile("pi1", Store.DownLoad, new Dictionary<string, object> {
                { "filePath", (string)res["path"] }, { "localPath", dst }, { "size", bytes.Length }, { "rev", (string)res["rev"] } }));
            Assert.Equal(bytes, File.ReadAllBytes(dst));
            // Max rather than Last, since chunk reports need not arrive in order.
            Assert.Equal(100, down.Max());
            File.Delete(dst);
        }

        [Fact]
        public void UploadTakesUpTheRecordedMultipartUploadOrAgainWhenItIsGone()
        {
            var store = NewStore(new List<int>());
            string src = TempFile(new byte[] { 1, 2, 3 }), key = "rdcustom/pi1/p1/r.bin/r.bin";
            var oss = new OssClient("", "", "");
            // A real multipart upload with its only part already sent, to be recorded as
            // unfinished.
            string live = oss.InitiateMultipartUpload(new InitiateMultipartUploadRequest("dms", key)).UploadId;
            using (var fs = File.OpenRead(src)) oss.UploadPart(new UploadPartRequest("dms", key, live) { InputStream = fs, PartSize = 3, PartNumber = 1 });
            // First with the live upload id, then with one the store does not know; both rounds
            // must end with the whole file stored.
            foreach (string id in new[] { live, "gone" })
            {
                var db = TestClient.Main.PersonalDB;
                // The hashcode is built from the file's MD5 and the MD5 of its path, so the store
                // recognises this file's recorded upload.
                db.Insert(new File_upload { hashcode = ToolUtils.MD5Encode(HashFileUtil.HashFile(src, HashFileUtil.Md5Type) + ToolUtils.MD5Encode(src)), objectName = key, uploadId = id });
                var res = JObject.Parse(store.UploadFile("pi1", Store.UpLoad, new Dictionary<string, object> { { "localpath", src }, { "proj_id", "p1" } }));
                Assert.Equal("rdcustom/pi1/p1/r.bin", (string)res["path"]);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(Root, "dms", key)));
                // A finished upload leaves no record behind.
                Assert.Empty(db.Query<File_upload>());
                // Removed so the next round cannot pass on the object this one left.
                File.Delete(Path.Combine(Root, "dms", key));
            }
        }

        [Fact]
        public void AnUploadOrADownloadWhoseStoredDataGoesAwayMidwayFailsAfterItsRetries()
        {
            var store = NewStore(new List<int>());
            string src = TempFile(new byte[4 * 1024 * 1024 + 7]), key = "rdcustom/pi1/p1/g.bin/g.bin";
            var oss = new OssClient("", "", "");
            // liveDir is the folder where the local store keeps that upload's parts; deleting it
            // makes the upload vanish.
            string live = oss.InitiateMultipartUpload(new InitiateMultipartUploadRequest("dms", key)).UploadId, liveDir = Path.Combine(Root, ".multipart", live);
            using (var fs = File.OpenRead(src)) oss.UploadPart(new UploadPartRequest("dms", key, live) { InputStream = fs, PartSize = 4 * 1024 * 1024, PartNumber = 1 });
            TestClient.Main.PersonalDB.Insert(new File_upload { hashcode = ToolUtils.MD5Encode(HashFileUtil.HashFile(src, HashFileUtil.Md5Type) + ToolUtils.MD5Encode(src)), objectName = key, uploadId = live });
            // The recorded upload is taken up; once its first part is counted, the upload is gone from the store.
            store.onReportProgress = p => { if (p > 0 && Directory.Exists(liveDir)) Directory.Delete(liveDir, true); };
            var up = System.Threading.Tasks.Task.Run(() => store.UploadFile("pi1", Store.UpLoad, new Dictionary<string, object> { { "localpath", src }, { "proj_id", "p1" } }));
            // Run on a task with a 60 s bound, so a hang fails the test instead of blocking it.
            Assert.True(up.Wait(TimeSpan.FromSeconds(60)));
            Assert.Equal("failed", (string)JObject.Parse(up.Result)["result"]);

            // A fresh upload gives the path and rev of an object to download.
            var res = JObject.Parse(store.UploadFile("pi1", Store.UpLoad, new Dictionary<string, object> { { "localpath", src }, { "proj_id", "p1" } }));
            // The stored object is the file named rev plus .bin under path.
            string obj = Path.Combine(Root, "dms", (string)res["path"] + "/" + (string)res["rev"] + ".bin"), dst = src + ".down";
            // One chunk at a time; once the first has come, the object is removed.
            store.glo_down_MaxThread = 1;
            // Every progress report deletes the object, so after the first chunk the rest cannot
            // be read.
            store.onReportProgress = p => File.Delete(obj);
            File.Delete(dst);
            var down = System.Threading.Tasks.Task.Run(() => store.DownLoadFile("pi1", Store.DownLoad, new Dictionary<string, object> {
                { "filePath", (string)res["path"] }, { "localPath", dst }, { "size", 4 * 1024 * 1024 + 7 }, { "rev", (string)res["rev"] } }));
            Assert.True(down.Wait(TimeSpan.FromSeconds(60)));
            Assert.False(down.Result);
            // A failed download leaves no partial file at dst.
            Assert.False(File.Exists(dst));
        }

        [Fact]
        public void FileNamesSortInNaturalOrder()
        {
            // Digit runs compare as numbers, so a10 comes after A2, and letter case does not
            // decide the order.
            var files = new[] { "a10", "A2", "a1" }.Select(n => new File_info { name = n }).ToList();
            files.Sort(new NameComparer());
            Assert.Equal(new[] { "a1", "A2", "a10" }, files.Select(f => f.name));
        }

        [Fact]
        public void ShortKeysSeedTheDefaultsThenKeepTheSavedChoice()
        {
            // The path is turned to forward slashes before deleting, so no earlier choice
            // survives.
            File.Delete(Global.getPath("shortkey.ini").Replace('\\', '/'));
            var keys = new ShortKeys();
            // With no file present, the defaults are seeded and Enter sends.
            Assert.Equal("send", (string)JObject.Parse(keys.GetShortKeyConfig())["enter"]);
            Assert.True(keys.SaveShortKeyConfig("br", "send"));
            var saved = JObject.Parse(keys.GetShortKeyConfig());
            Assert.Equal("br", (string)saved["enter"]);
            Assert.Equal("send", (string)saved["ctrlenter"]);
        }
    }
}
