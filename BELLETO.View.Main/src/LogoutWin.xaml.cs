/*
 * Offers the choices shown when the main window is closing: lock, logout, exit or cancel. Its
 * DialogResult tells the caller what to do: true keeps the main window open and false lets it
 * close. The flag _isDefautCancle makes closing by any other route count as cancel, and each
 * button clears it before setting its own result. Lock then shows a LockWin that cannot be
 * cancelled. Logout and exit clear the global login and SDK data, and exit also shuts the
 * application down.
 */
using System;
using System.Diagnostics;
using System.Windows;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Main;
using WPFCtl.Complex;

namespace BELLETO.View.Main
{
    public partial class LogoutWin : WPFWindow
    {
        /// <summary>
        /// Stays true unless a button was pressed, so WinClosing sets DialogResult true and the
        /// main window does not close.
        /// </summary>
        private bool _isDefautCancle = true;

        public LogoutWin()
        {
            InitializeComponent();
            Loaded += LogoutCtlLoaded;
        }

        void LogoutCtlLoaded(object sender, RoutedEventArgs e)
        {
            var parent = GetWindow(this);
            if (parent != null) parent.Closing += WinClosing;
        }

        void WinClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_isDefautCancle)
            {
                var parent = GetWindow(this);
                if (parent != null) parent.DialogResult = true;
            }
        }

        private void LockClick(object sender, RoutedEventArgs e)
        {
            var parent = GetWindow(this);
            if (parent != null)
            {
                _isDefautCancle = false;
                parent.DialogResult = true;
                // Setting DialogResult ends this dialog. The lock window, with IsAllowCancle
                // false, can then be closed only with the correct password.
                ShowSysLockWin();
            }
        }

        private void LogoutClick(object sender, RoutedEventArgs e)
        {
            var parent = GetWindow(this);
            var app = Application.Current as App;
            if (app != null) app.AppStartup(); 
            if (parent != null)
            {
                _isDefautCancle = false;
                // False lets the main window's close go ahead once this dialog returns.
                parent.DialogResult = false;
                GlobalBinding.Instance.ClearGlobal();
                GlobalSDKData.ClearData();
                ShowWinManage.msgPopWinFact.CleanUp();
                // The login window just opened publishes on the new bus that CleanData leaves.
                ShowWinManage.InitShowEvent();
                parent.Close();
            }
        }

        private void ExitClick(object sender, RoutedEventArgs e)
        {
            var parent = GetWindow(this);
            if (parent != null)
            {
                _isDefautCancle = false;
                parent.DialogResult = false;

                GlobalBinding.Instance.ClearGlobal();
                GlobalBinding.Instance.LoginInfo.ClearUpAll();
                GlobalSDKData.ClearData();

                parent.Close();
                Application.Current.Shutdown();

                //直接杀掉PE3的进程
                Process.GetCurrentProcess().Kill();

                var processs = Process.GetProcesses();
                foreach (var process in processs)
                {
                    if (process.ProcessName.Contains("BELLETO"))
                    {
                        process.Kill();
                    }
                }
            }

        }

        private void CancleClick(object sender, RoutedEventArgs e)
        {
            var parent = GetWindow(this);
            if (parent != null)
            {
                _isDefautCancle = false;
                parent.DialogResult = true;
                parent.Close();
            }
        }

        private void ShowSysLockWin()
        {
            Window win = new LockWin();
            win.DataContext = new ConfigTestData { IsAllowCancle = false };
            ShowWindow.ShowDialogDispatcher(win);
        }
    }
}
