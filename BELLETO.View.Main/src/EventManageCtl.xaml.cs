/*
 * Provides just the constructor, whose InitializeComponent call builds the control from its XAML;
 * there is no further code-behind logic.
 */
#region using
using System.Windows;
using System.Windows.Controls;
using BELLETO.ViewModel.Main;
#endregion

namespace BELLETO.View.Main
{
    /// <summary>
    /// 事件管理控件.
    /// </summary>
    public partial class EventManageCtl
    {
        #region 实例构造
        /// <summary>
        /// 初始化<see cref="EventManageCtl"/>类的新实例.
        /// </summary>
        public EventManageCtl()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
