/*
 * Code-behind of the window-highlight panel for alarm actions; its constructor only loads the XAML
 * layout, whose root Grid has no content at all.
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
    /// 窗口高亮自定义控件类
    /// </summary>
    public partial class EAWinHighlightCtl : UserControl
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public EAWinHighlightCtl()
        {
            InitializeComponent();
        }       
    }
}
