/*
 * Code-behind for a query control whose constructor only loads its XAML layout.
 */
using BELLETO.ViewModel.Main;
using System.Windows;
using System.Windows.Controls;
using WPFCtl.Simple;

namespace BELLETO.View.Main
{
    public partial class GISMapQueryCtl
    {
        public GISMapQueryCtl()
        {
            InitializeComponent();
        }
    }
}
