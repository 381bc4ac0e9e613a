/*
 * Keeps each tri-state group CheckBox in step with the EventFilter items of its bound
 * CollectionViewGroup, in both directions. The box shows whether none, some or all of its filters
 * are checked, and checking or unchecking the box sets every filter. A filter-to-box dictionary
 * routes each filter's change event back to its box. Each box's Tag acts as a guard: null before
 * setup, true while code is changing states, and false when idle.
 */
#region using
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using BELLETO.ViewModel.Main;
using System.Windows;
using BELLETO.ViewModel.Base;
#endregion

namespace BELLETO.View.Main
{
    /// <summary>
    /// 事件过滤设置控件.
    /// </summary>
    public partial class EventFilterSetCtl
    {
        #region 字段
        /// <summary>
        /// 事件细化过滤CheckBox字典
        /// </summary>
        private readonly Dictionary<EventFilter, CheckBox> _eventSubCheckDic = new Dictionary<EventFilter, CheckBox>();
        #endregion

        #region 初始化
        /// <summary>
        /// 初始化<see cref="EventFilterSetCtl" />类的新实例.
        /// </summary>
        public EventFilterSetCtl()
        {
            this.InitializeComponent();
        }
        #endregion

        #region 方法
        /// <summary>
        /// 复选框组加载完成
        /// </summary>
        /// <param name="sender">源</param>
        /// <param name="e">参数</param>
        private void CheckBoxGroupBoxInitialized(object sender, EventArgs e)
        {
            // Runs once for each group box, and this first call also turns the box's Tag from null
            // to false, which enables the Checked and Unchecked handlers.
            this.SetGroupCheckBox(sender);
        }

        /// <summary>
        /// 子事件过滤状态改变
        /// </summary>
        /// <param name="sender">源</param>
        /// <param name="e">参数</param>
        private void EventSubIteIsCheckedChanged(object sender, EventArgs e)
        {
            EventFilter ef = (EventFilter)sender;
            CheckBox cb;
            this._eventSubCheckDic.TryGetValue(ef, out cb);

            // A true Tag means the group box is itself setting its filters, so the recount is
            // skipped for each filter during that loop; the box's new state already holds.
            if(cb == null || cb.Tag == null || (bool)cb.Tag == true)
            {
                return;
            }

            SetGroupCheckBox(cb);
        }

        /// <summary>
        /// 组过滤设置子项被选中
        /// </summary>
        /// <param name="sender">源</param>
        /// <param name="e">参数</param>
        private void CheckBoxGroupBoxChecked(object sender, RoutedEventArgs e)
        {
            var cb = (CheckBox)sender; 
            // Ignored before setup and when the state was set by SetGroupCheckBox, so a recount
            // never rewrites every filter.
            if(cb.Tag == null || (bool)cb.Tag == true)
            {
                return;
            }
            cb.Tag = true;

            var eventFilterGroup = (CollectionViewGroup)(cb.DataContext);

            foreach(EventFilter filter in eventFilterGroup.Items)
            {
                filter.IsChecked = true;
            }

            cb.Tag = false;
        }

        /// <summary>
        /// 组过滤设置子项未被选中
        /// </summary>
        /// <param name="sender">源</param>
        /// <param name="e">参数</param>
        private void CheckBoxGroupBoxUnchecked(object sender, RoutedEventArgs e)
        {
            var cb = (CheckBox)sender; 
            // Mirrors the checked handler; an indeterminate state raises neither handler, so
            // filters only receive a full true or false.
            if(cb.Tag == null || (bool)cb.Tag == true)
            {
                return;
            }
            cb.Tag = true;

            var eventFilterGroup = (CollectionViewGroup)(cb.DataContext);

            foreach(EventFilter filter in eventFilterGroup.Items)
            {
                filter.IsChecked = false;
            }

            cb.Tag = false;
        }

        /// <summary>
        /// 设置组合控件的CheckBox的状态
        /// </summary>
        /// <param name="sender">控件<see cref="CheckBox"/></param>
        private void SetGroupCheckBox(object sender)
        {
            CheckBox cb = (CheckBox)sender;
            var eventFilterGroup = (CollectionViewGroup)(cb.DataContext);

            int selCount = 0;

            foreach(EventFilter filter in eventFilterGroup.Items)
            {
                if(filter.IsChecked)
                {
                    selCount++;
                }
                // Each filter is registered only once, so repeated calls never add a second
                // subscription; the first box seen for a filter stays its owner.
                if (!this._eventSubCheckDic.Keys.Contains(filter))
                {
                    this._eventSubCheckDic.Add(filter, cb);
                    filter.IsCheckedChanged += this.EventSubIteIsCheckedChanged;
                }
            }

            // Tag stays true while IsChecked is set, so the Checked or Unchecked event this raises
            // does not push the state back down to the filters.
            cb.Tag = true;
            if(selCount == 0)
            {
                cb.IsChecked = false;
            }
            else if(selCount < eventFilterGroup.Items.Count)
            {
                // Example: with 2 of 3 filters checked, selCount is 2, which is below 3, so the
                // box shows indeterminate.
                cb.IsChecked = null;
            } 
            else
            {
                cb.IsChecked = true;
            } 
            cb.Tag = false;
        }
        #endregion
    }
}
