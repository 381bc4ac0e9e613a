/*
 * Abstract base for configurable actions: each subclass overrides ExAction to do its work and
 * reads the current event context from EventLogData. The constructor sets defaults that subclass
 * constructors may then change: event-object, needs-parameter and no-repeat are true, and the
 * entity list starts empty. IsNeedParam, IsNotAllowRepeat, IsHasRoot and EventLogData carry
 * XmlIgnore, so XML serialization keeps only IsEventObject, ActionType and EntityDataList.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BELLETO.Model.Data
{
    [Serializable]
    public abstract class MAAction
    {
        private Boolean _isEventObject;
        private ActionTypes _actionType;
        private List<MEntityData> _entityDataList;
        private bool _isNeedParam;
        private bool _isNotAllowRepeat;
        private bool _isHasRoot;

        /// <summary>
        /// Publishing subclasses dereference EventLogData here, so it has to be assigned before
        /// this is called.
        /// </summary>
        public abstract void ExAction();
        /// <summary>
        /// Subclass constructors run after this one, so their assignments override these defaults;
        /// IsHasRoot is left false.
        /// </summary>
        protected MAAction()
        {
            IsEventObject = true;
            IsNeedParam = true;
            IsNotAllowRepeat = true;
            EntityDataList = new List<MEntityData>();
        }
        public Boolean IsEventObject
        {
            get { return _isEventObject; }
            set { _isEventObject = value; }
        }
        public ActionTypes ActionType
        {
            get { return _actionType; }
            set { _actionType = value; }
        }
        public List<MEntityData> EntityDataList
        {
            get { return _entityDataList; }
            set { _entityDataList = value; }
        }
        [XmlIgnore]
        public bool IsNeedParam
        {
            get { return _isNeedParam; }
            set { _isNeedParam = value; }
        }
        [XmlIgnore]
        public bool IsNotAllowRepeat
        {
            get { return _isNotAllowRepeat; }
            set { _isNotAllowRepeat = value; }
        }

        [XmlIgnore]
        public MEventLogData EventLogData { get; set; }

        [XmlIgnore]
        public bool IsHasRoot
        {
            get { return _isHasRoot; }
            set { _isHasRoot = value; }
        }
    }
}
