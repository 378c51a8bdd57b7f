using System;
using System.Text;
using Newtonsoft.Json;

namespace TorreLor.Client.Common
{
    public static class CRMEncrypt
    {
        /// <summary>The link as a URL parameter value: Base64 of its UTF-8 JSON, URL-escaped.</summary>
        public static string Encrypt(CRMLink link)
        {
            string json = JsonConvert.SerializeObject(link, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            return Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(json)));
        }
    }
}
