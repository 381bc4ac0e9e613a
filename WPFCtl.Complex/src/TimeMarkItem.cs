/*
 * A ContentControl that carries a time span in StartDateTime and EndDateTime. TimeMarkCanvas sizes
 * the item from End minus Start and places its start edge relative to CurrentDateTime. Both are
 * dependency properties that bind two-way by default and accept strings in XAML through
 * DateTimeConverter.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace WPFCtl.Complex
{
    public class TimeMarkItem : ContentControl
    {
        /// <summary>
        /// Assigned in the static constructor, which runs before any instance exists, so the
        /// property wrappers always find them registered.
        /// </summary>
        public static readonly DependencyProperty StartDateTimeProperty;
        public static readonly DependencyProperty EndDateTimeProperty;

        [TypeConverter(typeof(DateTimeConverter))]
        public DateTime StartDateTime
        {
            get
            {
                return (DateTime)GetValue(TimeMarkItem.StartDateTimeProperty);
            }
            set
            {
                SetValue(TimeMarkItem.StartDateTimeProperty, value);
            }
        }

        [TypeConverter(typeof(DateTimeConverter))]
        public DateTime EndDateTime
        {
            get
            {
                return (DateTime)GetValue(TimeMarkItem.EndDateTimeProperty);
            }
            set
            {
                SetValue(TimeMarkItem.EndDateTimeProperty, value);
            }
        }

        static TimeMarkItem()
        {
            // The defaults run from DateTime.MinValue to DateTime.MaxValue, so an item with
            // neither end set covers the whole DateTime range. Nothing here requires Start to
            // precede End; in TimeMarkCanvas, Math.Max(3, …) turns any computed length under 3
            // pixels into 3.
            TimeMarkItem.StartDateTimeProperty = DependencyProperty.Register("StartDateTime",
                                                                                         typeof(DateTime),
                                                                                         typeof(TimeMarkItem),
                                                                                         new FrameworkPropertyMetadata(
                                                                                             DateTime.MinValue,
                                                                                             FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                                             new PropertyChangedCallback(
                                                                                                 StartDateTimeChanged))
                                                                                         );
            TimeMarkItem.EndDateTimeProperty = DependencyProperty.Register("EndDateTime",
                                                                                       typeof(DateTime),
                                                                                       typeof(TimeMarkItem),
                                                                                       new FrameworkPropertyMetadata(
                                                                                           DateTime.MaxValue,
                                                                                           FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                                           new PropertyChangedCallback(
                                                                                               EndDateTimeChanged))
                                                                                       );
            
            // Makes each item look up its implicit theme style under the TimeMarkItem type instead
            // of ContentControl, so items without an ItemContainerStyle still get the TimeMarkItem
            // style.
            Control.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(TimeMarkItem),
                new FrameworkPropertyMetadata(typeof(TimeMarkItem))
                );
        }

        static void StartDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        static void EndDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
