/*
 * Shows ControlData objects as AvalonDock dockable panes, either docked or in a floating window,
 * and keeps track of them. Each shown pane is wrapped in a Dockable, added to the Dockables
 * collection and registered by name in the DockingManager's name scope. RemoveDockable reverses
 * both steps. The DockingManager property must be set, as ADockOperator does, before any pane is
 * shown.
 */
using System.Windows;
using AvalonDock;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 浮动操作类
    /// </summary>
    public class DockableOperator : ControlData
    {
        #region 成员变量
        /// <summary>
        /// Avalon停靠管理器
        /// </summary>
        private DockingManager _dockingManager;
        /// <summary>
        /// 浮动项集合
        /// </summary>
        private ControlDataCollection _dockables;
        #endregion

        #region 属性
        /// <summary>
        /// Avalon停靠管理器
        /// </summary>
        public DockingManager DockingManager
        {
            get { return _dockingManager; }
            set { _dockingManager = value; }
        }
        #endregion

        #region 构造函数
        public DockableOperator()
        {
            _dockables = new ControlDataCollection();
        }
        #endregion

        #region 属性
        /// <summary>
        /// 浮动项集合
        /// </summary>
        public ControlDataCollection Dockables
        {
            get { return _dockables; }
            set { _dockables = value; NotifyChange(); }
        }
        #endregion

        #region 逻辑方法
        /// <summary>
        /// 显示新的停靠浮动窗体
        /// </summary>
        /// <param name="data">关联数据</param>
        /// <returns></returns>
        public DockableContent ShowNewDockable(ControlData data)
        {
            DockableContent dockableContent;
            dockableContent = new DockableContent();
            // With no ControlNameKey the title is the literal ControlName; otherwise the title is
            // a resource reference, so it follows whatever resource holds that key.
            if (string.IsNullOrEmpty(data.ControlNameKey))
                dockableContent.Title = data.ControlName;
            else
                dockableContent.SetResourceReference(ManagedContent.TitleProperty, data.ControlNameKey);
            // The key takes precedence over ControlName, matching the title choice; the result
            // must be a valid WPF element name, or setting it throws.
            dockableContent.Name = !string.IsNullOrEmpty(data.ControlNameKey) ? data.ControlNameKey : data.ControlName;
            dockableContent.DataContext = data;
            // The pane is shown first and recorded after, so a failing Show leaves nothing in
            // Dockables.
            dockableContent.Show(_dockingManager);
            AddDockable(dockableContent);
            return dockableContent;
        }
        /// <summary>
        /// 显示新的停靠浮动窗体
        /// </summary>
        /// <param name="data">关联数据</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <returns></returns>
        public DockableContent ShowNewDockableFloating(ControlData data, double width, double height)
        {
            DockableContent dockableContent;
            dockableContent = new DockableContent();
            if (string.IsNullOrEmpty(data.ControlNameKey))
                dockableContent.Title = data.ControlName;
            else
                dockableContent.SetResourceReference(ManagedContent.TitleProperty, data.ControlNameKey);
            dockableContent.Name = !string.IsNullOrEmpty(data.ControlNameKey) ? data.ControlNameKey : data.ControlName;
            dockableContent.DataContext = data;
            // Set before ShowAsFloatingWindow so the floating window opens at this size.
            dockableContent.FloatingWindowSize = new Size(width, height);
            dockableContent.ShowAsFloatingWindow(_dockingManager, true);
            AddDockable(dockableContent);
            return dockableContent;
        }
        private void AddDockable(DockableContent content)
        {
            _dockables.Add(new Dockable(content));
            // Only the first content with a given name is registered; a later content with the
            // same name is tracked in Dockables but not registered.
            if (_dockingManager.FindName(content.Name) == null)
                _dockingManager.RegisterName(content.Name, content);
        }
        /// <summary>
        /// 移除标记内容
        /// </summary>
        /// <param name="content"></param>
        public void RemoveDockable(DockableContent content)
        {
            // Only the tracking and name registration are undone; closing the pane itself is left
            // to the caller.
            Dockable dockable = null;
            foreach (Dockable o in _dockables)
            {
                // Every entry is checked and the last match wins; with no match nothing changes.
                if (Equals(o.Content, content))
                    dockable = o;
            }
            if (dockable != null)
            {
                _dockables.Remove(dockable);
                // Unregistering goes by name, so it removes whatever content is registered under
                // that name.
                if (_dockingManager.FindName(content.Name) != null)
                    _dockingManager.UnregisterName(content.Name);
            }
        }
        #endregion
    }

    /// <summary>
    /// Wraps a DockableContent as ControlData so it can be stored in a ControlDataCollection;
    /// Content is set only by the constructor.
    /// </summary>
    public class Dockable : ControlData
    {
        public Dockable(DockableContent content)
        {
            Content = content;
        }
        public DockableContent Content { get; private set; }
    }
}
