/*
 * Code-behind for the video sharing control; besides loading the XAML, it gives focus to any text
 * box wired to TextBox_Loaded.
 */
using System.Windows;
using BELLETO.View.Common;
using System.Windows.Controls;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Main;
using WPFCtl.Simple;
using BELLETO.ViewModel.Base;

namespace BELLETO.View.Main
{
    /// <summary>
    /// VideoShareCtl.xaml 的交互逻辑
    /// </summary>
    public partial class VideoShareCtl : UserControl
    {
        public VideoShareCtl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Focuses the text box once it is loaded into the tree; the sender must be a TextBox.
        /// </summary>
        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            tb.Focus();
        }
    }
}
