using System;
using System.IO;

namespace MELNOLIA.Measure.Tools
{
    /// <summary>
    /// 工具日志：按天写到程序目录下的 Log\Tools_yyyyMMdd.log
    /// </summary>
    public static class Logs
    {
        private static readonly object locker = new object();

        public static void WriteLogs(string level, string msg)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, level, msg, Environment.NewLine);
            // The lock keeps lines from concurrent callers whole. The date is read again for the
            // file name, so a line stamped just before midnight can land in the next day's file.
            lock (locker)
            {
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, "Tools_" + DateTime.Now.ToString("yyyyMMdd") + ".log"), line);
            }
        }
    }
}
