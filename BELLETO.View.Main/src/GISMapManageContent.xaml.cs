/*
 * User control whose code-behind only calls InitializeComponent, so its content and layout come
 * from its XAML.
 */
using System.Windows.Controls;
using ValroRio.Event;
using BELLETO.ViewModel.Main;
using BELLETO.ViewModel.Base;
using System.Windows;
using ValroRio.Log;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 给GIS地图管理模块提供的右侧内容主控件
    /// </summary>
    public partial class GISMapManageContent : System.Windows.Controls.UserControl
    {
        public GISMapManageContent()
        {
            InitializeComponent();
        }
    }
}
