/*
 * A ContentControl that carries one instant in PointDateTime. TimePointCanvas reads that value to
 * place the item along the axis relative to CurrentDateTime. The default style is looked up under
 * the TimePointItem type.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace WPFCtl.Complex
{
    public class TimePointItem : ContentControl
    {        
        public static readonly DependencyProperty PointDateTimeProperty;

        static TimePointItem()
        {
            // With the DateTime.MaxValue default, an unset item's offset from CurrentDateTime is
            // the full gap up to DateTime.MaxValue, not zero. The property binds two-way by
            // default.
            TimePointItem.PointDateTimeProperty = DependencyProperty.Register("PointDateTime",
                                                                                          typeof(DateTime),
                                                                                          typeof(TimePointItem),
                                                                                          new FrameworkPropertyMetadata(
                                                                                              DateTime.MaxValue,
                                                                                              FrameworkPropertyMetadataOptions
                                                                                                  .BindsTwoWayByDefault,
                                                                                              new PropertyChangedCallback(
                                                                                                  PointDateTimeChanged))
                                                                                          );
            Control.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(TimePointItem),
                new FrameworkPropertyMetadata(typeof(TimePointItem))
                );
            
        }

        /// <summary>
        /// DateTimeConverter lets XAML give the point as a date-time string.
        /// </summary>
        [TypeConverter(typeof(DateTimeConverter))]
        public DateTime PointDateTime
        {
            get
            {
                return (DateTime)GetValue(TimePointItem.PointDateTimeProperty);
            }
            set
            {
                SetValue(TimePointItem.PointDateTimeProperty, value);
            }
        }
        private static void PointDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }
    }
}
