/*
 * Code-behind for an explorer panel. A mouse-down on any of three controls clears that control's
 * IsDock flag. On grid load, two rows get a minimum height only when the shared access flag
 * IsTvWallProhibit is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BELLETO.ViewModel.Main;
using WPFCtl.Simple;

namespace BELLETO.View.Main
{
    public partial class TVWallExplorerCtl : UserControl
    {
        public TVWallExplorerCtl()
        {
            InitializeComponent();
        }

        private void ControlMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only sets the flag to false; a click on a control that is already undocked changes
            // nothing.
            if (this.ControlBT.IsDock)
                this.ControlBT.IsDock = false;
        }

        private void FavoritesMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.FavoritesBT.IsDock)
                this.FavoritesBT.IsDock = false;
        }

        private void LoopTestMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.LoopTestBT.IsDock)
                this.LoopTestBT.IsDock = false;
        }

        private void GridLoaded(object sender, RoutedEventArgs e)
        {
            // Returns early when the flag is false, so both rows keep the heights set in the XAML.
            if (!GlobalBinding.Instance.AccessOper.IsTvWallProhibit)
                return;

            this.cameraRowDefine.MinHeight = 36;
            this.favoritesRowDefine.MinHeight = 36;
        }
    }
}
