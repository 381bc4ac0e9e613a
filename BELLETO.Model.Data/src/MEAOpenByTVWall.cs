/*
 * TV-wall open action that publishes the configured layout handle, channel handle and screen
 * index, with the event's resolved name, action name, state and entity ObjName, as
 * EAOpenByTVWallData on EAOpenByTVWallEvent.
 */
using System;
using BELLETO.Model.Common;
using ValroRio.Event;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MEAOpenByTVWall : MAAction
    {

        /// <summary>
        /// Event-object and no-repeat are switched off, against the base defaults.
        /// </summary>
        public MEAOpenByTVWall()
        {
            ActionType = ActionTypes.MEAOpenByTVWall;
            IsEventObject = false;
            IsNotAllowRepeat = false;
        }

        /// <summary>
        /// Public fields filled by the configuring code and copied unchanged into the message; none
        /// are checked, so null handles or any screen index pass through.
        /// </summary>
        public String LayoutHandleStr;
        public String ChannelHandleStr;
        public int ScreenIndex;

        public override void ExAction()
        {
            var eaOpenByTvWallData = new EAOpenByTVWallData()
            {
                EventName = ResourceCom.GetString(EventLogData.Name),
                ActionName = EventLogData.ActionName,
                State = EventLogData.EventState,
                LayoutHandleStr = LayoutHandleStr,
                ChannelHandleStr = ChannelHandleStr,
                ScreenIndex = ScreenIndex
            };
            // EntityObjName stays null when the event has no entity.
            if (EventLogData.EntityData != null)
                eaOpenByTvWallData.EntityObjName = EventLogData.EntityData.ObjName;

            GlobalManager.EventAggreator.GetEvent<EAOpenByTVWallEvent>().Publish(eaOpenByTvWallData);
        }


    }

    public class EAOpenByTVWallData
    {
        public String ActionName;
        public String EventName;
        public String EntityObjName;
        public String LayoutHandleStr;
        public String ChannelHandleStr;
        public int ScreenIndex;
        public int State;
    }
    public class EAOpenByTVWallEvent : CompositePresentationEvent<EAOpenByTVWallData> { }
}
