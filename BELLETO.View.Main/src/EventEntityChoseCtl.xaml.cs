/*
 * Code-behind with only a constructor; it builds the control's element tree from XAML, and named
 * elements declared there can only be used after that call returns.
 */
#region using
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using BELLETO.ViewModel.Main;

#endregion

namespace BELLETO.View.Main
{
    /// <summary>
    /// 事件去向选择控件.
    /// </summary>
    public partial class EventEntityChoseCtl
    {
        #region 实例构造
        /// <summary>
        /// 初始化<see cref="EventEntityChoseCtl"/>类的新实例.
        /// </summary>
        public EventEntityChoseCtl()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
