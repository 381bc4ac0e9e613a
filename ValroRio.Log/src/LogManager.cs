/*
 * Sends each log entry to a list of sinks. The constructor registers one XmlLog on the given file,
 * and its SendLevel stays at the enum default, Trace.
 */
using System;
using System.Collections.Generic;

namespace ValroRio.Log
{
    [Serializable]
    public class LogManager
    {
        private string _filename;
        private List<ILog> _logList;

        public LogManager(string filename)
        {
            _filename = filename;
            _logList = new List<ILog>();

            Loaded();
        }

        private void Loaded()
        {
            ILog xmlLog = new XmlLog(_filename);
            _logList.Add(xmlLog);
        }

        public void AddLog(LogTypes logType, LogLevels level, DateTime logTime, string msg)
        {
            foreach (var log in _logList)
            {
                // A sink gets an entry only at or above its SendLevel, so Warn passes Error but
                // skips Info; a false return throws and skips any later sinks.
                if (log.SendLevel <= level)
                    if (!log.AddLog(logType, level, logTime, msg))
                        throw new Exception("Add Log Fault!");
            }
        }
    }
}
