/*
 * The code-behind adds nothing beyond the InitializeComponent call, which builds the control's
 * element tree from its XAML when an instance is created.
 */
#region using
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using BELLETO.ViewModel.Main;

#endregion

namespace BELLETO.View.Main
{    
    /// <summary>
    /// 事件日志状态控件.
    /// </summary>
    public partial class EventLogStatusCtl
    {
        #region 实例构造
        /// <summary>
        /// 初始化<see cref="EventLogStatusCtl" />类的新实例.
        /// </summary>
        public EventLogStatusCtl()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
