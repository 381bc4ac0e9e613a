/*
 * Local-log action that writes the current event into GlobalManager.EventLocalLogM as an
 * informational operation entry stamped with local time. It does this instead of publishing a
 * message.
 */
using System;
using ValroRio.Log;
using BELLETO.Model.Common;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MEALocalLog : MAAction
    {
        /// <summary>
        /// Turns IsNeedParam off, against the base default.
        /// </summary>
        public MEALocalLog()
        {
            ActionType = ActionTypes.MEALocalLog;
            IsNeedParam = false;
        }
        public override void ExAction()
        {
            // The log text joins fixed labels with the resolved event name, the action name and
            // the event detail; the labels are its only separators.
            var eaLocalLogData = new EALocalLogData()
                                     {
                                         EventName = ResourceCom.GetString(EventLogData.Name),
                                         EventDetail = EventLogData.EventDetail,
                                         ActionName = EventLogData.ActionName
                                     };

            // 记录日志
            GlobalManager.EventLocalLogM.AddLog(LogTypes.Operate, LogLevels.Info, DateTime.Now, "事件：" + eaLocalLogData.EventName + "动作" + eaLocalLogData.ActionName + "具体：" +
                eaLocalLogData.EventDetail);
        }
    }

    public class EALocalLogData
    {
        public String EventName;
        public String EventDetail;
        public String ActionName;
    }
}
