/*
 * Code-behind for the simple entity tree; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    public partial class EntitySimpleTreeCtl
    {
        public EntitySimpleTreeCtl()
        {
            InitializeComponent();
        }
    }
}
