/*
 * Code-behind for a layout panel. Moving the mouse inside a hosted element puts its nearest Border
 * ancestor into OpenState, and leaving the element puts that Border into CloseState, both without
 * transitions. Since PreviewMouseMove fires on every move, OpenState is applied again and again
 * while the pointer stays inside.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFCtl.Common;

namespace BELLETO.View.Main
{
    public partial class TVWallLayoutCtl : UserControl
    {
        public TVWallLayoutCtl()
        {
            InitializeComponent();
        }

        // 当在border内移动时,状态切换为打开
        private void GridPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // The sender must be a FrameworkElement, because the cast throws on any other type.
            FrameworkElement content = (FrameworkElement)sender;
            // 获取挂接的展示控件
            var border = VisualHelper.GetParentElement<Border>(content);
            // 切换border状态
            VisualStateManager.GoToElementState(border, "OpenState", false);
        }

        // 当在border外移动时,状态切换未关闭
        private void GridMouseLeave(object sender, MouseEventArgs e)
        {
            FrameworkElement content = (FrameworkElement)sender;
            // 获取挂接的展示控件
            var border = VisualHelper.GetParentElement<Border>(content);
            // 切换border状态
            VisualStateManager.GoToElementState(border, "CloseState", false);

        }

        /// <summary>
        /// Empty, so resizing the host grid does no work here.
        /// </summary>
        private void HostGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }
}
