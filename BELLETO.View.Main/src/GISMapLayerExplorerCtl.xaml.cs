/*
 * Code-behind for a layer browsing control that loads its XAML layout and handles one mouse event.
 */
using System.Windows.Controls;
using ValroRio.Event;
using BELLETO.ViewModel.Main;
using System.Windows.Input;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 地图浏览控件
    /// </summary>
    public partial class GISMapLayerExplorerCtl
    {
        public GISMapLayerExplorerCtl()
        {
            InitializeComponent();
        }

        private void EntityInfoMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A mouse press undocks EntityInfoBT only when it is docked; an undocked element is
            // left unchanged.
            if (EntityInfoBT.IsDock) EntityInfoBT.IsDock = false;
        }
    }
}
