/*
 * Code-behind for a pan/tilt pad of eight RepeatButtons placed around an empty center cell.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;


namespace BELLETO.View.Main
{
    public partial class VideoWinPTZCtl : UserControl
    {
        public VideoWinPTZCtl()
        {
            this.InitializeComponent();
        }
    }
}
