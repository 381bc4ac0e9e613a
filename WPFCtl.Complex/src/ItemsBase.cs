/*
 * Base of the item rows of a TimelineBand (TimeMark, TimePoint): an ItemsControl whose items panel
 * (a CanvasBase) lays the items out along the band. Space is the row's thickness across the band.
 */
using System.Windows;
using System.Windows.Controls;

namespace WPFCtl.Complex
{
    public abstract class ItemsBase : ItemsControl
    {
        public static readonly DependencyProperty SpaceProperty = DependencyProperty.Register("Space",
            typeof(double), typeof(ItemsBase), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsArrange));

        public double Space
        {
            get { return (double)GetValue(SpaceProperty); }
            set { SetValue(SpaceProperty, value); }
        }
    }
}
