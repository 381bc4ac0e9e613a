/*
 * Code-behind whose sole job is to call InitializeComponent, which creates the control's elements
 * from its XAML when an instance is made.
 */
#region using
using System.Windows;
using System.Windows.Controls;
using BELLETO.ViewModel.Main;
#endregion

namespace BELLETO.View.Main
{
    /// <summary>
    /// 事件操作配置控件.
    /// </summary>
    public partial class EAServerRecordCtl
    {
        #region 初始化
        /// <summary>
        /// 初始化<see cref="EAServerRecordCtl"/>类的新实例.
        /// </summary>
        public EAServerRecordCtl()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
