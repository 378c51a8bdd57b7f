using System;

namespace TorreLor.Client.Util
{
    /// <summary>Bounds of a day for time-range queries, as yyyy-MM-dd HH:mm:ss.</summary>
    public static class DateTimeUtil
    {
        public static string parseStartTime(string start_time)
        {
            return DateTime.Parse(start_time).Date.ToString("yyyy-MM-dd 00:00:00");
        }

        public static string parseEndTime(string end_time)
        {
            return DateTime.Parse(end_time).Date.ToString("yyyy-MM-dd 23:59:59");
        }
    }
}
