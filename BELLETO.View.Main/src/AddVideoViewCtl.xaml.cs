/*
 * Code-behind for the add video view dialog; TextBoxFocusManage.FocusManage is applied before
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    public partial class AddVideoViewCtl : UserControl
    {
        public AddVideoViewCtl()
        {
            TextBoxFocusManage.FocusManage(this);
            InitializeComponent();
        }
    }
}
