/*
 * Client-record action that publishes an EAClientRecordData message with its record time and the
 * event's resolved name, action name, state and entity ObjName on EAClientRecordEvent.
 */
using BELLETO.Model.Common;
using ValroRio.Event;
using System;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MEAClientRecord : MAAction
    {
        private int _recordTime;
        /// <summary>
        /// RecordTime defaults to 2, and the event-object and no-repeat flags are turned off,
        /// against the base defaults.
        /// </summary>
        public MEAClientRecord()
        {
            ActionType = ActionTypes.MEAClientRecord;
            RecordTime = 2;
            IsEventObject = false;
            IsNotAllowRepeat = false;
        }

        public override void ExAction()
        {
            var eaClientRecordData = new EAClientRecordData()
            {
                EventName = ResourceCom.GetString(EventLogData.Name),
                RecordTime = RecordTime,
                ActionName = EventLogData.ActionName,
                State = EventLogData.EventState
            };
            // EntityObjName is left null when the event has no entity.
            if (EventLogData.EntityData != null)
                eaClientRecordData.EntityObjName = EventLogData.EntityData.ObjName;
            GlobalManager.EventAggreator.GetEvent<EAClientRecordEvent>().Publish(eaClientRecordData);
        }

        public int RecordTime
        {
            get { return _recordTime; }
            set { _recordTime = value; }
        }
    }


    public class EAClientRecordData
    {
        public String ActionName;
        public String EventName;
        public String EntityObjName;
        public int RecordTime;
        public int State;
    }
    public class EAClientRecordEvent : CompositePresentationEvent<EAClientRecordData> { }
}
