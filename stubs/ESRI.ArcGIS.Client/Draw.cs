// Stand-in for ESRI.ArcGIS.Client.Draw (ArcGIS API for WPF): while enabled on a map, a rectangle dragged
// with the left mouse button is handed back as an Envelope in map units (no rubber band is drawn).
using System;
using System.Windows;
using System.Windows.Input;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;

namespace ESRI.ArcGIS.Client
{
    /// <summary>
    /// This stub's DrawMode has only None and Rectangle, while the ArcGIS API's enum also has
    /// Point, Polyline, Polygon, Freehand and other modes.
    /// </summary>
    public enum DrawMode
    {
        None,
        Rectangle
    }

    public class DrawEventArgs : EventArgs
    {
        public Geometry.Geometry Geometry { get; set; }
    }

    public class Draw
    {
        private Map _map;
        private Point? _start;

        public event EventHandler DrawBegin;

        public event EventHandler<DrawEventArgs> DrawComplete;

        public DrawMode DrawMode { get; set; }

        /// <summary>
        /// FillSymbol and LineSymbol are only stored in this stub, while the ArcGIS API's Draw uses
        /// them to show the shape while it is being drawn.
        /// </summary>
        public SimpleFillSymbol FillSymbol { get; set; }

        public LineSymbol LineSymbol { get; set; }

        public bool IsEnabled { get; set; }

        public Map Map
        {
            get { return _map; }
            set
            {
                if (_map != null)
                {
                    _map.PreviewMouseLeftButtonDown -= MapMouseDown;
                    _map.PreviewMouseLeftButtonUp -= MapMouseUp;
                }
                _map = value;
                if (_map != null)
                {
                    _map.PreviewMouseLeftButtonDown += MapMouseDown;
                    _map.PreviewMouseLeftButtonUp += MapMouseUp;
                }
            }
        }

        private void MapMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsEnabled || DrawMode != DrawMode.Rectangle)
            {
                return;
            }
            _start = e.GetPosition(_map);
            _map.IsDrawing = true;
            if (DrawBegin != null)
            {
                DrawBegin(this, EventArgs.Empty);
            }
        }

        private void MapMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_start == null)
            {
                return;
            }
            var first = _map.ScreenToMap(_start.Value);
            var second = _map.ScreenToMap(e.GetPosition(_map));
            _start = null;
            _map.IsDrawing = false;
            if (first != null && DrawComplete != null)
            {
                DrawComplete(this, new DrawEventArgs { Geometry = new Envelope(first, second) });
            }
        }
    }
}
