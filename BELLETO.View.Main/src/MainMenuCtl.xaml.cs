/*
 * Backs a user control defined entirely in XAML, and the constructor only builds the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace BELLETO.View.Main
{
    /// <summary>
    /// MainMenuCtl.xaml 的交互逻辑
    /// </summary>
    public partial class MainMenuCtl : UserControl
    {
        public MainMenuCtl()
        {
            InitializeComponent();
        }
    }
}
