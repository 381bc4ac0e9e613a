/*
 * Event-log query that adds channel, device, object and title filters to the shared query fields.
 */
using System;

namespace BELLETO.Model.ISDK
{
    [Serializable]
    public class MQueryServerEventLogInfo : MAQueryServerLogInfo
    {
        public string channel;

        public string device;

        public string obj;

        public string title;
    }
}
