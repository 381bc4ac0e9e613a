/*
 * Hosts the panel for managing existing layouts; all of its content comes from the XAML loaded by
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 布局更改控件
    /// </summary>
    public partial class LayoutManageCtl : UserControl
    {
        /// <summary>
        /// 布局更改控件初始化
        /// </summary>
        public LayoutManageCtl()
        {
            this.InitializeComponent();
        }
    }
}
