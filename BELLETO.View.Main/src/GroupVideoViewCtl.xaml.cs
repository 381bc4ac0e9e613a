/*
 * Mouse movement over the full-screen toolbar switches this control to OpenState, and leaving it
 * switches to CloseState, without transition animations.
 */
using System.Windows;
using System.Windows.Input;

namespace BELLETO.View.Main
{
    public partial class GroupVideoViewCtl
    {
        public GroupVideoViewCtl()
        {
            InitializeComponent();
        }

        private void FullScreenToolBarMouseMove(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToElementState(this, "OpenState", false);
        }

        private void FullScreenToolBarMouseLeave(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToElementState(this, "CloseState", false);
        }

    }
}
