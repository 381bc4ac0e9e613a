/*
 * Maps a ConfigStatusTypes value to a Visibility for bindings, showing an element only for the Add
 * status. Default, History, any other status and null all give Collapsed. Conversion is one-way
 * only, and ConvertBack throws NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BELLETO.ViewModel.Base;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 电视墙解码器编辑器值转换器
    /// </summary>
    public class MultiDecoderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return Visibility.Collapsed;

            // The value must unbox to ConfigStatusTypes; a string or other unrelated type fails
            // this cast.
            switch ((ConfigStatusTypes)value)
            {
                case ConfigStatusTypes.Add:
                    return Visibility.Visible;
                case ConfigStatusTypes.Normal:
                case ConfigStatusTypes.History:
                default:
                    break;
            }

            return Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType,object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
