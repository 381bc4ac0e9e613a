/*
 * Hands the native handle of the hosted Win32Control to the VideoWin view model in its data
 * context, both when the data context changes and when the control loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public partial class VideoWinMapCtl : UserControl
    {
        public VideoWinMapCtl()
        {
            this.InitializeComponent();
        }

        private void MainWin32ControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            VideoWin newValue = e.NewValue as VideoWin;
            if (newValue != null)
            {
                newValue.Hwnd = MainWin32Control.Handle;
            }
        }
        private void MainWin32ControlLoaded(object sender, RoutedEventArgs e)
        {
            // Either event may come first; each assigns Hwnd whenever a VideoWin is present and
            // ignores any other data context type.
            VideoWin dataContext = MainWin32Control.DataContext as VideoWin;
            if (dataContext != null)
            {
                dataContext.Hwnd = MainWin32Control.Handle;
            }
        }
    }
}
