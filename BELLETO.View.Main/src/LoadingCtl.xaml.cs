/*
 * Code-behind for the loading indicator; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    /// <summary>
    /// LoadingCtl.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingCtl : UserControl
    {
        public LoadingCtl()
        {
            InitializeComponent();
        }
    }
}
