/*
 * Code-behind for the log management view; the constructor only runs InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public partial class ServerLogManageContent : UserControl
    {
        public ServerLogManageContent()
        {
            InitializeComponent();
        }
    }
}
