/*
 * Turns an integer nesting depth into indentation. Without a parameter it returns a left-only
 * Thickness of 19 per level. With a parameter it returns a plain number, the depth times the
 * parsed parameter, or 0 if parsing fails.
 */
namespace WPFCtl.Simple
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;

	public class LevelToIndentConverter : IValueConverter
	{
		private const double CIndentSize = 19.0;

		public object Convert(object o, Type type, object parameter, CultureInfo culture)
		{
			if (parameter != null)
			{
				double size;
				double.TryParse(parameter.ToString(), out size);
				return (int)o * size;
			}
			else
			{
				return new Thickness((int)o * CIndentSize, 0, 0, 0);
			}
		}

		public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
