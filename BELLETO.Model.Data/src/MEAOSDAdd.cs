/*
 * OSD-add action that publishes an EAOSDAddData message on EAOSDAddEvent. The message holds the
 * event's resolved name and action name and, when an entity is attached, its ObjName as
 * HandString. It sends no state, and this class keeps the base constructor's defaults.
 */
using System;
using BELLETO.Model.Common;
using ValroRio.Event;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MEAOSDAdd : MAAction
    {
        public override void ExAction()
        {
            var eaOsdAddData = new EAOSDAddData()
                                   {
                                       EventName = ResourceCom.GetString(EventLogData.Name),
                                       ActionName = EventLogData.ActionName,
                                   };
            // HandString stays null when no entity is attached.
            if (EventLogData.EntityData != null)
                eaOsdAddData.HandString = EventLogData.EntityData.ObjName;
            GlobalManager.EventAggreator.GetEvent<EAOSDAddEvent>().Publish(eaOsdAddData);

        }
    }

    /// <summary>
    /// The payload exposes properties where the sibling messages use public fields.
    /// </summary>
    public class EAOSDAddData
    {
        private String _actionName;

        public String ActionName
        {
            get { return _actionName; }
            set { _actionName = value; }
        }

        private String _eventName;

        public String EventName
        {
            get { return _eventName; }
            set { _eventName = value; }
        }

        private String _handString;

        public String HandString
        {
            get { return _handString; }
            set { _handString = value; }
        }
    }
    public class EAOSDAddEvent : CompositePresentationEvent<EAOSDAddData> { }
}
