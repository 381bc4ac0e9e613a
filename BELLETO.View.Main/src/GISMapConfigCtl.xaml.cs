/*
 * Its constructor only calls InitializeComponent, building the control's element tree from its
 * XAML; no other code is present.
 */
#region using
using System.Windows.Controls;

#endregion

namespace BELLETO.View.Main
{
    /// <summary>
    /// 地图配置用户控件.
    /// </summary>
    public partial class GISMapConfigCtl
    {
        #region 初始化
        /// <summary>
        /// 初始化<see cref="GISMapConfigCtl"/>类的新实例.
        /// </summary>
        public GISMapConfigCtl()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
