/*
 * Code-behind for the video view loop test control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    public partial class VideoViewLoopTestCtl : UserControl
    {
        public VideoViewLoopTestCtl()
        {
            InitializeComponent();
        }
    }
}
