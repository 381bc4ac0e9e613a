/*
 * Adorner over a PlanarMap that lets the user draw a measuring polygon. Each left click adds a
 * vertex, and a rubber line follows the cursor from the last vertex, showing its scaled length as
 * a tooltip. A right click unhooks the drawing handlers and removes the adorner from its layer. A
 * transparent canvas is the single visual child and hosts both the outline path and the rubber
 * line.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WPFCtl.Complex
{
    public class MapMeasure : Adorner
    {
        readonly PlanarMap _planarMap;
        /// <summary>
        /// Clicked vertices in adorner coordinates; the same collection feeds the polygon segment
        /// each time it is rebuilt.
        /// </summary>
        readonly PointCollection _pointCollection;
        readonly Path _path;
        readonly LineGeometry _lineGeometry;
        readonly Line _line;
        readonly PathGeometry _pathGeometry;

        readonly VisualCollection _visuals;
        readonly System.Windows.Controls.Canvas _canvas;

        protected override int VisualChildrenCount
        {
            get
            {
                return _visuals.Count;
            }
        }

        public MapMeasure(PlanarMap planarMap)
            : base(planarMap)
        {
            _planarMap = planarMap;
            _pointCollection = new PointCollection();

            _visuals = new VisualCollection(this);
            _canvas = new System.Windows.Controls.Canvas();
            // A transparent background rather than none lets the adorner receive mouse events on
            // empty spots.
            _canvas.Background = Brushes.Transparent;
            _visuals.Add(_canvas);

            SolidColorBrush bsh = new SolidColorBrush(Color.FromArgb(82, 255, 255, 255));

            _path = new Path();
            _path.Stretch = Stretch.None;
            _path.Stroke = Brushes.Green;
            _path.StrokeThickness = 2;
            _path.Fill = bsh;
            _lineGeometry = new LineGeometry();
            _pathGeometry = new PathGeometry();
            _canvas.Children.Add(_path);

            _line = new Line();
            _line.Stroke = Brushes.Green;
            _line.StrokeThickness = 2;
            _canvas.Children.Add(_line);

            Cursor = Cursors.Arrow;
            //注册事件
            MouseMove += MapMeasureMouseMove;
            MouseLeftButtonDown += MapMeasureMouseLeftButtonDown;
            MouseRightButtonDown += MapMeasureMouseRightButtonDown;
        }

        void MapMeasureMouseMove(object sender, MouseEventArgs e)
        {
            // Nothing is drawn until the first vertex exists.
            if (_pointCollection.Count > 0)
            {
                var startPoint = _pointCollection[_pointCollection.Count - 1];

                _lineGeometry.StartPoint = startPoint;
                _line.X1 = startPoint.X;
                _line.Y1 = startPoint.Y;

                Point movePoint = e.GetPosition(_planarMap);
                _line.X2 = movePoint.X;
                _line.Y2 = movePoint.Y;
                _lineGeometry.EndPoint = movePoint;
                double distance = Math.Sqrt((_line.X2 - _line.X1) * (_line.X2 - _line.X1) + (_line.Y2 - _line.Y1) * (_line.Y2 - _line.Y1));

                // Pixel length times MapProportion. For example, 100 px at proportion 2 shows 200
                // followed by MapProportionDiscrible.
                double trueDistance = distance * _planarMap.MapProportion;
                _line.ToolTip = trueDistance + _planarMap.MapProportionDiscrible;
            }
        }

        void MapMeasureMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(this);
            point.X = point.X;
            point.Y = point.Y;
            _pointCollection.Add(point);

            if (_pointCollection.Count > 0)
            {
                _pathGeometry.Figures.Clear();
                // The closed figure is rebuilt from all vertices on each click. Its area tooltip
                // is in unscaled units and stays zero until three vertices enclose an area.
                _pathGeometry.Figures.Add(new PathFigure(_pointCollection[0], new PathSegment[] { new PolyLineSegment(_pointCollection, true) }, true));
                _path.Data = _pathGeometry;
                _path.ToolTip = _pathGeometry.GetOutlinedPathGeometry().GetArea();
            }
        }

        void MapMeasureMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Unhooks the drawing handlers, then clears the geometry before detaching so nothing
            // stays drawn.
            MouseMove -= MapMeasureMouseMove;
            MouseLeftButtonDown -= MapMeasureMouseLeftButtonDown;
            ReleaseMouseCapture();

            var parent = Parent as AdornerLayer;
            if (parent != null)
            {
                _pathGeometry.Clear();
                _path.Data = null;
                parent.Remove(this);
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The canvas is arranged to the full adorner size so the rubber line and path can
            // reach any point of the map.
            _canvas.Arrange(new Rect(finalSize));
            return base.ArrangeOverride(finalSize);
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visuals[index];
        }

        public enum MeasureType
        {
            Distance=1,
            Area=2,
        }
    }
}
