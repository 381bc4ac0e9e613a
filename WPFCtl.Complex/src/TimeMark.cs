/*
 * An items control for time spans. Each item that is not already a TimeMarkItem is wrapped in a
 * new TimeMarkItem container, ItemContainerStyle is declared to target TimeMarkItem, and the
 * default style is keyed to TimeMark.
 */
using System.Windows;
using System.Windows.Controls;

namespace WPFCtl.Complex
{   
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(TimeMarkItem))]
    public class TimeMark : ItemsBase
    {
        static TimeMark()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeMark), new FrameworkPropertyMetadata(typeof(TimeMark)));
        }

        #region Override
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TimeMarkItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TimeMarkItem;
        }
        #endregion

        public TimeMark()
        {
        }
    }
}
