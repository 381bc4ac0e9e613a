/*
 * Turns presses and drags on one content control into moves of every selected item in the owning
 * list, and wheel turns into growing or shrinking them. A left press outside any Thumb loads the
 * owner's IsEditable flag and selection by reflection and arms a drag. The first move with the
 * button held captures the mouse, and each later move becomes one clamped delta applied to all
 * selected containers. Releasing the button or losing capture resets the armed state. The mode
 * decides whether moves are unlimited, kept fully inside the list, or limited by item centres.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WPFCtl.Common;
using WPFCtl.Simple;

namespace WPFCtl.Complex
{
    /// <summary>
    /// 辅助类
    /// </summary>
    public class DesignerMoveHelper
    {
        public readonly ContentControl AssociatedObject;
        private readonly MoveDistrictModes _districtMode;
        /// <summary>
        /// Mirrors the owner's IsEditable as of the last InitUseData call. It starts false, so
        /// nothing moves until a press or wheel turn loads it.
        /// </summary>
        private bool _isAllowMove;
        /// <summary>
        /// Marks a press that hasn't yet become a capture; _oldpoint holds that press position
        /// relative to the control.
        /// </summary>
        private bool _ismousedown;
        private Point _oldpoint;
        private IList _selectedItems;
        private ItemsControl _parentContain;

        public DesignerMoveHelper(ContentControl obj, MoveDistrictModes mode, bool ismouseWheel = true)
        {
            AssociatedObject = obj;
            _districtMode = mode;
            OnAttached(ismouseWheel);
        }

        protected void OnAttached(bool ismouseWheel)
        {
            // Preview events let the helper see presses before the item's children handle them in
            // the bubbling phase.
            if (AssociatedObject != null)
            {
                AssociatedObject.PreviewMouseLeftButtonDown += ElementPreviewMouseLeftButtonDown;
                AssociatedObject.PreviewMouseMove += ElementPreviewMouseMove;
                AssociatedObject.PreviewMouseLeftButtonUp += ElementPreviewMouseLeftButtonUp;
                AssociatedObject.IsMouseCaptureWithinChanged += AssociatedObjectIsMouseCaptureWithinChanged;
                if (ismouseWheel) AssociatedObject.PreviewMouseWheel += ElementPreviewMouseWheel;
            }
        }

        private void AssociatedObjectIsMouseCaptureWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // If capture within the control is lost while a press is still armed, the press is
            // dropped so a later move can't start a drag.
            if (!(bool)e.NewValue)
            {
                if (_ismousedown.Equals(true))
                {
                    _oldpoint = new Point(0.0, 0.0);
                    _ismousedown = false;
                }                
            }
        }

        private void ElementPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press inside any Thumb, such as a resize thumb, is left to that thumb so it drags
            // on its own.
            var item = VisualHelper.GetParentElement<Thumb>((FrameworkElement) e.OriginalSource);
            if (item != null) return;

            // Only a single click arms a drag; the second press of a double click is ignored.
            if (e.ClickCount == 1)
            {
                if (!InitUseData()) return;
                _ismousedown = true;
                _oldpoint = e.GetPosition(AssociatedObject); //鼠标点下时的位置
            }
        }

        //鼠标移动
        private void ElementPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A non-editable owner, or no press loaded yet, clears the state, so no drag can
            // start.
            if (!_isAllowMove)
            {
                _oldpoint = new Point(0.0, 0.0);
                _ismousedown = false;
                return;
            }

            Point iPoint = e.GetPosition(AssociatedObject);
            // The mouse is captured only after the pointer leaves the press point with the button
            // held, so a plain click never captures. Clearing _ismousedown stops capture being
            // taken twice.
            if (_ismousedown && !_oldpoint.Equals(iPoint) && !AssociatedObject.IsMouseCaptured &&
                e.LeftButton == MouseButtonState.Pressed)
            {
                AssociatedObject.CaptureMouse();
                _ismousedown = false;
            }
            
            // The pointer is measured relative to the control being moved, so after a move it sits
            // back at _oldpoint relative to it. Each offset is therefore the movement since the
            // last step, and _oldpoint never needs updating. When clamping holds the items back,
            // the leftover offset carries into the next step.
            if (AssociatedObject.IsMouseCaptured && !_oldpoint.Equals(iPoint) && e.LeftButton == MouseButtonState.Pressed)
            {
                double offx = iPoint.X - _oldpoint.X;
                double offy = iPoint.Y - _oldpoint.Y;
                //拖动引发的移动事件
                var arg = new DragDeltaEventArgs(offx, offy);
                MoveThumbDragDelta(arg);
            }
        }

        private void ElementPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Release also clears a press that never became a drag.
            if (_ismousedown || AssociatedObject.IsMouseCaptured)
            {
                _oldpoint = new Point(0.0, 0.0);
                _ismousedown = false; //松开鼠标释放
                AssociatedObject.ReleaseMouseCapture();
            }
        }

        private void ElementPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!InitUseData()) return;
            if (!_isAllowMove) return;
            MouseWheelManage(e);
        }

        private bool InitUseData()
        {
            PropertyInfo pinfController = AssociatedObject.GetType().GetProperty("ParentControl");
            if (pinfController == null) return false;
            object controller = pinfController.GetValue(AssociatedObject, null);
            PropertyInfo boolEditable = controller.GetType().GetProperty("IsEditable");
            if (boolEditable == null) return false;
            PropertyInfo parentContain = AssociatedObject.GetType().GetProperty("ParentContain");
            if (parentContain == null) return false;
            object itemsControl = parentContain.GetValue(AssociatedObject, null);
            PropertyInfo pinf = itemsControl.GetType().GetProperty("SelectedItems");
            if (pinf == null) return false;
            // Returns true even for a non-editable owner; callers check _isAllowMove instead.
            _isAllowMove = (bool)boolEditable.GetValue(controller, null);
            _selectedItems = (IList)pinf.GetValue(itemsControl, null);
            _parentContain = itemsControl as ItemsControl;
            return true;
        }

        //面板内项被拖动的处理事件。
        private void MoveThumbDragDelta(DragDeltaEventArgs e)
        {
            double deltaHorizontal;
            double deltaVertical;
            // None moves the items by the raw offset, with no limits.
            if (_districtMode != MoveDistrictModes.None)
            {
                double minLeft = double.MaxValue;
                double minTop = double.MaxValue;
                double minRight = double.MinValue;
                double minBottom = double.MinValue;
                foreach (object o in _selectedItems)
                {
                    var item = o;
                    
                    var designerItem = _parentContain.ItemContainerGenerator.ContainerFromItem(item) as ContentControl;
                    if (designerItem == null) continue;
                    // Boundary bounds the group by item edges, so each item stays wholly inside
                    // the list. Any other non-None mode uses item centres, which lets items hang
                    // up to half outside.
                    if (_districtMode == MoveDistrictModes.Boundary)
                    {
                        minLeft = Math.Min(Canvas.GetLeft(designerItem), minLeft);
                        minTop = Math.Min(Canvas.GetTop(designerItem), minTop);
                        minRight = Math.Max(Canvas.GetLeft(designerItem) + designerItem.ActualWidth, minRight);
                        minBottom = Math.Max(Canvas.GetTop(designerItem) + designerItem.ActualHeight, minBottom);
                    }
                    else
                    {
                        //将起始点位置移至中心
                        minLeft = Math.Min(Canvas.GetLeft(designerItem) + designerItem.ActualWidth/2, minLeft);
                        minTop = Math.Min(Canvas.GetTop(designerItem) + designerItem.ActualHeight/2, minTop);
                        minRight = Math.Max(Canvas.GetLeft(designerItem) + designerItem.ActualWidth/2, minRight);
                        minBottom = Math.Max(Canvas.GetTop(designerItem) + designerItem.ActualHeight/2, minBottom);
                    }
                }

                // These lines keep the left bound at or above 0 and the right bound within
                // ActualWidth. Example in Boundary mode: a group from 10 to 190 in a list 200
                // wide, offset +30. Max(-10, 30) is 30, and 30 plus 190 exceeds 200, so the delta
                // becomes 10.
                deltaHorizontal = Math.Max(-minLeft, e.HorizontalChange);
                deltaVertical = Math.Max(-minTop, e.VerticalChange);
                //小于最小值时等于最小值
                if (deltaHorizontal + minRight > _parentContain.ActualWidth)
                    deltaHorizontal = _parentContain.ActualWidth - minRight;
                if (deltaVertical + minBottom > _parentContain.ActualHeight)
                    deltaVertical = _parentContain.ActualHeight - minBottom;
            }
            else
            {
                deltaHorizontal = e.HorizontalChange;
                deltaVertical = e.VerticalChange;
            }

            // Every selected container gets the same delta, so the group keeps its arrangement.
            foreach (object o in _selectedItems)
            {
                var item = o;
                var designerItem = _parentContain.ItemContainerGenerator.ContainerFromItem(item) as ContentControl;
                if (designerItem == null) continue;
                Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + deltaHorizontal);
                Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + deltaVertical);
            }
        }

        //滚动鼠标滚动轮 (the size is set as current value, keeping a binding of the item's Width/Height)
        private void MouseWheelManage(MouseWheelEventArgs e)
        {
            foreach (object o in _selectedItems)
            {
                var item = o;
                var designerItem = _parentContain.ItemContainerGenerator.ContainerFromItem(item) as ContentControl;
                if (designerItem == null) continue;
                // Wheel up grows each item by 10 and shifts it 5 up and left (not past 0), so it
                // grows around its centre. Example: width 100 at left 50 becomes width 110 at left
                // 45.
                if (e.Delta > 0)
                {
                    double left = Canvas.GetLeft(designerItem) - 5;
                    if (left < 0) left = 0;
                    double top = Canvas.GetTop(designerItem) - 5;
                    if (top < 0) top = 0;
                    Canvas.SetLeft(designerItem, left);
                    Canvas.SetTop(designerItem, top);
                    // Width grows only while the item still fits the list's width. If adding 10
                    // would reach ActualWidth, the width is capped at ActualWidth.
                    if (designerItem.Width + left + 5 <= _parentContain.ActualWidth)
                    {
                        if (designerItem.Width + 10 < _parentContain.ActualWidth)
                            designerItem.SetCurrentValue(FrameworkElement.WidthProperty, designerItem.Width + 10);
                        else designerItem.SetCurrentValue(FrameworkElement.WidthProperty, _parentContain.ActualWidth);
                    }
                    if (designerItem.Height + top + 5 <= _parentContain.ActualHeight)
                    {
                        if (designerItem.Height + 10 < _parentContain.ActualHeight)
                            designerItem.SetCurrentValue(FrameworkElement.HeightProperty, designerItem.Height + 10);
                        else designerItem.SetCurrentValue(FrameworkElement.HeightProperty, _parentContain.ActualHeight);
                    }
                }
                else
                {
                    // Wheel down shrinks by 10 and shifts 5 right or down to stay centred. It does
                    // this only while the size exceeds 15, so a shrink never takes a size to 5 or
                    // below.
                    if (designerItem.Width > 15)
                    {
                        Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + 5);
                        designerItem.SetCurrentValue(FrameworkElement.WidthProperty, designerItem.Width - 10);
                    }
                    if (designerItem.Height > 15)
                    {
                        Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + 5);
                        designerItem.SetCurrentValue(FrameworkElement.HeightProperty, designerItem.Height - 10);
                    }
                }
            }
            // Marking the event handled stops the same wheel turn from going further up the tree.
            e.Handled = true;
        }
    }
}
