/*
 * Code-behind for the layout list editor; it only loads its XAML.
 */
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    public partial class TVWallLayoutListEditCtl : UserControl
    {
        public TVWallLayoutListEditCtl()
        {
            InitializeComponent();
        }
    }
}
