/*
 * UserControl for the map tree configuration; its code-behind only builds the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    /// <summary>
    /// PlanarMapTreeConfigCtl.xaml 的交互逻辑
    /// </summary>
    public partial class PlanarMapTreeConfigCtl : UserControl
    {
        public PlanarMapTreeConfigCtl()
        {
            InitializeComponent();
        }
    }
}
