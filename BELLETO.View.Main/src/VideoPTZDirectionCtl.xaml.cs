/*
 * Code-behind for the pan-tilt-zoom direction control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    public partial class VideoPTZDirectionCtl : UserControl
    {
        public VideoPTZDirectionCtl()
        {
            InitializeComponent();
        }
    }
}
