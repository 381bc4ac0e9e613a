/*
 * Contract for a log sink: a minimum level, plus a method that writes one entry and reports
 * success.
 */
using System;

namespace ValroRio.Log
{
    public interface ILog
    {
        LogLevels SendLevel { get; set; }

        bool AddLog(LogTypes logType, LogLevels level, DateTime logTime, string msg);
    }
}
