/*
 * Lists the configured groups as VMGroup children and handles adding, editing and deleting them.
 * How each child is built depends on the constructor. In Explorer mode with a video-window plan
 * type every group gets its own GroupVideoWinOperator, a plan passes its VMPlan, and Config mode
 * builds plain VMGroups. Add and edit open a configuration window by publishing
 * ShowWindowWithCtlEvent. Delete changes GroupList directly, saves, rebuilds the children and
 * tells listeners.
 */
using System.Collections.Generic;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class GroupOperator : ConfigControl
    {
        private readonly MGroupAssist _groupA;
        private readonly ContentModels _contentModel;
        private readonly PlanTypes _currentPlanType;
        private readonly ConfigControl _config;


        public PlanTypes CurrentPlanType
        {
            get
            {
                return _currentPlanType;
            }
        }

        #region Constructors...

        /// <summary>
        /// Explorer mode; config is passed to groups of plan types other than VideoWin.
        /// </summary>
        public GroupOperator(MGroupAssist mGroupA, PlanTypes planType, ConfigControl config = null)
        {
            _groupA = mGroupA;
            _currentPlanType = planType;
            _contentModel = ContentModels.Explorer;
            _config = config;
            InitData();
        }

        /// <summary>
        /// Builds its children through InitPlanData instead of InitData. This constructor does not
        /// set _config, so non-VideoWin groups receive null.
        /// </summary>
        public GroupOperator(MGroupAssist mGroupA, PlanTypes planType, VMPlan plan)
        {
            _groupA = mGroupA;
            _currentPlanType = planType;
            _contentModel = ContentModels.Explorer;
            ParentObject = plan;
            InitPlanData();
        }

        /// <summary>
        /// Config mode; _currentPlanType keeps its default value here.
        /// </summary>
        public GroupOperator(MGroupAssist mGroupA)
        {
            _groupA = mGroupA;
            _contentModel = ContentModels.Config;
            InitData();
        }

        #endregion

        protected sealed override void InitData()
        {
            ObjectControlS.Clear();
            if (_contentModel == ContentModels.Explorer)
            {
                foreach (var mg in _groupA.GroupList)
                {
                    if (_currentPlanType == PlanTypes.VideoWin)
                    {
                        // Each group gets its own video-window operator, so its windows are kept
                        // apart from other groups' windows.
                        ObjectControlS.Add(new VMGroup(mg, _groupA, _currentPlanType, new GroupVideoWinOperator(mg)) { ParentObject = this });
                    }
                    else
                    {
                        ObjectControlS.Add(new VMGroup(mg, _groupA, _currentPlanType, _config) { ParentObject = this });
                    }
                }
                // In Explorer mode the operator is disabled when GroupList is empty.
                IsEnabled = ObjectControlS.Count > 0;
            }
            if (_contentModel == ContentModels.Config)
            {
                foreach (var mg in _groupA.GroupList)
                {
                    ObjectControlS.Add(new VMGroup(mg, _groupA) { ParentObject = this });
                }
            }
            base.InitData();
        }

        private void InitPlanData()
        {
            ObjectControlS.Clear();
            foreach (var mg in _groupA.GroupList)
            {
                if (_currentPlanType == PlanTypes.VideoWin)
                {
                    ObjectControlS.Add(new VMGroup(mg, _groupA, _currentPlanType, (VMPlan)ParentObject) { ParentObject = this });
                }
                else
                {
                    ObjectControlS.Add(new VMGroup(mg, _groupA, _currentPlanType, _config) { ParentObject = this });
                }
            }
            IsEnabled = ObjectControlS.Count > 0;
            base.InitData();
        }

        protected override void ExAddCommand()
        {
            // GetFreeName picks an unused name with the given prefix from GroupList. The new group
            // is not added to GroupList here.
            var mGroup = new MGroup { Name = ConfigHepler.GetFreeName(_groupA.GroupList, "分组") };
            var vmg = new VMGroup(mGroup, _groupA) { ParentObject = this, ConfigType = ConfigStatusTypes.Add };
            var winDataObj = new WindowData
            {
                WinName = "分组配置",
                RefStr = "GroupConfigCtl",
                DataContext = vmg
            };
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(winDataObj);
        }

        protected override void ExEditCommand()
        {
            var currObj = _currentObject as VMGroup;
            if (currObj != null)
            {
                // The window edits a copy made by DeepCopy, and the shown group receives the
                // result through EditObjectNotified.
                var cloneMG = currObj.GroupItem.DeepCopy();
                var vmg = new VMGroup(cloneMG, _groupA) { ParentObject = this, ConfigType = ConfigStatusTypes.Edit };
                vmg.ObjectNotified += currObj.EditObjectNotified;
                var winDataObj = new WindowData
                {
                    WinName = "分组配置",
                    RefStr = "GroupConfigCtl",
                    DataContext = vmg
                };
                GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(winDataObj);
            }
        }

        protected override void ExDelCommand()
        {
            // Without a selection the base deletion runs instead.
            if (_currentObject == null)
            {
                base.ExDelCommand();
                return;
            }
            var currObj = _currentObject as VMGroup;
            if (currObj != null) _groupA.GroupList.Remove(currObj.GroupItem);
            // Saving before InitData lets the rebuilt children reflect the removal. The group plan
            // manager then refreshes its group names.
            _groupA.SaveData();
            InitData();
            GlobalManager.EventAggreator.GetEvent<PlanGroupConfigChangedEvent>().Publish(currObj);
            var gpm = GlobalBinding.Instance.MainMenuOper[ModuleTypes.GroupPlanManage] as GroupPlanManageContent;
            gpm.GroupNameChanged();
        }

        private EntityOperator _entityOper;

        public EntityOperator EntityOper
        {
            get
            {
                // Created on first access and reused afterwards.
                return _entityOper ??
                       (_entityOper = new EntityOperator(EntityTypes.Encoder, "GroupPlan"));
            }
        }
    }
}
