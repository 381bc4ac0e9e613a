/*
 * Resizes and rotates an element on a Canvas through two thumbs whose DataContext is that element.
 * ResizeThumb picks the edge to move from its own VerticalAlignment and HorizontalAlignment and
 * caches the element's rotation and RenderTransformOrigin when a drag starts. On each step it
 * changes Width or Height and shifts Canvas.Left and Top to offset the rotation. RotateThumb
 * records the pivot in canvas coordinates and the initial mouse vector at drag start, then sets
 * the RotateTransform angle to the start angle plus the angle the mouse has swept around that
 * pivot. Both rely on DragStarted running before DragDelta, because they read the fields it fills.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace WPFCtl.Simple
{
    /// <summary>
    /// 大小调整时需要注意的是元素将按照原尺寸进行变换，而不是视图所见尺寸，需要注意：
    ///         1、不能采用元素的形变尺寸也作为拖动限制，这样会造成形变后元素将不可缩小，因为扩大后元素的变形所占尺寸加大，无法支持继续缩小
    ///         2、可以采用MSDN那种方式，记录真实尺寸进行独立限制
    /// </summary>
    public class ResizeThumb : Thumb
    {
        #region  Methods
        public ResizeThumb()
        {
            // Listening for DataContext changes lets the thumb attach to whichever element becomes
            // its DataContext, so that element gets a fixed Width and Height as soon as it is laid
            // out.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(ResizeThumbDataContextChanged);
            DragStarted += new DragStartedEventHandler(ResizeThumbDragStarted);
            DragDelta += new DragDeltaEventHandler(ResizeThumbDragDelta);
        }
        void ResizeThumbDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement frameworkElement = this.DataContext as FrameworkElement;
            if (frameworkElement != null)
            {
                frameworkElement.SizeChanged += new SizeChangedEventHandler(element_SizeChanged);
            }
        }

        /// <summary>
        /// Width and Height are NaN while layout sizes the element, and NaN − delta stays NaN. The
        /// first size change therefore replaces them with the actual size, after which the drag
        /// handler can subtract from them. Once set they are no longer NaN, so later size changes
        /// leave them alone.
        /// </summary>
        void element_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                if (Double.IsNaN(element.Width))
                {
                    element.Width = element.ActualWidth;
                }
            }

            if (element != null)
            {
                if (Double.IsNaN(element.Height))
                {
                    element.Height = element.ActualHeight;
                }
            }
        }

        /// <summary>
        /// These hold the rotation in radians and the RenderTransformOrigin captured at
        /// DragStarted; every step of that drag reuses them.
        /// </summary>
        private double _angle;
        private Point _transformOrigin;
        private void ResizeThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            FrameworkElement designerItem = this.DataContext as FrameworkElement;

            if (designerItem != null)
            {
                _transformOrigin = designerItem.RenderTransformOrigin;
                RotateTransform rotateTransform = designerItem.RenderTransform as RotateTransform;
                if (rotateTransform != null)
                {
                    // The angle is converted to radians for Math.Sin and Math.Cos. A
                    // RenderTransform that is not a plain RotateTransform counts as no rotation.
                    _angle = rotateTransform.Angle * Math.PI / 180.0;
                }
                else
                {
                    _angle = 0;
                }
            }
        }

        /// <summary>
        /// 修复了pitch，可以实现有角度的变换
        /// </summary>
        private void ResizeThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement designerItem = this.DataContext as FrameworkElement;

            if (designerItem != null)
            {
                double deltaVertical, deltaHorizontal;
                // The thumb's own alignment says which edge it sits on. Bottom moves the bottom
                // edge, Top the top edge, and any other value leaves the height alone. A corner
                // thumb with both alignments set changes both axes in one step.
                switch (VerticalAlignment)
                {
                    case VerticalAlignment.Bottom:
                        // deltaVertical is the amount the height shrinks, and Math.Min caps it so
                        // Height never drops below MinHeight. Example: with ActualHeight 50 and
                        // MinHeight 20, dragging the bottom up by 40 gives min(40, 30) = 30 and a
                        // final Height of 20. Dragging down gives a negative value, which grows
                        // the height with no cap.
                        deltaVertical = Math.Min(-e.VerticalChange, designerItem.ActualHeight -
                                                                       designerItem.MinHeight);
                        
                        // With no rotation both shifts are zero (1 − cos 0 = 0 and sin 0 = 0), so
                        // only the height changes and the top stays where it is. With a rotation
                        // the element pivots about RenderTransformOrigin, and these terms move Top
                        // and Left to offset the pivot's shift as the height changes.
                        Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + ((_transformOrigin.Y * (deltaVertical)) * (1 - Math.Cos(-_angle))));
                        Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) - (deltaVertical * _transformOrigin.Y * Math.Sin(-_angle)));
                       
                        designerItem.Height -= deltaVertical;
                        break;
                    case VerticalAlignment.Top:
                        // At angle 0, Top moves down by exactly deltaVertical and Height drops by
                        // the same amount, leaving the bottom edge in place. Example: Top 100 and
                        // Height 80 with a drag down of 10 give Top 110 and Height 70.
                        deltaVertical = Math.Min(e.VerticalChange, designerItem.ActualHeight -
                                                                   designerItem.MinHeight);
                        Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + deltaVertical * Math.Cos(-_angle) +
                                                    (_transformOrigin.Y * (deltaVertical) * (1 - Math.Cos(-_angle))));
                        Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + deltaVertical * Math.Sin(-_angle)
                                                     - (_transformOrigin.Y * (deltaVertical) * Math.Sin(-_angle)));
                        designerItem.Height -= deltaVertical;
                        break;
                }
                switch (HorizontalAlignment)
                {
                    // This mirrors the Top case on the horizontal axis. At angle 0, Left moves by
                    // deltaHorizontal and Width shrinks by the same amount, so the right edge
                    // stays fixed.
                    case HorizontalAlignment.Left:
                        deltaHorizontal = Math.Min(e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                        Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + deltaHorizontal * Math.Sin(_angle) - _transformOrigin.X * (deltaHorizontal) * Math.Sin(_angle));
                        Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + deltaHorizontal * Math.Cos(_angle) + _transformOrigin.X * (deltaHorizontal) * (1 - Math.Cos(_angle)));
                        designerItem.Width -= deltaHorizontal;
                        break;
                    case HorizontalAlignment.Right:
                        // At angle 0 only Width changes here; the Top and Left terms are non-zero
                        // only when the element is rotated.
                        deltaHorizontal = Math.Min(-e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                        Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) - _transformOrigin.X * (deltaHorizontal) * Math.Sin(_angle));
                        Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + deltaHorizontal * _transformOrigin.X * (1 - Math.Cos(_angle)));
                        designerItem.Width -= deltaHorizontal;
                        break;
                }
            }
            // The step is marked handled even when there is no element, so it goes no further
            // along the routed event's path.
            e.Handled = true;
        }
        #endregion
    }
    
    /// <summary>
    /// 旋转Thumb
    /// </summary>
    public class RotateThumb : Thumb
    {
        #region  Fields
        /// <summary>
        /// These hold the pivot of the rotation in canvas coordinates, the mouse vector from that
        /// pivot at drag start, and the element's angle at that time; all are set in
        /// RotateThumbDragStarted.
        /// </summary>
        private Point _centerPoint;
        private Vector _startVector;
        private double _initialAngle;
        private Canvas _designerCanvas;
        private RotateTransform _rotateTransform;
        #endregion

        static RotateThumb()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RotateThumb), new FrameworkPropertyMetadata(typeof(RotateThumb)));
        }
        #region  Constructor
        public RotateThumb()
        {
            DragDelta += new DragDeltaEventHandler(RotateThumbDragDelta);
            
            DragStarted += new DragStartedEventHandler(RotateThumbDragStarted);
        }
        #endregion

        void RotateThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            FrameworkElement designerItem = this.DataContext as FrameworkElement;

            if (designerItem != null)
            {
                //为了不触发其他的DragDelta事件从而挺高程序效率，需要将该事件搞成handled，也就是finished事件
                e.Handled = true;

                // 获取设计表面的画板
                _designerCanvas = VisualTreeHelper.GetParent(designerItem) as Canvas;

                // _designerCanvas is set only when the element's direct visual parent is a Canvas.
                // Otherwise nothing is recorded and RotateThumbDragDelta does nothing.
                if (_designerCanvas != null)
                {
                    // 获取控件所属的画板中心点
                    _centerPoint = designerItem.TranslatePoint(
                        new Point(
                            designerItem.ActualWidth * designerItem.RenderTransformOrigin.X,
                            designerItem.ActualHeight * designerItem.RenderTransformOrigin.Y),
                            _designerCanvas);

                    // 鼠标点击点相对画板中心点的距离
                    Point startPoint = Mouse.GetPosition(_designerCanvas);
                    // The pivot is RenderTransformOrigin scaled by the actual size and mapped into
                    // canvas coordinates. The element spins about that same point, so the pivot
                    // stays fixed for the whole drag and computing it once is enough.
                    _startVector = Point.Subtract(startPoint, _centerPoint);
                    
                    // 元素是否已经分配形变对象，当然如果进行初始化的时候可以全部配置写，增大了内存加快了速度，但是控件就失去了可拓展性，需要重新进行编译
                    _rotateTransform = designerItem.RenderTransform as RotateTransform;

                    // An element without a RotateTransform, including one with a different kind of
                    // RenderTransform, gets a new RotateTransform at 0° that replaces what was
                    // there.
                    if (_rotateTransform == null)
                    {
                        designerItem.RenderTransform = new RotateTransform(0);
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
        /// 对元素进行旋转形变角度
        /// </summary>
        private void RotateThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement designerItem = this.DataContext as FrameworkElement;

            // Does nothing until a drag has started over an element whose parent is a Canvas.
            if (designerItem != null && _designerCanvas != null)
            {
                Point currentPoint = Mouse.GetPosition(_designerCanvas); // 获取鼠标的当前位置
                Vector deltaVector = Point.Subtract(currentPoint, _centerPoint); // 获取鼠标相对于画板中心点的坐标 

                // AngleBetween gives a signed angle in degrees from −180 to 180, with clockwise on
                // screen positive. Example: a start vector of (10, 0) and a current vector of (0,
                // 10) give 90, so an element that started at 30° is set to 120°. Each step is
                // measured from the start vector, rounded to whole degrees and not wrapped into
                // 0–360.
                double angle = Vector.AngleBetween(_startVector, deltaVector); // 获取鼠标坐标点和画板中心点坐标的夹角角度

                RotateTransform rotateTransform = designerItem.RenderTransform as RotateTransform;
                // RenderTransform is read again here, so the transform created in DragStarted is
                // also found.
                if (rotateTransform != null)
                {
                    rotateTransform.Angle = _initialAngle + Math.Round(angle, 0);
                }
                designerItem.InvalidateMeasure();
            }
        }

    }
}
