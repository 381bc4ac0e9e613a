/*
 * Code-behind for a user control with an empty grid; it only loads its layout.
 */
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    public partial class VideoViewCtl : UserControl
    {
        public VideoViewCtl()
        {
            InitializeComponent();
        }


    }
}
