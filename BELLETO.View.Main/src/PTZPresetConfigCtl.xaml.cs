/*
 * Camera preset settings panel; like the cruise panel, it registers with TextBoxFocusManage before
 * loading its XAML.
 */
namespace BELLETO.View.Main
{
    #region 引用

    using System.Windows;
    using System.Windows.Controls;
    using BELLETO.ViewModel.Base;
    using BELLETO.ViewModel.Main;

    #endregion

    public partial class PTZPresetConfigCtl : UserControl
    {        

        public PTZPresetConfigCtl()
        {
            TextBoxFocusManage.FocusManage(this);
       
            this.InitializeComponent();
        }
    }
}
