/*
 * Binds a playback timeline to an MITimePlayControl. It exposes the control's begin, end and
 * current play times, its speed and its play state, and turns the stop, fast, normal, slow, frame
 * and backward commands into calls on the control. A 200 ms System.Timers timer queues Refresh on
 * the WPF dispatcher. Refresh notifies CurrentDateTime and PlayTime while playing, and handles the
 * end of playback. Mouse down and up on the timeline drive IsMouseDownChanged. On release it may
 * move the play position, and CurrentDateTime then stops following PlayTime for a while. For
 * server playback the constructor also builds a frame-tag query for the encoder and re-runs it on
 * each FrameTagChangeEvent of the source entity. StopTimePlay stops the timer and removes that
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
    public class TimePlayControl : ViewModelBase
    {
        #region 通用定义

        /// <summary>
        /// 鼠标拖动时暂停刷新的时间
        /// </summary>
        private const int _mouseDragTime = 5;

        #endregion

        #region 字段

        private readonly MITimePlayControl _timePlayCtrl;
        private readonly MQueryFrameTagInfo _queryTagData;
        private readonly Entity _relationEncoder;
        private bool _isMouseDown;
        public DateTime _mouseDateTime;
        private readonly ObservableCollection<RecordTimeMark> _totalTime;
        private ObservableCollection<RecordTimeMark> _recordCol;
        private FrameTagOperator _frameTagOper;
        /// <summary>
        /// Set by frame stepping so that IsPlay reports false; StratTimer clears it.
        /// </summary>
        private bool _isFrame;
        /// <summary>
        /// When false, the CurrentDateTime getter returns the held seek time instead of PlayTime. A
        /// seek or a restart from the end clears it, and the getter or Refresh sets it again.
        /// </summary>
        private bool _isAllowNotify = true;
        private bool _isCyclePlay = false;
        private DateTime _currentDateTime = DateTime.Now;
        private readonly Timer _playTimer = new Timer();
        private EventHandler _isPlayChanged;
        private bool _isRegionDraw;


        #endregion

        #region 属性

        /// <summary>
        /// 前端时间回放控制对象
        /// </summary>
        public Entity RelationEncoder
        {
            get { return _relationEncoder; }
        }
        /// <summary>
        /// 时间回放控制对象
        /// </summary>
        public MITimePlayControl TimePlayCtrlItem
        {
            get { return _timePlayCtrl; }
        }
        #endregion

        #region 命令

        private ICommand _mouseDownCmd;
        private ICommand _mouseupCmd;
        private ICommand _stopVideoCmd;
        private ICommand _playFastCmd;
        private ICommand _playNormalCmd;
        private ICommand _playSlowCmd;
        private ICommand _playFrameCmd;
        private ICommand _playBackwardCmd;
        public ICommand _addFrameTagCmd;
        /// <summary>
        /// When the last seek was applied; the CurrentDateTime getter measures the hold period from
        /// this time.
        /// </summary>
        private DateTime _mouseSetTime;

        #endregion

        #region 构造函数

        public TimePlayControl(MITimePlayControl mTimePlayCtrl, Entity encord)
        {
            _timePlayCtrl = mTimePlayCtrl;
            // The timer starts here, before any play command, so Refresh runs from construction
            // on.
            InitTimer();
            GlobalVMData.KeyboardTimePlayControl = _timePlayCtrl;//创建时间回放对象以备键盘操作
            GlobalVMData.KeyboradEncord = encord;//创建编码器对象以备键盘操作
            _totalTime = new ObservableCollection<RecordTimeMark>();
            // TotalTime holds a single mark spanning the control's whole begin-to-end range.
            var totalTimeMark = new RecordTimeMark { BeginDateTime = _timePlayCtrl.BeginDateTime, EndDateTime = _timePlayCtrl.EndDateTime };
            _totalTime.Add(totalTimeMark);
            _recordCol = new ObservableCollection<RecordTimeMark>();
            //服务器录像回放
            if (_timePlayCtrl.PlaybackType == PlaybackTypes.Server)
            {
                // BeginDateTime and EndDateTime read _timePlayCtrl, so this must follow its
                // assignment.
                _queryTagData = new MQueryFrameTagInfo
                {
                    beginTagTime = BeginDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                    endTagTime = EndDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                    //暂时增加关联的编码器标识
                    channelNames = encord.EntityItem.ObjName
                };
                _frameTagOper = new FrameTagOperator(_queryTagData);
                _frameTagOper.TimeLineQuery();
                //如果是收藏的编码器 需要监控对应的编码器对象
                if (!encord.ModuleUseType.Contains("Favorites"))
                {
                    encord.EntityItem.FrameTagChangeEvent += EntityItemFrameTagChangeEvent;
                }
				else{
                    // For a favorite, tag events come from the source entity looked up by the text
                    // before the first '&' in HandleString; StopTimePlay repeats this lookup to
                    // unsubscribe.
                    var objId = encord.HandleString.Split('&')[0];
                    var sourceEntity = GlobalSDKData.EntityA.GetEntityByObj(objId);
					sourceEntity.FrameTagChangeEvent += EntityItemFrameTagChangeEvent;				
                }
                // _relationEncoder stays null outside server playback; IsVis reads it only for
                // server playback, and StopTimePlay checks for null.
                _relationEncoder = encord;
            }
        }

        private void EntityItemFrameTagChangeEvent(object sender, EventArgs e)
        {
            // Re-runs the time-line query with the same range and channel whenever the entity
            // reports a frame-tag change.
            _frameTagOper.TimeLineQuery();
        }
        #endregion

        #region 公共属性

        /// <summary>
        /// 鼠标按下
        /// 此属性便于后期扩展，判断更复杂的鼠标down状态
        /// </summary>
        public bool IsMouseDown
        {
            get { return _isMouseDown; }

            set
            {
                // While a region is being drawn, presses are ignored and IsMouseDownChanged is not
                // called, so no seek can happen.
                if (_isRegionDraw) _isMouseDown = false;
                else
                {
                    _isMouseDown = value;
                    IsMouseDownChanged();
                }
            }
        }
        /// <summary>
        /// 时间回放控制对象的开始时间
        /// </summary>
        public DateTime BeginDateTime
        {
            get { return _timePlayCtrl.BeginDateTime; }
        }
        /// <summary>
        /// 时间回放控制对象的结束时间
        /// </summary>
        public DateTime EndDateTime
        {
            get { return _timePlayCtrl.EndDateTime; }
        }

        /// <summary>
        /// 鼠标移动或单击的时间点
        /// </summary>
        public DateTime MouseDateTime
        {
            get { return _mouseDateTime; }
            set
            {
                _mouseDateTime = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 总时间线
        /// </summary>
        public ObservableCollection<RecordTimeMark> TotalTime
        {
            get { return _totalTime; }
        }

        /// <summary>
        /// 录像文件集合
        /// </summary>
        public ObservableCollection<RecordTimeMark> RecordCol
        {
            get { return _recordCol; }
            set
            {
                _recordCol = value;
                NotifyChange();
            }
        }
        /// <summary>
        /// 帧标记操作类
        /// </summary>
        public FrameTagOperator FrameTagOper
        {
            get { return _frameTagOper; }
            set
            {
                _frameTagOper = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 是否循环播放
        /// </summary>
        public bool IsCyclePlay
        {
            get { return _isCyclePlay; }
            set
            {
                _isCyclePlay = value;
                NotifyChange("IsCyclePlay");
            }
        }
        /// <summary>
        /// 是否播放
        /// </summary>
        public bool IsPlay
        {
            // Frame stepping reports not playing even when the control says it is playing.
            get { return !_isFrame && _timePlayCtrl.IsPlay; }
            set
            {
                if(value)
                { 
                    // Starting again after the end holds CurrentDateTime at its old value until
                    // the new play time comes within five seconds of it or the hold expires.
                    if (_timePlayCtrl.IsEnd) _isAllowNotify = false;
                }
                _timePlayCtrl.IsPlay = value;
                // The timer is started only if the control accepted the play request.
                if (_timePlayCtrl.IsPlay) StratTimer();
                OnIsPlayChanged();
                NotifyChange();
            }
        }

        public event EventHandler IsPlayChanged
        {
            add { _isPlayChanged = (EventHandler)Delegate.Combine(_isPlayChanged, value); }
            remove { _isPlayChanged = (EventHandler)Delegate.Remove(_isPlayChanged, value); }
        }

        private void OnIsPlayChanged()
        {
            // Handlers receive the boxed IsPlay value as sender and null event arguments.
            if (_isPlayChanged != null) _isPlayChanged(IsPlay, null);
        }

        /// <summary>
        /// 当前时间，comlumnheader显示用
        /// </summary>
        public DateTime CurrentDateTime
        {
            set
            {
                _currentDateTime = value;
                NotifyChange();
            }
            get
            {
                // While the mouse is down the getter returns the value written through the setter,
                // so the header follows the drag rather than playback.
                if (!_isMouseDown)
                {
                    if (!_isAllowNotify)
                    {
                        //上一时间与当前播放时间之差小于_mouseDragTime 并且拖动已经结束
                        var playTimeCaughtUp = PlayTime.Subtract(_currentDateTime).Duration().TotalSeconds - _mouseDragTime <= double.Epsilon;
                        //拖动结束至今_mouseDragTime秒
                        var dragTimeElapsed = DateTime.Now.Subtract(_mouseSetTime).TotalSeconds > _mouseDragTime;
                        // Example: seek to 10:00:30 while PlayTime is 10:00:00; the hold ends once
                        // PlayTime reaches 10:00:25, or five seconds after the seek, whichever
                        // comes first.
                        if (playTimeCaughtUp || dragTimeElapsed) _isAllowNotify = true;
                    }
                    if (_isAllowNotify) _currentDateTime = PlayTime;
                }
                return _currentDateTime;
            }
        }
        /// <summary>
        /// 回放当前时间点
        /// </summary>
        public DateTime PlayTime
        {
            set { _timePlayCtrl.CurrentPlayTime = value; }
            get { return _timePlayCtrl.CurrentPlayTime; }
        }


        /// <summary>
        /// 当前播放倍速
        /// </summary>
        public string PlaySpeed
        {
            get
            {
                var speed = _timePlayCtrl.PlaySpeed;
                // Fractional speeds are shown as reciprocals: 0.25 gives X1/4, -0.5 gives X-1/2,
                // and 2 gives X2.
                if (speed < 1 && speed > 0)
                    return "X1/" + (1 / speed);
                if (speed < 0 && speed > -1)
                    return "X-1/" + (-1 / speed);
                return "X" + speed;
            }
        }

        /// <summary>
        /// 存储视频绘画状态
        /// </summary>
        public bool IsRegionDraw
        {
            get { return _isRegionDraw; }
            set
            {
                _isRegionDraw = value;
                NotifyChange();
            }
        }

        public PlaybackTypes PlaybackType
        {
            get { return _timePlayCtrl.PlaybackType; }
        }

        /// <summary>
        /// 是否前端录像播放标志
        /// </summary>
        public Visibility IsVis
        {
            get
            {
                // Visible only for server playback from a device whose ServerRecordOper is not a
                // front device.
                if (_timePlayCtrl.PlaybackType == PlaybackTypes.Server && !_relationEncoder.RTEncoderCtrl.ServerRecordOper.IsFrontDevice)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }
        #endregion

        #region 命令

        public ICommand MouseDownCmd
        {
            get
            {
                return _mouseDownCmd ?? (_mouseDownCmd = new DelegateCommand(delegate
                {
                    IsMouseDown = true;
                }));
            }
        }

        public ICommand MouseUpCmd
        {
            get
            {
                return _mouseupCmd ?? (_mouseupCmd = new DelegateCommand(delegate
                {
                    IsMouseDown = false;
                }));
            }
        }

        public ICommand StopVideoCmd
        {
            get { return _stopVideoCmd ?? (_stopVideoCmd = new DelegateCommand(delegate { ExStopVideoCmd(); })); }
        }

        private void ExStopVideoCmd()
        {
            _timePlayCtrl.Stop();
            NotifyChange();
        }

        public ICommand PlayFastCmd
        {
            get { return _playFastCmd ?? (_playFastCmd = new DelegateCommand(delegate { ExPlayFastCmd(); })); }
        }

        private void ExPlayFastCmd()
        {
            _timePlayCtrl.PlayFast();
            StratTimer();
            NotifyChange();
        }

        public ICommand PlayNormalCmd
        {
            get { return _playNormalCmd ?? (_playNormalCmd = new DelegateCommand(delegate { ExPlayNormalCmd(); })); }
        }

        private void ExPlayNormalCmd()
        {
            _timePlayCtrl.PlayNormal();
            StratTimer();
            NotifyChange();
        }

        public ICommand PlaySlowCmd
        {
            get { return _playSlowCmd ?? (_playSlowCmd = new DelegateCommand(delegate { ExPlaySlowCmd(); })); }
        }

        private void ExPlaySlowCmd()
        {
            _timePlayCtrl.PlaySlow();
            StratTimer();
            NotifyChange();
        }

        public ICommand PlayFrameCmd
        {
            get { return _playFrameCmd ?? (_playFrameCmd = new DelegateCommand(delegate { ExPlayFrameCmd(); })); }
        }

        private void ExPlayFrameCmd()
        {
            // Frame stepping stops the timer and makes IsPlay false until a later play command
            // calls StratTimer.
            _isFrame = true;
            _timePlayCtrl.PlayFrame();
            StopTimer();
            NotifyChange();
        }

        public ICommand PlayBackwardCmd
        {
            get { return _playBackwardCmd ?? (_playBackwardCmd = new DelegateCommand(delegate { ExPlayBackwardCmd(); })); }
        }

        private void ExPlayBackwardCmd()
        {
            // Each call flips ReversePlayMode, so repeated presses alternate the mode before
            // PlayBackward runs.
            _timePlayCtrl.IsReverse = true;
            _timePlayCtrl.ReversePlayMode = !_timePlayCtrl.ReversePlayMode;
            _timePlayCtrl.PlayBackward();
            StratTimer();
            NotifyChange();
        }

        public ICommand AddFrameTagCmd
        {
            get { return _addFrameTagCmd ?? (_addFrameTagCmd = new DelegateCommand(delegate { ExAddFrameTagCmd(); })); }
        }

        private void ExAddFrameTagCmd()
        {
            //鼠标点击时间点
            var tagData = new MFrameTag
            {
                Name = "录像帧标记",
                Level = 1,
                //通道显示编码器的名称
                ChannelName = _queryTagData.channelNames,
                VideoTime = _mouseDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff")
            };
            GlobalManager.EventAggreator.GetEvent<AddFrameTagEvent>().Publish(tagData);
        }
        #endregion

        #region 公共方法

        //当拖动时间等信息时
        private void IsMouseDownChanged()
        {
            bool isSetTime;
            // A seek is applied only on release, and only when the dragged time is more than five
            // seconds from PlayTime; smaller moves are dropped.
            if (!_isMouseDown)
            {
                //如果单击的点不在本次包右区间内
                var temp = PlayTime.Subtract(_currentDateTime).Duration();//Duration 计算绝对值
                isSetTime = !(temp.TotalSeconds > _mouseDragTime);
            }
            else isSetTime = true;

            if (!isSetTime)//如果小于getpositiontime时间间隔时间，则就专门通知
            {
                _isAllowNotify = false;
                // The target is clamped: a time before BeginPlayTime becomes BeginPlayTime, and a
                // time after EndPlayTime becomes five seconds before EndPlayTime.
                if (_currentDateTime < _timePlayCtrl.BeginPlayTime) _currentDateTime = _timePlayCtrl.BeginPlayTime;
                else if (_currentDateTime > _timePlayCtrl.EndPlayTime) _currentDateTime = _timePlayCtrl.EndPlayTime.AddSeconds(-_mouseDragTime);
                //如果定位时间在一段无录像的空白段则跳至下个录像时间点
                if (!ContainRecord(_currentDateTime))
                {
                    _currentDateTime = GetBlankNextRecordStart(_currentDateTime);
                    // The change event is raised before PlayTime is written, so the delta uses the
                    // old play time; for example, 10:00:00 to 10:00:30 reports +30 s.
                    OnCurrentTimeChanged(PlayTime, _currentDateTime);
                    PlayTime = _currentDateTime;
                }
                else
                {
                    OnCurrentTimeChanged(PlayTime, _currentDateTime);
                    PlayTime = _currentDateTime;
                }

                // While playing, Refresh raises this notification on every tick instead.
                if (!IsPlay) NotifyChange("CurrentDateTime");
                // Starts the hold period checked by the CurrentDateTime getter.
                _mouseSetTime = DateTime.Now;
            }
        }
        #endregion

        #region 私有方法

        private void InitTimer()
        {
            _playTimer.Elapsed += OnTimer;
            // 200 ms between refreshes.
            _playTimer.Interval = 200;
            _playTimer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread; Refresh is queued to the WPF dispatcher and skipped when
        /// there is no current Application.
        /// </summary>
        public void OnTimer(object source, ElapsedEventArgs e)
        {
            //访问修改对象中的property 访问的线程和创建该对象的线程不一致
            if (Application.Current != null) Application.Current.Dispatcher.BeginInvoke(new Action(Refresh), null);
        }

        private void Refresh()
        {
            // At the end of playback the timer stops, the hold is released and play-state
            // listeners are told. With cycle play, setting IsPlay starts again and restarts the
            // timer.
            if (_timePlayCtrl.IsEnd)
            {
                StopTimer();
                _isAllowNotify = true;
                OnIsPlayChanged();
                NotifyChange();
                if(IsCyclePlay)
                {
                 IsPlay = true;
                }
            }
            else if (IsPlay)
            {
                NotifyChange("CurrentDateTime");
                NotifyChange("PlayTime");
            }
        }

        /// <summary>
        /// For keyboard-driven playback changes: it resumes the timer and clears frame stepping, as
        /// the play commands do.
        /// </summary>
        public void KeyboradMethod()
        {
            StratTimer();
            NotifyChange();
        }

        /// <summary>
        /// 定时获取时间间隔
        /// </summary>
        private void StratTimer()
        {
            // Clearing the frame flag first makes the play-changed event report the control's real
            // state.
            _isFrame = false;
            OnIsPlayChanged();
            if (!_playTimer.Enabled) _playTimer.Start();
        }

        private void StopTimer()
        {

            OnIsPlayChanged();
            if (_playTimer.Enabled) _playTimer.Stop();
        }

        /// <summary>
        /// Stops the timer and detaches the frame-tag handler from the same entity the constructor
        /// subscribed to.
        /// </summary>
        public void StopTimePlay()
        {
            StopTimer();
            if (_relationEncoder != null)
            {
                if (!_relationEncoder.ModuleUseType.Contains("Favorites"))
                {
                    _relationEncoder.EntityItem.FrameTagChangeEvent -= EntityItemFrameTagChangeEvent;
                }
                else
                {
                    var objId = _relationEncoder.HandleString.Split('&')[0];
                    var sourceEntity = GlobalSDKData.EntityA.GetEntityByObj(objId);
                    sourceEntity.FrameTagChangeEvent -= EntityItemFrameTagChangeEvent;
                }
            }
        }

        /// <summary>
        /// 判断指定时间是否包含在录像文件集合内
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private bool ContainRecord(DateTime time)
        {
            // Bounds are inclusive; an empty RecordCol contains no time.
            return RecordCol.Any(recordFile => time >= recordFile.BeginDateTime && time <= recordFile.EndDateTime);
        }

        /// <summary>
        /// 获取下个录像开始时间点
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private DateTime GetBlankNextRecordStart(DateTime time)
        {
            // Walks adjacent pairs in collection order from the end and returns the start of the
            // record after the gap that holds time. Example: records 10:00–10:10 and 10:20–10:30
            // with time 10:15 give 10:20. A time before the first record gives its start; any
            // other time, or an empty collection, is returned unchanged.
            for (int i = RecordCol.Count - 1; i >= 1; i--)
            {
                if (time < RecordCol[i].BeginDateTime && time > RecordCol[i - 1].EndDateTime) return RecordCol[i].BeginDateTime;
            }
            if (RecordCol.Count > 0 && time < RecordCol[0].BeginDateTime) return RecordCol[0].BeginDateTime;
            return time;
        }
        #endregion

        #region
        public event Action<TimeSpan, TimePlayControl> CurrentTimeChanged;

        private void OnCurrentTimeChanged(DateTime oldtime, DateTime newtime)
        {
            if (CurrentTimeChanged != null)
            {
                // Positive for a forward seek, negative for a backward one.
                TimeSpan temp = newtime - oldtime;
                CurrentTimeChanged(temp, this);
            }
        }
        #endregion
    }
}
