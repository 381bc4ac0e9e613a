/*
 * Builds the advanced-settings page as a parent config control over child operators for entity
 * state, auto update, decode type, keyboard and an optional default link. The parent's OK and
 * Cancel pass on to each child's OKCommand and CancleCommand. The two children defined here read
 * their values from GlobalManager.ParamM strings and write them back on OK. On both OK and Cancel
 * they rebuild their controls from ParamM, so the page shows the stored values again.
 * EntityStateOperator also sends the device-status setting to the SDK after saving.
 * AutoUpdateOperator maps three radio buttons to one stored mode string.
 */
using System;
using BELLETO.ViewModel.Base;
using BELLETO.Model.ISDK;
using BELLETO.Model.Common;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 高级配置操作器
    /// </summary>
    public class AdvancedOperator : ConfigControl
    {
        #region 二级菜单
        /// <summary>
        /// Child operators, one per sub-menu section; InitData creates all of them except
        /// _defaultLinkOper, which stays null until it is assigned through DefaultLinkOper.
        /// </summary>
        private EntityStateOperator _entityStateOper;
        private DefaultLinkOperator _defaultLinkOper;
        private AutoUpdateOperator _autoUpdateOper;
        private DecodeTypeOperator _DecodeTypeOper;
        private KeyboardOperator _keyboardOper;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public AdvancedOperator()
        {
            this.InitData();
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        protected sealed override void InitData()
        {
            this._entityStateOper = new EntityStateOperator();
            this._autoUpdateOper = new AutoUpdateOperator();
            this._DecodeTypeOper = new DecodeTypeOperator();
            this._keyboardOper = new KeyboardOperator();
            this._keyboardOper.IsIXRARO = false;

            // Normalizes MaxFileSize in ParamM, read with "20" as the default: text that cannot be
            // parsed is reset to "20" and values under 10 are raised to "10"; for example "abc"
            // becomes "20", "5" becomes "10" and "15" is left as it is.
            int maxFileSize;
            if (!int.TryParse(GlobalManager.ParamM["MaxFileSize", "20"], out maxFileSize))
            {
                GlobalManager.ParamM["MaxFileSize"] = "20";
            }
            else
            {
                if (maxFileSize < 10)
                    GlobalManager.ParamM["MaxFileSize"] = "10";
            }

            // IsMultipleDownload is only validated here: text that bool.TryParse rejects is
            // replaced by "false", and the parsed value itself is not used.
            bool isMultiDownload;
            if (!bool.TryParse(GlobalManager.ParamM["IsMultipleDownload", "false"], out isMultiDownload))
            {
                GlobalManager.ParamM["IsMultipleDownload"] = "false";
            }
        }

        #region 二级菜单处理
        /// <summary>
        /// 实体状态配置处理
        /// </summary>
        public EntityStateOperator EntityStateOper
        {
            get { return this._entityStateOper; }
            set { this._entityStateOper = value; }
        }

        /// <summary>
        /// 默认联动配置处理
        /// </summary>
        public DefaultLinkOperator DefaultLinkOper
        {
            // InitData does not create this operator, so while it is null the OK and Cancel steps
            // skip it.
            get { return this._defaultLinkOper; }
            set { this._defaultLinkOper = value; this.NotifyChange(); }
        }

        /// <summary>
        /// 自动更新处理
        /// </summary>
        public AutoUpdateOperator AutoUpdateOper
        {
            get { return this._autoUpdateOper; }
            set { this._autoUpdateOper = value; this.NotifyChange(); }
        }

        /// <summary>
        /// 解码类型操作器
        /// </summary>
        public DecodeTypeOperator DecodeTypeOper
        {
            get { return this._DecodeTypeOper; }
            set { this._DecodeTypeOper = value; this.NotifyChange(); }
        }

        /// <summary>
        /// 键盘配置操作器
        /// </summary>
        public KeyboardOperator KeyboardOper
        {
            get { return this._keyboardOper; }
            set { this._keyboardOper = value; this.NotifyChange(); }
        }
        #endregion

        #region 命令处理
        /// <summary>
        /// 执行确定命令
        /// </summary>
        protected override void ExOKCommand()
        {
            // Runs each child's OK in a fixed order; the default-link child runs last and only
            // when one has been assigned.
            this._entityStateOper.OKCommand.Execute(null);
            this._autoUpdateOper.OKCommand.Execute(null);
            this._DecodeTypeOper.OKCommand.Execute(null);
            this._keyboardOper.OKCommand.Execute(null);

            if (this._defaultLinkOper != null)
            {
                this._defaultLinkOper.OKCommand.Execute(null);

                if (!this._defaultLinkOper.IsConfigSucceed) return;
            }
        }

        /// <summary>
        /// 执行取消命令
        /// </summary>
        protected override void ExCancleCommand()
        {
            // Cancel follows the same order as OK, and the default-link child is checked for null
            // before it reverts.
            this._entityStateOper.CancleCommand.Execute(null);
            this._autoUpdateOper.CancleCommand.Execute(null);
            this._DecodeTypeOper.CancleCommand.Execute(null);
            this._keyboardOper.CancleCommand.Execute(null);

            if (this._defaultLinkOper != null)
            {
                this._defaultLinkOper.CancleCommand.Execute(null);
            }
        }
        #endregion
    }

    /// <summary>
    /// 实体状态配置操作器
    /// </summary>
    public class EntityStateOperator : ConfigControl
    {
        #region ParamM访问键
        /// <summary>
        /// 是否查询设备状态
        /// </summary>
        private const string _isGetDeviceStatus = "IsGetDeviceStatus";
        /// <summary>
        /// 设备状态查询间隔
        /// </summary>
        private const string _checkDeviceStatusTime = "CheckDeviceStatusTime";
        /// <summary>
        /// 是否允许状态异常的设备操作
        /// </summary>
        private const string _isAllowOperate = "IsAllowOperate";
        #endregion

        /// <summary>
        /// The controls are kept in fields as well as in ObjectControlS, so the check-changed
        /// handler and the view bindings can reach them directly.
        /// </summary>
        private CheckBoxControlData _isGetDeviceStatusData;
        private UpdownControlData<int> _checkDeviceStatusTimeData;
        private CheckBoxControlData _isAllowOperateData;

        /// <summary>
        /// 构造函数
        /// </summary>
        public EntityStateOperator()
        {
            // _controlNameKey is set before InitData builds the controls.
            _controlNameKey = "EntityStateConfigLabel";
            InitData();
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        protected sealed override void InitData()
        {
            // Clearing first lets InitData run again after OK or Cancel without adding the
            // controls twice.
            this.ObjectControlS.Clear();

            //是否查询设备状态
            bool isGetStatus = bool.Parse(GlobalManager.ParamM[_isGetDeviceStatus, 
                                "False"]);
            // bool.Parse accepts only "True" or "False" text in any case, so the stored
            // IsGetDeviceStatus value must be one of these; "False" is supplied as the default.
            this._isGetDeviceStatusData = new CheckBoxControlData()
            {
                ControlNameKey = "IsGetDeviceStatusLabel",
                IsChecked = isGetStatus
            };
            // Only this checkbox is watched, because toggling it enables or disables the interval
            // and allow-operate controls.
            _isGetDeviceStatusData.IsCheckedChanged += control_IsCheckedChanged;
            this.ObjectControlS.Add(_isGetDeviceStatusData);

            //设备状态查询间隔
            int t = int.Parse(GlobalManager.ParamM[_checkDeviceStatusTime, "300000"]);
            // The interval is stored in milliseconds and shown in minutes; like the allow-operate
            // control, it starts enabled only when status polling is on.
            this._checkDeviceStatusTimeData = new UpdownControlData<int>()
            {
                ControlNameKey = "CheckDeviceStatusTimeLabel",
                IsEnabled = isGetStatus,
                RelationObject = this
            };
            // Converts milliseconds to minutes with integer division: the default 300000 gives 5,
            // and 90000 gives 1 because the remainder is dropped.
            _checkDeviceStatusTimeData.SelectedItem = (t / 1000 / 60);
            this.ObjectControlS.Add(_checkDeviceStatusTimeData);

            //是否允许状态异常的设备操作
            bool isAllowOperate = bool.Parse(GlobalManager.ParamM[_isAllowOperate,
                                "True"]);
            // Allow-operate uses "True" as its default and, like the interval, is enabled only
            // while polling is on.
            this._isAllowOperateData = new CheckBoxControlData()
            {
                ControlNameKey = "IsAllowOperateLabel",
                IsChecked = isAllowOperate,
                IsEnabled = isGetStatus
            };
            this.ObjectControlS.Add(_isAllowOperateData);
        }

        /// <summary>
        /// Sets the IsEnabled of both dependent controls to the polling checkbox's checked state; a
        /// sender that is not a CheckBoxControlData is ignored.
        /// </summary>
        private void control_IsCheckedChanged(object sender, EventArgs e)
        {
            var cbControl = sender as CheckBoxControlData;
            if(cbControl != null)
            {
                this._checkDeviceStatusTimeData.IsEnabled = 
                    this._isAllowOperateData.IsEnabled = 
                    cbControl.IsChecked;
            }
        }

        #region 视图绑定
        /// <summary>
        /// 是否查询设备状态
        /// </summary>
        public CheckBoxControlData IsGetDeviceStatusData
        {
            get { return this._isGetDeviceStatusData; }
        }
        /// <summary>
        /// 设备状态查询间隔
        /// </summary>
        public UpdownControlData<int> CheckDeviceStatusTimeData
        {
            get { return this._checkDeviceStatusTimeData; }
        }
        /// <summary>
        /// 是否允许状态异常的设备操作
        /// </summary>
        public CheckBoxControlData IsAllowOperateData
        {
            get { return this._isAllowOperateData; }
        }
        #endregion

        #region 命令处理
        /// <summary>
        /// 执行确定命令
        /// </summary>
        protected override void ExOKCommand()
        {
            // Each control is matched by its type and ControlNameKey and written back to its
            // ParamM key; controls with any other key are skipped.
            foreach (var item in this.ObjectControlS)
            {
                if(item is CheckBoxControlData)
                {
                    if((item as CheckBoxControlData).ControlNameKey == 
                        "IsGetDeviceStatusLabel")
                    {
                        GlobalManager.ParamM[_isGetDeviceStatus] = item.IsChecked.ToString();
                    }
                    else if ((item as CheckBoxControlData).ControlNameKey ==
                        "IsAllowOperateLabel")
                    {
                        GlobalManager.ParamM[_isAllowOperate] = item.IsChecked.ToString();
                    }
                }
                else if(item is UpdownControlData<int>)
                {
                    if((item as UpdownControlData<int>).ControlNameKey == 
                        "CheckDeviceStatusTimeLabel")
                    {
                        // Converts minutes back to milliseconds, so 5 is stored as "300000".
                        GlobalManager.ParamM[_checkDeviceStatusTime]
                            = ((item as UpdownControlData<int>).SelectedItem * 1000 * 60).ToString();
                    }
                }
            }

            // After base OK, InitData rebuilds the controls from the stored values, and then the
            // SDK entity state is updated from GlobalVMData.IsGetDeviceStatus.
            base.ExOKCommand();

            //重新初始化
            this.InitData();

            //设置SDK
            GlobalSDKData.EntityA.UpdateState(GlobalVMData.IsGetDeviceStatus);
        }

        /// <summary>
        /// 执行取消命令
        /// </summary>
        protected override void ExCancleCommand()
        {
            // Cancel discards edits by rebuilding the controls from ParamM.
            this.InitData();
        }
        #endregion
    }

    /// <summary>
    /// 自动更新配置操作器
    /// </summary>
    public class AutoUpdateOperator : ConfigControl
    {
        /// <summary>
        /// The three radio buttons share GroupName AutoUpdateMode and map to the stored mode
        /// strings AutoSetup, OnlyRemind and DoNothing.
        /// </summary>
        private RadioButtonControlData _autoSetupOpen;
        private RadioButtonControlData _onlyRemindOpen;
        private RadioButtonControlData _doNothingOpen;
        private string _currentUpdateMode;
        private string _autoUpdateUrl;
        private bool _isNeedModify;
        private string _userId;
        private string _password;

        /// <summary>
        /// 当前更新模式
        /// </summary>
        public string CurrentUpdateMode
        {
            get { return this._currentUpdateMode; }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public AutoUpdateOperator()
        {
            _controlNameKey = "AutoUpdateConfigLabel";
            InitData();
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        protected sealed override void InitData()
        {
            this.ObjectControlS.Clear();

            // The mode defaults to AutoSetup; a stored value that matches none of the three
            // strings leaves every radio button unchecked.
            this._currentUpdateMode = GlobalManager.ParamM["AutoUpdateMode", 
                "AutoSetup"];

            this._autoSetupOpen = new RadioButtonControlData()
            {
                ControlNameKey = "AutoSetupLabel",
                GroupName = "AutoUpdateMode",
                IsChecked = "AutoSetup" == this._currentUpdateMode
            };
            this._onlyRemindOpen = new RadioButtonControlData()
            {
                ControlNameKey = "OnlyRemindLabel",
                GroupName = "AutoUpdateMode",
                IsChecked = "OnlyRemind" == this._currentUpdateMode
            };
            this._doNothingOpen = new RadioButtonControlData()
            {
                ControlNameKey = "DoNothingLabel",
                GroupName = "AutoUpdateMode",
                IsChecked = "DoNothing" == this._currentUpdateMode
            };
            // Only the DoNothing button is watched, because IsNeedModify depends only on whether
            // it is checked.
            _doNothingOpen.IsCheckedChanged += _doNothingOpen_IsCheckedChanged;

            ObjectControlS.Add(_autoSetupOpen);
            ObjectControlS.Add(_onlyRemindOpen);
            ObjectControlS.Add(_doNothingOpen);

            // The URL is read from GlobalVMData.UpdateUrl, while OK writes it to ParamM under
            // UpdateUrl.
            this._autoUpdateUrl = GlobalVMData.UpdateUrl;
            this._userId = GlobalManager.ParamM["FTPUserID", "admin"];
            this._password = GlobalManager.ParamM["FTPUserPassword", "12345"];
            // IsNeedModify starts true unless DoNothing is the selected mode.
            this._isNeedModify = !this._doNothingOpen.IsChecked;
        }

        /// <summary>
        /// Sets IsNeedModify to the opposite of the DoNothing button's checked state: checking
        /// DoNothing sets it false, and unchecking it sets it true.
        /// </summary>
        private void _doNothingOpen_IsCheckedChanged(object sender, EventArgs e)
        {
            var rbControl = sender as RadioButtonControlData;

            if (rbControl.IsChecked)
                IsNeedModify = false;
            else
                IsNeedModify = true;
        }

        #region 视图绑定
        /// <summary>
        /// 自动更新地址
        /// </summary>
        public string AutoUpdateUrl
        {
            get { return this._autoUpdateUrl; }
            set
            {
                this._autoUpdateUrl = value;
                this.NotifyChange();
            }
        }

        public bool IsNeedModify
        {
            get { return this._isNeedModify; }
            set
            {
                this._isNeedModify = value;
                this.NotifyChange();
            }
        }
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserId
        {
            get { return this._userId; }
            set
            {
                this._userId = value;
            }
        }
        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get { return this._password; }
            set
            {
                this._password = value;
            }
        }
        #endregion

        #region 命令处理
        /// <summary>
        /// 执行确定命令
        /// </summary>
        protected override void ExOKCommand()
        {
            // The first checked button decides the mode; if none is checked, an empty string is
            // stored.
            string mode = string.Empty;
            if (_autoSetupOpen.IsChecked)
            {
                mode = "AutoSetup";
            }
            else if (_onlyRemindOpen.IsChecked)
            {
                mode = "OnlyRemind";
            }
            else if (_doNothingOpen.IsChecked)
            {
                mode = "DoNothing";
            }
            GlobalManager.ParamM["AutoUpdateMode"] = mode;
            GlobalManager.ParamM["UpdateUrl"] = AutoUpdateUrl;
            GlobalManager.ParamM["FTPUserID"] = UserId;
            GlobalManager.ParamM["FTPUserPassword"] = Password;

            // InitData after base OK reloads everything from ParamM, so the controls match what
            // was saved.
            base.ExOKCommand();

            //重新初始化数据
            InitData();
        }

        /// <summary>
        /// 执行取消命令
        /// </summary>
        protected override void ExCancleCommand()
        {
            //重新初始化数据
            InitData();
        }
        #endregion
    }
}
