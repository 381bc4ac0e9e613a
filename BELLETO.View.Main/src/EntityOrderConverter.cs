/*
 * Converter that maps an EntityOrderTypes value to and from a true/false match against the binding
 * parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public class EntityOrderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns true when the enum name of value equals the parameter text.
            return parameter.ToString().Equals(System.Enum.GetName(typeof(EntityOrderTypes), value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            EntityOrderTypes tmp;
            // Ignores the incoming value and returns the parameter parsed as the enum; a failed
            // parse leaves the default value.
            System.Enum.TryParse(parameter.ToString(), out tmp);
            return tmp;
        }
    }
}
