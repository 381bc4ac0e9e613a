/*
 * Wraps a video view with a full-screen toolbar popup that opens when the pointer moves over a
 * 4-pixel strip at the top edge and closes when it leaves the 40-pixel band.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using WPFCtl.Complex;

namespace BELLETO.View.Main
{
    public partial class VideoViewManageCtl : UserControl
    {
        public VideoViewManageCtl()
        {
            this.InitializeComponent();
        }

        private void FullScreenToolBarMouseMove(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToElementState(this, "OpenState", false);
        }

        private void FullScreenToolBarMouseLeave(object sender, MouseEventArgs e)
        {
            // CloseState has no storyboard, so entering it removes OpenState's animation and
            // IsOpen returns to its base value.
            VisualStateManager.GoToElementState(this, "CloseState", false);
        }
    }
}
