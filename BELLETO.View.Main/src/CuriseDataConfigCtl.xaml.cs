/*
 * Cruise settings panel that registers itself with TextBoxFocusManage before its XAML is loaded.
 */
namespace BELLETO.View.Main
{
    using System.Windows;
    using System.Windows.Controls;
    using BELLETO.ViewModel.Main;

    public partial class CuriseDataConfigCtl : UserControl
    {

        public CuriseDataConfigCtl()
        {
            TextBoxFocusManage.FocusManage(this);

            this.InitializeComponent();
        }
    }
}
