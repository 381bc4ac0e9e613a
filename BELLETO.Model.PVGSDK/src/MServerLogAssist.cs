/*
 * Reads and writes server event logs and operator logs through the network library, using the host
 * server's Handle. QureyServerLog clears both lists, serializes the query to JSON and calls
 * NP_NET_QueryLog once. During that call the library invokes OnQueryLog for each entry, which
 * turns its key values into an MEventLog or MOperatorLog item and raises EventLogCallBackEvent.
 * isEnd tells the caller whether another call is needed, and each call replaces the previous
 * page's entries.
 */
using System;
using System.Collections.Generic;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// 服务器日志：写入和查询事件日志、操作日志
    /// </summary>
    public class MServerLogAssist : MIServerLogAssist
    {
        /// <summary>
        /// Its Handle is read on every call, so the server must be logged in when a query or insert
        /// is made.
        /// </summary>
        private readonly MIServer _hostServer;
        //查询回调在多次调用NP_NET_QueryLog期间必须一直被引用
        private readonly NP_NetSDK.CallBack_OnQueryLog _onQueryLog;

        public MServerLogAssist(MIServer mServer)
        {
            _hostServer = mServer;
            // The delegate is created once and kept in a field, so one instance stays alive across
            // every page of a query.
            _onQueryLog = OnQueryLog;
            EventLogList = new List<MEventLog>();
            OperatorLogList = new List<MOperatorLog>();
        }

        public List<MEventLog> EventLogList { get; set; }

        public List<MOperatorLog> OperatorLogList { get; set; }

        public event InfoUpdateHandler EventLogCallBackEvent;

        /// <summary>
        /// 查询一页日志，结果放在EventLogList或OperatorLogList中
        /// </summary>
        /// <param name="isEnd">true:已查询完毕</param>
        public bool QureyServerLog(ServerLogType logType, MAQueryServerLogInfo queryInfo, out bool isEnd)
        {
            // Both lists are cleared first, so after the call they hold only this page's entries.
            EventLogList.Clear();
            OperatorLogList.Clear();
            string query = SerializeCom.JsonSerialize(queryInfo, queryInfo.GetType());
            int ret = NP_NetSDK.NP_NET_QueryLog(_hostServer.Handle, GetNetLogType(logType), out isEnd, query, _onQueryLog, 0);
            return ErrorHelper.TestErrorNum(ret, "查询日志失败");
        }

        public bool AddServerLog(ServerLogType logType, string info)
        {
            int ret = NP_NetSDK.NP_NET_InsertLog(_hostServer.Handle, GetNetLogType(logType), info);
            return ErrorHelper.TestErrorNum(ret, "写入日志失败");
        }

        /// <summary>
        /// 日志类型及其说明
        /// </summary>
        /// <param name="logType">true:事件日志  false:操作日志</param>
        public Dictionary<int, string> GetOperationTypes(bool logType)
        {
            // For event logs the keys are every EventTypes value with its description; otherwise
            // they are copied from ServerLogDescription.DicOperType. Indexer assignment overwrites
            // a repeated key instead of throwing.
            var dic = new Dictionary<int, string>();
            if (logType)
            {
                foreach (EventTypes type in Enum.GetValues(typeof(EventTypes)))
                    dic[(int)type] = DescriptionCom.GetDescription(type);
            }
            else
            {
                foreach (KeyValuePair<NPNetOperatLogType, string> item in ServerLogDescription.DicOperType)
                    dic[(int)item.Key] = item.Value;
            }
            return dic;
        }

        private static NPNetLogType GetNetLogType(ServerLogType logType)
        {
            // Any type other than Event maps to the operator log type.
            return logType == ServerLogType.Event ? NPNetLogType.NPNET_LOGTYPE_EVENT : NPNetLogType.NPNET_LOGTYPE_OPERAT;
        }

        private bool OnQueryLog(NPNetLogType logType, string logInfo, int userParam)
        {
            // The server key is read once and used for either kind of entry.
            string server = logInfo.GetSDKValueByKey("server");
            if (logType == NPNetLogType.NPNET_LOGTYPE_EVENT)
            {
                EventLogList.Add(new MEventLog
                {
                    Server = server,
                    Time = logInfo.GetSDKValueByKey("serverTime"),
                    client = logInfo.GetSDKValueByKey("client"),
                    Desciption = logInfo.GetSDKValueByKey("title")
                });
            }
            else
            {
                OperatorLogList.Add(new MOperatorLog
                {
                    Server = server,
                    Time = logInfo.GetSDKValueByKey("serverTime"),
                    client = logInfo.GetSDKValueByKey("client"),
                    Level = logInfo.GetSDKIntValueByKey("level"),
                    UserName = logInfo.GetSDKValueByKey("userName"),
                    Desciption = ServerLogDescription.CreateDesciption(logInfo.GetSDKValueByKey("type"),
                        logInfo.GetSDKValueByKey("opt1"), server, logInfo.GetSDKValueByKey("param"))
                });
            }
            // Raised once per received entry, with UpdateSingle, so handlers can refresh as each
            // entry arrives.
            if (EventLogCallBackEvent != null)
                EventLogCallBackEvent(this, new InfoUpdateEventArgs { InfoUpdateType = InfoUpdateTypes.UpdateSingle });
            // Every entry returns true to the library.
            return true;
        }
    }
}
