/*
 * Code-behind of the capture panel for the snapshot alarm action; its constructor only loads the
 * XAML layout, whose root Grid is empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ValroRio.Event;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 视频抓拍自定义控件类
    /// </summary>
    public partial class EACaptureCtl : UserControl
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public EACaptureCtl()
        {
            InitializeComponent();
        }       
    }
}
