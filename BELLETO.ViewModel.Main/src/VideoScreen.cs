/*
 * Manages one TV-wall video pane and the usage counters it keeps on encoder entities. A pane is
 * bound to a decoder screen (Decoder mode) or to a multi-decoder video screen (MultiDecord mode),
 * and it opens real-time streams or server and local record playback. The requested use type is
 * staged in _videoWinUseTypeTemp and copied to _videoWinUseType only after a successful open. That
 * open also raises OnUsedEvent and increments RealTimeCount, LoopTestCount or PlaybackCount, which
 * the close paths undo before resetting the UI fields. In MultiDecord mode the pane writes a
 * '$'-joined prefix, use type and name, and SetMultiDecoderPrompt later parses it to tell this
 * client's content from another client's.
 */
using System;
using System.Linq;
using System.Text;
using BELLETO.Model.ISDK;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using BELLETO.Model.Common;
using System.Windows;

//视频窗口控制项ViewModel类
//该类用于对单个视频窗口控制项的数据及行为进行管理
namespace BELLETO.ViewModel.Main { 
    public class VideoScreen:AVideoWin{

        //解码器与实时流通道相关操作。
        #region Decoder Code

        #region OpenRealTime CloseRealTime OpenEncoder
        private bool IsInitGetScreeninfo=false;

        /// <summary>
        /// The play type is set before the cast check, so a non-Entity argument returns with the
        /// type already RealTime but nothing opened. The encoder is stored in _encoderTemp before
        /// OpenEncoder, and it stays there even if the open fails.
        /// </summary>
        private void OpenRealTime(object encoderObj)
        {
            _videoPlayType = VideoPlayTypes.RealTime;

            Entity encoder = encoderObj as Entity;

            if (encoder == null) return;
            _encoderTemp = encoder;

            OpenEncoder(encoder);
        }

        /// <summary>
        /// Releases this pane's real-time claim on _encoderTemp without touching the UI;
        /// _encoderTemp must be non-null. A running PTZ cruise is stopped first. ExtendUse clears
        /// the loop flag and resets RealTimeCount to 0 outright, loop-test types only clear the
        /// flag, and other types decrement the count but never below zero, e.g. 2 → 1 while 0 stays
        /// 0.
        /// </summary>
        private void CloseRealTime()
        {
            if (_encoderTemp.IsPTZControl && _encoderTemp.EncoderCtrl.CruiseDataOper.IsStartCruise)
                _encoderTemp.EncoderCtrl.CruiseDataOper.IsStartCruise = false;

            if (_videoWinUseType == VideoWinUseTypes.ExtendUse)
            {
                _encoderTemp.LoopTestCount = false;
                _encoderTemp.RealTimeCount = 0;
            }
            else if(_videoWinUseType == VideoWinUseTypes.LoopTest
                || _videoWinUseType == VideoWinUseTypes.SimpleLP)
            {
                _encoderTemp.LoopTestCount = false;
            }
            else
            {
                if (_encoderTemp.RealTimeCount > 0)
                {
                    _encoderTemp.RealTimeCount--;
                }
            }
        }

        /// <summary>
        /// Opens the encoder on whichever screen this pane is bound to. On success it wraps the
        /// returned MIRealTimeControl in a RealTimeControl and updates the entity counters. A null
        /// control means failure: SetOpenError runs and the method returns, so the use type is not
        /// committed and no counter changes.
        /// </summary>
        private void OpenEncoder(Entity encoder)
        {
            //打开实时视频，返回实时视频操作对象。
            MIRealTimeControl realTimeCtl = null;
            if (_tvWallScreenType == TVWallScreenTypes.Decoder) {
                realTimeCtl = _decoderScreenItem.OpenEncoder(encoder.EntityItem);

                if (realTimeCtl == null) {
                    _encoderTemp = encoder;
                    // Runs SetOpenError on the UI thread through the application dispatcher;
                    // Invoke waits until it has run.
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        SetOpenError();
                    }));

                    return;
                }

                // When the pane switches to a different encoder, the previous encoder's claim is
                // released and _openCount is cleared. The staged use type selects the loop case,
                // which clears the flag; the committed use type selects the RealTime case, which
                // decrements the count.
                if (_encoderTemp != null && _encoderTemp.EntityItem.ObjName != encoder.EntityItem.ObjName) {
                    //LoopTestCount默认状态为关闭
                    //将上一个对象的LoopTestCount置为关闭
                    if (_videoWinUseTypeTemp == VideoWinUseTypes.LoopTest
                        || _videoWinUseTypeTemp == VideoWinUseTypes.SimpleLP
                        || _videoWinUseTypeTemp == VideoWinUseTypes.GroupPlanLP)
                    {
                        _encoderTemp.LoopTestCount = false;
                        _openCount = false;
                    }
                    else if (_videoWinUseType == VideoWinUseTypes.RealTime)
                    {
                        _encoderTemp.RealTimeCount -= 1;
                        _openCount = false;
                    }
                }

                _encoderTemp = encoder;

                _statusPrompt = encoder.ControlName;
            }
            else if (_tvWallScreenType == TVWallScreenTypes.MultiDecord) {
                //先生成屏幕描述，解码器再打开。
                string infoText = string.Format("{0}${1}${2}", _prefix, _videoWinUseTypeTemp.ToString(), encoder.EntityItem.Name);
                // The description is stored on the entity before opening, so it travels with
                // EntityItem into OpenEncoder. Prefix P, type RealTime and name Cam1 give
                // "P$RealTime$Cam1", which SetMultiDecoderPrompt later splits on '$'.
                encoder.EntityItem.Remark = infoText;
                // Opens under a lock on the screen item, so opens from this class on the same
                // MIVideoScreen run one at a time.
                lock (_videoScreenItem) {
                    realTimeCtl = _videoScreenItem.OpenEncoder(encoder.EntityItem);
                }

                if (realTimeCtl == null) {
                    SetOpenError();

                    return;
                }
            }

            // The use type is committed only here, so a failed open is neither counted nor later
            // decremented by the close paths.
            _videoWinUseType = _videoWinUseTypeTemp;

            VideoPlayCtrl = new RealTimeControl(realTimeCtl, encoder);

            encoder.IsSelected = true;

            Name = encoder.ControlName;
            IsSelected = true;

            OnUsedEvent();

            // GroupPlanLP appears in both lists, so a group-plan loop pane both increments
            // RealTimeCount and sets LoopTestCount.
            if (_videoWinUseType == VideoWinUseTypes.RealTimeF
                || _videoWinUseType == VideoWinUseTypes.RealTime
                || _videoWinUseType == VideoWinUseTypes.SimpleRT
                || _videoWinUseType == VideoWinUseTypes.GroupPlanLP) {
                _encoderTemp = encoder;

                encoder.RealTimeCount += 1;
            }

            if (_videoWinUseType == VideoWinUseTypes.LoopTestF
                || _videoWinUseType == VideoWinUseTypes.LoopTest
                || _videoWinUseType == VideoWinUseTypes.SimpleLP
                || _videoWinUseType == VideoWinUseTypes.GroupPlanLP) {
                _encoderTemp = encoder;

                //一旦实时视频成功，证明打开过轮训测试，需要显示执行轮询切换的状态。
                encoder.LoopTestCount = true;
            }
        }
        #endregion

        #region Constructor
        public VideoScreen(Entity decoder)
        {
            // In Decoder mode the screen object is created by CreatorCom from the SDK assembly
            // named in GlobalVMData and bound to the decoder's item. _videoScreenItem stays null,
            // and the close, prompt and playback paths test for that.
            _decoderScreenItem = (MIDecoderScreen)CreatorCom.CreateObject(
                GlobalVMData.PVGSDKAssemblyName, "MDecoderScreen");

            _decoderScreenItem.Decoder = decoder.EntityItem;

            _tvWallScreenType = TVWallScreenTypes.Decoder;

            InitData();
        }
        public VideoScreen(MIVideoScreen videoScreen, string layoutName, string channelGuid)
        {
            _videoScreenItem = videoScreen;
            // The prefix combines this client's address, thread, channel and layout. Descriptions
            // are split on '$', so the prefix must contain no '$', and an exact match with the
            // first field marks a screen as this pane's.
            _prefix = $"{GlobalVMData.LocalIPAddress}_{GlobalVMData.AppThreadID}_{channelGuid}@{layoutName}";
            _tvWallScreenType = TVWallScreenTypes.MultiDecord;

            InitData();
        }
        /// <summary>
        /// Both modes get a close item bound to CloseCmd. MultiDecord panes also get a close-screen
        /// item that asks the parent TVWallScreen to close all panes. The method is sealed, so
        /// derived classes cannot replace this menu.
        /// </summary>
        protected sealed override void InitData()
        {
            IsControlCheckedThreeStatus = true;
            NormalMenuItemControlData closeNormal =
                new NormalMenuItemControlData() { ControlName="关闭",ControlCommand=this.CloseCmd};

            _controlVis = Visibility.Hidden;           
            switch(_tvWallScreenType){
                case TVWallScreenTypes.Decoder:
                    ContextMenuData.Add(closeNormal);
                    break;
                case TVWallScreenTypes.MultiDecord:
                    ContextMenuData.Add(closeNormal);
                    NormalMenuItemControlData closeAllNormal = new NormalMenuItemControlData
                    {
                        ControlName = "关闭屏幕",
                        ControlCommand = new DelegateCommand((object param) => OnCloseAll())
                    };

                    ContextMenuData.Add(closeAllNormal);
                    break;
            }
        }
        private readonly MIMDChannel _mdChannelItem;
        private MIDecoderScreen _decoderScreenItem;
        private MIVideoScreen _videoScreenItem;
        private readonly string _prefix;
        private readonly TVWallScreenTypes _tvWallScreenType;
        /// <summary>
        /// True while this pane has already counted itself on _encoderTemp. RealTimePlay,
        /// PlayBackPlay and SetMDPrompt use it so that repeated open or close signals change a
        /// counter only once.
        /// </summary>
        private bool _openCount;
        #endregion

        #region CloseAll
        private void OnCloseAll()
        {
            // Does nothing when the pane's parent is not a TVWallScreen.
            TVWallScreen parent = ParentObject as TVWallScreen;
            if (parent != null)
                parent.CloseAll();
        }
        #endregion

        #region VideoScreenName HasError PrePrompt StatusPrompt VideoPlayCtrl
        /// <summary>
        /// One-based label: ScreenIndex 3 gives "窗格4". Decoder panes always show "窗格1" because
        /// their index is 0.
        /// </summary>
        public string VideoScreenName => "窗格" + (ScreenIndex + 1);

        public int ScreenIndex
        {
            get
            {
                switch (_tvWallScreenType)
                {
                    case TVWallScreenTypes.Decoder:
                        return 0;
                    case TVWallScreenTypes.MultiDecord:
                        return _videoScreenItem.ScreenID;

                    default:
                        return 0;
                }
            }
        }

        public bool HasError
        {
            // Decoder panes never report an error here because they have no video screen item.
            // MultiDecord panes mirror ScreenInfo.IsError.
            get
            {
                if (_videoScreenItem == null)
                {
                    return false;
                }
                else
                    return _videoScreenItem.ScreenInfo.IsError;
            }
        }

        /// <summary>
        /// The resource key is the use type name plus "Prompt", e.g. RealTime reads
        /// "RealTimePrompt".
        /// </summary>
        public string PrePrompt => ResourceCom.GetString(_videoWinUseType + "Prompt");

        
        private string _statusPrompt;
        public string StatusPrompt => _statusPrompt;

		private VideoPlayControl _videoPlayCtrl;
        /// <summary>
        /// Only assignments through this property raise a change notification. The close paths
        /// write _videoPlayCtrl directly and notify through their own NotifyChange calls.
        /// </summary>
        public VideoPlayControl VideoPlayCtrl
        {
            get { return _videoPlayCtrl; }
            set
            {
                _videoPlayCtrl = value;
                NotifyChange();
            }
        }
        #endregion

        #region VideoWin

        /// <summary>
        /// Bit masks over the integer value of VideoWinUseTypes, used by OpenVideoWin. A use type
        /// passes a mask when none of its set bits lies outside that mask.
        /// </summary>
        private const int RealTimeUseTypesMask = 65663;
        private const int PlaybackUseTypesMask = 1408;

        /// <summary>
        /// Recreates another VideoWin's content in this pane. Resolving the encoder needs the
        /// TV-wall encoder tree, so when the tree is not loaded the work is deferred to its Loaded
        /// event. The method returns quietly if the TV-wall module content is unavailable.
        /// </summary>
        public void OpenVideoWin(VideoWin videoWin)
        {
            var split = GlobalBinding.Instance.BindingInstance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
            if (split == null)
                return;

            var entityOper = split.TVWallExplorerOper.EncoderOper;
            if (!entityOper.IsLoad)
                entityOper.Loaded += () => OpenVideoWinPre(entityOper, videoWin);
            else
                OpenVideoWinPre(entityOper, videoWin);
        }

        private void OpenVideoWinPre(EntityOperator entityOper, VideoWin videoWin)
        {
            // The encoder is resolved by the source's relation handle. An unknown handle aborts
            // without closing this pane.
            Entity encoder
                 = (Entity)entityOper.GetObjectControl(videoWin.VideoPlayCtrl.RelationEncoder.HandleString);

            if (encoder == null) { return; }

            if (videoWin.VideoPlayType == VideoPlayTypes.RealTime)
            {
                OpenVideoWin(encoder, videoWin.VideoWinUseType);
            }
            else if (videoWin.VideoPlayType == VideoPlayTypes.Playback)
            {
                // open starts as null so that the lambda can refer to itself and unsubscribe after
                // the first query completion.
                EventHandler open = null;
                var oldcontrol = (PlaybackControl)videoWin.VideoPlayCtrl;
                DateTime time = oldcontrol.TimePlayCtrl.CurrentDateTime;

                // Only ServerRecord playback is restored. Other playback use types reach only the
                // play-time step below.
                if (videoWin.VideoWinUseType == VideoWinUseTypes.ServerRecord)
                {
                    // When no records are loaded yet, a query is started and the pane opens when
                    // it completes; IsUserdBySendToTVWall stays true until that handler runs. When
                    // records are already present, the flag is set only around the synchronous
                    // open.
                    if (encoder.RTEncoderCtrl.ServerRecordOper.ObjectControlS.Count == 0)
                    {
                        encoder.RTEncoderCtrl.ServerRecordOper.QueryComplatedByTVWallEvent
                            += open = (sender, e) =>
                            {
                                encoder.RTEncoderCtrl.ServerRecordOper.QueryComplatedByTVWallEvent -= open;
                                OpenVideoWinQueryRecordPre(encoder, oldcontrol, (ServerRecordOperator)sender, videoWin);
                                encoder.RTEncoderCtrl.ServerRecordOper.IsUserdBySendToTVWall = false;
                            };
                        encoder.RTEncoderCtrl.ServerRecordOper.OnQueryRecordCmd();
                        encoder.RTEncoderCtrl.ServerRecordOper.IsUserdBySendToTVWall = true;
                    }
                    else
                    {
                        encoder.RTEncoderCtrl.ServerRecordOper.IsUserdBySendToTVWall = true;
                        OpenVideoWinQueryRecordPre(encoder, oldcontrol, encoder.RTEncoderCtrl.ServerRecordOper, videoWin);
                        encoder.RTEncoderCtrl.ServerRecordOper.IsUserdBySendToTVWall = false;
                    }
                }

                // The source's current position is copied to whatever playback control this pane
                // holds when this line runs.
                if (_videoPlayCtrl != null)      //设置播放时间
                {
                    var playbackCtrl = (PlaybackControl)_videoPlayCtrl;
                    playbackCtrl.TimePlayCtrl.PlayTime = time;
                }
            }
        }

        private void OpenVideoWinQueryRecordPre(
            Entity encoder, PlaybackControl oldcontrol, ServerRecordOperator ServerRecordOper, VideoWin videoWin)
        {
            // Prefers the record whose begin time matches the source pane's record, so only that
            // record plays. With no match it falls back to playing through the operator passed in.
            // The search uses the encoder's own operator list, while the fallback uses the sender.
            var serverRecord = GetSRecordByTimeSpan(encoder.RTEncoderCtrl.ServerRecordOper.ObjectControlS, oldcontrol);
            if (serverRecord == null)
                OpenVideoWin(ServerRecordOper, videoWin.VideoWinUseType);
            else
                OpenVideoWin(serverRecord, videoWin.VideoWinUseType);
        }

        private ServerRecord GetSRecordByTimeSpan(ControlDataCollection ObjectControlS, PlaybackControl playbackControl)
        {
            // Returns the first record with an equal BeginDateTime. It returns null when the
            // source has no ServerRecord or nothing matches. Every item is cast to ServerRecord.
            ServerRecord serverRecord = null;

            if (playbackControl.ServerRecord != null)
            {
                foreach (var item in ObjectControlS)
                {
                    if (((ServerRecord)item).BeginDateTime == playbackControl.ServerRecord.BeginDateTime)
                    {
                        serverRecord = (ServerRecord)item;
                        break;
                    }
                }
            }

            return serverRecord;
        }

        public override void OpenVideoWin(object obj, VideoWinUseTypes useType)
        {
            // Whatever the pane shows is closed first, then the requested type is staged and
            // dispatched by mask.
            ExCloseCmd();

            _videoWinUseTypeTemp = useType;

            // Real time is tested first, so a value fitting both masks, such as 0, opens as real
            // time. A value fitting neither mask leaves the pane closed.
            if ((int)useType == (RealTimeUseTypesMask & (int)useType))
                OpenRealTime(obj);
            else if ((int)useType == (PlaybackUseTypesMask & (int)useType))
                OpenPlayback(obj);
        }

        public void OpenVideoWinLT(object obj)
        {
            // Switches the pane to the next loop-test entity; obj must be a non-null Entity.
            Entity entity = obj as Entity;
            //方案中的电视墙视频窗口轮询测试需执行ExClose
            //巡逻窗口中的电视墙视频窗口轮询测试不能执行ExClose
            if ((entity.ModuleUseType != "TVWallExplorerLP") && (entity.ModuleUseType != "GroupPlan"))
            {
                ExCloseCmd();
            }

            // These calls release only the counters of the current content. After ExCloseCmd has
            // reset the pane the play type is Empty and neither runs, so they act on the path that
            // skipped ExCloseCmd.
            if (_videoPlayType == VideoPlayTypes.RealTime)
                CloseRealTime();
            else if (_videoPlayType == VideoPlayTypes.Playback)
                ClosePlayback();

            // The entity's module picks the loop variant: GroupPlan gives GroupPlanLP,
            // TVWallFavorites gives LoopTestF, and anything else gives LoopTest.
            if(entity.ModuleUseType == "GroupPlan")
            {
                _videoWinUseTypeTemp = VideoWinUseTypes.GroupPlanLP;
            }else if(entity.ModuleUseType == "TVWallFavorites")
            {
                _videoWinUseTypeTemp = VideoWinUseTypes.LoopTestF;
            }else
                _videoWinUseTypeTemp = VideoWinUseTypes.LoopTest;

            OpenRealTime(obj);
        }

        public override void CloseVideoWin(object obj)
        {
            // Closes only when the current control reports that it is playing obj.
            if (_videoPlayCtrl != null && _videoPlayCtrl.TestOpen(obj))
                ExCloseCmd();
        }
        #endregion

        #region ExCloseCmd Close CloseFavEntity
        protected override void ExCloseCmd()
        {
            // Does nothing for a pane not in use. MultiDecord panes stop the screen, while Decoder
            // panes close their control and fully reset through CloseState. EmptyClose then
            // releases counters and UI state unless the use type is already Empty, and the control
            // field is cleared without notification.
            if (!IsUsed) 
                return;

            if (_videoScreenItem != null)
            {
                _videoScreenItem.StopPlay();
            }else if(_videoPlayCtrl != null)
                _videoPlayCtrl.Close();

            if(_tvWallScreenType == TVWallScreenTypes.Decoder)
            {
                _statusPrompt = null;
                CloseState();
            }

            EmptyClose();
            
            _videoPlayCtrl = null;

            CloseFavEntity();
        }

        private void CloseFavEntity()
        {
            // Favorites entities are recognised by "Fav" in their module type. This acts only if
            // _encoderTemp survived the reset steps in ExCloseCmd.
            if (_encoderTemp != null && _encoderTemp.ModuleUseType.Contains("Fav"))
            {
                CloseOnlyUI();
            }
        }

        public void CloseState()
        {
            // Full reset: it stops the control, releases counters and clears the UI fields, and
            // NotifyChange() then refreshes the remaining bindings.
            TestSetNormal();
            NotifyChange();
        }

        public override void CleanData()
        {
            base.CleanData();
        }
        #endregion
        
        #region OpenAudio  CloseAudio

        public override void OpenAudio()
        {
            // Each audio toggle writes IsSoundOpened only when the value differs. It does nothing
            // without a control or a volume control.
            if (_videoPlayCtrl != null && _videoPlayCtrl.VideoVolumeCtrl != null)
            {
                if (!_videoPlayCtrl.VideoVolumeCtrl.IsSoundOpened)
                    _videoPlayCtrl.VideoVolumeCtrl.IsSoundOpened = true;
            }
        }

        public override void CloseAudio()
        {
            if (_videoPlayCtrl != null && _videoPlayCtrl.VideoVolumeCtrl != null)
            {
                if (_videoPlayCtrl.VideoVolumeCtrl.IsSoundOpened)
                    _videoPlayCtrl.VideoVolumeCtrl.IsSoundOpened = false;
            }
        }

        #endregion

        #region InitGetScreenInfo GetTVWallEntitySet
        private void InitGetScreenInfo(ref VideoWinUseTypes useType, ref string usePrompt)
        {
            // Adopts a stream already running on the multi-decoder screen when this pane has no
            // encoder; the flag makes this a one-time step. For SYvision_Video streams the encoder
            // is looked up by channel name, and the flag stays false until the lookup succeeds, so
            // later prompt updates retry. Other stream types are marked done without adopting
            // anything, and a null ScreenInfo leaves the step for a retry.
            if (IsInitGetScreeninfo)
                return;

            if (_encoderTemp == null)
            {
                if (_videoScreenItem.ScreenInfo != null)
                {
                    StreamType stType = _videoScreenItem.ScreenInfo.StreamT;
                    if(stType == StreamType.SYvision_Video)
                        IsInitGetScreeninfo = GetTVWallEntitySet(_videoScreenItem.ScreenInfo.ChannelName, ref useType, ref usePrompt);
                    else
                        IsInitGetScreeninfo = true;
                }
            }
        }

        private bool GetTVWallEntitySet(string handle,ref VideoWinUseTypes useType,ref string usePrompt)
        {
            // Returns false and changes nothing when the TV-wall encoder tree is not loaded or has
            // no match. On a match the pane claims the encoder as RealTime, increments
            // RealTimeCount and stamps both the entity and the screen with its own prefix, so the
            // next SetMultiDecoderPrompt treats the screen as this pane's. The prompt is the error
            // message when ScreenInfo reports an error, otherwise the title.
            var split = GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
            Entity encoderTemp = null;
            if (split.TVWallExplorerOper.EncoderOper.IsLoad)
            {
                encoderTemp = (Entity)split.TVWallExplorerOper.EncoderOper.GetWithObjName(handle);
                if (encoderTemp != null)
                {
                    _encoderTemp = encoderTemp;
                    _encoderTemp.RealTimeCount += 1;
                    useType = VideoWinUseTypes.RealTime;
                    _videoPlayType = VideoPlayTypes.RealTime;
                    
                    string infoText = $"{_prefix}${useType.ToString()}${encoderTemp.EntityItem.Name}";
                    encoderTemp.EntityItem.Remark = infoText;
                    _videoScreenItem.Description = infoText;
                    
                    if (_videoScreenItem.ScreenInfo.IsError)
                    {
                        usePrompt = _videoScreenItem.ScreenInfo.ErrorMsg;
                    }
                    else
                    {
                        usePrompt = _videoScreenItem.ScreenInfo.Title;
                    }

                    return true;
                }
            }

            return false;
        }
        #endregion

        #region SetMultiDecoderPrompt EmptyClose ExtendUseClose
        private void SetMultiDecoderPrompt()
        {
            // Syncs this pane with the multi-decoder screen. A missing or closed screen resets the
            // pane to Empty. An open screen with a description takes its prompt from the third '$'
            // field, or from the error message. Its use type comes from the second field when the
            // first field equals this pane's prefix; any other prefix means another client uses
            // the screen, which gives ExtendUse. A screen without a description keeps what
            // InitGetScreenInfo produced.
            VideoWinUseTypes videoWinUseType = VideoWinUseTypes.Empty;
            string msgPrompt = string.Empty;

            InitGetScreenInfo(ref videoWinUseType, ref msgPrompt);

            if (_videoScreenItem == null || !_videoScreenItem.IsOpenWin)
            {
                msgPrompt = null;
                videoWinUseType = VideoWinUseTypes.Empty;
                // Runs before _videoWinUseType is overwritten below, so it releases the counters
                // of what the pane showed until now.
                EmptyClose();
            }
            else
            {
                if (_videoScreenItem.Description != null)
                {
                    // Expects at least three fields. With prefix P, "P$RealTime$Cam1" gives
                    // RealTime and prompt "Cam1", while "Q$RealTime$Cam1" gives ExtendUse.
                    // Enum.Parse throws when the second field names no VideoWinUseTypes member.
                    string[] infoxx = _videoScreenItem.Description.Split('$');
                    msgPrompt = _videoScreenItem.ScreenInfo.IsError
                        ? _videoScreenItem.ScreenInfo.ErrorMsg : infoxx[2];
                    if (infoxx[0] == _prefix)
                        videoWinUseType = (VideoWinUseTypes)Enum.Parse(typeof(VideoWinUseTypes), infoxx[1]);
                    else
                    {
                        videoWinUseType = VideoWinUseTypes.ExtendUse;
                        ExtendUseClose();
                    }
                }
            }
            
            _statusPrompt = msgPrompt;
            _videoWinUseType = videoWinUseType;

            NotifyChange();
        }

        private void SetMultiDecoderPrompt(MIVideoScreen screen)
        {
            // The screen object is swapped only when its description changed; otherwise the
            // current one is kept.
            if (screen.Description != _videoScreenItem.Description)
            {
                _videoScreenItem = screen;
            }
            SetMultiDecoderPrompt();
        }

        private void EmptyClose()
        {
            // Skipped when the use type is already Empty, so counters are not released twice.
            if (_videoWinUseType == VideoWinUseTypes.Empty)
                return;

            CloseOnlyUI();
        }

        private void ExtendUseClose()
        {
            // Skipped when the use type is already ExtendUse. A screen taken by another client
            // therefore clears this pane's content once, not on every prompt refresh.
            if (_videoWinUseType == VideoWinUseTypes.ExtendUse)
                return;

            CloseOnlyUI();
        }
        #endregion

        #region TestSetNormal  CloseOnlyUI ClosePlay CloseUIData
        private bool TestSetNormal()
        {
            // Always returns true.
            ClosePlay();
            CloseUIData();
            return true;
        }

        private void CloseOnlyUI()
        {
            // Releases counters and resets the UI fields without stopping the control; ClosePlay
            // is the variant that also stops it.
            if (_videoPlayType == VideoPlayTypes.RealTime)
                CloseRealTime();
            else if (_videoPlayType == VideoPlayTypes.Playback)
                ClosePlayback();

            CloseUIData();
        }

        private void ClosePlay()
        {
            // Stops the control, releases the matching counters and drops the reference. Nothing
            // happens when no control is set.
            if (_videoPlayCtrl != null)
            {
                _videoPlayCtrl.Close();
                
                if (_videoPlayType == VideoPlayTypes.RealTime)
                    CloseRealTime();
                else if (_videoPlayType == VideoPlayTypes.Playback)
                    ClosePlayback();

                _videoPlayCtrl = null;
            }
        }

        private void CloseUIData()
        {
            // Resets every type field to Empty and forgets the encoder. The previous encoder is
            // told its state changed so that views bound to its counters refresh. Selection is
            // reset to true through the field, and only WinVis, VideoPlayType and HasError are
            // notified.
            _videoWinUseType = VideoWinUseTypes.Empty;
            _videoPlayType = VideoPlayTypes.Empty;
            _videoWinUseTypeTemp = VideoWinUseTypes.Empty;
            _videoPlayErrorType = VideoPlayErrorTypes.Empty;
            _name = "";
            _isSelected = true;

            if (_encoderTemp != null)
            {
                Entity encoderTemp = _encoderTemp;
                encoderTemp.OnEntityStateChanged();
            }
            _encoderTemp = null;              
            
            _isLock = false;

            NotifyChange("WinVis");
            NotifyChange("VideoPlayType");
            NotifyChange("HasError");
        }
        #endregion

        #region RealTimePlay  PlayBackPlay SetPrompt
        /// <summary>
        /// RealTimePlay
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="lastObjName"></param>
        /// <param name="open"></param>
        /// <param name="currentType">主要是用于退出播放后窗口使用类型为Empty的情况</param>
        private void RealTimePlay(string objName, string lastObjName,bool open,VideoWinUseTypes currentType = VideoWinUseTypes.Empty)
        {
            // Counts the pane on the encoder in response to open and close signals naming objName;
            // the favorites variants are ignored.
            if (_videoWinUseTypeTemp == VideoWinUseTypes.RealTimeF
                || _videoWinUseTypeTemp == VideoWinUseTypes.ServerRecordF
                || _videoWinUseTypeTemp == VideoWinUseTypes.LoopTestF)
                return;

            // The entity is resolved from the tree matching the staged use type. Loop tests use
            // the loop-test tree, RealTime uses the encoder tree, and GroupPlanLP uses the
            // selected entities of the current group in the current plan, matched by handle
            // string. Other types leave it null.
            var split = GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
            Entity encoderTemp = null;
            if (_videoWinUseTypeTemp == VideoWinUseTypes.LoopTest
                || _videoWinUseTypeTemp == VideoWinUseTypes.SimpleLP)
            {
                encoderTemp = (Entity)split.TVWallExplorerOper.LPEncoderOper.GetWithObjName(objName);
            }
            else if (_videoWinUseTypeTemp == VideoWinUseTypes.RealTime)
            {
                encoderTemp = (Entity)split.TVWallExplorerOper.EncoderOper.GetWithObjName(objName);
            }
            else if (_videoWinUseTypeTemp == VideoWinUseTypes.GroupPlanLP) {
                var split1 = GlobalBinding.Instance.MainMenuOper[ModuleTypes.GroupPlanManage] as GroupPlanManageContent;
                string handleString = GlobalSDKData.EntityA.GetHandleString(objName, null);
                var vmMembers = ((VMGroup)((VMPlan)split1.GroupPlanExplorerOper.PlanOper.CurrentObject).GroupOper.CurrentObject).SelectedEntitys;
                if (vmMembers.Count(x => ((Entity)x).HandleString == handleString) > 0)
                    encoderTemp = (Entity)vmMembers.First(x => ((Entity)x).HandleString == handleString);
            }

            // A different object name or module type means the pane moved on. The previous
            // entity's claim for the staged type is released, _openCount is cleared and the new
            // entity is adopted.
            if (_encoderTemp != null && encoderTemp != null && (lastObjName != objName
                || _encoderTemp.ModuleUseType != encoderTemp.ModuleUseType))
            {
                //LoopTestCount默认状态为关闭
                //将上一个对象的LoopTestCount置为关闭
                if (_videoWinUseTypeTemp == VideoWinUseTypes.LoopTest
                    || _videoWinUseTypeTemp == VideoWinUseTypes.GroupPlanLP)
                {
                    _encoderTemp.LoopTestCount = false;
                }
                else if (_videoWinUseTypeTemp == VideoWinUseTypes.RealTime)
                {
                    _encoderTemp.RealTimeCount -= 1;
                }
                else if (_videoWinUseTypeTemp == VideoWinUseTypes.ServerRecord)
                {
                    _encoderTemp.PlaybackCount -= 1;
                }
                _openCount = false;
                _encoderTemp = encoderTemp;
            }

            if (_encoderTemp == null)
            {
                _encoderTemp = encoderTemp;
            }
            else
            {
                // Counts once per open and uncounts once per close using _openCount, and a close
                // also resets the UI. For a RealTime pane, open=true twice raises RealTimeCount by
                // 1, then open=false lowers it by 1 and empties the pane. When _encoderTemp was
                // null, the entity is only adopted, not counted.
                if (!_openCount && open)
                {
                    if (_videoWinUseTypeTemp == VideoWinUseTypes.LoopTest  
                        || _videoWinUseTypeTemp == VideoWinUseTypes.SimpleLP
                        || _videoWinUseTypeTemp == VideoWinUseTypes.GroupPlanLP)
                    {
                        _encoderTemp.LoopTestCount = true;
                    }
                    else if (_videoWinUseType == VideoWinUseTypes.RealTime || currentType == VideoWinUseTypes.RealTime)
                    {
                        _encoderTemp.RealTimeCount += 1;
                    }
                    _openCount = true;
                }
                else if (_openCount && !open)
                {
                    if (_videoWinUseTypeTemp == VideoWinUseTypes.LoopTest
                        || _videoWinUseTypeTemp == VideoWinUseTypes.SimpleLP
                        || _videoWinUseTypeTemp == VideoWinUseTypes.GroupPlanLP)
                    {
                        _encoderTemp.LoopTestCount = false;
                    }
                    else if (_videoWinUseType == VideoWinUseTypes.RealTime)
                    {
                        _encoderTemp.RealTimeCount -= 1;
                    }
                    _openCount = false;
                    CloseUIData();
                }
            }
        }

        public void PlayBackPlay(string objName, bool open)
        {
            // Uses the same open/close counting for PlaybackCount. _encoderTemp is replaced by the
            // lookup result, so an unknown name leaves it null and changes nothing else.
            var split = GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
            _encoderTemp = (Entity)split.TVWallExplorerOper.EncoderOper.GetWithObjName(objName);
            if (_encoderTemp != null)
            {
                if (!_openCount && open)
                {
                    _encoderTemp.PlaybackCount += 1;
                    _openCount = true;
                }
                else if (_openCount && !open)
                {
                    _encoderTemp.PlaybackCount -= 1;
                    _openCount = false;
                    CloseUIData();
                }
            }
        }

        public void SetPrompt()
        {
            // Only MultiDecord panes have a screen description to read, so Decoder panes ignore
            // prompt updates.
            if (_tvWallScreenType == TVWallScreenTypes.MultiDecord) 
                SetMultiDecoderPrompt();
        }

        public void SetPrompt(MIVideoScreen screen)
        {
            if(_tvWallScreenType == TVWallScreenTypes.MultiDecord)
                SetMultiDecoderPrompt(screen);
        }

        public void SetMDPrompt()
        {
            // A pane that is already Empty cannot still be counted, so a stale _openCount is
            // cleared first. Loop types then set LoopTestCount and mark the pane counted, which
            // needs a non-null _encoderTemp. A RealTime pane is only marked counted, without
            // changing RealTimeCount.
            if (_videoWinUseType == VideoWinUseTypes.Empty && _openCount)
            {
                _openCount = false;
            }

            if (!_openCount)
            {
                if (_videoWinUseTypeTemp == VideoWinUseTypes.LoopTest
                    || _videoWinUseTypeTemp == VideoWinUseTypes.SimpleLP
                    || _videoWinUseTypeTemp == VideoWinUseTypes.GroupPlanLP)
                {
                    _encoderTemp.LoopTestCount = true;
                    _openCount = true;
                }
                else if (_videoWinUseType == VideoWinUseTypes.RealTime)
                {
                    _openCount = true;
                }
            }
        }

        /// <summary>
        /// SetRelationSelected 来源VideoWin，设置视频窗口与项目窗口同步
        /// </summary>
        public void SetRelationSelected()
        {
            // Forwards selection to the related tree item only while this pane is selected and
            // playing.
            if (_isSelected && (_videoPlayCtrl != null))
            {
                _videoPlayCtrl.SetRelationSelected();
            }
        }

        /// <summary>
        /// SetVideoWinSelect 
        /// 如果当前视频窗口正在播放该对象则选中并返回True,否则返回False.
        /// </summary>
        /// <param name="relationObj"></param>
        /// <returns></returns>
        public bool SetVideoWinSelect(object relationObj)
        {
            // Selects the pane when its control plays relationObj; the property setter runs only
            // on a change.
            if (_videoPlayCtrl != null && _videoPlayCtrl.TestOpen(relationObj))
            {
                if (!_isSelected)
                    IsSelected = true;
                return true;
            }
            return false;
        }

        public void SetPVGChannelOccupy()
        {
            // Marks the pane as used elsewhere. Only Decoder panes have a decoder name for the
            // prompt, so MultiDecord panes keep their previous prompt.
            if(_decoderScreenItem != null && _decoderScreenItem.Decoder != null)
            {
                _statusPrompt = _decoderScreenItem.Decoder.Name;
            }
            _videoWinUseType = VideoWinUseTypes.ExtendUse;
            NotifyChange("VideoWinUseType");
            NotifyChange("StatusPrompt");
        }
        #endregion

        #endregion

        //回放与回放流相关操作。
        #region Playback Code

        #region PlaybackParams  OpenPlayback  ClosePlayback
        private ServerRecordOperator _serverRecordOperTemp = null;
        private ServerRecord _serverRecordTemp = null;
        /// <summary>
        /// The record that ClosePlayback decrements for LocalRecord panes.
        /// </summary>
        private LocalRecord _localRecordTemp = null;
        /// <summary>
        /// Null when the current control is a real-time one.
        /// </summary>
        private PlaybackControl PlaybackCtl => _videoPlayCtrl as PlaybackControl;

        private void OpenPlayback(object record)
        {
            // The play type is set before any open, so the close paths see Playback even when the
            // open fails. Counters are keyed on the committed use type, so they stay untouched in
            // that case. The LocalRecord branch casts directly and requires a LocalRecord.
            _videoPlayType = VideoPlayTypes.Playback;

            if (_videoWinUseTypeTemp == VideoWinUseTypes.ServerRecord)
            {
                //两种回放计划广播、直接服务器录像回放
                if (record is ServerRecordOperator)
                {
                    _serverRecordOperTemp = (ServerRecordOperator)record;
                    _encoderTemp = _serverRecordOperTemp.RelationEncoder;
                    PlayServerRecord(_serverRecordOperTemp);
                }
                else if (record is ServerRecord)
                {
                    _serverRecordTemp = (ServerRecord)record;
                    _encoderTemp = _serverRecordTemp.RelationEncoder;
                    PlayServerRecord(_serverRecordTemp);
                }
            }
            else if (_videoWinUseTypeTemp == VideoWinUseTypes.LocalRecord)
            {
                LocalRecord localRecord = (LocalRecord)record;
                _localRecordTemp = localRecord;
                PlayLocalRecord(localRecord);
            }

            NotifyChange();
        }

        /// <summary>
        /// ClosePlayback
        /// </summary>
        protected void ClosePlayback()
        {
            // Decrements the claim for the committed use type and resets the state to Normal when
            // the count reaches zero: 2 → 1 keeps the playback state, 1 → 0 sets Normal. Needs
            // _encoderTemp or _localRecordTemp to be non-null for the matching type.
            if (_videoWinUseType == VideoWinUseTypes.ServerRecord)
            {
                _encoderTemp.PlaybackCount -= 1;
                if (_encoderTemp.PlaybackCount == 0)
                    _encoderTemp.PlaybackState = EntityStates.Normal;
            }
            else if (_videoWinUseType == VideoWinUseTypes.LocalRecord)
            {
                _localRecordTemp.PlaybackCount--;
                if (_localRecordTemp.PlaybackCount == 0)
                    _localRecordTemp.EntityState = EntityStates.Normal;
            }
        }
        #endregion

        #region PlayServerRecord  PlayLocalRecord
        /// <summary>
        /// PlayServerRecord 回放备注：基于两种方式，一种是从设备树中回放，类型是ServerRecord;第二种是计划回放，类型是ServerRecordOperator
        /// </summary>
        /// <param name="serverRecordOper"></param>
        private void PlayServerRecord(ServerRecordOperator serverRecordOper)
        {
            // Stamps the entity's description first. Decoder panes have no video screen item, so
            // server playback there marks the encoder Error and stops. A null control also marks
            // Error and shows the text from ErrorMsgCom in a message box. Only a successful open
            // commits the use type, picks DVR for front devices and PVG otherwise, and increments
            // PlaybackCount.
            _encoderTemp = serverRecordOper.RelationEncoder;

            string infoText = $"{_prefix}${_videoWinUseTypeTemp.ToString()}${_encoderTemp.EntityItem.Name}";
            _encoderTemp.EntityItem.Remark = infoText;
            if (_videoScreenItem == null)
            {
                serverRecordOper.RelationEncoder.PlaybackState = EntityStates.Error;
                return;
            }

            MIPlaybackControl playbackCtrl = _videoScreenItem.OpenServerRecord(serverRecordOper.CreateManageInfo());

            if (playbackCtrl == null)
            {
                serverRecordOper.RelationEncoder.PlaybackState = EntityStates.Error;
                Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
                return;
            }

            _videoWinUseType = _videoWinUseTypeTemp;

            VideoPlayCtrl = new PlaybackControl(playbackCtrl, serverRecordOper);
            PlaybackCtl.RecordPlayType = serverRecordOper.IsFrontDevice ? RecordPlayTypes.DVR : RecordPlayTypes.PVG;
            IsSelected = true;

            Name = serverRecordOper.RelationEncoder.ControlName;

            serverRecordOper.RelationEncoder.PlaybackCount += 1;
            OnUsedEvent();
        }

        private void PlayServerRecord(ServerRecord serverRecord)
        {
            _encoderTemp = serverRecord.RelationEncoder;

            string infoText = $"{_prefix}${_videoWinUseTypeTemp.ToString()}${_encoderTemp.EntityItem.Name}";
            _encoderTemp.EntityItem.Remark = infoText;
            // The manage info plays the record's full span: the play begin and end times equal the
            // record's begin and end times.
            MManageServerRecordInfo info = new MManageServerRecordInfo
            {
                RelationEncoder = _encoderTemp.EntityItem,
                BeginDateTime = serverRecord.BeginDateTime,
                EndDateTime = serverRecord.EndDateTime,
                BeginPlayTime = serverRecord.BeginDateTime,
                EndPlayTime = serverRecord.EndDateTime,
                LevelID = serverRecord.RecordItem.LevelID
            };

            if (_videoScreenItem == null)
            {
                serverRecord.RelationEncoder.PlaybackState = EntityStates.Error;
                return;
            }

            MIPlaybackControl playbackCtrl = _videoScreenItem.OpenServerRecord(info);

            if (playbackCtrl == null)
            {
                serverRecord.RelationEncoder.PlaybackState = EntityStates.Error;
                Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
                return;
            }

            VideoPlayCtrl = new PlaybackControl(playbackCtrl, serverRecord);
            PlaybackCtl.RecordPlayType = serverRecord.IsFrontDevice ? RecordPlayTypes.DVR : RecordPlayTypes.PVG;

            _videoWinUseType = _videoWinUseTypeTemp;

            IsSelected = true;
            Name = serverRecord.RelationEncoder.ControlName;

            // PlaybackCount rises only after the open succeeded, matching the decrement in
            // ClosePlayback.
            serverRecord.RelationEncoder.PlaybackCount += 1;

            OnUsedEvent();
        }

        private void PlayLocalRecord(LocalRecord localRecord)
        {
            // Requires a MultiDecord pane, because _videoScreenItem is dereferenced here directly.
            MIPlaybackControl playbackCtrl =
                _videoScreenItem.OpenLocalRecord(localRecord.RecordItem);

            if (playbackCtrl == null)
            {
                localRecord.EntityState = EntityStates.Error;
                Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
                return;
            }

            _videoWinUseType = _videoWinUseTypeTemp;
            VideoPlayCtrl = new PlaybackControl(playbackCtrl, localRecord);

            // Besides the count, the record's state is set to Playback; ClosePlayback returns it
            // to Normal when the count drops to zero.
            localRecord.PlaybackCount++;
            localRecord.EntityState = EntityStates.Playback;
            PlaybackCtl.RecordPlayType = RecordPlayTypes.Local;

            IsSelected = true;
            Name = localRecord.Name;

            OnUsedEvent();
        }
        #endregion

        #endregion
    }
}
