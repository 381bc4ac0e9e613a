/*
 * Hosts the system settings tabs at a fixed 600 by 450 size, with the tabVideoShare tab hidden.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 系统设置控件
    /// </summary>
    public partial class OptionConfigCtl : UserControl
    {
        /// <summary>
        /// 系统设置控件
        /// </summary>
        public OptionConfigCtl()
        {
            this.InitializeComponent();
            // tabVideoShare exists only after InitializeComponent, so the tab is collapsed here
            // and not earlier.
            tabVideoShare.Visibility = System.Windows.Visibility.Collapsed;
            this.Width = 600;
            this.Height = 450;
        }
    }
}
