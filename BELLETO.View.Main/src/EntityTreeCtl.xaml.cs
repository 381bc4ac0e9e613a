/*
 * A plain click on the button opens its context menu after the EntityOperator context is told to
 * raise its change notification.
 */
using System.Windows;
using System.Windows.Controls;
using BELLETO.ViewModel.Base;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    /// <summary>
    /// EntityTreeCtl.xaml 的交互逻辑
    /// </summary>
    public partial class EntityTreeCtl
    {
        public EntityTreeCtl()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A context menu sits outside the visual tree and does not inherit DataContext, so it
            // is copied on the first click.
            if (MyMenu.DataContext == null) MyMenu.DataContext = DataContext;
            ((EntityOperator)MyMenu.DataContext).NotifyChange();
            MyMenu.IsOpen = true;
        }

    }
}
