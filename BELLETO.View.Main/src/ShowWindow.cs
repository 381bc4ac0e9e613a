/*
 * Extension methods let any thread show a window by running the show call synchronously on the
 * application dispatcher. Owned windows are attached to the main window, the tip variant is made
 * topmost, and none of them appear in the taskbar.
 */
using System.Windows;

namespace BELLETO.View.Main
{
    public static class ShowWindow
    {
        /// <summary>
        /// 当窗口从线程调用展示时使用，使用线程调用的窗口在显示时的方法
        /// </summary>
        /// <param name="win">窗口</param>
        public static void ShowDispatcher(this Window win)
        {
            // Invoke blocks the calling thread until Show returns. The window must belong to the
            // UI thread, because all of its properties are set there.
            Application.Current.Dispatcher.Invoke(new System.Action<object>(Show), win);
        }
        private static void Show(object sender)
        {
            var win = sender as Window;
            if (win != null)
            {
                // Owning the window keeps it above the main window and makes it minimize together
                // with it.
                win.Owner = Application.Current.MainWindow;
                win.ShowInTaskbar = false;
                win.Show();
                win.Activate();
            }
        }
        /// <summary>
        /// 当窗口从线程调用展示时使用，使用线程调用的窗口在显示时的方法
        /// </summary>
        /// <param name="win">窗口</param>
        public static void ShowTipDispatcher(this Window win)
        {
            Application.Current.Dispatcher.Invoke(new System.Action<object>(ShowTip), win);
        }
        private static void ShowTip(object sender)
        {
            var win = sender as Window;
            if (win != null)
            {
                win.ShowInTaskbar = false;
                win.Topmost = true;
                win.Show();
            }
        }

        /// <summary>
        /// 当窗口从线程调用展示时使用，使用线程调用的窗口在显示时的方法
        /// </summary>
        /// <param name="win">窗口</param>
        public static void ShowDialogDispatcher(this Window win)
        {
            // The caller stays blocked until the dialog closes, because Invoke waits for
            // ShowDialog to return.
            Application.Current.Dispatcher.Invoke(new System.Action<object>(ShowDialog), win);
        }
        private static void ShowDialog(object sender)
        {
            var win = sender as Window;
            if (win != null)
            {
                win.Owner = Application.Current.MainWindow;
                win.ShowInTaskbar = false;
                win.ShowDialog();
            }
        }
    }
}
