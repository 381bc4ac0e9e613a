/*
 * Hosts the main docked workspace and sets itself as Application.MainWindow in its constructor,
 * which the login window checks when deciding whether to shut down. The arrow and space keys drive
 * the shared keyboard playback control, and the docking manager is passed to the dock operator
 * once it is initialized. Every close request first shows the logout dialog, and a true result
 * keeps the window open. After closing, it cleans up message popups and forces a garbage
 * collection.
 */
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Controls;
using BELLETO.ViewModel.Main;
using WPFCtl.Complex;
using BELLETO.Model.Common;
using System;
using System.Windows.Media.Animation;


namespace BELLETO.View.Main
{
    public partial class MainWindow : WPFWindow
    {

        public MainWindow()
        {
            InitializeComponent();
            Closing += MainWinClosing;
            Closed += MainWin_Closed;
            Application.Current.MainWindow = this;
            ShowWinManage.InitShowEvent();
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded); 
        }

        private void SerialButton_PreviewKeyDown_Slow(object sender, KeyEventArgs e)
        {
            //修改单步后,无法再键盘下播放，故修改
            if (GlobalVMData.KeyboardTimePlayControl == null || GlobalVMData.KeyboradEncord == null) return;
            // Left slows playback, Right speeds it up and Space toggles play. Each branch changes
            // the shared control first, then calls KeyboradMethod on a TimePlayControl that wraps
            // the control and the encoder.
            if (e.Key == Key.Left)
            {
                TimePlayControl TTPC = new TimePlayControl(GlobalVMData.KeyboardTimePlayControl,GlobalVMData.KeyboradEncord);
                GlobalVMData.KeyboardTimePlayControl.PlaySlow();
                TTPC.KeyboradMethod();
            }
            if (e.Key == Key.Right)
            {
                TimePlayControl TTPC = new TimePlayControl(GlobalVMData.KeyboardTimePlayControl,GlobalVMData.KeyboradEncord);
                GlobalVMData.KeyboardTimePlayControl.PlayFast();
                TTPC.KeyboradMethod();
            }
            if (e.Key == Key.Space)
            {
                TimePlayControl TTPC = new TimePlayControl(GlobalVMData.KeyboardTimePlayControl,GlobalVMData.KeyboradEncord);
                GlobalVMData.KeyboardTimePlayControl.IsPlay = !GlobalVMData.KeyboardTimePlayControl.IsPlay;
                TTPC.KeyboradMethod();
            }
        }

        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            AppImage.Visibility = Visibility.Collapsed;
        }

        private void DockingManagerInitialized(object sender, System.EventArgs e)
        {
            var dm = sender as FrameworkElement;
            if (dm != null)
            {
                var operDock = dm.DataContext as MainDockOperator;
                // Hands the AvalonDock manager to the operator through its ADockOperator base.
                if (operDock != null) ((ADockOperator)operDock).DockingManager = dm as AvalonDock.DockingManager;
            }
        }

        private void MainWinClosing(object sender, CancelEventArgs e)
        {
            // A window that never finished initializing skips the logout dialog and closes
            // directly.
            if (IsInitialized)
            {
                var logoutWin = new LogoutWin { Owner = Application.Current.MainWindow };
                var result = logoutWin.ShowDialog();
                if (result != null && result.Value == true) e.Cancel = true;
            }
        }

        private void MainWin_Closed(object sender, EventArgs e)
        {
            ShowWinManage.msgPopWinFact.CleanUp();
            System.GC.Collect();
        }

    }
}
