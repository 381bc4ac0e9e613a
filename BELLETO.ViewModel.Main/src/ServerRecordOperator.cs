/*
 * Queries recorded video for one encoder entity over a chosen time window and shows the results as
 * ServerRecord items in ObjectControlS. The query command first clears the shared record list and
 * checks the window, then runs the query on a background delegate under a lock. Update events from
 * the record assist are sent to the UI dispatcher, which adds the items. When the query finishes,
 * the assist's record list becomes GlobalVMData.CurrentRecordList and a completion event fires.
 * The download commands turn that shared list into entries on the global download manager. The
 * front-device flag and the last send-to-wall play range are kept in GlobalVMData, so every
 * instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using BELLETO.ViewModel.Base;
using BELLETO.Model.ISDK;
using BELLETO.Model.Data;
using BELLETO.Model.Common;
using System.Windows;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
    #region ServerRecordOperator

    /// <summary>
    /// ObjectControlS, inherited from OperatorControl, is the collection a query fills; its count
    /// decides when the level search stops and whether the playback switch menu is enabled.
    /// </summary>
    public class ServerRecordOperator : OperatorControl
    {
        /// <summary>
        /// Encoder entity whose ServerRecordA runs the queries and whose ControlName is put into
        /// download file names.
        /// </summary>
        protected Entity _relationEncoder;
        /// <summary>
        /// 关联编码器
        /// </summary>
        public Entity RelationEncoder
        {
            get { return _relationEncoder; }
        }

        /// <summary>
        /// Taken from the encoder's EntityItem in the constructor. Its RecordUpdateEvent feeds
        /// ObjectControlS, and its ServerRocordList becomes the shared current list after each
        /// query.
        /// </summary>
        private readonly MIServerRecordAssist _serverRecordA;
        /// <summary>
        /// 服务器录像播放资产
        /// </summary>
        public MIServerRecordAssist ServerRecordA
        {
            get { return _serverRecordA; }
        }

        /// <summary>
        /// Holds the begin time, end time and LevelID of the query; the string properties
        /// BeginDateTime and EndDateTime read and write its fields.
        /// </summary>
        private MQueryServerRecordInfo _queryInfo;
        /// <summary>
        /// 录像查询信息
        /// </summary>
        public MQueryServerRecordInfo QueryInfo
        {
            get { return _queryInfo; }
            set { _queryInfo = value; }
        }

        private DownloadOperator _downloadRecord;
        /// <summary>
        /// 下载录像管理
        /// </summary>
        public DownloadOperator DownLoadRecord
        {
            get { return _downloadRecord; }
            set { _downloadRecord = value; }
        }

        /// <summary>
        /// 是否已经下载全部录像
        /// </summary>
        private bool _IsDownLoadAll;
        public bool IsDownLoadAll
        {
            // Parsed from the config value on every read with bool.Parse, so a value other than
            // True or False (any case) throws. The setter writes _IsDownLoadAll, which this getter
            // never reads.
            get { return bool.Parse(GlobalManager.ConfigM["IsExDownLoadAllRecord"]); }
            set
            {
                _IsDownLoadAll = value;
                this.NotifyChange("IsDownLoadAll");
            }
        }

        /// <summary>
        /// 是否已查询前端录像（用于标识记录上次查询状态）
        /// </summary>
        private bool _isFrontDeviceTemp;

        /// <summary>
        /// 起始时间（用于标识记录上次查询起始时间）
        /// </summary>
        public DateTime _beginDateTimeTemp;
        /// <summary>
        /// 结束时间（用于标识记录上次查询结束时间）
        /// </summary>
        public DateTime _endDateTimeTemp;

        /// <summary>
        /// 判断当前下载操作来源是否为发送到视频墙。
        /// </summary>
        public bool IsUserdBySendToTVWall = false;
        /// <summary>
        /// Unless isTemp is set, the query window is preset to the last three days and
        /// CollectionChanged is registered; for example, built at 10:00 it gives 10:00 three days
        /// earlier to 10:00 now. Temporary instances keep the default times of
        /// MQueryServerRecordInfo.
        /// </summary>
        public ServerRecordOperator(Entity encorder, bool isTemp = false)
        {
            _relationEncoder = encorder;

            _serverRecordA = encorder.EntityItem.ServerRecordA;
            // Subscribed before any query can run, so record updates always reach UpdateSingle or
            // UpdateList.
            _serverRecordA.RecordUpdateEvent += MRecordAItemRecordUpdateEvent;

            _queryInfo = new MQueryServerRecordInfo();
            _downloadRecord = new DownloadOperator();

            if (isTemp == false)
            {
                DateTime dateTime = DateTime.Now;
                dateTime = dateTime.AddDays(-3);
                // Going through the string setter drops the fractions of a second, so later
                // string-to-time comparisons in OnQueryRecordCmd match exactly.
                BeginDateTime = dateTime.ToString("yyyy-MM-dd HH:mm:ss");
                dateTime = DateTime.Now;
                EndDateTime = dateTime.ToString("yyyy-MM-dd HH:mm:ss");

                //设置当前页面为 换编码通号 的回调函数
                RealColChanged(CollectionChanged);
            }
        }

        public int LevelID
        {
            get { return _queryInfo.LevelID; }
            set { _queryInfo.LevelID = value; }
        }

        private bool _isFrontDevice;
        /// <summary>
        /// The getter reads the global flag, so all instances see the same value. Setting it also
        /// updates the local copy and runs a new query at once through IsFrontDeviceChanged.
        /// </summary>
        public bool IsFrontDevice
        {
            get { return GlobalVMData.IsFrontDevice; }
            set 
            { 
                GlobalVMData.IsFrontDevice = value;
                _isFrontDevice = value;
                IsFrontDeviceChanged(); 
            }
        }

        private bool _isVisiblityFrontDevice = true;
        public bool IsVisiblityFrontDevice
        {
            get { return _isVisiblityFrontDevice; }
            set
            {
                _isVisiblityFrontDevice = value;
                this.NotifyChange("IsVisiblityFrontDevice");
            }
        }

        /// <summary>
        /// 当用前端录像选项改变时
        /// </summary>
        private void IsFrontDeviceChanged()
        {
            // QueryRecordThread works out the level again from the global flag, so this assignment
            // is overwritten by the query it starts.
            LevelID = _isFrontDevice ? GlobalVMData.FrontDeviceLevel : GlobalVMData.ServerDeviceLevel;
            ExQueryRecordCmd();
        }

        public string BeginDateTime
        {
            get { return _queryInfo.BeginDateTime.ToString("yyyy-MM-dd HH:mm:ss"); }
            set
            {
                DateTime result;
                // Text that does not parse leaves the old time in place. NotifyChange still fires,
                // so the view reads the property again and shows the old value.
                if (DateTime.TryParse(value, out result))
                    _queryInfo.BeginDateTime = result;
                NotifyChange();
            }
        }

        public string EndDateTime
        {
            get { return _queryInfo.EndDateTime.ToString("yyyy-MM-dd HH:mm:ss"); }
            set
            {
                DateTime result;
                if (DateTime.TryParse(value, out result))
                    _queryInfo.EndDateTime = result;
                NotifyChange();
            }
        }

        /// <summary>
        /// 是否已查询结束
        /// </summary>
        private bool _isSearchEnd = true;
        /// <summary>
        /// False while a background query runs; the completion callback sets it back to true on the
        /// UI dispatcher.
        /// </summary>
        public bool IsSearchEnd
        {
            get { return _isSearchEnd; }
            set
            {
                _isSearchEnd = value;
                NotifyChange();
            }
        }

        #region ResetTimeCmd 时间重置

        private ICommand _resetTimeCmd;
        public ICommand ResetTimeCmd
        {
            get { return _resetTimeCmd ?? (_resetTimeCmd = new DelegateCommand(param => ExResetTimeCmd())); }
        }

        /// <summary>
        /// Only resets the window to the last three days; it does not run a query.
        /// </summary>
        private void ExResetTimeCmd()
        {
            DateTime dateTime = DateTime.Now;
            dateTime = dateTime.AddDays(-3);
            BeginDateTime = dateTime.ToString("yyyy-MM-dd HH:mm:ss");
            dateTime = DateTime.Now;
            EndDateTime = dateTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        #endregion

        #region QueryRecordCmd 查询录像命令

        private ICommand _queryRecordCmd;
        public ICommand QueryRecordCmd
        {
            get { return _queryRecordCmd ?? (_queryRecordCmd = new DelegateCommand(param => ExQueryRecordCmd())); }
        }

        /// <summary>
        /// Makes QueryRecordThread runs from this instance take turns, so two queries never change
        /// _queryInfo and the shared list at the same time.
        /// </summary>
        private readonly object _queryLock = new object();

        /// <summary>
        /// Clears the displayed and shared lists and records the query parameters before checking
        /// them. A rejected window therefore still empties the list, and OnQueryRecordCmd will not
        /// retry the same window.
        /// </summary>
        private void ExQueryRecordCmd()
        {
            ObjectControlS.Clear();
            GlobalVMData.CurrentRecordList.Clear();
            DateTime tempBeginDT = DateTime.Parse(BeginDateTime);
            DateTime tempEndDT = DateTime.Parse(EndDateTime);

            _isFrontDeviceTemp = GlobalVMData.IsFrontDevice;
            _beginDateTimeTemp = tempBeginDT;
            _endDateTimeTemp = tempEndDT;

            // The checks run in order: end before begin, span under one minute, then span over 60
            // days. For example, 10:00:00 to 10:00:30 is 0.5 minutes and gets the second message.
            if (tempEndDT.Subtract(tempBeginDT).TotalMinutes < 0)
            {
                MessageBox.Show("开始时间不得晚于结束时间");
                return;
            }

            if (tempEndDT.Subtract(tempBeginDT).TotalMinutes < 1)
            {
                MessageBox.Show("录像间隔时间不得小于1分钟");
                return;
            }

            // Exactly 60 days passes; 60 days and one second is rejected.
            if (tempEndDT.Subtract(tempBeginDT).TotalDays > 60)
            {
                MessageBox.Show("录像间隔时间不得大于60天");
                return;
            }

            IsSearchEnd = false;

            Action recordThreadAction = () => { lock (_queryLock) { QueryRecordThread(); } };

            // The delegate's BeginInvoke runs the locked query on a thread-pool thread. The
            // callback resets IsSearchEnd on the UI thread and then calls EndInvoke, which
            // rethrows any exception raised by QueryRecordThread.
            recordThreadAction.BeginInvoke(x =>
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    IsSearchEnd = true;
                }));

                ((Action)x.AsyncState).EndInvoke(x);

            }, recordThreadAction);
        }

        /// <summary>
        /// Runs a query again only if the front-device flag or either time differs from the values
        /// stored by the last ExQueryRecordCmd.
        /// </summary>
        public void OnQueryRecordCmd()
        {
            var tempBeginDT = DateTime.Parse(BeginDateTime);
            var tempEndDT = DateTime.Parse(EndDateTime);

            if (GlobalVMData.IsFrontDevice != _isFrontDeviceTemp ||
                tempBeginDT != _beginDateTimeTemp || tempEndDT != _endDateTimeTemp)
            {
                ExQueryRecordCmd();
            }
            
        }

        #endregion

        #region PlayRecordCmd 播放录像命令

        private ICommand _playRecordCmd;
        public ICommand PlayRecordCmd
        {
            get { return _playRecordCmd ?? (_playRecordCmd = new DelegateCommand(param => _relationEncoder.RTEncoderCtrl.OpenPlaybackVideo())); }
        }

        #endregion

        #region LookUpRecordCatCmd 显示录像详细命令

        private ICommand _lookupRecordCmd;
        public ICommand LookUpRecordCmd
        {
            get
            {
                return _lookupRecordCmd ?? (_lookupRecordCmd = new DelegateCommand(
                                                                                       param => ExLookUpRecordCmd()));
            }
        }

        /// <summary>
        /// Asks for a details window whose content is the control named by RefStr, bound to this
        /// operator.
        /// </summary>
        private void ExLookUpRecordCmd()
        {
            var winData = new WindowData
            {
                WinName = "录像详细",
                RefStr = "ServerRecordDetailsCtl",
                DataContext = this
            };

            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(winData);
        }

        #endregion

        #region LookDownloadManageCmd 显示下载管理界面命令

        private ICommand _lookDownloadManageCmd;
        public ICommand LookDownloadManageCmd
        {
            get
            {
                return _lookDownloadManageCmd ??
                       (_lookDownloadManageCmd = new DelegateCommand(p => ExLookDownloadManageCmd()));
            }
        }

        private void ExLookDownloadManageCmd()
        {
            // Opens the download manager through its own global command.
            GlobalBinding.Instance.SysConfigOper.DownloadOper.ControlCommand.Execute(null);
        }

        #endregion

        #region DownLoadAllRecordCmd 下载所有录像命令

        private ICommand _downLoadAllRecordCmd;
        public ICommand DownLoadAllRecordCmd
        {
            get
            {
                return _downLoadAllRecordCmd ??
                    (_downLoadAllRecordCmd = new DelegateCommand(p => ExDownLoadAllRecordCmd()));
            }
        }

        private void ExDownLoadAllRecordCmd()
        {
            ExDownloadListCmd();
        }
        #endregion

        #region CanceDownLoadAllReordCmd 取消下载命令

        private ICommand _cancelDownLoadAllRecordCmd;
        public ICommand CanceDownLoadAllReordCmd
        {
            get
            {
                return _cancelDownLoadAllRecordCmd ??
                    (_cancelDownLoadAllRecordCmd = new DelegateCommand(P => ExCanceDownLoadAllReord()));
            }
        }

        private void ExCanceDownLoadAllReord()
        {
            // Cancels every download whose record ObjName matches this encoder. ToArray takes a
            // snapshot, so the cancel commands do not run while DownloadList is being enumerated.
            foreach (var download in GlobalBinding.Instance.SysConfigOper.DownloadOper.DownloadList
                         .Where(d => d.DownloadRecordItem.ObjName == ServerRecordA.RelationEncoder.ObjName).ToArray())
                download.CancleDownloadCmd.Execute(null);
        }
        #endregion

        /// <summary>
        /// 查询录像事件
        /// </summary>
        public event EventHandler QueryComplatedEvent;
        /// <summary>
        /// Raised with null event args; nothing happens when there are no subscribers.
        /// </summary>
        private void OnQueryComplatedEvent()
        {
            if (QueryComplatedEvent != null)
                QueryComplatedEvent(this, null);
        }

        /// <summary>
        /// 当用户的操作为将当前视频流在视频墙中回放时该事件被触发。
        /// </summary>
        public event EventHandler QueryComplatedByTVWallEvent;
        private void OnQueryComplatedByTVWallEvent()
        {
            if (this.QueryComplatedByTVWallEvent != null)
                this.QueryComplatedByTVWallEvent(this, null);
        }

        #region 函数 Method

        /// <summary>
        /// Runs on the background thread. For the server level it queries once. Otherwise it tries
        /// levels 1 to RecordQueryLevelNum (3 when that is 0) and stops at the first level after
        /// which ObjectControlS has items. For example, with records only at level 2, levels 1 and
        /// 2 are queried and LevelID stays 2; if no level finds any, LevelID ends at the maximum.
        /// </summary>
        private void QueryRecordThread()
        {
            // This snapshot is what each ServerRecord built from the update events receives.
            _isFrontDevice = GlobalVMData.IsFrontDevice;
            LevelID = GlobalVMData.IsFrontDevice ? GlobalVMData.FrontDeviceLevel : GlobalVMData.ServerDeviceLevel;
            _queryInfo.LevelID = LevelID;

            if (GlobalVMData.CurrentRecordList.Count > 0)
            {
                GlobalVMData.CurrentRecordList.Clear();
            }

            if (_queryInfo.LevelID == GlobalVMData.ServerDeviceLevel)
            {
                _serverRecordA.QueryServerRecord(_queryInfo);
            }
            else
            {
                var maxLevel = GlobalVMData.RecordQueryLevelNum;
                if (maxLevel == 0)
                {
                    maxLevel = 3;
                }
                
                for (var i = 1; i <= maxLevel; i++)
                {
                    _queryInfo.LevelID = i;
                    _serverRecordA.QueryServerRecord(_queryInfo);
                    if (ObjectControlS.Count > 0)
                    {
                        _queryInfo.LevelID = i;
                        break;
                    }
                }
            }

            // Publishes the assist's record list as the shared list that ExDownloadListCmd reads.
            GlobalVMData.CurrentRecordList = _serverRecordA.ServerRocordList;

            // Only one of the two completion events fires, chosen by IsUserdBySendToTVWall.
            if (IsUserdBySendToTVWall) OnQueryComplatedByTVWallEvent();
            else OnQueryComplatedEvent();
        }

        // 录像更新单一事件
        private void MRecordAItemRecordUpdateEvent(object sender, InfoUpdateEventArgs e)
        {
            // Update types other than UpdateSingle and UpdateList are ignored.
            if (e.InfoUpdateType == InfoUpdateTypes.UpdateSingle)
                UpdateSingle(sender);

            if (e.InfoUpdateType == InfoUpdateTypes.UpdateList)
                UpdateList(sender);
        }

        protected void UpdateSingle(object sender)
        {
            // Dispatcher.Invoke is synchronous: the thread raising the event waits until the UI
            // thread has added the item to the bound collection.
            Application.Current.Dispatcher
            .Invoke(new Action<object>(UpdateRecordInfoSingle), sender);
        }

        private void UpdateRecordInfoSingle(object sender)
        {
            var data = sender as MRecord;

            if (data != null)
            {
                // Each item gets the encoder's use type, the encoder and the front-device
                // snapshot, and points back to this operator.
                var tempD = new ServerRecord(data, _relationEncoder.ModuleUseType, _relationEncoder, _isFrontDevice)
                {
                    ParentObject = this
                };

                ObjectControlS.Add(tempD);
            }

        }

        protected void UpdateList(object sender)
        {
            Application.Current.Dispatcher
            .Invoke(new Action<object>(UpdateRecordInfoList), sender);
        }

        private void UpdateRecordInfoList(object sender)
        {
            // A sender that is null or not a List<MRecord> adds nothing.
            var data = sender as List<MRecord>;

            if (data != null)
            {
                foreach (var item in data)
                {
                    var tempD = new ServerRecord(item, _relationEncoder.ModuleUseType, _relationEncoder, _isFrontDevice)
                    {
                        ParentObject = this
                    };

                    ObjectControlS.Add(tempD);
                }
            }
        }

        /// <summary>
        /// 下载当前查询到的录像列表。
        /// </summary>
        private void ExDownloadListCmd()
        {
            // The flag is set before the empty check, so it is true even when the method shows the
            // no-records message.
            GlobalVMData.IsDownLoadAllRecord = true;

            if (GlobalVMData.CurrentRecordList.Count == 0)
            {
                MessageBox.Show("没有对应的下载录像，请您重新选择！", "提示");
                return;
            }

            foreach (var record in GlobalVMData.CurrentRecordList)
            {
                // Name pattern: DownLoad_, the control name, then begin and end as 14-digit
                // yyyyMMddHHmmss stamps joined by underscores.
                var downloadFileName = "DownLoad_" + RelationEncoder.ControlName + "_" +
                  record.BeginDateTime.ToString("yyyyMMddHHmmss") + "_" + record.EndDateTime.ToString("yyyyMMddHHmmss");

                var filePathString = GlobalBinding.Instance.SysConfigOper.OptionOper.SaveDirOper.GetDirByType(SaveDirTypes.DownloadRecord)
                    .GetOnlyFilePath(downloadFileName);

                if (GlobalVMData.IsMultipleDownload)
                {
                    // With multiple download on, "(0)" is added after the name and before the .mbf
                    // extension.
                    filePathString += "(0)";
                }
                var recordFileName = filePathString + ".mbf";

                // A record is skipped if its path is already in the local play list, is already
                // fully downloaded, or is already queued in the download list.
                var findFile = GlobalVMData.LocalRecordPlayList.Find(fi => fi == recordFileName);
                if (findFile != null)
                {
                    continue;
                }

                //判断本地文件是否已经完成下载，避免重复下载已下载文件
                if (GlobalBinding.Instance.SysConfigOper.DownloadOper.TestIsDownloaded(recordFileName))
                {
                    continue;
                }

                var findDownload = GlobalBinding.Instance.SysConfigOper.DownloadOper.DownloadList.Find(p => p.FilePath == recordFileName);
                if (findDownload != null)
                {
                    continue;
                }

                // Each download keeps the LevelID of its own record, not the current query level.
                var dr = new MDownloadRecord
                {
                    ObjName = ServerRecordA.RelationEncoder.ObjName,
                    BeginDateTime = record.BeginDateTime,
                    EndDateTime = record.EndDateTime,
                    FilePath = recordFileName,
                    LevelID = record.LevelID
                };

                var downloadCtrl = new DownloadControl(ServerRecordA, dr)
                {
                    ParentObject = GlobalBinding.Instance.SysConfigOper.DownloadOper
                };

                GlobalBinding.Instance.SysConfigOper.DownloadOper.AddDownload(downloadCtrl);
                NotifyChange();
            }

            // The manager opens after the loop, even when every record was skipped.
            ExLookDownloadManageCmd();
        }

        #endregion

        #region 虚方法实现

        private void CollectionChanged(ObjectControl sender)
        {
            // The switch menu is touched only while PlaybackCount is 0; it is then enabled exactly
            // when the collection has items.
            if (_relationEncoder.PlaybackCount == 0)
                _relationEncoder.RTEncoderCtrl.RecordSwitchMenu.IsEnabled = (!(_objectControlS.Count == 0));
        }

        private void ShowPopWin(DownloadControl downloadControl)
        {
            // A message popup showing the download-start control, bound to the download, with
            // ShowTime 10.
            var winData = new MsgPopData
            {
                WinName = "下载开始",
                RefStr = "DownloadStartTipCtl",
                DataContext = downloadControl,
                ShowTime = 10
            };

            GlobalManager.EventAggreator.GetEvent<ShowMsgPopWithCtlEvent>().Publish(winData);
        }

        #endregion

        /// <summary>
        /// 当用户的操作为将当前视频流在视频墙中回放时调用此方法。
        /// 返回值是播放管理对象MManageServerRecordInfo。
        /// </summary>
        /// <returns></returns>
        public MManageServerRecordInfo CreateManageInfo()
        {
            // Outside send-to-wall use, ObjectControlS must hold at least one ServerRecord. The
            // first item's begin and the last item's end become the play range and are stored
            // globally. A later send-to-wall call reuses those stored times for both the window
            // and the play range.
            if (!IsUserdBySendToTVWall)
            {
                var beginRecord = ObjectControlS[0] as ServerRecord;
                var endRecord = ObjectControlS[ObjectControlS.Count - 1] as ServerRecord;

                // For example, items from 08:00 to 08:30 and from 09:00 to 09:45 store 08:00 and
                // 09:45.
                GlobalVMData.beginTimeBySendToTVWall = beginRecord.BeginDateTime;
                GlobalVMData.endTimeBySendToTVWall = endRecord.EndDateTime;

                return new MManageServerRecordInfo
                {
                    RelationEncoder = _relationEncoder.EntityItem,
                    BeginDateTime = DateTime.Parse(BeginDateTime),
                    EndDateTime = DateTime.Parse(EndDateTime),
                    BeginPlayTime = beginRecord.BeginDateTime,
                    EndPlayTime = endRecord.EndDateTime,
                    LevelID = _queryInfo.LevelID
                };
            }
            else
            {
                return new MManageServerRecordInfo
                {
                    RelationEncoder = _relationEncoder.EntityItem,
                    BeginDateTime = GlobalVMData.beginTimeBySendToTVWall,
                    EndDateTime = GlobalVMData.endTimeBySendToTVWall,
                    BeginPlayTime = GlobalVMData.beginTimeBySendToTVWall,
                    EndPlayTime = GlobalVMData.endTimeBySendToTVWall,
                    LevelID = _queryInfo.LevelID
                };
            }
        }
    }
    #endregion
}
