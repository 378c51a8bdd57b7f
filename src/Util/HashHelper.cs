using System.IO;
using System.Text;
using System.Security.Cryptography; //添加加密命名空间

namespace TorreLor.Client.Util
{
    /// <summary>
    /// 这个类封装了SHA1的使用方法,可忽略加密过程,主要用于生成文件流特征码
    /// </summary>
    class HashHelper
    {
        /// <summary>
        /// Returns a 40-character lowercase SHA-1 hex string, or "" when the file does not exist.
        /// Errors while opening or reading are not caught.
        /// </summary>
        public static string ComputeSHA1(string fileName)
        {
            string strResult = string.Empty;
            if (Alphaleonis.Win32.Filesystem.File.Exists(fileName))
            {
                using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read)) //二进制读取指定文件
                {
                    SHA1 sha1 = SHA1.Create();
                    byte[] hashBytes = sha1.ComputeHash(fileStream); //哈希运算 ，得到字节类型数组
                    sha1.Clear(); //释放资源
                    StringBuilder sbResult = new StringBuilder();
                    for (int i = 0; i < hashBytes.Length; i++)
                    {
                        sbResult.Append(hashBytes[i].ToString("x2")); //以两位16进制表示
                    }
                    strResult = sbResult.ToString();
                }

            }
            return strResult;

        }
    }

}
