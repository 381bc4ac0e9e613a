/*
 * Entity-shine action that publishes the event's resolved name, state, action name and entity
 * ObjName as EAEntityShineData on EAEntityShineEvent, relying on the base flag defaults.
 */
using BELLETO.Model.Common;
using ValroRio.Event;
using System;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MEAEntityShine : MAAction
    {
        public MEAEntityShine()
        {
            ActionType = ActionTypes.MEAEntityShine;
        }

        public override void ExAction()
        {
            var eaEntityShineData = new EAEntityShineData()
                                        {
                                            EventName = ResourceCom.GetString(EventLogData.Name),
                                            State = EventLogData.EventState,
                                            ActionName = EventLogData.ActionName
                                        };
            // Without an entity the message goes out with EntityObjName null.
            if (EventLogData.EntityData != null)
                eaEntityShineData.EntityObjName = EventLogData.EntityData.ObjName;

            GlobalManager.EventAggreator.GetEvent<EAEntityShineEvent>().Publish(eaEntityShineData);
        }
    }

    public class EAEntityShineData
    {
        public String ActionName;
        public String EventName;
        public String EntityObjName;
        public int State;
    }
    public class EAEntityShineEvent : CompositePresentationEvent<EAEntityShineData> { }
}
