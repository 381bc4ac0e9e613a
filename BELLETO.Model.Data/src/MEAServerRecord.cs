/*
 * Server-record action that publishes the entity's ObjName, the record duration as text and the
 * event's resolved name, action name and state as EAServerRecordData on EAServerRecordEvent.
 * RecordTime holds the duration as a string, and RecordDateTime gives a parsed view of it.
 */
using System;
using BELLETO.Model.Common;
using ValroRio.Event;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MEAServerRecord : MAAction
    {
        private String _recordTime;
        public MEAServerRecord()
        {
            // Defaults to five minutes in h:mm:ss form; the event-object and no-repeat flags are
            // turned off.
            RecordTime = "00:05:00";
            IsEventObject = false;
            IsNotAllowRepeat = false;
        }

        public override void ExAction()
        {
            // Reads EventLogData.EntityData directly, so this action requires an entity on the
            // event.
            var eaServerRecordData = new EAServerRecordData()
                                         {
                                             EntityObjName = EventLogData.EntityData.ObjName,
                                             RecordTime = RecordTime,
                                             EventName = ResourceCom.GetString(EventLogData.Name),ActionName = EventLogData.ActionName,State = EventLogData.EventState
                                         };

            GlobalManager.EventAggreator.GetEvent<EAServerRecordEvent>().Publish(eaServerRecordData);
        }

        public String RecordTime
        {
            get { return _recordTime; }
            set { _recordTime = value; }
        }

        /// <summary>
        /// DateTime.Parse gives today's date with that time of day, so "00:05:00" becomes midnight
        /// plus five minutes. The setter keeps only the time of day, in the current culture's long
        /// time format, which Parse reads back.
        /// </summary>
        public DateTime RecordDateTime
        {
            get
            {
                return DateTime.Parse(RecordTime);
            }
            set
            {
                RecordTime = value.ToLongTimeString();
            }
        }
    }

    public class EAServerRecordData
    {
        public String ActionName;
        public String EventName;
        public String EntityObjName;
        public String RecordTime;
        public int State;
    }
    public class EAServerRecordEvent : CompositePresentationEvent<EAServerRecordData> { }
}
