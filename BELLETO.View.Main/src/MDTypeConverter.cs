/*
 * Maps an MDTypes value to a Visibility: Visible only for MD3x3, and Collapsed for MD2x2 and any
 * other value. Conversion is one-way only, and ConvertBack throws NotSupportedException.
 */
using System;
using System.Windows.Data;
using System.Windows;
using BELLETO.Model.Data;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 电视墙编辑器类型转换器
    /// </summary>
    public class MDTypeConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            // The value must be a non-null MDTypes, because unboxing null throws
            // NullReferenceException.
            switch ((MDTypes)value)
            {
                case MDTypes.MD3x3:
                    return System.Windows.Visibility.Visible;
                case MDTypes.MD2x2:
                default:
                    break;
            }

            return System.Windows.Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
