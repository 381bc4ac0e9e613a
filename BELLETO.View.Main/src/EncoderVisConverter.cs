/*
 * Value converter that shows a bound item only when it is an Entity of the video encoder type.
 */
using System;
using System.Windows;
using System.Windows.Data;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public class EncoderVisConverter : IValueConverter
    {
        /// <summary>
        /// The value must be an Entity, because a null result from the as-cast is dereferenced
        /// directly; every other entity type collapses.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Entity item = value as Entity;

            if (item.EntityType != BELLETO.Model.ISDK.EntityTypes.Encoder)
            {
                return Visibility.Collapsed;
            }
            else
                return Visibility.Visible;
        }

        /// <summary>
        /// One-way only: converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
