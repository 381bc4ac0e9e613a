/*
 * Code-behind for the video view chooser control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    public partial class VideoViewLPChoseCtl : UserControl
    {
        public VideoViewLPChoseCtl()
        {
            InitializeComponent();
        }
    }
}
