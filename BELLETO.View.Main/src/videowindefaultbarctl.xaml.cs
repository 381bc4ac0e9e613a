/*
 * A toolbar strip that shows play time and speed; its close button asks the control held in Tag to
 * enter its close visual state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace BELLETO.View.Main
{
    public partial class VideoWinDefaultBarCtl : UserControl
    {
        public VideoWinDefaultBarCtl()
        {
            this.InitializeComponent();
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            UserControl userControl = (UserControl)Tag;
            // A null Tag skips the state change, and false switches the state without animated
            // transitions.
            if (userControl != null) VisualStateManager.GoToElementState(userControl, "CloseState", false);
        }
    }
}
