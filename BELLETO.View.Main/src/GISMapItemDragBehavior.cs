/*
 * Declares two boolean aggregator events that the map helper subscribes to, and a Grid behavior
 * that accepts an Entity dropped onto the map. DragOver offers a drop effect only when the grid's
 * GISMapConfigOperator passes DragOverTest for the entity. Drop converts the drop position to
 * geographic map coordinates and adds the entity through the operator of the Map that is the
 * grid's third child. Both handlers read only the first data format, so a list dragged from a
 * multiple selection is not an Entity and is refused.
 */
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ExtendCtl.ArcGIS;
using BELLETO.ViewModel.Base;
using BELLETO.ViewModel.Main;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using ValroRio.Log;
using BELLETO.Model.Common;
using System.Windows.Controls.Primitives;
using ValroRio.Event;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 观察窗口外移动Thumb事件用
    /// </summary>
    public class PopupLocationChangedEvent : CompositePresentationEvent<bool> { }

    /// <summary>
    /// 观察窗口锁状态用
    /// </summary>
    public class PopupIsExploreChangedEvent : CompositePresentationEvent<bool> { }

    public class GISMapItemDragBehavior : Behavior<Grid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            FrameworkElement items = this.AssociatedObject;
            if (items != null)
            {
                // AllowDrop must be true, or WPF raises neither DragOver nor Drop on the grid.
                items.AllowDrop = true;
                items.DragOver += ControlDragOver;
                items.Drop += ControlDrop;
            }
        }

        protected override void OnDetaching()
        {
            FrameworkElement items = this.AssociatedObject;
            if (items != null)
            {
                items.DragOver -= ControlDragOver;
                items.Drop -= ControlDrop;
            }
            base.OnDetaching();
        }

        private void ControlDrop(object sender, DragEventArgs e)
        {
            // The drop is reported as refused to the source unless the entity is added below.
            e.Effects = DragDropEffects.None;
            var myMapGrid = sender as Grid;
            var entity = e.Data.GetData(e.Data.GetFormats()[0]) as Entity;
            if (myMapGrid != null && myMapGrid.Children.Count > 0 && entity != null)
            {
                // The Map is expected as the grid's third child; its DataContext, not the grid's,
                // supplies the operator.
                var mymap = (Map)myMapGrid.Children[2];
                var mymove = mymap.DataContext as GISMapConfigOperator;
                if (mymove != null)
                {
                    if (mymove.GISMapDataGroupOper.DragOverTest(entity))
                    {
                        var point = e.GetPosition(mymap);
                        var p1 = mymap.ScreenToMap(point);
                        if (p1 != null)
                        {
                            // ScreenToMap gives coordinates in the map's spatial reference, which
                            // are converted to geographic coordinates before the entity is placed.
                            var p2 = (MapPoint)WebMercatorHepler.ToGeographic(p1.SpatialReference.WKID, p1);
                            mymove.GISMapDataGroupOper.AddEntity(p2, entity);
                        }
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// DragOver事件用on元素上面,超出范围会强制绑定元素
        /// </summary>
        private void ControlDragOver(object sender, DragEventArgs e)
        {
            // The default refuses the drop; All is offered only after the test passes.
            e.Effects = DragDropEffects.None;

            var grid = sender as Grid;
            var data = e.Data.GetData(e.Data.GetFormats()[0]) as Entity;

            if (grid != null && grid.Children.Count > 0 && data != null)
            {
                var move = grid.DataContext as GISMapConfigOperator;
                if (move != null)
                {
                    if (move.GISMapDataGroupOper.DragOverTest(data))
                        e.Effects = DragDropEffects.All;
                }
            }
            e.Handled = true;
        }
    }
}
