/*
 * Runs a hover toolbar for each TV wall cell: the grid under the mouse drives the visual state of
 * the ancestor Border that GetParentElement returns, so only that cell opens or closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BELLETO.ViewModel.Main;
using WPFCtl.Common;

namespace BELLETO.View.Main
{
    public partial class PlanTVWallLayoutCtl
    {
        public PlanTVWallLayoutCtl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Because this is the preview (tunnelling) move event, it is raised before child elements
        /// see the move.
        /// </summary>
        private void GridPreviewMouseMove(object sender, MouseEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var border = element.GetParentElement<Border>();
            VisualStateManager.GoToElementState(border, "OpenState", false);
        }

        private void GridMouseLeave(object sender, MouseEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var border = element.GetParentElement<Border>();
            VisualStateManager.GoToElementState(border, "CloseState", false);
        }
    }
}
