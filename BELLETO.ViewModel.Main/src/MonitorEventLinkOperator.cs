/*
 * Reacts to event-linkage messages from the global event aggregator by driving devices and views
 * for the encoder named in each message. It can open or focus a video window, play on a TV-wall
 * screen, run a timed local recording, move a PTZ camera to a preset, take a series of snapshots,
 * or make an entity node flash. Most handlers look the entity up by object name and act only when
 * it is an encoder. Recordings in progress are kept in a timer-keyed dictionary guarded by a lock,
 * and the monitor module's encoder operator is cached in a static field. InitData must run before
 * messages arrive. CleanData undoes the subscriptions, stops every pending timer and recording,
 * and drops the cached operator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;
using ValroRio.Event;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 事件联动 设备操作
    /// </summary>
    public class MonitorEventLinkOperator
    {
        /// <summary>
        /// Maps each running recording's expiry timer to its record control, so that the timer's
        /// Elapsed handler can find and stop the matching recording. Entries are added when a
        /// recording starts and removed when its timer fires or when CleanData runs.
        /// </summary>
        private static readonly Dictionary<Timer, MIClientRecordControl>
            _eventClientRecordDic = new Dictionary<Timer, MIClientRecordControl>();

        /// <summary>
        /// Guards _eventClientRecordDic. Elapsed runs on a thread-pool thread, while adds and
        /// CleanData run on the publisher's thread.
        /// </summary>
        private static readonly Object _lockObj = new Object();
        

        /// <summary>
        /// Caches the monitor module's encoder operator for the flash handler. It is filled lazily
        /// on the first flash message and reset by RefreshMethod.
        /// </summary>
        private static EntityOperator entityOper = null;
        /// <summary>
        /// 初始化事件联动 后台配置数据
        /// </summary>
        public static void InitData()
        {
            // Every handler is static, so calling InitData twice subscribes the same method twice,
            // and each message would then be handled twice.
            GlobalManager.EventAggreator.GetEvent<EAOpenByWinEvent>().Subscribe(OnEAOpenByWinEvent);
            GlobalManager.EventAggreator.GetEvent<EAOpenByTVWallEvent>().Subscribe(OnEAOpenByTVWallEvent);
            GlobalManager.EventAggreator.GetEvent<EAClientRecordEvent>().Subscribe(OnEAClientRecordEvent);
            GlobalManager.EventAggreator.GetEvent<EAPTZPresetEvent>().Subscribe(OnEAPTZPresetEvent);
            GlobalManager.EventAggreator.GetEvent<EACaptureEvent>().Subscribe(OnEACaptureEvent);
            GlobalManager.EventAggreator.GetEvent<EAEntityShineEvent>().Subscribe(OnMEntityNodeShineEvent);
        }
        /// <summary>
        /// 清理事件联动 后台配置数据
        /// </summary>
        public static void CleanData()
        {
            GlobalManager.EventAggreator.GetEvent<EAOpenByWinEvent>().Unsubscribe(OnEAOpenByWinEvent);
            GlobalManager.EventAggreator.GetEvent<EAOpenByTVWallEvent>().Unsubscribe(OnEAOpenByTVWallEvent);
            GlobalManager.EventAggreator.GetEvent<EAClientRecordEvent>().Unsubscribe(OnEAClientRecordEvent);
            GlobalManager.EventAggreator.GetEvent<EAPTZPresetEvent>().Unsubscribe(OnEAPTZPresetEvent);
            GlobalManager.EventAggreator.GetEvent<EACaptureEvent>().Unsubscribe(OnEACaptureEvent);
            GlobalManager.EventAggreator.GetEvent<EAEntityShineEvent>().Unsubscribe(OnMEntityNodeShineEvent);

            // Runs after the unsubscribes above, so that no new recording can be added to the
            // dictionary while it is being drained.
            lock (_lockObj)
            {
                foreach (var kvp in _eventClientRecordDic)
                {
                    var timer = kvp.Key;
                    // Stopping the timer before stopping the recording keeps Elapsed from firing
                    // later for an entry that is about to be cleared.
                    timer.Stop();
                    var clientRecordControl = kvp.Value;
                    clientRecordControl.StopRecord();
                }
                _eventClientRecordDic.Clear();
            }

            // Also clears the cached encoder operator, so a later InitData starts from a fresh
            // lookup.
            RefreshMethod();
        }
        /// <summary>
        /// 活动监控下的方法刷新
        /// </summary>
        public static void RefreshMethod()
        {
            // Calls CleanData on the cached operator and then forgets it. The next flash message
            // resolves it again from the monitor module.
            if (entityOper != null)
            {
                entityOper.CleanData();
                entityOper = null;
            }
        }
        /// <summary>
        /// 窗特定窗口播放 事件
        /// </summary>
        /// <param name="data"></param>
        private static void OnEAOpenByWinEvent(EAOpenByWinData data)
        {
            MIEntity entityModal = GlobalSDKData.EntityA.GetEntityByObj(data.EntityObjName);
            if (entityModal != null && entityModal.EntityType == EntityTypes.Encoder)
            {
                var encoder = new Entity(entityModal, EntityTypes.Encoder,"");

                // The window search and creation are posted to the UI dispatcher at idle priority,
                // because Application.Current.Windows and new windows must be touched on the UI
                // thread.
                Application.Current.Dispatcher.BeginInvoke(
                   new Action(() =>
                   {
                       foreach (Window win in Application.Current.Windows)
                       {
                           var videoWin = win.DataContext as VideoWin;
                           if (videoWin != null && videoWin.RelationEncoder != null)
                           {
                               // Encoders are compared by HandleString. If a window already shows
                               // this encoder, it is brought to the front and no second window is
                               // opened.
                               if (videoWin.RelationEncoder.HandleString == encoder.HandleString)
                               {
                                   win.Activate();
                                   return;
                               }
                           }
                       }

                       var monWin = new VideoWin();
                       monWin.OpenVideoWin(encoder, VideoWinUseTypes.SimpleRT);

                       // The new window is titled with the encoder's control name and handed to
                       // whoever listens for ShowVideoWinWithCtlEvent, which shows it.
                       var data2 = new WindowData
                       {
                           WinName = encoder.ControlName,
                           DataContext = monWin,
                       };
                       GlobalManager.EventAggreator.GetEvent<ShowVideoWinWithCtlEvent>().Publish(data2);
                   }), DispatcherPriority.ApplicationIdle);
            }
        }
        /// <summary>
        /// 在电视墙上特定屏幕播放 事件
        /// </summary>
        /// <param name="data"></param>
        private static void OnEAOpenByTVWallEvent(EAOpenByTVWallData data)
        {
            MIEntity entityModal = GlobalSDKData.EntityA.GetEntityByObj(data.EntityObjName);
            if (entityModal != null && entityModal.EntityType == EntityTypes.Encoder)
            {
                var encoder = new Entity(entityModal, EntityTypes.Encoder, "");
                // Acts only when the TV-wall module is present in the main menu. Otherwise the
                // message is ignored.
                var control = GlobalBinding.Instance.BindingInstance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
                if (control != null)
                {
                    var layoutInfo = (TVWallLayout)control.TVWallExplorerOper.TVWallLayoutOper.GetObjectControl(data.LayoutHandleStr);
                    if (layoutInfo == null)
                    {
                        return;
                    }

                    var channelInfo = (TVWallScreen)layoutInfo.GetObjectControl(data.ChannelHandleStr);
                    if (channelInfo == null || channelInfo.ObjectControlS.Count == 0)
                    {
                        return;
                    }

                    // ScreenIndex is zero-based. For example, with 4 screens an index of 4 returns
                    // here and an index of 3 opens the last screen.
                    if (channelInfo.ObjectControlS.Count <= data.ScreenIndex)
                    {
                        return;
                    }

                    var screenInfo = (VideoScreen)channelInfo.ObjectControlS[data.ScreenIndex];
                    // Plays the encoder's real-time stream on the chosen screen.
                    screenInfo.OpenVideoWin(encoder, VideoWinUseTypes.RealTime);
                }
            }
        }
        /// <summary>
        /// 开启本地录像 事件
        /// </summary>
        /// <param name="data"></param>
        private static void OnEAClientRecordEvent(EAClientRecordData data)
        {
            // Refuses new recordings once more than 25 are running. With 25 running, one more is
            // still accepted (26 in total); with 26, a message popup is published and nothing is
            // recorded.
            if (_eventClientRecordDic.Count>25)
            {
                var msg = "本机IP连接数达到了\n服务器的限制连接数\n，事件联动本地录像操作已被过滤！";
                GlobalManager.EventAggreator.GetEvent<ShowMsgPopWithTextEvent>().Publish(new MsgPopData()
                {
                    DataContext = msg
                });
            }
            else
            {
                MIEntity entityModal = GlobalSDKData.EntityA.GetEntityByObj(data.EntityObjName);
                if (entityModal != null && entityModal.EntityType == EntityTypes.Encoder)
                {
                    var encoder = new Entity(entityModal, EntityTypes.Encoder, "");
                    // RecordTime is in minutes. For example, 5 becomes TimeSpan(0,5,0), and the
                    // interval is 300000 ms, so the recording runs for about five minutes.
                    var ts = new TimeSpan(0, data.RecordTime, 0);
                    var timer = new Timer();
                    timer.Elapsed += TimersTimerElapsed;
                    timer.Interval = ts.TotalMilliseconds;
                    timer.Enabled = true;

                    var saveDir = GlobalBinding.Instance.SysConfigOper.OptionOper.SaveDirOper.GetDirByType(
                        SaveDirTypes.EventLinkRecord);
                    // Builds a date-time-stamped path in the event-link record folder, named after
                    // the event and the encoder, with an .mbf extension.
                    var filename = saveDir.GetDateTimeFilePath
                        (string.Format("EventLinkRecord_{0}_{1}", data.EventName, encoder.ControlName)) + ".mbf";
                    var clientRecordControl = encoder.EntityItem.ServerRecordA.StartClientRecord(filename);
                    // Only the dictionary insert is done under the lock. The timer is already
                    // running at this point, and Elapsed also takes the lock, so for a short
                    // interval it could fire before the entry exists and would then find nothing
                    // to stop.
                    lock (_lockObj)
                    {
                        _eventClientRecordDic.Add(timer, clientRecordControl);
                    }
                }
            }
        }
        /// <summary>
        /// 开启本地录像 事件 计时器
        /// </summary>
        private static void TimersTimerElapsed(object sender, ElapsedEventArgs e)
        {
            lock (_lockObj)
            {
                var timer = sender as Timer;
                if (timer != null)
                {
                    Action addAction = null;
                    MIClientRecordControl clientRecordControl;
                    // System.Timers.Timer repeats by default, so it is stopped at the first tick
                    // and each recording ends once.
                    timer.Stop();
                    if (_eventClientRecordDic.TryGetValue(timer, out clientRecordControl))
                    {
                        // The entry is removed inside the lock before the recording is stopped, so
                        // CleanData cannot stop the same recording a second time.
                        _eventClientRecordDic.Remove(timer);
                        clientRecordControl.StopRecord();
                        // The finished file is added to the monitor module's local record list on
                        // the UI dispatcher, because Elapsed runs off the UI thread. The lambda
                        // captures clientRecordControl to read the file URL.
                        Application.Current.Dispatcher.BeginInvoke(addAction??
                            (addAction = () =>
                            {
                                var control = GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage] as MonitorManageContent;
                                if (control!=null)
                                    control.LocalRecordOper.AddRecordToList(clientRecordControl.Record.FileUrl, "联动录像");
                            }));
                    }
                }
            }
        }
        /// <summary>
        /// PTZ预置位调用 事件
        /// </summary>
        /// <param name="data"></param>
        private static void OnEAPTZPresetEvent(EAPTZPresetData data)
        {
            MIEntity entityModal = GlobalSDKData.EntityA.GetEntityByObj(data.EntityObjName);
            // Only PTZ-capable encoders are moved.
            if (entityModal != null && entityModal.EntityType == EntityTypes.Encoder && entityModal.IsPTZ)
            {
                var encoder = new Entity(entityModal, EntityTypes.Encoder, "");
                // PresetIndex is one-based. For example, with 8 presets an index of 8 maps to
                // element 7, and an index of 9 returns here.
                if (data.PresetIndex > encoder.EncoderCtrl.PresetInfoOper.ObjectControlS.Count)
                    return;
                var preset = (PTZPreset)encoder.EncoderCtrl.PresetInfoOper.ObjectControlS[data.PresetIndex - 1];
                if (preset != null)
                    preset.EventDoGotoPreset();
            }
        }
        /// <summary>
        /// 事件抓拍 事件
        /// </summary>
        /// <param name="data"></param>
        private static void OnEACaptureEvent(EACaptureData data)
        {
            MIEntity entityModal = GlobalSDKData.EntityA.GetEntityByObj(data.EntityObjName);
            if (entityModal == null) return;
            // Unlike the other handlers, this one checks only that the entity exists, not its
            // type, before wrapping it as an encoder.
            var encoder = new Entity(entityModal, EntityTypes.Encoder, "");
            // Takes CaptureNum snapshots and blocks the calling thread for IntervalTime seconds
            // after each one, including the last. For example, 3 captures with an interval of 2
            // hold the thread for about 6 seconds.
            for (int i = 0; i < data.CaptureNum; i++)
            {
                // ExCapture takes the event name from Remark to build the file name, so Remark is
                // set before each capture.
                encoder.EntityItem.Remark = data.EventName;
                ExCapture(encoder);
                System.Threading.Thread.Sleep(data.IntervalTime * 1000);
            }
        }
        /// <summary>
        /// 事件抓拍 执行动作
        /// </summary>
        /// <param name="obj"></param>
        private static void ExCapture(object obj)
        {
            // Accepts object and ignores anything that is not an Entity.
            var data = obj as Entity;
            if (data != null)
            {
                var saveDir = GlobalBinding.Instance.SysConfigOper.OptionOper.SaveDirOper.GetDirByType(
                    SaveDirTypes.EventLinkCapture);
                var filename = saveDir.GetDateTimeFilePath
                        (string.Format("EventLinkCapture_{0}_{1}", data.EntityItem.Remark, data.ControlName)) + ".mbf";

                // An operator log entry is written only when the capture succeeds.
                if (data.EntityItem.EncoderCtrl.Capture(filename))
                {
                    //日志记录
                    var logInfo = new MAInsertServerOperatorLogInfo()
                    {
                        type = 701,
                        time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        server = GlobalSDKData.EntityA.HostServer.LoginInfo.ServerIP,
                        userName = GlobalSDKData.EntityA.HostServer.LoginInfo.UserName,
                        level = GlobalSDKData.EntityA.HostServer.LoginInfo.UserLevel,
                        opt1 = data.EntityItem.ObjName,
                        clientType = "5",
                        client = GlobalVMData.LocalIPAddress
                    };
                    // The log record, with type code 701 and the current login's server, user and
                    // level, is serialized to JSON and sent as an operator server log.
                    var logInfoJson = SerializeCom.JsonSerialize(logInfo, typeof(MAInsertServerOperatorLogInfo));
                    GlobalSDKData.ServerLogA.AddServerLog(ServerLogType.Operator, logInfoJson);
                }
            }
        }
        /// <summary>
        /// Marks the entity named in the message as flashing in the monitor module's encoder tree.
        /// It does nothing if the module or the node is not found.
        /// </summary>
        private static void OnMEntityNodeShineEvent(EAEntityShineData data)
        {
            if (entityOper == null)
            {
                var control = GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage] as MonitorManageContent;
                if (control != null)
                {
                    entityOper = control.EncoderOper;
                }
            }
            if (entityOper != null)
            {
                ObjectControl tmpDriveServerEntity;
                entityOper.ObjectControlsDic.TryGetValue(data.EntityObjName, out tmpDriveServerEntity);
                // IsShine is set only when it is currently false, so repeated messages do not
                // reassign it.
                if (tmpDriveServerEntity != null)
                    if (!tmpDriveServerEntity.IsShine)
                        tmpDriveServerEntity.IsShine = true;
            }
        }
    }
}
