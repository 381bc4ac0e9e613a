/*
 * The adorner that carries an overlay drag once DrawBehavior hands it over (its DrawHandler, like
 * DrawCompletedArgs, is WPFCtl.Complex's). While the left button is held, the adorner captures the mouse,
 * clamps and stores the end point, raises DrawingEvent on each move and repaints. On release, or
 * when OnButtonClick is called, it removes itself from the adorner layer before raising
 * DrawComplatedEvent with a point.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using BELLETO.Model.ISDK;
using WPFCtl.Complex;

namespace BELLETO.View.Main
{
    public class DrawAdorner : Adorner
    {
        private readonly bool _isControlBorder;
        private readonly OSDTypes _drawMode;
        /// <summary>
        /// _startPoint is fixed at construction; _endPoint stays null until the first move with the
        /// button held.
        /// </summary>
        private Point? _startPoint;
        private Point? _endPoint;
        /// <summary>
        /// Dashed 1-pixel outline: a single Dashes value of 2 gives equal dashes and gaps, shifted
        /// by Offset 1.
        /// </summary>
        private readonly Pen _rubberbandPen;

        /// <summary>
        /// 返回绘图开始、结束两点
        /// 若 点为空 表明  End Draw 
        /// </summary>
        public event DrawHandler DrawingEvent;
        public event DrawHandler DrawComplatedEvent;

        public DrawAdorner(UIElement adornedElement, Point? dragStartPoint, bool isControlBorder,OSDTypes mode)
            : base(adornedElement)
        {
            _startPoint = dragStartPoint;
            _isControlBorder = isControlBorder;
            _drawMode = mode;
            _rubberbandPen = new Pen(Brushes.LightSlateGray, 1) { DashStyle = new DashStyle { Dashes = { 2 }, Offset = 1 } };
        }

        public void OnButtonClick(Point? point)
        {
            // The adorner leaves the layer before the event is raised. The given point is reported
            // as is, even when null.
            if (IsMouseCaptured) ReleaseMouseCapture();
            var layer = AdornerLayer.GetAdornerLayer(AdornedElement);
            if (layer != null) layer.Remove(this);
            if (DrawComplatedEvent != null) DrawComplatedEvent(point);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Capture keeps moves arriving when the pointer leaves the adorned area; a move with
            // the button up releases it.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (!IsMouseCaptured) CaptureMouse();
                var currentPosition = e.GetPosition(this);
                if (_isControlBorder)
                {
                    // Lower bounds are always clamped to 0. Upper bounds are clamped only when the
                    // adorned element is a FrameworkElement, since only that has ActualWidth and
                    // ActualHeight.
                    var fe = AdornedElement as FrameworkElement;
                    if (currentPosition.X < 0) currentPosition.X = 0;
                    else if (fe != null && currentPosition.X > fe.ActualWidth) currentPosition.X = fe.ActualWidth;

                    if (currentPosition.Y < 0) currentPosition.Y = 0;
                    else if (fe != null && currentPosition.Y > fe.ActualHeight) currentPosition.Y = fe.ActualHeight;
                }
                _endPoint = currentPosition;
                if (DrawingEvent != null) DrawingEvent(_endPoint);
                InvalidateVisual();
            }
            else
            {
                if (IsMouseCaptured) ReleaseMouseCapture();
            }
            e.Handled = true;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (IsMouseCaptured) ReleaseMouseCapture();
            var layer = AdornerLayer.GetAdornerLayer(AdornedElement);
            if (layer != null) layer.Remove(this);
            // _endPoint is null when the button is released without any move, so the completion
            // handler receives null.
            if (DrawComplatedEvent != null) DrawComplatedEvent(_endPoint);
            e.Handled = true;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // without a background the OnMouseMove event would not be fired !
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));

            if (_startPoint.HasValue && _endPoint.HasValue)
            {
                // Only text overlays show a rubber-band rectangle. new Rect(a, b) spans any two
                // corners, e.g. (50,40) to (10,10) gives X 10, Y 10, width 40, height 30.
                if (_drawMode == OSDTypes.Text)
                    dc.DrawRectangle(Brushes.Transparent, _rubberbandPen, new Rect(_startPoint.Value, _endPoint.Value));
            }
        }

    }
}
