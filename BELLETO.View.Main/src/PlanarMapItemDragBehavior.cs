/*
 * Lets the floor-plan map take a single Entity dropped onto it and place it at the drop point.
 * Both DragOver and Drop require a loaded MapSource, an Entity in the first data format and a
 * PlanarMapItem DataContext whose DragOverTest accepts the entity. Drop then turns the mouse
 * position into map coordinates and passes them with the entity to the item's operator.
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
    /// 平面图拖放行为类
    /// </summary>
    public class PlanarMapItemDragBehavior : Behavior<PlanarMap>
    {
        /// <summary>
        /// When overridden in a derived class, is invoked when the behavior is attached.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            FrameworkElement marksymbol = this.AssociatedObject;
            if (marksymbol != null)
            {

                // AllowDrop must be on for the map to receive drag events.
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
            FrameworkElement marksymbol = this.AssociatedObject;
            if (marksymbol != null)
            {

                marksymbol.DragOver -= ControlDragOver;
                marksymbol.Drop -= ControlDrop;
            }
            base.OnDetaching();
        }

        private void ControlDrop(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;

            PlanarMap planarMap = sender as PlanarMap;
            // Unlike the list behavior, a List of entities is not accepted here.
            var source = e.Data.GetData(e.Data.GetFormats()[0]) as Entity;
            // A map with no MapSource has no coordinate space, so drops are rejected until one is
            // loaded.
            if (planarMap != null && (planarMap.MapSource!=null)&&(source!=null))
            {
                PlanarMapItem item = planarMap.DataContext as PlanarMapItem;
                // The marker layer is looked up by name; if it is missing the drop is rejected.
                PlanarLayer layer = planarMap.FindName("MyPlanarMapLayer") as PlanarLayer;
                
                if (item != null && layer != null)
                {
                    if (item.DragOverTest(source))
                    {
                        // The position is taken relative to the layer and then converted with
                        // ToPoint, so the entity is stored in map coordinates rather than screen
                        // pixels.
                        Point screenpoint = e.GetPosition(layer);
                        Point mappoint = planarMap.ToPoint(screenpoint);
                        item.PanarMapItemOper.AddEntity(mappoint, source);
                        e.Effects = DragDropEffects.All;
                    }
                }
            }

            e.Handled = true;
        }

        private void ControlDragOver(object sender, DragEventArgs e)
        {
            // DragOver uses the same checks as Drop, apart from the layer lookup, to show the
            // cursor effect.
            e.Effects = DragDropEffects.None;

            PlanarMap planarMap = sender as PlanarMap;
            var source = e.Data.GetData(e.Data.GetFormats()[0]) as Entity;
            if (planarMap != null &&(planarMap.MapSource != null)&&(source != null))
            {
                PlanarMapItem item = planarMap.DataContext as PlanarMapItem;
                
                if (item != null)
                {
                    if (item.DragOverTest(source))
                        e.Effects = DragDropEffects.All;
                }
            }

            e.Handled = true;
        }
    }
}
