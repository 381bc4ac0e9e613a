/*
 * Window-highlight action that publishes the event's resolved name, action name, state and entity
 * ObjName as EAWinHighlightData on EAWinHighlightEvent.
 */
using BELLETO.Model.Common;
using ValroRio.Event;
using System;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MEAWinHighlight : MAAction
    {
        public MEAWinHighlight()
        {
            ActionType = ActionTypes.MEAWinHighlight;
        }

        public override void ExAction()
        {
            var eaWinHightlightData = new EAWinHighlightData()
            {
                EventName = ResourceCom.GetString(EventLogData.Name),
                ActionName = EventLogData.ActionName,
                State = EventLogData.EventState
            };
            // EntityObjName remains null when no entity is attached.
            if (EventLogData.EntityData != null)
                eaWinHightlightData.EntityObjName = EventLogData.EntityData.ObjName;

            GlobalManager.EventAggreator.GetEvent<EAWinHighlightEvent>().Publish(eaWinHightlightData);
        }
    }

    public class EAWinHighlightData
    {
        public String ActionName;
        public String EventName;
        public String EntityObjName;
        public int State;
    }
    public class EAWinHighlightEvent : CompositePresentationEvent<EAWinHighlightData> { }
}
