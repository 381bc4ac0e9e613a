/*
 * View model for one event type in a linkage rule. It pairs the event definition, MEvent, with the
 * per-rule MEventLink, which says whether the event needs entity parameters and which entities
 * trigger it. A rule-bound instance either builds a fresh link from the definition or wraps an
 * existing one. Editing shows a deep-copied link in an entity-choice window, and when that child
 * confirms, EditObjectNotified moves its link into this instance and the MLinkRule. The entity
 * picker is created lazily and seeded from the stored entity list; ConfigTestAdd turns its
 * selection back into that list.
 */
using System;
using System.Windows;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class Event : ConfigControl
    {
        #region ----构造----

        /// <summary>
        /// 构造
        /// </summary>
        public Event(MEvent eventItem)
        {
            // Only the definition is set here; _eventLinkItem and _linkRuleItem stay null, so
            // members that read the link, such as IsAllEntity, IsNeedParam and the check and edit
            // methods, need one of the other constructors.
            HandleString = eventItem.EventName;
            ControlName = ResourceCom.GetString(eventItem.EventName);
            EventType = eventItem.TypeValue;
            _eventItem = eventItem;
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="eventItem"></param>
        /// <param name="linkRule"></param>
        public Event(MEvent eventItem, MLinkRule linkRule)
        {
            _eventItem = eventItem;
            _linkRuleItem = linkRule;
            HandleString = _eventItem.EventName;
            _eventLinkItem = new MEventLink(_eventItem.EventName, _eventItem.TypeValue);
            // The flags follow the parameter entity type: any type other than Empty needs
            // parameters, Encoder also marks an encoder parameter, and Empty turns off the
            // all-entity choice.
            if (_eventItem.ParamEntityType != EntityTypes.Empty)
                _eventLinkItem.IsNeedParam = true;
            if (_eventItem.ParamEntityType == EntityTypes.Encoder)
                _eventLinkItem.IsEncoderParam = true;
            if (_eventItem.ParamEntityType == EntityTypes.Empty)
                _eventLinkItem.IsAllEntity = false;


            _controlNameKey = _eventItem.EventName;
            // The parameter area is shown only for events that need parameters; IsNeedParam reads
            // the link assigned above, so this line must come after it.
            _controlVis = IsNeedParam ? Visibility.Visible : Visibility.Collapsed;

        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="eventItem"></param>
        /// <param name="eventData"></param>
        /// <param name="linkRule"></param>
        public Event(MEvent eventItem, MEventLink eventData, MLinkRule linkRule)
        {
            _eventItem = eventItem;
            _eventLinkItem = eventData;
            _linkRuleItem = linkRule;
            HandleString = _eventItem.EventName;
            _controlNameKey = _eventItem.EventName;
            _controlVis = IsNeedParam ? Visibility.Visible : Visibility.Collapsed;

        }

        #endregion

        #region ----字段----
        private readonly MLinkRule _linkRuleItem;
        private readonly MEvent _eventItem;
        private MEventLink _eventLinkItem;
        protected EntityOperator _entityOper;
        private int ew;
        #endregion

        #region ---属性----

        public MEventLink EventLinkItem
        {
            get { return _eventLinkItem; }
        }

        public int EventType
        {
            get => ew;
            set => ew = value;
        }

        /// <summary>
        /// 每个事件的特有属性
        /// </summary>
        public string GroupName
        {
            get { return _eventItem.EventGroupType.ToString(); }

        }

        /// <summary>
        /// 事件分组的描述
        /// </summary>
        public string GroupDiscrible
        {
            get { return ResourceCom.GetString("ET_" + GroupName); }
        }

        /// <summary>
        /// 事件参数选择页面
        /// </summary>
        public EntityOperator EntityOper
        {
            // EventParamInit and the loop in ConfigTestAdd use the _entityOper field, which is
            // only set once this getter has been read.
            get { return _entityOper ?? (_entityOper = new EntityOperator(_eventItem.ParamEntityType, EventParamInit)); }
        }

        /// <summary>
        /// 所有实体
        /// </summary>
        public bool IsAllEntity
        {
            get { return _eventLinkItem.IsAllEntity; }
            set
            {
                _eventLinkItem.IsAllEntity = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 指定实体
        /// </summary>
        public bool IsSelectEntity
        {
            get { return !_eventLinkItem.IsAllEntity; }
        }

        /// <summary>
        /// 是否需要参数
        /// </summary>
        public bool IsNeedParam
        {
            get { return _eventLinkItem.IsNeedParam; }
        }

        #endregion

        #region ----方法----

        /// <summary>
        /// 编辑命令
        /// </summary>
        protected override void ExEditCommand()
        {
            if (IsNeedParam)
            {
                // The child window edits a deep copy of the link, so closing it without confirming
                // leaves this event unchanged; events without parameters open no window.
                var tempEventItem = CloneCom.DeepCopy(_eventLinkItem);
                var tempEventCtl = new Event(_eventItem, tempEventItem, _linkRuleItem);
                tempEventCtl.ObjectNotified += EditObjectNotified;

                var winTitle = ResourceCom.GetString(_eventItem.EventGroupType.ToString());
                var windowData = new WindowData
                {
                    WinName = winTitle,
                    RefStr = "EventEntityChoseCtl",
                    DataContext = tempEventCtl
                };
                GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(windowData);
            }
        }

        /// <summary>
        /// <see cref="ConfigControl"/>
        /// </summary>        
        protected override void ExOKCommand()
        {
            // A failed check returns with its message shown and nothing notified; on success the
            // parent is notified before the base OK handling runs.
            if (!ConfigTestAdd())
                return;
            base.OnObjectNotified();
            base.ExOKCommand();
        }

        /// <summary>
        /// 类型需要参数时，事件参数页面初始化
        /// </summary>
        protected virtual void EventParamInit()
        {
            // Clears the picker's selection, then calls InitIsCheckThree on each control named in
            // the stored entity list; names with no matching control are skipped.
            _entityOper.SelectedObjectControlS.Clear();
            foreach (var curObj in _eventLinkItem.EntityDataList)
            {
                ObjectControl foundControl;
                _entityOper.ObjectControlsDic.TryGetValue(curObj.ObjName, out foundControl);
                if (foundControl != null) foundControl.InitIsCheckThree();
            }
        }

        /// <summary>
        /// 子  编辑界面确认
        /// </summary>        
        public override void EditObjectNotified(object sender, EventArgs e)
        {
            var tempEventCtl = (Event)sender;
            // The confirmed copy's link object itself is taken and also stored as the rule's
            // EventLink, so both refer to the same instance afterwards.
            _eventLinkItem = tempEventCtl._eventLinkItem;
            _linkRuleItem.EventLink = tempEventCtl.EventLinkItem;
            base.EditObjectNotified(sender, e);
        }

        /// <summary>
        /// 配置检测与添加
        /// </summary>        
        /// <returns></returns>
        public bool ConfigTestAdd()
        {
            // An empty selection is rejected only when the event needs parameters and is limited
            // to chosen entities.
            if (_eventLinkItem.IsNeedParam && !_eventLinkItem.IsAllEntity)
            {
                if (EntityOper.SelectedObjectControlS.Count == 0)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show("请选择触发对象！");
                    return false;
                }
            }
            // The entity list is rebuilt from scratch from the selected controls that are
            // currently visible; group nodes are stored with EntityObjectType Other.
            _eventLinkItem.EntityDataList.Clear();
            foreach (Entity curEntity in _entityOper.SelectedObjectControlS)
            {
                if (curEntity != null && curEntity.ControlVis == Visibility.Visible)
                {
                    var curObj = new MEntityData { ObjName = curEntity.EntityItem.ObjName };
                    if (curEntity.IsGroupNode)
                        curObj.EntityObjectType = EntityDataTypes.Other;
                    _eventLinkItem.EntityDataList.Add(curObj);
                }
            }

            return true;
        }

        public bool TestAdd()
        {
            // Applies the same rule as ConfigTestAdd, but checks the entity list already stored in
            // the link instead of the picker's selection, and changes nothing.
            if (_eventLinkItem.IsNeedParam && !_eventLinkItem.IsAllEntity)
            {
                if (_eventLinkItem.EntityDataList.Count == 0)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show("请选择触发对象！");
                    return false;
                }
            }
            return true;

        }
        #endregion
    }
}
