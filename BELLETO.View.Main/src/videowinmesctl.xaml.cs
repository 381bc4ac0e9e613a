/*
 * Code-behind for an empty message control; the constructor only loads its blank grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;


namespace BELLETO.View.Main
{
    public partial class VideoWinMesCtl : UserControl
    {
        public VideoWinMesCtl()
        {
            this.InitializeComponent();
        }
    }
}
