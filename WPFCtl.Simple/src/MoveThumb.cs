/*
 * Drags an element around a Canvas. The thumb's DataContext is the element being moved, and each
 * drag step becomes new Canvas.Left and Canvas.Top values. OnInitialized first replaces an unset
 * position with 0. The drag handler then turns the step into canvas axes when the element carries
 * a RotateTransform, and TestDistrict clamps the proposed position against the element's Canvas
 * ancestor according to DistrictMode. Restrict runs the same clamp with a zero step, so a caller
 * can pull the element back inside its limits after the element or the canvas has changed size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using WPFCtl.Common;

namespace WPFCtl.Simple
{
    public class MoveThumb : Thumb
    {
        #region Const Properties
        /// <summary>
        /// Selects the clamping rule TestDistrict applies. It is registered without metadata, so
        /// until it is set it holds the enum's default value.
        /// </summary>
        public static readonly DependencyProperty DistrictModeProperty;
        #endregion
        static MoveThumb()
        {
            MoveThumb.DistrictModeProperty = DependencyProperty.Register("DistrictMode", typeof(MoveDistrictModes), typeof(MoveThumb));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(MoveThumb), new FrameworkPropertyMetadata(typeof(MoveThumb)));
        }

        #region  Constructor
        public MoveThumb()
        {
            DragDelta += new DragDeltaEventHandler(MoveThumbDragDelta);
        }
        #endregion

        #region Properties
        public MoveDistrictModes DistrictMode
        {
            get { return (MoveDistrictModes)this.GetValue(MoveThumb.DistrictModeProperty); }
            set { SetValue(MoveThumb.DistrictModeProperty, value); }
        }
        #endregion

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            
            // Canvas.GetLeft and GetTop return NaN when never set, and NaN plus any drag step
            // stays NaN, so an unset position is fixed to 0 before the first drag. This check runs
            // only once, so the DataContext must already be the element at initialization.
            FrameworkElement designerItem = this.DataContext as FrameworkElement;
            if (designerItem != null && Double.IsNaN(Canvas.GetLeft(designerItem)))
            {
                Canvas.SetLeft(designerItem, 0);
            }
            if (designerItem != null && Double.IsNaN(Canvas.GetTop(designerItem)))
            {
                Canvas.SetTop(designerItem, 0);
            }
        }

        private void MoveThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
           
            FrameworkElement designerItem = this.DataContext as FrameworkElement;

            if (designerItem != null )
            {
                // HorizontalChange and VerticalChange are measured in the thumb's own coordinates.
                // When the thumb turns with the element, mapping them through the element's
                // rotation gives canvas directions; for a 90° rotation about the origin, a step of
                // (10, 0) becomes (0, 10).
                Point transformDragDelta = new Point(e.HorizontalChange, e.VerticalChange);
                // 获取元素的变换矩阵
                RotateTransform rotateTransform = designerItem.RenderTransform as RotateTransform; // 获取旋转的矩阵
                if (rotateTransform != null)
                {
                    // 根据矩阵，对Thumb的拖动进行转换，从而匹配视图的真实方向
                    transformDragDelta = rotateTransform.Transform(transformDragDelta);
                }
                double left, top;
                // The position is written only when TestDistrict found both the element and its
                // Canvas; otherwise the drag step is dropped.
                if (TestDistrict(transformDragDelta, out left, out top))
                {
                    Canvas.SetLeft(designerItem, left); ;
                    Canvas.SetTop(designerItem, top);
                }
            }
        }

        /// <summary>
        /// Adds the step to the current position and clamps the result in place. It returns false
        /// with NaN outputs when there is no element or no Canvas ancestor. The clamp uses
        /// ActualWidth and ActualHeight, so a render transform such as a rotation does not change
        /// the limits.
        /// </summary>
        private bool TestDistrict(Point newPoint, out double left, out double top)
        {
            FrameworkElement designerItem = this.DataContext as FrameworkElement;
            var parent = designerItem.GetParentElement<Canvas>();

            if (designerItem != null && parent != null)
            {
                // 方案1：边界限定
                    // 获取元素的最新位置
                left = Canvas.GetLeft(designerItem) + newPoint.X;
                top = Canvas.GetTop(designerItem) + newPoint.Y;
                // 根据元素边框重新计算
                switch (DistrictMode)
                {
                    // Boundary mode keeps an element smaller than the canvas fully inside it (0 ≤
                    // left ≤ canvas width − width) and makes an element larger than the canvas
                    // keep covering it. Example: with a canvas 400 wide and an element 100 wide, a
                    // proposed left of 350 gives 350 + 100 > 400, so left becomes 300.
                    case MoveDistrictModes.Boundary:
                        // 横向判断
                        if (designerItem.ActualWidth > parent.ActualWidth)
                        {
                            // For a larger element, left is held between canvas width − width and
                            // 0. Example: a canvas of 400 and an element of 600 give a range from
                            // −200 to 0, so no canvas edge is ever exposed.
                            if (left > 0) // 元素左边界限
                            {
                                left = 0;
                            }
                            else if (left + designerItem.ActualWidth < parent.ActualWidth)// 元素右边界限
                            {
                                left = parent.ActualWidth - designerItem.ActualWidth;
                            }// 其它范围都是可移动范围
                        }
                        else
                        {
                            if (left < 0)
                            {
                                left = 0;
                            }
                            else if (left + designerItem.ActualWidth > parent.ActualWidth)
                            {
                                left = parent.ActualWidth - designerItem.ActualWidth;
                            }
                        }
                        // 纵向判断
                        if (designerItem.ActualHeight > parent.ActualHeight)
                        {
                            if (top > 0)
                            {
                                top = 0;
                            }
                            else if (top + designerItem.ActualHeight < parent.ActualHeight)
                            {
                                top = parent.ActualHeight - designerItem.ActualHeight;
                            }
                        }
                        else
                        {
                            if (top < 0)
                            {
                                top = 0;
                            }
                            else if (top + designerItem.ActualHeight > parent.ActualHeight)
                            {
                                top = parent.ActualHeight - designerItem.ActualHeight;
                            }
                        }
                        break;
                    // ItemCenter mode lets a smaller element hang halfway off any edge, since only
                    // its centre must stay within [0, canvas width]. A larger element must keep
                    // the canvas centre line covered. Example: with a canvas of 400 and an element
                    // of 100, a proposed left of −80 is below −50 and becomes −50, putting the
                    // centre on the left edge.
                    case MoveDistrictModes.ItemCenter:
                        // 横向判断
                        if (designerItem.ActualWidth > parent.ActualWidth)
                        {
                            // Here left may not pass the canvas centre (200 for a 400-wide
                            // canvas), and the element's right edge may not fall short of it.
                            if (left > parent.ActualWidth / 2)
                            {
                                left = parent.ActualWidth / 2 ;
                            }
                            else if (left + designerItem.ActualWidth  < parent.ActualWidth / 2)
                            {
                                left = parent.ActualWidth / 2 - designerItem.ActualWidth;
                            }
                        }
                        else
                        {
                            if (left < -designerItem.ActualWidth / 2)
                            {
                                left = -designerItem.ActualWidth / 2 ;
                            }
                            else if (left + designerItem.ActualWidth / 2 > parent.ActualWidth)
                            {
                                left = parent.ActualWidth - designerItem.ActualWidth / 2;
                            }
                        }
                        // 纵向判断
                        if (designerItem.ActualHeight > parent.ActualHeight)
                        {
                            if (top > parent.ActualHeight / 2)
                            {
                                top = parent.ActualHeight / 2;
                            }
                            else if (top + designerItem.ActualHeight < parent.ActualHeight / 2)
                            {
                                top = parent.ActualHeight / 2 - designerItem.ActualHeight;
                            }
                        }
                        else
                        {
                            if (top < -designerItem.ActualHeight / 2 )
                            {
                                top = -designerItem.ActualHeight / 2;
                            }
                            else if (top + designerItem.ActualHeight / 2 > parent.ActualHeight)
                            {
                                top = parent.ActualHeight - designerItem.ActualHeight / 2;
                            }
                        }
                        break;
                    // Any other mode leaves the summed position unclamped but still reports
                    // success.
                    default:
                        break;
                }
                return true;
            }
            else
            {
                left = top = double.NaN;
                return false;
            }
        }

        /// <summary>
        /// Re-applies the DistrictMode clamp to the current position with no movement, for example
        /// after the canvas or the element has been resized.
        /// </summary>
        public void Restrict()
        {
            FrameworkElement designerItem = this.DataContext as FrameworkElement;
            Point newPoint = new Point(0d, 0d);
            double left, top;
            if (designerItem != null && TestDistrict(newPoint, out left, out top))
            {
                Canvas.SetLeft(designerItem, left);
                Canvas.SetTop(designerItem, top);
            }
        }
    }
    
}
