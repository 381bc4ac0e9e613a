/*
 * Manages one recorded-video download in a download list. It starts or resumes the download
 * through the server record assist, tracks its progress on a background polling loop, and exposes
 * status, elapsed time and percent to the bound view. The parent DownloadOperator owns the queue.
 * StartDownloadCmd either starts this item or marks it Waiting while another item is Downloading.
 * Completion, cancel, error and disk-full stops report back through the parent's
 * DownloadCompleteAndGotoNext or StopAllDownload. TimeInitData starts a thread that calls OnTimer
 * every 500 ms and a one-second timer that refreshes the bindings. Refresh reads the controller's
 * IsEnd and IsErrorStop flags to decide when OnDownloaded ends the download.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using BELLETO.ViewModel.Base;
using BELLETO.Model.ISDK;
using System.Windows;
using BELLETO.Model.Data;
using BELLETO.Model.Common;
using System.Timers;
using System.IO;
using System.Threading;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
    public class DownloadControl : ObjectControl
    {
        /// <summary>
        /// The record being downloaded. Status is stored on this record rather than in a field of
        /// the control, so DownloadStatusType reads and writes straight through to it.
        /// </summary>
        MDownloadRecord _downloadRecordItem;
        private readonly MIServerRecordAssist _serverRecordA;
        /// <summary>
        /// Stays null until StartDownload gets a controller from the server. Every progress
        /// property returns zero or a placeholder while it is null.
        /// </summary>
        private MIDownloadRecordControl _downloadRecordCtrl;
        /// <summary>
        /// Set once per fresh start from the controller's TotalLength, which is read as
        /// milliseconds and turned into ticks.
        /// </summary>
        private TimeSpan _totalTime;
        private MAInsertServerOperatorLogInfo MInsertLogInfo;
        /// <summary>
        /// Replaced with a new wrapper each time a download starts or resumes, so the view must
        /// re-read StreamInfoCtrl afterwards.
        /// </summary>
        private StreamInfoControl _streamInfoCtrl;
        private ICommand _downloadManageCmd;
        private ICommand _startDownloadCmd;
        private ICommand _cancleDownloadCmd;
        private ICommand _browserCmd;
        private ICommand _playCmd;
        private ICommand _delCmd;
        /// <summary>
        /// Background thread running ThreadTime. Stopping the polling means aborting it, and
        /// TimeInitData builds a new one because a thread cannot be started twice.
        /// </summary>
        private Thread _playTimer;
        /// <summary>
        /// Used only to refresh the view once a second. It is created on the first start and
        /// re-enabled on each later start after OnDownloaded stops it.
        /// </summary>
        private System.Timers.Timer _displayTimer;

        public MDownloadRecord DownloadRecordItem
        {
            get { return _downloadRecordItem; }
            set { _downloadRecordItem = value; }
        }

        //是否有信息窗口问询“下载失败”，重试还是取消
        bool InfoWindowIsShow = false;
        /// <param name="recordA">底层录像AP接口</param>
        /// <param name="downloadRecordItem">要下载的录像数据</param>
        public DownloadControl(MIServerRecordAssist recordA, MDownloadRecord downloadRecordItem)
        {
            _serverRecordA = recordA;
            _downloadRecordItem = downloadRecordItem;
        }

        /// <summary>
        /// 录像的存储位置
        /// </summary>
        public string FilePath
        {
            get { return _downloadRecordItem.FilePath; }
        }

        public string DownloadName
        {
            get { return Path.GetFileName(FilePath); }
        }

        /// <summary>
        /// Only ever assigned inside the DownLoadFileState getter, so it stays null until a
        /// completed download's file is found missing.
        /// </summary>
        string _downLoadFileState;

        public string DownLoadFileState
        {
            get
            {
                // Only completed items are checked against the disk. Once the deleted text is set
                // it is kept, even if a file later appears at the same path.
                if (DownloadStatusType == DownloadStatusTypes.Completed)
                {
                    if (!File.Exists(_downloadRecordItem.FilePath))
                        _downLoadFileState = "已删除";
                }
                return _downLoadFileState;
            }
        }

        /// <summary>
        /// 录像开始时间
        /// </summary>
        public DateTime BeginDateTime
        {
            get { return _downloadRecordItem.BeginDateTime; }
        }

        /// <summary>
        /// 录像结束时间
        /// </summary>
        public DateTime EndDateTime
        {
            get { return _downloadRecordItem.EndDateTime; }
        }


        public DownloadStatusTypes DownloadStatusType
        {
            get { return _downloadRecordItem.DownloadStatusType; }
            set
            {
                _downloadRecordItem.DownloadStatusType = value;
                // The new status is written to the record first, then NotifyChange lets bound
                // views re-read DownloadMsg and the other status-dependent properties.
                NotifyChange();
            }
        }

        public string DownTimeMsg
        {
            get
            {
                if(null == _downloadRecordCtrl)
                    return "0/--";
                // Shows elapsed/total time, for example CurrentTime 00:01:05 and a ten-minute
                // total give "00:01:05/00:10:00". The hh specifier shows only the hours part of
                // each TimeSpan, so whole days are not shown.
                return string.Format("{0:hh\\:mm\\:ss}/{1:hh\\:mm\\:ss}", _downloadRecordCtrl.CurrentTime, _totalTime);
            }
        }

        public double TotalLength
        {
            get
            {
                if (null == _downloadRecordCtrl)
                    return 0;
                return _downloadRecordCtrl.TotalLength;
            }
        }

        public double CurrentLength
        {
            get
            {
                if (null == _downloadRecordCtrl)
                    return 0;
                return _downloadRecordCtrl.CurrentLength;
            }
        }

        public int DownPos
        {
            get
            {
                if (null == _downloadRecordCtrl)
                    return 0;
                // Integer percent, truncated toward zero. For example, CurrentLength 250 with
                // TotalLength 1000 gives 25, and 999 of 1000 gives 99.
                return (int)(_downloadRecordCtrl.CurrentLength * 100 / _downloadRecordCtrl.TotalLength);
            }
        }

        /// <summary>
        /// 视频信息控制
        /// </summary>
        public StreamInfoControl StreamInfoCtrl
        {
            get { return _streamInfoCtrl; }
        }

        public string DownloadMsg
        {
            get
            {
                // Maps each status to its display text. This text also becomes the pop-up window
                // name when a download finishes, and unknown values give an empty string.
                switch (DownloadStatusType)
                {
                    case DownloadStatusTypes.Waiting:
                        return "等待下载";
                    case DownloadStatusTypes.Downloading:
                        return "下载中";
                    case DownloadStatusTypes.Error:
                        return "下载异常";
                    case DownloadStatusTypes.Cancle:
                        return "下载取消";
                    case DownloadStatusTypes.Completed:
                        return "下载完成";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// 下载管理的命令
        /// </summary>
        public ICommand DownloadManageCmd
        {
            get
            {
                if (null == _downloadManageCmd)
                    _downloadManageCmd = new DelegateCommand(
                        p => 
                        {
                            // Hands the command to the parent's ControlCommand. It depends on
                            // ParentObject being a DownloadOperator.
                            var parent = this.ParentObject as DownloadOperator;
                            parent.ControlCommand.Execute(null);
                        });
                return _downloadManageCmd;
            }
        }

        /// <summary>
        /// 开始下载
        /// </summary>
        public ICommand StartDownloadCmd
        {
            get
            {
                if (null == _startDownloadCmd)
                    _startDownloadCmd = new DelegateCommand(p => OnStartDownloadCmd());
                return _startDownloadCmd;
            }
        }


        /// <summary>
        /// Queueing rule: an item starts at once only when nothing in the parent's list is
        /// Downloading; otherwise it is just marked Waiting.
        /// </summary>
        private void OnStartDownloadCmd()
        {
            //下载管理的相关控制
            var dlCtrl = this.ParentObject as DownloadOperator;
            //防止不能排队
            if (!dlCtrl.DownloadList.Contains(this))
                dlCtrl.DownloadList.Add(this);
            //判断之前的列表中是否有下载条目
            var hasStarting = dlCtrl.DownloadList.Exists(p => p.DownloadStatusType ==  DownloadStatusTypes.Downloading);
            // The parent's IsStartDownloading flag is cleared whenever no listed item is actually
            // Downloading, so the flag blocks a start only while some item really is downloading.
            if (!hasStarting)        
                dlCtrl.IsStartDownloading = false;
            //立刻下载
            if (!dlCtrl.IsStartDownloading)//没有任务在下载中
            {
                // A file that is open in the local player is not downloaded into. The parent flag
                // is left unset, so another item can still start.
                if (IsFilePlaying(this.FilePath))
                {
                    MessageBox.Show("录像正在播放！请先关闭播放窗口，然后再试！", "警告");
                    return;
                }

                dlCtrl.IsStartDownloading = true;
                StartDownload();
            }
            else if (dlCtrl.IsStartDownloading)//下载中的任务
            {
                // Waiting items are not started here.
                DownloadStatusType = DownloadStatusTypes.Waiting;
            }

        }

        /// <summary>
        /// 取消下载的命令
        /// </summary>
        public ICommand CancleDownloadCmd
        {
            get
            {
                if (null == _cancleDownloadCmd)
                    _cancleDownloadCmd = new DelegateCommand(p => ExCancleDownloadCmd(false));
                return _cancleDownloadCmd;
            }
        }

        /// <summary>
        /// Only a Downloading item goes through OnDownloaded; any other state is simply marked
        /// Cancle. The method name "ExCancleDownloadCmd" makes OnDownloaded suspend rather than
        /// stop, whether isProceed is true or false, so the controller is kept for a later resume.
        /// </summary>
        private void ExCancleDownloadCmd(bool isProceed)
        {
            if (DownloadStatusType == DownloadStatusTypes.Downloading)
                OnDownloaded(isProceed, "ExCancleDownloadCmd");

            // Cancle together with an existing controller is the state that StartDownload treats
            // as resumable through ContinueDownload.
            DownloadStatusType = DownloadStatusTypes.Cancle;
        }

        /// <summary>
        /// 取消下载的命令
        /// </summary>
        public void OnCancleDownloadCmd()
        {
            // Public entry used from outside the view's command binding. It takes the same suspend
            // path as the cancel command.
            ExCancleDownloadCmd(true);
        }

        public ICommand BrowserCmd
        {
            get
            {
                if (null == _browserCmd)
                    _browserCmd = new DelegateCommand(p => ExBrowserCmd());
                return _browserCmd;
            }
        }

        //在浏览器中选中Record文件
        private void ExBrowserCmd()
        {
            if (!System.IO.File.Exists(FilePath))
            {
                MessageBox.Show(Application.Current.MainWindow, "录像文件存储异常，找不到指定的文件:" + FilePath);
                return;
            }
            System.Diagnostics.ProcessStartInfo psi =
                    new System.Diagnostics.ProcessStartInfo("Explorer.exe");
            // The "/e,/select," arguments make Explorer open the containing folder with the record
            // file highlighted.
            psi.Arguments = "/e,/select," + FilePath;
            psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
            System.Diagnostics.Process.Start(psi);
        }

        /// <summary>
        /// 播放录像
        /// </summary>
        public ICommand PlayCmd
        {
            get
            {
                if (null == _playCmd)
                    _playCmd = new DelegateCommand(p => ExPlayRecordCmd());
                return _playCmd;
            }
        }

        /// <summary>
        /// Playback needs the file on disk and refuses while the item is Downloading. It is handed
        /// to the monitor module's local player, and nothing happens if that module is not a
        /// MonitorManageContent.
        /// </summary>
        private void ExPlayRecordCmd()
        {
            if (!File.Exists(FilePath))
            {
                MessageBox.Show("无法播放，找不到指定的文件:\n" + FilePath);
                return;
            }

            if (DownloadStatusType == DownloadStatusTypes.Downloading)
            {
                MessageBox.Show("文件正在下载中！暂时不能播放！", "警告");
                return;
            }

            var monitorM = GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage] as MonitorManageContent;
            if (null != monitorM)
                monitorM.LocalRecordOper.PlayReocrdByPath(FilePath);
        }


        public ICommand DelCmd
        {
            get
            {
                if (null == _delCmd)
                    _delCmd = new DelegateCommand(p => ExDelCommand());
                return _delCmd;
            }
        }

        /// <summary>
        /// Removal order: stop an active download first, then remove the item from the parent's
        /// queue, from its displayed items and from its saved records, and finally delete the file.
        /// A failed delete is only reported; the item stays removed from the lists.
        /// </summary>
        private void ExDelCommand()
        {
            //1.下载管理的相关控制
            var dlCtrl = this.ParentObject as DownloadOperator;
            //2.如果在下载
            if (DownloadStatusType == DownloadStatusTypes.Downloading)
                OnDownloaded(false, "ExDelCommand");
            //3.列表中的相关控制
            if (dlCtrl.DownloadList.Contains(this))
                dlCtrl.DownloadList.Remove(this);

            //4.界面控制进行控制
            dlCtrl.ObjectControlS.Remove(this);
            //5.保存的相关控制
            dlCtrl.RemoveSave(_downloadRecordItem);
            //6.最后存储的文件
            if (System.IO.File.Exists(_downloadRecordItem.FilePath))
            {
                try
                {
                    System.IO.File.Delete(_downloadRecordItem.FilePath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("录像文件删除失败:\n" + _downloadRecordItem.FilePath + "\n" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Finishes a download. The methodName string chooses the behaviour: "ExCancleDownloadCmd"
        /// suspends, a true isCanceled stops, and everything else tries a normal stop. Every branch
        /// stops the streaming info timer and aborts the polling thread. When called from Refresh,
        /// it runs on that polling thread.
        /// </summary>
        private void OnDownloaded(bool isCanceled, string methodName)
        {
            if (null != _downloadRecordCtrl)
            {
                if (null != _displayTimer)
                    _displayTimer.Stop();
                if (methodName.Equals("ExCancleDownloadCmd"))
                {
                    // Suspending keeps the controller's progress, so StartDownload can later
                    // resume it through ContinueDownload.
                    _downloadRecordCtrl.SuspendDownload();
                    _streamInfoCtrl.StopTimer();
                    _playTimer.Abort();
                }
                else if (isCanceled)
                {
                    _downloadRecordCtrl.StopRecord();
                    _streamInfoCtrl.StopTimer();
                    _playTimer.Abort();
                }
                else 
                {
                    if (isCanceled)
                        return;

                    //正确完成信息
                    if (_downloadRecordCtrl.StopRecord())
                    {

                        MInsertLogInfo = new MAInsertServerOperatorLogInfo
                            {
                                type = 315, //下载设备视频
                                time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                server = GlobalSDKData.EntityA.HostServer.LoginInfo.ServerIP,
                                userName = GlobalSDKData.EntityA.HostServer.LoginInfo.UserName,
                                level = GlobalSDKData.EntityA.HostServer.LoginInfo.UserLevel,
                                opt1 = string.Format("{0}录像 {1:yyyy-MM-dd HH:mm:ss}---{2:yyyy-MM-dd HH:mm:ss}", _serverRecordA.RelationEncoder.ObjName, BeginDateTime, EndDateTime),
                                clientType = "5",             //客户端类型 5=WIN
                                client = GlobalVMData.LocalIPAddress
                            };

                        string jsonStr = SerializeCom.JsonSerialize(MInsertLogInfo, typeof(MAInsertServerOperatorLogInfo));
                        bool resultBool = GlobalSDKData.ServerLogA.AddServerLog(ServerLogType.Operator, jsonStr);
                        
                        //录播放信息
                        _streamInfoCtrl.StopTimer();
                       
                    }
                    else
                    {
                        //用户或系统触发结束的,列表中要清楚自身标识，但是文件列表不清除
                        _streamInfoCtrl.StopTimer();
                        _playTimer.Abort();
                        return;
                    }
                    //本地信息录制
                    var p = ParentObject as DownloadOperator;
                    // The parent is told to move on before this item's own status is updated
                    // below.
                    p.DownloadCompleteAndGotoNext(this);
                    //内部信息录制
                    if (DownloadStatusType == DownloadStatusTypes.Downloading)
                    {

                        // From Refresh, the file is added to the local records and then marked
                        // Completed. From ExDelCommand, it is marked Completed only. From other
                        // callers, it is marked Completed and then added to the local records.
                        if (methodName != "Refresh")
                        {
                            if (methodName != "ExDelCommand")
                            {
                                if (methodName == "ExCancleDownloadCmd")
                                {
                                    DownloadStatusType = DownloadStatusTypes.Cancle;
                                }
                                else
                                {
                                    DownloadStatusType = DownloadStatusTypes.Completed;

                                    AddLocalRecord();

                                }
                            }
                            else
                            {
                                DownloadStatusType = DownloadStatusTypes.Completed;
                            }
                        }
                        else
                        {

                            AddLocalRecord();

                            DownloadStatusType = DownloadStatusTypes.Completed;
                        }
                        // The pop-up, built from this item and its status text, is published only
                        // when the download window is not already shown.
                        if (!GlobalBinding.Instance.BindingInstance.SysConfigOper.DownloadOper.IsWinShow)
                        {
                            var msgInfo = new MsgPopData
                            {
                                WinName = DownloadMsg,
                                RefStr = "DownloadEndTipCtl",
                                DataContext = this,
                                ShowTime = 10
                            };

                            GlobalManager.EventAggreator.GetEvent<ShowMsgPopWithCtlEvent>().Publish(msgInfo);
                        }
                    }
                    GlobalManager.bDDFlag = false;
                    // When reached from Refresh, this is the polling thread aborting itself, so
                    // nothing after this call runs on that path.
                    _playTimer.Abort();
                }
            }
        }

        private void AddLocalRecord()
        {
            // The end of a download is seen on its timer thread; the local records' list is the UI thread's.
            Application.Current.Dispatcher.Invoke(new Action(() => AddLocalRecord(FilePath)));
        }

        /// <summary>
        /// Adds a finished or split-off file to the monitor module's local record list under the
        /// encoder's Name. Nothing happens if the module is not a MonitorManageContent.
        /// </summary>
        private void AddLocalRecord( string filePath)
        {
            var p = GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage] as MonitorManageContent;
            if (null != p)
                p.LocalRecordOper.AddRecordToList(filePath, _serverRecordA.RelationEncoder.Name);
        }

        //检查网络连接，如果连不上则
        private bool DisconnectionOperation()
        {
            // Acts only for a download that has not ended and is flagged IsErrorStop. It returns
            // true when the retry prompt was shown and false otherwise.
            if(!_downloadRecordCtrl.IsEnd)
            {
                if(_downloadRecordCtrl.IsErrorStop)
                {
                    bool isReset = false;
                    // While this flag is set, Refresh does not call OnDownloaded, so an open
                    // prompt is not overtaken by the normal finish path.
                    InfoWindowIsShow = true;
                    _playTimer.Abort();
                    _streamInfoCtrl.StopTimer();
                    // Invoke blocks the calling thread until the user answers on the UI thread, so
                    // isReset holds the answer by the next line.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (MessageBox.Show("文件下载失败！是否重试？", "录像下载-提示", MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
                        {
                            isReset = true;
                        }
                        else
                        {
                            isReset = false;
                        }
                    }));
                    if(isReset)
                    {
                        InfoWindowIsShow = false;        
                        if (!_downloadRecordCtrl.ContinueDownload(_serverRecordA.RelationEncoder, _downloadRecordItem.LevelID))
                        {
                            // Each failed resume asks again, for example two failures followed by
                            // a success give three prompts before returning true.
                            return DisconnectionOperation();
                        }
                        else
                        {
                            _downloadRecordCtrl.IsErrorStop = false;
                            // A successful resume rebuilds the stream wrapper and restarts both
                            // timers, the same way StartDownload resumes a cancelled item.
                            _streamInfoCtrl = new StreamInfoControl(_downloadRecordCtrl.StreamInfoCtrl);
                            DownloadStatusType = DownloadStatusTypes.Downloading;
                            TimeInitData();
                            return true;
                        }
                        
                    }
                    else
                    {
                        InfoWindowIsShow = false;
                        _downloadRecordCtrl.IsErrorStop = false;
                        // Declining the retry stops the recording, marks the item Cancle and hands
                        // the queue to the next item.
                        _downloadRecordCtrl.StopRecord();
                        _streamInfoCtrl.StopTimer();
                        DownloadStatusType = DownloadStatusTypes.Cancle;
                        _playTimer.Abort();
                        var p = this.ParentObject as DownloadOperator;
                        p.DownloadCompleteAndGotoNext(this);
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        private void TimeInitData()
        {
            ////启动timer线程
            if(null == _playTimer || (_playTimer.ThreadState & System.Threading.ThreadState.Unstarted) == 0)
            {
                _playTimer = new Thread(ThreadTime);
                _playTimer.SetApartmentState(ApartmentState.STA);
                // Being a background thread, the polling loop does not keep the process alive on
                // exit.
                _playTimer.IsBackground = true;
            }
            _playTimer.Start();


            //系统提供的Timer是在其他线程进行执行的，和用Thread机制一样的机制
            //而WPF窗口中一切属性都执行于主线程  
            if (null == _displayTimer)
            {
                //启动Timer主要是为了将页面上显示的时间跟着走起来
                _displayTimer = new System.Timers.Timer(1000);
                // The handler is attached only when the timer is first created, so restarts do not
                // stack extra handlers.
                _displayTimer.Elapsed += new ElapsedEventHandler((x, y) =>
                {
                    // Application.Current is checked because the timer can fire while the
                    // application is shutting down.
                    if (Application.Current != null)
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            NotifyChange();
                        }));
                });
                _displayTimer.Enabled = true;
            }
            // This also re-enables a timer created earlier and stopped by OnDownloaded.
            _displayTimer.Enabled = true;
        }

        private void ThreadTime()
        {
            // The loop has no exit of its own; it ends only when _playTimer is aborted.
            while (true)
            {
                OnTimer(null, null);
                System.Threading.Thread.Sleep(500);
            }
        }

        #region 秒表函数
        /// <summary>
        /// 实现录像下载的过程
        /// </summary>
        public void OnTimer(Object source, ElapsedEventArgs e)
        {
            //判断是否下载完成
            if (null != _downloadRecordCtrl)
            {
                //处理进度条
                _downloadRecordCtrl.GetSetCurrentInfo();
                //存储空间的相关
                if (_downloadRecordCtrl.IsErrorPause)
                {
                    // ShowDiskFullInfos returns false on every path, so the pause flag is always
                    // cleared once the user has answered.
                    if (!ShowDiskFullInfos())
                    {
                        _downloadRecordCtrl.IsErrorPause = false;
                    }
                }
            }
            //刷新下载状态
            Refresh();
        }

        private void Refresh()
        {
            // Each poll overwrites IsErrorStop with the host server's connection state, replacing
            // whatever the controller set.
            if (!GlobalSDKData.EntityA.HostServer.IsConnected)
            {
                _downloadRecordCtrl.IsErrorStop = true;
            }
            else
            {
                _downloadRecordCtrl.IsErrorStop = false;
            }

            if (null != _downloadRecordCtrl)
            {
                if (_downloadRecordCtrl.IsErrorStop && !InfoWindowIsShow)
                {
                    // While disconnected, a partial download keeps polling. If the byte counts
                    // already show it complete, for example 1000 of 1000, it is finished as though
                    // it had ended.
                    if (CurrentLength < TotalLength)
                    {
                    }
                    else
                    {
                        OnDownloaded(false, "Refresh");
                    }
                }
                else if (_downloadRecordCtrl.IsEnd)
                {
                    OnDownloaded(false, "Refresh");
                }
                else
                {
                    //播放器正常播放
                }
            }
        }

        /// <summary>
        /// Asks on the UI thread and blocks the polling thread until answered. "Yes" with still no
        /// space asks again; "No" stops this download and every other download through the parent.
        /// </summary>
        private bool ShowDiskFullInfos()
        {
            bool nret = false;
            if (null != Application.Current)
            {
                MessageBoxResult result = MessageBoxResult.Yes;
                Application.Current.Dispatcher.Invoke(new Action(
                    () =>
                    {
                        result = MessageBox.Show("磁盘空间不足，请清理磁盘后点击“是”继续下载，\r\n或“否”终止本次下载。",
                                      "磁盘空间不足",
                                      MessageBoxButton.YesNo,
                                      MessageBoxImage.Error);
                        if (result == MessageBoxResult.Yes)
                        {
                            if (!_downloadRecordCtrl.IsHasDiskSpace)
                            {
                                nret = ShowDiskFullInfos();
                            }
                            else
                            {
                                nret = false;
                            }
                        }
                        else
                        {
                            _downloadRecordCtrl.StopRecord();
                            _streamInfoCtrl.StopTimer();
                            _playTimer.Abort();
                            var p = this.ParentObject as DownloadOperator;
                            p.StopAllDownload();
                            nret = false;
                        }
                    }));
            }
            return nret;
        }

        #endregion


        #region 开始下载录像
        /// <summary>
        /// 开始下载录像
        /// </summary>
        public void StartDownload()
        {
            var dlCtrl = this.ParentObject as DownloadOperator;
            // A cancelled item that already has a controller is resumed in place; all other items
            // get a fresh server download.
            if (null != _downloadRecordCtrl && DownloadStatusType == DownloadStatusTypes.Cancle)
            {
                if (_downloadRecordCtrl.ContinueDownload(_serverRecordA.RelationEncoder, _downloadRecordItem.LevelID))
                {
                    _downloadRecordCtrl.IsErrorStop = false;
                    _streamInfoCtrl = new StreamInfoControl(_downloadRecordCtrl.StreamInfoCtrl);
                    DownloadStatusType = DownloadStatusTypes.Downloading;
                    TimeInitData();
                }
                else
                {
                    // A failed resume marks the item Error and passes the queue on, so one failure
                    // does not stall the list.
                    DownloadStatusType = DownloadStatusTypes.Error;
                    dlCtrl.DownloadCompleteAndGotoNext(this);
                }
            }
            else
            {
                MManageServerRecordInfo downInfo = new MManageServerRecordInfo
                {
                    RelationEncoder = _serverRecordA.RelationEncoder,
                    LevelID = _downloadRecordItem.LevelID,
                    BeginDateTime = BeginDateTime,
                    EndDateTime = EndDateTime,
                    BeginPlayTime = BeginDateTime,
                    EndPlayTime = EndDateTime
                };
                _downloadRecordCtrl = _serverRecordA.DownloadRecord(downInfo, FilePath);
                // A returned controller with LevelID -20035 is treated as a missing download
                // permission. A null controller means the server has no recording for that time.
                // Both cases mark the item Error and advance the queue.
                if (null != _downloadRecordCtrl && _downloadRecordCtrl.LevelID == -20035)
                {
                    string restr = "您无录像下载权限，请联系配置管理员！";
                    GlobalManager.EventAggreator.GetEvent<ShowMsgPopWithTextEvent>().Publish(
                        new MsgPopData { DataContext = restr });
                    DownloadStatusType = DownloadStatusTypes.Error;
                    dlCtrl.DownloadCompleteAndGotoNext(this);
                }
                else if (null == _downloadRecordCtrl)
                {
                    string restr = "服务器上无此时刻的录像文件\n" + DownloadName;
                    GlobalManager.EventAggreator.GetEvent<ShowMsgPopWithTextEvent>().Publish(
                        new MsgPopData { DataContext = restr });
                    DownloadStatusType = DownloadStatusTypes.Error;
                    dlCtrl.DownloadCompleteAndGotoNext(this);
                }
                else
                {
                    //begin file truncated
                    _downloadRecordCtrl.OnFileTruncationActive += _downloadRecordCtrl_OnFileTruncationActive;
                    //end file truncated
                    MInsertLogInfo = new MAInsertServerOperatorLogInfo
                        {
                            type = 314, //下载设备视频
                            time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                            server = GlobalSDKData.EntityA.HostServer.LoginInfo.ServerIP,
                            userName = GlobalSDKData.EntityA.HostServer.LoginInfo.UserName,
                            level = GlobalSDKData.EntityA.HostServer.LoginInfo.UserLevel,
                            opt1 = _serverRecordA.RelationEncoder.ObjName + "录像 " + this.BeginDateTime.ToString("yyyy-MM-dd HH:mm:ss") + "---" + this.EndDateTime.ToString("yyyy-MM-dd HH:mm:ss"),
                            clientType = "5",             //客户端类型 5=WIN
                            client = GlobalVMData.LocalIPAddress
                        };

                    string jsonStr = SerializeCom.JsonSerialize(MInsertLogInfo, typeof(MAInsertServerOperatorLogInfo));
                    bool resultBool = GlobalSDKData.ServerLogA.AddServerLog(ServerLogType.Operator, jsonStr);
                    //封装 StreamInfoControl
                    _streamInfoCtrl = new StreamInfoControl(_downloadRecordCtrl.StreamInfoCtrl);
                    // For example, a TotalLength of 600000 gives 6,000,000,000 ticks, which is 10
                    // minutes. The fraction is dropped before multiplying.
                    _totalTime = new TimeSpan((long)_downloadRecordCtrl.TotalLength * 10000);
                    DownloadStatusType = DownloadStatusTypes.Downloading;

                    TimeInitData();
                }
            }
        }

        /// <summary>
        /// 继续上次中断的下载
        /// </summary>
        private void ContinueDownload()
        {
            MManageServerRecordInfo downInfo = new MManageServerRecordInfo
            {
                RelationEncoder = _serverRecordA.RelationEncoder,
                LevelID = _downloadRecordItem.LevelID,
                BeginDateTime = BeginDateTime,
                EndDateTime = EndDateTime,
                BeginPlayTime = BeginDateTime,
                EndPlayTime = EndDateTime
            };
            var dlCtrl = this.ParentObject as DownloadOperator;

            _serverRecordA.ContinueDownloadRecord(downInfo, _downloadRecordCtrl, FilePath);
        }

        /// <summary>
        /// The handler runs synchronously on the UI thread, so the raising thread waits until the
        /// record has been added.
        /// </summary>
        void _downloadRecordCtrl_OnFileTruncationActive(string obj)
        {
            //add record file
            Application.Current.Dispatcher.Invoke(new Action(
                () =>
                {
                    AddLocalRecord(obj);
                }));
        }
        #endregion


        #region 判断一录像是否在播放中

        /// <summary>
        /// 判断文件是否在播放中
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool IsFilePlaying(string filePath)
        {
            // A file counts as playing only when the play list holds an entry equal to the path
            // under ==, so the path must be given in the same form.
            var fi = GlobalVMData.LocalRecordPlayList.Find(
                f =>
                {
                    return f == filePath;
                });
            return null == fi ? false : true;
        }

        #endregion
    }
}
