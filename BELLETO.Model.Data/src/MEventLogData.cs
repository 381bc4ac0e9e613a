/*
 * Log record for one event occurrence, as raised through MEventLinkManage: the time, the target
 * entity, the detail message and the names of the actions run.
 */
#region

using System;
using System.Xml.Serialization;

#endregion

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MEventLogData : MAEventBaseData
    {
        public int EventState { get; set; }
        public String EventTime { get; set; }
        public MEntityData EntityData { get; set; }
        public String EventDetail { get; set; }
        public String ActionName { get; set; }
        /// <summary>
        /// Excluded from XML serialization, so a record reloaded that way reads IsTest as false.
        /// </summary>
        [XmlIgnore]
        public bool IsTest { get; set; }
    }
}
