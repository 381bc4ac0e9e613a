/*
 * Code-behind for a user control whose root grid is empty; constructing it only loads its XAML.
 */
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 设置_更多视图
    /// </summary>
    public partial class SetMoreViewCtl : UserControl
    {
        /// <summary>
        /// 初始化设置_更多视图
        /// </summary>
        public SetMoreViewCtl()
        {
            InitializeComponent();
        }
    }
}
