/*
 * Code-behind of the entity-shine panel for alarm actions; its constructor only loads the XAML
 * layout, whose root Grid has no content.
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
    /// 实体闪烁自定义控件类
    /// </summary>
    public partial class EAEntityShineCtl : UserControl
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public EAEntityShineCtl()
        {
            InitializeComponent();
        }
    }
}
