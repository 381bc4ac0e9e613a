// Stand-in for ESRI.ArcGIS.Client.Toolkit.OverviewMap (ArcGIS API for WPF toolkit): a small map of its own
// that shows Layer; it does not follow the main Map's extent.
using System.Windows.Controls;

namespace ESRI.ArcGIS.Client.Toolkit
{
    public class OverviewMap : ContentControl
    {
        private readonly Map _overview = new Map();

        public OverviewMap()
        {
            Content = _overview;
        }

        /// <summary>The map this one gives the overview of.</summary>
        public Map Map { get; set; }

        public Layer Layer
        {
            get { return _overview.Layers.Count == 0 ? null : _overview.Layers[0]; }
            set
            {
                _overview.Layers.Clear();
                if (value != null)
                {
                    _overview.Layers.Add(value);
                }
            }
        }
    }
}
