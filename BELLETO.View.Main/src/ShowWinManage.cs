/*
 * Opens the windows the view models ask for through the event bus. InitShowEvent subscribes to the
 * five show events of each new bus (CleanData at 注销 drops the old one); each handler runs on the
 * UI thread and creates the view of this assembly that RefStr names: a window as it is
 * (ShowWindowEvent), a user control inside a WPFWindow (ShowWindowWithCtlEvent), a video window
 * beside the others (ShowVideoWinWithCtlEvent), or a control or a text inside a pop-up notice
 * (ShowMsgPop*Event, through msgPopWinFact).
 * A dialog whose view model is a ConfigControl gets OK and Cancel under its control, closes on
 * the view model's ConfigClose and asks WinClosing before it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;
using BELLETO.ViewModel.Main;
using ValroRio.Event;
using WPFCtl.Complex;

namespace BELLETO.View.Main
{
    public static class ShowWinManage
    {
        public static readonly MsgPopWinFact msgPopWinFact = new MsgPopWinFact();
        private static IEventAggregator _subscribedHub;

        /// <summary>
        /// 订阅显示窗口事件（主窗口每次创建时调用，每个事件聚合器只订阅一次）
        /// </summary>
        public static void InitShowEvent()
        {
            if (_subscribedHub == GlobalManager.EventAggreator) return;
            _subscribedHub = GlobalManager.EventAggreator;
            GlobalManager.EventAggreator.GetEvent<ShowWindowEvent>().Subscribe(data =>
                OnUIThread(() => ShowWin(CreateView(data.RefStr, data.ConstructorParam) as Window, data)));
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Subscribe(data =>
                OnUIThread(() => ShowWin(HostWin(CreateView(data.RefStr, data.ConstructorParam) as FrameworkElement, data), data)));
            GlobalManager.EventAggreator.GetEvent<ShowVideoWinWithCtlEvent>().Subscribe(data =>
                OnUIThread(() => ShowVideoWin(data)));
            GlobalManager.EventAggreator.GetEvent<ShowMsgPopWithCtlEvent>().Subscribe(data =>
                OnUIThread(() => msgPopWinFact.ShowMsgPop(CreateView(data.RefStr, data.ConstructorParam), data)));
            GlobalManager.EventAggreator.GetEvent<ShowMsgPopWithTextEvent>().Subscribe(data =>
                OnUIThread(() => msgPopWinFact.ShowMsgPop(new TextBlock { Text = data.DataContext as string, TextWrapping = TextWrapping.Wrap }, data)));
        }

        private static void OnUIThread(Action action)
        {
            Application.Current.Dispatcher.Invoke(action);
        }

        private static object CreateView(string refStr, object[] constructorParam)
        {
            Type type = CreatorCom.GetObjType("SVCP", "BELLETO.View.Main", refStr);
            return type == null ? null : Activator.CreateInstance(type, constructorParam);
        }

        private static Window HostWin(FrameworkElement control, WindowData data)
        {
            if (control == null) return null;
            var panel = new DockPanel();
            if (data.IsDialog && data.DataContext is ConfigControl)
            {
                var okAndCancle = new OKAndCancleCtl();
                DockPanel.SetDock(okAndCancle, Dock.Bottom);
                panel.Children.Add(okAndCancle);
            }
            panel.Children.Add(control);
            return new WPFWindow { Content = panel, SizeToContent = SizeToContent.WidthAndHeight };
        }

        private static void ShowWin(Window win, WindowData data)
        {
            if (win == null) return;
            win.Title = data.WinName;
            if (data.IconSource != null) win.Icon = data.IconSource;
            win.WindowStartupLocation = data.Location;
            if (data.DataContext != null) win.DataContext = data.DataContext;
            var config = data.DataContext as ConfigControl;
            if (config != null)
            {
                EventHandler configClose = (sender, e) => win.Dispatcher.Invoke(new Action(win.Close));
                config.ConfigClose += configClose;
                win.Closing += (sender, e) => e.Cancel = config.WinClosing();
                win.Closed += (sender, e) =>
                {
                    config.ConfigClose -= configClose;
                    config.WinClosed();
                };
            }
            if (data.IsDialog) win.ShowDialogDispatcher();
            else win.ShowDispatcher();
        }

        /// <summary>
        /// 视频窗口不是模态的：可同时打开多个，关闭时关闭其视频
        /// </summary>
        private static void ShowVideoWin(WindowData data)
        {
            var win = new WPFWindow { Content = new VideoWinComplexCtl(), Width = 640, Height = 480 };
            win.Closed += (sender, e) => ((AVideoWin)data.DataContext).CloseVideoWin();
            data.IsDialog = false;
            ShowWin(win, data);
        }
    }
}
