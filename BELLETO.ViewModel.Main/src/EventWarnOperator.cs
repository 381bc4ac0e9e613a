/*
 * Turns event log notifications into a newest-first list capped at a configured size, drives a
 * blinking alarm flag, and runs the default actions (sound, local log, window message) that are
 * switched on. Notifications from MEventLinkManage pass the event filter unless they are test
 * logs. They are queued to the UI dispatcher, while the default actions run at once on the calling
 * thread. Share messages take a second, synchronous path with no filter. Each added log sets the
 * new-event flag, which together with the popup state decides IsAlarmShine. It also starts a
 * 5-second timer that clears the flag, and the shown and total counts feed LogCountPrompt.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using ValroRio.Event;
using ValroRio.Log;
using BELLETO.ViewModel.Base;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.Model.Data;

namespace  BELLETO.ViewModel.Main
{
    /// <summary>
    /// 事件预警总操作
    /// </summary>
    public class EventWarnOperator : ConfigControl
    {
        #region constructions
        /// <summary>
        /// 事件预警总操作初始化
        /// </summary>
        public EventWarnOperator(MEventLinkManage eventLinkM)
        {
            _eventLinkM = eventLinkM;
            // The handler takes its data from the sender, and it reads the filter that InitData
            // creates.
            _eventLinkM.EventLogDataNotify += EventLinkMEventLogDataNotify;
            //新增窗口消息显示提示
            GlobalManager.EventAggreator.GetEvent<EAWinMsgEvent>().Subscribe(OnMWinMessageEvent, ThreadOption.UIThread);

            // A DispatcherTimer raises Tick on the dispatcher of the thread that creates it, so
            // ShineTimerTick can touch bound properties directly.
            _shineTimer = new DispatcherTimer();
            _shineTimer.Tick += ShineTimerTick;
            var count = GlobalManager.ConfigM["DefaultLogCount", "200"];
            // A missing or non-numeric DefaultLogCount falls back to 200; for example, "abc" gives
            // 200 and "50" gives 50.
            if (!int.TryParse(count, out _defaultLogCount))
                _defaultLogCount = 200;
            // InitData creates the action objects and the filter that the notification handlers
            // and OnDoDefaultRule read.
            InitData();
        }

        /// <summary>
        /// 接收窗口消息触发动作
        /// </summary>
        /// <param name="data"></param>
        private void OnMWinMessageEvent(EAWinMsgData data)
        {
            // Wraps the window-message data in an EventMsg and hosts it in the EventWinMsgTipCtl
            // control, with IsAuto set.
            MsgPopData mData = new MsgPopData
            {
                WinName = "事件提示",
                RefStr = "EventWinMsgTipCtl",
                DataContext =new EventMsg(data),
                IsAuto =true
            };
            GlobalManager.EventAggreator.GetEvent<ShowMsgPopWithCtlEvent>().Publish(mData);
        }

        #endregion

        #region methods
        /// <summary>
        /// 初始化数据
        /// </summary>
        protected sealed override void InitData()
        {
            
            //声音附加菜单
            var seplugin = new SeparatorControlData();          
            //声音触发 – 打开播放声音
            _playSoundAction = new EAPlaySound(new MEAPlaySound());
            // The resulting menu order is sound toggle, sound file, separator, local log toggle,
            // separator, window message toggle, separator, filter item; the same separator
            // instance is added three times.
            ContextMenuData.Add(_playSoundAction.OpenPlaySound);
            ContextMenuData.Add(_playSoundAction.SoundFileSet);
            ContextMenuData.Add(seplugin);

            //日志
            _localLogAction = new EALocalLog(new MEALocalLog());
            ContextMenuData.Add(_localLogAction.OpenLocalLog);
            ContextMenuData.Add(seplugin);

            //窗口消息
            _winMsgAction = new EAWinMsg(new MEAWinMsg());
            ContextMenuData.Add(_winMsgAction.OpenWinMsg);

            //事件过滤
            _eventFilterOper = new EventFilterOperator();
            //过滤
            var filerMenu = new NormalMenuItemControlData
            {
                ControlName = "设置事件过滤",
                ControlCommand = _eventFilterOper.SetFilterCmd
            };
            ContextMenuData.Add(seplugin);
            ContextMenuData.Add(filerMenu);
        }

        #endregion
        #region func2

        #region 动作参数
        /// <summary>
        /// 声音动作
        /// </summary>
        public EAPlaySound PlaySoundAction
        {
            get { return _playSoundAction; }
        }

        /// <summary>
        /// 本地日志动作
        /// </summary>
        public EALocalLog LocalLogAction
        {
            get { return _localLogAction; }
        }
        /// <summary>
        /// 窗口消息动作
        /// </summary>
        public EAWinMsg WinMsgAction
        {
            get { return _winMsgAction; }
        }

        /// <summary>
        /// 事件过滤
        /// </summary>
        public EventFilterOperator EventFilterOper
        {
            get { return _eventFilterOper; }
            set
            {
                _eventFilterOper = value;
                //过滤标准改变，过滤事件列表显示；
                this.NotifyChange();
            }
        } 
        #endregion
        #endregion

        #region func1

        #region strs
        /// <summary>
        /// 报警闪烁状态
        /// </summary>
        public bool IsAlarmShine
        {
            get { return _isAlarmShine; }
            set
            {
                _isAlarmShine = value;
                NotifyChange("IsAlarmShine");
            }
        }
        /// <summary>
        /// 是否打开了Popup
        /// </summary>
        public bool IsOpenPopup
        {
            get { return _isOpenPopup; }
            set
            {
                _isOpenPopup = value;
                // Opening the popup counts as seeing the events: it clears the new-event flag, and
                // through TestShineNotifyData it stops the shine.
                if (_isOpenPopup)
                    IsNewEventNotify = false;
                NotifyChange("IsOpenPopup");
            }
        }
        /// <summary>
        /// 日志总数
        /// </summary>
        public string LogCountPrompt
        {
            // Shows displayed versus received logs; for example, with a cap of 200 and 350 logs
            // received it reads "200/350".
            get { return string.Format("{0}/{1}", ObjectControlS.Count, _totalLogCount); }
        }

        /// <summary>
        /// 执行删除动作
        /// </summary>
        protected override void ExDelCommand()
        {
            // Clearing the list also resets the total and the new-event flag, so the prompt reads
            // "0/0" and the alarm stops.
            ObjectControlS.Clear();
            _totalLogCount = 0;
            IsNewEventNotify = false;
            NotifyChange("LogCountPrompt");
        } 
        #endregion

        #endregion

        #region field
        /// <summary>
        /// 实体事件日志管理
        /// </summary>
        private readonly MEventLinkManage _eventLinkM;
        /// <summary>
        /// 闪烁触发器
        /// </summary>
        private readonly DispatcherTimer _shineTimer;
        /// <summary>
        /// 是否有新事件
        /// </summary>
        private bool _isNewEventNotify;
        /// <summary>
        /// 默认日志记录条数
        /// </summary>
        private readonly int _defaultLogCount;
        /// <summary>
        /// 默认声音触发项
        /// </summary>
        private EAPlaySound _playSoundAction;
        /// <summary>
        /// 本地日志项
        /// </summary>
        private EALocalLog _localLogAction;
        /// <summary>
        /// 窗口消息
        /// </summary>
        private EAWinMsg _winMsgAction;
        /// <summary>
        /// 事件过滤
        /// </summary>
        private EventFilterOperator _eventFilterOper;
        /// <summary>
        /// 是否闪烁
        /// </summary>
        private bool _isAlarmShine;
        /// <summary>
        /// 是否打开事件预警窗口
        /// </summary>
        private bool _isOpenPopup;
        /// <summary>
        /// 总事件数
        /// </summary>
        private int _totalLogCount;

        /// <summary>
        /// The property is write-only, and every assignment re-evaluates IsAlarmShine from the flag
        /// and the popup state.
        /// </summary>
        private bool IsNewEventNotify
        {
            set
            {
                _isNewEventNotify = value;
                TestShineNotifyData();
            }
        }

        /// <summary>
        /// The list update and the default actions use separate locks, so neither one blocks the
        /// other.
        /// </summary>
        private readonly object _lockObjLog = new object();
        private readonly object _lockObjDefault = new object();
        #endregion 
        #region event
        /// <summary>
        /// 定时器触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShineTimerTick(object sender, EventArgs e)
        {
            // Fires 5 seconds after the timer is started; because each new log resets Interval and
            // calls Start, shining continues while events keep arriving.
            IsNewEventNotify = false;
            _shineTimer.Stop();            
        }

        /// <summary>
        /// 设置闪烁状态
        /// </summary>
        private void TestShineNotifyData()
        {
            // An open popup always suppresses shine; otherwise IsAlarmShine simply mirrors the
            // new-event flag.
            if (_isOpenPopup)
                IsAlarmShine = false;
            else
            {
                if (_isNewEventNotify)
                    IsAlarmShine = true;
                else
                    IsAlarmShine = false;
            }
        }

        /// <summary>
        /// 事件记录过滤
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EventLinkMEventLogDataNotify(object sender, EventArgs e)
        {
            var mlog = sender as MEventLogData;
            // Test logs skip the filter; any other log is dropped unless TestIsSub accepts its
            // Name.
            if (mlog == null || (!mlog.IsTest && !_eventFilterOper.TestIsSub(mlog.Name)))
                return;
            // The list update is queued at SystemIdle priority, while OnDoDefaultRule below runs
            // immediately on this thread, so actions can fire before the log appears.
            Application.Current.Dispatcher.BeginInvoke(
                new Action<MEventLogData>(OnEventLogNotify),
                DispatcherPriority.SystemIdle, mlog);
            OnDoDefaultRule(mlog);
        }

        /// <summary>
        /// 事件日志通知
        /// </summary>
        /// <param name="mlog"></param>
        public void OnEventLogNotify(MEventLogData mlog)
        {
            lock (_lockObjLog)
            {
                try
                {
                    var detail = mlog.EventDetail;
                    // Appends the entity's NamePath in 【】 to the detail, or ObjName when no entity
                    // matches; this rewrites mlog.EventDetail itself.
                    var mEntityAloc = GlobalSDKData.EntityA.GetEntityByObj(mlog.ObjName);
                    var entityPath = mEntityAloc == null ? mlog.ObjName : mEntityAloc.NamePath;
                    mlog.EventDetail = string.Format("{0}【{1}】", detail, entityPath);
                    var log = new EventLog(mlog);
                    // The newest log goes first and the oldest are trimmed from the end; with a
                    // cap of 200, a count of 201 removes index 200 and leaves 200.
                    ObjectControlS.Insert(0, log);
                    int count = ObjectControlS.Count;
                    while (count > _defaultLogCount)
                    {
                        ObjectControlS.RemoveAt(count - 1);
                        count = ObjectControlS.Count;
                    }
                    IsNewEventNotify = true;
                    //设置闪烁
                    _shineTimer.Interval = TimeSpan.FromSeconds(5);
                    _shineTimer.Start();
                    //但会写入的日志，包括所下发但又超过日志记录条数的日志
                    _totalLogCount++;
                    NotifyChange("LogCountPrompt");
                }
                catch (Exception ex)
                {
                    // Errors are traced and swallowed, so a failure part way through can leave the
                    // list updated without the total or the shine.
                    System.Diagnostics.Trace.TraceError(ex.ToString());
                }
            }
        }
        /// <summary>
        /// 收到子服务发送履指令
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="item"></param>
        public void OnEventLogNotify(Model.VideoShare.Message msg, MNodeInfo item)
        {
            //1、查找事件对应的通道
            MIEntity mEntity = GlobalSDKData.EntityA.GetEntityBydeviceid(msg.Params.DeviceID);
            string entityPath = mEntity.NamePath;
            //2、事件日志处理
            MEventLogData logData = new MEventLogData
            {
                ActionName = "视频分享",
                EventDetail = string.Format("下级【{1}】执行了打开流操作，点位：【{0}】", mEntity.Name, item.Name),
                EntityData = new MEntityData
                {
                    EntityName = mEntity.Name,
                    EntityObjectType = EntityDataTypes.Encoder,
                    IsPTZ = mEntity.IsPTZ,
                    Name = mEntity.Name,
                    ObjName = mEntity.ObjName,
                },
                Name = "视频分享",
                EventTime = msg.Params.ShareTime,
                ObjName = mEntity.ObjName
            };
            // Invoke blocks the caller until the UI thread has run this; unlike the other
            // overload, no filter or _lockObjLog is applied.
            Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    // The list trimming, shine and count steps match the other overload; here the
                    // detail uses {1} for the node name and {0} for the entity name.
                    EventLog log = new EventLog(logData);
                    ObjectControlS.Insert(0, log);
                    int count = ObjectControlS.Count;
                    while (count > _defaultLogCount)
                    {
                        ObjectControlS.RemoveAt(count - 1);
                        count = ObjectControlS.Count;
                    }
                    IsNewEventNotify = true;
                    //设置闪烁
                    _shineTimer.Interval = TimeSpan.FromSeconds(5);
                    _shineTimer.Start();
                    //但会写入的日志，包括所下发但又超过日志记录条数的日志
                    _totalLogCount++;
                    NotifyChange("LogCountPrompt");
                    //触发默认操作
                    OnDoDefaultRule(logData);
                })
            );
        }

        /// <summary>
        /// 执行默认操作
        /// </summary>
        private void OnDoDefaultRule(MEventLogData mlog)
        {
            // EventLogData is assigned and ExAction is called under one lock, so concurrent events
            // cannot swap an action's data between those two steps.
            lock (_lockObjDefault)
            {
                if (_playSoundAction.OpenPlaySound.IsChecked)
                {
                    _playSoundAction.ActionItem.EventLogData = mlog;
                    _playSoundAction.ActionItem.ExAction();
                }
                if (_localLogAction.OpenLocalLog.IsChecked)
                {
                    _localLogAction.ActionItem.EventLogData = mlog;
                    _localLogAction.ActionItem.ExAction();
                }
                //新增窗口消息
                if (_winMsgAction.OpenWinMsg.IsChecked)
                {
                    _winMsgAction.ActionItem.EventLogData = mlog;
                    _winMsgAction.ActionItem.ExAction();
                }
            }
        }
        #endregion
    }
}
