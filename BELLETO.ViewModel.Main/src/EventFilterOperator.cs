/*
 * Builds the checkable event filters for the filter settings from a stored XML config and the
 * SDK's current event list. On OK it writes the check states back to that file, and it tells
 * callers whether an event is subscribed. InitData runs at construction and again after a
 * successful settings dialog, each time rebuilding ObjectControlS from scratch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using ValroRio.Log;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using System.Windows.Input;
using TextBox = System.Windows.Controls.TextBox;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 事件过滤
    /// </summary>
    public class EventFilterOperator : ConfigControl
    {
        private MEventFilterAssist _eventFilterA;
        public EventFilterOperator()
        {
            InitData();
        }
        /// <summary>
        /// Sealed because the constructor calls it, so derived classes cannot change what runs
        /// during construction.
        /// </summary>
        protected sealed override void InitData()
        {
            string filename = GlobalMethod.GetConfigFilename("EventManage\\EventFilterConfig.xml");
            _eventFilterA = new MEventFilterAssist(filename);
            MIEventAssist eventA = GlobalSDKData.EventA;
            eventA.GetEventFilterConditionXML(filename);
            ObjectControlS.Clear();
            MIEventAssist appPluginData = GlobalSDKData.EventA;
            List<MEvent> mEvents = appPluginData.GetEventList();
            //插件没有加载的情况下，使用默认值
            if (_eventFilterA.EventFilterList.Count == 0 || _eventFilterA.EventFilterList.Count != mEvents.Count)
            {
                // Stored filters are discarded and rebuilt, all checked and subscribed, when none
                // were loaded or their count differs from the SDK's event list. Only the counts
                // are compared, so a stored list of the same length is kept as is.
                _eventFilterA.EventFilterList.Clear();
                foreach (MEvent evt in mEvents)
                {
                    EventFilter tt = new EventFilter(evt) { IsChecked = true, ParentObject = this };
                    tt.EventFilterItem.IsSub = true;
                    _eventFilterA.EventFilterList.Add(tt.EventFilterItem);
                    ObjectControlS.Add(tt);
                }
            }
            else
            {
                // Each stored filter is wrapped unchanged, and its IsSub gives the initial check
                // state.
                foreach (MEventFilter filters in _eventFilterA.EventFilterList)
                {
                    EventFilter eventFilter = new EventFilter(filters) { ParentObject = this };
                    ObjectControlS.Add(eventFilter);
                }
            }
            // Runs after the list is filled, so it sees the rebuilt items.
            ManageIsCheckAll();
        }
        protected override void ExOKCommand()
        {
            // Check states are copied into IsSub only here, just before saving, so unsaved
            // checkbox changes do not affect TestIsSub.
            foreach (EventFilter item in ObjectControlS)
            {
                item.EventFilterItem.IsSub = item.IsChecked;
            }
            _eventFilterA.SaveData();
            base.ExOKCommand();
        }

        //过滤设置
        protected ICommand _setFilterCmd;
        /// <summary>
        /// 过滤设置命令
        /// </summary>
        public ICommand SetFilterCmd
        {
            get { return _setFilterCmd ?? (_setFilterCmd = new DelegateCommand(param => ExSetFilterCmd())); }
        }
        protected virtual void ExSetFilterCmd()
        {
            // A separate operator instance is edited in the window, so this instance's items
            // change only through the InitData reload below.
            EventFilterOperator eventFilterOperator = new EventFilterOperator();
            WindowData windowData = new WindowData
            {
                WinName = "事件过滤设置",
                RefStr = "EventFilterSetCtl",
                DataContext = eventFilterOperator
            };
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(windowData);
            // Reloads from the config file only when the window's operator reports success once
            // Publish has returned.
            if (eventFilterOperator.IsConfigSucceed)//成功
            {
                InitData();
            }
        }
        /// <summary>
        /// 判断事件是否订阅
        /// </summary>
        /// <param name="eventName"></param>
        /// <returns></returns>
        public bool TestIsSub(string eventName)
        {
            // An IsCheckAll of false returns false at once; null or true falls through to the
            // per-item test. That test needs a filter with a matching name whose saved IsSub is
            // true, and a name with no filter gives false.
            if (IsCheckAll != null && (bool)!IsCheckAll) return false;
            return ObjectControlS.Cast<EventFilter>().Any(eventFilter => eventFilter.EventFilterItem.Name == eventName && eventFilter.EventFilterItem.IsSub);
        }
    }
}
