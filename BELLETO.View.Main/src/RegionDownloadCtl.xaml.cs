/*
 * Region download view whose code-behind only loads its XAML and adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using BELLETO.ViewModel.Base;
using BELLETO.ViewModel.Main;
using BELLETO.Model.Common;

namespace BELLETO.View.Main
{
    public partial class RegionDownloadCtl : UserControl
    {
        public RegionDownloadCtl()
        {
            InitializeComponent();
        }
    }
}
