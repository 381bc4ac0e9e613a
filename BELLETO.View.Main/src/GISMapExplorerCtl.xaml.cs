/*
 * Code-behind for a map browsing control; its constructor only loads the XAML-defined layout.
 */
using ValroRio.Event;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 地图浏览控件
    /// </summary>
    public partial class GISMapExplorerCtl
    {
        public GISMapExplorerCtl()
        {
            InitializeComponent();
        }
    }
}
