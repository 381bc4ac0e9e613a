/*
 * Starts the client. The constructor routes both kinds of unhandled exception into a fatal log
 * stored as ExceptionLog.xml beside the executable. OnStartup starts the updater, and AppStartup
 * then decides which window opens. A failed dongle check ends the application; a successful access
 * initialisation opens the login window; otherwise the access registration dialog appears, and its
 * Closing handler opens the login window on a true dialog result and otherwise (Exit) ends the
 * application.
 */
using System;
using System.Windows;
using ValroRio.Log;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Main;
using Xceed.Wpf.Toolkit;

namespace BELLETO.View.Main
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App
    {
        #region 字段
        private readonly LogManager _exceptionLogM;
        private readonly UpdateOperator _updateOperator;        
        #endregion

        public App()
        {
            // Catches exceptions from any thread. The next line catches only those raised on the
            // UI dispatcher, which can be marked handled.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            DispatcherUnhandledException += AppDispatcherUnhandledException;
            _exceptionLogM = new LogManager(AppDomain.CurrentDomain.BaseDirectory + "ExceptionLog.xml");

            _updateOperator = new UpdateOperator();

            // Closing the registration or login window does not end the process; only explicit
            // Shutdown calls do, as in AppStartup.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
        }
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            string logStr = null;
            // ExceptionObject is typed object and may not be an Exception, in which case a fixed
            // message is logged.
            Exception exp = e.ExceptionObject as Exception;
            if (exp == null)
            {
                logStr = String.Format("ExMessage:发生未知错误\n");
                _exceptionLogM.AddLog(LogTypes.Local, LogLevels.Fatal, DateTime.Now, logStr);
            }
            else
            {
                Exception innermostExp = FindInnerException(exp);

                if (innermostExp != null)
                {
                    logStr = String.Format("ExMessage:{0}\nExSource:{1}\nExData:{2}\nExStackTrace:{3}",
                          innermostExp.Message, innermostExp.Source, innermostExp.Data, innermostExp.StackTrace);
                }
                _exceptionLogM.AddLog(LogTypes.Local, LogLevels.Fatal, DateTime.Now, logStr);

                // Shows a message box only when the runtime is ending the process.
                // Dispatcher.Invoke is used because this handler can run on a non-UI thread.
                if (e.IsTerminating)
                {
                    Current.Dispatcher.Invoke(new Action(() => 
                        Xceed.Wpf.Toolkit.MessageBox.Show("已超过客户端负载，请您重启应用程序。")));
                }
            }
        }
        /// <summary>
        /// Follows InnerException recursively to the end of the chain, so A wrapping B wrapping C
        /// returns C. An exception with no inner exception is returned as itself.
        /// </summary>
        private Exception FindInnerException(Exception upExp)
        {
            if (upExp.InnerException == null)
            {
                return upExp;
            }
            else
                return FindInnerException(upExp.InnerException);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // The updater starts before any window is chosen, and base.OnStartup runs last.
            _updateOperator.StartUpdate();
            // The login window already opens dialogs (server search) through the show events.
            ShowWinManage.InitShowEvent();

            AppStartup();

            base.OnStartup(e);
        }

        public void AppStartup()
        {
            if (IntPtr.Size == 8)
                Xceed.Wpf.Toolkit.MessageBox.Show("IntPtr.Size=" + IntPtr.Size, "提示");
            // Without the dongle, the error text is stored, shown and Shutdown(0) is called; the
            // return stops any window from opening.
            if (!GlobalBinding.Instance.SoftDogOper.CheckSoftDog())
            {
                ErrorMsgCom.SetErrorStr("注意！没有检测到加密锁，程序即将退出。");
                Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());

                Current.Shutdown(0);
                return;
            }

            if (GlobalBinding.Instance.AccessOper.InitAccessObj())
            {
                var hqWin = new LoginWin();
                Current.MainWindow = hqWin;
                hqWin.Show();
            }
            else
                AccessRegister();
        }
        private void AccessRegister()
        {
            var hqWin = new AccessWin();
            hqWin.Closing += WinClosing;
            Current.MainWindow = hqWin;
            hqWin.ShowDialog();
        }
        private void WinClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var win = (AccessWin)sender;
            if (win.DialogResult.HasValue && win.DialogResult.Value)
            {
                var hqWin = new LoginWin();
                Current.MainWindow = hqWin;
                hqWin.Show();
            }
            else
                Current.Shutdown(0);
        }
        private void AppDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the application running once it is logged.
            e.Handled = true; //消除异常显示
            Exception innermostExp = FindInnerException(e.Exception);
            string logStr = String.Format("ExMessage:{0}\nExSource:{1}\nExData:{2}\nExStackTrace:{3}",
                innermostExp.Message, innermostExp.Source, innermostExp.Data, innermostExp.StackTrace);

            _exceptionLogM.AddLog(LogTypes.Local, LogLevels.Fatal, DateTime.Now, logStr);
        }
    }
}
