/*
 * Code-behind for a single floor-plan document: a map with a marker layer, a context menu, an info
 * window and video windows. On load it enables the go-to-parent command only for nested maps, then
 * resets the map extent shortly afterwards on the UI thread. It connects the marker layer's
 * SelectEnd event to the menu's PlanarMapItemOperator, opens a video window's grid full screen on
 * double-click, and clears marker clusters when the wheel is used.
 */
namespace BELLETO.View.Main
{
    #region 自定义引用

    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using BELLETO.Model.Data;
    using BELLETO.ViewModel.Main;
    using WPFCtl.Complex;

    #endregion

    /// <summary>
    /// PlanarMapMapCtl.xaml 的交互逻辑
    /// </summary>
    public partial class PlanarMapMapCtl : UserControl
    {
        /// <summary>
        /// 初始化 <see cref="PlanarMapMapCtl"/> 类的新实例
        /// </summary>
        public PlanarMapMapCtl()
        {
            this.InitializeComponent();
            Loaded += PlanarMapMapCtlLoaded;
        }


        private void PlanarMapMapCtlLoaded(object sender,RoutedEventArgs e)
        {
            // The menu's DataContext is the operator for this map; without one, the parent-map
            // command keeps its current state.
            var pmo= this.MyMenu.DataContext as PlanarMapItemOperator;
            if (pmo != null)
            {
                Object value = pmo.ParentObject.ParentObject;
                // The command is enabled only when the map's parent object has a parent of its
                // own.
                pmo.GotoParentMap.IsEnabled = !(value==null);
            }

            // The extent is reset on a background task after a short pause, and Dispatcher.Invoke
            // moves the assignment back to the UI thread that owns the map.
            Task.Factory.StartNew(new Action(() =>
            {
                // 数据库所有对象加载后会产生地图对象没显示完全的缺陷
                //需要让进程等待一滞
                System.Threading.Thread.Sleep(50);

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        MyMap.Extent = MyMap.DefautExtend;
                    }
                    catch (Exception ex)
                    {

                        throw ex;
                    }

                }), null);
            }));
        }
        private void MyMenuDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var control = (FrameworkElement)sender;

            // A ContextMenu is not part of the visual tree and does not inherit DataContext, so it
            // is copied over by hand.
            control.ContextMenu.DataContext = control.DataContext;

            var pointOpetator= this.MyMenu.DataContext as PlanarMapItemOperator;

            // Removing before adding keeps the handler attached only once when the same operator
            // is set as DataContext more than once.
            if (pointOpetator != null)
            {
                this.MyPlanarMapLayer.SelectEnd -= pointOpetator.MyPlanarMapLayer_SelectEnd;
                this.MyPlanarMapLayer.SelectEnd += pointOpetator.MyPlanarMapLayer_SelectEnd;
            }
        }

        private void MyPlanarInfoWinIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            PlanarInfoWin info = (PlanarInfoWin)sender;

            // While the info window is open, the temporary border is shown only when the window
            // itself is not visible; a closed window always collapses the border.
            if (info.IsOpen)
            {
                this.MyTempBorder.Visibility =
              info.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                this.MyTempBorder.Visibility = Visibility.Collapsed;
            }
        }

        private void VideoWinContentControlDBClick(object sender, MouseButtonEventArgs e)
        {
            ContentControl control = sender as ContentControl;
            if (control != null)
            {
                Grid itemGrid = (Grid)control.Content;

                // The full-screen window receives the video item's Grid, which must be the
                // ContentControl's content or the cast throws.
                VideoWinFullScreenWin fullScreenWin = new VideoWinFullScreenWin(itemGrid);

                ShowWindow.ShowDialogDispatcher(fullScreenWin);
            }
        }

        /// <summary>
        /// Scrolling the wheel over the marker layer clears all cluster state so markers stop
        /// regrouping with zoom and pan.
        /// </summary>
        private void MyPlanarMapLayer_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var me=(FrameworkElement)sender;
            var source= (me.DataContext as PlanarMapItemOperator).ObjectControlS;
            if (source.Count > 0)
            {
                int centerCount = 0;
                foreach (PlanarMapData markitem in source)
                {
                    if (markitem.IsCenter)
                        centerCount++;
                }

                // With three markers, one of them a center, a delta of -120 returns and leaves
                // clusters as they are, while a delta of +120 clears all three.
                if (centerCount == 1 && e.Delta < 0)
                    return;

                foreach (PlanarMapData markitem in source)
                {
                    //在进行相关操作后聚合就不在随地图缩放、移动改变聚合
                    markitem.IsAdded = false;
                    // 中心点处于落下状态
                    markitem.IsCenter = false;
                    // Emptying ClusterSymbolSource removes the cluster symbols drawn for this
                    // marker.
                    markitem.ClusterSymbolSource.Clear();
                }
            }
        }
    }
}
