/*
 * Wraps one multi-decoder record as a node in the configuration tree. It builds a device object by
 * reflection from the SDK assembly, connects on a background task, and starts a polling thread
 * that calls MultiDecoderRefresh every five seconds. Each poll sets the online flag, shows or
 * collapses MDChannel child controls by ChannelID, creates controls for new channels on the UI
 * dispatcher, and publishes MultiDecoderStateChangedEvent. In configuration mode the OK command
 * validates the input, then either saves a new record into the assist list or, for an edit, lets
 * EditObjectNotified swap the record in place and reinitialise. InitMDecoder must run before
 * InitData, because InitData does nothing without a device object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using ValroRio.Event;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using ExMessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
    public class MultiDecoder : ConfigControl
    {
        /// <summary>
        /// True only when the four-argument configuration constructor is used; the data-only
        /// constructor sets it false.
        /// </summary>
        private readonly bool _isConfig;

        //BELLETO.Model.WELSANIX.dll(沈海万解)
        private string _mdType;
        private System.Timers.Timer _refreshTimer;

        /// <summary>
        /// Stop flag for the polling loop. CleanData and ExDelCommand set it, and InitData clears
        /// it before starting a new thread.
        /// </summary>
        private bool _isExit ;

        //数据对象
        private MMultiDecoderData _multiDecoderDataItem;
        private MIMultiDecoder _multiDecoderItem;
        /// <summary>
        /// Polling thread. Its loop also compares itself with this field, so a thread replaced by a
        /// later InitData leaves its loop.
        /// </summary>
        private Thread _refresh;
        /// <summary>
        /// Assigned only by the configuration constructor; the add, edit and validation paths read
        /// it.
        /// </summary>
        private readonly MMultiDecoderDataAssist _multiDecoderDataA;

        /// <summary>
        /// Starts true. The connect result and every poll overwrite it, and EntityState reports
        /// OffLine while it is false.
        /// </summary>
        private bool _isOnline = true;

        public MMultiDecoderData MultiDecoderDataItem => _multiDecoderDataItem;

        public MIMultiDecoder MultiDecoderItem => _multiDecoderItem;

        public bool IsOnline => _isOnline;

        /// <summary>
        /// Snapshot of HandleString, taken after InitMDecoder and again after a successful OK.
        /// </summary>
        private string _originalHandleString;

        #region Construct

        /// <summary>
        /// Runtime constructor: creates the device object but does not connect, because InitData is
        /// not called here.
        /// </summary>
        public MultiDecoder(MMultiDecoderData multiDecoderData)
        {
            _isConfig = false;
            _multiDecoderDataItem = multiDecoderData;
            InitMDecoder(_multiDecoderDataItem); 
        }

        public MultiDecoder(MMultiDecoderData multiDecoderData, MMultiDecoderDataAssist multiDecoderDataA,
            MTVWallLayoutAssist tvWallLayoutA, ConfigStatusTypes status)
        {
            _isConfig = true;
            ConfigType = status;

            _multiDecoderDataItem = multiDecoderData;
            _multiDecoderDataA = multiDecoderDataA;
            _controlImageKey = "EntityMultiDecoderIcoSource";

            // A Port of -1 marks a record not yet saved. The type read from the "MDType" setting
            // (MD880 by default) picks the defaults: MD880 gets port 30001 and MDNew gets 8081.
            // Any other setting leaves Port at -1 and MDType unchanged. No device object is built
            // in this branch; that happens at OK in add mode.
            if (_multiDecoderDataItem.Port == -1)
            {
                _mdType = GlobalManager.ConfigM["MDType", MDTypes.MD880.ToString()];

                if (_mdType == MDTypes.MD880.ToString())
                {
                    _multiDecoderDataItem.MDType = MDTypes.MD880;
                    _multiDecoderDataItem.Port = 30001;
                }
                else if (_mdType == MDTypes.MDNew.ToString())
                {
                    _multiDecoderDataItem.MDType = MDTypes.MDNew;
                    _multiDecoderDataItem.Port = 8081; //沈海万解默认端口
                }
            }
            else
            {
                InitMDecoder(_multiDecoderDataItem);

                // Only the browsing mode connects; the other modes for an existing record get a
                // device object without connecting.
                if (ConfigType == ConfigStatusTypes.InBrowser)
                {
                    InitData();
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the configured type again on every call. MD880 passes IP and port, MDNew also
        /// passes user name and password, and any other type passes null parameters. Because of the
        /// "as" cast, a wrong result type leaves _multiDecoderItem null, which InitData and
        /// MultiDecoderRefresh treat as nothing to do.
        /// </summary>
        private void InitMDecoder(MMultiDecoderData multiDecoderData)
        {
            object[] param = null;
            _mdType = GlobalManager.ConfigM["MDType", MDTypes.MD880.ToString()];

            if (_mdType == MDTypes.MD880.ToString())
            {
                param = new object[] { multiDecoderData.IPAddress, multiDecoderData.Port};
            }
            else if (_mdType == MDTypes.MDNew.ToString())
            {
                param = new object[] { multiDecoderData.IPAddress, multiDecoderData.Port , multiDecoderData.UserName ,multiDecoderData.Password};
            }
            _multiDecoderItem = CreatorCom.CreateObjectByParam(GlobalVMData.MDSDKAssemblyName,
                 "MMultiDecoder", param)
                as MIMultiDecoder;

            HandleString = multiDecoderData.ObjName;
            _controlName = multiDecoderData.Name;
            //进行管理平台判断配置更改的字符串
            _originalHandleString = HandleString;
        }

        /// <summary>
        /// CleanData runs first so any earlier polling thread is stopped before the children are
        /// cleared and a new one is started. The connect result only sets the online flag. The
        /// polling thread starts even after a failed connect, so a later poll that sees channels
        /// brings the node online.
        /// </summary>
        protected sealed override void InitData()
        {
            _isLoad = false;
            CleanData();
            _isExit = false;
            ObjectControlS.Clear();
            Task.Factory.StartNew(() =>
            {
                if(_multiDecoderItem == null)
                    return;

                bool ret = _multiDecoderItem.ConnectMultiDecoder();
                if (ret)
                {
                    _isOnline = true;
                }
                else
                {
                    _isOnline = false;
                }

                _refresh = new Thread(() =>
                {
                    // The sleep comes before each refresh, so the first poll happens five seconds
                    // after the thread starts.
                    while (!_isExit && _refresh == Thread.CurrentThread)
                    {
                        Thread.Sleep(5000);
                        MultiDecoderRefresh();
                    }
                    Dispatcher.Run();
                });
                // Background means this thread does not keep the process alive at shutdown.
                _refresh.SetApartmentState(ApartmentState.STA);
                _refresh.IsBackground = true;
                _refresh.Start();

                // Assigned through the field, so the "IsLoad" notification is not raised; the
                // NotifyChange call that follows is the only notification here.
                _isLoad = true;

                NotifyChange();
            });
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return MultiDecoderDataItem.Name; }
            set
            {
                MultiDecoderDataItem.Name = value;
                NotifyChange();
            }
        }

        public string IPAddress
        {
            get { return MultiDecoderDataItem.IPAddress; }
            set
            {
                MultiDecoderDataItem.IPAddress = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// UserName, Password and Port write to the record without raising a change notification.
        /// </summary>
        public string UserName
        {
            get { return MultiDecoderDataItem.UserName; }
            set
            {
                MultiDecoderDataItem.UserName = value;
            }
        }

        public string Password
        {
            get { return MultiDecoderDataItem.Password; }
            set
            {
                MultiDecoderDataItem.Password = value;
            }
        }

        public int Port
        {
            get { return MultiDecoderDataItem.Port; }
            set
            {
                MultiDecoderDataItem.Port = value;
            }
        }

        public int ChannelCount
        {
            get { return MultiDecoderDataItem.ChannelCount; }
            set
            {
                MultiDecoderDataItem.ChannelCount = value;
                NotifyChange();
            }
        }

        public MDTypes MDType
        {
            get { return MultiDecoderDataItem.MDType; }
            set
            {
                MultiDecoderDataItem.MDType = value;
                NotifyChange();
            }
        }

        protected EntityStates _entityState;

        public EntityStates EntityState
        {
            get
            {
                //优先显示离线状态
                return IsOnline
                    ? _entityState
                    : EntityStates.OffLine;
            }
            set
            {
                _entityState = value;
                NotifyChange();
            }
        }

        public ImageSource MDStateImage
        {
            // The resource key is built from the state name, e.g. OffLine gives
            // "StateOffLineIcoSource".
            get { return ResourceCom.GetImageSource("State" + EntityState + "IcoSource"); }
        }

        private bool _isLoad = false;

        public bool IsLoad
        {
            get { return _isLoad; }
            set
            {
                _isLoad = value;
                NotifyChange("IsLoad");
            }
        }

        #endregion

        #region Control Command

        /// <summary>
        /// 确定命令处理
        /// </summary>
        protected override void ExOKCommand()
        {
            // Validation runs first; on failure nothing is changed or saved.
            if (!TestInputData()) return;
            //操作类型：编辑
            if (ConfigType == ConfigStatusTypes.InEdit)
            {
                if(!TestEditData()) return;
                // In edit mode nothing is saved here; the control that receives the notification
                // replaces and saves the record in EditObjectNotified.
                OnObjectNotified();
            }
            //操作类型：新建
            else if (ConfigType == ConfigStatusTypes.InAdd)
            {
                // The handle must be set before TestAddData, because its third check compares
                // ObjName.
                MultiDecoderDataItem.ObjName = String.Format("{0}:{1}", MultiDecoderDataItem.IPAddress, MultiDecoderDataItem.Port);
                if (!TestAddData()) return;
                _multiDecoderDataA.MultiDecoderDataList.Add(MultiDecoderDataItem);
                ParentObject.ObjectControlS.Add(this);
                _multiDecoderDataA.SaveData();

                // The device object is created and connected only after the record has been added
                // to the list and saved.
                InitMDecoder(_multiDecoderDataItem);

                InitData();
            }

            _originalHandleString = HandleString;

            base.ExOKCommand();
        }

        protected override void ExEditCommand()
        {
            ((ConfigControl)ParentObject).EditCommand.Execute(null);
        }
        protected override void ExDelCommand()
        {
            // Also sets the stop flag before handing the deletion to the parent, which must be a
            // MultiDecoderOperator.
            if (!IsEnabled) return;

            _isExit = true;
            ((MultiDecoderOperator)ParentObject).OnDelCommand(this);
        }

        #endregion
        
        #region NotifyEvent

        /// <summary>
        /// The sender is the edited copy. Layout references are notified first, then the old record
        /// is replaced at the same index so list order is kept. Precondition: the current record is
        /// in the list, otherwise IndexOf gives -1 and Insert throws. After saving, this control
        /// switches to the new record and rebuilds and reconnects its device.
        /// </summary>
        public override void EditObjectNotified(object sender, EventArgs e)
        {
            var multiDecoder = sender as MultiDecoder;
            if (multiDecoder != null)
            {
                /*
                 * 保存时，对布局中万解引用进行移除处理，
                 * 保存为非法数据软件报错
                 */
                TVWallManageContent content = GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
                if (content != null)
                {
                    content.TVWallConfigOper.TVWallLayoutOper.MDDelectedNotify(this);
                }

                int index = _multiDecoderDataA.MultiDecoderDataList.IndexOf(MultiDecoderDataItem);
                _multiDecoderDataA.MultiDecoderDataList.Remove(MultiDecoderDataItem);
                _multiDecoderDataA.MultiDecoderDataList.Insert(index, multiDecoder.MultiDecoderDataItem);

                _multiDecoderDataA.SaveData();
               
                _multiDecoderDataItem = multiDecoder.MultiDecoderDataItem;

                InitMDecoder(_multiDecoderDataItem);
                InitData();
            }
            base.EditObjectNotified(sender, e);
        }

        #endregion

        public override void CleanData()
        {
            // Setting the flag first also stops a loop that is between checks if the abort does
            // not reach it.
            _isExit = true;
            if (_refresh != null)
            {
                _refresh.Abort();
                _refresh = null;
            }
        }

        #region InnerMethod

        /// <summary>
        /// Checks run in order and the first failure shows its message and returns false. Port only
        /// rejects negatives, so 0 passes and -1 fails. User name and password are required only
        /// when the SDK assembly name matches the compared value.
        /// </summary>
        private bool TestInputData()
        {
            if (String.IsNullOrEmpty(MultiDecoderDataItem.Name))
            {
                ExMessageBox.Show("万解名称不能为空！");
                return false;
            }
            if (!InputRegex.RegexInputData(RegexType.String, MultiDecoderDataItem.Name))
            {
                ExMessageBox.Show("万解名称不能包含特殊字符！");
                return false;
            }
            if (String.IsNullOrEmpty(MultiDecoderDataItem.IPAddress))
            {
                ExMessageBox.Show("IP地址不能为空！");
                return false;
            }
            if (!IsIpAddress(MultiDecoderDataItem.IPAddress))
            {
                ExMessageBox.Show("IP地址填写有误！");
                return false;
            }
            if (!InputRegex.RegexInputData(RegexType.String, MultiDecoderDataItem.Name))
            {
                ExMessageBox.Show("万解名称不能包含特殊字符。");
                return false;
            }
            if (MultiDecoderDataItem.Port < 0)
            {
                ExMessageBox.Show("端口号不正确请重新填写！");
                return false;
            }
            if (GlobalVMData.MDSDKAssemblyName == "BELLETO.Model.WELSANIX")
            {
                if (String.IsNullOrEmpty(MultiDecoderDataItem.UserName))
                {
                    ExMessageBox.Show("用户名不能为空！");
                    return false;
                }
                if (String.IsNullOrEmpty(MultiDecoderDataItem.Password))
                {
                    ExMessageBox.Show("密码不能为空！");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Three duplicate checks against the saved list: same display name, same IP on any port,
        /// and same "IP:port" handle.
        /// </summary>
        private bool TestAddData()
        {
            //条件1：存在相同的显示名称
            if (ConfigHepler.NameContains(_multiDecoderDataA.MultiDecoderDataList,
                MultiDecoderDataItem.Name))
            {
                ExMessageBox.Show("万解名称已存在");
                return false;
            }
            //条件2：存在相同的IP地址
            if (
                _multiDecoderDataA.MultiDecoderDataList.Exists(
                    x => x.IPAddress == MultiDecoderDataItem.IPAddress))
            {
                ExMessageBox.Show("万解已存在，请输入其他IP");
                return false;
            }
            //条件3：存在相同的HandleString
            if (ConfigHepler.HandleStringContains(
                _multiDecoderDataA.MultiDecoderDataList, MultiDecoderDataItem.ObjName)
                )
            {
                ExMessageBox.Show("万解已存在，请输入其他IP或端口");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The name check excludes the object being edited. A handle collision is ignored when the
        /// new "IP:port" equals this record's own ObjName. ObjName is updated only after both
        /// checks pass.
        /// </summary>
        private bool TestEditData()
        {
            //条件1：存在相同的显示名称
            if (ConfigHepler.NameContains(_multiDecoderDataA.MultiDecoderDataList,
                ((MultiDecoder)ParentObject.CurrentObject).MultiDecoderDataItem,
                MultiDecoderDataItem.Name))
            {
                ExMessageBox.Show("万解名称已存在");
                return false;
            }

            String handle = string.Format("{0}:{1}", MultiDecoderDataItem.IPAddress, MultiDecoderDataItem.Port);
            //条件2：存在相同的HandleString
            if (ConfigHepler.HandleStringContains(
                _multiDecoderDataA.MultiDecoderDataList, handle)
                && handle != MultiDecoderDataItem.ObjName)
            {
                ExMessageBox.Show("万解已存在，请输入其他IP或端口");
                return false;
            }
            MultiDecoderDataItem.ObjName = handle;
            return true;
        }

        private bool IsIpAddress(string str)
        {
            const string pattern2 = @"^(?:(?:25[0-5]|2[0-4]\d|[01]\d\d|\d?\d)(?(\.?\d)\.)){4}$";
            Regex rex = new Regex(pattern2);
            return rex.IsMatch(str);
        }

        private void  InitMDNew(List<MIMDChannel> mdList)
        {
            foreach (var item in mdList)
            {
                var tmpTVWallScreen = new MTVWallScreen
                {
                    Name = "通道" + (item.ChannelID + 1),
                    ChannelID = item.ChannelID,
                    MDHandleString = HandleString,
                    ObjName = MultiDecoderDataItem.IPAddress +
                                ":" + MultiDecoderDataItem.Port + "/Channel" + (item.ChannelID + 1)
                };
                tmpTVWallScreen.ChannelPath = MultiDecoderDataItem.Name + "/" + tmpTVWallScreen.Name;

                MDChannel mdChannel = new MDChannel(tmpTVWallScreen, item)
                {
                    ParentObject = this,
                    HandleString = tmpTVWallScreen.ObjName,
                    ChannelGuid = Guid.NewGuid().ToString(),
                    ControlVis = System.Windows.Visibility.Visible,
                };
                ObjectControlS.Add(mdChannel);
            }

            NotifyChange();
        }

        /// <summary>
        /// Builds ChannelCount children from the stored count, not from the device, and passes the
        /// whole device object to each instead of a channel object.
        /// </summary>
        private void InitMD880()
        {
            //子类初始化
            for (int i = 0; i < ChannelCount; i++)
            {
                var tmpTVWallScreen = new MTVWallScreen
                {
                    Name = "通道" + (i + 1),
                    ChannelID = i,
                    MDHandleString = HandleString,
                    ObjName = MultiDecoderDataItem.IPAddress +
                                ":" + MultiDecoderDataItem.Port + "/Channel" + (i + 1)
                };
                tmpTVWallScreen.ChannelPath = MultiDecoderDataItem.Name + "/" + tmpTVWallScreen.Name;
                ObjectControlS.Add(new MDChannel(tmpTVWallScreen, _multiDecoderItem) { ParentObject = this });
            }
            NotifyChange();
        }

        /// <summary>
        /// Runs on the polling thread. A null or empty channel list marks the node offline and
        /// collapses every child. Otherwise the node is online: children whose ChannelID the device
        /// still reports become visible, the rest are collapsed, and unmatched device channels get
        /// new controls. Example: children 0, 1 and 2 with the device reporting 1, 2 and 3 leave 1
        /// and 2 visible, collapse 0 and create a control for 3.
        /// </summary>
        private void MultiDecoderRefresh()
        {
            if (_multiDecoderItem == null)   return;

            var mdList = _multiDecoderItem.MDChannels;
            if (mdList == null || mdList.Count == 0)
            {
                _isOnline = false;
                foreach (var control in ObjectControlS)
                {
                    // Every child must be an MDChannel; any other type makes this cast throw.
                    var item = (MDChannel)control;
                    item.ControlVis = Visibility.Collapsed;
                }
                NotifyChange();
            }
            else
            {
                _isOnline = true;

                // The snapshot is taken on the dispatcher when an application exists, so later
                // loops work on a copy instead of the UI collection.
                var oldControlS = Application.Current != null
                    ? Application.Current.Dispatcher.Invoke((Func<List<MDChannel>>) (() => ObjectControlS.Cast<MDChannel>().ToList()))
                    : ObjectControlS.Cast<MDChannel>().ToList();
                var unLoss = oldControlS.FindAll(x => mdList.Exists(y => y.ChannelID==x.ChannelID));
                foreach (var item in unLoss)
                {
                    item.ControlVis = Visibility.Visible;
                }
                var more = new List<MIMDChannel>();
                foreach (var item in oldControlS)
                {
                    var item1 = (MDChannel)item;
                    if (!unLoss.Exists(y => y.ChannelID == item1.ChannelID))
                    {
                        ((MDChannel)item).ControlVis = Visibility.Collapsed;
                    }
                }
                foreach (var item in mdList)
                {
                    if (!unLoss.Exists(y => y.ChannelID == item.ChannelID))
                    {
                        more.Add(item);
                    }
                }

                // Without an Application, new channels are found but no controls are created for
                // them.
                if (Application.Current != null)
                    Application.Current.Dispatcher.Invoke((Action) (() =>
                    {
                        InitMDNew(more);
                    }), null);
            }

            // Published after both branches, so subscribers are told after every poll, online or
            // not.
            GlobalManager.EventAggreator.GetEvent<MultiDecoderStateChangedEvent>().Publish(this);
        }

        #endregion
    }
}
