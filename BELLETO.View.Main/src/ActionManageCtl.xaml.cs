/*
 * Code-behind limited to the constructor, which runs InitializeComponent to create the elements
 * declared in the paired XAML; this class body defines no event handlers or fields.
 */
#region using
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using BELLETO.ViewModel.Main;
#endregion

namespace BELLETO.View.Main
{
    /// <summary>
    /// 操作管理控件.
    /// </summary>
    public partial class ActionManageCtl
    {
        #region 实例构造
        /// <summary>
        /// 初始化<see cref="ActionManageCtl"/>类的新实例.
        /// </summary>
        public ActionManageCtl()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
