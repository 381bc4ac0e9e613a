/*
 * Hosts the dockable floor-plan documents and a toolbar that switches the active map's tool
 * between pan, region selection, zoom in, zoom out and measure. Each tool handler walks the same
 * path: the active ManagedContent of PlanarMapMapObject, its PlanarMapMapCtl, then the element
 * named MyMap inside it, and sets that map's ToolMode. The chosen mode is also kept in
 * _currentModes, so when a different document becomes active the new map is given the same tool.
 * The docking manager is handed to its ADockOperator view model once its DataContext arrives, and
 * the toolbar then starts in pan mode.
 */
namespace BELLETO.View.Main
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using AvalonDock;
    using BELLETO.ViewModel.Main;
    using WPFCtl.Complex;

    /// <summary>
    /// 平面图浏览控件
    /// </summary>
    public partial class PlanarMapExplorerCtl : UserControl
    {
        #region 成员变量

        /// <summary>
        /// 记录当前的视图状态：平移还是选择框框选的状态
        /// </summary>
        private ToolModes _currentModes;

        #endregion

        #region 构造函数

      

        /// <summary>
        /// 场景选择控件（构造）
        /// </summary>
        public PlanarMapExplorerCtl()
        {
            this.InitializeComponent();
        }

        #endregion

        #region 成员处理函数
        /// <summary>
        ///  停靠容器数据上下文改变
        /// </summary>
        /// <param name="sender">事件发送源</param>
        /// <param name="e">非数据上下文相关事件参数</param>
        private void DockingManagerDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The ADockOperator view model cannot reach the DockingManager through binding, so it
            // is given the control directly here; nothing happens until a DataContext of that type
            // is set.
            var dockingManager = sender as FrameworkElement;
            if (dockingManager != null)
            {
                var controlOperator = dockingManager.DataContext as ADockOperator;
                if (controlOperator != null)
                {
                    controlOperator.DockingManager = dockingManager as DockingManager;
                    // Pan is the default tool once the docking manager is known to the view model.
                    pancheckbutton.IsChecked = true;
                }
            }
        }
        /// <summary>
        /// Switches the active map to panning; it returns silently if no document is active, the
        /// content is not a map control, or MyMap is not found.
        /// </summary>
        private void PanChecked(object sender, RoutedEventArgs e)
        {
            var value = this.PlanarMapMapObject;
            ManagedContent content = value.ActiveContent;
            if (content == null)
            {
                return;
            }

            var item = content.Content as PlanarMapMapCtl;
            if (item != null)
            {
                var map = item.FindName("MyMap") as PlanarMap;
                if (map != null)
                {
                   // The chained assignment gives the map and _currentModes the same value, so a
                   // later tab switch restores pan.
                   this._currentModes = map.ToolMode = ToolModes.Pan;
                }
            }
        }


        private void RegionChecked(object sender, RoutedEventArgs e)
        {
            var value = this.PlanarMapMapObject;
            ManagedContent content = value.ActiveContent;
            if (content == null)
            {
                return;
            }

            var item = content.Content as PlanarMapMapCtl;
            if (item != null)
            {
                var map = item.FindName("MyMap") as PlanarMap;
                if (map != null)
                {
                    // Region selection is remembered as well, so a newly activated map opens with
                    // box selection.
                    this._currentModes = map.ToolMode = ToolModes.Region;
                }
            }
        }

        /// <summary>
        /// Only an active document that is not a map control is skipped here; the MyMap lookup
        /// result is used without a null check.
        /// </summary>
        private void RegionZoomIn(object sender, RoutedEventArgs e)
        {
            var value = this.PlanarMapMapObject;
            ManagedContent content = value.ActiveContent;
            if (content == null)
            {
                return;
            }

            var item = content.Content as PlanarMapMapCtl;
            if (item == null)
            {
                return;
            }

            var map = item.FindName("MyMap") as PlanarMap;

            this._currentModes = map.ToolMode = ToolModes.RegionZoomIn;
        }

        private void RegionZoomOut(object sender, RoutedEventArgs e)
        {
            var value = this.PlanarMapMapObject;
            ManagedContent content = value.ActiveContent;
            if (content == null)
            {
                return;
            }

            var item = content.Content as PlanarMapMapCtl;
            if (item == null)
            {
                return;
            }

            var map = item.FindName("MyMap") as PlanarMap;
            this._currentModes = map.ToolMode = ToolModes.RegionZoomOut;
        }

        /// <summary>
        /// Puts the active map into measure mode, with the same lookup path as the other tool
        /// handlers.
        /// </summary>
        private void Measure(object sender, RoutedEventArgs e)
        {
            var value = this.PlanarMapMapObject;
            ManagedContent content = value.ActiveContent;
            if (content == null)
            {
                return;
            }

            var item = content.Content as PlanarMapMapCtl;
            if (item == null)
            {
                return;
            }

            var map = item.FindName("MyMap") as PlanarMap;
            this._currentModes = map.ToolMode = ToolModes.Measure;
        }

        /// <summary>
        /// Each map control keeps its own ToolMode, so the last tool chosen is applied again
        /// whenever the active document changes; for example, after picking zoom out on one map and
        /// switching tabs, the second map also zooms out.
        /// </summary>
        private void PlanarMapMapObjectActiveContentChanged(object sender, EventArgs e)
        {
            var value = this.PlanarMapMapObject;
            ManagedContent content = value.ActiveContent;
            if (content == null)
            {
                return;
            }

            var item = content.Content as PlanarMapMapCtl;
            if (item == null)
            {
                return;
            }

            var map = item.FindName("MyMap") as PlanarMap;
            map.ToolMode = _currentModes;
        }

        /// <summary>
        /// ListBoxLoopTest的SelectionChanged事件处理函数
        /// </summary>
        /// <param name="sender">SelectionChanged事件的发送源</param>
        /// <param name="e">关于SelectionChanged事件的参数类</param>
        private void ListBoxLoopTestSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Of several items added in one selection change, only the last is scrolled into view.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
                this.ListBoxLoopTest.ScrollIntoView(e.AddedItems[e.AddedItems.Count - 1]);
        }

        #endregion

    }
}
