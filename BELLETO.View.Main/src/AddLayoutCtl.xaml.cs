/*
 * Hosts the panel for adding a new layout. FocusManage receives the control before
 * InitializeComponent, so it runs before the XAML content exists.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 添加新布局控件
    /// </summary>
    public partial class AddLayoutCtl : UserControl
    {
        /// <summary>
        /// 实例化添加新的布局的控件
        /// </summary>
        public AddLayoutCtl()
        {
            TextBoxFocusManage.FocusManage(this);
            this.InitializeComponent();
        }
    }
}
