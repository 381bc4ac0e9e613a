/*
 * Resizes all selected items of the owning list together as this thumb is dragged, with the
 * thumb's VerticalAlignment and HorizontalAlignment choosing which edges move. Its DataContext
 * must be the decorated item, from which it reaches the owner's IsEditable flag and the list's
 * SelectedItems by reflection. Each drag step first measures the group's bounding box and the
 * smallest shrink room of any item. It then applies one clamped delta to every item, so the whole
 * group changes size by the same amount.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WPFCtl.Simple;

namespace WPFCtl.Complex
{
    /// <summary>
    /// Thumb for resizing the selected items
    /// </summary>
    public class DesignResizeThumb : Thumb
    {
        private double _angle;
        private Point _transformOrigin;
        private IList _selectedItems;
        private ItemsControl _parentContain;

        /// <summary>
        /// In Boundary mode the resized group also stays within the list's ActualWidth and
        /// ActualHeight. Any other mode only keeps items at or above their minimum size.
        /// </summary>
        public static readonly DependencyProperty MoveDistrictModeProperty;

        static DesignResizeThumb()
        {
            MoveDistrictModeProperty = DependencyProperty.Register("MoveDistrictMode", typeof (MoveDistrictModes),
                typeof (DesignResizeThumb));
            DefaultStyleKeyProperty.OverrideMetadata(typeof (DesignResizeThumb),
                new FrameworkPropertyMetadata(typeof (DesignResizeThumb)));
        }

        public DesignResizeThumb()
        {
            DataContextChanged += ResizeThumbDataContextChanged;
            DragDelta += ResizeThumb_DragDelta;
        }

        #region 属性

        /// <summary>
        /// 移动方式
        /// </summary>
        public MoveDistrictModes MoveDistrictMode
        {
            get { return (MoveDistrictModes) GetValue(MoveDistrictModeProperty); }
            set { SetValue(MoveDistrictModeProperty, value); }
        }

        #endregion

        #region 相关方法

        private void ResizeThumbDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each new DataContext that is a FrameworkElement gets a SizeChanged handler, which
            // turns an automatic size into a fixed one.
            var element = DataContext as FrameworkElement;
            if (element != null) element.SizeChanged += element_SizeChanged;
        }

        private void element_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // An automatic Width or Height reads as NaN, so arithmetic on it (the wheel resize in
            // DesignerMoveHelper, for example) would give NaN. Copying the measured size in avoids
            // that.
            var fe = sender as FrameworkElement;
            if (fe != null && Double.IsNaN(fe.Width)) fe.Width = fe.ActualWidth;
            if (fe != null && Double.IsNaN(fe.Height)) fe.Height = fe.ActualHeight;
        }

        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Without an editable owner and its selection list there is nothing to resize, and the
            // event is left unhandled.
            if (!InitUseData()) return;

            var designerLeft = double.MaxValue;
            var designerTop = double.MaxValue;
            var designerWidth = double.MaxValue;
            var designerHeight = double.MaxValue;
            var designerRight = double.MinValue;
            var designerBottom = double.MinValue;

            foreach (object o in _selectedItems)
            {
                var item = o;
                var designerItem = _parentContain.ItemContainerGenerator.ContainerFromItem(item) as ContentControl;
                if (designerItem == null) continue;
                designerLeft = Math.Min(Canvas.GetLeft(designerItem), designerLeft);
                designerTop = Math.Min(Canvas.GetTop(designerItem), designerTop);
                // The shrink room is the smallest ActualHeight minus MinHeight in the group, so
                // one shared delta can't push any item below its minimum.
                designerHeight = Math.Min(designerHeight, designerItem.ActualHeight - designerItem.MinHeight);
                designerWidth = Math.Min(designerWidth, designerItem.ActualWidth - designerItem.MinWidth);
                designerRight = Math.Max(Canvas.GetLeft(designerItem) + designerItem.ActualWidth, designerRight);
                designerBottom = Math.Max(Canvas.GetTop(designerItem) + designerItem.ActualHeight, designerBottom);
            }


            foreach (object o in _selectedItems)
            {
                var item = o;
                var designerItem = _parentContain.ItemContainerGenerator.ContainerFromItem(item) as ContentControl;
                if (designerItem == null) continue;
                // Both deltas count how much an item shrinks; a negative value grows it.
                double deltaVertical;
                // A thumb aligned Center or Stretch matches no case, so that axis is left
                // unchanged.
                switch (VerticalAlignment)
                {
                    case VerticalAlignment.Bottom:
                        if (MoveDistrictMode == MoveDistrictModes.Boundary)
                        {
                            // Dragging the bottom edge down gives a positive change, which is
                            // negated into growth. Example: change 20, group bottom 290, list
                            // height 300. Delta starts at -20, growth of 20 exceeds the 10 left,
                            // so delta becomes -10 and each item grows by 10.
                            deltaVertical = Math.Min(-e.VerticalChange, designerHeight);
                            if (-deltaVertical > _parentContain.ActualHeight - designerBottom)
                                deltaVertical = -(_parentContain.ActualHeight - designerBottom);
                        }
                        else
                        {
                            deltaVertical = Math.Min(-e.VerticalChange, designerHeight);
                        }
                        designerItem.Height = designerItem.ActualHeight - deltaVertical;
                        break;
                    case VerticalAlignment.Top:
                        if (MoveDistrictMode == MoveDistrictModes.Boundary)
                        {
                            // Top moves by the delta while height shrinks by it, so the bottom
                            // edge stays in place. The Max with -designerTop stops the group at 0:
                            // top 5 and change -12 give delta -5, so each item moves up 5 and
                            // grows 5.
                            deltaVertical = Math.Min(Math.Max(-designerTop, e.VerticalChange), designerHeight);
                        }
                        else
                        {
                            deltaVertical = Math.Min(e.VerticalChange, designerHeight);
                        }
                        Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + deltaVertical);
                        designerItem.Height = designerItem.ActualHeight - deltaVertical;
                        break;
                }

                double deltaHorizontal;
                switch (HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        if (MoveDistrictMode == MoveDistrictModes.Boundary)
                        {
                            // Mirrors the Top case horizontally and stops the group's left edge at
                            // 0.
                            deltaHorizontal = Math.Min(Math.Max(-designerLeft, e.HorizontalChange), designerWidth);
                        }
                        else
                        {
                            deltaHorizontal = Math.Min(e.HorizontalChange, designerWidth);
                        }
                        Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + deltaHorizontal);
                        designerItem.Width = designerItem.ActualWidth - deltaHorizontal;
                        break;
                    case HorizontalAlignment.Right:
                        if (MoveDistrictMode == MoveDistrictModes.Boundary)
                        {
                            // Mirrors the Bottom case and limits growth to the space between the
                            // group's right edge and the list's ActualWidth.
                            deltaHorizontal = Math.Min(-e.HorizontalChange, designerWidth);
                            if (-deltaHorizontal > _parentContain.ActualWidth - designerRight)
                                deltaHorizontal = -(_parentContain.ActualWidth - designerRight);
                        }
                        else
                        {
                            deltaHorizontal = Math.Min(-e.HorizontalChange, designerWidth);
                        }
                        designerItem.Width = designerItem.ActualWidth - deltaHorizontal;
                        break;
                }
            }
            e.Handled = true;
        }

        private bool InitUseData()
        {
            var designerItem = DataContext as FrameworkElement;
            if (designerItem == null) return false;
            // Names are resolved at run time, so any DataContext exposing ParentControl and
            // ParentContain works, as DesignBoxItem does. A missing name makes the method return
            // false.
            PropertyInfo pinfController = designerItem.GetType().GetProperty("ParentControl");
            if (pinfController == null) return false;
            object controller = pinfController.GetValue(designerItem, null);
            PropertyInfo boolEditable = controller.GetType().GetProperty("IsEditable");
            // A false IsEditable blocks the resize here outright, unlike in DesignerMoveHelper.
            if (boolEditable == null || Equals(boolEditable.GetValue(controller, null), false)) return false;
            PropertyInfo parentContain = designerItem.GetType().GetProperty("ParentContain");
            if (parentContain == null) return false;
            object itemsControl = parentContain.GetValue(designerItem, null);
            PropertyInfo pinf = itemsControl.GetType().GetProperty("SelectedItems");
            if (pinf == null) return false;
            _selectedItems = (IList) pinf.GetValue(itemsControl, null);
            _parentContain = itemsControl as ItemsControl;
            return true;
        }

        #endregion
    }
}
