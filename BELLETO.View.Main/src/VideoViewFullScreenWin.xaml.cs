/*
 * Moves a video pane out of its container into this window, and in the Closing handler returns it
 * to the remembered parent. Only Escape closes it from inside, and only when the pane's
 * DataContext is an ExVideoWinOperator, whose IsFullView is set to false before closing.
 */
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
    public partial class VideoViewFullScreenWin : Window
    {
        /// <summary>
        /// 视频父控件
        /// </summary>
        private DependencyObject _contentParent;

        /// <summary>
        /// 初始化视频全屏显示窗体
        /// </summary>
        /// <param name="content">视频窗口</param>
        public VideoViewFullScreenWin(FrameworkElement content)
        {
            InitializeComponent();
            LoadWin(content);

            KeyDown += FullScreen_KeyDown;
            Closing += new CancelEventHandler(VideoViewFullScreenWin_Closing);
        }

        /// <summary>
        /// 全屏关闭事件方法
        /// </summary>
        private void VideoViewFullScreenWin_Closing(object sender, CancelEventArgs e)
        {
            ExitWin();
        }

        /// <summary>
        /// 按下全屏显示键
        /// </summary>
        private void FullScreen_KeyDown(object sender, KeyEventArgs e)
        {
            var xContent = Content as FrameworkElement;
            if (xContent != null && e.Key == Key.Escape)
            {
                // With any other DataContext, Escape does nothing and the window stays open.
                var xComWin = xContent.DataContext as ExVideoWinOperator;
                if (xComWin != null)
                {
                    xComWin.IsFullView = false;
                    Close();
                }
            }
        }

        /// <summary>
        /// 全屏加载窗口
        /// </summary>
        /// <param name="content">视频窗口</param>
        private void LoadWin(FrameworkElement content)
        {
            // Kept for ExitWin, since Parent is cleared once the pane is detached.
            _contentParent = content.Parent;

            // A WPF element has one logical parent, so the pane is detached first; parents other
            // than ContentControl or Panel are left as they are.
            if (content.Parent is ContentControl)
                ((ContentControl) (content.Parent)).Content = null;
            else if (content.Parent is Panel)
                ((Panel) (content.Parent)).Children.Remove(content);

            Content = content;
        }

        /// <summary>
        /// 退出全屏显示窗体
        /// </summary>
        private void ExitWin()
        {
            var xContent = Content as FrameworkElement;
            // Clearing Content frees the pane for its old parent; in a Panel, Add appends it as
            // the last child.
            Content = null;

            if (_contentParent is ContentControl)
                ((ContentControl) (_contentParent)).Content = xContent;
            else if (_contentParent is Panel)
                if (xContent != null) ((Panel) (_contentParent)).Children.Add(xContent);
        }
    }
}
