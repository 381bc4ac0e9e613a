/*
 * Backs a user control whose whole view comes from its XAML, and the constructor only builds that
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace BELLETO.View.Main
{
    /// <summary>
    /// SaveDirSetCtl.xaml 的交互逻辑
    /// </summary>
    public partial class SaveDirSetCtl : UserControl
    {
        public SaveDirSetCtl()
        {
            InitializeComponent();
        }
    }
}
