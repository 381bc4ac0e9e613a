/*
 * Base view model for content that can switch into or out of explorer (editing) mode, with the
 * state persisted in the global parameter store under DataConfigKey. Setting DataConfigKey loads
 * the stored state, or forces it on in config-test mode. Setting IsExplorer saves the new state
 * and enforces the config access check when leaving the mode. It also runs ManageExplorer when the
 * config assistant asks for a refresh, then raises IsExplorerChanged and notifies bindings.
 * Refresh wraps UpdateNotify and a change notification in the _isRefresh flag.
 */
using System;
using System.Windows;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 内容数据抽象类
    /// </summary>
    public abstract class ContentData : ViewModelBase
    {
        #region 成员变量
        /// <summary>
        /// Key under which the explorer state is read from and written to GlobalManager.ParamM; it
        /// must be set before IsExplorer changes, since the change handler writes under it.
        /// </summary>
        private string _dataConfigKey;
        /// <summary>
        /// 内部配置器
        /// </summary>
        protected MAConfigAssist _configA;
        /// <summary>
        /// 是否刷新（控制配置器）
        /// </summary>
        protected bool _isRefresh;
        /// <summary>
        /// 数据是否正编辑中（是否处于编辑模式）
        /// </summary>
        private bool _isExplorer;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        protected ContentData()
        {
            // AppInit is virtual and runs from this constructor, so an override runs before the
            // derived class's own constructor body has executed.
            AppInit();
        }
        #endregion

        #region 属性
        protected string DataConfigKey
        {
            get { return _dataConfigKey; }
            set
            {
                _dataConfigKey = value;
                // 如果开启测试编辑模式
                if (GlobalVMData.IsConfigTest)
                    _isExplorer = true;
                else
                {
                    string resut = GlobalManager.ParamM[_dataConfigKey, "true"];
                    // bool.Parse accepts only true or false in any letter case and throws
                    // FormatException on any other value stored under the key.
                    _isExplorer = bool.Parse(resut);
                }
            }
        }
        /// <summary>
        /// 数据是否正编辑中（是否处于编辑模式）
        /// </summary>
        public bool IsExplorer
        {
            get { return _isExplorer; }
            set
            {
                _isExplorer = value;
                // Dispatcher.Invoke runs the handler synchronously on the UI thread, so
                // persisting, the access check and ManageExplorer finish before the event below is
                // raised.
                Application.Current.Dispatcher.Invoke(new Action(OnIsExplorerChanged));
                // The event carries _isExplorer as it stands after the handler, which the access
                // check may have forced back to true.
                OnIsExplorerChanged(_isExplorer);
                NotifyChange();
            }
        }
        #endregion

        #region  命令方法
        /// <summary>
        /// 是否编辑模式改变事件
        /// </summary>
        private void OnIsExplorerChanged()
        {
            //存储编辑状态到配置文件
            GlobalManager.ParamM[_dataConfigKey] = _isExplorer.ToString();
            // 如果不是编辑模式
            if (!IsExplorer)
            {
                // 判断是否符合管理权限
                if (!GlobalMethod.IsConfigAccess())
                {
                    // 设置编辑标志
                    _isExplorer = true;
                    NotifyChange("IsExplorer");
                    // Returning here skips ManageExplorer, and the setter still goes on to raise
                    // IsExplorerChanged with true.
                    return;
                }
            }
            // ManageExplorer runs only while in explorer mode and when the config assistant
            // reports a pending refresh; SetRefreshed is called after it.
            if (IsExplorer && _configA.IsRefresh)
            {
                ManageExplorer();
                _configA.SetRefreshed();
            }
        }
        #endregion

        #region  逻辑方法
        /// <summary>
        /// 刷新
        /// </summary>
        public void Refresh()
        {
            // _isRefresh is true only for the duration of UpdateNotify and the notification, so
            // overrides can tell a refresh from other updates.
            _isRefresh = true;
            UpdateNotify();
            NotifyChange();
            _isRefresh = false;
        }
        #endregion

        #region  重写方法
        /// <summary>
        /// 初始化程序
        /// </summary>
        protected virtual void AppInit()
        { }
        /// <summary>
        /// 退出程序
        /// </summary>
        public virtual void AppExit()
        { }
        /// <summary>
        /// 更新通知
        /// 用来实现更新通知同步
        /// </summary>
        public virtual void UpdateNotify()
        { }
        /// <summary>
        /// 资源通知
        /// 用来实现资源通知同步
        /// </summary>
        public virtual void ResourceNotify()
        { }
        /// <summary>
        /// 管理浏览器
        /// </summary>
        protected virtual void ManageExplorer()
        { }
        #endregion

        #region  事件
        public event Action<bool> IsExplorerChanged;
        #endregion

        #region  事件方法
        protected void OnIsExplorerChanged(bool value)
        {
            if (IsExplorerChanged != null)
            {
                IsExplorerChanged(value);
            }
        }
        #endregion
    }
}
