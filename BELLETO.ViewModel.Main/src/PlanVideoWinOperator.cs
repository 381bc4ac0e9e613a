/*
 * Lays out a real-time view plan as a grid of video windows whose count follows the plan's
 * LayoutType. The layout is stored as text in the plan's RealTimeParam and read back as a
 * LayoutTypes value, whose number is used as the window count. InitData builds VMPlanWin entries
 * from the saved windows, tags the matching VideoWin slots with each window's group name and sizes
 * the list with SetLayoutTemplate. After that, SetLayoutCommand resizes the list, and ManageList
 * writes the first _videoWinCount entries back to the plan.
 */
using System;
using System.Windows;
using System.Windows.Media;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using WPFCtl.Simple;
using BELLETO.ViewModel.Base;
using System.Windows.Input;


namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 预案实时浏览操作器
    /// </summary>
    public class PlanVideoWinOperator : OperatorControl
    {
        private readonly MPlan _mPlanItem;

        private ExVideoWinOperator _videoWinOper;
        /// <summary>
        /// Starts at -1, so the first LayoutChanged always takes the grow branch and shows every
        /// entry up to the layout count.
        /// </summary>
        private int _videoWinCount = -1;
        private GroupOperator _groupOper;
        
        public PlanVideoWinOperator(MPlan mPlan, GroupOperator group)
        {
            _groupOper = group;
            _mPlanItem = mPlan;
            InitData();
        }
        
        protected sealed override void InitData()
        {
            foreach (var o in _groupOper.ObjectControlS)
            {
                o.ControlVis = Visibility.Collapsed;
            }
            // Reading LayoutType here fills RealTimeParam with the default when it is empty; the
            // numeric layout value sets the slot count.
            _videoWinOper = new ExVideoWinOperator() { LayoutType = LayoutType, LayoutCount = (int)LayoutType };
            // Plans of any other type keep an empty list, and no layout is applied here.
            if (_mPlanItem.PlanType == PlanTypes.VideoWin)
            {
                for (int i = 0; i < _mPlanItem.PlanWinList.Count; i++)
                {
                    MPlanWin plan = _mPlanItem.PlanWinList[i];
                    ObjectControlS.Add(new VMPlanWin(plan,_groupOper) { RelationObject = this });

                    // Slot i of the video window operator gets the group name of the i-th saved
                    // window, so slots and windows match by position.
                    var o = (VideoWin)_videoWinOper.ObjectControlS[i];
                    o.HandleString = plan.GroupName;
                }

                foreach (var o in _groupOper.ObjectControlS)
                {
                    if (o.ControlVis == Visibility.Visible)
                    {
                        _groupOper.CurrentObject = o;
                        break;
                    }
                }
                SetLayoutTemplate();
            }
        }
        private void SetLoopTestWin()
        {
            foreach (VMGroup group in _groupOper.ObjectControlS)
            {
                foreach (var item in _videoWinOper.ObjectControlS)
                {
                    var o = (VideoWin)item;
                    // A VideoWin's HandleString holds the group name set in InitData, so each slot
                    // joins the loop tester of the group it was saved with.
                    if(o.HandleString == group.Name) group.GroupLoopTestOper.AddPlayContainer(o);
                }
            }
        }
        public LayoutTypes LayoutType
        {
            get
            {
                // An empty RealTimeParam is replaced by L_2X2 and written to the plan, so the
                // empty string CleanData leaves reads back as this default.
                if (string.IsNullOrEmpty(_mPlanItem.RealTimeParam))
                    _mPlanItem.RealTimeParam = LayoutTypes.L_2X2.ToString();
                // Enum.Parse throws when RealTimeParam holds text that is not a LayoutTypes name.
                return (LayoutTypes)Enum.Parse(typeof(LayoutTypes), _mPlanItem.RealTimeParam);
            }
            set
            {
                _mPlanItem.RealTimeParam = value.ToString();
                NotifyChange();
            }
        }
		/// <summary>
		/// 得到窗口布局图源
		/// </summary>
		public ImageSource LayoutImage
		{
            // The resource key is built from the numeric layout value.
            get { return ResourceCom.GetImageSource("BTViewLayout_" + (int) LayoutType + "Source"); }
		}
        public ExVideoWinOperator VideoWinOper
        {
            get { return _videoWinOper; }
            set
            {
                _videoWinOper = value;
                NotifyChange();
            }
        }

        public GroupOperator GroupOper
        {
            get { return _groupOper; }
            set
            {
                _groupOper = value;
                NotifyChange();
            }
        }

        //获取设置布局命令
        ICommand _setLayoutCommand;

        public ICommand SetLayoutCommand
        {
            get { return _setLayoutCommand ?? (_setLayoutCommand = new DelegateCommand(param => ExSetLayoutCommand(param))); }
        }

        private void ExSetLayoutCommand(object obj)
        {
            if (obj == null) return;
            // The parameter must be a numeric string, and its value is cast straight to
            // LayoutTypes.
            var layoutCount = int.Parse((string)obj);
            // Exceptions from setting the layout or resizing the list are swallowed, which leaves
            // whatever state was reached by then.
            try
            {
                LayoutType = (LayoutTypes)layoutCount;
                SetLayoutTemplate();
            }
            catch (Exception)
            {
            }
        }

        private void SetLayoutTemplate()
        {
            // LayoutChanged compares against the old _videoWinCount, so the count is updated only
            // afterwards.
            LayoutChanged((int)LayoutType);
            _videoWinCount = (int)LayoutType;
            NotifyChange();
        }

        /// <summary>
        /// Example: with 4 entries in use and a new layout of 9, entries 0 to 3 are shown and 5
        /// blank ones are added. Going back to 4 shows entries 0 to 3 and collapses 4 to 8 without
        /// removing them.
        /// </summary>
        private void LayoutChanged(int layoutCount)
        {
            int count = ObjectControlS.Count;
            if (layoutCount >= _videoWinCount)
            {
                for (int i = 0; i < layoutCount; i++)
                {
                    if (i < count)
                        ((VMPlanWin)_objectControlS[i]).HostVis = Visibility.Visible;
                    else
                    {
                        var o = new VMPlanWin(new MPlanWin(), _groupOper) { RelationObject = this };
                        _objectControlS.Add(o);
                    }
                }
            }
            else if (layoutCount < _videoWinCount)
            {
                for (int i = 0; i < layoutCount; i++)
                    ((VMPlanWin)_objectControlS[i]).HostVis = Visibility.Visible;
                for (int i = layoutCount; i < _videoWinCount; i++)
                    ((VMPlanWin)_objectControlS[i]).HostVis = Visibility.Collapsed;
            }
            NotifyChange();
        }

        public void ManageList()
        {
            // Entries beyond _videoWinCount, hidden by a smaller layout, are not saved.
            _mPlanItem.PlanWinList.Clear();
            for (int i = 0; i < _videoWinCount; i++)
            {
                var o = (VMPlanWin)_objectControlS[i];
                _mPlanItem.PlanWinList.Add(o.MPlanWinItem);
            }
        }

        public void CleanData()
        {
            // Clearing RealTimeParam makes the next LayoutType read fall back to the default.
            _mPlanItem.RealTimeParam = "";
        }
        /// <summary>
        /// 停止轮巡
        /// </summary>
        public void StopTimer()
        {
            // Unlike the TV wall operator, this stops every group regardless of visibility and
            // closes no containers.
            foreach (VMGroup group in _groupOper.ObjectControlS)
            {
                if (group.GroupLoopTestOper != null)
                    group.GroupLoopTestOper.StopCmd.Execute(null);
            }
        } 
    }
}
