/*
 * Code-behind for the EntityFavTreeCtl control; the constructor only loads the XAML layout, and no
 * method here reads the field.
 */
using System.Windows;
using System.Windows.Controls;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.View.Common;
using BELLETO.ViewModel.Base;
using BELLETO.ViewModel.Main;
using WPFCtl.Simple;

namespace BELLETO.View.Main
{
    public partial class EntityFavTreeCtl
    {
        private Point _lastMouseDown;

        public EntityFavTreeCtl()
        {
            InitializeComponent();
        }
    }
}
