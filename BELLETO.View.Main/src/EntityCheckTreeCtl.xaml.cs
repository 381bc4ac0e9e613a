/*
 * Code-behind for the entity check tree; it only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    public partial class EntityCheckTreeCtl
    {
        public EntityCheckTreeCtl()
        {
            InitializeComponent();
        }       
    } 
}
