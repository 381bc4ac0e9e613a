/*
 * Converts a boolean to a WPF Visibility for bindings and back: true shows the element, false
 * hides it, and ConvertBack gives false for Hidden or Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace BrilaVia
{
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    public class BoolToVisConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool? n = value as bool?;
            if (n != null)
            {
                if (n == true)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
            // Unlike the inverse converter, null or a non-boolean value leaves the element Visible
            // rather than Hidden.
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility result;
            // A string that is not a Visibility name leaves result at Visible, the enum default,
            // so ConvertBack then returns true.
            Enum.TryParse(value.ToString(), out result);
            switch (result)
            {
                case Visibility.Collapsed:
                    return false;
                case Visibility.Hidden:
                    return false;
                case Visibility.Visible:
                    return true;
            }
            return false;
        }
    }
}
