/*
 * Lets the user turn a plotted shape by dragging any of four corner thumbs, and reports each step
 * as an angle change instead of turning the shape itself. The shape is taken from DataContext and
 * must sit directly on a Canvas. Drag start records the pivot, the starting mouse vector and the
 * shape's angle. Each drag delta measures the angle swept since then and raises AngleChangedEvent
 * with the difference from the current angle. Applying that difference brings the shape to its
 * start angle plus the swept angle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 标绘图形状态行为类
    /// </summary>
    public class GISMapItemDesignerRotate : Control
    {
        /// <summary>
        /// Points the default style key at this type, so its template, including the named thumbs,
        /// comes from the theme style for this class.
        /// </summary>
        static GISMapItemDesignerRotate()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GISMapItemDesignerRotate), new FrameworkPropertyMetadata(typeof(GISMapItemDesignerRotate)));
        }

        /// <summary>
        /// 转动观察中心
        /// </summary>
        Point _centerPoint;

        /// <summary>
        /// Mouse position minus pivot at drag start, in canvas coordinates; each delta measures its
        /// angle against this vector.
        /// </summary>
        Vector _startVector;

        /// <summary>
        /// Shape's rotation angle when the drag started; the target angle is this value plus the
        /// swept angle.
        /// </summary>
        double _initialAngle;

        /// <summary>
        /// Parent canvas found at drag start; the delta handler does nothing while it is null.
        /// </summary>
        Canvas _designerCanvas;

        /// <summary>
        /// Transform found at drag start; stays null when the shape had none and a new one was
        /// assigned.
        /// </summary>
        RotateTransform _rotateTransform;

        /// <summary>
        ///关联的对象 
        /// </summary>
        FrameworkElement AssociatedObject;

        /// <summary>
        /// 角度更改事件
        /// </summary>
        public event Action<object> AngleChangedEvent;

        public GISMapItemDesignerRotate()
        {
            this.Cursor = Cursors.Cross;
            // AssociatedObject is refreshed whenever the DataContext changes.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(DesignerRotateDataContextChanged);
        }


        /// <summary>
        /// 上下文更改
        /// </summary>
        /// <param name="sender">发送上下文更改的源</param>
        /// <param name="e">上下文更改的事件</param>
        void DesignerRotateDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement ele = this.DataContext as FrameworkElement;
            if (ele != null)
            {
                // Keeps the element whose template produced the shape; it is set only when the
                // DataContext is a FrameworkElement.
                AssociatedObject = ele.TemplatedParent as FrameworkElement;
            }
        }

        /// <summary>
        /// 当应用列表模板时调用
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // OnAttached skips template parts that are missing or are not Thumbs, so any subset of
            // the four corners works.
            object rotateTopLeft = this.Template.FindName("RotateTopLeft", this);
            object rotateTopRight = this.Template.FindName("RotateTopRight", this);
            object rotateBottomLeft = this.Template.FindName("RotateBottomLeft", this);
            object rotateBottomRight = this.Template.FindName("RotateBottomRight", this);

            this.OnAttached(rotateTopLeft);
            this.OnAttached(rotateTopRight);
            this.OnAttached(rotateBottomLeft);
            this.OnAttached(rotateBottomRight);
        }

        /// <summary>
        /// 附加事件
        /// </summary>
        /// <param name="control">绑定控件</param>
        protected void OnAttached(object control)
        {
            var tcontrol = control as Thumb;
            if (tcontrol != null)
            {
                tcontrol.DragDelta += new DragDeltaEventHandler(RotateThumbDragDelta);
                tcontrol.DragStarted += new DragStartedEventHandler(RotateThumbDragStarted);
            }
        }

        /// <summary>
        /// 拖拽开始
        /// </summary>
        /// <param name="sender">触发事件的源</param>
        /// <param name="e">事件参数</param>
        void RotateThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            FrameworkElement frameworkElementA = this.DataContext as FrameworkElement;
            if (frameworkElementA != null)
            {
                // Only a shape whose direct visual parent is a Canvas can be rotated; otherwise
                // the drag is left unhandled and no state is recorded.
                _designerCanvas = VisualTreeHelper.GetParent(frameworkElementA) as Canvas;
                if (_designerCanvas != null)
                {
                    e.Handled = true;
                    // The pivot is the render transform origin scaled to the actual size and moved
                    // into canvas space. For example, a 100 by 60 shape with origin (0.5, 0.5)
                    // pivots on its local point (50, 30).
                    _centerPoint = frameworkElementA.TranslatePoint(new Point(frameworkElementA.ActualWidth * frameworkElementA.RenderTransformOrigin.X,
                                                       frameworkElementA.ActualHeight *
                                                       frameworkElementA.RenderTransformOrigin.Y), _designerCanvas);
                    Point startPoint = Mouse.GetPosition(_designerCanvas);

                    _startVector = Point.Subtract(startPoint, _centerPoint);

                    _rotateTransform = frameworkElementA.RenderTransform as RotateTransform;
                    if (_rotateTransform == null)
                    {
                        // A shape without a RotateTransform gets one at angle 0, so later deltas
                        // have an angle to compare against; any other kind of render transform is
                        // replaced.
                        frameworkElementA.RenderTransform = new RotateTransform(0);
                        _initialAngle = 0;
                    }
                    else
                    {
                        _initialAngle = _rotateTransform.Angle;
                    }
                }
            }
        }

        /// <summary>
        /// 拖拽更改
        /// </summary>
        /// <param name="sender">触发事件的源</param>
        /// <param name="e">事件参数</param>
        void RotateThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement frameworkElementA = this.DataContext as FrameworkElement;

            if (frameworkElementA != null && _designerCanvas != null)
            {
                Point currentPoint = Mouse.GetPosition(_designerCanvas);
                Vector deltaVector = Point.Subtract(currentPoint, _centerPoint);

                // Signed angle in degrees, from -180 to 180, from the start vector to the current
                // one. With y pointing down, start (10, 0) and current (0, 10) give 90, a
                // clockwise turn on screen.
                double angle = Vector.AngleBetween(_startVector, deltaVector);

                var tempRotateTransform = frameworkElementA.RenderTransform as RotateTransform;
                // If the shape no longer has a RotateTransform, the delta stays 0 but the event is
                // still raised.
                double angleDelta = 0;
                if (tempRotateTransform != null)
                {
                    double temp = tempRotateTransform.Angle;
                    // The target angle uses the sweep rounded to whole degrees. With initial 30,
                    // sweep 89.6 and current angle 100, the target is 120 and the reported delta
                    // is 20.
                    double rotate = _initialAngle +
                                   Math.Round(angle, 0);
                    angleDelta = rotate - temp;
                }
                // Requests a new measure pass for the shape after each drag step.
                frameworkElementA.InvalidateMeasure();
                if (AngleChangedEvent != null)
                    AngleChangedEvent(angleDelta);
            }
        }


    }




}
