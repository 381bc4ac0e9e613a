/*
 * The constructor builds the control from its XAML through InitializeComponent; the class defines
 * no other members in this code.
 */
#region using
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
#endregion

namespace BELLETO.View.Main
{
    /// <summary>
    /// 事件日志控件.
    /// </summary>
    public partial class EventLogCtl
    {
        #region 实例构造
        /// <summary>
        /// 初始化<see cref="EventLogCtl" />类的新实例.
        /// </summary>
        public EventLogCtl()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
