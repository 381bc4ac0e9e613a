/*
 * Hands the AvalonDock DockingManager to its view model: when an element's DataContext becomes an
 * ADockOperator, the element itself is stored in that operator's DockingManager property.
 */
using System.Windows;
using System.Windows.Controls;
using BELLETO.ViewModel.Main;
namespace BELLETO.View.Main
{
    public partial class PlanarMapConfigCtl
    {
        public PlanarMapConfigCtl()
        {
            InitializeComponent();
        }
        private void PlanarMapMapObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                var planarMapViewOperator = element.DataContext as ADockOperator;
                if (planarMapViewOperator != null)
                {
                    // If the sender is not a DockingManager, the as-cast stores null in the
                    // operator.
                    planarMapViewOperator.DockingManager = element as AvalonDock.DockingManager;
                }
            }
        }
    }
}
