/*
 * Code-behind of the script-call panel for alarm actions; its constructor only loads the XAML
 * layout, whose root Grid is empty.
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
    /// 脚本调用自定义控件类
    /// </summary>
    public partial class EAExScriptCtl : UserControl
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public EAExScriptCtl()
        {
            InitializeComponent();
        }       
    }
}
