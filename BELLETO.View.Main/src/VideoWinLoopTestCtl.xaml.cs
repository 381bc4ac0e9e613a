/*
 * Code-behind for the video window loop test control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    public partial class VideoWinLoopTestCtl : UserControl
    {
        public VideoWinLoopTestCtl()
        {
            InitializeComponent();
        }
    }
}
