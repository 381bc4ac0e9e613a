/*
 * Code-behind of the panel that opens camera video on a TV wall; its constructor only loads the
 * XAML layout, whose Grid is empty.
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
    /// 通过电视墙打开摄像机视频自定义控件类
    /// </summary>
    public partial class EAOpenByTVWallCtl : UserControl
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public EAOpenByTVWallCtl()
        {
            InitializeComponent();
        }       
    }
}
