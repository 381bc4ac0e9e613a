/*
 * Code-behind for a user control whose markup holds only an empty named grid; the constructor only
 * loads it.
 */
using System.Windows;
using System.Windows.Controls;
using BELLETO.ViewModel.Main;


namespace BELLETO.View.Main
{
    /// <summary>
    /// OKAndCancleCtl.xaml 的交互逻辑
    /// </summary>
    public partial class OKAndCancleCtl
    {
        public OKAndCancleCtl()
        {
            InitializeComponent();
        }
    }
}
