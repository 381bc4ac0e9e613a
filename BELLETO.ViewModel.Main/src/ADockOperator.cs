/*
 * Coordinates an AvalonDock DockingManager with two helpers, one for dockable panes and one for
 * documents, and gives derived view models hooks for load, layout deserialization and layout save,
 * restore and remove. The constructor creates both helpers and subscribes the three layout
 * handlers to the global event aggregator, so those overrides can receive events before any
 * manager is assigned. Assigning DockingManager hands the same manager to both helpers and hooks
 * its Loaded and DeserializationCallback events. DockingManagerLoaded then runs right away if the
 * manager is already loaded, or otherwise when Loaded fires.
 */
using System;
using System.Windows;
using AvalonDock;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 停靠操作抽象类
    /// </summary>
    public abstract class ADockOperator : OperatorControl
    {
        #region 成员变量
        /// <summary>
        /// Avalon停靠管理器
        /// </summary>
        protected DockingManager _dockingManager;
        /// <summary>
        /// 浮动操作类
        /// </summary>
        protected DockableOperator _dockableOper;
        /// <summary>
        /// 文档操作类
        /// </summary>
        protected DocumentOperator _documentOper;
        /// <summary>
        /// Becomes true after DockingManagerLoaded has run, whether it ran from the Loaded event or
        /// directly from InitData because the manager was already loaded.
        /// </summary>
        protected bool _isload = false;
        #endregion

        #region 属性
        /// <summary>
        /// Avalon停靠管理器
        /// </summary>
        public DockingManager DockingManager
        {
            get { return _dockingManager; }
            // InitData dereferences the manager, so assigning null fails there; each assignment
            // also attaches the Loaded and DeserializationCallback handlers to the assigned
            // manager.
            set { _dockingManager = value; InitData(); NotifyChange(); }
        }
        #endregion

        #region 构造函数
        protected ADockOperator()
        {
            _objectControlS = new ControlDataCollection();
            _dockableOper = new DockableOperator();
            _documentOper = new DocumentOperator();

            GlobalManager.EventAggreator.GetEvent<SaveLayoutEvent>().Subscribe(OnSaveLayout);
            GlobalManager.EventAggreator.GetEvent<ResotreLayoutEvent>().Subscribe(OnRestoreLayout);
            GlobalManager.EventAggreator.GetEvent<RemoveLayoutEvent>().Subscribe(OnRemoveLayout);
        }
        protected override void InitData()
        {
            // Both helpers need the manager before any of their show calls, because they show
            // content in it and register names in it.
            _dockableOper.DockingManager = _dockingManager;
            _documentOper.DockingManager = _dockingManager;
            _dockingManager.Loaded += ManagerLoaded;
            _dockingManager.DeserializationCallback += OnDeserializationCallback;
            // If the manager is already loaded, its Loaded event has already fired, so the load
            // hook is called here directly instead of waiting for the event.
            if (_dockingManager.IsLoaded)
            {
                DockingManagerLoaded(_dockingManager, null);
                _isload = true;
            }
        }
        #endregion

        /// <summary>
        /// 属性：浮动操作类
        /// </summary>
        public DockableOperator DockableOper { get { return _dockableOper; } set { _dockableOper = value; } }
        /// <summary>
        /// 属性：文档操作类
        /// </summary>
        public DocumentOperator DocumentOper { get { return _documentOper; } set { _documentOper = value; } }

        #region 重写方法
        /// <summary>
        /// 设置默认的布局方式
        /// </summary>
        protected abstract void OnDefaultLayout();
        /// <summary>
        /// 经理加载
        /// </summary>
        protected virtual void ManagerLoaded(object sender, RoutedEventArgs e)
        {
            // An override that skips this base call also skips DockingManagerLoaded and leaves
            // _isload false.
            DockingManagerLoaded(sender, e);
            _isload = true;
        }
        /// <summary>
        /// 经理加载函数
        /// </summary>
        protected virtual void DockingManagerLoaded(object sender, RoutedEventArgs e)
        { }
        /// <summary>
        /// 经理反序列化回调
        /// </summary>
        protected virtual void OnDeserializationCallback(object sender, DeserializationCallbackEventArgs e)
        {

        }
        /// <summary>
        /// 保存布局
        /// </summary>
        /// <param name="filename"></param>
        protected virtual void OnSaveLayout(string filename)
        { }
        /// <summary>
        /// 恢复布局
        /// </summary>
        /// <param name="filename"></param>
        protected virtual void OnRestoreLayout(string filename)
        { }
        /// <summary>
        /// 移除布局
        /// </summary>
        /// <param name="filename"></param>
        protected virtual void OnRemoveLayout(string filename)
        { }
        #endregion
    }
}
