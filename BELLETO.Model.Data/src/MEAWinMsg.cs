/*
 * Window-message action that publishes the entity's ObjName, the event's resolved name, action
 * name and detail as EAWinMsgData on EAWinMsgEvent.
 */
using BELLETO.Model.Common;
using ValroRio.Event;
using System;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MEAWinMsg : MAAction
    {
        public MEAWinMsg()
        {
            ActionType = ActionTypes.MEAWinMsg;
            // IsNeedParam is turned off, against the base default.
            IsNeedParam = false;
        }

        public override void ExAction()
        {
            // Requires EventLogData.EntityData. State is not filled in, so subscribers see 0 there
            // and get EventDetail instead.
            var eaWinMsgData = new EAWinMsgData()
                                   {
                                       EntityObjName = EventLogData.EntityData.ObjName,
                                       EventName = ResourceCom.GetString(EventLogData.Name),
                                       ActionName = EventLogData.ActionName,EventDetail =EventLogData.EventDetail
                                   };

            GlobalManager.EventAggreator.GetEvent<EAWinMsgEvent>().Publish(eaWinMsgData);
        }
    }

    public class EAWinMsgData
    {
        public String ActionName;
        public String EventName;
        public String EntityObjName;
        public int State;
        public String EventDetail;
    }
    public class EAWinMsgEvent : CompositePresentationEvent<EAWinMsgData> { }
}
