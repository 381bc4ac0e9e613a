/*
 * Wraps one stored group of encoders as a view model with two modes. In Explorer mode it turns the
 * group's encoder names into the SelectedEntitys list and drives a loop-test operator; in Config
 * mode it edits the group through an encoder tree and saves it to the group store. The Explorer
 * constructors choose the window or TV-wall operator from the plan type and call InitData, which
 * fills the selection at once if entities are loaded, or else when GetEntityEvent fires.
 * InitSelectedEntity runs on the UI dispatcher, passes the new list to any existing loop-test
 * operator, sets IsLoad and publishes LoadedEvent. Loop-test play changes update IsPlay and
 * IsStarted and raise GroupLoopTestEvent with the parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 分组类
    /// </summary>
    public class VMGroup : ConfigControl
    {
        #region 属性
        /// <summary>
        /// EditObjectNotified swaps this for the edited copy's MGroup, so the reference can change
        /// during the object's life.
        /// </summary>
        private MGroup _groupItem;
        /// <summary>
        /// 对应的资源分组类
        /// </summary>
        public MGroup GroupItem { get { return _groupItem; } }

        /// <summary>
        /// Set only by the constructors; _plan is set only by the constructor that takes a VMPlan,
        /// and _contentModel is Explorer for both four-argument constructors and Config for the
        /// two-argument one.
        /// </summary>
        private readonly MGroupAssist _mGroupA;
        private readonly ContentModels _contentModel;
        private readonly PlanTypes _planType;
        private readonly VMPlan _plan;

        /// <summary>
        /// 对应的分组包含资源类
        /// </summary>
        private EntityOperator _encoderOper;

        /// <summary>
        /// 组合的资源集合
        /// </summary>
        private ControlDataCollection _selectedEntitys;
        /// <summary>
        /// Created by GroupLoopTestOper on first read; its concrete type depends on _planType.
        /// </summary>
        private ALoopTestOperator _groupLoopTestOper;
        /// <summary>
        /// 视频窗体显示
        /// </summary>
        private GroupVideoWinOperator _groupVideoWinOper;
        /// <summary>
        /// 电视墙布局窗体
        /// </summary>
        private TVWallLayoutOperator _tvWallLayoutOper;
        /// <summary>
        /// 是否启动分组任务标识
        /// </summary>
        private bool _isStarted;
        /// <summary>
        /// 分组任务是否正在运行标识
        /// </summary>
        private bool _isPlay;
        /// <summary>
        /// 是否已加载设备标识
        /// </summary>
        private bool _isLoad;
        /// <summary>
        /// 所属预案
        /// </summary>
        public VMPlan Plan { get { return _plan; } }
        #endregion
       
        #region 构造析构初始化
        /// <summary>
        /// 视频墙分组类
        /// </summary>
        /// <param name="mGroup">分组数据类</param>
        /// <param name="mGroupA">分组配置管理类</param>
        public VMGroup(MGroup mGroup, MGroupAssist mGroupA, PlanTypes planType,ConfigControl config)
        {
            _groupItem = mGroup;
            _mGroupA = mGroupA;
            HandleString = mGroup.Name;
            _controlName = mGroup.Name;
            _contentModel = ContentModels.Explorer;
            _planType = planType;
            // Only one of the two window operators is kept; the cast throws if config is not the
            // type that matches planType.
            if (planType == PlanTypes.VideoWin)
            {
                _groupVideoWinOper = (GroupVideoWinOperator)config;
            }
            else
            {
                _tvWallLayoutOper = (TVWallLayoutOperator)config;
            }
            InitData();
        }
        /// <summary>
        /// 视频墙分组类
        /// </summary>
        /// <param name="mGroup">分组数据类</param>
        /// <param name="mGroupA">分组配置管理类</param>
        public VMGroup(MGroup mGroup, MGroupAssist mGroupA,PlanTypes planType,VMPlan plan)
        {
            // Leaves both window operators null, so GroupVideoWinOper returns null and a TV-wall
            // loop test receives a null layout operator.
            _groupItem = mGroup;
            _mGroupA = mGroupA;
            HandleString = mGroup.Name;
            _controlName = mGroup.Name;
            _contentModel = ContentModels.Explorer;
            _planType = planType;
            _plan = plan;
            InitData();
        }
        /// <summary>
        /// 视频墙配置分组
        /// </summary>
        /// <param name="mGroup">分组数据类</param>
        /// <param name="mGroupA">分组配置管理类</param>
        public VMGroup(MGroup mGroup, MGroupAssist mGroupA)
        {
            // The Config constructor does not call InitData; EncoderOper instead passes
            // InitSelectedEntity to the EntityOperator it creates.
            _groupItem = mGroup;
            _mGroupA = mGroupA;
            HandleString = mGroup.Name;
            _contentModel = ContentModels.Config;
        }
        protected override void InitData()
        {
            _isLoad = false;
            // If entities are not loaded yet, the subscription runs InitSelectedEntity when
            // GetEntityEvent is published; the lambda ignores the event payload.
            if (GlobalVMData.IsInitMEntity)
            {
                InitSelectedEntity();
            }
            else
            {
                GlobalManager.EventAggreator.GetEvent<GetEntityEvent>().Subscribe((x) => InitSelectedEntity());
            }
            base.InitData();
        }

        #endregion

        #region 非命令属性

        /// <summary>
        /// 分组名称
        /// </summary>
        public string Name
        {
            get { return _groupItem.Name; }
            set
            {
                _groupItem.Name = value;
                HandleString = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 分组间隔时间
        /// </summary>
        public int IntervalTime
        {
            get { return _groupItem.IntervalTime; }
            set
            {
                _groupItem.IntervalTime = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 设备列表
        /// </summary>
        public EntityOperator EncoderOper
        {
            get
            {
                if (_encoderOper == null)
                {
                    // Config mode builds a plain encoder operator. Explorer mode uses the
                    // GroupPlan variant and publishes LoadedEvent at once if it is already loaded,
                    // or later from its Loaded event; any other mode leaves the property null.
                    switch (_contentModel)
                    {
                        case ContentModels.Config:
                            _encoderOper = new EntityOperator(EntityTypes.Encoder, InitSelectedEntity);
                            break;
                        case ContentModels.Explorer:
                            _encoderOper = new EntityOperator(EntityTypes.Encoder, "GroupPlan", InitSelectedEntity);
                            if (!_encoderOper.IsLoad)
                                _encoderOper.Loaded += _encoderOper_Loaded;
                            else
                                GlobalManager.EventAggreator.GetEvent<LoadedEvent>().Publish(true);
                            break;
                    }
                }
                return _encoderOper;
            }
        }
        /// <summary>
        /// 选定的摄像机列表
        /// </summary>
        public ControlDataCollection SelectedEntitys
        {
            get
            {
                return _selectedEntitys;
            
            }
            set
            {
                _selectedEntitys = value;
                NotifyChange("SelectedEntitys");
            }
        }
        /// <summary>
        /// Raises the same LoadedEvent that InitSelectedEntity publishes, so listeners get it once
        /// the encoder operator finishes loading.
        /// </summary>
        void _encoderOper_Loaded()
        {
            GlobalManager.EventAggreator.GetEvent<LoadedEvent>().Publish(true);
        }
        /// <summary>
        /// 分组Loop操作
        /// </summary>
        public ALoopTestOperator GroupLoopTestOper
        {
            get
            {
                if (_groupLoopTestOper == null)
                {
                    if (_planType == PlanTypes.VideoWin)
                    {
                        _groupLoopTestOper = new GroupVideoWinLTOperator()
                        {
                            RelationObject = this,
                        };
                    }
                    else
                    {
                        _groupLoopTestOper = new GroupTVWallLTOperator(_tvWallLayoutOper)
                        {
                            RelationObject = this,
                        };
                    }
                    // If the selection is already filled it is copied in now; otherwise
                    // InitSelectedEntity adds it after this operator exists.
                    if (_selectedEntitys != null)
                    {
                        var encoder = _selectedEntitys.Cast<Entity>().ToList();
                        _groupLoopTestOper.AddEncoderS(encoder);
                    }
                    // The interval is copied when the operator is created; setting IntervalTime
                    // later does not update it here.
                    _groupLoopTestOper.TimersInterval = IntervalTime;
                    // Both flags are stored before GroupLoopTestEvent is raised, so subscribers
                    // read the new state; neither setter raises a change notification.
                    _groupLoopTestOper.PlayChanged += (isPlay, isStart) =>
                    {
                        IsPlay = isPlay;
                        IsStarted = isStart;
                        OnGroupLoopTestEvent();
                    };
                }
                return _groupLoopTestOper;
            }
        }
        public GroupVideoWinOperator GroupVideoWinOper
        {
            get { return _groupVideoWinOper; }
        }
        /// <summary>
        /// 分组任务是否已启动
        /// </summary>
        public bool IsStarted
        {
            get { return _isStarted; }
            set
            {
                _isStarted = value;
            }
        }
        /// <summary>
        /// 分组任务是否正在运行
        /// </summary>
        public bool IsPlay
        {
            get { return _isPlay; }
            set
            {
                _isPlay = value;
            }
        }
        /// <summary>
        /// 设备是否加载完毕
        /// </summary>
        public bool IsLoad
        {
            get
            {
                return _isLoad;
            }
            set { _isLoad = value; }
        }

        #endregion

        #region 命令

        /// <summary>
        /// 确定命令
        /// </summary>
        protected override void ExOKCommand()
        {
            // Validation shows its own message and stops the command on failure.
            if (!TestOKData())
                return;
            // Reads _encoderOper directly, so EncoderOper must already have been accessed (Config
            // mode) before OK runs.
            if (_encoderOper.SelectedObjectControlS.Count == 0)
            {
                MessageBox.Show("新建分组时请先勾选摄像机");
                return;
            }
            // The member list is rebuilt from scratch: ticking encoders A and B plus a group node
            // stores only A and B, because group nodes become Other and are skipped, as are null
            // or hidden items.
            _groupItem.MEntityInfoList.Clear();
            foreach (Entity encoder in _encoderOper.SelectedObjectControlS)
            {
                if (encoder == null || encoder.ControlVis != Visibility.Visible) continue;
                var mEntity = new MEntityData {ObjName = encoder.EntityItem.ObjName, EntityObjectType = EntityDataTypes.Encoder};
                if (encoder.IsGroupNode)
                    mEntity.EntityObjectType = EntityDataTypes.Other;
                if (mEntity.EntityObjectType != EntityDataTypes.Encoder) continue;
                _groupItem.MEntityInfoList.Add(mEntity);
            }
            // Edit hands off to the edit handler, which saves; Add gives the group a new GUID as
            // ObjName, adds it to the store and to the parent's list, and saves.
            if (ConfigType == ConfigStatusTypes.Edit)
                OnObjectNotified();
            else if (ConfigType == ConfigStatusTypes.Add)
            {
                _groupItem.ObjName = Guid.NewGuid().ToString();
                _mGroupA.GroupList.Add(_groupItem);
                ParentObject.ObjectControlS.Add(this);
                _mGroupA.SaveData();
            }
            // The parent is published in both modes, and then the module's GroupNameChanged saves
            // the plan store.
            GlobalManager.EventAggreator.GetEvent<PlanGroupConfigChangedEvent>().Publish(ParentObject);
            var groupPlanManage = GlobalBinding.Instance.MainMenuOper[ModuleTypes.GroupPlanManage] as GroupPlanManageContent;
            groupPlanManage.GroupNameChanged();
            base.ExOKCommand();
        }

        /// <summary>
        /// 鼠标双击命令
        /// </summary>
        protected override void ExMouseDoubleClickCommand()
        {
            // Only Config mode reacts, by running the parent's edit command.
            if (_contentModel == ContentModels.Config)
                ((ConfigControl)ParentObject).EditCommand.Execute(null);
        }

        /// <summary>
        /// 删除命令
        /// </summary>
        protected override void ExDelCommand()
        {
            // The group is removed and saved before the base deletion; the event then carries this
            // group, while ExOKCommand publishes the parent.
            _mGroupA.GroupList.Remove(_groupItem);
            _mGroupA.SaveData();
            base.ExDelCommand();
            GlobalManager.EventAggreator.GetEvent<PlanGroupConfigChangedEvent>().Publish(this);
        }

        /// <summary>
        /// 执行删除
        /// </summary>
        public void OnDelCommand()
        {
            ExDelCommand();
        }

        /// <summary>
        /// CS通知编辑视图模型
        /// </summary>
        public override void EditObjectNotified(object sender, EventArgs e)
        {
            // The sender is the edited copy, and its MGroup replaces ours at the same index so
            // order is kept; for example, an edited third group stays third. The current group
            // must be in the list, or IndexOf gives -1 and Insert throws.
            var groupItem = (VMGroup)sender;
            int index = _mGroupA.GroupList.IndexOf(_groupItem);
            _mGroupA.GroupList.Remove(_groupItem);
            _mGroupA.GroupList.Insert(index, groupItem._groupItem);
            _mGroupA.SaveData();
            _groupItem = groupItem._groupItem;
            base.EditObjectNotified(sender, e);
        }

        /// <summary>
        /// 显示管理窗口命令
        /// </summary>
        private ICommand _showExplorerCmd;
        /// <summary>
        /// 显示管理窗口命令
        /// </summary>
        public ICommand ShowExplorerCmd
        {
            get
            {
                // The command is created on first read and reused after that.
                return _showExplorerCmd ?? (
                    _showExplorerCmd = new DelegateCommand(param => ExShowExplorerCmd()));
            }
        }

        private void ExShowExplorerCmd()
        {
            // Takes the explorer operator two levels up; the cast throws if the hierarchy differs.
            var gpOper = (GroupPlanExplorerOperator)ParentObject.ParentObject;
            gpOper.ShowGroupExplorerControl(this);
        }

        #endregion

        #region 非命令
        /// <summary>
        /// 初使化已选摄像机
        /// </summary>
        private void InitSelectedEntity()
        {
            // Invoke blocks the caller until the UI thread has run the body; the method is reached
            // from the GetEntityEvent subscription and from the entity operator callback.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (_contentModel == ContentModels.Config)
                {
                    // Config mode ticks each stored encoder found by ObjName in the tree's
                    // dictionary; names that are not found are skipped.
                    foreach (var mEntity in _groupItem.MEntityInfoList)
                    {
                        if (mEntity.EntityObjectType != EntityDataTypes.Encoder)
                            continue;
                        ObjectControl encoderControl;
                        _encoderOper.ObjectControlsDic.TryGetValue(mEntity.ObjName, out encoderControl);
                        if (encoderControl != null)
                            encoderControl.InitIsCheckThree();
                    }
                }
                else if (_contentModel == ContentModels.Explorer)
                {
                    // Explorer mode reuses and clears the existing list, so bound views keep the
                    // same collection instance.
                    if (_selectedEntitys == null)
                    {
                        _selectedEntitys = new ControlDataCollection();
                    }
                    else
                    {
                        _selectedEntitys.Clear();
                    }
                    foreach (var mEntity in _groupItem.MEntityInfoList)
                    {
                        if (mEntity.EntityObjectType != EntityDataTypes.Encoder)
                            continue;
                        var entityitem = GlobalSDKData.EntityA.GetEntityByObj(mEntity.ObjName);
                        _selectedEntitys.Add(new Entity(entityitem, EntityTypes.Encoder,
                            "GroupPlan"));
                    }
                    // An existing loop-test operator receives the whole rebuilt list on each
                    // reload.
                    if (_groupLoopTestOper != null)
                    {
                        var encoder = _selectedEntitys.Cast<Entity>().ToList();
                        _groupLoopTestOper.AddEncoderS(encoder);
                    }
                    _isLoad = true;
                    GlobalManager.EventAggreator.GetEvent<LoadedEvent>().Publish(true);
                }
                NotifyChange();
            }));
        }
        /// <summary>
        /// 确定时数据检查 分组名称为空
        /// </summary>
        /// <returns></returns>
        private bool TestOKData()
        {
            // Checks run in order: an empty or null name first, then the special-character rule,
            // then duplicates.
            if (string.IsNullOrEmpty(Name))
            {
                MessageBox.Show("分组名称不能为空");
                return false;
            }
            else if (!InputRegex.RegexInputData(RegexType.Special, Name))
            {
                MessageBox.Show("分组名称不能包含特殊字符。");
                return false;
            }
            return TestAddData();
        }

        /// <summary>
        /// 确定时数据检查 分组名称不能重复
        /// </summary>
        /// <returns></returns>
        private bool TestAddData()
        {
            // A matching name is a conflict only if it belongs to another group, so re-saving a
            // group under its own name passes; Find returns the first match.
            if (_mGroupA.GroupList.Exists(x => x.Name == Name))
            {
                var group = _mGroupA.GroupList.Find(x => x.Name == Name);
                if (group.ObjName != _groupItem.ObjName)
                {
                    MessageBox.Show("分组名称不能重复");
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 关闭所有窗体
        /// </summary>
        public void CloseAllExplorer()
        {
            // Cleans the video-window operator and stops any loop test; CleanData also cleans the
            // encoder operator.
            if (_groupVideoWinOper != null)
                _groupVideoWinOper.CleanData();
            if (_groupLoopTestOper != null)
                _groupLoopTestOper.OnStopCmd();
        }

        public override void CleanData()
        {
            CloseAllExplorer();
            if (_encoderOper != null)
                _encoderOper.CleanData();
        }
        #endregion

        #region 组件

        /// <summary>
        /// 组件1
        /// </summary>
        public event Action<ObjectControl> GroupLoopTestEvent;

        /// <summary>
        /// 组件1执行
        /// </summary>
        protected void OnGroupLoopTestEvent()
        {
            // Raised with the parent object as the argument, not with this group.
            if (GroupLoopTestEvent != null)
            {
                GroupLoopTestEvent(ParentObject);
            }
        }
        #endregion
    }
}
