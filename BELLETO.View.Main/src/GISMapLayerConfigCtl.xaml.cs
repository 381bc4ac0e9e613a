/*
 * Code-behind for a layer configuration control whose constructor only loads its XAML layout.
 */
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public partial class GISMapLayerConfigCtl
    {
        public GISMapLayerConfigCtl()
        {
            InitializeComponent();
        }
    }
}
