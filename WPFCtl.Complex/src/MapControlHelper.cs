/*
 * Drives mouse interaction for a PlanarMap's content element: wheel zoom around the cursor, drag
 * panning with optional edge clamping, and hand-off to adorners for box selection, box zoom and
 * measuring. The constructor hooks mouse, capture and size events once, and the handlers share
 * _ismousedown, _oldpoint and _dragStartPoint across a press, move and release sequence. A press
 * arms the gesture. The first real move either launches a tool adorner or captures the mouse for
 * panning, and release or lost capture resets it. Position changes are written as Canvas.Left/Top
 * on the content and then reported through parentMap.SetMapGlobalData. Public methods let commands
 * zoom, pan to a point, step in compass directions and re-clamp after resizing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using WPFCtl.Common;
using WPFCtl.Simple;

namespace WPFCtl.Complex
{
    public class MapControlHelper
    {
        /// <summary>
        /// Only Boundary gets clamping in MoveTestDistrict; any other value lets the content move
        /// without limits.
        /// </summary>
        readonly MoveDistrictModes _districtMode;

        public PlanarMap parentMap;
        readonly FrameworkElement _mapContent;
        MapMeasure _planarMapMeasure;
        /// <summary>
        /// Set by a single left click on empty map area. Cleared when panning starts, on button
        /// release or when capture leaves the content, so the tool branches in the move handler
        /// only fire before a pan begins.
        /// </summary>
        bool _ismousedown;
        /// <summary>
        /// Press position in content coordinates. Because the content itself moves while panning,
        /// this stays the fixed reference for every drag delta and is not updated per move.
        /// </summary>
        Point _oldpoint;
        /// <summary>
        /// Press position in map coordinates, handed to the selection and zoom adorners. It is
        /// cleared on the first move that reaches the panning logic.
        /// </summary>
        Point? _dragStartPoint;
        /// <summary>
        /// MapProportion seen at the first measurement. Later proportions are this value times the
        /// content-to-map width ratio.
        /// </summary>
        double _baseProportion;

        public MapControlHelper(PlanarMap obj, MoveDistrictModes mode)
        {
            parentMap = obj;
            _mapContent = obj.PartContent;
            _districtMode = mode;
            OnAttached();
        }

        void OnAttached()
        {
            // Without a content part nothing is hooked, and the helper does nothing.
            if (_mapContent != null)
            {
                _mapContent.PreviewMouseLeftButtonDown += ElementPreviewMouseLeftButtonDown;
                _mapContent.PreviewMouseMove += ElementPreviewMouseMove;
                _mapContent.PreviewMouseLeftButtonUp += ElementPreviewMouseLeftButtonUp;
                // The wheel is hooked on the whole map rather than the content, so zooming also
                // works over map area the content does not cover.
                parentMap.PreviewMouseWheel += AssociatedObjectPreviewMouseWheel;
                _mapContent.IsMouseCaptureWithinChanged += AssociatedObjectIsMouseCaptureWithinChanged;
                _mapContent.SizeChanged += AssociatedObjectSizeChanged;
            }
        }

        void ElementPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Presses on map items or info windows are left to those elements.
            if (!IsMouseDirect(e))
                return;

            // Double clicks are ignored, so they neither start a gesture nor clear the selection.
            if (e.ClickCount == 1)
            {
                _ismousedown = true;
                _oldpoint = e.GetPosition(_mapContent);
                _dragStartPoint = e.GetPosition(parentMap);
                e.Handled = true;

                //在按下的时候先把选择过的对象全去除
                if (parentMap.Items != null && parentMap.Items.Count > 0)
                {
                    PlanarLayer drt;
                    foreach (object obj in parentMap.Items)
                    {
                        drt = (PlanarLayer)parentMap.ItemContainerGenerator.ContainerFromItem(obj);
                        if (drt != null)
                        {
                            // Holding Ctrl or Shift keeps the existing selection so a following
                            // box selection can add to it.
                            if (drt.SelectedItems.Count > 0 && ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == 0))
                                drt.DeselectAll();
                        }
                    }
                }
            }
        }

        void ElementPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!IsMouseDirect(e))
                return;

            Point pt = e.GetPosition(_mapContent);

            // Tool branches are tried in this order: region select, box zoom in, box zoom out,
            // measure. Alt satisfies each condition, so holding Alt always lands in the first
            // branch. Each branch needs the pointer to have moved since the press, so a plain
            // click starts no tool.
            if (_ismousedown && e.LeftButton == MouseButtonState.Pressed && !(_oldpoint.Equals(pt))
                && ((Keyboard.Modifiers & ModifierKeys.Alt) != 0 || parentMap.ToolMode == ToolModes.Region))
            {
                RegionSelectedItem();
                e.Handled = true;
                return;
            }
            if (_ismousedown && e.LeftButton == MouseButtonState.Pressed && !(_oldpoint.Equals(pt))
                && ((Keyboard.Modifiers & ModifierKeys.Alt) != 0 || parentMap.ToolMode == ToolModes.RegionZoomIn))
            {
                ZoomTool(false);
                e.Handled = true;
                return;
            }
            if (_ismousedown && e.LeftButton == MouseButtonState.Pressed && !(_oldpoint.Equals(pt))
                && ((Keyboard.Modifiers & ModifierKeys.Alt) != 0 || parentMap.ToolMode == ToolModes.RegionZoomOut))
            {
                ZoomTool(true);
                e.Handled = true;
                return;
            }
            if (_ismousedown && e.LeftButton == MouseButtonState.Pressed && !(_oldpoint.Equals(pt))
                && ((Keyboard.Modifiers & ModifierKeys.Alt) != 0 || parentMap.ToolMode == ToolModes.Measure))
            {
                // The proportion is refreshed before the measuring adorner is created so its
                // distances use the current zoom. If there is no adorner layer, the move falls
                // through to panning.
                SetMapProportion();
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(parentMap);
                if (layer != null)
                {
                    _planarMapMeasure = new MapMeasure(parentMap);
                    layer.Add(_planarMapMeasure);
                    e.Handled = true;
                    return;
                }
            }

            // By this point no tool took the gesture, so the start point is no longer needed.
            _dragStartPoint = null;

            // The first real move captures the mouse and clears _ismousedown. For the rest of the
            // gesture this switches from tool mode to panning.
            if (_ismousedown && !(_oldpoint.Equals(pt)) && !_mapContent.IsMouseCaptured && e.LeftButton == MouseButtonState.Pressed)
            {
                _mapContent.CaptureMouse();
                _ismousedown = false;
            }

            if (_mapContent.IsMouseCaptured && !(_oldpoint.Equals(pt)) && e.LeftButton == MouseButtonState.Pressed)
            {
                // pt is relative to the content, which was already shifted by the previous delta,
                // so this offset is only the new movement. For example, press at (100,100) and
                // pointer now at (105,100): the content moves 5 right, and the pointer is back at
                // (100,100) relative to it.
                double movex = pt.X - _oldpoint.X;
                double movey = pt.Y - _oldpoint.Y;
                DragDeltaEventArgs evt = new DragDeltaEventArgs(movex, movey);
                MoveThumbDragDelta(evt);
                e.Handled = true;
            }
        }

        void ElementPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_mapContent.IsMouseCaptured)
            {
                _mapContent.ReleaseMouseCapture();
            }

            // Resetting here ends the gesture so the next press starts cleanly.
            _oldpoint = new Point(0, 0);
            _ismousedown = false;
        }

        void AssociatedObjectPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!IsMouseDirect(e))
                return;

            Point point = e.GetPosition(parentMap);
            MapZoomTool(e.Delta, point);
        }

        void AssociatedObjectIsMouseCaptureWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Losing capture without a button-up still ends the gesture.
            if (!(bool)e.NewValue)
            {
                if (Equals(_ismousedown, true))
                {
                    _oldpoint = new Point(0, 0);
                    _ismousedown = false;
                }
            }
        }

        void AssociatedObjectSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Re-clamps or re-centres the content whenever its size changes, including after
            // zooming.
            Restrict();
        }

        /// <summary>
        /// 橡皮筋框选
        /// </summary>
        void RegionSelectedItem()
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(parentMap);
            if (layer != null)
            {
                BoxSelectionAdorner boxAD = new BoxSelectionAdorner(parentMap, _dragStartPoint);
                layer.Add(boxAD);
            }
        }

        /// <summary>
        /// 移动拖拽的变换
        /// </summary>
        /// <param name="e"></param>
        void MoveThumbDragDelta(DragDeltaEventArgs e)
        {
            FrameworkElement des = _mapContent;
            if (des != null)
            {
                Point p = new Point(e.HorizontalChange, e.VerticalChange);

                // When the content has a RotateTransform, the screen-space delta is rotated by it
                // before being added to the position.
                RotateTransform rotate = des.RenderTransform as RotateTransform;
                if (rotate != null)
                {
                    p = rotate.Transform(p);
                }

                double left;
                double top;
                // The move is applied only when MoveTestDistrict allows it; otherwise the content
                // stays where it is.
                if (MoveTestDistrict(p, out left, out top))
                {
                    Canvas.SetLeft(des, left);
                    Canvas.SetTop(des, top);
                }
            }

            parentMap.SetMapGlobalData();
        }

        /// <summary>
        /// Computes the content's new Canvas position for a delta and clamps it in Boundary mode.
        /// It returns false with NaN outputs when the content fits the map along the scale axis or
        /// has no Canvas parent.
        /// </summary>
        bool MoveTestDistrict(Point newPoint, out double left, out double top)
        {
            left = top = double.NaN;

            if (parentMap.ScaleModel == default(ScaleModes) && _mapContent.Width <= parentMap.ActualWidth ||
                parentMap.ScaleModel == ScaleModes.Height && _mapContent.Height <= parentMap.ActualHeight)
                return false;          

            FrameworkElement des = _mapContent;
            Canvas canvas = des.GetParentElement<Canvas>();
            if (des != null && canvas != null)
                //不会存在边改变边计算的情况,AssociatedObject.IsMouseCaptured事件前提是没有鼠标移动才会引发该事件
            {
                left = Canvas.GetLeft(des) + newPoint.X;
                top = Canvas.GetTop(des) + newPoint.Y;


                switch (_districtMode)
                {
                    case MoveDistrictModes.Boundary:
                        if (des.ActualWidth > canvas.ActualWidth)
                        {
                            // When the content is wider than the canvas, left is kept in [canvas
                            // width - content width, 0] so no gap opens at either side. For
                            // example, canvas 800, content 1000, left -150 plus delta -100 gives
                            // -250, clamped to -200.
                            if (left > 0)
                                left = 0;
                            else if (left + des.ActualWidth < canvas.ActualWidth)
                                left = canvas.ActualWidth - des.ActualWidth;
                        }
                        else
                        {
                            // When the content is narrower than the canvas, Height mode drops
                            // horizontal movement, and the content is kept fully inside.
                            if (parentMap.ScaleModel == ScaleModes.Height)
                                left = Canvas.GetLeft(des);
                            if (left < 0)
                                left = 0;
                            else if (left + des.ActualWidth > canvas.ActualWidth)
                                left = canvas.ActualWidth - des.ActualWidth;
                        }

                        // The vertical axis uses the same rule: content taller than the canvas is
                        // kept covering it top to bottom.
                        if (des.ActualHeight > canvas.ActualHeight)
                        {
                            if (top > 0)
                                top = 0;
                            else if (top + des.ActualHeight < canvas.ActualHeight)
                                top = canvas.ActualHeight - des.ActualHeight;
                        }
                        else
                        {
                            // When the content is shorter than the canvas, Width mode drops
                            // vertical movement; in other modes top is left unclamped.
                            if (parentMap.ScaleModel == ScaleModes.Width)
                                top = Canvas.GetTop(des);
                        }
                        break;
                }

                return true;
            }
            else
                return false;
        }

        void SetCenter()
        {
            // Uses the set Width/Height rather than the actual size. For example, a map 800 wide
            // with content 600 wide gives left 100; content larger than the map gets a negative
            // offset.
            double left = parentMap.ActualWidth / 2.0 - _mapContent.Width / 2.0;
            double top = parentMap.ActualHeight / 2.0 - _mapContent.Height / 2.0;

            Canvas.SetLeft(_mapContent, left);
            Canvas.SetTop(_mapContent, top);
        }

        void SetMapProportion()
        {
            // A zero proportion is replaced by 1 so the product below cannot stay at zero.
            if (parentMap.MapProportion.Equals(0.0))
            {
                parentMap.MapProportion = 1;
            }
            if (_baseProportion.Equals(0.0))
                _baseProportion = parentMap.MapProportion;

            // For example, base 1 and content 1600 wide in an 800-wide map give a proportion of 2.
            double prop = _mapContent.Width / parentMap.ActualWidth;

            parentMap.MapProportion = _baseProportion * prop;
        }

        void SetZoomPositions(double oldscale, double newscale, Point point)
        {
            double oldleft = (double)_mapContent.GetValue(Canvas.LeftProperty);
            double oldtop = (double)_mapContent.GetValue(Canvas.TopProperty);
            // Scales the distance from the anchor point to the content edge by newscale/oldscale
            // so the spot under the anchor stays in place. For example, left 0, anchor x 400 and
            // scale 1 to 2 give left -400.
            double left = (oldleft - point.X) / oldscale * newscale + point.X;
            double top = (oldtop - point.Y) / oldscale * newscale + point.Y;

            _mapContent.SetValue(Canvas.LeftProperty, left);
            _mapContent.SetValue(Canvas.TopProperty, top);

            parentMap.SetMapGlobalData();
        }

        bool IsMouseDirect(RoutedEventArgs e)
        {
            // Returns false when the event started on a PlanarItem, inside one, or inside a
            // PlanarInfoWin. Presses, moves and wheel over those are then not treated as map
            // gestures.
            PlanarItem drt = e.OriginalSource as PlanarItem;
            PlanarItem parentItem = ((FrameworkElement)e.OriginalSource).GetParentElement<PlanarItem>();
            PlanarInfoWin info = ((FrameworkElement)e.OriginalSource).GetParentElement<PlanarInfoWin>();

            if (drt != null || parentItem != null || info != null)
                return false;
            return true;
        }

        public void Restrict()
        {
            // Content that fits is centred. Otherwise a zero-delta MoveTestDistrict pulls the
            // current position back within bounds.
            if (parentMap.ScaleModel == ScaleModes.Height && _mapContent.ActualWidth <= parentMap.ActualWidth ||
                (parentMap.ScaleModel == default(ScaleModes) && _mapContent.ActualHeight <= parentMap.ActualHeight))
                SetCenter();
            else
            {
                double left;
                double top;
                if (MoveTestDistrict(new Point(0, 0), out left, out top))
                {
                    Canvas.SetLeft(_mapContent, left);
                    Canvas.SetTop(_mapContent, top);
                }
            }

            parentMap.SetMapGlobalData();
        }

        /// <summary>
        /// 平移指定点到中心
        /// </summary>
        /// <param name="point"></param>
        public void PanToPoint(Point point)
        {
            Point newpoint = parentMap.FromPoint(point);
            // oldleft/oldtop is the content-space point now at the map centre. The content only
            // moves when the target differs from it.
            double oldleft = parentMap.ActualWidth / 2 - Canvas.GetLeft(_mapContent);
            double oldtop = parentMap.ActualHeight / 2 - Canvas.GetTop(_mapContent);
            if (Math.Abs(newpoint.X - oldleft) > double.Epsilon || Math.Abs(newpoint.Y - oldtop) > double.Epsilon)
            {
                // For example, a map 800 wide and newpoint.X 1000 set left to -600, which places
                // that point at the centre.
                Canvas.SetLeft(_mapContent, parentMap.ActualWidth / 2 - newpoint.X);
                Canvas.SetTop(_mapContent, parentMap.ActualHeight / 2 - newpoint.Y);
            }

            // Content that fits is re-centred, overriding the pan.
            if (parentMap.ScaleModel == ScaleModes.Height && _mapContent.ActualWidth <= parentMap.ActualWidth ||
                (parentMap.ScaleModel == default(ScaleModes) && _mapContent.ActualHeight <= parentMap.ActualHeight))
                SetCenter();
        }

        public void ZoomIn(object sender, ExecutedRoutedEventArgs e)
        {
            // A fixed step of +50 or -50 around the map centre; MapZoomTool scales it further.
            MapZoomTool(+50, parentMap.CenterPoint);
        }

        public void ZoomOut(object sender, ExecutedRoutedEventArgs e)
        {
            MapZoomTool(-50, parentMap.CenterPoint);
        }

        public void Optimum(object sender, ExecutedRoutedEventArgs e)
        {
        }

        public void Original(object sender, ExecutedRoutedEventArgs e)
        {
            parentMap.Extent = parentMap.DefautExtend;
        }

        public void East(object sender, ExecutedRoutedEventArgs e)
        {
            // Targets a point one full-extent width to the right at the current scale. Its y value
            // is half the map height minus half the content height. North, West and South build
            // their points the same way on the other axis or sign.
            double left = parentMap.ActualHeight / 2 - _mapContent.Height / 2;
            Point point = new Point(parentMap.FullExtend.Width * parentMap.Scale, left);
            PanToPoint(point);
        }

        public void North(object sender, ExecutedRoutedEventArgs e)
        {
            double top = parentMap.ActualWidth / 2 - _mapContent.Width / 2;
            Point point = new Point(top, parentMap.FullExtend.Height * parentMap.Scale);
            PanToPoint(point);
        }

        public void West(object sender, ExecutedRoutedEventArgs e)
        {
            double left = parentMap.ActualHeight / 2 - _mapContent.Height / 2;
            Point point = new Point(-parentMap.FullExtend.Width * parentMap.Scale, left);
            PanToPoint(point);
        }

        public void South(object sender, ExecutedRoutedEventArgs e)
        {
            double top = parentMap.ActualWidth / 2 - _mapContent.Width / 2;
            Point point = new Point(top, -parentMap.FullExtend.Height * parentMap.Scale);
            PanToPoint(point);
        }

        void MapZoomTool(double intBaseNumber, Point point)
        {
            double oldscale = parentMap.Scale;
            double actualwidth;
            double actualheight;
            // The base size is the map source when one is set, otherwise the map's own size.
            if (parentMap.MapSource == null)
            {
                actualwidth = parentMap.ActualWidth;
                actualheight = parentMap.ActualHeight;
            }
            else
            {
                actualwidth = parentMap.MapSource.Width;
                actualheight = parentMap.MapSource.Height;
            }

            // sourceScale is the current zoom relative to the base, measured on the ScaleModel
            // axis. It selects a larger step the further the map is zoomed in.
            double sourceScale;
            if (parentMap.ScaleModel == ScaleModes.Width)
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

            // For example, base 1000 wide and content 2000 (step 1), delta 50, SourceScale 1:
            // tempwidth is 2050 and intWidth is 2.05.
            double tempwidth = _mapContent.ActualWidth + intBaseNumber * scaleStep * parentMap.SourceScale;
            double intWidth = tempwidth / actualwidth;

            // The zoom factor is clamped to 0.1 to 30 times the base size.
            if (intWidth < 0.1)
                intWidth = 0.1;
            else if (intWidth > 30)
                intWidth = 30;
            // Both sides use the same factor, which keeps the base aspect ratio.
            _mapContent.Width = actualwidth * intWidth;
            _mapContent.Height = actualheight * intWidth;

            SetZoomPositions(oldscale, intWidth, point);
        }

        void ZoomTool(bool IsZoomOut)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(parentMap);
            if (layer != null)
            {
                // The adorner takes over the drag from here and applies the zoom when the button
                // is released.
                MapZoomAdorner planarWinAdorner = new MapZoomAdorner(parentMap, _dragStartPoint, IsZoomOut, _mapContent, this);
                layer.Add(planarWinAdorner);
            }
        }
    }
}
