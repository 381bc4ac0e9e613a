/*
 * A view-model for one window slot of a plan: it holds an MPlanWin record and a group operator,
 * and builds a checkable context menu with one entry per group. InitData checks the entry whose
 * handle matches the record's GroupHandleString and makes that group visible. DataIsCheckedChanged
 * keeps at most one entry checked and writes the choice back into the record. The position and
 * size properties forward to an optional MTVWallScreen and return empty values when none is set.
 */
using System;
using System.Windows;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using ValroRio.Log;
namespace BELLETO.ViewModel.Main
{
   public class VMPlanWin:ControlData
    {
        /// <summary>
        /// The record keeps the readonly reference, but its group name and handle are rewritten
        /// each time a menu choice changes.
        /// </summary>
        public readonly MPlanWin MPlanWinItem;

        /// <summary>
        /// 已经配置到预案框架上的数据
        /// </summary>
        #region 自定义属性

        private GroupOperator _groupOper;
        /// <summary>
        /// The setter only stores the operator; VMPlan calls InitData afterwards to rebuild the
        /// menu from it.
        /// </summary>
        public GroupOperator GroupOper
        {
            get { return _groupOper; }
            set { _groupOper = value; }
        }
        private MTVWallScreen _mChannelData;
        public MTVWallScreen MChannelData
        {
            get { return _mChannelData; }
            set
            {
                _mChannelData = value;
                NotifyChange();
            }
        }
        #endregion

        /// <summary>
        /// The menu is built at once, so the group operator must not be null.
        /// </summary>
        public VMPlanWin(MPlanWin mPlanWin,GroupOperator groupOper)
        {            
            MPlanWinItem = mPlanWin;
            _groupOper = groupOper;      
            InitData();
        }

        /// <summary>
        /// Clears and rebuilds the menu. The match is made on the group's ObjName handle, not its
        /// display name, and GroupName takes the matched group's display name. With no match
        /// GroupName becomes null.
        /// </summary>
        public void InitData()
        {
            ContextMenuData.Clear();
            bool flg = true;
            foreach (VMGroup item in _groupOper.ObjectControlS)
            {
                IsCheckedMenuItemControlData ismd = new IsCheckedMenuItemControlData
                {
                    ControlName = item.Name,
                    HandleString = item.GroupItem.ObjName
                };
                if (item.GroupItem.ObjName == MPlanWinItem.GroupHandleString)
                {
                    ismd.IsChecked = true;
                    flg = false;
                    GroupName = item.Name;

                    _isSetGroup = true;
                }
                ismd.IsCheckedChanged += DataIsCheckedChanged;
                ContextMenuData.Add(ismd);
            }          
            if (flg) GroupName = null;
            else
            {
                // Making the matched group visible feeds the visible-group counts that VMPlan uses
                // to decide whether a plan can start.
                var tmpvmGroup = _groupOper.GetObjectControl(GroupName) as VMGroup;
   
                if (tmpvmGroup != null) 
                    tmpvmGroup.ControlVis = Visibility.Visible;
            }
                
        }
        /// <summary>
        /// Set while the handler clears the other entries, so any IsCheckedChanged those changes
        /// raise returns at once instead of rewriting the record.
        /// </summary>
        private bool _testCheck;
        /// <summary>
        /// 视频数据列表ischeck改变通知数据
        /// </summary>
        private void DataIsCheckedChanged(object sender, EventArgs e)
        {
            // For example, checking B while A is checked unchecks A and stores B's name and
            // handle; unchecking B leaves both values null.
            IsCheckedMenuItemControlData newSel = (IsCheckedMenuItemControlData)sender;
            
            if (_testCheck == false)
            {
                _testCheck = true;
                foreach (var item in ContextMenuData)
                {
                    var data = item as IsCheckedMenuItemControlData;
                    if(data!=null)
                        if (!newSel.Equals(data))
                            data.IsChecked = false;
                }
                
                MPlanWinItem.GroupName = newSel.IsChecked? newSel.ControlName:null;
                MPlanWinItem.GroupHandleString = newSel.IsChecked ? newSel.HandleString : null;

                _testCheck = false;

                NotifyChange();
            }
        }

        #region 基于模块的属性
        private Visibility _hostVis;
        public Visibility HostVis
        {
            get { return _hostVis; }
            set
            {
                _hostVis = value;
                NotifyChange();
            }
        }
        
        /// <summary>
        /// 用于记录已经配置好的组名绑定实体
        /// </summary>
        public string GroupName
        {
            // Reading also refreshes _isSetGroup from the record, with no notification, so
            // IsSetGroup matches the last read of GroupName.
            get
            {
                if (string.IsNullOrWhiteSpace(MPlanWinItem.GroupName))
                {
                    _isSetGroup = false;
                }
                else
                {
                    _isSetGroup = true;
                }
                return MPlanWinItem.GroupName;
            }
            set
            {
                MPlanWinItem.GroupName = value;
                NotifyChange();
            }
        }

        #region 基于视图视频的属性
        public string Name
        {
            // Every geometry property falls back to an empty or zero value when no screen data is
            // set, and the setters do nothing in that case.
            get { return _mChannelData != null ? _mChannelData.Name : ""; }
        }
        public int LayoutIndex
        {
            get { return _mChannelData != null ? _mChannelData.LayoutIndex : 0; }
        }
        public double PointX
        {
            get { return _mChannelData != null ? _mChannelData.PointX : 0; }
            set
            {
                if (_mChannelData == null) return;
                _mChannelData.PointX = value;
                NotifyChange();
            }
        }
        public double PointY
        {
            get { return _mChannelData != null ? _mChannelData.PointY : 0; }
            set
            {
                if (_mChannelData == null) return;
                _mChannelData.PointY = value;
                NotifyChange();
            }
        }

        public double Width
        {
            get { return _mChannelData != null ? _mChannelData.Width : 0; }
            set
            {
                if (_mChannelData == null) return;
                _mChannelData.Width = value;
                NotifyChange();
            }
        }
        public double Height
        {
            get { return _mChannelData != null ? _mChannelData.Height : 0; }
            set
            {
                if (_mChannelData == null) return;
                _mChannelData.Height = value;
                NotifyChange();
            }
        }
     #endregion
        /// <summary>
        /// Set by InitData on a match and by the GroupName getter; only the IsSetGroup setter
        /// raises a change notification.
        /// </summary>
        private bool _isSetGroup;
        public bool IsSetGroup
        {
            get { return _isSetGroup; }
            set
            {
                _isSetGroup = value;
                NotifyChange();
            }
        }
        #endregion
    }
}
