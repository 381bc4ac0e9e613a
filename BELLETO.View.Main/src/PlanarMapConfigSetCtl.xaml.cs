/*
 * A UserControl whose code-behind only calls InitializeComponent to build its markup-defined tree.
 */
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    /// <summary>
    /// PlanarMapConfigSetCtl.xaml 的交互逻辑
    /// </summary>
    public partial class PlanarMapConfigSetCtl : UserControl
    {
        public PlanarMapConfigSetCtl()
        {
            InitializeComponent();
        }
    }
}
