/*
 * Writes operator actions to the server log. AddLog builds a record from the action type, the
 * local IP address and HostServer's login details, serializes it to JSON and inserts it through
 * NP_NET_InsertLog on HostServer's handle. HostServer must be set before any call. Any exception
 * is caught in AddLog, written to Trace and to the local debug log, and never reaches the caller.
 */
using System;
using System.Diagnostics;
using BELLETO.Model.ISDK;
using BELLETO.Model.Common;
using ValroRio.Log;

namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// 日志操作类
    /// </summary>
    public class RecordLog
    {
        /// <summary>
        /// 日志所在服务器信息
        /// </summary>
        public static MIServer HostServer { get; set; }

        /// <summary>
        /// 添加操作日志
        /// </summary>
        /// <param name="operType"></param>
        public static void AddLog(NPNetOperatLogType operType)
        {
            try
            {
                // The insert result is discarded; only exceptions are reported.
                AddServerLog(ServerLogType.Operator, operType);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                Trace.WriteLine(ex.StackTrace);

                GlobalManager.DebugLogM.AddLog(LogTypes.Error, LogLevels.Info, DateTime.Now, "本机写入日志异常！！");
            }
        }

        /// <summary>
        /// 写入服务器日志
        /// </summary>
        /// <param name="logType"></param>
        /// <param name="operType"></param>
        static bool AddServerLog(ServerLogType logType, object operType)
        {
            //设定日志在服务器的类型 -------event=0;operator=1
            string logInfo = GetLogInfosString(logType, CreateWriteLogInfos((NPNetOperatLogType)operType));

            // The type is chosen by comparing enum names, so only a ServerLogType whose name
            // matches the event value's name maps to the event type; AddLog's Operator value maps
            // to the operator type.
            NPNetLogType netLogType = logType.ToString() == NPNetLogType.NPNET_LOGTYPE_EVENT.ToString() ? NPNetLogType.NPNET_LOGTYPE_EVENT : NPNetLogType.NPNET_LOGTYPE_OPERAT;

            int errorNum = NP_NetSDK.NP_NET_InsertLog(HostServer.Handle, netLogType, logInfo);

            return ErrorHelper.TestErrorNum(errorNum, "");
        }

        /// <summary>
        /// 获取Json格式日志字符串
        /// </summary>
        /// <param name="logType"></param>
        /// <param name="logInfo"></param>
        /// <returns></returns>
        static string GetLogInfosString(ServerLogType logType, MWriteServerLog logInfo)
        {
            // Event logs serialize with MWriteEventLog as the declared type, all others with
            // MWriteOperatorLog.
            string reStr = logType == ServerLogType.Event
                               ? SerializeCom.JsonSerialize(logInfo, typeof(MWriteEventLog))
                               : SerializeCom.JsonSerialize(logInfo, typeof(MWriteOperatorLog));

            return reStr;
        }

        /// <summary>
        /// 创建日志信息
        /// </summary>
        /// <returns></returns>
        static MWriteOperatorLog CreateWriteLogInfos(NPNetOperatLogType operType)
        {
            MWriteOperatorLog mWriteOperatorLog = null;

            try
            {
                // clientType is fixed at 5, and the time uses DateTime.Now in the current
                // culture's default format.
                var infos = new MWriteOperatorLog
                                {
                                    type = (int) operType,
                                    time = DateTime.Now.ToString(),
                                    clientType = 5
                                };
                mWriteOperatorLog = infos;
                mWriteOperatorLog.client = SystemInfoCom.GetLocalHostIPAddress();
                mWriteOperatorLog.server = HostServer.LoginInfo.ServerIP;
                mWriteOperatorLog.level = HostServer.LoginInfo.UserLevel;
                mWriteOperatorLog.userName = HostServer.LoginInfo.UserName;
            }
            catch
            {
                mWriteOperatorLog = null;
                // Any failure, for example an unset HostServer, is rethrown to AddLog, which
                // catches it.
                throw;
            }

            return mWriteOperatorLog;
        }
    }
}
