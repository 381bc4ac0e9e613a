/*
 * Drives one video window that shows either live encoder video or a recorded clip (server or
 * local) on a native window handle. OpenVideoWin closes whatever the window showed before, applies
 * the global play-count limit, stores the requested use type and sends the request to OpenRealTime
 * or OpenPlayback. Those only start playing once Hwnd holds a usable handle; otherwise the encoder
 * or record is cached and replayed by HwndChanged when the handle arrives. A successful open
 * builds a VideoPlayControl wrapper, OSD and zoom objects and a toolbar, and bumps counters on the
 * encoder or record. Closing runs CloseObject, ClosePlay and CloseUIData in that order, and a
 * one-second timer closes the window ten ticks after a stream stop or robbed event.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Timers;



using ValroRio.Log;
using ValroRio.Event;
using BELLETO.Model.Data;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Main.VoiceIntercom;
using BELLETO.ViewModel.Base;
using BELLETO.Model.ISDK;


using Xceed.Wpf.Toolkit;
using ExtendCtl.ArcGIS;
using WPFCtl.Complex;



namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 视频播放窗口
    /// </summary>
    public class VideoWin : AVideoWin
    {
        #region 继承字段

        #region 对象字段

        /// <summary>
        /// 视频播放接口控制
        /// </summary>
        private MIVideoWin _videoWinItem;

        #endregion

        #region 音频控制

        /// <summary>
        /// 是否使用音频资源
        /// </summary>
        private bool _isAudioInUse = false;

        /// <summary>
        /// 当前按钮状态
        /// </summary>
        private bool _muteButtonStatus;

        /// <summary>
        /// 语音对讲控制
        /// </summary>
        private VoiceIntercomOperator _voiceintercom;

        #endregion

        #region 容器属性

        /// <summary>
        /// 放大管理控件
        /// </summary>
        private DGZoom _dgZoom;

        /// <summary>
        /// OSD控件
        /// </summary>
        private OSD _osd;

        /// <summary>
        /// 关联放大控件
        /// </summary>
        private DGZoomControl _relatedDGZoomCtrl;

        #endregion

        #region 窗口属性

        /// <summary>
        /// 窗口句柄
        /// </summary>
        private IntPtr _hwnd;

        /// <summary>
        /// 放大窗口句柄
        /// </summary>
        private IntPtr _dgZoomHwnd;

        /// <summary>
        /// 窗口的模式
        /// </summary>
        protected Win32ControlModes _winMode;

        /// <summary>
        /// 放大窗口的模式
        /// </summary>
        protected Win32ControlModes _dgWinMode;

        /// <summary>
        /// 是否处于高亮状态
        /// </summary>
        private bool _isHighlight;

        #endregion

        #region 视频图表相关

        /// <summary>
        /// 视频图标数据
        /// </summary>
        private ControlDataCollection _toolBarCol = new ControlDataCollection();

        /// <summary>
        /// 菜单管理
        /// </summary>
        private VideoWinMenuControl _menuDataManage;

        /// <summary>
        /// 视频播放控制
        /// </summary>
        private VideoPlayControl _videoPlayCtrl;

        /// <summary>
        /// 视频抓拍
        /// </summary>
        private ICommand _captureCmd;

        /// <summary>
        /// 添加帧标
        /// </summary>
        private ICommand _addFrameTagCmd;

        /// <summary>
        /// 窗口大小改变事件命令
        /// </summary>
        private ICommand _winSizeChangedCmd;

        #endregion

        /// <summary>
        /// 自动关闭窗口计时器
        /// </summary>
        private System.Timers.Timer _autoCloseWinTimer;

        /// <summary>
        /// 突出显示菜单
        /// </summary>
        private NormalMenuItemControlData _shineMenuItem;

        /// <summary>
        /// 播放和暂停按钮
        /// </summary>
        private CheckBoxControlData _playAndPauseButton;

        /// <summary>
        /// Server record operator cached by OpenPlayback so HwndChangedPB can reopen the same
        /// playback on a new handle; CloseUIData clears it.
        /// </summary>
        private ServerRecordOperator _serverRecordOperTemp;

        /// <summary>
        /// Plain server record cached for the same replay on handle change; it is checked after
        /// _serverRecordOperTemp in HwndChangedPB.
        /// </summary>
        private ServerRecord _serverRecordTemp;

        /// <summary>
        /// Local record cached for handle-change replay; ClosePlayback also uses it to lower its
        /// PlaybackCount and remove its file path from the play list.
        /// </summary>
        private LocalRecord _localRecordTemp;

        /// <summary>
        /// 服务器OSD设置
        /// </summary>
        private ServerOSDControl _sOSDControl;

        /// <summary>
        /// 声音开启默认按钮
        /// </summary>
        private CheckBoxControlData _soundTagButton;

        /// <summary>
        /// 麦克风开启默认按钮
        /// </summary>
        private CheckBoxControlData _micTagButton;

        /// <summary>
        /// 自动关闭倒计时
        /// </summary>
        private int _robbedCloseCount = -1;

        #endregion

        #region 属性

        /// <summary>
        /// 视频对讲对象
        /// </summary>
        public VoiceIntercomOperator VoiceIntercom
        {
            // Null until ExMicrophoneCmd or IsAudioSupport first creates the operator;
            // CloseVideoWinWithObj drops it again when intercom audio was open.
            get
            {
                return _voiceintercom;
            }
        }

        /// <summary>
        /// 放大管理
        /// </summary>
        public DGZoom DGZoom
        {
            get
            {
                return _dgZoom;
            }
            set
            {
                // Replaced by each successful open and set to null by CloseObject after the old
                // zoom window is closed.
                _dgZoom = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// OSD控件
        /// </summary>
        public OSD OSD
        {
            get
            {
                return _osd;
            }
            set
            {
                // Unlike DGZoom, assigning OSD raises no change notification.
                _osd = value;
            }
        }

        /// <summary>
        /// 与其有关系的放大窗口
        /// </summary>
        public DGZoomControl RelatedDGZoomCtrl
        {
            get
            {
                return _relatedDGZoomCtrl;
            }
            set
            {
                // Used by CloseObject, which closes this control's OSD when the window itself is
                // in DGZoom use.
                _relatedDGZoomCtrl = value;
            }
        }

        /// <summary>
        /// 窗口宽度
        /// </summary>
        public double WinWidth { get; set; }

        /// <summary>
        /// 窗口高度
        /// </summary>
        public double WinHeight { get; set; }

        /// <summary>
        /// 关闭前的锁定状态
        /// </summary>
        public bool IsLockTemp { get; private set; }

        /// <summary>
        /// 播放窗口的句柄
        /// </summary>
        public IntPtr Hwnd
        {
            get
            {
                return _hwnd;
            }
            set
            {
                _hwnd = value;
                // Zero and -1 are treated as no usable handle; any other value makes HwndChanged
                // stop the current stream and reopen it on the new handle, while NotifyChange is
                // raised in every case.
                if (_hwnd != IntPtr.Zero && _hwnd != (IntPtr)(-1))
                    HwndChanged();
                NotifyChange();
            }
        }

        /// <summary>
        /// 放大窗口的句柄
        /// </summary>
        public IntPtr DGZoomHwnd
        {
            get
            {
                return _dgZoomHwnd;
            }
            set
            {
                _dgZoomHwnd = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 窗口的模式
        /// </summary>
        public Win32ControlModes WinMode
        {
            get
            {
                return _winMode;
            }
            set
            {
                _winMode = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 放大窗口的模式
        /// </summary>
        public Win32ControlModes DGWinMode
        {
            get
            {
                return _dgWinMode;
            }
            set
            {
                // StreamChange switches this between Normal and DGSelf as the stream's zero state
                // changes.
                _dgWinMode = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 是否处于高亮状态
        /// </summary>
        public bool IsHighlight
        {
            get
            {
                return _isHighlight;
            }
            set
            {
                _isHighlight = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 窗口音频是否在使用
        /// </summary>
        public bool IsAudioOpen
        {
            get
            {
                return _isAudioInUse;
            }
            set
            {
                // IsAudioOpen and _isAudioInUse are one flag: this setter writes the backing field
                // and adds a change notification.
                _isAudioInUse = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 视频图表数据
        /// </summary>
        public ControlDataCollection ToolBarCol
        {
            get
            {
                return _toolBarCol;
            }
            set
            {
                _toolBarCol = value;
            }
        }

        /// <summary>
        /// 菜单管理
        /// </summary>
        public VideoWinMenuControl MenuDatasManage
        {
            get
            {
                return _menuDataManage;
            }
            set
            {
                _menuDataManage = value;
            }
        }

        /// <summary>
        /// 视频控制块
        /// </summary>
        public VideoPlayControl VideoPlayCtrl
        {
            get
            {
                return _videoPlayCtrl;
            }
            set
            {
                // Each new control that has a stream info part gets StreamChange hooked to its
                // StreamZeroChanged event, so window modes follow the stream; ClosePlay sets the
                // field directly to null and does not pass through here.
                _videoPlayCtrl = value;
                if (_videoPlayCtrl.StreamInfoCtrl != null)
                    _videoPlayCtrl.StreamInfoCtrl.StreamZeroChanged += StreamChange;
                NotifyChange();
            }
        }

        /// <summary>
        /// 抓拍命令
        /// </summary>
        public ICommand CaptureCmd
        {
            get
            {
                // The command is created on first read and then reused; its action ignores the
                // parameter and does nothing while no stream is open.
                return _captureCmd ?? (_captureCmd = new DelegateCommand(param => ExCaptureCmd()));
            }
        }

        /// <summary>
        /// 原来抓拍按钮的抓拍执行方法
        /// </summary>
        private void ExCaptureCmd()
        {
            if (_videoPlayCtrl == null)
                return;
            _videoPlayCtrl.Capture();
        }

        /// <summary>
        /// 添加帧标命令
        /// </summary>
        public ICommand AddFrameTagCmd
        {
            get
            {
                // Lazily created like CaptureCmd; frame tags are only added while a play control
                // exists.
                return _addFrameTagCmd ?? (_addFrameTagCmd = new DelegateCommand(param => ExAddFrameTagCmd()));
            }
        }

        /// <summary>
        /// 添加帧标执行方法
        /// </summary>
        private void ExAddFrameTagCmd()
        {
            if (_videoPlayCtrl == null)
                return;
            _videoPlayCtrl.AddFrameTag();
        }

        /// <summary>
        /// 窗口大小改变事件命令
        /// </summary>
        public ICommand WinSizeChangedCmd
        {
            get
            {
                // The command parameter is handed to ExWinSizeChangedCmd as the sender, so the
                // view is expected to pass the resized element itself.
                return _winSizeChangedCmd ?? (_winSizeChangedCmd = new DelegateCommand(ExWinSizeChangedCmd));
            }
        }

        /// <summary>
        /// 窗口大小改变的命令执行
        /// </summary>
        /// <param name="sender"></param>
        private void ExWinSizeChangedCmd(object sender)
        {
            // Parameters that are not a FrameworkElement are ignored; otherwise the rendered size
            // is stored first so OSD.ResetWinSize works with the new width and height.
            FrameworkElement winCtrl = sender as FrameworkElement;
            if (winCtrl != null)
            {
                var renderSize = winCtrl.RenderSize;
                WinWidth = renderSize.Width;
                WinHeight = renderSize.Height;
                if (OSD != null)
                    OSD.ResetWinSize();
            }
        }

        /// <summary>
        /// 打开语音对讲功能
        /// </summary>
        private void ExMicrophoneCmd()
        {
            // Acts as a toggle: when intercom audio is not in use it tries to open it, and when it
            // is in use the nonzero code passed to ModifyButtonStatus takes the close path.
            try
            {
                //为语音对讲做初始化
                if (_voiceintercom == null)
                    _voiceintercom = new VoiceIntercomOperator(RelationEncoder, GlobalBinding.Instance.LoginInfo.LoginHandle);
                if (!_isAudioInUse)
                {
                    // Entity is re-pointed at the current RelationEncoder before every open, so a
                    // reused operator talks to the encoder now shown.
                    _voiceintercom.Entity = RelationEncoder;
                    // OpenAudio returns 0 on success; any other value is handled by
                    // ModifyButtonStatus as a failure and closes the audio again.
                    int ret = _voiceintercom.OpenAudio();
                    ModifyButtonStatus(ret);
                }
                else
                {
                    ModifyButtonStatus(1);
                }
            }
            catch (Exception ex)
            {
                // An exception while opening or closing is handled like a failed open, so flags
                // and buttons end in the closed state, and the reason is logged.
                ModifyButtonStatus(1);
                GlobalManager.DebugLogM.AddLog(LogTypes.View, LogLevels.Error, DateTime.Now,
                   string.Format("Open or Close Audio Device Exception occurrence! Reason is :{0}", ex.Message));
            }
        }

        /// <summary>
        /// Scans the toolbar for the check box whose ControlName equals the one InitRealTimeToolBar
        /// gives the intercom button; returns null when the toolbar has none, as for playback or
        /// devices without intercom support.
        /// </summary>
        private object FindAudioButton()
        {
            foreach (ControlData t in _toolBarCol)
            {
                var button = t as CheckBoxControlData;
                if (button != null && button.ControlName == "语音对讲")
                {
                    return button;
                }
            }
            return null;
        }

        /// <summary>
        /// 修改按钮的状态
        /// </summary>
        /// <param name="ret">状态</param>
        private void ModifyButtonStatus(int ret)
        {
            // Checked on the sound button means window sound off, because ExSoundOpen sets
            // IsSoundOpened to the inverse of IsChecked. On success the current state is saved and
            // the button is forced to checked, muting the window while intercom runs.
            if (ret == 0)
            {
                _muteButtonStatus = SoundTagButton.IsChecked;
                SyncMuteButtonStatus(true);
                _isAudioInUse = true;
                IsAudioOpen = true;
            }
            else
            {
                // On failure or close the saved state is restored: if sound was on before intercom
                // started, _muteButtonStatus is false and SyncMuteButtonStatus unchecks the
                // button, turning sound back on.
                _isAudioInUse = false;
                IsAudioOpen = false;
                SyncMuteButtonStatus(_muteButtonStatus);
                _voiceintercom.CloseAudio(true);
                // The intercom button is unchecked here so the toolbar shows it off after a failed
                // open, an exception or a close.
                var ctrlData = FindAudioButton() as CheckBoxControlData;
                if (null != ctrlData)
                    ctrlData.IsChecked = false;
            }
        }

        /// <summary>
        /// 同步语音对讲和是否静音按键状态
        /// </summary>
        /// <param name="checkStatus">按键状态</param>
        private void SyncMuteButtonStatus(bool checkStatus)
        {
            // Both branches end with IsChecked equal to checkStatus; the command is then executed
            // so ExSoundOpen applies that state to the volume control.
            SoundTagButton.IsChecked = SoundTagButton.IsChecked == checkStatus ?SoundTagButton.IsChecked : checkStatus;
            SoundTagButton.ControlCommand.Execute(null);
        }

        /// <summary>
        /// 执行声音开关命令
        /// </summary>
        private void ExSoundOpen()
        {
            // Sound is switched only when a stream is open and this window is the parent
            // VideoWinOperator's current object; other windows leave their volume alone.
            if (_videoPlayCtrl != null)
            {
                //视频窗口管理类
                VideoWinOperator videoWinO = ParentObject as VideoWinOperator;
                if (videoWinO.CurrentObject == this)
                {
                    _videoPlayCtrl.VideoVolumeCtrl.IsSoundOpened = !SoundTagButton.IsChecked;
                }
            }
        }

        /// <summary>
        /// 云台控制是否可见
        /// </summary>
        public Visibility PTZVis
        {
            get
            {
                // Visible for RealTime, SimpleRT and RealTimeF, and for LoopTest and LoopTestF
                // only while the window is locked; every playback and other type collapses the PTZ
                // control.
                return _videoWinUseType == VideoWinUseTypes.RealTime || _videoWinUseType == VideoWinUseTypes.SimpleRT
                       || _videoWinUseType == VideoWinUseTypes.RealTimeF
                       || ((_videoWinUseType == VideoWinUseTypes.LoopTest || _videoWinUseType == VideoWinUseTypes.LoopTestF) && IsLock)
                           ? Visibility.Visible
                           : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 服务器OSD设置
        /// </summary>
        public ServerOSDControl SOSDControl
        {
            get
            {
                return _sOSDControl;
            }
            set
            {
                _sOSDControl = value;
            }
        }

        /// <summary>
        /// 声音开关按钮
        /// </summary>
        public CheckBoxControlData SoundTagButton
        {
            get
            {
                return _soundTagButton;
            }
        }

        /// <summary>
        /// 麦克风按钮
        /// </summary>
        public CheckBoxControlData MicTagButton
        {
            get
            {
                return _micTagButton;
            }
        }

        #endregion

        #region 构造函数

        public VideoWin()
        {
            // The image key is set before InitData so it is in place before the SDK object and
            // menu manager are built.
            _controlImageKey = "RealTimeVideoIcoSource";
            InitData();
        }

        #endregion

        #region 继承函数

        protected sealed override void InitData()
        {
            // The SDK video window is created by name from the assembly named in GlobalVMData and
            // cast to MIVideoWin; every open, handle change and playback call goes through this
            // object.
            _videoWinItem = (MIVideoWin)CreatorCom.CreateObject(GlobalVMData.PVGSDKAssemblyName, "MVideoWin");
            _menuDataManage = new VideoWinMenuControl(this);
            // Every window subscribes to the shared highlight event, so each one checks each
            // highlight request against its own encoder in IsHightDispatch.
            GlobalManager.EventAggreator.GetEvent<EAWinHighlightEvent>().Subscribe(IsHightEvent);
        }

        /// <summary>
        /// 打开一个视频窗口
        /// </summary>
        /// <param name="obj">关联的对象</param>
        /// <param name="useType">打开窗口的使用类型</param>
        public override void OpenVideoWin(object obj, VideoWinUseTypes useType)
        {
            // The previous content is closed first, which also gives back its slot in the play
            // count when its use type was counted.
            CloseVideoWinWithObj();
            switch (useType)
            {
                // Only these six use types count toward GlobalManager.CurrentVideoPlayCount;
                // loop-test and local record windows are never limited.
                case VideoWinUseTypes.RealTime:
                case VideoWinUseTypes.SimpleRT:
                case VideoWinUseTypes.ServerRecord:
                case VideoWinUseTypes.RealTimeF:
                case VideoWinUseTypes.ServerRecordF:
                case VideoWinUseTypes.RealTimeSub:
                    //如果功能打开播放上限，视频数目达到上限，不再打开窗口
                    if (GlobalManager.IsCustVideoPlayCount)
                    {
                        // With a limit of 4 and 4 windows already playing, the call returns here,
                        // leaving this window empty because its old content was already closed
                        // above.
                        if (GlobalManager.CurrentVideoPlayCount >= GlobalManager.CustVideoPlayCount)
                        {
                            return;
                        }
                    }
                    //如果符合条件说明可以打开窗口，先将总打开数加1
                    if (GlobalManager.IsCustVideoPlayCount)
                    {
                       GlobalManager.CurrentVideoPlayCount += 1;
                    }
                    break;
            }
            // The requested type is kept in _videoWinUseTypeTemp; _videoWinUseType only takes it
            // once a stream has actually started.
            _videoWinUseTypeTemp = useType;
            // A type goes to real time when every bit it sets is also set in the first mask, else
            // to playback when every bit lies in the second mask; a type fitting neither opens
            // nothing, and one fitting both goes to real time because that test comes first.
            if ((int)useType == (65663 & (int)useType))
                OpenRealTime(obj);
            else if ((int)useType == (1408 & (int)useType))
                OpenPlayback(obj);
        }

        /// <summary>
        /// 暂定视频窗口
        /// </summary>
        /// <param name="p">是否暂停</param>
        public void PauseVideoWin(bool p)
        {
            // Pausing applies only to live video; for a playback control or an empty window the
            // call does nothing.
            if (_videoPlayCtrl is RealTimeControl)
            {
                ((RealTimeControl)_videoPlayCtrl).RealTimeCtrl.PausePlay(p);
            }
        }

        /// <summary>
        /// 关闭视频窗口
        /// </summary>
        /// <param name="obj"></param>
        public override void CloseVideoWin(object obj)
        {
            // Because && binds tighter than ||, the window closes either when it is in the
            // open-error state and obj equals the cached encoder, or when the open play control
            // reports it is showing obj.
            if (_videoPlayErrorType == VideoPlayErrorTypes.OpenError && TestOpenError(obj)
                || _videoPlayCtrl != null && _videoPlayCtrl.TestOpen(obj))
                ExCloseCmd();
        }

        /// <summary>
        /// 打开视频窗口窗口，只关闭流信息，不改变相关设置
        /// </summary>
        private void CloseVideoWinWithObj()
        {
            // Nothing to release when there is no error, the window is not in DGZoom use and no
            // stream is open.
            if (_videoPlayErrorType == 0 && _videoWinUseType != VideoWinUseTypes.DGZoom && _videoPlayCtrl == null)
                return;
            // The count is lowered only for the use types OpenVideoWin counted, so opens and
            // closes balance, and it never drops below zero.
            if (_videoWinUseType == VideoWinUseTypes.RealTime || _videoWinUseType == VideoWinUseTypes.ServerRecord
                || _videoWinUseType == VideoWinUseTypes.RealTimeF || _videoWinUseType == VideoWinUseTypes.ServerRecordF
                || _videoWinUseType == VideoWinUseTypes.RealTimeSub || _videoWinUseType == VideoWinUseTypes.SimpleRT)
            {
                //减少当前播放的视频数目
                if (GlobalManager.CurrentVideoPlayCount > 0)
                    GlobalManager.CurrentVideoPlayCount -= 1;
            }
            // CloseUIData must run last: ClosePlay still needs _videoPlayType, _videoWinUseType,
            // _encoderTemp and the cached records, which CloseUIData resets.
            CloseObject();
            ClosePlay();
            CloseUIData();
            //关闭音频
            if (IsAudioOpen && _voiceintercom != null)
            {
                // Intercom is shut down with the window: flags are cleared, both buttons
                // unchecked, the sound command run again and the operator dropped so the next open
                // creates one for the new encoder.
                _voiceintercom.CloseAudio(true);
                IsAudioOpen = false;
                _isAudioInUse = false;
                IsAudioOpen = false;
                MicTagButton.IsChecked = false;
                SoundTagButton.IsChecked = false;
                SoundTagButton.ControlCommand.Execute(null);
                _voiceintercom = null;
            }
            // Listeners are told the playback state of this window changed on every close, whether
            // it showed live video or a recording.
            OnPlayBackOpenChanged(this);
            NotifyChange();
        }

        /// <summary>
        /// Used on handle change: it stops the stream and closes OSD and zoom but keeps use type,
        /// play type, cached encoder and records so HwndChanged can reopen the same content.
        /// Encoder counters lowered by ClosePlay are raised again by the reopen.
        /// </summary>
        private void HwndChangeClose()
        {
            if (_videoPlayErrorType == 0 && _videoWinUseType != VideoWinUseTypes.DGZoom && _videoPlayCtrl == null)
                return;
            CloseObject();
            ClosePlay();
            NotifyChange();
        }

        /// <summary>
        /// 关闭命令
        /// </summary>
        protected override void ExCloseCmd()
        {
            // After a full close the window no longer counts as having a sub stream open.
            CloseVideoWinWithObj();
            IsOpenSub = false;
        }

        /// <summary>
        /// 关闭与其关联的对象
        /// </summary>
        private void CloseObject()
        {
            // Zoom window and OSD are closed and released, and a running auto-close countdown is
            // stopped so it cannot close the next content.
            if (_dgZoom != null)
            {
                _dgZoom.CloseDGZoomWin();
                _dgZoom = null;
            }
            if (_osd != null)
            {
                _osd.CloseOSD();
                _osd = null;
            }
            if (_autoCloseWinTimer != null && _autoCloseWinTimer.Enabled)
            {
                _autoCloseWinTimer.Stop();
            }
            // For a window in DGZoom use, the OSD of the zoom control it belongs to is closed too,
            // which needs _relatedDGZoomCtrl to be set.
            if (VideoWinUseType == VideoWinUseTypes.DGZoom)
            {
                _relatedDGZoomCtrl.CloseOSD();
            }
        }

        /// <summary>
        /// 关闭视频播放控制
        /// </summary>
        private void ClosePlay()
        {
            // Stream-specific cleanup runs before the control reference is dropped: CloseRealTime
            // and ClosePlayback both read _videoPlayCtrl.
            if (_videoPlayCtrl != null)
            {
                _videoPlayCtrl.Close();
                if (_videoPlayType == VideoPlayTypes.RealTime)
                    CloseRealTime();
                else if (_videoPlayType == VideoPlayTypes.Playback)
                    ClosePlayback();
                // Dispatcher.Invoke clears the bound toolbar collection on the UI thread; when
                // already on that thread it runs at once.
                Application.Current.Dispatcher.Invoke((Action)(() => _toolBarCol.Clear()));
                _videoPlayCtrl = null;
            }
        }

        /// <summary>
        /// 关闭界面数据
        /// </summary>
        private void CloseUIData()
        {
            Entity encoder = _encoderTemp;//需要缓存使用是否这个变量，因为在下面操作中会将编码器窗口变量清空，导致之前Encoder对象对应后续操作变成空
            // The use type is captured for the same reason as the encoder, because it is reset to
            // Empty below and decides the final notification.
            VideoWinUseTypes videoWinUseType = _videoWinUseType;
            _robbedCloseCount = -1;
            // IsLockTemp keeps the lock state from before _isLock is cleared further down.
            IsLockTemp = IsLock;
            _videoWinUseType = VideoWinUseTypes.Empty;
            _videoWinUseTypeTemp = VideoWinUseTypes.Empty;
            VideoPlayType = VideoPlayTypes.Empty;
            _videoPlayErrorType = VideoPlayErrorTypes.Empty;
            _menuDataManage.CleanMenuData();
            _name = "";
            _isHighlight = false;
            // A closed window is left selected.
            _isSelected = true;
            _encoderTemp = null;
            _serverRecordOperTemp = null;
            _serverRecordTemp = null;
            _localRecordTemp = null;
            _isLock = false;
            // Closed listeners run after every field has been reset, so they see an empty window.
            OnClosedEvent();
            // The encoder's state change is raised for live and server playback windows; a window
            // that played a local record does not notify the encoder.
            if (encoder != null && videoWinUseType != VideoWinUseTypes.LocalRecord)
                encoder.OnEntityStateChanged();
        }

        public override void OpenAudio()
        {
            // Sound is switched on only when it is off, so the volume control's setter runs only
            // on a real change; with no stream or no volume control nothing happens.
            if (_videoPlayCtrl != null && _videoPlayCtrl.VideoVolumeCtrl != null)
            {
                if (!_videoPlayCtrl.VideoVolumeCtrl.IsSoundOpened)
                    _videoPlayCtrl.VideoVolumeCtrl.IsSoundOpened = true;
            }
        }

        public override void CloseAudio()
        {
            // Mirrors OpenAudio; OpenEncoder calls it to start SimpleRT and loop-test windows
            // muted.
            if (_videoPlayCtrl != null && _videoPlayCtrl.VideoVolumeCtrl != null)
            {
                if (_videoPlayCtrl.VideoVolumeCtrl.IsSoundOpened)
                    _videoPlayCtrl.VideoVolumeCtrl.IsSoundOpened = false;
            }
        }

        #endregion 继承函数

        #region 窗口打开相关函数

        /// <summary>
        /// 句柄改变触发的行为
        /// </summary>
        private void HwndChanged()
        {
            // The SDK window receives the new handle before the old stream is stopped and
            // reopened. HwndChangeClose does not reset _videoPlayType, so it still chooses between
            // live and playback reopen.
            _videoWinItem.Hwnd = (int)Hwnd;
            HwndChangeClose();
            if (_videoPlayType == VideoPlayTypes.RealTime)
                HwndChangedRT();
            else if (_videoPlayType == VideoPlayTypes.Playback)
                HwndChangedPB();
        }

        #endregion

        #region 关闭相关函数

        private bool TestOpenError(object obj)
        {
            // Compares the cached encoder with obj so CloseVideoWin can close a window whose open
            // failed and therefore has no play control.
            return _encoderTemp.Equals(obj);
        }

        /// <summary>
        /// 流中断事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void realTimeControl_StreamStopEvent(object sender, EventArgs e)
        {
            // A stopped stream starts the same ten-second auto close as a robbed stream, with its
            // own error text.
            AutoCloseWin("错误：视频流中断!");
        }

        private void OnRobbedClosePlayEvent(object sender, EventArgs e)
        {
            // The sender's text becomes the error message; when it is blank or whitespace,
            // AutoCloseWin uses the default robbed-stream message.
            AutoCloseWin(sender.ToString());
        }

        private void AutoCloseWin(string msg)
        {
            if (string.IsNullOrWhiteSpace(msg))
                this._errorMsg = "该路视频流被抢占！";
            else
                this._errorMsg = msg;
            // Countdown trace: set to 10, each one-second tick lowers it by one and refreshes
            // RobbedCloseMsg for 9 down to 1, and the tick that reaches 0 closes the window, about
            // ten seconds after the event.
            _robbedCloseCount = 10;
            // The timer is created once and reused by later events; a new event restarts the count
            // at 10.
            if (_autoCloseWinTimer == null)
            {
                _autoCloseWinTimer = new System.Timers.Timer { Interval = 1000 };
                _autoCloseWinTimer.Elapsed += AutoCloseWinTimerElapsed;
            }
            _autoCloseWinTimer.Start();
            // The error type is set after the timer starts, so the window shows the error while it
            // counts down.
            VideoPlayErrorType = VideoPlayErrorTypes.EventError;
        }

        public string RobbedCloseMsg
        {
            get
            {
                // Returns null when no countdown is running; CloseUIData sets the count back to
                // -1.
                if (_robbedCloseCount < 0) return null;
                return "窗口将在" + _robbedCloseCount + "秒后自动关闭……";
            }
        }

        private void AutoCloseWinTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so the close is queued to the UI dispatcher
            // with BeginInvoke; counts below zero do nothing.
            if ((_robbedCloseCount = _robbedCloseCount - 1) > 0) NotifyChange("RobbedCloseMsg");
            else if (_robbedCloseCount == 0)
            {
                Application.Current.Dispatcher.BeginInvoke((Action)ExCloseCmd);
                _autoCloseWinTimer.Stop();
            }
        }

        #endregion

        #region 窗口设置

        /// <summary>
        /// 判断是否高亮
        /// </summary>
        /// <param name="highlightData">高亮数据</param>
        private void IsHightEvent(EAWinHighlightData highlightData)
        {
            // Invoke runs the check on the UI thread and blocks the publisher until it finishes.
            Application.Current.Dispatcher.Invoke(new Action<EAWinHighlightData>(IsHightDisptch), highlightData);
        }

        private void IsHightDisptch(EAWinHighlightData data)
        {
            // The event carries an object name, which is turned into a handle string and compared
            // with the HandleString of the encoder this window shows.
            string entityStr = GlobalSDKData.EntityA.GetHandleString(data.EntityObjName);//这里之前使用方法有问题，之前的是指代对象名称
            if (RelationEncoder != null && RelationEncoder.HandleString == entityStr)
            {
                // Highlighting happens once per request; while already highlighted the event is
                // ignored.
                if (!IsHighlight)
                {
                    IsHighlight = true;
                    // The cancel item is built once and reused: its command removes it from the
                    // menu and clears the highlight.
                    if (_shineMenuItem == null)
                    {
                        _shineMenuItem = new NormalMenuItemControlData
                        {
                            ControlName = "取消突出显示",
                            ControlCommand = new DelegateCommand(param =>
                                                                     {
                                                                         MenuDatasManage.
                                                                             ObjectControlS.Remove(_shineMenuItem);
                                                                         IsHighlight = false;
                                                                     })
                        };
                    }
                    // The Contains check keeps repeated highlights from adding the cancel item
                    // more than once.
                    if (!MenuDatasManage.ObjectControlS.Contains(_shineMenuItem))
                        MenuDatasManage.ObjectControlS.Add(_shineMenuItem);
                }
            }
        }
        
        #endregion

        #region 视频流高清还是快速转换相关

        /// <summary>
        /// 改变视频大小为高清或标清
        /// </summary>
        public void StreamChange()
        {
            // For playback, normal mode needs the stream's zero state and the clip playing at
            // once; a paused clip uses the stretched modes even when IsZero is true.
            if (_videoPlayType == VideoPlayTypes.Playback)
            {
                if (_videoPlayCtrl.StreamInfoCtrl.IsZero && PlaybackCtl.TimePlayCtrl.IsPlay)
                    SetWin32ModesNormal();
                else
                    SetWin32ModesDG();
            }
            else
            {
                // For live video the stream's zero state alone picks the mode.
                if (_videoPlayCtrl.StreamInfoCtrl.IsZero)
                    SetWin32ModesNormal();
                else
                    SetWin32ModesDG();
            }
        }

        /// <summary>
        /// 设置普通
        /// </summary>
        private void SetWin32ModesNormal()
        {
            // The main window goes to Normal and every zoom window below follows with Normal.
            if (_dgWinMode != Win32ControlModes.Normal)
                DGWinMode = Win32ControlModes.Normal;
            if (_osd != null)
            {
                // Each OSD child is cast to DGZoomControl and copied into a list before the loop.
                List<DGZoomControl> dgList = _osd.ObjectControlS.Cast<DGZoomControl>().ToList();
                foreach (DGZoomControl dgZoomCtrl in dgList)
                {
                    if (dgZoomCtrl.DGZoomVideoWin.WinMode != Win32ControlModes.Normal)
                        dgZoomCtrl.DGZoomVideoWin.WinMode = Win32ControlModes.Normal;
                }
            }
        }

        /// <summary>
        /// 设置拉伸
        /// </summary>
        private void SetWin32ModesDG()
        {
            // The main window switches to DGSelf while each zoom window's video window switches to
            // DGOther.
            if (_dgWinMode != Win32ControlModes.DGSelf)
                DGWinMode = Win32ControlModes.DGSelf;
            if (_osd != null)
            {
                List<DGZoomControl> dgList = _osd.ObjectControlS.Cast<DGZoomControl>().ToList();
                foreach (DGZoomControl dgZoomCtrl in dgList)
                {
                    if (dgZoomCtrl.DGZoomVideoWin.WinMode != Win32ControlModes.DGOther)
                        dgZoomCtrl.DGZoomVideoWin.WinMode = Win32ControlModes.DGOther;
                }
            }
        }

        #endregion

        /// <summary>
        /// 设置视频选择
        /// </summary>
        public void SetRelationSelected()
        {
            // Only a selected window with an open stream passes the selection on to its play
            // control.
            if (_isSelected && _videoPlayCtrl != null)
            {
                _videoPlayCtrl.SetRelationSelected();
            }
        }

        /// <summary>
        /// 设置视频窗口选择
        /// </summary>
        /// <param name="relationObj">关联对象</param>
        /// <returns>是否匹配成功</returns>
        public bool SetVideoWinSelect(object relationObj)
        {
            // Returns true whenever the open stream shows relationObj, even if the window was
            // already selected; only the false-to-true change sets IsSelected.
            if (_videoPlayCtrl != null && _videoPlayCtrl.TestOpen(relationObj))
            {
                if (!_isSelected)
                {
                    IsSelected = true;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 测试关联对象是否相等
        /// </summary>
        /// <param name="relationObj">关联对象</param>
        /// <returns>是否相等</returns>
        public bool TestOpenEqual(object relationObj)
        {
            //关联对象不为空且相等
            return _videoPlayCtrl != null && _videoPlayCtrl.TestOpen(relationObj);
        }

        #region 回放相关

        /// <summary>
        /// 回放控制
        /// </summary>
        private PlaybackControl PlaybackCtl
        {
            get
            {
                // Null while the window shows live video or nothing, since only playback opens
                // create a PlaybackControl.
                return _videoPlayCtrl as PlaybackControl;
            }
        }

        /// <summary>
        /// 打开录像回放
        /// </summary>
        /// <param name="record">录像对象</param>
        private void OpenPlayback(object record)
        {
            // The play type is set before the record is checked, so a later HwndChanged reopens
            // through HwndChangedPB.
            _videoPlayType = VideoPlayTypes.Playback;
            if (_videoWinUseTypeTemp == VideoWinUseTypes.ServerRecord || _videoWinUseTypeTemp == VideoWinUseTypes.ServerRecordF)
            {
                if (record is ServerRecordOperator)
                {
                    _serverRecordOperTemp = (ServerRecordOperator)record;
                    _encoderTemp = _serverRecordOperTemp.RelationEncoder;
                    // Without a handle the record is only cached; HwndChangedPB plays it once Hwnd
                    // is set.
                    if (_hwnd != IntPtr.Zero)
                        PlayServerRecord(_serverRecordOperTemp);
                }
                else if (record is ServerRecord)
                {
                    _serverRecordTemp = (ServerRecord)record;
                    _encoderTemp = _serverRecordTemp.RelationEncoder;
                    if (_hwnd != IntPtr.Zero && _hwnd != (IntPtr)(-1))
                        PlayServerRecord(_serverRecordTemp);
                }
            }
            else if (_videoWinUseTypeTemp == VideoWinUseTypes.LocalRecord)
            {
                // Any use type other than the two server record types reaching here is handled as
                // a local record, and the object is cast to LocalRecord.
                LocalRecord localRecord = (LocalRecord)record;
                _localRecordTemp = localRecord;
                if (_hwnd != IntPtr.Zero && _hwnd != (IntPtr)(-1))
                    PlayLocalRecord(localRecord);
            }
            NotifyChange();
        }

        /// <summary>
        /// 句柄改变后重新打开回放
        /// </summary>
        protected void HwndChangedPB()
        {
            // The cached records are tried in a fixed order: operator, then server record, then
            // local record; only one is normally set because CloseUIData clears all three.
            if (_serverRecordOperTemp != null)
            {
                PlayServerRecord(_serverRecordOperTemp);
            }
            else if (_serverRecordTemp != null)
            {
                PlayServerRecord(_serverRecordTemp);
            }
            else if (_localRecordTemp != null)
            {
                PlayLocalRecord(_localRecordTemp);
            }
            NotifyChange();
        }

        /// <summary>
        /// 关闭回放
        /// </summary>
        protected void ClosePlayback()
        {
            // Timers are stopped before counts are lowered. With two windows playing the same
            // encoder, PlaybackCount goes 2 to 1 with state unchanged, then 1 to 0 and
            // PlaybackState back to Normal.
            if (_videoPlayCtrl.StreamInfoCtrl != null)
                _videoPlayCtrl.StreamInfoCtrl.StopTimer();
            PlaybackCtl.TimePlayCtrl.StopTimePlay();
            if (_videoWinUseTypeTemp == VideoWinUseTypes.ServerRecord || _videoWinUseTypeTemp == VideoWinUseTypes.ServerRecordF)
            {
                _encoderTemp.PlaybackCount -= 1;
                if (_encoderTemp.PlaybackCount == 0)
                    _encoderTemp.PlaybackState = EntityStates.Normal;
            }
            else
            {
                // Non-server playback is a local record: its count and state follow the same rule,
                // and its file path leaves the global play list added by PlayLocalRecord.
                _localRecordTemp.PlaybackCount--;
                if (_localRecordTemp.PlaybackCount == 0)
                    _localRecordTemp.EntityState = EntityStates.Normal;
                if (GlobalVMData.LocalRecordPlayList.Contains(_localRecordTemp.FilePath))
                    GlobalVMData.LocalRecordPlayList.Remove(_localRecordTemp.FilePath);
            }
        }

        /// <summary>
        /// 初始化回放工具栏
        /// </summary>
        private void InitPlaybackToolBar()
        {
            // The button follows play state changes made elsewhere. Toolbar order is play/pause,
            // slow, normal, fast, single frame, capture and sound.
            PlaybackCtl.TimePlayCtrl.IsPlayChanged += TimePlayControlIsPlayChanged;
            _playAndPauseButton = new CheckBoxControlData
            {
                ControlToolTip = "播放/暂停",
                ControlImageKey = "VWinPlaySource",
                ControlCheckedImageKey = "VWinPauseSource",
                ControlCommand = new DelegateCommand(param => OnIsPlayOrPause()),
                IsChecked = PlaybackCtl.TimePlayCtrl.IsPlay
            };
            _toolBarCol.Add(_playAndPauseButton);
            var playSlowButton = new ButtonControlData
            {
                ControlToolTip = "慢放",
                ControlImageKey = "VWinPlaySlowSource",
                ControlCommand = PlaybackCtl.TimePlayCtrl.PlaySlowCmd
            };
            _toolBarCol.Add(playSlowButton);
            var playNormalButton = new ButtonControlData
            {
                ControlToolTip = "正常速率",
                ControlImageKey = "VWinPlayNormalSource",
                ControlCommand = PlaybackCtl.TimePlayCtrl.PlayNormalCmd
            };
            _toolBarCol.Add(playNormalButton);
            var playFastButton = new ButtonControlData
            {
                ControlToolTip = "快放",
                ControlImageKey = "VWinPlayFastSource",
                ControlCommand = PlaybackCtl.TimePlayCtrl.PlayFastCmd
            };
            _toolBarCol.Add(playFastButton);
            var playFrameButton = new ButtonControlData
            {
                ControlToolTip = "单帧播放",
                ControlImageKey = "VWinPlayFrameSource",
                ControlCommand = PlaybackCtl.TimePlayCtrl.PlayFrameCmd
            };
            _toolBarCol.Add(playFrameButton);
            var captureButton = new ButtonControlData
            {
                ControlImageKey = "VWinCaptureSource",
                ControlToolTip = "抓拍",
                ControlCommand = new DelegateCommand(p => ExCaptureCmd())
            };
            _toolBarCol.Add(captureButton);
            // A new sound button is created on every playback open, and SoundTagButton returns
            // this latest instance.
            _soundTagButton = new CheckBoxControlData
            {
                ControlName = "开启/关闭声音",
                ControlImageKey = "VWinSoundOpenSource",
                ControlCheckedImageKey = "VWinUnSoundOpenSource",
                ControlToolTipTempKey = "SoundCloseBTTip",
                ControlCommand = new DelegateCommand(param => ExSoundOpen())
            };
            _toolBarCol.Add(_soundTagButton);
        }

        /// <summary>
        /// 播放或暂停
        /// </summary>
        private void OnIsPlayOrPause()
        {
            // Checked means playing, as the button starts from IsPlay; the value is written only
            // when it differs, which keeps the button and IsPlayChanged from driving each other in
            // a loop.
            if (PlaybackCtl != null && PlaybackCtl.TimePlayCtrl.IsPlay != _playAndPauseButton.IsChecked)
                PlaybackCtl.TimePlayCtrl.IsPlay = _playAndPauseButton.IsChecked;
        }

        /// <summary>
        /// 播放状态改变时同步按钮状态
        /// </summary>
        /// <param name="sender">播放状态</param>
        /// <param name="e"></param>
        private void TimePlayControlIsPlayChanged(object sender, EventArgs e)
        {
            // The sender carries the new IsPlay value as a boxed bool, and the guard skips an
            // update that would not change the button.
            if (_playAndPauseButton != null && _playAndPauseButton.IsChecked != (bool)sender)
                _playAndPauseButton.IsChecked = (bool)sender;
        }

        /// <summary>
        /// 播放服务器录像
        /// </summary>
        /// <param name="serverRecordOper">服务器录像操作对象</param>
        private void PlayServerRecord(ServerRecordOperator serverRecordOper)
        {
            // The operator builds its own manage info; a null result from the SDK means the open
            // failed and the window takes the error state.
            MIPlaybackControl playbackControl = _videoWinItem.OpenServerRecord(serverRecordOper.CreateManageInfo());
            if (playbackControl == null)
            {
                SetOpenError();
            }
            else
            {
                // Assigning through VideoPlayCtrl hooks StreamChange; the encoder's PlaybackCount
                // rise here is undone by ClosePlayback.
                VideoPlayCtrl = new PlaybackControl(playbackControl, serverRecordOper);
                playbackControl.RobbedEvent += OnRobbedClosePlayEvent;
                _videoPlayCtrl.RelationEncoder.PlaybackCount += 1;
                // Front-device records play as DVR, all others as PVG.
                PlaybackCtl.RecordPlayType = serverRecordOper.IsFrontDevice ? RecordPlayTypes.DVR : RecordPlayTypes.PVG;
                // The requested use type is committed only after the SDK has opened the record.
                _videoWinUseType = _videoWinUseTypeTemp;
                Name = serverRecordOper.RelationEncoder.ControlName;
                OSD = new OSD(playbackControl.OSD, this);
                DGZoom = new DGZoom(playbackControl.DGZoom, this);
                // The menu is set to ServerRecord for both ServerRecord and ServerRecordF windows.
                MenuDatasManage.VideoWinUseType = VideoWinUseTypes.ServerRecord;
                IsSelected = true;
                OnUsedEvent();
                InitPlaybackToolBar();
                OnPlayBackOpenChanged(this);
            }
        }

        /// <summary>
        /// 播放服务器录像
        /// </summary>
        /// <param name="serverRecord">服务器录像</param>
        private void PlayServerRecord(ServerRecord serverRecord)
        {
            _encoderTemp = serverRecord.RelationEncoder;
            // The play range equals the whole record: begin and end play times are the record's
            // own begin and end times.
            MManageServerRecordInfo manageInfo = new MManageServerRecordInfo
            {
                RelationEncoder = _encoderTemp.EntityItem,
                BeginDateTime = serverRecord.BeginDateTime,
                EndDateTime = serverRecord.EndDateTime,
                BeginPlayTime = serverRecord.BeginDateTime,
                EndPlayTime = serverRecord.EndDateTime,
                LevelID = serverRecord.RecordItem.LevelID
            };
            MIPlaybackControl playbackControl = _videoWinItem.OpenServerRecord(manageInfo);
            if (playbackControl == null)
            {
                SetOpenError();
            }
            else
            {
                VideoPlayCtrl = new PlaybackControl(playbackControl, serverRecord);
                playbackControl.RobbedEvent += OnRobbedClosePlayEvent;
                _videoPlayCtrl.RelationEncoder.PlaybackCount += 1;
                PlaybackCtl.RecordPlayType = serverRecord.IsFrontDevice ? RecordPlayTypes.DVR : RecordPlayTypes.PVG;
                _videoWinUseType = _videoWinUseTypeTemp;
                Name = serverRecord.RelationEncoder.ControlName;
                OSD = new OSD(playbackControl.OSD, this);
                DGZoom = new DGZoom(playbackControl.DGZoom, this);
                MenuDatasManage.VideoWinUseType = VideoWinUseTypes.ServerRecord;
                IsSelected = true;
                OnUsedEvent();
                InitPlaybackToolBar();
                OnPlayBackOpenChanged(this);
            }
        }

        /// <summary>
        /// 播放本地录像
        /// </summary>
        /// <param name="localRecord">本地录像</param>
        private void PlayLocalRecord(LocalRecord localRecord)
        {
            // A failed local open marks the record as errored, shows an error box and clears the
            // play type, without SetOpenError, so the window stays empty rather than in the error
            // state.
            MIPlaybackControl playbackControl = _videoWinItem.OpenLocalRecord(localRecord.RecordItem);
            if (playbackControl == null)
            {
                localRecord.EntityState = EntityStates.Error;
                Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
                _videoPlayType = VideoPlayTypes.Empty;
            }
            else
            {
                VideoPlayCtrl = new PlaybackControl(playbackControl, localRecord);
                // Count and Playback state are raised here and lowered in ClosePlayback; the file
                // path is added to the global play list below.
                localRecord.PlaybackCount++;
                localRecord.EntityState = EntityStates.Playback;
                PlaybackCtl.RecordPlayType = RecordPlayTypes.Local;
                _videoWinUseType = _videoWinUseTypeTemp;
                Name = localRecord.Name;
                OSD = new OSD(playbackControl.OSD, this);
                DGZoom = new DGZoom(playbackControl.DGZoom, this);
                MenuDatasManage.VideoWinUseType = VideoWinUseTypes.LocalRecord;
                IsSelected = true;
                OnUsedEvent();
                InitPlaybackToolBar();
                GlobalVMData.LocalRecordPlayList.Add(localRecord.FilePath);
                OnPlayBackOpenChanged(this);
            }
        }

        #endregion

        #region 实时视频相关

        /// <summary>
        /// 打开实时视频
        /// </summary>
        /// <param name="encoderObj">编码器对象</param>
        private void OpenRealTime(object encoderObj)
        {
            // Objects that are not an Entity leave the window empty but with its play type already
            // set to real time.
            _videoPlayType = VideoPlayTypes.RealTime;
            Entity encoder = encoderObj as Entity;
            if (encoder == null)
                return;
            _encoderTemp = encoder;
            if (_hwnd != IntPtr.Zero && _hwnd != (IntPtr)(-1))
            {
                OpenEncoder(encoder);
            }
            else
            {
                // Without a handle the encoder is only cached and the RelationEncoder binding
                // refreshed; HwndChangedRT opens it once Hwnd is set.
                NotifyChange("RelationEncoder");
            }
        }

        /// <summary>
        /// 句柄改变后重新打开实时视频
        /// </summary>
        protected void HwndChangedRT()
        {
            if (_encoderTemp != null)
            {
                OpenEncoder(_encoderTemp);
            }
        }

        /// <summary>
        /// 关闭实时视频
        /// </summary>
        private void CloseRealTime()
        {
            if (_videoPlayCtrl.StreamInfoCtrl != null)
                _videoPlayCtrl.StreamInfoCtrl.StopTimer();
            // A running PTZ cruise started on this encoder is stopped when its live window closes.
            if (_encoderTemp.IsPTZControl && _encoderTemp.EncoderCtrl.CruiseDataOper.IsStartCruise)
                _encoderTemp.EncoderCtrl.CruiseDataOper.IsStartCruise = false;
            // Loop-test and simple loop windows clear the encoder's LoopTestCount flag; every
            // other live type lowers RealTimeCount by one.
            if (_videoWinUseType == VideoWinUseTypes.LoopTest || _videoWinUseType == VideoWinUseTypes.SimpleLP)
                _encoderTemp.LoopTestCount = false;
            else
                _encoderTemp.RealTimeCount -= 1;
        }

        /// <summary>
        /// 打开编码器视频
        /// </summary>
        /// <param name="encoder">编码器</param>
        private void OpenEncoder(Entity encoder)
        {
            MIEntity entityItem = null;
            // A sub-stream window uses the encoder's sub-flow entity when it has one and falls
            // back to the main stream otherwise.
            if (_videoWinUseTypeTemp == VideoWinUseTypes.RealTimeSub)
            {
                entityItem = encoder.EntityItem.SubFlowEntity ?? encoder.EntityItem;
            }
            else
            {
                entityItem = encoder.EntityItem;
            }
            MIRealTimeControl realTimeControl = _videoWinItem.OpenEncoder(entityItem);
            if (realTimeControl == null)
            {
                // SetOpenError is run on the UI thread because the error state is shown in the
                // view.
                Application.Current.Dispatcher.Invoke((Action)SetOpenError);
            }
            else
            {
                // The use type is committed first because every branch below switches on
                // _videoWinUseType.
                _videoWinUseType = _videoWinUseTypeTemp;
                realTimeControl.RobbedEvent += OnRobbedClosePlayEvent;
                VideoPlayCtrl = new RealTimeControl(realTimeControl, encoder);
                realTimeControl.StreamStopEvent += realTimeControl_StreamStopEvent;
                // OSD, zoom and server OSD objects are built only for these five types; SimpleRT
                // and SimpleLP windows get none of them.
                if (_videoWinUseType == VideoWinUseTypes.RealTime || _videoWinUseType == VideoWinUseTypes.LoopTest
                    || _videoWinUseType == VideoWinUseTypes.LoopTestF || _videoWinUseType == VideoWinUseTypes.RealTimeF
                    || _videoWinUseType == VideoWinUseTypes.RealTimeSub)
                {
                    OSD = new OSD(realTimeControl.OSD, this);
                    DGZoom = new DGZoom(realTimeControl.DGZoom, this);
                    SOSDControl = new ServerOSDControl(realTimeControl.ServerOSD);
                }
                // Counted live types raise RealTimeCount, matched by CloseRealTime; SimpleRT
                // windows start muted.
                if (_videoWinUseType == VideoWinUseTypes.RealTime || _videoWinUseType == VideoWinUseTypes.SimpleRT
                    || _videoWinUseType == VideoWinUseTypes.RealTimeF || _videoWinUseType == VideoWinUseTypes.RealTimeSub)
                {
                    encoder.RealTimeCount += 1;
                    if (_videoWinUseType == VideoWinUseTypes.SimpleRT)
                        CloseAudio();
                }
                else if (_videoWinUseType == VideoWinUseTypes.LoopTest || _videoWinUseType == VideoWinUseTypes.SimpleLP
                    || _videoWinUseType == VideoWinUseTypes.LoopTestF)
                {
                    // Loop-test types only set the encoder's flag instead of counting, and always
                    // start muted.
                    encoder.LoopTestCount = true;
                    CloseAudio();
                }
                Name = encoder.ControlName;
                MenuDatasManage.VideoWinUseType = _videoWinUseTypeTemp;
                OnUsedEvent();
                InitRealTimeToolBar();
                // Both the encoder and the window are marked selected once the stream is up.
                encoder.IsSelected = true;
                IsSelected = true;
            }
        }

        /// <summary>
        /// 初始化实时视频工具栏
        /// </summary>
        private void InitRealTimeToolBar()
        {
            // The toolbar is filled on the UI thread: client record menu and PTZ lock button only
            // with those access rights, the image mask button always, then capture, intercom only
            // when the device supports it, and sound last.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                if (GlobalBinding.Instance.AccessOper.IsClientRecord)
                    _toolBarCol.Add(_videoPlayCtrl.RelationEncoder.RTEncoderCtrl.ClientRecordMenu);
                if (GlobalBinding.Instance.AccessOper.IsPTZControl)
                    _toolBarCol.Add(_videoPlayCtrl.RelationEncoder.RTEncoderCtrl.PTZLockTagButton);
                _toolBarCol.Add(_videoPlayCtrl.RelationEncoder.RTEncoderCtrl.ImageMaskTagButton);
                var captureButton = new ButtonControlData
                {
                    ControlImageKey = "VWinCaptureSource",
                    ControlToolTip = "抓拍",
                    ControlCommand = new DelegateCommand(p => ExCaptureCmd())
                };
                _toolBarCol.Add(captureButton);
                if (IsAudioSupport())
                {
                    _micTagButton = new CheckBoxControlData
                    {
                        ControlName = "语音对讲",
                        ControlImageKey = "MicrophoneSource",
                        ControlCheckedImageKey = "MicrophoneMuteSource",
                        ControlToolTipTempKey = "MicrophoneBTTip",
                        ControlCommand = new DelegateCommand(param => ExMicrophoneCmd())
                    };
                    _toolBarCol.Add(_micTagButton);
                }
                _soundTagButton = new CheckBoxControlData
                {
                    ControlName = "开启/关闭声音",
                    ControlImageKey = "VWinSoundOpenSource",
                    ControlCheckedImageKey = "VWinUnSoundOpenSource",
                    ControlToolTipTempKey = "SoundCloseBTTip",
                    ControlCommand = new DelegateCommand(param => ExSoundOpen())
                };
                _toolBarCol.Add(_soundTagButton);
            }));
        }

        /// <summary>
        /// 设备是否支持语音对讲
        /// </summary>
        /// <returns>是否支持</returns>
        private bool IsAudioSupport()
        {
            // Checking support creates the intercom operator as a side effect, and ExMicrophoneCmd
            // later reuses that instance.
            if (_voiceintercom == null)
                _voiceintercom = new VoiceIntercomOperator(RelationEncoder, GlobalBinding.Instance.LoginInfo.LoginHandle);
            return _voiceintercom.IsDeviceSupport(RelationEncoder.EntityItem);
        }

        #endregion
    }
}
