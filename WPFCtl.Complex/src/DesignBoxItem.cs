/*
 * Acts as the container a DesignBox creates for each item and positions it on the canvas through
 * PointX and PointY. These are two-way bindable dependency properties whose callbacks write
 * Canvas.Left and Canvas.Top, and changes to Left and Top are fed back into them. When its
 * template is applied, the item finds its DesignBox and attaches a DesignerMoveHelper using the
 * box's MoveDistrictMode. Mouse presses update the box's selection before the helper starts a
 * drag.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFCtl.Common;
using WPFCtl.Simple;

namespace WPFCtl.Complex
{
    [TemplatePart(Name = "PART_RotateDecorator", Type = typeof(Control))]
    public class DesignBoxItem : ListBoxItem
    {
        public static readonly DependencyProperty PointXProperty;
        public static readonly DependencyProperty PointYProperty;
        private DesignBox _parentBox;

        static DesignBoxItem()
        {
            PointXProperty = DependencyProperty.Register("PointX",
                typeof (double), typeof (DesignBoxItem), new FrameworkPropertyMetadata(double.Epsilon, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PointXChanged));
            PointYProperty = DependencyProperty.Register("PointY", typeof (double), typeof (DesignBoxItem),
                new FrameworkPropertyMetadata(double.Epsilon, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PointYChanged)); 
            DefaultStyleKeyProperty.OverrideMetadata(typeof (DesignBoxItem),
                new FrameworkPropertyMetadata(typeof (DesignBoxItem)));
        }

        public DesignBoxItem()
        {
            Focusable = false;
            // A move on the canvas (DesignerMoveHelper) becomes the item's point, keeping its binding.
            DependencyPropertyDescriptor.FromProperty(Canvas.LeftProperty, typeof(DesignBoxItem))
                .AddValueChanged(this, (sender, e) => SetCurrentValue(PointXProperty, Canvas.GetLeft(this)));
            DependencyPropertyDescriptor.FromProperty(Canvas.TopProperty, typeof(DesignBoxItem))
                .AddValueChanged(this, (sender, e) => SetCurrentValue(PointYProperty, Canvas.GetTop(this)));
        }

        public double PointX
        {
            get { return (double) GetValue(PointXProperty); }
            set { SetValue(PointXProperty, value); }
        }

        /// <summary>
        /// Together with the Canvas.Left listener in the constructor this forms a cycle. It ends
        /// after one step because writing back the unchanged value raises no further change.
        /// </summary>
        private static void PointXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Canvas.SetLeft((UIElement) d, (double) e.NewValue);
        }

        public double PointY
        {
            get { return (double) GetValue(PointYProperty); }
            set { SetValue(PointYProperty, value); }
        }

        public static void PointYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Canvas.SetTop((UIElement) d, (double) e.NewValue);
        }

        public DesignerMoveHelper DesignerMove { get; set; }

        /// <summary>
        /// ParentControl and ParentContain both return the owning DesignBox. DesignerMoveHelper and
        /// DesignResizeThumb find them by reflection under these exact names, so renaming either
        /// makes their lookups return false and disables moving and resizing.
        /// </summary>
        public object ParentControl
        {
            get { return _parentBox; }
        }

        public object ParentContain
        {
            get { return _parentBox; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The box's MoveDistrictMode is read once here and kept by the helper in a readonly
            // field. Changing the box's mode later doesn't reach this item until its template is
            // applied again.
            _parentBox = this.GetParentElement<DesignBox>();
            DesignerMove = new DesignerMoveHelper(this, _parentBox.MoveDistrictMode, true);
        }

        private void _parentBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var left = Canvas.GetLeft(this);
            var top = Canvas.GetTop(this);
            if (e.PreviousSize.Height != 0 && e.PreviousSize.Width != 0)
            {
                var offsetWidth = e.NewSize.Width - e.PreviousSize.Width;
                var offsetHeight = e.NewSize.Height - e.PreviousSize.Height;
                if (left <= Math.Abs(offsetWidth) && offsetWidth < 0)
                {
                    Canvas.SetLeft(this, 0);
                }
                else
                {
                    Canvas.SetLeft(this, left + offsetWidth/2);
                }

                if (top <= Math.Abs(offsetHeight) && offsetHeight < 0)
                {
                    Canvas.SetTop(this, 0);
                }
                else
                {
                    Canvas.SetTop(this, top + offsetHeight/2);
                }
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            // Until the template is applied there is no box to update, so the press is ignored.
            if (_parentBox == null) return;
            // Ctrl or Shift toggles only this item and leaves the rest of the selection alone.
            if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0)
            {
                IsSelected = !IsSelected;
            }
            else
            {
                // A plain click on an unselected item makes it the only selection. A plain click
                // on an already selected item keeps the group, so the drag that follows moves
                // every selected item.
                if (!IsSelected)
                {
                    _parentBox.DeselectAll();
                    IsSelected = true;
                }
            }
        }
    }
}
