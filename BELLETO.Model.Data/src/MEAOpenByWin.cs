/*
 * Window-open action that publishes the event's resolved name, action name, state and entity
 * ObjName as EAOpenByWinData on EAOpenByWinEvent.
 */
using BELLETO.Model.Common;
using ValroRio.Event;
using System;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MEAOpenByWin : MAAction
    {
        public MEAOpenByWin()
        {
            ActionType = ActionTypes.MEAOpenByWin;
        }

        public override void ExAction()
        {
            var eaOpenByWinData = new EAOpenByWinData()
            {
                EventName = ResourceCom.GetString(EventLogData.Name),
                ActionName = EventLogData.ActionName,
                State = EventLogData.EventState
            };
            // Leaves EntityObjName null when no entity is attached.
            if (EventLogData.EntityData != null)
                eaOpenByWinData.EntityObjName = EventLogData.EntityData.ObjName;

            GlobalManager.EventAggreator.GetEvent<EAOpenByWinEvent>().Publish(eaOpenByWinData);
        }
    }


    public class EAOpenByWinData
    {
        public String ActionName;
        public String EventName;
        public String EntityObjName;
        public int State;
    }
    public class EAOpenByWinEvent : CompositePresentationEvent<EAOpenByWinData> { }
}
