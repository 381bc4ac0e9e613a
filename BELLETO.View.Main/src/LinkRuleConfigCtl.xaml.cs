/*
 * Builds the control from its markup, first handing the instance to
 * TextBoxFocusManage.FocusManage, so that call runs before any child element exists.
 */
#region using
using BELLETO.ViewModel.Main;
#endregion

namespace BELLETO.View.Main
{
    /// <summary>
    /// 联动规则配置控件.
    /// </summary>
    public partial class LinkRuleConfigCtl
    {
        #region 初始化
        /// <summary>
        /// 初始化<see cref="LinkRuleConfigCtl"/>类的新实例.
        /// </summary>
        public LinkRuleConfigCtl()
        {
            TextBoxFocusManage.FocusManage(this);
            this.InitializeComponent();
        }
        #endregion
    }
}
