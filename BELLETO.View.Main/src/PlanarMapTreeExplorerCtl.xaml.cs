/*
 * Entity tree panel whose entity-info pane is undocked when the mouse is pressed on it.
 */
namespace BELLETO.View.Main
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// PlanarMapTreeExplorerCtl.xaml 的交互逻辑
    /// </summary>
    public partial class PlanarMapTreeExplorerCtl : UserControl
    {
        public PlanarMapTreeExplorerCtl()
        {
            this.InitializeComponent();
        }
        private void EntityInfoMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The check leaves an already undocked pane as it is.
            if (this.EntityInfoBT.IsDock)
                this.EntityInfoBT.IsDock = false;
        }
    }
}
