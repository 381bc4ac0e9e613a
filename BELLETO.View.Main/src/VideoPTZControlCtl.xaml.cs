/*
 * Code-behind for the pan-tilt-zoom control panel; its constructor only loads the XAML and adds no
 * handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using WPFCtl.Simple;

namespace BELLETO.View.Main
{
    public partial class VideoPTZControlCtl : UserControl
    {
        public VideoPTZControlCtl()
        {
            InitializeComponent();
        }
    }
}
