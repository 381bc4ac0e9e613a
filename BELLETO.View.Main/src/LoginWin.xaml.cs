/*
 * Drives the login window: it creates a LoginOperator, subscribes to its configuration events and
 * starts auto-login once the XAML is loaded. ConfigBegin disables the layout and shows the
 * progress display, and ConfigEnd reverses both. ConfigClose either opens a new main window or
 * goes back to an existing one, then closes the login window.
 */
using System;
using System.Windows;
using BELLETO.ViewModel.Base;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public partial class LoginWin : Window
    {
        public LoginWin()
        {
            // This is subscribed before the assignment on the next line so that the first
            // DataContext change is seen and the config events get hooked.
            DataContextChanged += LoginWin_DataContextChanged;
            DataContext = new LoginOperator();
            InitializeComponent();
            Closed += LoginWinClosed;
        }

        private void LoginWinClosed(Object sender, EventArgs e)
        {
            if (Application.Current.MainWindow == null)
            {
                Application.Current.Shutdown();
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            var vm = DataContext as LoginOperator;
            if (vm != null) vm.TestAutoLogin();
        }

        void LoginWin_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = DataContext as ConfigControl;
            if (vm != null)
            {
                vm.ConfigBegin += ConfigBegin;
                vm.ConfigEnd += ConfigEnd;
                vm.ConfigClose += ConfigClose;
            }
        }

        private void ConfigBegin(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs the UI change synchronously on the window's thread, so these
            // events can be raised from a worker thread.
            Dispatcher.Invoke(new Action(OnConfigBegin));
        }

        private void OnConfigBegin()
        {
            LayoutRoot.IsEnabled = false;
            LoginProgress.Visibility = Visibility.Visible;
        }

        private void ConfigEnd(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new Action(OnConfigEnd));
        }

        private void OnConfigEnd()
        {
            LoginProgress.Visibility = Visibility.Collapsed;
            LayoutRoot.IsEnabled = true;
        }

        private void ConfigClose(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new Action<object>(OnConfigClose), sender);
        }

        private void OnConfigClose(object sender)
        {
            // The event's sender carries a boxed bool. True opens a fresh MainWindow, which sets
            // itself as Application.MainWindow before this window closes, so LoginWinClosed does
            // not shut the application down.
            if((bool)sender)
            {
                var win = new MainWindow();
                win.Show();
                Close();
                return;
            }
            foreach(var winItem in Application.Current.Windows)
            {
                var win = (Window)winItem;
                var type = win.GetType();
                if (type == typeof (MainWindow))
                {
                    Application.Current.MainWindow = win;
                    break;
                }
            }
            Close();
        }
    }
}
