/*
 * Builds the event step of the rule editor: one Event view model per event reported by the global
 * SDK event source. The event whose name matches the rule's saved EventLink is preselected.
 * Whenever the selection changes, the rule's EventLink is replaced by the selected event's link
 * item, or set to null when nothing is selected. TestEvent delegates validation to the selected
 * event.
 */
using System;
using System.Collections.Generic;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using BELLETO.Model.ISDK;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 事件操作类
    /// </summary>
    public class EventOperator : OperatorControl
    {
        #region 私有字段
        /// <summary>
        /// 联动规则关联项
        /// </summary>
        readonly MLinkRule _linkRuleItem;

        /// <summary>
        /// 事件基类
        /// </summary>
        private MIEventAssist _eventA;
        #endregion

        /// <summary>
        /// 构造联动事件配置项
        /// </summary>
        /// <param name="linkRule">联动规则项</param>
        public EventOperator(MLinkRule linkRule)
        {
            _controlCommand = new DelegateCommand(ExNextOrLastStepCommand);
            _linkRuleItem = linkRule;
            InitData();
        }

        /// <summary>
        /// 初始化联动事件配置器
        /// </summary>
        protected override sealed void InitData()
        {
            _eventA = GlobalSDKData.EventA;
            ExInitData();
            // Subscribed only after loading, so selecting the matching event inside ExInitData
            // does not pass through this handler.
            CurrentObjectChanged += EventOperatorCurrentObjectChanged;
        }

        private void ExInitData()
        {
            List<MEvent> events = _eventA.GetEventList();
            foreach (MEvent et in events)
            {
                Event itemEvent;
                // Matching is by name; the event whose name equals the saved link is built around
                // that existing link and becomes current.
                if (_linkRuleItem.EventLink != null && _linkRuleItem.EventLink.Name == et.EventName)
                {
                    itemEvent = new Event(et, _linkRuleItem.EventLink, _linkRuleItem) { ParentObject = this };
                    CurrentObject = itemEvent;
                }
                else
                    itemEvent = new Event(et, _linkRuleItem) { ParentObject = this };
                ObjectControlS.Add(itemEvent);
            }
            // With no saved match, base.InitData runs and the handler is called by hand because it
            // is not subscribed yet. The rule's EventLink then follows whatever is current, or
            // becomes null.
            if (_currentObject == null)
            {
                base.InitData();
                EventOperatorCurrentObjectChanged(null, null);
            }
        }

        private void EventOperatorCurrentObjectChanged(object sender, DataChangedArgs e)
        {
            var @event = _currentObject as Event;
            _linkRuleItem.EventLink = @event != null ? @event.EventLinkItem : null;
        }

        /// <summary>
        /// 事件提示
        /// </summary>
        public string EventPrompt
        {
            get 
            {
                var cEvent = _currentObject as Event;
                return cEvent != null ? cEvent.ControlName : null;
            }
        }

        #region 公共事件
        /// <summary>
        /// 上一步或下一步事件
        /// </summary>
        public event EventHandler NextorLastStepEvent;
        /// <summary>
        /// Forwards the command parameter as the event sender, with null arguments.
        /// </summary>
        private void ExNextOrLastStepCommand(object sender)
        {
            if (NextorLastStepEvent != null)
                NextorLastStepEvent(sender, null);
        }

        /// <summary>
        /// 判断事件有效性
        /// </summary>
        /// <returns></returns>
        public bool TestEvent()
        {
            // Fails when no event is selected; otherwise the selected event's own TestAdd decides.
            var @event = _currentObject as Event;
            if (@event != null)
                return @event.TestAdd();
            return false;
        }
        #endregion
    }
}
