// Stand-in for ESRI.ArcGIS.Client.Map (ArcGIS API for WPF), a map renderer: a plain control that keeps
// an extent fitted to its size, converts between screen and map points, pans and zooms (by code, by
// dragging and by the mouse wheel), draws the tiles of its tiled layers and places the marker symbols of
// its graphics layers' point graphics at their map positions (a geographic point on a Web Mercator map
// projected), handing the mouse events of each symbol to its layer.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Projection;
using ESRI.ArcGIS.Client.Symbols;

namespace ESRI.ArcGIS.Client
{
    /// <summary>
    /// Imitates the map control. It keeps an extent that is widened to the control's proportions,
    /// converts between screen and map points, and pans and zooms. In OnRender it draws the tiles
    /// of each initialized tiled layer, and it places the marker symbols of point graphics on a
    /// child canvas. Adding a layer attaches and initializes it, and the first layer that
    /// initializes with a full extent sets the map's extent.
    /// </summary>
    public class ExtentEventArgs : EventArgs
    {
        public ExtentEventArgs(Envelope oldExtent, Envelope newExtent)
        {
            OldExtent = oldExtent;
            NewExtent = newExtent;
        }

        public Envelope OldExtent { get; private set; }

        public Envelope NewExtent { get; private set; }
    }

    /// <summary>The layers of a map, bottom first; adding one hands it the map and initializes it.</summary>
    public class LayerCollection : ObservableCollection<Layer>
    {
        private readonly Map _map;

        internal LayerCollection(Map map)
        {
            _map = map;
        }

        public Layer this[string id]
        {
            get { return this.FirstOrDefault(layer => layer.ID == id); }
        }

        protected override void InsertItem(int index, Layer item)
        {
            base.InsertItem(index, item);
            _map.Attach(item);
        }

        protected override void RemoveItem(int index)
        {
            _map.Detach(this[index]);
            base.RemoveItem(index);
            _map.InvalidateVisual();
            _map.PlaceGraphics();
        }

        protected override void ClearItems()
        {
            foreach (var layer in this)
            {
                _map.Detach(layer);
            }
            base.ClearItems();
            _map.InvalidateVisual();
            _map.PlaceGraphics();
        }
    }

    public class Map : Control
    {
        private readonly Dictionary<string, BitmapImage> _tiles = new Dictionary<string, BitmapImage>();
        private readonly Canvas _graphicsCanvas = new Canvas();
        private readonly Dictionary<Graphic, Control> _graphicElements = new Dictionary<Graphic, Control>();
        private Envelope _extent;
        private Point? _dragStart;

        public Map()
        {
            Layers = new LayerCollection(this);
            Background = Brushes.White;
            ClipToBounds = true;
            AddVisualChild(_graphicsCanvas);
        }

        // The canvas of the graphics' symbols is the map's one child, above the tiles it draws itself.
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _graphicsCanvas;
        }

        public event EventHandler<ExtentEventArgs> ExtentChanging;

        public event EventHandler<ExtentEventArgs> ExtentChanged;

        public LayerCollection Layers { get; private set; }

        /// <summary>The spatial reference of the first layer that has one, else that of the extent.</summary>
        public SpatialReference SpatialReference
        {
            get
            {
                var layer = Layers.FirstOrDefault(l => l.SpatialReference != null);
                return layer != null ? layer.SpatialReference : _extent == null ? null : _extent.SpatialReference;
            }
        }

        /// <summary>The extent shown; a new one is widened to the control's proportions around its centre.</summary>
        public Envelope Extent
        {
            get { return _extent; }
            // The extent jumps straight to the new value, and ExtentChanging and ExtentChanged are
            // each raised once. The ArcGIS Map instead animates pans and zooms over its
            // PanDuration and ZoomDuration and raises ExtentChanging repeatedly along the way.
            set
            {
                var old = _extent;
                _extent = Fit(value);
                if (ExtentChanging != null)
                {
                    ExtentChanging(this, new ExtentEventArgs(old, _extent));
                }
                foreach (var layer in Layers.OfType<GraphicsLayer>().Where(l => l.Clusterer != null && _extent != null))
                {
                    layer.Clusterer.ClusterGraphicsAsync(layer.Graphics, Resolution);
                }
                InvalidateVisual();
                PlaceGraphics();
                if (ExtentChanged != null)
                {
                    ExtentChanged(this, new ExtentEventArgs(old, _extent));
                }
            }
        }

        /// <summary>Set while a Draw takes the left mouse button, so that dragging does not pan.</summary>
        internal bool IsDrawing { get; set; }

        /// <summary>Map units per pixel.</summary>
        public double Resolution
        {
            get { return _extent == null || ActualWidth <= 0 ? double.NaN : _extent.Width / ActualWidth; }
        }

        public MapPoint ScreenToMap(Point screenPoint)
        {
            if (_extent == null || ActualWidth <= 0)
            {
                return null;
            }
            return new MapPoint(_extent.XMin + screenPoint.X * Resolution, _extent.YMax - screenPoint.Y * Resolution,
                                SpatialReference);
        }

        public Point MapToScreen(MapPoint mapPoint)
        {
            return new Point((mapPoint.X - _extent.XMin) / Resolution, (_extent.YMax - mapPoint.Y) / Resolution);
        }

        /// <summary>Moves the extent so that the geometry's centre is in the middle.</summary>
        public void PanTo(Geometry.Geometry geometry)
        {
            var center = geometry.Extent.GetCenter();
            double halfWidth = _extent.Width / 2, halfHeight = _extent.Height / 2;
            Extent = Around(center.X, center.Y, halfWidth, halfHeight);
        }

        public void ZoomTo(Geometry.Geometry geometry)
        {
            if (geometry is MapPoint)
            {
                PanTo(geometry);
                return;
            }
            var extent = geometry.Extent.Clone();
            extent.SpatialReference = _extent == null ? extent.SpatialReference : _extent.SpatialReference;
            Extent = extent;
        }

        public void ZoomToResolution(double resolution)
        {
            ZoomToResolution(resolution, _extent.GetCenter());
        }

        /// <summary>Shows the map at the resolution with the point in the middle.</summary>
        public void ZoomToResolution(double resolution, MapPoint center)
        {
            Extent = Around(center.X, center.Y, ActualWidth * resolution / 2, ActualHeight * resolution / 2);
        }

        internal void Attach(Layer layer)
        {
            layer.Map = this;
            var graphicsLayer = layer as GraphicsLayer;
            if (graphicsLayer != null)
            {
                graphicsLayer.Graphics.CollectionChanged += GraphicsChanged;
                PlaceGraphics();
            }
            layer.Initialized -= LayerInitialized;
            layer.Initialized += LayerInitialized;
            if (!layer.IsInitialized)
            {
                layer.Initialize();
            }
            InvalidateVisual();
        }

        internal void Detach(Layer layer)
        {
            layer.Map = null;
            var graphicsLayer = layer as GraphicsLayer;
            if (graphicsLayer != null)
            {
                graphicsLayer.Graphics.CollectionChanged -= GraphicsChanged;
            }
        }

        private void GraphicsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            PlaceGraphics();
        }

        private void GraphicChanged(object sender, PropertyChangedEventArgs e)
        {
            PlaceGraphics();
        }

        /// <summary>
        /// Shows the marker symbol of each point graphic of the graphics layers at the graphic's position on
        /// the screen, making the symbol's control for a new graphic and dropping those of graphics gone.
        /// </summary>
        internal void PlaceGraphics()
        {
            var placed = new HashSet<Graphic>();
            foreach (var layer in Layers.OfType<GraphicsLayer>().Where(l => _extent != null && ActualWidth > 0))
            {
                foreach (var graphic in layer.Graphics)
                {
                    var point = graphic.Geometry as MapPoint;
                    var symbol = graphic.Symbol as MarkerSymbol;
                    if (point == null || symbol == null || symbol.ControlTemplate == null || !placed.Add(graphic))
                    {
                        continue;
                    }
                    Control element;
                    if (!_graphicElements.TryGetValue(graphic, out element))
                    {
                        element = NewGraphicElement(layer, graphic, symbol);
                    }
                    var screen = MapToScreen(OnMap(point));
                    Canvas.SetLeft(element, screen.X - symbol.OffsetX);
                    Canvas.SetTop(element, screen.Y - symbol.OffsetY);
                }
            }
            foreach (var gone in _graphicElements.Keys.Where(g => !placed.Contains(g)).ToList())
            {
                gone.PropertyChanged -= GraphicChanged;
                _graphicsCanvas.Children.Remove(_graphicElements[gone]);
                _graphicElements.Remove(gone);
            }
        }

        private Control NewGraphicElement(GraphicsLayer layer, Graphic graphic, MarkerSymbol symbol)
        {
            var element = new Control { Template = symbol.ControlTemplate, DataContext = graphic };
            element.MouseDown += (sender, e) => layer.OnMouseButtonDown(graphic, e);
            element.MouseEnter += (sender, e) => layer.OnMouseEnterOrLeave(graphic, e, true);
            element.MouseLeave += (sender, e) => layer.OnMouseEnterOrLeave(graphic, e, false);
            graphic.PropertyChanged += GraphicChanged;
            _graphicElements[graphic] = element;
            _graphicsCanvas.Children.Add(element);
            return element;
        }

        /// <summary>A point in the map's units: a geographic one is projected onto a Web Mercator map.</summary>
        private MapPoint OnMap(MapPoint point)
        {
            var map = SpatialReference;
            bool geographic = point.SpatialReference != null && (point.SpatialReference.WKID == 4326 || point.SpatialReference.WKID == 4490);
            bool webMercator = map != null && (map.WKID == 102100 || map.WKID == 3857 || map.WKID == 102113);
            return geographic && webMercator ? (MapPoint)new WebMercator().FromGeographic(point) : point;
        }

        private void LayerInitialized(object sender, EventArgs e)
        {
            var layer = (Layer)sender;
            if (_extent == null && layer.FullExtent != null)
            {
                Extent = layer.FullExtent;
            }
            InvalidateVisual();
        }

        private Envelope Around(double x, double y, double halfWidth, double halfHeight)
        {
            var reference = _extent == null ? SpatialReference : _extent.SpatialReference;
            return new Envelope(x - halfWidth, y - halfHeight, x + halfWidth, y + halfHeight) { SpatialReference = reference };
        }

        private Envelope Fit(Envelope extent)
        {
            if (extent == null || ActualWidth <= 0 || ActualHeight <= 0)
            {
                return extent;
            }
            var center = extent.GetCenter();
            double resolution = Math.Max(extent.Width / ActualWidth, extent.Height / ActualHeight);
            var fitted = new Envelope(center.X - ActualWidth * resolution / 2, center.Y - ActualHeight * resolution / 2,
                                      center.X + ActualWidth * resolution / 2, center.Y + ActualHeight * resolution / 2);
            fitted.SpatialReference = extent.SpatialReference;
            return fitted;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (_extent != null)
            {
                Extent = _extent;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
            if (_extent == null || ActualWidth <= 0)
            {
                return;
            }
            double resolution = Resolution;
            foreach (var layer in Layers.OfType<TiledMapServiceLayer>().Where(l => l.IsInitialized))
            {
                foreach (var tile in layer.GetTiles(_extent, resolution))
                {
                    var area = tile.Value;
                    var topLeft = MapToScreen(new MapPoint(area.Left, area.Bottom));
                    drawingContext.DrawImage(Tile(tile.Key), new Rect(topLeft.X, topLeft.Y, area.Width / resolution, area.Height / resolution));
                }
            }
        }

        private BitmapImage Tile(string url)
        {
            BitmapImage image;
            if (!_tiles.TryGetValue(url, out image))
            {
                image = new BitmapImage(new Uri(url, UriKind.RelativeOrAbsolute));
                image.DownloadCompleted += (sender, e) => InvalidateVisual();
                _tiles[url] = image;
            }
            return image;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            _dragStart = e.GetPosition(this);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            _dragStart = null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragStart == null || IsDrawing || _extent == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            var position = e.GetPosition(this);
            double dx = (_dragStart.Value.X - position.X) * Resolution, dy = (position.Y - _dragStart.Value.Y) * Resolution;
            _dragStart = position;
            var center = _extent.GetCenter();
            PanTo(new MapPoint(center.X + dx, center.Y + dy));
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (_extent != null)
            {
                // The wheel always halves or doubles the resolution around the extent's centre,
                // whatever the size of Delta. The ArcGIS Map zooms around the mouse position
                // instead.
                ZoomToResolution(Resolution * (e.Delta > 0 ? 0.5 : 2));
            }
        }
    }
}
