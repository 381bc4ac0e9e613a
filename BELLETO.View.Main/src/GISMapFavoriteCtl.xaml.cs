/*
 * Code-behind for a map favorites control. It loads its XAML layout, and on a mouse press it
 * undocks the QueryInfoBT element if that element is docked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 地图收藏控件
    /// </summary>
    public partial class GISMapFavoriteCtl
    {
        public GISMapFavoriteCtl()
        {
            InitializeComponent();
        }

        private void QueryInfoMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (QueryInfoBT.IsDock) QueryInfoBT.IsDock = false;
        }
    }
}
