/*
 * Queries event or operator logs into two lists with an out isEnd flag, adds log entries, maps
 * operation type ids to names, and raises EventLogCallBackEvent.
 */
using System.Collections.Generic;

namespace BELLETO.Model.ISDK
{
    public interface MIServerLogAssist
    {
        List<MEventLog> EventLogList { get; set; }
        List<MOperatorLog> OperatorLogList { get; set; }
        bool QureyServerLog(ServerLogType logType, MAQueryServerLogInfo queryInfo, out bool isEnd);
        bool AddServerLog(ServerLogType logType, string info);
        /// <summary>
        /// Unlike the other calls, which use ServerLogType, its logType parameter is a bool.
        /// </summary>
        Dictionary<int, string> GetOperationTypes(bool logType);
        event InfoUpdateHandler EventLogCallBackEvent;
    }
}
