/*
 * View models for video recordings listed in the UI. The abstract base holds a recording's data,
 * its state icon and a Play command. Its constructor uses reflection to run an "Init" +
 * module-type method, which creates the playback helper matching the calling module. LocalRecord
 * wraps a file on disk: it loads details through an SDK object, builds its context menu, and
 * handles dragging, revealing the file in Explorer and deleting to the recycle bin. ServerRecord
 * wraps a recording held on a server and queues a download of it, after checking for duplicates.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Media;
using BELLETO.ViewModel.Base;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using System.Windows.Input;
using BELLETO.Model.Data;
using System.Windows;
using System.Windows.Threading;
using System.IO;
using System.Diagnostics;
using Xceed.Wpf.Toolkit;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
    //录像信息抽象类
    public abstract class ARecord : ObjectControl
    {
        /// <summary>
        /// Holds the recording's name, times and URL; most properties read and write through it, so
        /// derived constructors must assign it before those properties are used.
        /// </summary>
        protected MRecord _recordItem;
        protected string _moduleUseType;//调用模块的默认类型
        protected TimeSpan _timeSpan;
        public int PlaybackCount = 0;  //播放次数
        /// <summary>
        /// Playback helper chosen by InitModule; it stays null when the module type is empty or
        /// matches no Init method.
        /// </summary>
        protected ARecordControl _recordCtrl;

        string _recordTotelInfo;
        double _fileSize;
        protected string _errorMsg;
        protected EntityStates _entityState;

        /// <summary>
        /// Raised with null event args whenever EntityState is assigned, even if the value is
        /// unchanged.
        /// </summary>
        public event EventHandler EntityStateChanged;

        public MRecord RecordItem
        {
            get { return _recordItem; }
        }


        public ARecordControl RecordCtrl
        {
            get { return _recordCtrl; }
        }

        /// <summary>
        /// InitModule runs here, inside the base constructor, so _recordCtrl exists before any
        /// derived constructor body sets _recordItem.
        /// </summary>
        protected ARecord(string moduleUseType)
        {
            _moduleUseType = moduleUseType;
            InitModule();
        }

        /// <summary>
        /// Resolves a module type to a private initializer by name, e.g. "Monitor" becomes
        /// "InitMonitor", which creates a MonitorRecordControl.
        /// </summary>
        void InitModule()
        {
            if (string.IsNullOrEmpty(_moduleUseType))
                return;

            string initMethod = "Init" + _moduleUseType;
            // The lookup is made on the runtime type's direct base, which for LocalRecord and
            // ServerRecord is ARecord, where the Init methods are declared; a deeper subclass
            // would search the wrong type and find nothing.
            Type baseType = this.GetType().BaseType;
            if (baseType != null)
            {
                MethodInfo mi = baseType.GetMethod(initMethod, BindingFlags.NonPublic | BindingFlags.Instance);
                // An unknown module type is ignored silently rather than raising an error.
                if (mi != null)
                    mi.Invoke(this, null);
            }
        }

        /// <summary>
        /// 录像名称
        /// </summary>
        public string Name
        {
            get { return _recordItem.Name; }
            set
            {
                _recordItem.Name = value;
                NotifyChange("Name");
            }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime BeginDateTime
        {
            get { return _recordItem.BeginDateTime; }
            set
            {
                _recordItem.BeginDateTime = value;
            }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndDateTime
        {
            get { return _recordItem.EndDateTime; }
            set { _recordItem.EndDateTime = value; }
        }

        /// <summary>
        /// 录像总时长
        /// </summary>
        public string RecordTotelInfo
        {
            // Built once and cached: after the first read, later changes to _timeSpan do not
            // affect the text.
            get
            {
                if (_recordTotelInfo == null || _recordTotelInfo.Trim() == "")
                {
                    // Spans under one second get a fixed message; otherwise a span of 1 day, 2 h,
                    // 3 min and 4 s produces "总长1天2小时3分4秒".
                    if (_timeSpan.TotalSeconds < 1)
                    {
                        _recordTotelInfo = "时长小于1秒";
                    }
                    else

                        _recordTotelInfo = "总长" + _timeSpan.Days + "天" +
                                           _timeSpan.Hours + "小时" +
                                           _timeSpan.Minutes + "分" +
                                           _timeSpan.Seconds + "秒";
                }
                return _recordTotelInfo;
            }
        }

        /// <summary>
        /// 文件大小
        /// </summary>
        public double FileSize
        {
            get
            {
                if (Math.Abs(_fileSize - 0) < Double.Epsilon)
                    _fileSize = _timeSpan.TotalMilliseconds;
                return _fileSize;
            }
        }

        /// <summary>
        /// 错误提示
        /// </summary>
        public string ErrorMsg
        {
            get { return _errorMsg; }
            set
            {
                _errorMsg = value;
                NotifyChange();
            }
        }


       
        #region 状态图片枚举
        public EntityStates EntityState
        {
            get { return _entityState; }
            // Raises EntityStateChanged before the property-change notification, so event
            // listeners run before bound views refresh.
            set
            {
                _entityState = value;
                OnEntityStateChanged();
                NotifyChange();
            }
        }


        void OnEntityStateChanged()
        {
            if (EntityStateChanged != null)
                EntityStateChanged(this, null);
        }

        public ImageSource EntityStateImage
        {
            get
            {
                // Resource key is "State" + enum name + "IcoSource"; no change is notified for
                // this property when the state changes.
                return ResourceCom.GetImageSource("State" + _entityState.ToString() +
                                               "IcoSource");
            }
        }
        #endregion

        #region 播放

        ICommand _playCmd;

        public ICommand PlayCmd
        {
            get
            {
                // Created lazily and reused, so every binding shares a single command instance.
                return _playCmd ??
                    (_playCmd = new DelegateCommand((param) => ExPlayCmd()));
            }
        }

        void ExPlayCmd()
        {
            // Delegates to the module-specific helper; this depends on InitModule having matched a
            // module type.
            _recordCtrl.OpenPlaybackVideo();
        }

        public void OnPlayCmd()
        {
            ExPlayCmd();
        }
        #endregion

        #region 模块初始化函数

        /// <summary>
        /// Found and invoked by name through reflection in InitModule, so renaming these methods
        /// breaks module setup without a compile error.
        /// </summary>
        void InitMonitor()
        {
            _recordCtrl = new MonitorRecordControl(this);
        }

        void InitTVWallExplorer()
        {
            _recordCtrl = new TVWallRecordControl(this);
        }

        void InitMonitorFavorites()
        {
            _recordCtrl = new MonitorRecordControl(this);
        }

        void InitTVWallFavorites()
        {
            _recordCtrl = new TVWallRecordControl(this);
        }


        #endregion


    }


    public class LocalRecord : ARecord
    {
        readonly MLocalRecord _localRecordItem;
        bool _isGroup;

        public MLocalRecord LocalRecordItem
        {
            get { return _localRecordItem; }
        }

        public LocalRecord(MLocalRecord mLocalRecordInfo, string moduleUseType, bool isGroup = false)
            : base(moduleUseType)
        {
            // The base constructor has already run InitModule; the line below assigns the same
            // module type again.
            _localRecordItem = mLocalRecordInfo;
            _moduleUseType = moduleUseType;
            // The file path doubles as this control's handle string.
            HandleString = mLocalRecordInfo.FilePath;
            _controlImageKey = String.Format("Entity{0}RecordIcoSource",
                _localRecordItem.LocalReocrdType);

            // A group node gets a bare MRecord named after its path and skips file and SDK checks;
            // a single file is validated and loaded by InitData.
            _isGroup = isGroup;

            if (!isGroup)
            {
                InitData();
            }
            else
            {
                _recordItem = new MRecord();
                Name = mLocalRecordInfo.FilePath;
            }

            // Computed last because BeginDateTime and EndDateTime read from _recordItem, which is
            // only assigned in the step above.
            _timeSpan = EndDateTime - BeginDateTime;
        }

        protected sealed override void InitData()
        {
            // Display name is the file name without its extension, e.g. "clip.mbf" becomes "clip".
            string fileName = Path.GetFileName(FilePath);
            string extension = Path.GetExtension(fileName);
            if (fileName != null && !string.IsNullOrEmpty(extension))
                fileName = fileName.Replace(extension, "");


            _recordItem = new MRecord() { Name = fileName, FileUrl = FilePath, LevelID = -1 };

            // Missing files get an error text and only a delete menu entry, and return before the
            // SDK is asked to read the file.
            if (!File.Exists(FilePath))
            {
                // Assigned to the field directly, so no change notification is raised at
                // construction time.
                _errorMsg = "缺失";

                var menuData = new NormalMenuItemControlData()
                {
                    ControlName = "删除缺失文件",
                    ControlCommand = DeleteCmd,
                };

                ContextMenuData.Add(menuData);

                return;
            }

            InitRecordInfo();

        }

        void InitRecordInfo()
        {

            // SDK control is created by name from the configured assembly; GetSetRecordInfo fills
            // _recordItem from the file and reports whether the file could be read.
            var mLocalRecordControl = (MILocalRecordControl)CreatorCom.CreateObject(
                GlobalVMData.PVGSDKAssemblyName,
                "MLocalRecordControl");

            // An unreadable file gets only a delete entry; a valid one gets open, delete and
            // open-folder entries.
            if (!mLocalRecordControl.GetSetRecordInfo(_recordItem))
            {
                _errorMsg = "无效";

                var menuData = new NormalMenuItemControlData()
                {
                    ControlName = "删除无效文件",
                    ControlCommand = DeleteCmd,
                };

                ContextMenuData.Add(menuData);
            }
            else
            {
                var menuData1 = new NormalMenuItemControlData()
                {
                    ControlName = "打开文件",
                    ControlCommand = PlayCmd
                };
                ContextMenuData.Add(menuData1);

                var menuData2 = new NormalMenuItemControlData()
                {
                    ControlName = "删除文件",
                    ControlCommand = DeleteCmd,
                };

                ContextMenuData.Add(menuData2);

                var menuData3 = new NormalMenuItemControlData()
                {
                    ControlName = "浏览所在文件夹",
                    ControlCommand = BrowserCmd
                };

                ContextMenuData.Add(menuData3);

            }
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath
        {
            get { return _localRecordItem.FilePath; }
        }

        /// <summary>
        /// 录像类型
        /// </summary>
        public LocalRecordTypes LocalRecordType
        {
            get { return _localRecordItem.LocalReocrdType; }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get { return _localRecordItem.Remark; }
        }

        /// <summary>
        /// Returns a Visibility rather than a bool so views can bind to it directly: per-file
        /// elements are hidden on group rows.
        /// </summary>
        public Visibility IsGroup
        {
            get
            {
                return _isGroup ? Visibility.Collapsed : Visibility.Visible;
            }

        }

        #region 拖动功能用命令


        ICommand _mouseDragCommand;
        public ICommand MouseDragCommand
        {
            get
            {
                return _mouseDragCommand ??
                    (_mouseDragCommand = new DelegateCommand(ExMouseDragCommand));
            }
        }

        /// <summary>
        /// Marks the item as selected, then starts a move drag carrying this view model as the
        /// payload; the argument must be a DependencyObject or the cast throws.
        /// </summary>
        void ExMouseDragCommand(object obj)
        {
            IsSelected = true;

            DragDrop.DoDragDrop((DependencyObject)obj, this, DragDropEffects.Move);
        }

        #endregion


        protected override void ExMouseDoubleClickCommand()
        {
            // Double-clicking a group row does nothing; a file row plays first, then runs the base
            // handling.
            if (_isGroup)
            {

            }
            else
            {
                OnPlayCmd();
                base.ExMouseDoubleClickCommand();
            }

        }

        #region 浏览录像所在目录
        ICommand _browserCmd;

        public ICommand BrowserCmd
        {
            get
            {
                return _browserCmd ??
                    (_browserCmd = new DelegateCommand((param) => ExBrowserCmd()));
            }
        }

        void ExBrowserCmd()
        {
            // A file removed since loading triggers a message and sets ErrorMsg through the
            // property, so the view is notified.
            if (!File.Exists(FilePath))
            {
                MessageBox.Show("录像文件存储异常，找不到指定的文件:" + FilePath);
                ErrorMsg = "无效";
            }
            else
            {
                // Explorer's "/e,/select," arguments open the containing folder with the file
                // highlighted; the path is quoted so spaces do not split it.
                var info = new ProcessStartInfo("Explorer.exe")
                {
                    Arguments = "/e,/select,\"" + FilePath + "\"",
                    WindowStyle = ProcessWindowStyle.Normal
                };
                Process.Start(info);
            }
        }
        #endregion

        #region 删除录像

        ICommand _deleteCmd;

        public ICommand DeleteCmd
        {
            get
            {
                return _deleteCmd ??
                    (_deleteCmd = new DelegateCommand((param) => ExDeleteCmd()));
            }
        }

        /// <summary>
        /// Only asks the parent to remove this child; whether files are deleted from disk depends
        /// on the parent calling OnDelectedCmd.
        /// </summary>
        void ExDeleteCmd()
        {
            var pObj = ParentObject as ConfigControl;
            if (pObj != null)
                pObj.DelChildControl(this);
        }

        /// <summary>
        /// For a group, each child's file goes to the recycle bin on a background STA thread, so
        /// the caller is not blocked; errors are swallowed per file so one failure does not stop
        /// the rest.
        /// </summary>
        public void OnDelectedCmd()
        {
            if (_isGroup)
            {
                var th = new Thread((() =>
                                         {

                                             foreach (LocalRecord childObj in ObjectControlS)
                                             {
                                                 try
                                                 {
                                                     if (File.Exists(childObj.FilePath))
                                                         SHFileOperCom.DeleteToRecycleBin(childObj.FilePath);
                                                 }
                                                 catch
                                                 {

                                                 }
                                             }


                                         }));

                // Background threads do not keep the process alive at exit, so a deletion still
                // running when the app closes is abandoned.
                th.IsBackground = true;
                th.SetApartmentState(ApartmentState.STA);
                th.Start();
            }
            else
            {
                // A single record is deleted synchronously on the calling thread, and only if the
                // file still exists.
                if (File.Exists(FilePath))
                    SHFileOperCom.DeleteToRecycleBin(FilePath);
            }

        }
        #endregion

        protected override void OnIsSelectedChanged()
        {
            //转到视频窗口
            var moduleContent = (MonitorManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage];
            if (moduleContent == null)
                return;

            if (_isSelected)
                moduleContent.VideoViewOper.SetVideoWinSelect(this);


        }



    }


    public class ServerRecord : ARecord
    {

        /// <summary>
        /// Encoder the recording belongs to, supplied by the caller and never changed afterwards.
        /// </summary>
        readonly Entity _relationEncoder;
        readonly bool _isFrontDevice;

        public Entity RelationEncoder
        {
            get { return _relationEncoder; }
        }

        public bool IsFrontDevice
        {
            get { return _isFrontDevice; }
        }

        public ServerRecord(MRecord mRecordItem,
                            string moduleUseType,
                            Entity encoder,
                            bool isFrontDevice)
            : base(moduleUseType)
        {

            _recordItem = mRecordItem;
            _relationEncoder = encoder;
            _isFrontDevice = isFrontDevice;
            // Duration is computed from the given record's times for RecordTotelInfo.
            _timeSpan = EndDateTime - BeginDateTime;
        }

        /// <summary>
        /// Sets up only the module helper; _recordItem stays null and _timeSpan stays zero.
        /// </summary>
        public ServerRecord(string moduleUseType)
            : base(moduleUseType)
        {
        }

        #region 回放

        ICommand _playbackCmd;
        public ICommand PlaybackCmd
        {
            get
            {
                return _playbackCmd ??
                    (_playbackCmd = new DelegateCommand((param) => ExPlaybackCmd()));
            }
        }

        void ExPlaybackCmd()
        {
            _recordCtrl.OpenPlaybackVideo();
        }

        #endregion

        /// <summary>
        /// 录像下载命令
        /// </summary>

        ICommand _downloadCmd;
        public ICommand DownloadCmd
        {
            get
            {
                return _downloadCmd ??
                    (_downloadCmd = new DelegateCommand((param) => ExDownloadCmd()));
            }
        }

        /// <summary>
        /// Requires ParentObject to be a ServerRecordOperator. The file name follows "Download_" +
        /// encoder name + "_" + begin + "_" + end, with each time formatted as yyyyMMddHHmmss, and
        /// is then resolved within the download-record save directory.
        /// </summary>
        void ExDownloadCmd()
        {
            GlobalVMData.IsDownLoadAllRecord = false;
            string filename = "Download_" + ((ServerRecordOperator)ParentObject).RelationEncoder.ControlName + "_"
                              + _recordItem.BeginDateTime.ToString("yyyyMMddHHmmss") + "_" + _recordItem.EndDateTime.ToString("yyyyMMddHHmmss");
            filename = GlobalBinding.Instance.SysConfigOper.OptionOper.SaveDirOper.GetDirByType(SaveDirTypes.DownloadRecord).GetOnlyFilePath(filename);

            // In multiple-download mode "(0)" is appended before the ".mbf" extension, so the
            // checks below compare against that suffixed path.
            if (GlobalVMData.IsMultipleDownload)
            {
                filename += "(0)";
            }

            filename = filename + ".mbf";
            //查看所下载的录像是否正在播放，如果是则给出提示
            string findfi = GlobalVMData.LocalRecordPlayList.Find(fi => fi == filename);
            if (findfi != null)
            {
                MessageBox.Show("录像正在播放！请先关闭播放窗口，然后再试！", "警告");
                return;
            }

            // Already-downloaded files return silently, with no message.
            if (GlobalBinding.Instance.SysConfigOper.DownloadOper.TestIsDownloaded(filename)) return;

            DownloadControl downf = GlobalBinding.Instance.SysConfigOper.DownloadOper.DownloadList.
                Find(p => p.FilePath == filename);
            // An entry with the same path is blocked only while it is downloading; finished or
            // failed entries fall through and are queued again.
            if (downf != null && downf.DownloadStatusType == DownloadStatusTypes.Downloading)
            {
                MessageBox.Show("文件正在下载！");
                return;
            }

            // The download is tied to the parent's ServerRecordA and its encoder, not to this
            // record's _relationEncoder; only the times and LevelID come from this record.
            var serverRecordA = ((ServerRecordOperator)ParentObject).ServerRecordA;

            var md = new MDownloadRecord()
                         {
                             ObjName = serverRecordA.RelationEncoder.ObjName,
                             BeginDateTime = BeginDateTime,
                             EndDateTime = EndDateTime,
                             FilePath = filename,
                             LevelID = _recordItem.LevelID,
                         };

            // Parent is set to the download operator before the control is added to its list.
            var downloadControl = new DownloadControl(serverRecordA, md) { ParentObject = GlobalBinding.Instance.SysConfigOper.DownloadOper };


            GlobalBinding.Instance.SysConfigOper.DownloadOper.AddDownload(downloadControl);

            ShowPopWin(downloadControl);

            // Raises a change notification with the default property name once the download has
            // been queued.
            NotifyChange();
        }

        /// <summary>
        /// The popup is shown through the event aggregator rather than directly: a subscriber
        /// builds the "DownloadStartTipCtl" view, bound to the download control, and shows it for
        /// ShowTime 10.
        /// </summary>
        void ShowPopWin(DownloadControl downloadControl)
        {
            var msgPopData = new MsgPopData
            {
                WinName = "下载开始",
                RefStr = "DownloadStartTipCtl",
                DataContext = downloadControl,

                ShowTime = 10
            };

            GlobalManager.EventAggreator.GetEvent<ShowMsgPopWithCtlEvent>().Publish(msgPopData);
        }
    }

}
