/*
 * Sets up the control solely by loading its XAML through InitializeComponent; this code-behind
 * keeps no state and handles no events.
 */
#region using
using System.Windows.Controls;
using BELLETO.ViewModel.Main;
#endregion

namespace BELLETO.View.Main
{
    /// <summary>
    /// 生效时间管理用户控件.
    /// </summary>
    public partial class DateTimeManageCtl
    {
        #region 初始化
        /// <summary>
        /// 初始化<see cref="DateTimeManageCtl"/>类的新实例.
        /// </summary>
        public DateTimeManageCtl()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
