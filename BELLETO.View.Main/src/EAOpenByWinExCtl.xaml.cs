/*
 * Loads this control's markup-defined content in its constructor and has no further code, so
 * changes to what it shows belong in its XAML.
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
    /// 用宿主的方式打开对应文件。
    /// </summary>
    public partial class EAOpenByWinExCtl
    {
        #region 初始化
        /// <summary>
        /// 初始化<see cref="EAOpenByWinExCtl"/>类的新实例.
        /// </summary> 
        public EAOpenByWinExCtl()
        {
            this.InitializeComponent();
           
        }
        #endregion
    }
}
