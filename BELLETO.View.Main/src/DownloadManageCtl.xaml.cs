/*
 * Content of the download-management window that keeps the window's DownloadOperator told whether
 * the window is open. IsWinShow becomes true when this control loads into a window and false when
 * that window closes. CloseDownloadManageWin closes every application window whose content is
 * exactly this type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BELLETO.ViewModel.Base;
using BELLETO.ViewModel.Main;
using BELLETO.Model.Data;

namespace BELLETO.View.Main
{
    public partial class DownloadManageCtl : UserControl
    {
        public DownloadManageCtl()
        {
            InitializeComponent();
            Loaded+=DownloadManageCtlLoaded;
        }

        private void DownloadManageCtlLoaded(object sender, RoutedEventArgs e)
        {
            Window win = Window.GetWindow(this);
            if (null != win)
            {
                win.Closed += WinClosed;
                SetWinShow(win, true);
            }
        }

        private void WinClosed(object sender, EventArgs e)
        {
            SetWinShow(sender,false); 
        }

        private void SetWinShow(object sender, bool isShow)
        {
            // This cast holds for both callers: the Loaded handler passes the host window, and
            // Closed is raised by that window.
            Window win = (Window) sender;
            DownloadOperator control = win.DataContext as DownloadOperator;
            if (null != control) control.IsWinShow = isShow;
        }

        public static void CloseDownloadManageWin()
        {
            foreach (Window win in Application.Current.Windows)
            {
                if (null == win.Content) continue;
                if (win.Content.GetType() == typeof (DownloadManageCtl)) win.Close();
            }
        }
    }
}
