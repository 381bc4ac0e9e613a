/*
 * Code-behind for a user control whose markup holds only an empty named grid, and the constructor
 * only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;
using WPFCtl.Simple;

namespace BELLETO.View.Main
{
    /// <summary>
    /// VideoWinOnlyCtl.xaml 的交互逻辑
    /// </summary>
    public partial class VideoWinOnlyCtl : UserControl
    {
        public VideoWinOnlyCtl()
        {
            InitializeComponent();
        }
    }
}
