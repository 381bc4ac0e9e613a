/*
 * Appends timestamped error lines to a per-day file in a Log folder beside the application. One
 * shared lock serializes writers within the process.
 */
using System;
using System.IO;

namespace Calrolia.Common
{
    /// <summary>
    /// 服务的错误日志：每天一个文件，放在程序目录的Log文件夹下
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// Shared lock, so that concurrent callers in this process append whole lines without
        /// interleaving.
        /// </summary>
        private static readonly object _syncRoot = new object();

        /// <summary>
        /// 写错误日志
        /// </summary>
        public static void WriteErrorLog(string message)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            lock (_syncRoot)
            {
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, "Error_" + DateTime.Now.ToString("yyyyMMdd") + ".log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
        }
    }
}
