/*
 * The constructor only loads the XAML markup; there is no other code-behind.
 */
using System.Windows;

namespace BELLETO.View.Main
{
    public partial class PlanVideoViewCtl 
    {
        public PlanVideoViewCtl()
        {
            InitializeComponent();
        }


    }
}
