/*
 * Code-behind for the multi-decoder edit control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    public partial class TVWallMultiDecoderEditCtl : UserControl
    {
        public TVWallMultiDecoderEditCtl()
        {
            InitializeComponent();
        }
    }
}
