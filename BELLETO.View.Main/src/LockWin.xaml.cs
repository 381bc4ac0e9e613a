/*
 * Shows a lock window that closes only once the password box matches the logged-in user's
 * password. It hooks the Closing event of its own window at load time, so every way of closing it,
 * including the title bar, passes the same check. A ConfigTestData context with IsAllowCancle true
 * lets Cancel close the window without a password. A wrong password cancels the close and shows a
 * prompt, which hides again as soon as the password text changes.
 */
using System.Windows;
using BELLETO.ViewModel.Main;
using WPFCtl.Complex;
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    public partial class LockWin : WPFWindow
    {
        public LockWin()
        {
            TextBoxFocusManage.FocusManage(this);
            InitializeComponent();
            userPassword.PasswordChanged += UserPasswordPasswordChanged;
            Loaded += SysLockCtlLoaded;
        }

        private void SysLockCtlLoaded(object sender, RoutedEventArgs e)
        {
            var parent = GetWindow(this);
            if (parent != null) parent.Closing += WinClosing;
        }

        private void WinClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var vm = DataContext as ConfigTestData;
            // Closing skips the password check only when cancelling is allowed and the context's
            // DialogResult is false, as CancleClick sets it.
            if (vm != null && vm.IsAllowCancle && !vm.DialogResult)
                return;

            if (userPassword.Password != GlobalBinding.Instance.LoginInfo.UserPassword)
            {
                e.Cancel = true;
                passwordPrompt.Visibility = Visibility.Visible;
            }
        }

        private void UserPasswordPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (passwordPrompt.Visibility == Visibility.Visible) passwordPrompt.Visibility = Visibility.Hidden;
        }

        private void LockClick(object sender, RoutedEventArgs e)
        {
            if (userPassword.Password == GlobalBinding.Instance.LoginInfo.UserPassword)
            {
                var parent = GetWindow(this);
                if (parent != null) parent.Close();
            }
            else passwordPrompt.Visibility = Visibility.Visible;
        }

        private void CancleClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            var vm = DataContext as ConfigTestData;
            if (vm != null) vm.DialogResult = false;
            Close();
        }
    }
}
