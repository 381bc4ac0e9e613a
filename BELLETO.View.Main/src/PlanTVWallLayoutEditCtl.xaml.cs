/*
 * Code-behind for the TV wall layout editor; the constructor only builds the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using BELLETO.View.Common;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public partial class PlanTVWallLayoutEditCtl
    {
        public PlanTVWallLayoutEditCtl()
        {
            InitializeComponent();
        }
    }
}
