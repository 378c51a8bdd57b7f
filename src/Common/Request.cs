using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace TorreLor.Client.Common
{
    /// <summary>
    /// HTTP requests to the server. Each reply's Date header is kept as the server's clock.
    /// </summary>
    public class Request
    {
        public static string POST { get { return "POST"; } }

        /// <summary>Milliseconds a request may take.</summary>
        public static int DefaultTimeout { get { return 30000; } }

        private static readonly object clockLock = new object();
        private static DateTime serverUtc;
        private static Stopwatch sinceServerTime;

        /// <summary>The server's clock now (UTC), from the last reply's Date header; null before any reply.</summary>
        public static DateTime? ServerNow
        {
            get
            {
                lock (clockLock)
                {
                    return sinceServerTime == null ? (DateTime?)null : serverUtc + sinceServerTime.Elapsed;
                }
            }
        }

        /// <summary>
        /// Sends body (UTF-8, as it is) to requestUrl with the header "token" and returns the reply
        /// body. Throws when the server cannot be reached or answers with an HTTP error.
        /// </summary>
        public string submitRequest(string requestUrl, string method, string body, int timeout, string token)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUrl);
            request.Method = method;
            request.Timeout = timeout;
            request.ReadWriteTimeout = timeout;
            if (!string.IsNullOrEmpty(token)) request.Headers["token"] = token;
            if (body != null && method != "GET")
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                request.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
                request.ContentLength = bytes.Length;
                using (Stream s = request.GetRequestStream())
                {
                    s.Write(bytes, 0, bytes.Length);
                }
            }
            try
            {
                using (WebResponse response = request.GetResponse())
                {
                    NoteServerTime(response);
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (WebException ex)
            {
                NoteServerTime(ex.Response);
                throw;
            }
        }

        private static void NoteServerTime(WebResponse response)
        {
            DateTime date;
            string header = response == null ? null : response.Headers["Date"];
            if (header != null && DateTime.TryParseExact(header, "r", CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out date))
            {
                lock (clockLock)
                {
                    serverUtc = date;
                    sinceServerTime = Stopwatch.StartNew();
                }
            }
        }
    }
}
