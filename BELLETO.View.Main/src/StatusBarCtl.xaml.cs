/*
 * Backs a user control with no code beyond the constructor building its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace BELLETO.View.Main
{
    /// <summary>
    /// StatusBarCtl.xaml 的交互逻辑
    /// </summary>
    public partial class StatusBarCtl : UserControl
    {
        public StatusBarCtl()
        {
            InitializeComponent();
        }
    }
   
}
