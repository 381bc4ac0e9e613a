/*
 * Attached behaviour for planar map icons. Setting PlanarMapDataMoveCommand on a PlanarItem
 * subscribes to its point-changed, mouse-enter and mouse-leave events, and clearing it
 * unsubscribes them. The command value serves only as a switch, since no handler here runs it.
 * When an icon's point changes, other icons in the same layer that lie close in both axes are
 * gathered into its ClusterSymbolSource. Entering a cluster icon opens its popup, and leaving it
 * closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WPFCtl.Complex;
using BELLETO.ViewModel.Main;
using BELLETO.Model.Data;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 通过附加属性，关联平面图图标的移动与鼠标事件
    /// </summary>
    public class PlanarMapDataMoveAttach
    {
        /// <summary>
        /// SetPlanarMapDataMove runs on every change of this property.
        /// </summary>
        public static DependencyProperty PlanarMapDataMoveCommandProperty = DependencyProperty.RegisterAttached("PlanarMapDataMoveCommand", typeof(ICommand), typeof(PlanarMapDataMoveAttach), new FrameworkPropertyMetadata(null, SetPlanarMapDataMove));
        /// <summary>
        /// 设置命令
        /// </summary>
        /// <param name="target"></param>
        /// <param name="value"></param>
        public static void SetPlanarMapDataMoveCommand(DependencyObject target, ICommand value)
        {
            target.SetValue(PlanarMapDataMoveCommandProperty, value);
        }
        /// <summary>
        /// 获取命令
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static ICommand GetPlanarMapDataMoveCommand(DependencyObject target)
        {
            return (ICommand)target.GetValue(PlanarMapDataMoveCommandProperty);
        }

        private static void SetPlanarMapDataMove(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            PlanarItem element = (target as PlanarItem);
            if (element != null)
            {
                // Handlers are added only on a null-to-command change and removed only on a
                // command-to-null change, so swapping one command for another does not subscribe
                // twice.
                if (e.NewValue != null && e.OldValue == null)
                {
                    //执行关联
                    element.PointChangedEvent += elementPointChangedEvent;
                    element.MouseEnter += itemMouseEnter;
                    element.MouseLeave += itemMouseLeave;
                }
                else if (e.NewValue == null && e.OldValue != null)
                {
                    //执行释放
                    element.PointChangedEvent -= elementPointChangedEvent;
                    element.MouseEnter -= itemMouseEnter;
                    element.MouseLeave -= itemMouseLeave;
                }
            }
        }

        private static void itemMouseLeave(object sender, MouseEventArgs e)
        {
            PlanarItem planarItem = sender as PlanarItem;
            if (planarItem != null)
            {
                // Icons whose DataContext is not PlanarMapData are ignored.
                if (!(planarItem.DataContext is PlanarMapData))
                {
                    return;
                }
                PlanarMapData data = (PlanarMapData)planarItem.DataContext;
                if (data.EntityDataType == EntityDataTypes.ClusterSymbol)
                    data.IsOpen = false;
            }
        }

        private static void itemMouseEnter(object sender, MouseEventArgs e)
        {
            PlanarItem planarItem = sender as PlanarItem;
            if (planarItem != null)
            {
                if (!(planarItem.DataContext is PlanarMapData))
                {
                    return;
                }
                PlanarMapData data = (PlanarMapData)planarItem.DataContext;
                // The popup opens only for a cluster icon that holds members and whose cluster
                // symbol is visible.
                if (data.EntityDataType == EntityDataTypes.ClusterSymbol && data.ClusterSymbolSource.Count != 0 && data.ClusterVis == Visibility.Visible)
                    data.IsOpen = true;
            }
        }


        /// <summary>
        /// 图标范围扩大
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void elementPointChangedEvent(object sender, EventArgs e)
        {
            PlanarItem element = sender as PlanarItem;
            if (element != null)
            {
                if (!(element.DataContext is PlanarMapData))
                {
                    return;
                }
                // The pixel radius is converted to map units by dividing by map.Scale. With a
                // scale of 2, another icon joins when both its offsets are under 20, so offsets of
                // 15 and 25 do not join.
                int DistanceInPixel = 40;
                PlanarLayer layer = element.ParentContain as PlanarLayer;
                if (layer == null)
                {
                    return;
                }
                // The layer's parent must be a PlanarMap, and every layer item must be
                // PlanarMapData, or the scale lookup and the Cast fail.
                PlanarMap map = layer.Parent as PlanarMap;
                List<PlanarMapData> tmpdata = layer.Items.Cast<PlanarMapData>().ToList();
                PlanarMapData source = (PlanarMapData)element.DataContext;
                // Removes the moved icon so it is not compared with itself.
                tmpdata.Remove(source);
                source.IsEnabled = true;
                //算法实现
                if (source.IsAdded) return;

                // Icons already placed in a cluster returned above; for the rest, membership is
                // rebuilt from an empty list.
                source.ClusterSymbolSource.Clear();
                foreach (PlanarMapData pt in tmpdata)
                {
                    // Area icons never join a cluster.
                    if (pt.EntityDataType == EntityDataTypes.ChildMap)
                    {
                        continue;
                    }
                    if (Math.Abs(pt.Longitude - element.PointX) < (DistanceInPixel / map.Scale) &&
                        Math.Abs(pt.Latitude - element.PointY) < (DistanceInPixel / map.Scale))
                    {
                        // An icon already claimed by another cluster stays there, so the first
                        // icon to gather it keeps it.
                        if (pt.IsAdded)
                        {
                            continue;
                        }
                        source.ClusterSymbolSource.Add(pt);
                        pt.IsAdded = true;
                    }
                    else
                    {
                        source.ClusterSymbolSource.Remove(pt);
                    }
                }
                // The centre icon joins its own list only when it gathered at least one neighbour,
                // so a formed cluster always has at least two entries.
                if (source.ClusterSymbolSource.Count > 0)
                {
                    source.ClusterSymbolSource.Add(source);
                    source.IsAdded = true;
                    source.IsCenter = true;
                }
            }
        }

    }
}
