using BELLETO.View.Theme.Helper;
using BELLETO.ViewModel.Main;
using WPFCtl.Simple.Events;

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
