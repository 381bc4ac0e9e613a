/*
 * Code-behind that only loads the empty layout grid used as the video window's control toolbar.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace BELLETO.View.Main
{
    public partial class VideoWinToolBarCtl : UserControl
    {
        public VideoWinToolBarCtl()
        {
            this.InitializeComponent();
        }
    }
}
