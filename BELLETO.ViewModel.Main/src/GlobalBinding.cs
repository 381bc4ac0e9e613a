/*
 * Holds one process-wide GlobalBinding, created by the static constructor, through which view
 * models and bindings reach the login data and the main operator objects. Most operators are
 * created on first property read and then cached in their fields. ClearGlobal shuts several of
 * them down and drops them, so later reads build fresh ones. It also logs out and clears the
 * shared global data.
 */
using BELLETO.Model.Common;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 全局绑定
    /// </summary>
    public class GlobalBinding
    {
        #region 成员

        /// <summary>
        /// Set by the static constructor; GlobalMethod and other callers reach every operator
        /// through it.
        /// </summary>
        public static GlobalBinding Instance;
        private LoginInfo _loginInfo;
        private MainMenuOperator _mainMenuOper;
        private StatusOperator _statusOper;
        private MainDockOperator _mainDockOper;
        private SysConfigOperator _sysConfigOper;
        private AccessOperator _accessOper;
        private SoftDogOperator _softDogOper;
        #endregion

        #region 构造器
        /// <summary>
        /// 构造器
        /// </summary>
        static GlobalBinding()
        {
            // The static constructor runs before the type is first used, so Instance exists by the
            // time any caller reads it.
            if (Instance == null)
                Instance = new GlobalBinding();
        }
        #endregion

        #region 属性
        /// <summary>
        /// 当前数据绑定实例
        /// </summary>
        public GlobalBinding BindingInstance
        {
            // Returns the shared static instance rather than this, so a binding that starts from
            // any GlobalBinding object reaches the same data.
            get { return Instance; }
        }
        /// <summary>
        /// 登录信息
        /// </summary>
        public LoginInfo LoginInfo 
        {
            get
            {
                return _loginInfo;
            }
            set
            {
                _loginInfo = value;
            }
        }

        /// <summary>
        /// 主界面菜单逻辑
        /// </summary>
        public MainMenuOperator MainMenuOper
        {
            get
            {
                if (_mainMenuOper == null)
                {
                    // Takes the MainMenuOperator singleton. ClearGlobal nulls this field, so the
                    // next read fetches Instence again.
                    _mainMenuOper = MainMenuOperator.Instence;
                }
                return _mainMenuOper;
            }
        }
        /// <summary>
        /// 状态信息
        /// </summary>
        public StatusOperator StatusOper
        {
            get
            {
                // Created on first read. ClearGlobal stops it and nulls the field, so a later read
                // builds a new one.
                return _statusOper ?? (_statusOper = new StatusOperator());
            }
        }
        /// <summary>
        /// 主界面停靠逻辑
        /// </summary>
        public MainDockOperator MainDockOper
        {
            get
            {
                return _mainDockOper ?? (_mainDockOper = new MainDockOperator());
            }
        }
        /// <summary>
        /// 系统配置
        /// </summary>
        public SysConfigOperator SysConfigOper
        {
            get
            {
                return _sysConfigOper ?? (_sysConfigOper = new SysConfigOperator());
            }
            set
            {
                _sysConfigOper = value;
            }
        }

        public AccessOperator AccessOper
        {
            get
            {
                return _accessOper ?? (_accessOper = new AccessOperator());
            }
        }

        /// <summary>
        /// 加密锁逻辑
        /// </summary>
        public SoftDogOperator SoftDogOper
        {
            get { return _softDogOper ?? (_softDogOper = new SoftDogOperator()); }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 清理全局对象
        /// </summary>
        public void ClearGlobal()
        {
            // Uses the fields directly rather than the lazy properties, so the menu, status, dock
            // and config operators and LoginInfo must already exist. Order: shut down and drop
            // each operator, clear cached content controls, log out, clear the shared data stores,
            // then force a collection. AccessOper and SoftDogOper keep their instances.
            _mainMenuOper.AppExit();
            _mainMenuOper = null;
            _statusOper.Stop();
            _statusOper = null;
            _mainDockOper.ClearData();
            _mainDockOper = null;
            _sysConfigOper.AppExit();
            _sysConfigOper = null;
            ContentFactory.controlDic.Clear();

            _loginInfo.LogoutServer();

            GlobalManager.CleanData();
            GlobalVMData.CleanData();
            System.GC.Collect();
        }
        #endregion
    }
}
