/*
 * Code-behind for the on-screen text mark dialog; TextBoxFocusManage.FocusManage is applied before
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    public partial class AddOSDTextMarkCtl : UserControl
    {
        public AddOSDTextMarkCtl()
        {
            TextBoxFocusManage.FocusManage(this);
            InitializeComponent();
        }
    }
}
