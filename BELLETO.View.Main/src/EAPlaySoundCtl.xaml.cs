/*
 * Holds only the constructor for this partial control; it builds the element tree from the markup
 * and adds no handlers or state in code.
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
    public partial class EAPlaySoundCtl
    {
        #region 初始化
        /// <summary>
        /// 初始化<see cref="EAPlaySoundCtl"/>类的新实例.
        /// </summary>
        public EAPlaySoundCtl()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
