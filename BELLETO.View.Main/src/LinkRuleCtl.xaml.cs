/*
 * Only constructs the control, with InitializeComponent turning its XAML into the element tree; no
 * state or event handling is written here.
 */
#region using
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
#endregion

namespace BELLETO.View.Main
{
    /// <summary>
    /// 联动规则配置控件.
    /// </summary>
    public partial class LinkRuleCtl
    {
        #region 初始化
        /// <summary>
        /// 初始化<see cref="LinkRuleCtl"/>类的新实例.
        /// </summary>
        public LinkRuleCtl()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
