/*
 * Shows a video pane alone in a window, taking it from its container and returning it on close.
 * The constructor moves the pane in and adopts its VideoWin view model. Escape, a double-click or
 * the view model's ClosedEvent each call Close. Every exit runs through the Closing handler, which
 * puts the pane back in its remembered parent and unsubscribes from the view model.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 视频全屏显示窗体
    /// </summary>
    public partial class VideoWinFullScreenWin : Window
    {
        /// <summary>
        /// 视频父控件
        /// </summary>
        private DependencyObject _contentParent;

        /// <summary>
        /// 初始化视频全屏显示窗体
        /// </summary>
        /// <param name="content">视频窗口</param>
        public VideoWinFullScreenWin(FrameworkElement content)
        {
            InitializeComponent();
            LoadWin(content);

            KeyDown += FullScreenKeyDown;
            MouseDoubleClick += DoubleClickExitWin;
            Closing += new CancelEventHandler(VideoViewFullScreenWinClosing);
        }

        /// <summary>
        /// 双击退出
        /// </summary>
        private void DoubleClickExitWin(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 销毁事件
        /// </summary>
        private void VideoWinClosedEvent(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 按下全屏显示键
        /// </summary>
        private void FullScreenKeyDown(object sender, KeyEventArgs e)
        {
            var content = Content as FrameworkElement;
            if (content != null && e.Key == Key.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// 全屏关闭事件方法
        /// </summary>
        private void VideoViewFullScreenWinClosing(object sender, CancelEventArgs e)
        {
            ExitWin();
        }

        /// <summary>
        /// 全屏显示视频
        /// </summary>
        /// <param name="content">视频窗口</param>
        private void LoadWin(FrameworkElement content)
        {
            if (DataContext == null)
            {
                // The pane's DataContext must be a VideoWin, and its ClosedEvent closes this
                // window when the video ends.
                var xVideoWin = (VideoWin) (content.DataContext);
                xVideoWin.ClosedEvent += VideoWinClosedEvent;
                DataContext = xVideoWin;
            }

            // Remembered before detaching, because ExitWin needs it after Parent has been cleared.
            _contentParent = content.Parent;

            // An element has one logical parent, so it is detached before becoming Content; only
            // ContentControl and Panel parents are handled.
            if (content.Parent is ContentControl)
                ((ContentControl) (content.Parent)).Content = null;
            else if (content.Parent is Panel)
                ((Panel)(content.Parent)).Children.Remove(content);

            Content = content;
        }

        /// <summary>
        /// 退出全屏显示
        /// </summary>
        private void ExitWin()
        {
            var xContent = Content as FrameworkElement;
            // Clearing Content first frees the pane for its old parent; Add appends, so a Panel
            // gets it back as its last child.
            Content = null;

            if (_contentParent is ContentControl)
                ((ContentControl) (_contentParent)).Content = xContent;
            else if (_contentParent is Panel)
                if (xContent != null) ((Panel) (_contentParent)).Children.Add(xContent);

            var xVideoWin = (VideoWin) (DataContext);
            // Unsubscribing drops the view model's reference to this closed window.
            xVideoWin.ClosedEvent -= VideoWinClosedEvent;
            DataContext = null;
        }
    }
}
