/*
 * Code-behind for the device search control; it only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using BELLETO.View.Common;
using BELLETO.ViewModel.Main;
using WPFCtl.Simple;

namespace BELLETO.View.Main
{
    public partial class DeviceSearchCtl
    {
        public DeviceSearchCtl()
        {
            InitializeComponent();
        }
    }
}
