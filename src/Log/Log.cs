using System;
using System.IO;

namespace DeviceService.Log
{
    class Log
    {
        private static readonly Log ins = new Log();

        public enum LogType
        {
            System
        }

        public static Log GetIns()
        {
            return ins;
        }

        /// <summary>
        /// Appends one entry (time, log type, exception text) to Log/yyyyMMdd.log under the
        /// program's base directory.
        /// </summary>
        public void WriteErrorLog(Exception ex, LogType logType)
        {
            // SaveFile joins path and file name with no separator, so the path ends with one.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log") + Path.DirectorySeparatorChar;
            DateTime now = DateTime.Now;
            string content = now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + logType + "] " + ex + Environment.NewLine;

            new FilesOperation().SaveFile(path, now.ToString("yyyyMMdd") + ".log", content);
        }
    }
}
