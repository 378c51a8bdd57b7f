/*
 * Names the server model and method that record a file download log.
 */
using System;

namespace TorreLor.Client.model.log
{
    class LogParameter
    {

        public static String LogModel = "LogModel";

        public static String addDownFileLog = "addDownFileLog";
    }
}
