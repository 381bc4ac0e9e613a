/*
 * An items control for single instants. Each item that is not already a TimePointItem is wrapped
 * in a new TimePointItem container, ItemContainerStyle is declared to target TimePointItem, and
 * the default style is keyed to TimePoint.
 */
using System.Windows;
using System.Windows.Controls;

namespace WPFCtl.Complex
{
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(TimePointItem))]
    public class TimePoint : ItemsBase
    {
        static TimePoint()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimePoint), new FrameworkPropertyMetadata(typeof(TimePoint)));
        }

        #region Override

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TimePointItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TimePointItem;
        }
        #endregion

        public TimePoint()
        {
        }

    }
}
