/*
 * Container view for floor-plan management; it only loads its XAML.
 */
namespace BELLETO.View.Main
{
    using System.Windows.Controls;

    /// <summary>
    /// PlanarMapManageContent.xaml 的交互逻辑
    /// </summary>
    public partial class PlanarMapManageContent : UserControl
    {
        public PlanarMapManageContent()
        {
            this.InitializeComponent();
        }
    }
}
