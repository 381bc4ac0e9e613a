/*
 * Hosts the advanced settings panel; its content is defined entirely in the XAML that
 * InitializeComponent loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 高级设置控件
    /// </summary>
    public partial class AdvancedSetCtl : UserControl
    {
        /// <summary>
        /// 高级设置控件
        /// </summary>
        public AdvancedSetCtl()
        {
            this.InitializeComponent();
        }
    }
}
