/*
 * Behavior that lets TV wall screens trade places when one is dragged onto another. Both handlers
 * take the element's DataContext as a TVWallScreen and the first-format drag data as the item, and
 * the screen's TestSwap decides acceptance. Drag-over only sets the effect shown, while drop
 * repeats the check and calls SwapIndex. A non-element sender, a non-screen context or a refused
 * item gives DragDropEffects.None and no change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using BELLETO.ViewModel.Base;
using WPFCtl.Simple;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public class SwapLayoutIndexBehavior : Behavior<FrameworkElement>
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
            if (fe != null)
            {
                TVWallScreen screen = fe.DataContext as TVWallScreen;
                // Only the first listed format is read, so the dragged screen's data must be
                // offered first.
                object item = e.Data.GetData(e.Data.GetFormats()[0]);
                
                // Drop does not rely on the last drag-over result; it calls TestSwap itself before
                // SwapIndex runs.
                if (screen != null && screen.TestSwap(item))
                {
                    screen.SwapIndex(item);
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
        /// Gives drag feedback only; screen order is not changed until Drop.
        /// </summary>
        private void ControlDragOver(object sender, DragEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                TVWallScreen screen = fe.DataContext as TVWallScreen;
                object item = e.Data.GetData(e.Data.GetFormats()[0]);

                if (screen != null && screen.TestSwap(item))
                    e.Effects = DragDropEffects.All;
                else
                    e.Effects = DragDropEffects.None;
            }
            else
                e.Effects = DragDropEffects.None;

            e.Handled = true;
        }
        #endregion
        #endregion

    }
}
