/*
 * Server record details view that only loads its XAML.
 */
using System.Windows.Controls;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public partial class ServerRecordDetailsCtl
    {
        public ServerRecordDetailsCtl()
        {
            InitializeComponent();
        }
    }
}
