/*
 * Code-behind that only loads the XAML of this chooser control.
 */
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    public partial class TVWallLPChoseCtl : UserControl
    {
        public TVWallLPChoseCtl()
        {
            InitializeComponent();
        }
    }
}
