/*
 * Code-behind for the multi-decoder configuration control; it passes itself to
 * TextBoxFocusManage.FocusManage before InitializeComponent loads its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using WPFCtl.Complex;
using BELLETO.ViewModel.Main;
using BELLETO.ViewModel.Base;
using WPFCtl.Simple;

namespace BELLETO.View.Main
{
    public partial class MultiDecoderConfigCtl : UserControl
    {
        public MultiDecoderConfigCtl()
        {
            TextBoxFocusManage.FocusManage(this);
            InitializeComponent();
        }
    }
}
