/*
 * A view-model that wraps one MPlan record and lets the user configure, save, delete and run it as
 * either a video-window plan or a TV-wall plan. The constructor stores the record and the
 * MPlanAssist that owns the plan list, then InitData builds the objects the plan type needs. A
 * video-window plan gets a PlanVideoWinOperator over a fresh GroupOperator. A TV-wall plan instead
 * hooks the TV-wall module; the layout operator it reports picks a TVWallLayout, rebuilds the
 * groups and creates a PlanTVWallOperator. Play and stop push a flag to each visible group's loop
 * tester, and OnGroupLoopTest turns the groups' states back into IsPlay and IsStarted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using Xceed.Wpf.Toolkit;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using ValroRio.Log;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
   public class VMPlan:ConfigControl
    {        
        /// <summary>
        /// The plan record being shown and edited; EditObjectNotified swaps in the edited copy's
        /// record, and every list save writes whatever this points to.
        /// </summary>
        public MPlan MPlanItem;
        /// <summary>
        /// Owns PlanList and SaveData, so every add, delete and edit reaches storage through this
        /// object.
        /// </summary>
        private readonly MPlanAssist _mPlanA;

        #region 共公属性

        /// <summary>
        /// 实体操作管理者
        /// </summary>
        private EntityOperator _entityOper;
        public EntityOperator EntityOper
        {
            // Created on the first read with EntityTypes.Encoder and reused after that.
            get { return _entityOper ?? (_entityOper = new EntityOperator(EntityTypes.Encoder)); }
        }
       
        /// <summary>
        /// 应用到业务的分组操作
        /// </summary>
        private GroupOperator _groupOper;
        /// <summary>
        /// InitGroup replaces the backing field on every rebuild, and PlanGroupConfigChanged
        /// replaces it when a group operator of the same plan type is broadcast.
        /// </summary>
        public GroupOperator GroupOper
        {
            get { return _groupOper; }
            set { _groupOper = value; }
        }

        #endregion

        #region 属性
        /// <summary>
        /// 实时预案
        /// </summary>
        private PlanVideoWinOperator _planRealTimeOper;
       
        private PlanTVWallOperator _planTVWallOper;

        private TVWallLayout _tvWallLayout;

        private TVWallLayoutOperator _tvWallLayoutOper;

        private bool _isPlay;
        private bool _isLoad;
        private int _loopCount;
        private bool _isStarted;

        private readonly CancellationTokenSource _cancelTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Reads and writes go straight to MPlanItem, so a typed name is already in the record
        /// before TestOKData checks it.
        /// </summary>
        public string Name
        {
            get { return MPlanItem.Name; }
            set
            {
                MPlanItem.Name = value;
                NotifyChange();
            }
        }
        /// <summary>
        /// Exposed as an int for binding and cast to PlanTypes. PlanTypeChanged runs before the
        /// change notification, so the matching operator exists by the time the view reacts.
        /// </summary>
        public int PlanType
        {
            get { return (int)MPlanItem.PlanType; }
            set
            {
                MPlanItem.PlanType = (PlanTypes)value;
                PlanTypeChanged(value);
                NotifyChange();
            }
        }

        private bool _isCanStart;
        public PlanVideoWinOperator PlanRealTimeOper
        {
            get { return _planRealTimeOper; }
            set
            {
                _planRealTimeOper = value;
                NotifyChange();
            }
        }

        public PlanTVWallOperator PlanTVWallOper
        {
            get { return _planTVWallOper; }
            set
            {
                _planTVWallOper = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Assigning the same reference is ignored; any other value builds a new PlanTVWallOperator
        /// for the layout through InitPlanTVWall before notifying.
        /// </summary>
        public TVWallLayout TVWallLayout
        {
            get
            {
                return _tvWallLayout;
            }
            set
            {
                if (_tvWallLayout == value)
                {
                    return;
                }
                _tvWallLayout = value;
                InitPlanTVWall(value);
                NotifyChange();
            }
        }

        /// <summary>
        /// A new operator makes OnUpdateCurrentLayout pick the layout again and rebuild the groups
        /// and the TV-wall plan operator; assigning the same operator does nothing.
        /// </summary>
        public TVWallLayoutOperator TVWallLayoutOper
        {
            get
            {
                return _tvWallLayoutOper;
            }
            set
            {
                if (_tvWallLayoutOper == value)
                {
                    return;
                }
                _tvWallLayoutOper = value;
                OnUpdateCurrentLayout(value);
                NotifyChange();
            }
        }

        public bool IsPlay
        {
            get { return _isPlay; }
            set
            {
                _isPlay = value;
                NotifyChange();
            }
        }
        public bool IsLoad
        {
            get { return _isLoad; }
            set
            {
                _isLoad = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Reaching zero clears IsPlay; this property raises no change notification of its own.
        /// </summary>
        public int LoopCount
        {
            get { return _loopCount; }
            set
            {
                _loopCount = value;
                if (_loopCount == 0)
                {
                    IsPlay = false;
                }
            }
        }

        public bool IsStarted
        {
            get { return _isStarted; }
            set
            {
                _isStarted = value;
                NotifyChange("IsStarted");
            }
        }

        public bool IsCanStart
        {
            get { return _isCanStart; }
            set
            {
                _isCanStart = value;
                NotifyChange("IsCanStart");
            }
        }

        #endregion
        #region 构造函数
        /// <summary>
        /// The control starts disabled and takes its name from the plan. Subscribing to
        /// PlanGroupConfigChangedEvent lets group edits made elsewhere reach this plan's windows.
        /// </summary>
        public VMPlan(MPlan mPlan,MPlanAssist mPlanA)
        {       
            MPlanItem = mPlan;
            _mPlanA = mPlanA;
            _controlName = mPlan.Name;

            IsEnabled = false;
            InitData();

            GlobalManager.EventAggreator.GetEvent<PlanGroupConfigChangedEvent>().Subscribe(PlanGroupConfigChanged);
        }

        /// <summary>
        /// Writes _isCanStart directly, so no IsCanStart notification is raised. The base InitData
        /// runs after the plan-type objects exist.
        /// </summary>
        protected sealed override  void InitData()
        {
            if (MPlanItem.PlanType == PlanTypes.VideoWin)
            {
                InitGroup(MPlanItem.PlanType);
                _planRealTimeOper = new PlanVideoWinOperator(MPlanItem,_groupOper) { ParentObject = this };
                // Start is allowed only when at least one group is visible; for example, three
                // groups with none visible give false.
                if (_groupOper.ObjectControlS.Count(x => x.ControlVis == Visibility.Visible) == 0)
                {
                    _isCanStart = false;
                }
                else
                    _isCanStart = true;
            }
            else
            {
                // TV-wall plans leave group and operator creation to the layout chain that
                // InitTVWallData starts.
                InitTVWallData();
            }

            base.InitData();

        }
        #endregion

        /// <summary>
        /// 预案类型改变
        /// </summary>
        private void PlanTypeChanged(int type)
        {
            // Compares the raw int value. Type 0 rebuilds the groups on every call, reuses an
            // existing video-window operator and then runs its layout command with "4". Type 1
            // only starts the TV-wall setup when no TV-wall operator exists yet.
            if (type == 0)
            {
                InitGroup(MPlanItem.PlanType);
                if(_planRealTimeOper==null)
                    _planRealTimeOper = new PlanVideoWinOperator(MPlanItem, _groupOper) { ParentObject = this };
                _planRealTimeOper.SetLayoutCommand.Execute("4");
            }
            else if (type == 1)
            {
                if (_planTVWallOper == null)
                {
                    InitTVWallData();
                }

            }
        }
        #region Command
        protected override void ExOKCommand()
        {          
            // A failed check leaves the dialog open; TestOKData has already shown the message.
            if (!TestOKData()) return;

            //保存预案上实时预览的信息
            switch (MPlanItem.PlanType)
            {
                // Each plan operator's ManageList runs before the Add or Edit branch so that the
                // record is up to date when it is inserted or saved.
                case PlanTypes.VideoWin:
                    _planRealTimeOper.ManageList();
                    break;

                case PlanTypes.TVWall:
                    _planTVWallOper.ManageList();
                    break;
            }
         
            if (ConfigType == ConfigStatusTypes.Edit)
            {
                //应用到业务修改
               
                if (TestEditData())
                {
                    // In Edit mode nothing is saved here: OnObjectNotified hands the change on,
                    // and EditObjectNotified writes the list.
                    OnObjectNotified();
                }
            }
            else if (ConfigType == ConfigStatusTypes.Add)
            {
                //添加到预案列表中
                _mPlanA.PlanList.Add(MPlanItem);

                // In Add mode the record joins PlanList and this view-model joins the parent's
                // list before SaveData. InitData then rebuilds the operators for the saved record
                // before this becomes the current object.
                ParentObject.ObjectControlS.Add(this);
                _mPlanA.SaveData();

                InitData();
                ParentObject.CurrentObject = this;
            }

            ((PlanOperator)ParentObject).IsCanEdit = false;
            // Clears the video-window operator's selected item once editing ends.
            if (MPlanItem.PlanType == PlanTypes.VideoWin) PlanRealTimeOper.CurrentObject = null;
      
            ConfigType = ConfigStatusTypes.Show;

            base.ExOKCommand();
        }

        protected override void ExMouseDoubleClickCommand()
        {
            ParentObject.EditCommand.Execute(null);
        }

        /// <summary>
        /// The record and this view-model are removed from both lists before SaveData, so the saved
        /// list no longer holds the plan.
        /// </summary>
        protected override void ExDelCommand()
        {
            var planContainer = this;

            //修改到预案列表中
            _mPlanA.PlanList.Remove(planContainer.MPlanItem);                       
            ParentObject.ObjectControlS.Remove(planContainer);
            _mPlanA.SaveData();              

            base.ExDelCommand();
        }
        /// <summary>
        /// 删除实体投影集合
        /// </summary>
        public void OnDelCommand()
        {
            ExDelCommand();
        }
        protected override void ExCancleCommand()
        {
            // When the parent is not a PlanOperator only the mode is reset. Otherwise editing is
            // switched off and EditObject falls back to the parent's current object.
            var controlS = ParentObject as PlanOperator;
            if (controlS != null)
            {
                controlS.IsCanEdit = false;
                controlS.EditObject = (ConfigControl)controlS.CurrentObject;
            }
           
            ConfigType = ConfigStatusTypes.Show;
            base.ExCancleCommand();
        }
        /// <summary>
        /// 应用到业务视频传递通知
        /// </summary>
        public override void EditObjectNotified(object sender, EventArgs e)
        {
            // The sender is the edited copy, and its record takes the old record's place in
            // PlanList at the same position, so the saved order is kept; for example, an old
            // record at index 2 is removed and the new one is inserted at 2. This instance then
            // adopts the record, enables itself and rebuilds.
            var editPlan = sender as VMPlan;
            if (editPlan != null)
            {
                //修改到预案列表中
                int index = _mPlanA.PlanList.IndexOf(MPlanItem);
                _mPlanA.PlanList.Remove(MPlanItem);
                _mPlanA.PlanList.Insert(index, editPlan.MPlanItem);
                _mPlanA.SaveData();

                MPlanItem = editPlan.MPlanItem;
                IsEnabled = true;
                InitData();
            }
            base.EditObjectNotified(sender,e);
        }
        #endregion
        #region 基于模块的命令

        /// <summary>
        /// 预案框架添加视图
        /// </summary>
        private ICommand _showExplorerCmd;
        public ICommand ShowExplorerCmd
        {
            get { return _showExplorerCmd ?? (_showExplorerCmd = new DelegateCommand(param => ExAddVideoViewCommand())); }
        }
        /// <summary>
        /// Needs the grandparent to be a GroupPlanExplorerOperator; any other type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        private void ExAddVideoViewCommand()
        {
            //声明到GroupPlanExplorerOperator角色
            var gPe = (GroupPlanExplorerOperator)ParentObject.ParentObject;
            //在Opt中显示PlanExplorer
            gPe.ShowPlanExplorerControl(this);
        }
        #endregion
        #region View配置界面的命令
        /// <summary>
        /// 配置界面第一次确定按钮命令
        /// </summary>
        private ICommand _exFirstOkCmd;
        public ICommand ExFirstOkCmd
        {
            get { return _exFirstOkCmd ?? (_exFirstOkCmd = new DelegateCommand(ExFirstOkCommand)); }
        }
        /// <summary>
        /// The first OK of the config dialog: on success it marks this as the parent's edit object
        /// and enables both controls.
        /// </summary>
        private void ExFirstOkCommand(object sender)
        {
            // An invalid name or layout does nothing further here, because the message was already
            // shown.
            if (!TestOKData())
            {
               
            }
            else
            {               
                if (ConfigType == ConfigStatusTypes.Edit)
                {
                    //判断修改合法
                    if (!TestEditData())
                    {
                        return;
                    }
                }              
                // ConfigType is captured before base.ExOKCommand and written back after it, so the
                // Add or Edit mode is still in place for the final OK handled by ExOKCommand.
                var type = ConfigType;
                //进行数据处理
                ((PlanOperator)ParentObject).EditObject = this;
                ((PlanOperator)ParentObject).IsCanEdit = true;
                ParentObject.IsEnabled = true;
                IsEnabled = true;
                ((PlanOperator)ParentObject).ShowPic = false;
                base.ExOKCommand();
                ConfigType = type;            
            }
        }


        /// <summary>
        ///第一次取消按钮命令
        /// </summary>
        private ICommand _exCancelCmd;
        public ICommand ExCancelCmd
        {
            // Calls the base cancel directly, so the parent reset done by the ExCancleCommand
            // override does not run.
            get { return _exCancelCmd ?? (_exCancelCmd = new DelegateCommand(param => base.ExCancleCommand())); }
        }
        /// <summary>
        /// 预案命令
        /// </summary>
        private ICommand _playCmd;
        public ICommand PlayCmd
        {
            get { return _playCmd ?? (_playCmd = new DelegateCommand(param => ExPlayCmd())); }
        }

        private ICommand _stopCmd;
        public ICommand StopCmd
        {
            get { return _stopCmd ?? (_stopCmd = new DelegateCommand(param => ExStopCmd())); }
        }

        private void ExPlayCmd()
        {
            
            // Starting and pausing share this path; the flag is passed unchanged to every visible
            // group.
            StartorStopPlanRealTime(_isPlay);
        }
        /// <summary>
        /// Clears both flags first. A video-window plan also closes all play windows, while a
        /// TV-wall plan only stops its timer.
        /// </summary>
        private void ExStopCmd()
        {
            //暂时暂停状态symbol不做任何的变化,只是结束所有的playWins视频画面
            IsStarted = false;
            IsPlay = false;
            if (MPlanItem.PlanType == PlanTypes.VideoWin)
            {
                _planRealTimeOper.StopTimer();
                _planRealTimeOper.VideoWinOper.CloseAllPlayWin();
            }
            else
            {
                 _planTVWallOper.StopTimer();                
            }
        }
        #endregion
        #region 方法
        /// <summary>
        /// 预案名称不允许***空格输入/预案名称不能重复
        /// </summary>
        private bool TestOKData()
        {
            // Checks run in order and stop at the first failure, which shows one message: empty
            // name, disallowed characters, a TV-wall plan without a current layout, and, in Add
            // mode only, a duplicate name.
            if (string.IsNullOrEmpty(Name))
            {
                MessageBox.Show("预案名称不能为空");
                return false;
            }

            if (!InputRegex.RegexInputData(RegexType.DefaultChar, Name))
            {
                MessageBox.Show("预案名称不能包含特殊字符。");
                return false;
            }

            if (MPlanItem.PlanType == PlanTypes.TVWall)
            {
                if (TVWallLayoutOper.CurrentObject == null)
                {
                    MessageBox.Show("布局不能为空，请到电视墙模块下配置布局。");
                    return false;
                }
            }

            if (ConfigType == ConfigStatusTypes.Add)
            {
                if (!TestAddData()) return false;
            }
            return true;
        }

        /// <summary>
        /// 判断添加数据合法
        /// </summary>
        private bool TestAddData()
        {

            //判断放案名称是否重复
            if (_mPlanA.PlanList.Exists(x => x.Name == Name))
            {
                MessageBox.Show("预案名称不能重复");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断修改数据合法
        /// </summary>
        private bool TestEditData()
        {
            // Find returns the first record with the name, and the name counts as free only when
            // that record has this plan's ObjName. For example, renaming to "A" while a different
            // plan is named "A" is rejected.
            if (_mPlanA.PlanList.Exists(x => x.Name == Name))
            {
                MPlan mp = _mPlanA.PlanList.Find(x => x.Name == Name);

                if (mp.ObjName != MPlanItem.ObjName)
                {
                    MessageBox.Show("预案名称不能重复");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 实时预案运作
        /// 内部指点对预览窗口的控制
        /// </summary>
        private void StartorStopPlanRealTime(bool isPlay)
        {
            // When starting, IsStarted is set and the explorer is shown on the calling thread,
            // before any group is touched.
            if (isPlay)
            {
                //因为bool值判断后其实还在点击之前的状态
                IsStarted = true;

                //说明:这里之所以放在这里请一起手动切换到实时预案
                //是因为必须要明确的界面的切换到实时预览,不然多线程会有不明确的因素,
                //如果接受不断的控制到实时预案强制显示

                //定义消息去通知界面

                ((GroupPlanExplorerOperator)ParentObject.ParentObject).DockingOper.ShowPlanExplorerControl(this);
            }

            // BeginInvoke runs this delegate asynchronously, and EndInvoke in its callback
            // completes the call. The 500 ms sleep delays the group flags until after the explorer
            // switch requested above.
            Action controlPlan = () =>
            {
                Thread.Sleep(500);
                //遍历组，查看控制组里面的视频画面，在窗口上是否关联这些组
                if (MPlanItem.PlanType == PlanTypes.VideoWin)
                {
                    foreach (var item in PlanRealTimeOper.GroupOper.ObjectControlS)
                    {
                        var vmGroup = (VMGroup)(item);
                        // Hidden groups are skipped, matching the visible-group rule used by the
                        // start checks.
                        if (vmGroup.ControlVis != Visibility.Visible) continue;
                        vmGroup.GroupLoopTestOper.IsPlay = isPlay;
                    }
                }
                else
                {
                    foreach (var item in PlanTVWallOper.GroupOper.ObjectControlS)
                    {
                        var vmGroup = (VMGroup)(item);
                        if (vmGroup.ControlVis != Visibility.Visible) continue;
                        vmGroup.GroupLoopTestOper.IsPlay = isPlay;
                    }
                }
            };
            controlPlan.BeginInvoke(ar => controlPlan.EndInvoke(ar), controlPlan);
        }


        private void InitTVWallData()
        {
            // Assumes the TVWallManage menu entry is a TVWallManageContent; the cast throws
            // otherwise.
            var tvmm = (TVWallManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage];

            // Takes the module's current explorer right away, then follows later changes.
            OnTVWallExplorerChanged(tvmm.TVWallExplorerOper);
            // Removing the handler before adding it keeps a single subscription, even though this
            // runs again from InitData after add and edit and from PlanTypeChanged.
            tvmm.TVWallExplorerChanged -= OnTVWallExplorerChanged;
            tvmm.TVWallExplorerChanged += OnTVWallExplorerChanged;
        }

        /// <summary>
        /// Rebuilds the group operator from GroupInfo.xml on every call and subscribes
        /// OnGroupLoopTest on each group.
        /// </summary>
        private void InitGroup(PlanTypes type)
        {            
            string path = GlobalMethod.GetConfigFilename(@"GroupPlanManage\GroupInfo.xml");

            // Without a layout this view-model is passed as the third constructor argument; with
            // one, TVWallLayoutOper is passed instead.
            if (_tvWallLayout == null)
                _groupOper = new GroupOperator(new MGroupAssist(path), type, this) { ParentObject = this };
            else
                _groupOper = new GroupOperator(new MGroupAssist(path), type, TVWallLayoutOper) { ParentObject = this };
            foreach (VMGroup item in _groupOper.ObjectControlS)
            {
                item.GroupLoopTestEvent += OnGroupLoopTest;
            }

            if (_tvWallLayout == null)
                return;

            // For TV-wall plans each screen is attached to the group whose name equals the
            // screen's GroupName; for example, two screens set to "G1" both go to group G1.
            if (type == PlanTypes.TVWall)
            {
                foreach (VMGroup group in _groupOper.ObjectControlS)
                {
                    foreach (TVWallScreen screen in _tvWallLayout.ObjectControlS)
                    {
                        if (screen.GroupName == group.Name)
                        {
                            group.GroupLoopTestOper.AddPlayContainer(screen);
                        }
                    }
                }
            }

        }
        void PlanGroupConfigChanged(ObjectControl obj)
        {
            // Notifications that arrive before _objectControlS exists are ignored.
            if (_objectControlS == null)
                return;

            var tmpGroupOper = obj as GroupOperator;
            // The broadcast operator is adopted only when it is for this plan's type. The windows
            // are re-pointed and rebuilt either way.
            if (tmpGroupOper.CurrentPlanType == MPlanItem.PlanType)
                _groupOper = tmpGroupOper;

            ControlDataCollection objectControlS = null;
            switch (MPlanItem.PlanType)
            {
                case PlanTypes.VideoWin:
                    objectControlS = _planRealTimeOper.ObjectControlS;
                    break;
                case PlanTypes.TVWall:
                default:
                    // Builds the TV-wall operator from the current layout if it has not been
                    // created yet.
                    if (_planTVWallOper == null)
                    {
                        InitPlanTVWall(this.TVWallLayout);
                    }
                    objectControlS = _planTVWallOper.ObjectControlS;
                    break;
            }

            // Each window gets the current group operator, and InitData rebuilds its group menu
            // from it.
            foreach (VMPlanWin item in objectControlS)
            {
                item.GroupOper = _groupOper;
                item.InitData();
            }
        }

        void InitPlanTVWall(TVWallLayout layout)
        {
            // Without a layout no TV-wall operator is built and start stays disabled.
            if (layout == null)
            {
                IsCanStart = false;
                return;
            }

            if (layout.ObjectControlS.Count == 0)
            {
                IsCanStart = false;
            }


            _planTVWallOper = new PlanTVWallOperator(MPlanItem, layout, _groupOper, ConfigType) { ParentObject = this };
            
            // Start is enabled only when the layout has screens and at least one group is visible;
            // for example, 4 screens with 0 visible groups give false.
            if (layout.ObjectControlS.Count == 0 || _groupOper.ObjectControlS.Count(x => x.ControlVis == Visibility.Visible) == 0)
            {
                IsCanStart = false;
            }
            else
            {
                IsCanStart = true;
            }
        }
        /// <summary>
        /// 更新电视墙布局
        /// </summary>
        void OnTVWallExplorerChanged(TVWallExplorerOperator explorer)
        {
            // Going through the TVWallLayoutOper setter means a changed operator makes the layout
            // and groups get picked again.
            TVWallLayoutOper = explorer.TVWallLayoutOper;
        }

        /// <summary>
        /// 更新当前布局信息
        /// </summary>
        void OnUpdateCurrentLayout(TVWallLayoutOperator newOper)
        {
            // With a saved TVWallParam, the layout whose item ObjName matches it is chosen; if
            // several match, the last one wins, and with no match none is chosen. With a blank
            // TVWallParam the operator's current layout is used.
            _tvWallLayout = null;
            //判断预案保存的参数与布局的参数是否相同
            if (!string.IsNullOrWhiteSpace(MPlanItem.TVWallParam))
            {
                foreach (var layout in newOper.ObjectControlS)
                {
                    if (((TVWallLayout)layout).TVWallLayoutItem.ObjName == MPlanItem.TVWallParam)
                    {
                        _tvWallLayout = (TVWallLayout)layout;
                    }
                }

            }
            else
            {
                _tvWallLayout = newOper.CurrentObject as TVWallLayout;
            }

            // Writes the field rather than the TVWallLayout setter, then calls InitGroup before
            // InitPlanTVWall so the new plan operator gets the rebuilt groups.
            InitGroup(MPlanItem.PlanType);
            InitPlanTVWall(_tvWallLayout);
        }

        /// <summary>
        /// 组轮询完毕执行
        /// </summary>
        private void OnGroupLoopTest(ObjectControl groupOper)
        {
            // Every group operator raises this event, so events from other plans' groups are
            // ignored here.
            if (groupOper.ParentObject != this)
                return;
            var go = groupOper as GroupOperator;
            var ocs = go.ObjectControlS.ToList().FindAll(x => x.ControlVis == Visibility.Visible);
          
            // Visible groups are sorted into three counts: playing, started but not playing, and
            // neither.
            int isPlayCount = 0;
            int isStartecCount = 0;
            int isNoneCount = 0;
            foreach (VMGroup item in ocs)
            {
                if (item.IsPlay)
                {
                    isPlayCount++;
                }
                else if(item.IsStarted)
                {
                    isStartecCount++;
                }
                else
                {
                    isNoneCount++;
                }
            }
            // Any playing group sets both flags. All idle clears both. All started, or a mix of
            // started and idle, gives started without play; for example, 1 started and 2 idle give
            // IsPlay false and IsStarted true. With no visible groups both counts are 0, so both
            // flags are cleared.
            if(isPlayCount>0)
            {
                IsPlay = true;
                IsStarted = true;
            }
            else if(isNoneCount==ocs.Count())
            {
                IsPlay = false;
                IsStarted = false;
            }
            else if (isStartecCount == ocs.Count())
            {
                IsPlay = false;
                IsStarted = true;
            }
            else if (isNoneCount + isStartecCount == ocs.Count())
            {
                IsPlay = false;
                IsStarted = true;
            }
        }
     
        /// <summary>
        /// 关闭预览窗口
        /// </summary>
        public void CloseAllExplorer()
        {
            // Does nothing unless the plan is playing; unlike ExStopCmd it leaves IsStarted as it
            // is.
            if (!IsPlay) return;

            IsPlay = false;
            if (MPlanItem.PlanType == PlanTypes.VideoWin)
            {
                _planRealTimeOper.StopTimer();
                _planRealTimeOper.VideoWinOper.CloseAllPlayWin();
            }

            if (MPlanItem.PlanType == PlanTypes.TVWall)
            {
                _planTVWallOper.StopTimer();
            }
        }
        /// <summary>
        /// Unhooks the TV-wall module event so the module no longer holds this instance through the
        /// handler, then stops any running preview.
        /// </summary>
        public override void CleanData()
        {
            var tvmm = (TVWallManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage];
            tvmm.TVWallExplorerChanged -= OnTVWallExplorerChanged;

            CloseAllExplorer();
        }
        #endregion
    }

}
