using System;

namespace TorreLor.Utils
{
    /// <summary>
    /// A named logger of the maker's utilities: each message is one line in the day's log file.
    /// </summary>
    public interface ILogger
    {
        void Debug(object msg);
        void Info(object msg);
        void Error(object msg);
        void Error(object msg, Exception ex);
    }
}
