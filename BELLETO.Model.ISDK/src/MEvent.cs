/*
 * Describes one event kind by its name, numeric type value, group and parameter entity type, and
 * defines the EventGroupTypes enum of groups. Every property is a plain wrapper over its own
 * private field, with no checks.
 */
using System;
using System.Text;
using System.ComponentModel;

namespace BELLETO.Model.ISDK
{
    /// <summary>
    /// 事件信息
    /// </summary>
    [Serializable]
    public class MEvent
    {
        /// <summary>
        /// 事件名称
        /// </summary>
        private string _eventName;
        public string EventName { get { return _eventName; } set { _eventName = value; } }

        /// <summary>
        /// 事件类型
        /// </summary>
        private int _typeValue;
        public int TypeValue { get { return _typeValue; } set { _typeValue = value; } }

        /// <summary>
        /// 事件组类型
        /// </summary>
        private EventGroupTypes _eventGroupType;
        public EventGroupTypes EventGroupType { get { return _eventGroupType; } set { _eventGroupType = value; } }

        /// <summary>
        /// 参数,实体类型
        /// </summary>
        private EntityTypes _paramEntityType;
        public EntityTypes ParamEntityType { get { return _paramEntityType; } set { _paramEntityType = value; } }
    }

    /// <summary>
    /// 事件组类型
    /// </summary>
    public enum EventGroupTypes
    {
        /// <summary>
        /// Each group carries a Description string separate from its member name, so renaming a
        /// member leaves that text unchanged and the text does not have to match the name.
        /// </summary>
        [Description("EventGroupUser")]
        System,
        [Description("EventGroupEncoder")]
        Encoder,
        [Description("EventGroupAlarm")]
        Alarm,
        [Description("EventGroupOther")]
        Other
    }
}
