/*
 * Code-behind for the pan-tilt preset configuration control; its constructor only loads the markup
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ValroRio;
using BELLETO.ViewModel.Main;
using System.Windows.Controls.Primitives;
using BELLETO.Model.Data;
using Xceed.Wpf.Toolkit;

namespace BELLETO.View.Main
{
    public partial class PTZDataConfigCtl : UserControl
    {
        public PTZDataConfigCtl()
        {
            InitializeComponent();
        }
    }
}
