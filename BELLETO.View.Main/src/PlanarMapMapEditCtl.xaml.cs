/*
 * Floor plan map editor view. Every item of its menu passes the map control as its command
 * parameter. Buttons switch the map between the Normal, Roam, ZoomInRoam, ZoomOutRoam and Measure
 * tool modes. Layer handlers give the context menu its data and record where that menu was opened.
 */
using System.Windows;
using System.Windows.Controls;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public partial class PlanarMapMapEditCtl
    {
        public PlanarMapMapEditCtl()
        {
            InitializeComponent();
            // This must run after InitializeComponent, because MyMap and MyMenu exist only after
            // it. The setter makes every generated menu item, and each item of a submenu, receive
            // MyMap as its CommandParameter.
            Setter setter = new Setter(MenuItem.CommandParameterProperty, MyMap);
            MyMenu.ItemContainerStyle.Setters.Add(setter);
            MyMenu.ItemContainerStyle.Setters.Add(new Setter(MenuItem.ItemContainerStyleProperty, new Style(typeof(MenuItem)) { Setters = { setter } }));
            Loaded += PlanarMapMapEditCtl_Loaded;
        }

        private void PlanarMapMapEditCtl_Loaded(object sender, RoutedEventArgs e)
        {
            var dataContext = MyMenu.DataContext;
        }

        /// <summary>
        /// IsChecked changes to true.    
        /// </summary>
        private void PanChecked(object sender, RoutedEventArgs e)
        {
            MyMap.ToolMode = WPFCtl.Complex.ToolModes.Pan;
        }

        /// <summary>
        /// IsChecked changes to true.    
        /// </summary>
        private void RegionChecked(object sender, RoutedEventArgs e)
        {
            MyMap.ToolMode = WPFCtl.Complex.ToolModes.Region;
        }

        private void RegionZoomIn(object sender, RoutedEventArgs e)
        {
            MyMap.ToolMode = WPFCtl.Complex.ToolModes.RegionZoomIn;
        }

        private void RegionZoomOut(object sender, RoutedEventArgs e)
        {
            MyMap.ToolMode = WPFCtl.Complex.ToolModes.RegionZoomOut;
        }

        private void Measure(object sender, RoutedEventArgs e)
        {
            MyMap.ToolMode = WPFCtl.Complex.ToolModes.Measure;
        }

        private void MyPlanarMapLayer_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var obj = (FrameworkElement)sender;

            // A ContextMenu lives in its own popup tree and does not inherit the layer's
            // DataContext, so it is copied across on each change.
            obj.ContextMenu.DataContext = obj.DataContext;
            var operatorPlanItem = MyMenu.DataContext as PlanarMapItemOperator;

            if (operatorPlanItem == null) return;
            // GotoParent is enabled only when the item has a grandparent object and a non-empty
            // image name; if either is missing, it is disabled.
            if (operatorPlanItem.ParentObject.ParentObject == null || string.IsNullOrEmpty(operatorPlanItem.planarMapItem.ImageName))
                operatorPlanItem.GotoParent.IsEnabled = false;
            else
                operatorPlanItem.GotoParent.IsEnabled = true;
        }

        private void MyPlanarMapLayer_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var planarMapLayer = (FrameworkElement)sender;
            var planarMapOperator = planarMapLayer.DataContext as PlanarMapItemOperator;
            // The cursor position at the moment of opening is stored on the operator before the
            // menu appears.
            planarMapOperator.ContextMenuOpeningPoint = new Point(e.CursorLeft, e.CursorTop);
        }
    }
}
