/*
 * Behavior that makes a DesignBox a drop target for decoder layouts. Both handlers take the box's
 * DataContext as a TVWallLayout and ask it through TestAdd whether the dragged object fits.
 * Drag-over only sets the effect shown; drop repeats the check and then calls DragAddChannel. Any
 * other sender, context or rejected item gives DragDropEffects.None.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using BELLETO.ViewModel.Main;
using ValroRio;
using BELLETO.Model.Data;
using WPFCtl.Simple;
using WPFCtl.Complex;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 布局项目行为(解码器)
    /// </summary>
    public class LayoutDecoderItemBehavior : Behavior<FrameworkElement>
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
            DesignBox designBox = sender as DesignBox;
            if (designBox != null)
            {
                TVWallLayout layoutItem = designBox.DataContext as TVWallLayout;
                // The data is read only in its first listed format, so the drag source must list
                // the object to drop first.
                object dragItem = e.Data.GetData(e.Data.GetFormats()[0]);

                //选取放置坐标
                Point pos = e.GetPosition(designBox);
                if (layoutItem != null && layoutItem.TestAdd(dragItem))
                {
                    // pos is in DesignBox coordinates. For example, a drop 40 px right of and 25
                    // px below the box's top-left corner gives (40, 25), wherever the box sits on
                    // screen.
                    layoutItem.DragAddChannel(dragItem, pos);
                    
                    e.Effects = DragDropEffects.All;
                }
                else
                    e.Effects = DragDropEffects.None;
            }
            else
                e.Effects = DragDropEffects.None;

            // Marking the event handled stops it bubbling to parent drop targets, so only this box
            // reacts.
            e.Handled = true;
        } 

        /// <summary>
        /// Gives drag feedback only; the layout is not changed until Drop.
        /// </summary>
        private void ControlDragOver(object sender, DragEventArgs e)
        {
            DesignBox designBox = sender as DesignBox;
            if (designBox != null)
            {
                object dragItem = e.Data.GetData(e.Data.GetFormats()[0]);
                TVWallLayout layoutItem = designBox.DataContext as TVWallLayout;
                if (layoutItem != null && layoutItem.TestAdd(dragItem))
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
