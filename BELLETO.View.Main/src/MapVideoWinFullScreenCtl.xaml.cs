/*
 * The constructor only builds the XAML-defined content; there is no other code-behind.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELLETO.View.Main
{

    public partial class MapVideoWinFullScreenCtl
    {
        public MapVideoWinFullScreenCtl()
        {
            InitializeComponent();
        }
    }
}
