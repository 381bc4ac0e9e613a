/*
 * A marker symbol with a fill brush and a foreground brush, which GISMapClusterer sets from its
 * flare colours on each cluster summary graphic.
 */
using System.Windows.Media;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;

namespace BELLETO.View.Main
{
    internal class ClusterSymbol : MarkerSymbol
    {
        private Brush fillColor;
        private Brush foreColor;
        
        public Brush FillColor
        {
            get { return fillColor; }
            set { fillColor = value; }
        }
        public Brush ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; }
        }
    }
}
