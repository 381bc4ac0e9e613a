/*
 * Entity information view whose code-behind only loads its XAML.
 */
namespace BELLETO.View.Main
{
    using BELLETO.ViewModel.Base;
    using BELLETO.ViewModel.Main;
    using System.Windows.Controls;

    public partial class EntityInfoCtl : UserControl
    {
        public EntityInfoCtl()
        {
            this.InitializeComponent();
        }
    }
}
