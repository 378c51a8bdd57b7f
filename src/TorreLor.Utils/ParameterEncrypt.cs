using System;
using System.Text;

namespace TorreLor.Utils
{
    /// <summary>Encodes a request body for the server: Base64 of the UTF-8 text.</summary>
    public static class ParameterEncrypt
    {
        public static string Encrypt(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? ""));
        }
    }
}
