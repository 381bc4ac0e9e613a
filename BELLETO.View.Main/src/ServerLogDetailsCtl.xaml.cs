/*
 * Code-behind for the log details control; the constructor only runs InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public partial class ServerLogDetailsCtl : UserControl
    {
        public ServerLogDetailsCtl()
        {
            InitializeComponent();
        }
    }
}
