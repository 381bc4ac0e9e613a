/*
 * Code-behind of the panel that opens camera video in the current window; its constructor only
 * loads the XAML, whose Grid is empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ValroRio.Event;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 当前窗口打开摄像机视频自定义控件类
    /// </summary>
    public partial class EAOpenByWinCtl : UserControl
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public EAOpenByWinCtl()
        {
            InitializeComponent();
        }       
    }
}
