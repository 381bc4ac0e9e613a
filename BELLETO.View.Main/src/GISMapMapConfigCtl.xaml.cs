/*
 * Code-behind for a map configuration control that hands data work to a GISMapDataBindingHelper in
 * Config mode. The helper is rebuilt on every DataContext change, and refresh clicks and rotation
 * changes are forwarded to it. When a root element with a GISMapData context initializes, its
 * ParentContent child is rotated by the data's angle, and the element is linked back to the data.
 */
using System;
using System.Windows.Controls;
using ValroRio.Event;
using BELLETO.ViewModel.Main;
using BELLETO.ViewModel.Base;
using System.Windows;
using System.Windows.Media;

namespace BELLETO.View.Main
{
    public partial class GISMapMapConfigCtl
    {
        private GISMapDataBindingHelper _bindingHelper;

        public GISMapMapConfigCtl()
        {
            // Subscribed before InitializeComponent so that DataContext changes raised while the
            // XAML loads still create a helper.
            DataContextChanged += GISMapMapEditCtlDataContextChanged;
            InitializeComponent();
        }

        private void GISMapMapEditCtlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The previous helper is cleaned before it is replaced, so its data is not left
            // behind.
            if (_bindingHelper != null) _bindingHelper.CleanData();
            _bindingHelper = new GISMapDataBindingHelper(this, ContentModels.Config);
        }

        private void RefreshClick(object sender, RoutedEventArgs e)
        {
            _bindingHelper.Refresh();
        }

        private void PartRotateDecoratorAngleChangedEvent(object sender)
        {
            _bindingHelper.RotateDecoratorAngleChanged(sender);
        }

        private void RootElementInitialized(object sender, EventArgs e)
        {
            var currentObj = (FrameworkElement)sender;
            if (currentObj.DataContext is GISMapData mapData)
            {
                var tempObj = currentObj.FindName("ParentContent") as FrameworkElement;
                if (tempObj != null)
                {
                    var transform = tempObj.RenderTransform as RotateTransform;
                    if (transform == null)
                    {
                        tempObj.RenderTransform = new RotateTransform(0);
                        transform = tempObj.RenderTransform as RotateTransform;
                    }
                    // The angle is added rather than assigned: an existing rotation of 30 with
                    // mapData.Angle 15 ends at 45.
                    if (transform != null) transform.Angle += mapData.Angle;
                }
                mapData.RelationElement = currentObj;
            }
        }
    }
}
