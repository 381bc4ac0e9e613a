/*
 * Backs a user control built from XAML, handing itself to TextBoxFocusManage before
 * InitializeComponent builds its content.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    /// <summary>
    /// AddFrameTagCtl.xaml 的交互逻辑
    /// </summary>
    public partial class AddFrameTagCtl : UserControl
    {
        public AddFrameTagCtl()
        {
            TextBoxFocusManage.FocusManage(this);
            InitializeComponent();
        }
    }
}
