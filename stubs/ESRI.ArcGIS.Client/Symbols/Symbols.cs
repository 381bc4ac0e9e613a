// Stand-in for ESRI.ArcGIS.Client.Symbols (ArcGIS API for WPF): the symbols the project sets up. The map
// shows a marker symbol as a control of its ControlTemplate, with the graphic as its DataContext, placed
// so that the point (OffsetX, OffsetY) of the control lies on the graphic; the other symbols only hold their settings.
using System.Windows.Controls;
using System.Windows.Media;

namespace ESRI.ArcGIS.Client.Symbols
{
    public abstract class Symbol
    {
    }

    public class MarkerSymbol : Symbol
    {
        public double OffsetX { get; set; }

        public double OffsetY { get; set; }

        public ControlTemplate ControlTemplate { get; set; }
    }

    public class SimpleFillSymbol : Symbol
    {
        public Brush Fill { get; set; }

        public Brush BorderBrush { get; set; }

        public double BorderThickness { get; set; }
    }

    public class LineSymbol : Symbol
    {
        public Brush Color { get; set; }

        public double Width { get; set; }
    }
}
