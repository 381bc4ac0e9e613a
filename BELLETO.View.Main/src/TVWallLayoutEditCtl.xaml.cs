/*
 * Code-behind for the layout edit control: it only loads its XAML, and its grid size-changed
 * handler is empty.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    public partial class TVWallLayoutEditCtl : UserControl
    {
        public TVWallLayoutEditCtl()
        {
            InitializeComponent();
        }

        private void HostGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }
}
