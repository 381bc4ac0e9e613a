/*
 * Rubber-band adorner for box zooming on a PlanarMap, created by MapControlHelper when a region
 * zoom drag starts. Dragging with the left button captures the mouse and stretches a dashed
 * rectangle from the press point. Releasing applies a zoom from that rectangle to the map content
 * and removes the adorner. The flag passed in sets the direction: true shrinks the content by the
 * box ratio, false enlarges it, and null only removes the adorner.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using WPFCtl.Common;

namespace WPFCtl.Complex
{
    public class MapZoomAdorner : Adorner
    {
        /// <summary>
        /// Press position in map coordinates, used directly as one corner of the rectangle.
        /// </summary>
        readonly Nullable<Point> _startPoint;
        Nullable<Point> _endPoint;
        readonly Rectangle _rubberband;
        readonly VisualCollection _visuals;
        readonly PlanarMap _designerMap;
        readonly Canvas _adornerCanvas;
        readonly Nullable<bool> _boolZoomInOut;
        readonly FrameworkElement _mapContent;
        readonly MapControlHelper _mapControlHelper;

        protected override int VisualChildrenCount
        {
            get
            {
                return _visuals.Count;
            }
        }

        public MapZoomAdorner(PlanarMap designerMap, Nullable<Point> dragStartPoint, Nullable<bool> ZoomInOut, FrameworkElement mapContent, MapControlHelper mapControlHelper)
            : base(designerMap)
        {
            _designerMap = designerMap;
            _startPoint = dragStartPoint;
            _boolZoomInOut = ZoomInOut;
            _mapContent = mapContent;

            _adornerCanvas = new Canvas();
            _adornerCanvas.Background = Brushes.Transparent;

            _visuals = new VisualCollection(this);
            _visuals.Add(_adornerCanvas);
            _mapControlHelper = mapControlHelper;
            // Create the rubber band adorner.
            _rubberband = new Rectangle();
            _rubberband.Stroke = Brushes.Green;
            _rubberband.StrokeThickness = 1;
            _rubberband.StrokeDashArray = new DoubleCollection(new double[] { 2 });
            _adornerCanvas.Children.Add(_rubberband);
            this.Cursor = Cursors.Cross;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // Capture starts on the first move so the rectangle keeps following the pointer
                // beyond the adorner.
                if (this.IsMouseCaptured == false)
                {
                    this.CaptureMouse();
                }
                _endPoint = e.GetPosition(this);
                UpdateRubberband();
                e.Handled = true;
            }
        }

        protected override void OnPreviewMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.IsMouseCaptured == true)
            {
                this.ReleaseMouseCapture();
                AdornerLayer parent = this.Parent as AdornerLayer;
                if (parent != null)
                {
                    // true passes +50 and false passes -50; MapZoomTool only uses the sign.
                    if (_startPoint != null)
                    {
                        if (_boolZoomInOut == true)
                        {
                            MapZoomTool((Point)_startPoint, 50);
                        }
                        else if (_boolZoomInOut == false)
                        {
                            MapZoomTool((Point)_startPoint, -50);
                        }
                    }
                    // The adorner is removed whether or not a zoom was applied.
                    parent.Remove(this);
                }
            }
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _adornerCanvas.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visuals[index];
        }

        void UpdateRubberband()
        {
            Nullable<Point> startPoint = _startPoint;
            Nullable<Point> endPoint = _endPoint;

            // Top-left and size are taken from whichever corners the drag spans, so dragging up or
            // left also works.
            if (startPoint != null && endPoint != null)
            {
                // Get top left point and height

                double x = Math.Min(startPoint.Value.X, endPoint.Value.X);
                double y = Math.Min(startPoint.Value.Y, endPoint.Value.Y);
                double w = Math.Abs(startPoint.Value.X - endPoint.Value.X);
                double h = Math.Abs(startPoint.Value.Y - endPoint.Value.Y);
                _rubberband.Width = w;
                _rubberband.Height = h;
                Canvas.SetLeft(_rubberband, x);
                Canvas.SetTop(_rubberband, y);
            }
        }

        void MapZoomTool(Point point, double d)
        {
            double actualwidth;
            double actualheight;
            if (_designerMap.MapSource == null)
            {
                actualwidth = _designerMap.ActualWidth;
                actualheight = _designerMap.ActualHeight;
            }
            else
            {
                actualwidth = _designerMap.MapSource.Width;
                actualheight = _designerMap.MapSource.Height;
            }

            // Uses the same zoom-step bands as MapControlHelper's wheel zoom, applied here as a
            // size multiplier.
            double sourceScale;
            if (_designerMap.ScaleModel == ScaleModes.Width)
                sourceScale = _mapContent.ActualWidth / actualwidth;
            else
                sourceScale = _mapContent.ActualHeight / actualheight;
            double scaleStep;
            if (sourceScale < 1)
                scaleStep = 0.2;
            else if (sourceScale < 5)
                scaleStep = 1;
            else if (sourceScale < 10)
                scaleStep = 2;
            else if (sourceScale < 15)
                scaleStep = 4;
            else if (sourceScale < 20)
                scaleStep = 6;
            else
                scaleStep = 8;

            // An empty box leaves the map unchanged and keeps the divisions below from dividing by
            // zero.
            if (!(_rubberband.Width > 0) || !(_rubberband.Height > 0))
                return;
            // Positive d gives box/content, which shrinks the content; negative d gives
            // content/box, which enlarges it. For example, content 2000 wide and box 500 with
            // negative d give ratew 4.
            double ratew = d > 0 ? _rubberband.Width / _mapContent.ActualWidth : _mapContent.ActualWidth / _rubberband.Width;
            double rateh = d > 0 ? _rubberband.Height / _mapContent.ActualHeight : _mapContent.ActualHeight / _rubberband.Height;

            // The box's offset inside the content is scaled by the same factors and negated, which
            // moves the box's left edge to the map's left edge. For example, box at 300, content
            // at -100, ratew 4 and step 1 give left -1600.
            double left = -(Canvas.GetLeft(_rubberband) - Canvas.GetLeft(_mapContent)) * ratew * scaleStep;
            double top = -(Canvas.GetTop(_rubberband) - Canvas.GetTop(_mapContent)) * rateh * scaleStep;

            // Width and height use separate ratios, so the content takes on the box's aspect
            // ratio.
            _mapContent.Width = _mapContent.Width * ratew * scaleStep;
            _mapContent.Height = _mapContent.Height * rateh * scaleStep;
            _mapContent.SetValue(Canvas.LeftProperty, left);
            _mapContent.SetValue(Canvas.TopProperty, top);

            // Reports the new size and position to the map, as the wheel zoom does.
            _designerMap.SetMapGlobalData();
        }
    }
}
