/*
 * Gives this partial control its constructor, which only loads the layout declared in the paired
 * XAML; no logic of its own is written here.
 */
#region using
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using BELLETO.ViewModel.Main;
#endregion

namespace BELLETO.View.Main
{
    /// <summary>
    /// 事件操作配置控件.
    /// </summary>
    public partial class EAOSDAddCtl
    {
        #region 初始化
        /// <summary>
        /// 初始化<see cref="EAOSDAddCtl"/>类的新实例.
        /// </summary>
        public EAOSDAddCtl()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
