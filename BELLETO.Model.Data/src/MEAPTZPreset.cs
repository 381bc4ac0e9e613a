/*
 * PTZ-preset action that publishes its preset index with the event's resolved name, action name,
 * state and entity ObjName as EAPTZPresetData on EAPTZPresetEvent.
 */
using BELLETO.Model.Common;
using ValroRio.Event;
using System;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MEAPTZPreset : MAAction
    {
        private int _presetIndex;

        public MEAPTZPreset()
        {
            ActionType = ActionTypes.MEAPTZPreset;
            // PresetIndex starts at -1; ExAction forwards whatever value it holds without a range
            // check.
            PresetIndex = -1;
            IsEventObject = false;
            IsNotAllowRepeat = false;
        }

        public override void ExAction()
        {

            var eaPtzPresetData = new EAPTZPresetData()
            {
                PresetIndex = PresetIndex,
                EventName = ResourceCom.GetString(EventLogData.Name),
                ActionName = EventLogData.ActionName,
                State = EventLogData.EventState
            };
            // Without an entity the message carries EntityObjName null.
            if (EventLogData.EntityData != null)
                eaPtzPresetData.EntityObjName = EventLogData.EntityData.ObjName;
            GlobalManager.EventAggreator.GetEvent<EAPTZPresetEvent>().Publish(eaPtzPresetData);
        }

        public int PresetIndex
        {
            get { return _presetIndex; }
            set { _presetIndex = value; }
        }
    }

    public class EAPTZPresetData
    {
        public String ActionName;
        public String EventName;
        public String EntityObjName;
        public int PresetIndex;
        public int State;
    }
    public class EAPTZPresetEvent : CompositePresentationEvent<EAPTZPresetData> { }
}
