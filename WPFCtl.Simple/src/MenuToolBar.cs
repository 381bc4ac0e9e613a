/*
 * Shows items as a single row of toggle buttons in a scroll viewer, with left and right arrow
 * buttons and only one item checked at a time. Each generated container has its Checked event
 * wired to ItemChecked, which unchecks the others and scrolls the new choice into view. On every
 * scroll change, items cut off at the right edge are hidden. The same pass sets BackMargin from
 * the widths of the items it counts, shows or hides the arrows, and enables them from the scroll
 * position. Resizing the viewer brings the checked item back into view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WPFCtl.Common;
namespace WPFCtl.Simple
{
    [TemplatePart(Name = "PART_GotoLeft", Type = typeof(Button))]
    [TemplatePart(Name = "PART_GotoRight", Type = typeof(Button))]
    [TemplatePart(Name = "PART_ScrollContainer", Type = typeof(ScrollViewer))]
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(SerialRadioButton))]
    public class MenuToolBar : ItemsControl
    {
        #region Fields
        private Button _partGotoLeft;
        private Button _partGotoRight;
        private ScrollViewer _partScrollContainer;
        /// <summary>
        /// Computed on each scroll change and exposed read-only through the private setter. It
        /// binds two-way by default, so templates can bind to it without naming a mode.
        /// </summary>
        public static readonly DependencyProperty BackMarginProperty;
        #endregion

        static MenuToolBar()
        {
            BackMarginProperty = DependencyProperty.Register("BackMargin", typeof(Thickness), typeof(MenuToolBar),
                new FrameworkPropertyMetadata(new Thickness(0), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuToolBar),
                new FrameworkPropertyMetadata(typeof(MenuToolBar)));
        }

        public Thickness BackMargin
        {
            get { return (Thickness)GetValue(BackMarginProperty); }
            private set { SetValue(BackMarginProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            this._partScrollContainer = Template.FindName("PART_ScrollContainer", this) as ScrollViewer;

            if (_partScrollContainer != null)
            {
                // Turns on item-based (logical) scrolling, so the arrows and offsets move by item
                // where the panel supports it.
                _partScrollContainer.CanContentScroll = true;
                _partScrollContainer.ScrollChanged += ScrollContainerScrollChanged;
                _partScrollContainer.SizeChanged += PartScrollContainerSizeChanged;
            }

            this._partGotoLeft = Template.FindName("PART_GotoLeft", this) as Button;
            if (_partGotoLeft != null)
            {
                _partGotoLeft.Click += GotoLeftClick;
            }
            this._partGotoRight = Template.FindName("PART_GotoRight", this) as Button;
            if (_partGotoRight != null)
            {
                _partGotoRight.Click += GotoRightClick;
            }

            base.OnApplyTemplate();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            var srb = new SerialRadioButton();
            // Every generated container reports its checks here, which is how single selection is
            // enforced.
            srb.Checked += ItemChecked;
            return srb;
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Subscribes again every time this is asked about an item that already has a
            // container, removing any earlier subscription first so each button has one handler.
            if (ItemContainerGenerator.ContainerFromItem(item) is ToggleButton tb)
            {
                tb.Checked -= ItemChecked;
                tb.Checked += ItemChecked;
            }
            return base.IsItemItsOwnContainerOverride(item);
        }

        private void ScrollContainerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (Items == null || Items.Count == 0)
                return;

            //设置背景的偏移量
            double backMargin = 0;
            foreach (var item in Items)
            {
                if (ItemContainerGenerator.ContainerFromItem(item) is FrameworkElement tb)
                {
                    // Takes the viewer's right edge and expresses it in the item's own
                    // coordinates.
                    var parentPoint = new Point(_partScrollContainer.ActualWidth,
                        0);
                    var itemPoint = _partScrollContainer.TranslatePoint(parentPoint, tb);

                    // Example: viewer 300 wide and an item starting at x = 250 and 80 wide
                    // translates to X = 50, which is less than 80, so the item is Hidden. Hidden
                    // keeps its layout space, unlike Collapsed.
                    tb.Visibility = itemPoint.X >= tb.ActualWidth ? Visibility.Visible : Visibility.Hidden;

                    // Counts an item's width only if its visibility equals the toolbar's own and
                    // its index is at least the current horizontal offset.
                    if ((tb.Visibility == Visibility) && (Items.IndexOf(item) >= _partScrollContainer.HorizontalOffset))
                    {
                        backMargin += tb.ActualWidth;
                    }
                }
            }

            // No horizontal scroll bar means everything fits, so the arrows are collapsed.
            if (_partScrollContainer.ComputedHorizontalScrollBarVisibility != Visibility.Visible)
            {
                if (_partGotoLeft != null) _partGotoLeft.Visibility = Visibility.Collapsed;
                if (_partGotoRight != null) _partGotoRight.Visibility = Visibility.Collapsed;
                BackMargin = new Thickness(backMargin, 0, 0, 0);
            }
            else
            {
                if (_partGotoLeft != null) _partGotoLeft.Visibility = Visibility.Visible;
                if (_partGotoRight != null) _partGotoRight.Visibility = Visibility.Visible;
                // When scrolling is possible, the right margin is set to -1 and the arrows are
                // shown.
                BackMargin = new Thickness(backMargin, 0, -1, 0);
            }



            // Null when the last item has no generated container yet. The right arrow then stays
            // enabled.
            var end = ItemContainerGenerator.ContainerFromItem(Items[Items.Count - 1]) as FrameworkElement;

            // The left arrow works only once the view has moved away from the start.
            if (_partGotoLeft != null)
                _partGotoLeft.IsEnabled = _partScrollContainer.HorizontalOffset != 0.0 ? true : false;
            if (_partGotoRight == null)
                return;
            // The right arrow is disabled once the last item passes the visibility test above.
            if ((end != null) && (end.Visibility == Visibility.Visible))
            {
                _partGotoRight.IsEnabled = false;
                return;
            }
            _partGotoRight.IsEnabled = true;
        }
        private void GotoLeftClick(object sender, RoutedEventArgs e)
        {
            if (_partScrollContainer != null)
            {
                _partScrollContainer.LineLeft();
            }
        }
        private void GotoRightClick(object sender, RoutedEventArgs e)
        {
            if (_partScrollContainer != null)
            {
                _partScrollContainer.LineRight();
            }
        }
        private void ItemChecked(object sender, RoutedEventArgs e)
        {
            // Unchecks every other toggle container so that exactly the sender stays checked.
            foreach (var item in Items)
            {
                var itemContainer = ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                if ((itemContainer is ToggleButton) && !Equals(itemContainer, sender))
                {
                    (itemContainer as ToggleButton).IsChecked = false;
                }
            }
            var tb = sender as ToggleButton;
            // Scrolls the newly checked item into view, which raises ScrollChanged and
            // recalculates the arrows and BackMargin.
            tb?.BringIntoView();
        }

        private void PartScrollContainerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            foreach (var item in Items)
            {
                var itemContainer = ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                var tb = itemContainer as ToggleButton;
                // IsChecked can be null for three-state buttons, so only a definite true is
                // brought into view after a resize.
                if (tb != null && tb.IsChecked != null && tb.IsChecked.Value)
                {
                    tb.BringIntoView();
                }
            }
        }

    }
}
