/*
 * Shows N/A for a NaN double and passes every other value through unchanged; the bound value must
 * be a boxed double or the cast throws.
 */
using System;
using System.Windows.Data;

namespace Taldarix.Common
{
	public class DoubleToNAConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return double.IsNaN((double)value) ? "N/A" : value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
