/*
 * Toolbar code-behind. The volume popup opens while the pointer moves over its grid, and closes
 * when the pointer leaves the grid, the popup or the popup's content. It also closes when the main
 * window loses activation. Selecting a list item scrolls it into view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using BELLETO.ViewModel.Base;
using System.Windows.Input;

namespace BELLETO.View.Main
{
    public partial class VideoViewToolBarCtl : UserControl
    {
        public VideoViewToolBarCtl()
        {
            InitializeComponent();
            // Needs Application.Current.MainWindow to exist when the toolbar is constructed.
            Window mainWindow = Application.Current.MainWindow;
            mainWindow.Deactivated += MainWindow_Deactivated;
            Loaded += (s, e) =>
            {
                mainWindow.Deactivated -= MainWindow_Deactivated;
                mainWindow.Deactivated += MainWindow_Deactivated;
            };
            Unloaded += (s, e) => mainWindow.Deactivated -= MainWindow_Deactivated;
        }

        void MainWindow_Deactivated(object sender, EventArgs e)
        {
            VolumePopup.IsOpen = false;
        }
        
        private void VolumeGridMouseMove(object sender, MouseEventArgs e)
        {
            VolumePopup.IsOpen = true;
        }

        private void VolumeGridMouseLeave(object sender, MouseEventArgs e)
        {
            VolumePopup.IsOpen = false;
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            listView.ScrollIntoView(listView.SelectedItem);
        }



    }
}
