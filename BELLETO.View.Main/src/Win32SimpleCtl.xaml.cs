/*
 * Code-behind that only loads markup hosting a single Win32Control inside a grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;


namespace BELLETO.View.Main
{
    public partial class Win32SimpleCtl : UserControl
    {
        public Win32SimpleCtl()
        {
            this.InitializeComponent();
        }
    }
   
}
