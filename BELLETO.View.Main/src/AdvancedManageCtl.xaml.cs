/*
 * Code-behind for a user control that does nothing beyond loading its markup through
 * InitializeComponent in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ValroRio;
using ValroRio.Log;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using WPFCtl.Simple;
using WPFCtl.Complex;
using Microsoft.Win32;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public partial class AdvancedManageCtl : UserControl
    {
        public AdvancedManageCtl()
        {
            InitializeComponent();
        }
    }
}
