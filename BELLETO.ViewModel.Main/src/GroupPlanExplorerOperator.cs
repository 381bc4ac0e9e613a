/*
 * Provides the explorer-side view model of the group-plan module: it receives the plan and group
 * configuration stores and builds a group operator, a plan operator and a docking operator over
 * both on demand. The docking operator's getter reads PlanOper and GroupOper, so the first read of
 * DockingOper creates all three. CleanData and UpdateData tear down in the same order: mark the
 * docking operator as fully closed, close its documents, close the plan explorers, then drop all
 * three references so the next access rebuilds them from the stores. The Show methods forward to
 * the docking operator only once it exists and has a current data context.
 */
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 分组预案资源管理
    /// </summary>
    public class GroupPlanExplorerOperator : OperatorControl
    {
        /// <summary>
        /// These stores come from the owning content and outlive the operators built here, which
        /// are rebuilt from them after each teardown.
        /// </summary>
        private readonly MPlanAssist _planA;
        private readonly MGroupAssist _groupA;
        
        /// <summary>
        /// Both are created by their getters and set back to null by CleanData and UpdateData.
        /// </summary>
        private GroupOperator _groupOper;
        private PlanOperator _planOper;
        /// <summary>
        /// 停靠菜单项操作
        /// </summary>
        private PlanDockOperator _dockingOper;
        
        /// <summary>
        /// 分组预案资源管理
        /// </summary>
        /// <param name="mPlanA">预案资源管理对象</param>
        /// <param name="mGroupA">分组资源管理对象</param>
        public GroupPlanExplorerOperator(MPlanAssist mPlanA,MGroupAssist mGroupA)
        {
            _planA = mPlanA;
            _groupA = mGroupA;
        }

        /// <summary>
        /// 分组操作
        /// </summary>
        public GroupOperator GroupOper
        {
            get
            {
                if(_groupOper == null)
                {
                    // The group operator is built for the video-window plan type and points back
                    // to this object as its parent.
                    _groupOper= new GroupOperator(_groupA, PlanTypes.VideoWin)
                    {
                        ParentObject = this,
                    };
                    // IsEnabled is combined only when both operators exist, so it is set by
                    // whichever getter runs second; through DockingOper, PlanOper is built first,
                    // so the update happens here.
                    if (_groupOper != null && _planOper != null)
                        IsEnabled = _groupOper.IsEnabled || _planOper.IsEnabled;
                    // Runs each time a new group operator is built, including after a teardown: it
                    // marks entities as initialized and asks the main menu to refresh IsLoaded.
                    GlobalVMData.IsInitEntity = true;
                    GlobalBinding.Instance.MainMenuOper.NotifyChange("IsLoaded");
                }
                return _groupOper;
            }
            set { _groupOper = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 预案操作
        /// </summary>
        public PlanOperator PlanOper
        {
            get
            {
                if (_planOper == null)
                {
                    _planOper = new PlanOperator(_planA,ContentModels.Explorer)
                    {
                        ParentObject = this,
                    };
                    // Same rule as in GroupOper: this branch sets IsEnabled only if the group
                    // operator already exists.
                    if (_groupOper != null && _planOper != null)
                        IsEnabled = _groupOper.IsEnabled || _planOper.IsEnabled;
                }
                return _planOper;
            }
            set
            {
                _planOper = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 停靠菜单操作
        /// </summary>
        public PlanDockOperator DockingOper
        {
            // Arguments are evaluated left to right, so PlanOper is created before GroupOper.
            get { return _dockingOper ?? (_dockingOper = new PlanDockOperator(PlanOper,GroupOper)); }
            set{ _dockingOper = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 重新加载预案和分组
        /// </summary>
        public void ConfigRefresh()
        {
            // The message box appears before the teardown; UpdateData only clears, and the view
            // rebuilds the operators through the getters after NotifyChange.
            MessageBox.Show("分组预案内容已更改，需要更新!");
            UpdateData();
            NotifyChange();
        }

        /// <summary>
        /// 清理数据
        /// </summary>
        public override void CleanData()
        {
            if (_dockingOper != null)
            {
                // The flag is set before CloseAllDocument runs, so it is already true while the
                // documents close.
                _dockingOper._isAllClosed = true;
                _dockingOper.CloseAllDocument();
            }
            if (_planOper != null)
                _planOper.CloseAllExplorer();
            // The references are dropped even if they were already null, so the next getter call
            // builds fresh operators.
            _dockingOper = null;
            _planOper = null;
            _groupOper = null;
        }

        /// <summary>
        /// Performs the same teardown as CleanData; ConfigRefresh calls it.
        /// </summary>
        private void UpdateData()
        {
            if (_dockingOper != null)
            {
                _dockingOper._isAllClosed = true;
                _dockingOper.CloseAllDocument();
            }
            if (_planOper != null)
                _planOper.CloseAllExplorer();
            _dockingOper = null;
            _planOper = null;
            _groupOper = null;
        }
        /// <summary>
        /// 显示分组管理器窗体
        /// </summary>
        /// <param name="group">分组对象</param>
        public void ShowGroupExplorerControl(VMGroup group)
        {
            // Does nothing until the docking operator has been created and has a current data
            // context; it never creates the operator itself.
            if (_dockingOper == null || _dockingOper.CurrentDataContext == null)
                return;
            _dockingOper.ShowGroupExplorerControl(group);
        }

        /// <summary>
        /// 显示预案管理器窗体
        /// </summary>
        /// <param name="plan">预案对象</param>
        public void ShowPlanExplorerControl(VMPlan plan)
        {
            if (_dockingOper == null || _dockingOper.CurrentDataContext == null)
                return;
           _dockingOper.ShowPlanExplorerControl(plan);
        }
    }
}
