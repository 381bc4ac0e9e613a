/*
 * Settings view models for a configuration dialog. Each class derives from ConfigControl and
 * builds its control data in InitData from stored values: GlobalManager.ParamM, GlobalVMData, the
 * event-warning menu items, or the layout files on disk. ExOKCommand writes the edited values
 * back. Most cancel paths throw edits away by running InitData again, which rebuilds from the
 * stored state. SaveDirOperator holds one SaveDir per SaveDirTypes value, and each SaveDir also
 * builds file paths that do not collide with existing files. LayoutOperator reports layout saves
 * and removals through GlobalManager.EventAggreator rather than writing layout files itself.
 */
using ValroRio.Event;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.VideoShare;
using BELLETO.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 用于视频打开操作的配置
    /// </summary>
    public class VideoOpenOperator : ConfigControl
    {
        /// <summary>
        /// The two radio buttons share the group "VideoOpenMode". Only the first one's state is
        /// persisted; the second is always derived as its negation.
        /// </summary>
        RadioButtonControlData _firstWinOpen;
        RadioButtonControlData _currentWinOpen;

        /// <summary>
        /// Video-play-count trio: a checkbox, a titled panel, and an up-down spinner placed inside
        /// that panel. The checkbox enables the spinner and also locks the auto-expand checkbox.
        /// </summary>
        CheckBoxControlData _customVideoPlayCountCheck = null;
        StackPanelControlData _customvideoplayCountData = null;
        UpdownControlData<int> _VideoPlaycountUpdown = null;

        /// <summary>
        /// Loop-count trio, built the same way: a checkbox, a panel, and a spinner whose enabled
        /// state follows the checkbox.
        /// </summary>
        CheckBoxControlData _customLoopCountCheck = null;
        StackPanelControlData _customLoopCountData = null;
        UpdownControlData<int> _countUpdown = null;

        /// <summary>
        /// The auto-expand checkbox writes ParamM immediately through control_IsCheckedChanged, not
        /// only when OK is pressed.
        /// </summary>
        CheckBoxControlData _controlAutoExpandWin = null;

        public VideoOpenOperator()
        {
            _controlNameKey = "VideoOpenConfigLabel";

            InitData();
        }

        /// <summary>
        /// Clears ObjectControlS and creates fresh control objects, so any handlers attached to the
        /// previous objects stay with those discarded instances. ExOKCommand and ExCancleCommand
        /// both call this to resync with stored settings.
        /// </summary>
        protected sealed override void InitData()
        {
            this.ObjectControlS.Clear();

            // bool.Parse accepts "True" or "False" in any case and throws FormatException on any
            // other stored text.
            _firstWinOpen = new RadioButtonControlData()
            {
                ControlNameKey = "FirstWinOpenLabel",
                GroupName = "VideoOpenMode",
                IsChecked = bool.Parse(GlobalManager.ParamM["VideoOpenMode", "True"])
            };

            _currentWinOpen = new RadioButtonControlData()
            {
                ControlNameKey = "CurrentWinOpenLabel",
                GroupName = "VideoOpenMode",
                IsChecked = !_firstWinOpen.IsChecked
            };

            //循环计数   
            _customLoopCountCheck = new CheckBoxControlData()
            {
                ControlNameKey = "CustomLoopCountLabel",
                IsChecked = GlobalVMData.IsCustomLoopCount
            };
            // Subscribed before the spinner exists; the handler dereferences _countUpdown, so it
            // must not fire until the spinner below has been assigned.
            _customLoopCountCheck.IsCheckedChanged += new EventHandler(_customLoopCountCheckIsCheckedChanged);

            _customLoopCountData = new StackPanelControlData() 
            {
                TitleString = "窗口数 ",               
                RelationObject = this
            };

            //循环计数自定义值控制
            _countUpdown = new UpdownControlData<int>()
            {
                ControlNameKey = "CountSelectedItem",
                IsEnabled = _customLoopCountCheck.IsChecked,
                RelationObject = this,
                MinItem = 1,
                MaxItem = 100,
                DefaultItem = 9,
                SelectedItem = GlobalVMData.CustomLoopCount
            };

            // The spinner becomes the panel's child, so the panel, not the spinner, is what goes
            // into ObjectControlS.
            _customLoopCountData.ChildData = _countUpdown;

            //视频超长播放
            _customVideoPlayCountCheck = new CheckBoxControlData()
            {
                ControlNameKey = "CustomVideoPlayCountLabel",
                IsChecked = GlobalVMData.IsCustVideoPlayCount
            };
            _customVideoPlayCountCheck.IsCheckedChanged += new EventHandler(_customVideoPlayCountCheckIsCheckedChanged);

            _customvideoplayCountData = new StackPanelControlData()
            {
                TitleString = "窗口数 ",
                RelationObject = this
            };

            //视频超长播放时长自定义
            _VideoPlaycountUpdown = new UpdownControlData<int>()
            {
                ControlNameKey = "VedioCountSelectedItem",
                IsEnabled = _customVideoPlayCountCheck.IsChecked,
                RelationObject = this,
                MinItem = 1,
                MaxItem = 100,
                DefaultItem = 9,
                SelectedItem = GlobalVMData.CustVideoPlayCount
            };

            _customvideoplayCountData.ChildData = _VideoPlaycountUpdown;  
 
            //自动展开窗口
            bool IsShow =bool.Parse( GlobalManager.ParamM["AutoExpandWinShow" ,"True"]);
            _controlAutoExpandWin = new CheckBoxControlData()
            {
                ControlNameKey = "AutoExpandWinLabel",      
                IdentificationTag = "AutoExpandWin",
                IsChecked = IsShow
            };
            // Attached before the lock-out check below, so any change notification raised there
            // goes through this handler.
            _controlAutoExpandWin.IsCheckedChanged +=new EventHandler(control_IsCheckedChanged);

            // Items are added in this order: the open-mode radios, the two check/panel pairs, then
            // auto-expand.
            this.ObjectControlS.Add(_firstWinOpen);
            this.ObjectControlS.Add(_currentWinOpen);

            this.ObjectControlS.Add(_customLoopCountCheck);
            this.ObjectControlS.Add(_customLoopCountData);
            this.ObjectControlS.Add(_customVideoPlayCountCheck);
            this.ObjectControlS.Add(_customvideoplayCountData);

            this.ObjectControlS.Add(_controlAutoExpandWin);

            // Applies the same lock-out as _customVideoPlayCountCheckIsCheckedChanged when the
            // stored play-count option is on: auto-expand is disabled and unchecked.
            if (_customVideoPlayCountCheck.IsChecked)
            {
                _controlAutoExpandWin.IsEnabled = false;
                _controlAutoExpandWin.IsChecked = false;
            }
        }

        /// <summary>
        /// Keeps the loop-count spinner usable only while its checkbox is checked. Senders of any
        /// other type are ignored by the `as` cast and null test.
        /// </summary>
        void _customLoopCountCheckIsCheckedChanged(object sender, EventArgs e)
        {
            CheckBoxControlData SenderObejectAs = sender as CheckBoxControlData;

            if (SenderObejectAs != null)
            {
                _countUpdown.IsEnabled = SenderObejectAs.IsChecked;
            }
        }

        /// <summary>
        /// Toggling the play-count option enables its spinner and inverts auto-expand's
        /// availability. Turning it on also clears auto-expand.
        /// </summary>
        void _customVideoPlayCountCheckIsCheckedChanged(object sender, EventArgs e)
        {
            CheckBoxControlData SenderObejectAs = sender as CheckBoxControlData;

            if (SenderObejectAs != null)
            {
                _VideoPlaycountUpdown.IsEnabled = SenderObejectAs.IsChecked;

                _controlAutoExpandWin.IsEnabled = !SenderObejectAs.IsChecked;
                if (SenderObejectAs.IsChecked)
                {
                    // The handler is detached while unchecking, so this forced change does not
                    // write "False" to ParamM immediately. The stored value is written by
                    // ExOKCommand instead.
                    _controlAutoExpandWin.IsCheckedChanged -= control_IsCheckedChanged;
                    _controlAutoExpandWin.IsChecked = false;
                    _controlAutoExpandWin.IsCheckedChanged += control_IsCheckedChanged;
                }
            }
        }

        ///控件的选中项发生改变，事件处理
        void control_IsCheckedChanged(object sender, EventArgs e)
        {
            CheckBoxControlData
                SenderObejectAs = sender as CheckBoxControlData;

            if (SenderObejectAs != null)
            {
                GlobalManager.ParamM["AutoExpandWinShow"] = SenderObejectAs.IsChecked.ToString();
            }
        }

        #region [ 公共属性 ]

        /// <summary>
        /// The setters of this property, CustomvideoplayCountData, CustomLoopCountCheck and
        /// CustomLoopCountData only replace the field. The other setters in this region also call
        /// NotifyChange. None of them re-add the object to ObjectControlS.
        /// </summary>
        public CheckBoxControlData CustomVideoPlayCountCheck
        {
            get
            {
                return _customVideoPlayCountCheck;
            }
            set
            {
                _customVideoPlayCountCheck = value;
            }
        }

        public StackPanelControlData CustomvideoplayCountData
        {
            get
            {
                return _customvideoplayCountData;
            }
            set
            {
                _customvideoplayCountData = value;
            }
        }

        public UpdownControlData<int> VideoPlaycountUpdown
        {
            get
            {
                return _VideoPlaycountUpdown;
            }
            set
            {
                _VideoPlaycountUpdown = value;
                NotifyChange();
            }
        }
        public CheckBoxControlData CustomLoopCountCheck
        {
            get
            {
                return _customLoopCountCheck;
            }
            set
            {
                _customLoopCountCheck = value;
            }
        }
        public StackPanelControlData CustomLoopCountData
        {
            get
            {
                return _customLoopCountData;
            }
            set 
            {
                _customLoopCountData = value;
            }
        }
        public UpdownControlData<int> CountUpdown
        {
            get
            {
                return _countUpdown;
            }
            set
            {
                _countUpdown = value;
                NotifyChange();
            }
        }
        public CheckBoxControlData controlAutoExpandWin
        {
            get
            {
                return _controlAutoExpandWin;
            }
            set
            {
                _controlAutoExpandWin = value;
                NotifyChange();
            }
        }

        #endregion

        /// <summary>
        /// Order matters here. Values are persisted first, then the base handler runs, then
        /// InitData rebuilds the controls from the just-saved values, and only then is
        /// CustVideoPlayCountChangeEvent published with the new flag.
        /// </summary>
        protected override void ExOKCommand()
        {
            GlobalManager.ParamM["VideoOpenMode"] = _firstWinOpen.IsChecked.ToString();

            GlobalVMData.IsCustomLoopCount = _customLoopCountCheck.IsChecked;
            GlobalVMData.CustomLoopCount = _countUpdown.SelectedItem;

            //自定义视频播放器播放时长
            GlobalVMData.IsCustVideoPlayCount = _customVideoPlayCountCheck.IsChecked;
            GlobalVMData.CustVideoPlayCount = _VideoPlaycountUpdown.SelectedItem;
            // The play-count values are copied into both GlobalVMData and GlobalManager, so
            // readers of either see the same setting.
            GlobalManager.IsCustVideoPlayCount = GlobalVMData.IsCustVideoPlayCount;
            GlobalManager.CustVideoPlayCount = GlobalVMData.CustVideoPlayCount;
            GlobalManager.ParamM["AutoExpandWinShow"] = _controlAutoExpandWin.IsChecked.ToString();

            base.ExOKCommand();

            InitData();
            GlobalManager.EventAggreator.GetEvent<CustVideoPlayCountChangeEvent>().Publish(GlobalVMData.IsCustVideoPlayCount);
        }

        /// <summary>
        /// Cancel discards pending edits by rebuilding every control from GlobalManager.ParamM and
        /// GlobalVMData. Auto-expand is the exception, since it was already written when toggled.
        /// </summary>
        protected override void ExCancleCommand()
        {
            this.InitData();
        }
    }

    /// <summary>
    /// 用于预警播放操作的配置
    /// </summary>
    public class DefaultLinkOperator : ConfigControl
    {
        /// <summary>
        /// Local copies of three IsCheckedMenuItemControlData toggles exposed by EventWarnOperator.
        /// They are edited in the dialog and pushed back on OK.
        /// </summary>
        CheckBoxControlData _openPlaySound;
        CheckBoxControlData _openLocalLog;
        CheckBoxControlData _openWinMsg;

        public DefaultLinkOperator()
        {
            _controlNameKey = "DefaultLinkConfigLabel";

            InitData();
        }

        /// <summary>
        /// Copies each menu toggle's name and checked state into a new checkbox and subscribes to
        /// the menu item, so outside changes are mirrored here.
        /// </summary>
        protected sealed override void InitData()
        {
            EventWarnOperator eventWarn = GlobalBinding.Instance.StatusOper.EventWarnOper;

            this.ObjectControlS.Clear();
            _openPlaySound = new CheckBoxControlData()
            {
                ControlName = eventWarn.PlaySoundAction.OpenPlaySound.ControlName,
                IsChecked = eventWarn.PlaySoundAction.OpenPlaySound.IsChecked
            };
            // DefaultChecked records the state the checkbox was loaded with.
            _openPlaySound.DefaultChecked = _openPlaySound.IsChecked;
            // Removing before adding keeps repeated InitData calls from stacking subscriptions.
            // .NET delegate removal matches on target and method, so the new EventHandler instance
            // removes the earlier one.
            eventWarn.PlaySoundAction.OpenPlaySound.IsCheckedChanged -= new EventHandler(PlaySoundActionIsCheckedChanged);
            eventWarn.PlaySoundAction.OpenPlaySound.IsCheckedChanged += new EventHandler(PlaySoundActionIsCheckedChanged);
            this.ObjectControlS.Add(_openPlaySound);

            _openLocalLog = new CheckBoxControlData()
            {
                ControlName = eventWarn.LocalLogAction.OpenLocalLog.ControlName,
                IsChecked = eventWarn.LocalLogAction.OpenLocalLog.IsChecked
            };
            _openLocalLog.DefaultChecked = _openLocalLog.IsChecked;
            eventWarn.LocalLogAction.OpenLocalLog.IsCheckedChanged -= new EventHandler(LocalLogActionIsCheckedChanged);
            eventWarn.LocalLogAction.OpenLocalLog.IsCheckedChanged +=new EventHandler(LocalLogActionIsCheckedChanged);
            this.ObjectControlS.Add(_openLocalLog);

            _openWinMsg = new CheckBoxControlData()
            {
                ControlName = eventWarn.WinMsgAction.OpenWinMsg.ControlName,
                IsChecked = eventWarn.WinMsgAction.OpenWinMsg.IsChecked
            };
            _openWinMsg.DefaultChecked = _openWinMsg.IsChecked;
            eventWarn.WinMsgAction.OpenWinMsg.IsCheckedChanged -= new EventHandler(WinMsgActionIsCheckedChanged);
            eventWarn.WinMsgAction.OpenWinMsg.IsCheckedChanged +=new EventHandler(WinMsgActionIsCheckedChanged);
            this.ObjectControlS.Add(_openWinMsg);
        }

        /// <summary>
        /// Mirrors a menu item change into the local checkbox. The direct cast throws
        /// InvalidCastException if the sender is not an IsCheckedMenuItemControlData.
        /// </summary>
        void PlaySoundActionIsCheckedChanged(object sender, EventArgs e)
        {
            IsCheckedMenuItemControlData PlaySoundAction = (IsCheckedMenuItemControlData)sender;
            // The value is assigned only when it differs. If ExOKCommand's write-back raises this
            // event, the states already match and nothing is set again.
            if (!(PlaySoundAction.IsChecked == _openPlaySound.IsChecked))
                _openPlaySound.IsChecked = PlaySoundAction.IsChecked;
        }
        void LocalLogActionIsCheckedChanged(object sender, EventArgs e)
        {
            IsCheckedMenuItemControlData LocalLogAction = (IsCheckedMenuItemControlData)sender;
            if (!(LocalLogAction.IsChecked == _openLocalLog.IsChecked))
                _openLocalLog.IsChecked = LocalLogAction.IsChecked;
        }
        void WinMsgActionIsCheckedChanged(object sender, EventArgs e)
        {
            IsCheckedMenuItemControlData WinMsgAction = (IsCheckedMenuItemControlData)sender;
            if (!(WinMsgAction.IsChecked == _openWinMsg.IsChecked))
                _openWinMsg.IsChecked = WinMsgAction.IsChecked;
        }

        /// <summary>
        /// Pushes the dialog's three states to the menu items. Those items are subscribed to these
        /// handlers, which then find equal values and return.
        /// </summary>
        protected override void ExOKCommand()
        {
            EventWarnOperator eventWarn = GlobalBinding.Instance.StatusOper.EventWarnOper;

            eventWarn.PlaySoundAction.OpenPlaySound.IsChecked = _openPlaySound.IsChecked;
            eventWarn.LocalLogAction.OpenLocalLog.IsChecked = _openLocalLog.IsChecked;
            eventWarn.WinMsgAction.OpenWinMsg.IsChecked = _openWinMsg.IsChecked;

            base.ExOKCommand();
        }

        /// <summary>
        /// Cancel reloads from the menu items, discarding unsaved checkbox edits.
        /// </summary>
        protected override void ExCancleCommand()
        {
            InitData();
        }
    }

    /// <summary>
    /// 用于视频截图操作的配置
    /// </summary>
    public class CaptureOperator : ConfigControl
    {
        /// <summary>
        /// Maps an extension (".png") to its wildcard pattern ("*.png"). The values are not read in
        /// this class.
        /// </summary>
        private Dictionary<string, string> _captureType;
        /// <summary>
        /// Holds the extension key chosen in the dialog; it is written to
        /// GlobalVMData.CaptureFormat on OK.
        /// </summary>
        private string _currentCaptureType;

        public CaptureOperator()
        {
            _controlNameKey = "CaptureConfigLabel";

            InitData();
        }

        #region IOperators 成员

        public Dictionary<string, string> CaptureType
        {
            get
            {
                return _captureType;
            }
            set
            {
                _captureType = value;
                NotifyChange();
            }
        }

        public string CurrentCaptureType
        {
            get
            {
                return _currentCaptureType;
            }
            set
            {
                _currentCaptureType = value; 
            }
        }

        /// <summary>
        /// Rebuilds the dictionary with three entries. The current type is taken from
        /// GlobalVMData.CaptureFormat only when that value is a key.
        /// </summary>
        protected override void InitData()
        {
            // Assigned to the field directly, so the CaptureType setter's NotifyChange does not
            // run during a rebuild.
            _captureType = new Dictionary<string, string>();

            _captureType.Add(".png", "*.png");
            _captureType.Add(".bmp", "*.bmp");
            _captureType.Add(".jpg", "*.jpg");

            string savetype = GlobalVMData.CaptureFormat;
            string tmpstr;
            // Only the key's existence matters; tmpstr is discarded. For example, a stored ".gif"
            // matches nothing, so _currentCaptureType keeps its previous value (null on first
            // load).
            if ( _captureType.TryGetValue(savetype, out tmpstr))
            {
                _currentCaptureType = savetype;
            }      

            base.InitData();
        }

        /// <summary>
        /// Saves whatever is currently selected, including null when no stored format matched.
        /// </summary>
        protected override void ExOKCommand()
        {
            GlobalVMData.CaptureFormat = _currentCaptureType;

            base.ExOKCommand();
        }

        protected override void ExCancleCommand()
        {
            InitData();
        }
        #endregion
    }

    /// <summary>
    /// 用于路径操作的配置
    /// </summary>
    public class SaveDirOperator : ConfigControl
    {
        /// <summary>
        /// Creates its own ControlDataCollection before InitData fills it.
        /// </summary>
        public SaveDirOperator()
        {
            _objectControlS = new ControlDataCollection();
            _controlName = "路径设置";

            InitData();
        }

        /// <summary>
        /// Adds one SaveDir per SaveDirTypes value and does not clear first, so it is safe only as
        /// the single call made by the constructor.
        /// </summary>
        protected sealed override void InitData()
        {
            Array value = Enum.GetValues(typeof(SaveDirTypes));
            foreach (var item in value)
            {
                _objectControlS.Add(new SaveDir((SaveDirTypes)item));
            }
        }

        /// <summary>
        /// Each directory persists its path and then runs its own ExOKCommand. The loop returns at
        /// the first item whose IsConfigSucceed is false. Items before it are already saved, and
        /// base.ExOKCommand is then skipped.
        /// </summary>
        protected override void ExOKCommand()
        {
            foreach (SaveDir item in _objectControlS)
            {
                item.ExOK();
                if (!item.IsConfigSucceed)
                    return;
            }

            base.ExOKCommand();
        }

        /// <summary>
        /// Each SaveDir rereads its path from ParamM, dropping unsaved changes.
        /// </summary>
        protected override void ExCancleCommand()
        {
            foreach (SaveDir item in _objectControlS)
                item.ExCancle();
        }

        /// <summary>
        /// Returns the SaveDir for the given type, or null when none matches (via FirstOrDefault).
        /// </summary>
        public SaveDir GetDirByType(SaveDirTypes type)
        {
            return (from dir in _objectControlS.Cast<SaveDir>()
                    where dir.DirectoryType == type
                    select dir).FirstOrDefault();
        }
    }

    public class SaveDir : ConfigControl
    {
        /// <summary>
        /// The default root, "&lt;application directory&gt;\ModuleSave\". Each type's default
        /// folder is "&lt;TypeName&gt;Dir" under it.
        /// </summary>
        private readonly string _baseDir = AppDomain.CurrentDomain.BaseDirectory + "ModuleSave\\";
        private SaveDirTypes _directoryType;
        private string _path;
        private string _filename;
        private ICommand _setPathCmd;
        private ICommand _openDirCmd;

        public SaveDir(SaveDirTypes type) 
        {
            _directoryType = type;
            InitData();        
        }

        /// <summary>
        /// Loads the path from ParamM key "&lt;TypeName&gt;Path", passing
        /// "&lt;root&gt;&lt;TypeName&gt;Dir" as the second argument.
        /// </summary>
        protected sealed override void InitData()
        {
            _path = GlobalManager.ParamM[_directoryType.ToString() + "Path", _baseDir + _directoryType.ToString() + "Dir"];

            // If the folder cannot be checked or created, the default folder path replaces the
            // stored one and is written back to ParamM. That default is not itself created here.
            try
            {
                if (!System.IO.Directory.Exists(_path))
                    System.IO.Directory.CreateDirectory(_path);
            }
            catch (Exception )
            {
                this._path = _baseDir + _directoryType.ToString() + "Dir";
                GlobalManager.ParamM[_directoryType.ToString() + "Path"] = _path;
            }
        }

        #region [ 公共属性 ]

        public SaveDirTypes DirectoryType
        {
            get
            {
                return _directoryType;
            }
            set
            {
                _directoryType = value;
            }
        }

        public string DirTypeName
        {
            get
            {
                // The display name comes from the resource key "<TypeName>DirLabel".
                return ResourceCom.GetString(_directoryType.ToString() + "DirLabel");
            }
        }

        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                try
                {
                    // A trailing backslash is added so GetDirectoryName returns the whole folder.
                    // For example, "D:\Save" becomes "D:\Save\", which yields "D:\Save". The same
                    // happens for input that already ends in "\".
                    string path = value.EndsWith("\\") ? value : value + "\\";
                    string dir = System.IO.Path.GetDirectoryName(path);

                    // A missing folder shows an error dialog and leaves _path unchanged. A null or
                    // malformed value throws, the empty catch swallows it, and the path likewise
                    // stays as it was.
                    if (!System.IO.Directory.Exists(dir))
                    {
                        MessageBox.Show(string.Format("输入的【{0}】目录不存在。", DirTypeName), "错误", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return;
                    }

                    _path = dir;
                    NotifyChange();
                }
                catch (Exception)
                { }             
            }
        }

        public string FileName
        {
            get
            {
                return _filename;
            }
            set
            {
                // Rejects names containing /, \, <, >, * or ?, and keeps the previous name.
                // NotifyChange runs in both branches.
                if (System.Text.RegularExpressions.Regex.IsMatch(value, @"/|\\|<|>|\*|\?"))
                {
                    MessageBox.Show(ResourceCom.GetString("FileRightPrompt") + value + ResourceCom.GetString("InputAgainPrompt"));
                }
                else
                {
                    _filename = value;
                }

                NotifyChange();
            }    
        }
        #endregion

        #region [ 公共Command ]

        public ICommand SetPathCmd
        {
            get
            {
                // The command is created on first access and then reused.
                return _setPathCmd ?? (_setPathCmd = new DelegateCommand(param => ExSetPathCmd()));
            }
        }
        /// <summary>
        /// The folder chosen in the dialog goes straight into _path, bypassing the Path setter's
        /// existence check. Nothing is persisted until ExOK.
        /// </summary>
        private void ExSetPathCmd()
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _path = dialog.SelectedPath;
                NotifyChange();
            }
        }

        public ICommand OpenDirCmd
        {
            get
            {
                return _openDirCmd ?? (_openDirCmd = new DelegateCommand(param => ExOpenDirCmd()));
            }
        }
        /// <summary>
        /// Passes the folder path to Process.Start, which opens it with the shell.
        /// </summary>
        private void ExOpenDirCmd()
        {
            System.Diagnostics.Process.Start(_path);
        }
        #endregion

        #region [ 辅助事件 ]
        /// <summary>
        /// Commits this directory's path to ParamM under "&lt;TypeName&gt;Path" and then runs the
        /// inherited OK handling.
        /// </summary>
        public void ExOK()
        {
            GlobalManager.ParamM[_directoryType.ToString() + "Path"] = _path;
            ExOKCommand();
        }
        /// <summary>
        /// Reloads the stored path, discarding a path picked or typed since the last OK.
        /// </summary>
        public void ExCancle()
        {
            InitData();
        }

        /// <summary>
        /// 根据文件名称返回一个没有重复的路径（文件的保存格式DirectoryType.FileName_ID.），不带扩展名
        /// </summary>
        /// <returns>不包含“.”的文件路径（文件的保存格式DirectoryType.FileName_ID.）</returns>
        private string GetFreeFilePath()
        {
            // Builds "<path>\<filename>_<id>" and raises id from 0 until no file in _path has that
            // stem. For example, with shot_0.png and shot_1.jpg present, the result is
            // "<path>\shot_2".
            int id = 0;
            string fullpath = string.Format(@"{0}\{1}_{2}", _path, _filename, id);

            //检查路径是否存在，不存在则创建该路径
            if (!System.IO.Directory.Exists(_path))
                System.IO.Directory.CreateDirectory(_path);

            //当文件名存在时
            while (FileNameExists(fullpath))
            {
                id++;
                fullpath = string.Format(@"{0}\{1}_{2}", _path, _filename, id);
            }

            return fullpath;
        }

        /// <summary>
        /// 根据文件名称返回一个没有重复的路径（文件的保存格式DirectoryType.FileName_ID.），不带扩展名
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>返回完整的路径DirectoryType.FileName_ID.</returns>
        public string GetFreeFilePath(string fileName)
        {
            // Stores fileName into _filename as a side effect before building the path.
            _filename = fileName;
            return GetFreeFilePath();
        }

        /// <summary>
        /// 根据文件名称返回路径（文件的保存格式DirectoryType.FileName.），不带扩展名
        /// </summary>
        /// <returns>不包含“.”的文件路径（文件的保存格式DirectoryType.FileName.）</returns>
        public string GetOnlyFilePath(string fileName)
        {
            //检查路径是否存在，不存在则创建该路径
            if (!System.IO.Directory.Exists(_path))
                System.IO.Directory.CreateDirectory(_path);

            // Creates the folder if needed but does not check for existing files, so the returned
            // path may name a file that already exists.
            return string.Format(@"{0}\{1}", _path, fileName);
        }

        /// <summary>
        /// 根据文件名称返回一个没有重复的路径（文件的保存格式DirectoryType.FileName_ID.），不带扩展名
        /// </summary>
        /// <returns>不包含“.”的文件路径（文件的保存格式entityname）</returns>
        public string GetDateTimeFilePath(string entityname)
        {
            // Result shape is "<path>\<entityname>_<yyyyMMddHHmmssfff>_<id>". The timestamp is
            // taken again on every loop pass, so both the time part and id can change between
            // attempts.
            int id = 0;
            //检查路径是否存在，不存在则创建该路径
            if (!System.IO.Directory.Exists(_path))
                System.IO.Directory.CreateDirectory(_path);

            // Removes one trailing backslash from _path itself, not only from the local result, so
            // the stored path changes too.
            if(_path.EndsWith("\\"))
                _path= _path.Remove(_path.Length-1,1);

            string fullpath = string.Format(@"{0}\{1}_{2}_{3}", _path, entityname, System.DateTime.Now.ToString("yyyyMMddHHmmssfff"), id);

            //当文件名存在时
            while (FileNameExists(fullpath))
            {
                id++;
                fullpath = string.Format(@"{0}\{1}_{2}_{3}", _path, entityname, System.DateTime.Now.ToString("yyyyMMddHHmmssfff"), id);
            }
            return fullpath;
        }

        /// <summary>
        /// 根据文件名称返回一个没有重复的路径（文件的保存格式DirectoryType.FileName_ID.），不带扩展名
        /// </summary>
        /// <returns>不包含“.”的文件路径（文件的保存格式entityname）</returns>
        public string GetDateTimeFilePath(string entityname,string strpath)
        {
            // Same scheme as the one-argument overload, but in the caller-supplied folder. That
            // folder is used as given, and _path is left untouched.
            int id = 0;
            //检查路径是否存在，不存在则创建该路径
            if (!System.IO.Directory.Exists(strpath))
                System.IO.Directory.CreateDirectory(strpath);


            string fullpath = string.Format(@"{0}\{1}_{2}_{3}", strpath, entityname, System.DateTime.Now.ToString("yyyyMMddHHmmssfff"), id);

            //当文件名存在时
            while (FileNameExistsIn(strpath, fullpath))
            {
                id++;
                fullpath = string.Format(@"{0}\{1}_{2}_{3}", strpath, entityname, System.DateTime.Now.ToString("yyyyMMddHHmmssfff"), id);
            }
            return fullpath;
        }

        /// <summary>
        /// 判断当前路径下文件名是否已经存在，不包括扩展名
        /// </summary>
        /// <param name="filename">文件路径，不包括扩展名</param>
        /// <returns>存在则返回true，不存在则返回false</returns>
        private bool FileNameExists(string filename)
        {
            // Delegates to FileNameExistsIn for _path. That helper strips everything from the last
            // '.' of each full file path and compares the rest with the candidate using
            // case-sensitive string equality. For example, "D:\Cap\a_0.png" yields the stem
            // "D:\Cap\a_0".
            return FileNameExistsIn(_path, filename);
        }

        /// <summary>
        /// 判断指定路径下文件名是否已经存在，不包括扩展名
        /// </summary>
        private bool FileNameExistsIn(string dir, string filename)
        {
            //获取该路径下文件的名称
            string[] files = System.IO.Directory.GetFiles(dir);

            //选择文件名称
            return (from file in files
                    select file.LastIndexOf('.') >= 0 ? file.Substring(0, file.LastIndexOf('.')) : file)
                    .Any(filehead=> filename==filehead);
        }
        #endregion
    }

    /// <summary>
    /// 用于布局操作的配置
    /// </summary>
    public class LayoutOperator : ConfigControl
    {
        private string _newLayoutName;
        private ICommand _setLayoutCmd;
        private ICommand _saveLayoutCommand;
        private ICommand _manageLayoutCommand;

        /// <summary>
        /// Mirrors _currentObject and is assigned alongside it in InitData and ExOKCommand.
        /// </summary>
        private ControlData _curentLayout;
        public ControlData CurentLayout
        {
            get => _curentLayout;
            set => _curentLayout = value;
        }
        public LayoutOperator() 
        {
            _objectControlS = new ControlDataCollection();
            InitData();
        }


        #region 

        /// <summary>
        /// Adds one Layout per .xml file returned by DirectoryCom.CheckDirectory for
        /// "&lt;application directory&gt;\ModuleConfigure\Layout". The file name without its
        /// extension is the layout name.
        /// </summary>
        protected sealed override void InitData()
        {
            List<System.IO.FileInfo> files = DirectoryCom.CheckDirectory(AppDomain.CurrentDomain.BaseDirectory + @"ModuleConfigure\Layout", ".xml");

            foreach (var item in files)
            {
                Layout layout = new Layout(System.IO.Path.GetFileNameWithoutExtension(item.Name)) { ParentObject = this };
                this._objectControlS.Add(layout);

                // The layout whose name equals the stored "LayoutSaveName" setting becomes current
                // and is marked disabled. "DefaultLayout" is passed as the lookup's second
                // argument.
                if (layout.LayoutName == GlobalManager.ParamM["LayoutSaveName", "DefaultLayout"])
                {
                    this._currentObject = layout;
                    this._currentObject.IsEnabled = false;
                    CurentLayout = this._currentObject;
                }
            }
        }
        #endregion

        #region [ 公共属性 ]

        public string NewLayoutName
        {
            get
            {
                return _newLayoutName;
            }
            set
            {
                _newLayoutName = value;
                NotifyChange();
            }
        }
   
        #endregion

        #region [ 私有Command ]

        public ICommand SetLayoutCmd
        {
            get
            {
                return _setLayoutCmd ?? (_setLayoutCmd = new DelegateCommand(param => ExSetLayoutCmd()));
            }
        }
        /// <summary>
        /// Shows a message when no layout is current; otherwise it hands off to that Layout's own
        /// ExSetLayoutCmd.
        /// </summary>
        private void ExSetLayoutCmd()
        {
            if (_currentObject==null)
                MessageBox.Show("当前布局为空");
            else
            {
                ((Layout)this.CurrentObject).ExSetLayoutCmd();
            }
        }

        public ICommand SaveLayoutCommand
        {
            get
            {
                return _saveLayoutCommand ?? (_saveLayoutCommand = new DelegateCommand(param => ExSaveLayoutCommand()));
            }
        }
        private void ExSaveLayoutCommand()
        {
        }

        public ICommand ManageLayoutCommand
        {
            get
            {
                return _manageLayoutCommand ?? (_manageLayoutCommand = new DelegateCommand(param => ExManageLayoutCommand()));
            }
        }
        private void ExManageLayoutCommand()
        {
        }

        #endregion
 
        /// <summary>
        /// OK saves the typed name as a new layout. An empty name, or a name whose .xml file
        /// already exists under ModuleConfigure\Layout, only shows a message and keeps the dialog
        /// open.
        /// </summary>
        protected override void ExOKCommand()
        {
            if (string.IsNullOrEmpty(_newLayoutName))
                MessageBox.Show("布局名称不能为空");
            else if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"ModuleConfigure\Layout\" + _newLayoutName + ".xml"))
                MessageBox.Show("布局已经存在");
            else
            {
                // SaveLayoutEvent is published with the name before the Layout object is created.
                // Writing the layout is left to the event's subscribers.
                GlobalManager.EventAggreator.GetEvent<SaveLayoutEvent>().Publish(_newLayoutName);

                Layout layout = new Layout(_newLayoutName) { ParentObject = this };
                // The previous current layout is deselected and re-enabled, so only the newly
                // saved one stays selected and disabled.
                if (_currentObject != null)
                {
                    _currentObject.IsSelected = false;
                    _currentObject.IsEnabled = true;
                }

                layout.IsSelected = true;
                layout.IsEnabled = false;
                _currentObject = layout;
                CurentLayout = layout;

                this._objectControlS.Add(layout);
                // The new name becomes the stored current layout, so the next InitData picks it.
                GlobalManager.ParamM["LayoutSaveName"] = layout.LayoutName;
                // The pending name is cleared before notifying and closing, so reopening the
                // dialog starts with an empty name.
                _newLayoutName = null;

                NotifyChange();
                OnConfigClose();
            }
        }

        /// <summary>
        /// Clears the pending layout name before the base cancel handling.
        /// </summary>
        protected override void ExCancleCommand()
        {
            _newLayoutName = null;

            base.ExCancleCommand();
        }

        /// <summary>
        /// Removes every selected layout. For each one, RemoveLayoutEvent is published with its
        /// name before it leaves _objectControlS. Every selected item must be a Layout, or the loop
        /// cast throws.
        /// </summary>
        protected override void ExDelCommand()
        {
            if (_selectedObjectControlS.Count <= 0)
                MessageBox.Show("当前布局为空");
            else
            {
                // Iterates a snapshot, so the loop is unaffected if the selection collection
                // changes while items are being removed.
                foreach (Layout item in _selectedObjectControlS.ToList())
                {
                    GlobalManager.EventAggreator.GetEvent<RemoveLayoutEvent>().Publish(item.LayoutName);
                    _objectControlS.Remove(item);
                }
                // The selection is emptied afterwards, so it holds no references to layouts no
                // longer in the list.
                _selectedObjectControlS.Clear();

                MessageBox.Show("布局删除成功");
            }
        }
    }
}
