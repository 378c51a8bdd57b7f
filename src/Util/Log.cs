/*
 * Passes client error messages and their exceptions to one named logger.
 */
using System;
using TorreLor.Utils;

namespace TorreLor.Client.Util
{
    public static class Log
    {
        private static readonly ILogger logger = LoggerFactory.GetLogger("TorreLor.Client.Util.Log");

        public static void error(string msg, Exception ex)
        {
            logger.Error(msg, ex);
        }
    }
}
