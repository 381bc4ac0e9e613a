/*
 * Code-behind for a map browsing control that keeps one GISMapDataBindingHelper in Explorer mode
 * and rebuilds it on each DataContext change. Root elements with GISMapData contexts have their
 * ParentContent child rotated by the data's angle and are linked back to the data. The control
 * also keeps the newest list selection in view, shows a placeholder border alongside the info
 * window, and opens a video grid in a full-screen dialog on double-click.
 */
using System;
using System.Windows.Controls;
using ValroRio.Event;
using BELLETO.ViewModel.Main;
using BELLETO.ViewModel.Base;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;
using ValroRio.Log;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 地图浏览控件
    /// </summary>
    public partial class GISMapMapCtl
    {
        private GISMapDataBindingHelper _bindingHelper;

        public GISMapMapCtl()
        {
            DataContextChanged += GISMapMapEditCtlDataContextChanged;
            InitializeComponent();
        }

        private void GISMapMapEditCtlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old helper is cleaned before it is replaced, so its data is not left behind.
            if (_bindingHelper != null) _bindingHelper.CleanData();
            _bindingHelper = new GISMapDataBindingHelper(this, ContentModels.Explorer);
        }

        private void RefreshClick(object sender, RoutedEventArgs e)
        {
            _bindingHelper.Refresh();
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
                        // Any other kind of transform is replaced; a fresh RotateTransform
                        // starting at 0 with mapData.Angle 20 ends at 20.
                        tempObj.RenderTransform = new RotateTransform(0);
                        transform = tempObj.RenderTransform as RotateTransform;
                    }
                    if (transform != null) transform.Angle += mapData.Angle;
                }
                // The link is set even when no ParentContent child is found.
                mapData.RelationElement = currentObj;
            }
        }

        private void ListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox != null && e.AddedItems != null && e.AddedItems.Count > 0)
                listBox.ScrollIntoView(e.AddedItems[e.AddedItems.Count - 1]);
        }

        internal void MyInfoWindowStatusChanged(bool ishidden)
        {
            // The border is visible only when the window is open and ishidden is true; otherwise
            // it is collapsed.
            if (MyInfoWindow.IsOpen)
                MyTempBorder.Visibility = ishidden ? Visibility.Visible : Visibility.Collapsed;
            else
                MyTempBorder.Visibility = Visibility.Collapsed;
        }

        private void VideoWinContentControlDBClick(object sender, MouseButtonEventArgs e)
        {
            var currentElement = sender as ContentControl;
            if (currentElement != null)
            {
                // The content control's content must be a Grid, which is passed to the full-screen
                // window shown as a dialog.
                var winChild = new VideoWinFullScreenWin((Grid)currentElement.Content);
                ShowWindow.ShowDialogDispatcher(winChild);
            }
        }
    }
}
