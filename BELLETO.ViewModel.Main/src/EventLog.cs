/*
 * Exposes one MEventLogData record to the event log view as read-only properties, mostly passed
 * straight through from the record fixed at construction.
 */
using System;
using System.Text;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using System.Xml.Serialization;
using System.Windows.Media;

namespace BELLETO.ViewModel.Main
{
    [Serializable]
    public class EventLog : ControlData
    {
        private readonly MEventLogData _eventLogDataItem;

        public EventLog(MEventLogData eventLogData)
        {
            _eventLogDataItem = eventLogData;
        }
        /// <summary>
        /// 对象名称
        /// </summary>
        public string ObjName
        {
            // Reads the entity name straight from the record, without the lazy creation that
            // EntityData below performs.
            get { return _eventLogDataItem.EntityData.EntityName; }
        }
        /// <summary>
        /// 事件时间
        /// </summary>
        public string EventTime
        {
            get { return (_eventLogDataItem.EventTime); }
        }
        /// <summary>
        /// 日志提示
        /// </summary>
        public string EventTypePrompt
        {
            get { return (_eventLogDataItem.EventDetail); }
        }
        /// <summary>
        /// 联动动作
        /// </summary>
        public string ActionName
        {
            get { return (_eventLogDataItem.ActionName); }
        }
        /// <summary>
        /// 日志名称
        /// </summary>
        public string EventName
        {
            // The stored name is used as a resource key, so the displayed name is the translated
            // text.
            get { return (ResourceCom.GetString(_eventLogDataItem.Name)); }
        }
        [XmlIgnore]
        public MEntityData EntityData
        {
            // Creates an empty MEntityData and stores it in the record on first read, so this
            // getter changes the wrapped record. XmlIgnore keeps it out of XML serialization.
            get { return _eventLogDataItem.EntityData ?? (_eventLogDataItem.EntityData = new MEntityData()); }
        }

        public ImageSource IsTestEventLogImg
        {
            // Test records and all other records get different icons, chosen by resource key from
            // IsTest.
            get { return ResourceCom.GetImageSource(_eventLogDataItem.IsTest ? "TestEventLogIcoSource" : "UpEventLogIcoSource"); }
        }
    }

}
