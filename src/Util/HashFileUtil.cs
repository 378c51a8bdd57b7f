using TorreLor.Utils;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TorreLor.Client.Util
{
    /// <summary>
    /// Hex digests of files or buffers. Algorithm names "sha1", "sha256" and "md5" match
    /// case-insensitively.
    /// </summary>
    class HashFileUtil
    {
        public static string HashType = "sha1";
        public static string HashType256 = "sha256";
        public static string Md5Type = "md5";
        public static string CreateTypeOfCreate = "create";
        public static string CreateTypeOfNew = "new";

        public static string MD5File(string fileName)
        {
            return HashFile(fileName, Md5Type);
        }

        /// <summary>
        /// 获取文件的 hash 值
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="algName">加密算法</param>
        /// <returns></returns>
        public static string HashFile(string fileName, string algName)
        {
            // Returns "" when the file is missing, the algorithm is unknown or anything throws.
            // Otherwise lowercase hex: 32 characters for md5, 40 for sha1, 64 for sha256.
            FileStream fs = null;
            byte[] hashBytes = null;
            try
            {
                if (!Alphaleonis.Win32.Filesystem.File.Exists(fileName)) return string.Empty;
                fs = Alphaleonis.Win32.Filesystem.File.Open(fileName, FileMode.Open, FileAccess.Read);
                // 尝试使用 new 方式创建
                hashBytes = HashData(fs, algName, CreateTypeOfNew);
                // HashData returns null on any exception, including a provider class that cannot
                // be constructed. The factory Create method is then tried on the same stream.
                if (hashBytes == null)
                {
                    // 尝试使用 create 方式创建
                    hashBytes = HashData(fs, algName, CreateTypeOfCreate);
                }
                return ByteArrayToHexString(hashBytes);
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
            finally
            {
                try
                {
                    if (fs != null)
                    {
                        fs.Close();
                    }
                    if (hashBytes != null)
                    {
                        hashBytes = null;
                    }
                }
                catch(Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// 获取文件流的 hash 值
        /// </summary>
        /// <param name="buffer">文件字节数组</param>
        /// <param name="algName">加密算法，sha1、sha256</param>
        /// <returns></returns>
        public static string HashFile(byte[] buffer, string algName)
        {
            byte[] hashBytes = null;
            Stream s = null;
            try
            {
                s = new MemoryStream(buffer);
                hashBytes = HashData(s, algName, CreateTypeOfNew);
                if (hashBytes == null)
                {
                    hashBytes = HashData(s, algName, CreateTypeOfCreate);
                }
                return ByteArrayToHexString(hashBytes);
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
            finally
            {
                try
                {
                    if (hashBytes != null)
                    {
                        hashBytes = null;
                    }
                    if (s != null)
                    {
                        s.Close();
                        s.Dispose();
                    }
                }
                catch(Exception ex)
                {

                }
            }
        }

        public static byte[] HashData(System.IO.Stream stream, string algName, string createType)
        {
            // Null or empty createType means "new". Any other unknown value leaves the hasher
            // null, which throws and yields null.
            if (createType == null || createType.Length == 0)
            {
                createType = CreateTypeOfNew;
            }
            try
            {
                if (algName == null)
                {
                    throw new ArgumentNullException("algName 不能为 null");
                }
                if (string.Compare(algName, HashType, true) == 0) //SHA-1 加密
                {
                    SHA1 sha1Hasher = null;
                    if (createType.Equals(CreateTypeOfCreate))
                    {
                        sha1Hasher = SHA1.Create();
                    }
                    else if (createType.Equals(CreateTypeOfNew))
                    {
                        sha1Hasher = new SHA1CryptoServiceProvider();
                    }
                    return sha1Hasher.ComputeHash(stream);
                }
                else if (string.Compare(algName, HashType256, true) == 0) //SHA-256 加密
                {
                    SHA256 sha256Hasher = null;
                    if (createType.Equals(CreateTypeOfCreate))
                    {
                        sha256Hasher = SHA256.Create();
                    }
                    else if (createType.Equals(CreateTypeOfNew))
                    {
                        sha256Hasher = new SHA256CryptoServiceProvider();
                    }
                    return sha256Hasher.ComputeHash(stream);
                }
                else if (string.Compare(algName, Md5Type, true) == 0) //MD5 加密
                {
                    MD5 md5Hasher = null;
                    if (createType.Equals(CreateTypeOfCreate))
                    {
                        md5Hasher = MD5.Create();
                    }
                    else if (createType.Equals(CreateTypeOfNew))
                    {
                        md5Hasher = new MD5CryptoServiceProvider();
                    }
                    return md5Hasher.ComputeHash(stream);
                }
                else
                {
                    throw new Exception("algName 只能使用 sha1 、sha256 或 md5");
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 返回一个字节数组的16进制的字符串表示
        /// </summary>
        /// <param name="buf">字节数组</param>
        /// <returns></returns>
        public static string ByteArrayToHexString(byte[] buf)
        {
            // Two lowercase hex digits per byte, e.g. {0x0A, 0xFF} gives "0aff". A null array
            // gives "".
            StringBuilder sb = new StringBuilder();
            if (buf != null)
            {
                for (int i = 0; i < buf.Length; i++)
                {
                    sb.Append(buf[i].ToString("x2"));
                }
            }
            return sb.ToString();
        }
    }
}
