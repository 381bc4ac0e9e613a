/*
 * Behavior that lets a video screen element accept a dragged device and open its video there. On
 * drop, the element's DataContext must be a VideoScreen and the dragged data an Entity. An entity
 * with FavoritesData opens as a saved favourite; any other opens as real-time video. The drag-over
 * handler runs no test of its own, so any drag appears droppable until Drop decides.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using BELLETO.ViewModel.Main;
using ValroRio;
using BELLETO.Model.Data;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 直视项目行为
    /// </summary>
    public class SplitScreenItemBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            FrameworkElement behavior = base.AssociatedObject;
            if (behavior != null)
            {
                // AllowDrop must be true, or WPF never raises DragOver and Drop on the element.
                behavior.AllowDrop = true;
                behavior.DragOver += new DragEventHandler(ControlDragOver);
                behavior.Drop += new DragEventHandler(ControlDrop);
            }
        }
        protected override void OnDetaching()
        {
            FrameworkElement behavior = base.AssociatedObject;
            if (behavior != null)
            {
                behavior.DragOver -= new DragEventHandler(ControlDragOver);
                behavior.Drop -= new DragEventHandler(ControlDrop);
            }

            base.OnDetaching();
        }

        #region 拖动
        #region Private Methods
        private void ControlDrop(object sender, DragEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if(fe != null)
            {
                VideoScreen videoWindow = fe.DataContext as VideoScreen;
                // First-format data of another type, or null data, yields null and is rejected
                // below.
                Entity device = e.Data.GetData(e.Data.GetFormats()[0]) as Entity;
                if (device != null && videoWindow != null)
                {
                    // The presence of FavoritesData alone picks the window mode; the entity itself
                    // is passed unchanged in both cases.
                    if (device.FavoritesData != null)
                    {
                        videoWindow.OpenVideoWin(device, VideoWinUseTypes.RealTimeF);
                    }
                    else
                    {
                        videoWindow.OpenVideoWin(device, VideoWinUseTypes.RealTime);
                    }
                    e.Effects = DragDropEffects.All;
                }
                else
                    e.Effects = DragDropEffects.None;
            }
            else
                e.Effects = DragDropEffects.None;

            // Marking the event handled stops it bubbling to parent drop targets.
            e.Handled = true;
        }

        /// <summary>
        /// For an element sender, only Handled is set, and Effects keeps the value the drag source
        /// allowed.
        /// </summary>
        private void ControlDragOver(object sender, DragEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if(fe != null)
            {
            }
            else
                e.Effects = DragDropEffects.None;

            e.Handled = true;
        }
        #endregion
        #endregion

    }
}
