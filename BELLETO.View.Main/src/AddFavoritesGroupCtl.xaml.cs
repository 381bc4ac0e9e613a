/*
 * Dialog content for naming a new favourites group; the group name box receives keyboard focus as
 * soon as the control loads.
 */
using System.Windows;
using System.Windows.Controls;
using BELLETO.ViewModel.Main;
using WPFCtl.Simple;

namespace BELLETO.View.Main
{
    public partial class AddFavoritesGroupCtl
    {
        public AddFavoritesGroupCtl()
        {
            TextBoxFocusManage.FocusManage(this);

            InitializeComponent();

            Loaded += AddFavoritesGroupCtlLoaded;
        }

        /// <summary>
        /// Focus is set on Loaded because an element cannot take focus before it is in a window.
        /// </summary>
        private void AddFavoritesGroupCtlLoaded(object sender, RoutedEventArgs e)
        {
            txt_groupName.Focus();   
        }
       
    }
}
