/*
 * Shows a rubber-band selection over an element while the left button is dragged. The adorner is
 * built with a fixed start point. Each mouse move with the button down captures the mouse,
 * optionally clamps the pointer to the adorned element's bounds, stores it as the end point,
 * raises DrawingEvent with it and re-renders; OnRender draws a dashed rectangle between the two
 * points in Rectangle mode. On mouse up the adorner removes itself from its layer and raises
 * DrawComplatedEvent with the last end point, which is null if the pointer never moved.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace WPFCtl.Complex
{
    /// <summary>
    /// TimeLineDrawAdorner
    /// </summary>
    public class DrawAdorner : Adorner
    {
        private readonly bool _isControlBorder;
        private readonly DrawModes _drawMode;
        private Point? _startPoint;
        private Point? _endPoint;
        private readonly Pen _rubberbandPen;

        public event DrawHandler DrawingEvent;

        public event DrawHandler DrawComplatedEvent;

        /// <summary>
        /// TimeLineDrawAdorner
        /// </summary>
        /// <param name="adornedElement">adornedElement</param>
        /// <param name="dragStartPoint">dragStartPoint</param>
        /// <param name="isControlBorder">isControlBorder</param>
        /// <param name="mode">mode</param>
        public DrawAdorner(UIElement adornedElement, Point? dragStartPoint, bool isControlBorder, DrawModes mode) : base(adornedElement)
        {
            _startPoint = dragStartPoint;
            _isControlBorder = isControlBorder;
            _drawMode = mode;

            _rubberbandPen = new Pen(Brushes.LightSlateGray, 1);
            // The dash array {2} gives equal dash and gap lengths, scaled by the pen thickness of
            // 1, and the offset 1 shifts where the pattern starts.
            _rubberbandPen.DashStyle = new DashStyle(new double[] { 2 }, 1);
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Capture keeps moves outside the adorner coming here, so the end point can go
                // past the element edges unless clamping applies.
                if (!IsMouseCaptured)
                    CaptureMouse();
                Point point = e.GetPosition(this);
                // Clamping example: on an element 200 by 100, a pointer at (-15, 130) becomes (0,
                // 100). If the adorned element is not a FrameworkElement, only the lower bound of
                // 0 is applied.
                if (_isControlBorder)
                {
                    var element = AdornedElement as FrameworkElement;
                    if (point.X < 0)
                        point.X = 0;
                    else if (element is not null && point.X > element.ActualWidth)
                        point.X = element.ActualWidth;

                    if (point.Y < 0)
                        point.Y = 0;
                    else if (element is not null && point.Y > element.ActualHeight)
                        point.Y = element.ActualHeight;
                }
                _endPoint = point;
                if (DrawingEvent is not null)
                    DrawingEvent(_endPoint);
                InvalidateVisual();
            }
            else
            {
                // A move without the button releases capture, so a drag that ended with no
                // mouse-up here stops tracking.
                if (IsMouseCaptured)
                    ReleaseMouseCapture();
            }

            e.Handled = true;
        }

        /// <summary>
        /// 鼠标抬起
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (IsMouseCaptured)
                ReleaseMouseCapture();
            // Removing itself here means each adorner serves one drag, and a new drag needs a new
            // instance.
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(AdornedElement);
            if (adornerLayer is not null)
                adornerLayer.Remove(this);
            if (DrawComplatedEvent is not null)
                DrawComplatedEvent(_endPoint);
            e.Handled = true;
        }

        /// <summary>
        /// TimeLineDrawAdorner
        /// </summary>
        /// <param name="dc">dc</param>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // without a background the OnMouseMove event would not be fired
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));

            if (_startPoint.HasValue && _endPoint.HasValue)
            {
                if (_drawMode == DrawModes.Rectangle)
                    dc.DrawRectangle(Brushes.Transparent, _rubberbandPen, new Rect(_startPoint.Value, _endPoint.Value));
            }
        }
    }
}
