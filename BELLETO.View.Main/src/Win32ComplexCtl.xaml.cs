/*
 * Hosts native window controls and reports whether its grid's context menu is open.
 */
using System.Windows;
using System.Windows.Controls;
using WPFCtl.Complex;

namespace BELLETO.View.Main
{
    public partial class Win32ComplexCtl : UserControl
    {
        public Win32ComplexCtl()
        {
            InitializeComponent();
        }

        public bool IsContextMenuOpen
        {
            // Reads the menu's IsOpen on each call.
            get { return MyGrid.ContextMenu.IsOpen; }
        }
    }
}
