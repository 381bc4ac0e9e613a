/*
 * Plain public-field event payload passed to EventSubHandler, holding the event's time, object
 * name and info, type, status and name.
 */
using System;

namespace BELLETO.Model.ISDK
{
    public class EventSubArgs : EventArgs
    {
        public int UserParam;
        public int UserHD;
        public string HappenTime;
        public string ObjName;
        public string ObjInfo;
        public int EventType;
        public int Status;
        public int TypeValue;
        public bool IsDefaultEvent;
        public string EventName;
    }
}
