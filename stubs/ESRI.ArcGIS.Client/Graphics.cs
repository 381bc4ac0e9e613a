// Stand-in for the graphics of ESRI.ArcGIS.Client (ArcGIS API for WPF): Graphic, GraphicsLayer and the
// clusterer base. The map places each point graphic's symbol and hands the mouse events of the symbol's
// element to its layer, which raises them with the graphic; the clusterer groups point graphics that lie
// close together at the map's resolution and hands each group to OnCreateGraphic.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;

namespace ESRI.ArcGIS.Client
{
    /// <summary>A graphic's attributes by name; a name that isn't there reads as null.</summary>
    public class GraphicAttributes : Dictionary<string, object>
    {
        public new object this[string key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set { base[key] = value; }
        }

        public void Add(KeyValuePair<string, object> item)
        {
            Add(item.Key, item.Value);
        }
    }

    /// <summary>A geometry with its symbol; it tells when its geometry is replaced or moved.</summary>
    public class Graphic : INotifyPropertyChanged
    {
        private readonly GraphicAttributes _attributes = new GraphicAttributes();
        private Geometry.Geometry _geometry;

        public event PropertyChangedEventHandler PropertyChanged;

        public Geometry.Geometry Geometry
        {
            get { return _geometry; }
            set
            {
                if (_geometry != null)
                {
                    _geometry.PropertyChanged -= GeometryChanged;
                }
                _geometry = value;
                if (_geometry != null)
                {
                    _geometry.PropertyChanged += GeometryChanged;
                }
                GeometryChanged(this, null);
            }
        }

        private void GeometryChanged(object sender, PropertyChangedEventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs("Geometry"));
            }
        }

        public Symbol Symbol { get; set; }

        public GraphicAttributes Attributes
        {
            get { return _attributes; }
        }

        public bool Selected { get; set; }
    }

    public class GraphicCollection : ObservableCollection<Graphic>
    {
        public GraphicCollection()
        {
        }

        public GraphicCollection(IEnumerable<Graphic> graphics) : base(graphics)
        {
        }
    }

    public class GraphicMouseEventArgs : EventArgs
    {
        private readonly MouseEventArgs _mouseArgs;

        public GraphicMouseEventArgs(Graphic graphic, MouseEventArgs mouseArgs)
        {
            Graphic = graphic;
            _mouseArgs = mouseArgs;
        }

        public Graphic Graphic { get; private set; }

        public object OriginalSource
        {
            get { return _mouseArgs.OriginalSource; }
        }

        public Point GetPosition(IInputElement relativeTo)
        {
            return _mouseArgs.GetPosition(relativeTo);
        }
    }

    public class GraphicMouseButtonEventArgs : GraphicMouseEventArgs
    {
        public GraphicMouseButtonEventArgs(Graphic graphic, MouseButtonEventArgs mouseArgs) : base(graphic, mouseArgs)
        {
        }

        public bool Handled { get; set; }
    }

    public class GraphicsLayer : Layer
    {
        public GraphicsLayer()
        {
            Graphics = new GraphicCollection();
        }

        public event EventHandler<GraphicMouseButtonEventArgs> MouseLeftButtonDown;

        public event EventHandler<GraphicMouseButtonEventArgs> MouseRightButtonDown;

        public event EventHandler<GraphicMouseEventArgs> MouseEnter;

        public event EventHandler<GraphicMouseEventArgs> MouseLeave;

        public GraphicCollection Graphics { get; set; }

        public GraphicsClusterer Clusterer { get; set; }

        public IEnumerable<Graphic> SelectedGraphics
        {
            get { return Graphics.Where(graphic => graphic.Selected); }
        }

        public int SelectionCount
        {
            get { return SelectedGraphics.Count(); }
        }

        public void ClearGraphics()
        {
            Graphics.Clear();
        }

        /// <summary>Raises the layer's event for a mouse button pressed on a graphic's symbol; a handled one stays handled.</summary>
        internal void OnMouseButtonDown(Graphic graphic, MouseButtonEventArgs e)
        {
            var handler = e.ChangedButton == MouseButton.Left ? MouseLeftButtonDown
                        : e.ChangedButton == MouseButton.Right ? MouseRightButtonDown : null;
            if (handler != null)
            {
                var args = new GraphicMouseButtonEventArgs(graphic, e);
                handler(this, args);
                e.Handled |= args.Handled;
            }
        }

        /// <summary>Raises MouseEnter or MouseLeave for the mouse coming onto or leaving a graphic's symbol.</summary>
        internal void OnMouseEnterOrLeave(Graphic graphic, MouseEventArgs e, bool enter)
        {
            var handler = enter ? MouseEnter : MouseLeave;
            if (handler != null)
            {
                handler(this, new GraphicMouseEventArgs(graphic, e));
            }
        }
    }

    public abstract class GraphicsClusterer
    {
        protected GraphicsClusterer()
        {
            Radius = 20;
        }

        /// <summary>Points closer than this many pixels go into one cluster.</summary>
        public int Radius { get; set; }

        /// <summary>Groups the point graphics and makes a summary graphic for each group of two or more.</summary>
        public virtual void ClusterGraphicsAsync(IEnumerable<Graphic> graphics, double resolution)
        {
            double distance = Radius * resolution;
            var clusters = new List<GraphicCollection>();
            foreach (var graphic in graphics.Where(g => g.Geometry is MapPoint))
            {
                var point = (MapPoint)graphic.Geometry;
                var cluster = clusters.FirstOrDefault(c => Math.Abs(((MapPoint)c[0].Geometry).X - point.X) <= distance &&
                                                           Math.Abs(((MapPoint)c[0].Geometry).Y - point.Y) <= distance);
                if (cluster == null)
                {
                    clusters.Add(new GraphicCollection { graphic });
                }
                else
                {
                    cluster.Add(graphic);
                }
            }
            var groups = clusters.Where(c => c.Count > 1).ToList();
            int maxClusterCount = groups.Count == 0 ? 0 : groups.Max(c => c.Count);
            foreach (var cluster in groups)
            {
                var points = cluster.Select(g => (MapPoint)g.Geometry).ToList();
                var center = new MapPoint(points.Average(p => p.X), points.Average(p => p.Y), points[0].SpatialReference);
                OnCreateGraphic(cluster, center, maxClusterCount);
            }
        }

        protected abstract Graphic OnCreateGraphic(GraphicCollection cluster, MapPoint point, int maxClusterCount);
    }
}
