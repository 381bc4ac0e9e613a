/*
 * Abstract log sink base that keeps the minimum level as a settable property and leaves writing
 * each entry to subclasses.
 */
using System;

namespace ValroRio.Log
{
    public abstract class ALog : ILog
    {
        protected LogLevels _sendLevel;

        public abstract bool AddLog(LogTypes logType, LogLevels level, DateTime logTime, string msg);

        public LogLevels SendLevel
        {
            get { return _sendLevel; }
            set { _sendLevel = value; }
        }
    }
}
