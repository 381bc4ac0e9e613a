/*
 * Creates the control by calling InitializeComponent, which parses its markup into the visual
 * tree; this class declares no fields, handlers or other members.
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
    /// 事件窗口消息提示控件.
    /// </summary>
    public partial class EventWinMsgTipCtl
    {
        #region 初始化
        /// <summary>
        /// 初始化<see cref="EventWinMsgTipCtl"/>类的新实例.
        /// </summary>
        public EventWinMsgTipCtl()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
