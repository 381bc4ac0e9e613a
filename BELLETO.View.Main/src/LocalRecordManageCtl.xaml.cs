/*
 * Local record management view whose code-behind only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using BELLETO.ViewModel.Base;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public partial class LocalRecordManageCtl : UserControl
    {
        public LocalRecordManageCtl()
        {
            InitializeComponent();
        }
    }
}
