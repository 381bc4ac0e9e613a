/*
 * Value converters that turn a StepChange into a negative offset for the second, third or fourth
 * step: StepSize minus BorderWidth, negated and multiplied by 1, 2 or 3. When BorderWidth is
 * within Double.Epsilon of zero, the plain StepSize is used. A null input returns 0. All three
 * work one way only, and ConvertBack throws.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;
using System.Globalization;

namespace WPFCtl.Simple
{ 
    public class StepToMoveConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// For example, a StepSize of 20 with a BorderWidth of 2 gives -18, and with a BorderWidth
        /// of 0 gives -20.
        /// </summary>
        public object Convert(object obj, Type type, object parameter, CultureInfo culture)
        {
            // The cast below throws for any non-null value that is not a StepChange.
            if (obj == null) return 0;
            var stepChange = (StepChange)obj;

            if (Math.Abs(stepChange.BorderWidth - 0) < Double.Epsilon)
                return -stepChange.StepSize;
            return -stepChange.StepSize + stepChange.BorderWidth;
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    public class StepToPressedConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Twice the single-step offset: 20 and 2 give -36.
        /// </summary>
        public object Convert(object obj, Type type, object parameter, CultureInfo culture)
        {
            if (obj == null) return 0;
            var stepChange = (StepChange)obj;

            if (Math.Abs(stepChange.BorderWidth - 0) < Double.Epsilon)
                return -stepChange.StepSize * 2;
            return (-stepChange.StepSize + stepChange.BorderWidth) * 2;
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    public class StepToEnabledConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Three times the single-step offset: 20 and 2 give -54.
        /// </summary>
        public object Convert(object obj, Type type, object parameter, CultureInfo culture)
        {
            if (obj == null) return 0;
            var stepChange = (StepChange)obj;

            if (Math.Abs(stepChange.BorderWidth - 0) < Double.Epsilon)
                return -stepChange.StepSize * 3;
            return (-stepChange.StepSize + stepChange.BorderWidth) * 3;
        }

        /// <summary>
        /// Only one-way bindings can use this converter.
        /// </summary>
        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }  
}
