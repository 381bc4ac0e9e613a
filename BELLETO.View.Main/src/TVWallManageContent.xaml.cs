/*
 * Code-behind for the TV wall management content view; the constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace BELLETO.View.Main
{
    public partial class TVWallManageContent : UserControl
    {
        public TVWallManageContent()
        {
            InitializeComponent();
        }
    }
}
