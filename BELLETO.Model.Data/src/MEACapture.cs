/*
 * Capture action: when run, it packs its count and interval with the event's resolved name, action
 * name, state and entity ObjName into an EACaptureData message. It then publishes that message on
 * EACaptureEvent through GlobalManager.EventAggreator for the subscribers.
 */
using BELLETO.Model.Common;
using ValroRio.Event;
using System;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MEACapture : MAAction
    {
        /// <summary>
        /// Both settings start at 1 and are copied into the message without range checks.
        /// </summary>
        private int _captureCount = 1;
        private int _intervalTime = 1;
        public MEACapture()
        {
            ActionType = ActionTypes.MEACapture;
        }

        public int CaptureCount
        {
            get { return _captureCount; }
            set { _captureCount = value; }
        }
        public int IntervalTime
        {
            get { return _intervalTime; }
            set { _intervalTime = value; }
        }

        public override void ExAction()
        {
            // The event name sent is whatever ResourceCom.GetString returns for the stored name.
            var eaCaptureData = new EACaptureData()
            {
                CaptureNum = CaptureCount,
                IntervalTime = IntervalTime,
                EventName = ResourceCom.GetString(EventLogData.Name),
                ActionName = EventLogData.ActionName,
                State = EventLogData.EventState
            };
            // Without an entity, EntityObjName stays null in the message.
            if (EventLogData.EntityData != null)
                eaCaptureData.EntityObjName = EventLogData.EntityData.ObjName;

            GlobalManager.EventAggreator.GetEvent<EACaptureEvent>().Publish(eaCaptureData);
        }
    }

    public class EACaptureData
    {
        public String ActionName;
        public String EventName;
        public String EntityObjName;
        public int CaptureNum;
        public int IntervalTime;
        public int State;
    }
    public class EACaptureEvent : CompositePresentationEvent<EACaptureData> { }
}
