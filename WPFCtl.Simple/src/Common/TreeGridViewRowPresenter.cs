/*
 * The row presenter of a tree-list row: a GridViewRowPresenter whose first cell starts after an
 * indent (FirstColumnIndent, the row's depth) and the row's expander; the expander is shown as the
 * last visual child, after the cells.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WPFCtl.Common
{
    /// <summary>
    /// The cells are the base presenter's visual children 0 to n-1. When an expander is set, it is
    /// one more child at index n, which is why VisualChildrenCount and GetVisualChild are
    /// overridden together.
    /// </summary>
    public class TreeGridViewRowPresenter : GridViewRowPresenter
    {
        /// <summary>
        /// Pixels left blank before the expander. AffectsMeasure makes a change of depth measure
        /// the row again, so its wider size is reported.
        /// </summary>
        public static readonly DependencyProperty FirstColumnIndentProperty = DependencyProperty.Register(
            "FirstColumnIndent", typeof(double), typeof(TreeGridViewRowPresenter),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty ExpanderProperty = DependencyProperty.Register(
            "Expander", typeof(UIElement), typeof(TreeGridViewRowPresenter),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, ExpanderChanged));

        public double FirstColumnIndent
        {
            get { return (double)GetValue(FirstColumnIndentProperty); }
            set { SetValue(FirstColumnIndentProperty, value); }
        }

        public UIElement Expander
        {
            get { return (UIElement)GetValue(ExpanderProperty); }
            set { SetValue(ExpanderProperty, value); }
        }

        /// <summary>The toggle button of the expander: the expander itself or the first one inside it.</summary>
        public ToggleButton ExpanderButton
        {
            // With no expander, FindFirstVisualChild is called on null and returns null, so the
            // property is null instead of throwing.
            get { return Expander as ToggleButton ?? Expander.FindFirstVisualChild<ToggleButton>(); }
        }

        private static void ExpanderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = (TreeGridViewRowPresenter)d;
            // Moves the element between visual parents so that the new expander renders and takes
            // input as this presenter's child.
            presenter.RemoveVisualChild(e.OldValue as UIElement);
            presenter.AddVisualChild(e.NewValue as UIElement);
        }

        private double FirstCellOffset
        {
            // The x at which the first cell starts: an indent of 32 with an expander measured 16
            // wide gives 48.
            get { return FirstColumnIndent + (Expander == null ? 0 : Expander.DesiredSize.Width); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var size = base.MeasureOverride(constraint);
            // The indent is added to the cells' width even without an expander.
            if (Expander == null) return new Size(size.Width + FirstColumnIndent, size.Height);
            // The expander is measured with the full constraint. The row takes whichever is
            // taller, the cells or the expander.
            Expander.Measure(constraint);
            return new Size(size.Width + FirstCellOffset, Math.Max(size.Height, Expander.DesiredSize.Height));
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var size = base.ArrangeOverride(arrangeSize);
            // With no columns there is no first cell to shift, so the base arrangement stands.
            if (Columns == null || Columns.Count == 0) return size;
            if (Expander != null)
                Expander.Arrange(new Rect(FirstColumnIndent, 0, Expander.DesiredSize.Width, arrangeSize.Height));
            // The first cell moves right past the indent and the expander, within its column's width.
            var firstCell = base.VisualChildrenCount > 0 ? base.GetVisualChild(0) as UIElement : null;
            if (firstCell != null)
            {
                // The cell keeps to its column: a column 100 wide at offset 48 leaves 52, and an
                // offset of 120 clamps to 0.
                double width = Math.Max(0, Columns[0].ActualWidth - FirstCellOffset);
                // Arranging again after the base call replaces the place the base gave this cell.
                firstCell.Arrange(new Rect(FirstCellOffset, 0, width, arrangeSize.Height));
            }
            return size;
        }

        protected override int VisualChildrenCount
        {
            // Counts the expander after the cells.
            get { return base.VisualChildrenCount + (Expander == null ? 0 : 1); }
        }

        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            // The index just past the last cell is the expander's; any other index goes to the
            // base.
            if (Expander != null && index == base.VisualChildrenCount) return Expander;
            return base.GetVisualChild(index);
        }
    }
}
