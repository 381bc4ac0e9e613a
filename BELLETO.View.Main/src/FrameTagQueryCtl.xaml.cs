/*
 * Backs a XAML-defined user control, and its constructor does nothing beyond building the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    /// <summary>
    /// FrameTagQueryCtl.xaml 的交互逻辑
    /// </summary>
    public partial class FrameTagQueryCtl : UserControl
    {
        public FrameTagQueryCtl()
        {
            InitializeComponent();
        }
    }
}
