/*
 * Lets a ListBox take entities dragged onto it, either one Entity or a List of them. DragOver and
 * Drop run the same test against the list's PlanarMapLPOperator: DragOver only sets the cursor
 * effect, while Drop also adds the items. The behavior attaches to any UIElement, but only a
 * ListBox with that operator as its DataContext accepts anything; elsewhere every drop shows None.
 */
namespace BELLETO.View.Main
{
    #region using directives

  
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;
    using BELLETO.ViewModel.Main;
    using WPFCtl.Complex;
    #endregion

    /// <summary>
    /// 检查项行为类
    /// </summary>
    public class InspectionItemBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// When overridden in a derived class, is invoked when the behavior is attached.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            FrameworkElement marksymbol = this.AssociatedObject as FrameworkElement;
            if (marksymbol != null)
            {

                // WPF raises no DragOver or Drop events on an element unless AllowDrop is true.
                marksymbol.AllowDrop = true;
                marksymbol.DragOver += ControlDragOver;
                marksymbol.Drop += ControlDrop;
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked when the behavior is about to be detached.
        /// </summary>
        protected override void OnDetaching()
        {
            FrameworkElement marksymbol = this.AssociatedObject as FrameworkElement;
            if (marksymbol != null)
            {

                // Handlers are removed on detach so the element holds no reference to this
                // behavior.
                marksymbol.DragOver -= ControlDragOver;
                marksymbol.Drop -= ControlDrop;
            }
            base.OnDetaching();
        }

        private void ControlDrop(object sender, DragEventArgs e)
        {
            // The effect starts as None, so any failed check leaves the drop rejected.
            e.Effects = DragDropEffects.None;
            ListBox box = sender as ListBox;
            // Only the first data format offered is read; the payload is tried both as a list and
            // as a single entity, and at most one cast succeeds.
            var source1 = e.Data.GetData(e.Data.GetFormats()[0]) as System.Collections.Generic.List<Entity>;
            var source2 = e.Data.GetData(e.Data.GetFormats()[0]) as Entity;
            if (box != null)
            {
                PlanarMapLPOperator item = box.DataContext as PlanarMapLPOperator;

                if (item != null)
                   
                {
                    // A single entity is tried first, and AddTest must pass before AddItem runs.
                    if (source2 != null && item.AddTest(source2))
                    {
                        item.AddItem(source2);
                        e.Effects = DragDropEffects.All;
                    }
                    else if (source1 != null && item.AddTest(source1))
                    {
                        item.AddItem(source1);
                        e.Effects = DragDropEffects.All;
                    }
                }
            }

            // Marking the event handled stops containing elements from processing the same drop.
            e.Handled = true;
        }

        private void ControlDragOver(object sender, DragEventArgs e)
        {
            // This repeats the Drop checks without adding, so the cursor shows the same result the
            // drop would give.
            e.Effects = DragDropEffects.None;
            ListBox box = sender as ListBox;
            var source1 = e.Data.GetData(e.Data.GetFormats()[0]) as System.Collections.Generic.List<Entity>;
            var source2 = e.Data.GetData(e.Data.GetFormats()[0]) as Entity;
            if (box != null)
            {
                PlanarMapLPOperator item = box.DataContext as PlanarMapLPOperator;

                if (item != null)
                {
                    if (source2 != null && item.AddTest(source2))
                        e.Effects = DragDropEffects.All;

                    else if (source1 != null && item.AddTest(source1))
                        e.Effects = DragDropEffects.All;
                }
            }

            e.Handled = true;
        }
    }
}
