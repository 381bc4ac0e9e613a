/*
 * Code-behind for the video effect control; the constructor only loads its XAML.
 */
using System.Windows.Controls;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public partial class VideoEffectCtl : UserControl
    {
        public VideoEffectCtl()
        {
            InitializeComponent();
        }
    }
}
