/*
 * GetLogger returns a new FileLogger on each call. Every logger formats one timestamped line per
 * message and appends it to a file named by the day in a log folder beside the executable. All
 * loggers share a single static lock, so lines from different threads do not interleave. Only an
 * IOException is swallowed.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace TorreLor.Utils
{
    /// <summary>
    /// Hands out loggers that write to the log folder beside the executable, one file a day.
    /// </summary>
    public static class LoggerFactory
    {
        /// <summary>
        /// Static, so it is shared by every logger and not held per instance.
        /// </summary>
        private static readonly object fileLock = new object();

        public static ILogger GetLogger(string name)
        {
            return new FileLogger(name);
        }

        private class FileLogger : ILogger
        {
            private readonly string name;

            public FileLogger(string name)
            {
                this.name = name;
            }

            public void Debug(object msg) { Write("DEBUG", msg, null); }
            public void Info(object msg) { Write("INFO", msg, null); }
            public void Error(object msg) { Write("ERROR", msg, null); }
            public void Error(object msg, Exception ex) { Write("ERROR", msg, ex); }

            private void Write(string level, object msg, Exception ex)
            {
                try
                {
                    string dir = Path.Combine(Application.StartupPath, "log");
                    // The line holds the time to the millisecond, the level, the logger name, " -
                    // " and the message; when ex is set, a newline and ex's text follow.
                    string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} - {3}{4}{5}", DateTime.Now, level, name, msg,
                        ex == null ? "" : Environment.NewLine, ex);
                    lock (fileLock)
                    {
                        // Creating an existing folder does nothing, so this runs on every write.
                        Directory.CreateDirectory(dir);
                        // The file name reads the clock a second time, so a line written just at
                        // midnight can go into the next day's file.
                        File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + ".log"), line + Environment.NewLine, Encoding.UTF8);
                    }
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
