/*
 * Base for encoder controls in the video window that play live video and server recordings. The
 * constructor hooks the encoder's state events, creates the server-record helper and builds every
 * menu and tag-button data object once. InitEncoderContextMenu later picks from those objects
 * according to the user's access rights. Menu commands open or close video, start or stop client
 * and server recording, and show node information. Subclasses decide which window plays video and
 * how it is closed. Client-recording state is mirrored onto the same encoder in the other main
 * module (monitor or TV wall) on the UI dispatcher. If that module's encoder list is not loaded,
 * the state is parked in a shared dictionary.
 */
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.Model.VideoShare;
using BELLETO.ViewModel.Base;
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using WPFCtl.Simple;
using Xceed.Wpf.Toolkit;
using System.Windows.Threading;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 编码器基类[视频控制窗体][非资源编码器]
    /// </summary>
    public abstract class RTEncoderControl : AEncoderControl
    {
        /// <summary>
        /// Built in the constructor over the related encoder. Its Begin/EndDateTime strings set the
        /// range that OpenPlaybackVideo checks and plays, and the public setter lets callers
        /// replace it.
        /// </summary>
        protected ServerRecordOperator _serverRecordOper;

        #region 菜单按钮数据
        private SeparatorControlData _menuSeparator;//菜单-分隔条
        private NormalMenuItemControlData _videoSwitchMenu;//菜单-视频开关
        private NormalMenuItemControlData _recordSwitchMenu;//菜单-录像开关
        private NormalMenuItemControlData _entityInfoMenu;//菜单-查看节点信息
        private NormalMenuItemControlData _ptzPresetMenu;//菜单-设置预置位
        private NormalMenuItemControlData _cruiseDataMenu;//菜单-设置巡航方案

        private IsCheckedMenuItemControlData _clientRecordMenu;//菜单-客户端录像
        private IsCheckedMenuItemControlData _serverRecordMenu;//菜单-服务器录像

        private CheckBoxControlData _ptzLockTagButton;//标记按钮-云台锁定
        private CheckBoxControlData _imageMaskTagButton;//标记按钮-图像遮盖
        #endregion

        /// <summary>
        /// Recording control returned by StartClientRecord. ExClientRecordCmd and AppExit use it to
        /// stop the recording and to find the file.
        /// </summary>
        private MIClientRecordControl _clientRecordCtrl;//客户端录像控件
        /// <summary>
        /// DateTime.MinValue means no start time is recorded. The 10-second "too short" rule then
        /// does not apply, and the file is kept.
        /// </summary>
        private DateTime _clientRecordTime = DateTime.MinValue;//客户端录像开始时间

        /// <summary>
        /// 构造函数[初始化实体]
        /// </summary>
        /// <param name="entity">实体</param>
        protected RTEncoderControl(Entity entity)
            : base(entity)
        {
            // The handlers test their menu fields for null, so an event raised before
            // InitMenuButtonData has run does not fail.
            _relationEncoder.EntityStateChanged += new EventHandler(EntityStateChanged);
            _relationEncoder.PlaybackStateChanged += new EventHandler(PlaybackStateChanged);
            _serverRecordOper = new ServerRecordOperator(_relationEncoder, false);

            InitMenuButtonData();
        }

        /// <summary>
        /// 初始化菜单按钮数据
        /// </summary>
        private void InitMenuButtonData()
        {
            //菜单
            _menuSeparator = new SeparatorControlData();
            _videoSwitchMenu = new NormalMenuItemControlData()
            {
                ControlNameKey = "VideoSwitchHeader", 
                ControlCommand = new DelegateCommand((param) => ExVideoSwitchCmd())
            };
            _recordSwitchMenu = new NormalMenuItemControlData()
            {
                ControlNameKey = "RecordSwitchHeader", 
                ControlCommand = new DelegateCommand((param) => ExRecordrSwitchCmd())
            };
            _entityInfoMenu = new NormalMenuItemControlData()
            {
                ControlName = "查看节点信息", 
                ControlCommand = new DelegateCommand((param) => ExEntityInfoCmd())
            };
            // The preset and cruise items exist only for PTZ-capable encoders and stay null
            // otherwise. InitEncoderContextMenu adds them under the same IsPTZControl test, so no
            // null item is added.
            if (_relationEncoder.IsPTZControl)
            {
                _ptzPresetMenu = new NormalMenuItemControlData()
                {
                    ControlName = "设置预置位",
                    ControlCommand = _presetInfoOper.OpenConfigWinCmd
                };
                _cruiseDataMenu = new NormalMenuItemControlData()
                {
                    ControlName = "设置巡航方案",
                    ControlCommand = _cruiseDataOper.OpenConfigWinCmd
                };
            }

            // Checkable item: its IsChecked is read by ExClientRecordCmd as the requested state,
            // where checked means start recording.
            _clientRecordMenu = new IsCheckedMenuItemControlData()
            {
                ControlNameTempKey = "ClientRecordHeader", 
                ControlToolTipTempKey = "ClientRecordBTTip", 
                ControlImageKey = "VWinClientRecordSource", 
                ControlCheckedImageKey = "VWinUnClientRecordSource", 
                ControlCommand = new DelegateCommand((param) => ExClientRecordCmd())
            };
            _serverRecordMenu = new IsCheckedMenuItemControlData()
            {
                ControlNameTempKey = "ServerRecordHeader",
                ControlCommand = new DelegateCommand((param) => ExServerRecordCmd())
            };

            //标记按钮
            _ptzLockTagButton = new CheckBoxControlData()
            {
                ControlImageKey = "VWinPTZLockSource",
                ControlCheckedImageKey = "VWinUnPTZLockSource",
                ControlToolTipTempKey = "PTZLockBTTip",
                ControlCommand = new DelegateCommand((param) => ExPTZLockCmd())
            };

            _imageMaskTagButton = new CheckBoxControlData()
            {
                ControlImageKey = "VWinImageMaskSource",
                ControlCheckedImageKey = "VWinUnImageMaskSource",
                ControlToolTipTempKey = "ImageMaskBTTip",
                ControlCommand = new DelegateCommand((param) => ExImageMaskCmd())
            };
        }

        #region 公共属性
        /// <summary>
        /// 服务器录像操作类
        /// </summary>
        public ServerRecordOperator ServerRecordOper
        {
            get { return _serverRecordOper; }
            set { _serverRecordOper = value; }
        }

        public NormalMenuItemControlData VideoSwitchMenu//菜单-视频开关
        {
            get { return _videoSwitchMenu; }
        }

        public NormalMenuItemControlData RecordSwitchMenu//菜单-录像开关
        {
            get { return _recordSwitchMenu; }
        }

        public NormalMenuItemControlData EntityInfoMenu//菜单-查看节点信息
        {
            get { return _entityInfoMenu; }
        }

        public NormalMenuItemControlData PTZPresetMenu//菜单-设置预置位
        {
            get { return _ptzPresetMenu; }
        }

        public NormalMenuItemControlData CruiseDataMenu//菜单-设置巡航方案
        {
            get { return _cruiseDataMenu; }
        }

        public IsCheckedMenuItemControlData ClientRecordMenu//菜单-客户端录像
        {
            get { return _clientRecordMenu; }
        }

        public IsCheckedMenuItemControlData ServerRecordMenu//菜单-服务器录像
        {
            get { return _serverRecordMenu; }
        }

        public CheckBoxControlData PTZLockTagButton//标记按钮-云台锁定
        {
            get { return _ptzLockTagButton; }
        }

        public CheckBoxControlData ImageMaskTagButton//标记按钮-图像遮盖
        {
            get { return _imageMaskTagButton; }
        }
        #endregion

        /// <summary>
        /// 初始化编码器菜单
        /// </summary>
        public override void InitEncoderContextMenu()
        {
            // Every call clears the encoder's menu list and rebuilds it from the current access
            // rights, so calling it again after a rights change does not duplicate items.
            if (!IsBuildContextMenu) return;//不创建右键菜单
            _relationEncoder.ContextMenuData.Clear();
            //>创建菜单
            bool existClass = false;
            if (GlobalBinding.Instance.AccessOper.IsPlayRealTime)
            {
                _relationEncoder.ContextMenuData.Add(_videoSwitchMenu);
                existClass = true;
            }
            if (GlobalBinding.Instance.AccessOper.IsPlayRecord)
            {
                _relationEncoder.ContextMenuData.Add(_recordSwitchMenu);
                existClass = true;
            }
            // The node-information item is always added, so existClass is true from here on and
            // the first group is never empty.
            _relationEncoder.ContextMenuData.Add(EntityInfoMenu);
            existClass = true;

            // The index is taken before the PTZ group is added. Example: with live and recorded
            // playback allowed, the list is video, record, info, so the index is 3. Adding preset
            // and cruise and then inserting at 3 gives video, record, info, separator, preset,
            // cruise.
            int firstClassIndex = _relationEncoder.ContextMenuData.Count;
            bool existSecondClass = false;
            if (GlobalBinding.Instance.AccessOper.IsPlayRealTime && GlobalBinding.Instance.AccessOper.IsPTZPreset && _relationEncoder.IsPTZControl)
            {
                _relationEncoder.ContextMenuData.Add(_ptzPresetMenu);
                _relationEncoder.ContextMenuData.Add(_cruiseDataMenu);
                existSecondClass = true;
            }

            if (existClass && existSecondClass)
                _relationEncoder.ContextMenuData.Insert(firstClassIndex, _menuSeparator);

            // This count includes a separator inserted just above. In the example above it is 6,
            // so the recording group's separator goes after cruise.
            int secondClassIndex = _relationEncoder.ContextMenuData.Count;
            bool existThirdClass = false;
            if (GlobalBinding.Instance.AccessOper.IsClientRecord)
            {
                _relationEncoder.ContextMenuData.Add(_clientRecordMenu);
                existThirdClass = true;
            }
            if (GlobalBinding.Instance.AccessOper.IsServerRecord)
            {
                _relationEncoder.ContextMenuData.Add(_serverRecordMenu);
                existThirdClass = true;
            }
            // Because existClass is always true here, a separator comes before the recording group
            // whenever client or server recording is allowed.
            if ((existClass || existSecondClass) && existThirdClass)
                _relationEncoder.ContextMenuData.Insert(secondClassIndex, _menuSeparator);
            _relationEncoder.TestEntityShineMenu();
        }

        /// <summary>
        /// 打开实时播放视频
        /// </summary>
        public void OpenRealTimeVideo()
        {
            if (_relationEncoder.RealTimeCount >= 1)
            {
                var msgResult = MessageBox.Show("是否重复打开视频？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (msgResult != MessageBoxResult.Yes)
                    return;
            }
            
            // The subclass picks the window; null means no window is available, and nothing opens.
            var monitorVideoWin = GetPlayVideoWin();
            if(monitorVideoWin != null)
            {
                //>优先从电视墙抓取播放的视频窗
                if (monitorVideoWin.ParentObject is TVWallScreen)
                {
                    monitorVideoWin.OpenVideoWin(_relationEncoder, VideoWinUseTypes.RealTime);
                    return;
                }

                // A window whose parent is not a TV wall screen is cast to VideoWinOperator.
                // One-window layouts always take the main stream, since the picture fills the
                // view.
                if (((VideoWinOperator)monitorVideoWin.ParentObject).LayoutType == LayoutTypes.OneDM
                    || ((VideoWinOperator)monitorVideoWin.ParentObject).LayoutType == LayoutTypes.OneDM_Simple)
                {
                    monitorVideoWin.OpenVideoWin(_relationEncoder, VideoWinUseTypes.RealTime);
                    monitorVideoWin.IsOpenSub = false;
                }
                else
                {
                    // In a multi-window layout the sub stream is used only when CPU load is high
                    // and a sub stream exists. IsOpenSub records which stream was chosen.
                    if (IsUseSubFlowOpenVideo(_relationEncoder))
                    {
                        monitorVideoWin.OpenVideoWin(_relationEncoder, VideoWinUseTypes.RealTimeSub);
                        monitorVideoWin.IsOpenSub = true;
                    }
                    else
                    {
                        monitorVideoWin.OpenVideoWin(_relationEncoder, VideoWinUseTypes.RealTime);
                        monitorVideoWin.IsOpenSub = false;
                    }
                }
            }
        }

        /// <summary>
        /// 打开实时播放视频
        /// </summary>
        /// <param name="videoWin">视频窗</param>
        public void OpenRealTimeVideo(AVideoWin videoWin)
        {
            // Same stream choice as the parameterless overload, but the caller gives the window. A
            // null window returns before the duplicate-open prompt is shown.
            if (videoWin == null)
                return;

            if (_relationEncoder.RealTimeCount >= 1)
            {
                var msgResult = MessageBox.Show("是否重复打开视频？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (msgResult != MessageBoxResult.Yes)
                    return;
            }

            if (videoWin != null)
            {
                //>优先从电视墙抓取播放的视频窗
                if (videoWin.ParentObject is TVWallScreen)
                {
                    videoWin.OpenVideoWin(_relationEncoder, VideoWinUseTypes.RealTime);
                }
                else if (((VideoWinOperator)videoWin.ParentObject).LayoutType == LayoutTypes.OneDM
                    || ((VideoWinOperator)videoWin.ParentObject).LayoutType == LayoutTypes.OneDM_Simple)
                {
                    videoWin.OpenVideoWin(_relationEncoder, VideoWinUseTypes.RealTime);
                    videoWin.IsOpenSub = false;
                }
                else
                {
                    if (IsUseSubFlowOpenVideo(_relationEncoder))
                    {
                        videoWin.OpenVideoWin(_relationEncoder, VideoWinUseTypes.RealTimeSub);
                        videoWin.IsOpenSub = true;
                    }
                    else
                    {
                        videoWin.OpenVideoWin(_relationEncoder, VideoWinUseTypes.RealTime);
                        videoWin.IsOpenSub = false;
                    }
                }
            }
        }

        /// <summary>
        /// 打开服务器录像视频
        /// </summary>
        public void OpenPlaybackVideo()
        {
            // Silently does nothing while keyboard-driven playback is active.
            if (GlobalVMData.KeyboardPlaybackRecord)
                return;

            if (_relationEncoder.PlaybackCount >= 1)
            {
                var msgResult = MessageBox.Show("是否重复打开录像？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (msgResult != MessageBoxResult.Yes) return;
            }

            //提示播放的时间片段太长
            TimeSpan Stime = DateTime.Parse(_serverRecordOper.EndDateTime).Subtract((DateTime.Parse(_serverRecordOper.BeginDateTime)));
            if (Stime.TotalDays > 30)
            {
                MessageBox.Show("播放起始时间不能大于30天");
                return;
            }

            var monitorVideoWin = GetPlayVideoWin();
            if (monitorVideoWin != null)
                monitorVideoWin.OpenVideoWin(_serverRecordOper, VideoWinUseTypes.ServerRecord);
        }
        /// <summary>
        /// Wraps up recordings owned by this control at shutdown, following the same rules as the
        /// menu commands but without prompts.
        /// </summary>
        public void AppExit()
        {
            if (_clientRecordMenu.IsChecked && _clientRecordCtrl != null)
            {
                if (_clientRecordCtrl != null)
                    _clientRecordCtrl.StopRecord();

                var currTime = DateTime.Now;
                // A recording under 10 seconds old is sent to the recycle bin, and anything longer
                // is added to the local record list. With no start time (MinValue), the file is
                // always kept.
                if (_clientRecordTime != DateTime.MinValue && currTime.Subtract(_clientRecordTime).TotalSeconds < 10)
                {
                    if (File.Exists(_clientRecordCtrl.Record.FileUrl))
                        SHFileOperCom.DeleteToRecycleBin(_clientRecordCtrl.Record.FileUrl);
                }
                else
                    AddLocalRecord(_clientRecordCtrl);
            }

            // The check is cleared first so that ExServerRecordCmd takes its stop branch.
            if (_serverRecordMenu.IsChecked)
            {
                _serverRecordMenu.IsChecked = false;
                ExServerRecordCmd();
            }
        }
        #region 菜单事件
        /// <summary>
        /// 菜单事件——视频开关
        /// </summary>
        private void ExVideoSwitchCmd()
        {
            // An offline encoder matches neither branch, so the command does nothing.
            // OpenRealTimeVideo is not virtual, so this always runs the base version even in
            // subclasses that hide it. CloseRealTimeVideo is abstract and runs the subclass
            // override.
            if (_relationEncoder.EntityState == EntityStates.Normal)
                OpenRealTimeVideo();
            else if (_relationEncoder.EntityState == EntityStates.RealTime)
                CloseRealTimeVideo();
            System.Diagnostics.Debug.WriteLine("ContextMenu is Execute!");
        }

        /// <summary>
        /// 菜单事件——录像开关
        /// </summary>
        private void ExRecordrSwitchCmd()
        {
            // Any playback state other than Normal, including OffLine, is treated as open, so it
            // calls close.
            if (_relationEncoder.PlaybackState == EntityStates.Normal)
                OpenPlaybackVideo();
            else
                ClosePlaybackVideo();
        }

        /// <summary>
        /// 菜单事件——查看节点信息
        /// </summary>
        private void ExEntityInfoCmd()
        {
            // The node entity itself is the data context, so the window shows connection changes
            // as they happen; RefStr names the control the window hosts.
            var windowData = new WindowData()
            {
                WinName = "节点信息",
                DataContext = RelationEncoder, //为使连接内容实时变化刷新，使用节点实体
                RefStr = "EntityInfoCtl"
            };
            //窗口事件发布
            var eventAggreator = GlobalManager.EventAggreator;
            eventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(windowData);
        }

        /// <summary>
        /// 菜单事件——客户端录像
        /// </summary>
        private void ExClientRecordCmd()
        {
            if (_clientRecordMenu.IsChecked)
            {
                // The file goes in the configured client-record folder. Its name is built from
                // "Client_", the encoder's control name and a date-time, with the .mbf extension.
                string recordFilePath = GlobalBinding.Instance.SysConfigOper.OptionOper.SaveDirOper.GetDirByType(SaveDirTypes.ClientRecord).GetDateTimeFilePath("Client_" + _relationEncoder.ControlName) + ".mbf";
                _clientRecordCtrl = _relationEncoder.EntityItem.ServerRecordA.StartClientRecord(recordFilePath);
                // A null control means recording did not start. The check is cleared so the menu,
                // the entity flag and the mirrored module all show not-recording.
                if (_clientRecordCtrl == null)
                    _clientRecordMenu.IsChecked = false;
                else
                    _clientRecordTime = DateTime.Now;
                //调整录像状态
                _relationEncoder.IsClientRecordOpen = _clientRecordMenu.IsChecked;
                SetIsClientRecordOpenState(_clientRecordMenu.IsChecked);
            }
            else
            {
                if (_clientRecordCtrl != null)
                {
                    // When stopping fails, and also when there is no local control, the state is
                    // pushed with success true. The matching encoder in the other module then
                    // stops its own client recording and files it.
                    if (!_clientRecordCtrl.StopRecord())
                    {
                        SetIsClientRecordOpenState(_clientRecordMenu.IsChecked, true);
                    }
                    else
                    {
                        var currTime = DateTime.Now;
                        // Stops shorter than 10 seconds are discarded. The file goes to the
                        // recycle bin, the start time resets, and both this entity and the mirror
                        // are set to not-recording before the early return.
                        if (_clientRecordTime != DateTime.MinValue && currTime.Subtract(_clientRecordTime).TotalSeconds < 10)
                        {
                            if (File.Exists(_clientRecordCtrl.Record.FileUrl))
                                SHFileOperCom.DeleteToRecycleBin(_clientRecordCtrl.Record.FileUrl);
                            MessageBox.Show("录像间隔时间小于10秒，录制文件无效。\n已删除至回收站!");
                            _clientRecordTime = DateTime.MinValue;
                            _relationEncoder.IsClientRecordOpen = false;
                            SetIsClientRecordOpenState(_relationEncoder.IsClientRecordOpen);
                            return;
                        }

                        // The finished file is listed before the control is released; the next
                        // start creates a new one.
                        AddLocalRecord(_clientRecordCtrl);
                        _clientRecordCtrl = null;

                        SetIsClientRecordOpenState(_clientRecordMenu.IsChecked);
                    }
                }
                else
                {
                    SetIsClientRecordOpenState(_clientRecordMenu.IsChecked, true);
                }
                //调整录像状态
                _relationEncoder.IsClientRecordOpen = _clientRecordMenu.IsChecked;
            }
        }
        
        /// <summary>
        /// 菜单事件——客户端录像，避免UI线程死锁。
        /// </summary>
        private void SetIsClientRecordOpenState(bool state, bool success = false)
        {
            try
            {
                // BeginInvoke queues the update on the UI thread without waiting, so a caller on
                // that thread does not block on itself. The empty catch covers only this
                // scheduling call; the delegate runs later, outside this try.
                Application.Current.Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    // An encoder in the monitor module mirrors its state to the encoder with the
                    // same handle string in the TV wall explorer. The branch at the TVWallExplorer
                    // check does the reverse.
                    if (_relationEncoder.ModuleUseType == "Monitor")
                    {
                        var tvWallManage = GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
                        if (tvWallManage != null)
                        {
                            // The mirror entity is updated only when that module's encoder list is
                            // loaded. Otherwise the state is stored by handle string in
                            // WriteRecordStateDic.
                            if (tvWallManage.TVWallExplorerOper.EncoderOper.IsLoad)
                            {
                                var objectControl = tvWallManage.TVWallExplorerOper.EncoderOper.GetObjectControl(_relationEncoder.EntityItem.HandleString);
                                if (objectControl == null)
                                {
                                    return;
                                }
                                // With state false and success true, the mirror entity's client
                                // recording is stopped first. If it ran under 10 seconds, only the
                                // flags are cleared; otherwise its file is added to the local
                                // list.
                                var entity = objectControl as Entity;
                                //录制照正常结束，则添加本地文件
                                if (!state && success)
                                {
                                    entity.EntityItem.ServerRecordA.StopClientRecord();

                                    if (entity.EntityItem.ServerRecordA.ClientRecordC.Record.EndDateTime.Subtract(entity.EntityItem.ServerRecordA.ClientRecordC.Record.BeginDateTime).TotalSeconds < 10)
                                    {
                                        MessageBox.Show("录像间隔时间小于10秒，录制文件无效。\n已删除至回收站!");
                                        entity.RTEncoderCtrl.ClientRecordMenu.IsChecked = state;
                                        entity.IsClientRecordOpen = state;
                                        return;
                                    }
                                    AddLocalRecord(entity.EntityItem.ServerRecordA.ClientRecordC);
                                }
                                entity.RTEncoderCtrl.ClientRecordMenu.IsChecked = state;
                                entity.IsClientRecordOpen = state;
                            }
                            else
                            {
                                // Last call wins: the dictionary keeps only the newest state for
                                // this handle.
                                this.WriteRecordStateDic(this._relationEncoder.EntityItem.HandleString, state);
                            }
                        }
                    }
                    if (_relationEncoder.ModuleUseType == "TVWallExplorer")
                    {
                        // Reverse direction: a TV wall encoder looks up its match in the monitor
                        // module's encoder list by the same handle string.
                        var monitorManage = GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage] as MonitorManageContent;
                        if (monitorManage != null)
                        {
                            if (monitorManage.EncoderOper.IsLoad)
                            {
                                var objectControl = monitorManage.EncoderOper.GetObjectControl(_relationEncoder.EntityItem.HandleString);
                                if (objectControl == null)
                                {
                                    return;
                                }
                                var entity = objectControl as Entity;
                                //录制照正常结束，则添加本地文件
                                if (!state && success)
                                {
                                    entity.EntityItem.ServerRecordA.StopClientRecord();

                                    if (entity.EntityItem.ServerRecordA.ClientRecordC.Record.EndDateTime.Subtract(entity.EntityItem.ServerRecordA.ClientRecordC.Record.BeginDateTime).TotalSeconds < 10)
                                    {
                                        MessageBox.Show("录像间隔时间小于10秒，录制文件无效。\n已删除至回收站!");
                                        entity.RTEncoderCtrl.ClientRecordMenu.IsChecked = state;
                                        entity.IsClientRecordOpen = state;
                                        return;
                                    }
                                    AddLocalRecord(entity.EntityItem.ServerRecordA.ClientRecordC);
                                }
                                entity.RTEncoderCtrl.ClientRecordMenu.IsChecked = state;
                                entity.IsClientRecordOpen = state;
                            }
                            else
                            {
                                this.WriteRecordStateDic(this._relationEncoder.EntityItem.HandleString, state);
                            }
                        }
                    }
                }));
            }
            catch
            {
            }
        }
        /// <summary>
        /// Locks the shared dictionary itself, so other code touching RecordStateDic must use the
        /// same lock. It adds the key or overwrites its value, so a repeated handle never throws.
        /// </summary>
        private void WriteRecordStateDic(string objName,bool state)
        {
            lock (EntityOperator.RecordStateDic)
            {
                if (!EntityOperator.RecordStateDic.ContainsKey(objName))
                {
                    EntityOperator.RecordStateDic.Add(objName, state);
                }
                else
                {
                    EntityOperator.RecordStateDic[objName] = state;
                }
            }
        }
        /// <summary>
        /// 添加本地录像文件
        /// </summary>
        /// <param name="recordCtrl">录像文件控件</param>
        private void AddLocalRecord(MIClientRecordControl recordCtrl)
        {
            // Files are listed only in the monitor module's local record list and labelled with
            // this encoder's control name. If that module is not available, nothing is listed.
            var monitorManage = GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage] as MonitorManageContent;
            if (monitorManage != null)
                monitorManage.LocalRecordOper.AddRecordToList(recordCtrl.Record.FileUrl, RelationEncoder.ControlName);
        }

        /// <summary>
        /// 菜单事件——服务器录像
        /// </summary>
        private void ExServerRecordCmd()
        {
            //开始或停止服务器录像
            if (_serverRecordMenu.IsChecked)
            {
                // A failed start unchecks the item and shows the error text, so the menu never
                // shows recording that did not begin.
                if (!_relationEncoder.EntityItem.ServerRecordA.StartServerRecord())
                {
                    _serverRecordMenu.IsChecked = false;
                    MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
                }
            }
            else
            {
                // A failed stop puts the check back, so the item still shows recording.
                if (!_relationEncoder.EntityItem.ServerRecordA.StopServerRecord())
                    _serverRecordMenu.IsChecked = true;
            }   
        }

        /// <summary>
        /// 菜单事件——云台锁定
        /// </summary>
        private void ExPTZLockCmd()
        {
            // The tag button's checked state, already toggled by the click, is passed to the
            // encoder control held by the base class.
            _encoderCtrl.SetPTZLock(_ptzLockTagButton.IsChecked);
        }

        /// <summary>
        /// 菜单事件——图像遮蔽
        /// </summary>
        private void ExImageMaskCmd()
        {
            _encoderCtrl.SetImageMask(_imageMaskTagButton.IsChecked);
        }
        #endregion

        #region 事件
        /// <summary>
        /// 实体状态改变 自动关联函数
        /// </summary>
        private void EntityStateChanged(object sender, EventArgs e)
        {
            // OffLine and Normal both show the open label and RealTime shows the close label. Any
            // other state leaves the label unchanged.
            if (_videoSwitchMenu == null)
                return;
            switch (_relationEncoder.EntityState)
            {
                case EntityStates.OffLine:
                case EntityStates.Normal:
                    _videoSwitchMenu.ControlName = "打开视频";
                    break;
                case EntityStates.RealTime:
                    _videoSwitchMenu.ControlName = "关闭视频";
                    break;
            }
        }

        /// <summary>
        /// 录像状态改变 自动关联函数
        /// </summary>
        private void PlaybackStateChanged(object sender, EventArgs e)
        {
            if (_recordSwitchMenu == null)
                return;
            // Same pattern for recorded playback: only the Playback state shows the close label.
            switch (_relationEncoder.PlaybackState)
            {
                case EntityStates.OffLine:
                case EntityStates.Normal:
                    _recordSwitchMenu.ControlName = "打开服务器录像";
                    break;
                case EntityStates.Playback:
                    _recordSwitchMenu.ControlName = "关闭服务器录像";
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 获取播放视频窗
        /// </summary>
        protected abstract AVideoWin GetPlayVideoWin();
        /// <summary>
        /// 关闭实时播放视频
        /// </summary>
        public abstract void CloseRealTimeVideo();
        /// <summary>
        /// 关闭服务器录像视频
        /// </summary> 
        public abstract void ClosePlaybackVideo();

        /// <summary>
        /// True only when the CPU reading has reached the warning value and the entity has a sub
        /// stream. For example, with a warning value of 80, a reading of exactly 80 already
        /// switches to the sub stream.
        /// </summary>
        private bool IsUseSubFlowOpenVideo(Entity entity)
        {
            if (GlobalBinding.Instance.StatusOper.CPU.Value >= GlobalVMData.CpuWarningValue && entity.EntityItem.SubFlowEntity != null)
                return true;
            else
                return false;
        }
    }
}
