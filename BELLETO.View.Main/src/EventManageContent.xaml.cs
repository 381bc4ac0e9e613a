/*
 * Creates the event-management content by calling InitializeComponent, which loads its XAML; this
 * code-behind holds no other state or logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 事件管理界面类.
    /// </summary>
    public partial class EventManageContent
    {
        #region 实例构造
        /// <summary>
        /// 初始化<see cref="EventManageContent"/>类的新实例.
        /// </summary>
        public EventManageContent()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
