/*
 * Refuses to run when another same-named process exists or no arguments are given, and otherwise
 * maps up to five positional arguments onto a BrilaViaUpdate model. The model either backs a modal
 * window that starts the update on a background task once the window loads, or starts a download
 * directly; either way the application then shuts down.
 */
using BrilaVia.ViewModel;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using WPFCtl.Complex;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BrilaVia
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 是否启用 Windows 窗体显示
        /// </summary>
        /// <param name="sender">事件发起对象</param>
        /// <param name="e">事件对象</param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            #region 是否控制程序仅允许一个实例

            // The process list includes this process itself, so more than one entry means another
            // copy is already running.
            string processName = Process.GetCurrentProcess().ProcessName;

            // 查找任务管理器里是否含有当前软件的进程
            
            if (Process.GetProcessesByName(processName).Length > 1)
            {
                MessageBox.Show("注意，PE3升级程序运行中，无法再次进行更新。", "注意", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                Current.Shutdown();
                return;
            }

            #endregion

            #region 系统升级

            // Starting with no arguments shows a notice and exits without updating.
            if (e.Args.Length == 0)
            {
                MessageBox.Show("注意，如需更新，请运行PE3.exe。", "注意", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                Current.Shutdown();
                return;
            }

            // 客户端升级文件
            var clientFilePath = ".\\client.xml";
            // 远程服务器文件
            var sFile = string.Empty;
            // 本地服务器文件
            var dFile = string.Empty;
            // 是否显示升级窗体
            var isShowForm = true;
            // 升级状态
            var updateState = UpdateState.Server;

            // Cases fall through downward, so each argument count fills its own slot and all lower
            // ones; with three arguments, Args[2] becomes the client path, Args[0] and Args[1] the
            // source and destination, and the form flag and state keep their defaults.
            switch (e.Args.Length)
            {
                case 5:
                    // A failed parse sets updateState to the enum's default value, not the value
                    // assigned above.
                    Enum.TryParse(e.Args[4], out updateState);
                    goto case 4;
                case 4:
                    // An unparsable fourth argument leaves isShowForm false, so no window is
                    // shown.
                    bool.TryParse(e.Args[3], out isShowForm);
                    goto case 3;
                case 3:
                    clientFilePath = e.Args[2];
                    goto case 2;
                case 2:
                    sFile = e.Args[0];
                    dFile = e.Args[1];
                    break;
                default:
                    sFile = string.Empty;
                    dFile = string.Empty;
                    break;
            }

            // 升级参数兼容
            if (sFile.Equals("null") || dFile.Equals("null"))
            {
                // The literal text null in either file argument clears both files.
                sFile = string.Empty;
                dFile = string.Empty;
            }

            // 版本升级模型实例化
            var model = new BrilaViaUpdate(clientFilePath, sFile, dFile, updateState);

            if (isShowForm)
            {
                var window = new WPFWindow
                {
                    // 标题设置
                    Title = "PE3升级程序",
                    // 内容区域
                    Content = new UpdateControl(),
                    // 准备开始启动
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    // 设置大小内容相关
                    SizeToContent = SizeToContent.WidthAndHeight,
                    // 程序样式
                    WPFWindowStyle = WindowStyle.ToolWindow,
                    // 数据上下文
                    DataContext = model
                };

                // 是否订阅加载事件
                window.Loaded += delegate
                {
                    // 开启更新线程
                    Task.Factory.StartNew(() =>
                    {
                        // Runs as a background task after the window loads, while ShowDialog below
                        // blocks until the window closes.
                        model.StartUpdate();
                    });
                };

                // 显示窗体
                window.ShowDialog();
            }
            else if (updateState == UpdateState.Server)
            {
                // Without a window, only the Server state starts a download; any other state goes
                // straight to shutdown.
                model.StartDownload();
            }

            #endregion

            // 关闭主模块
            Current.Shutdown();
        }
    }
}
