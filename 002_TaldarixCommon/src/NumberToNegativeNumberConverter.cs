/*
 * Negates a bound double, int, float or long and keeps its type, giving null for any other value;
 * negating int.MinValue or long.MinValue wraps to the same value in the default unchecked context.
 */
using System;
using System.Windows.Data;

namespace Taldarix.Common
{
	public class NumberToNegativeNumberConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is double d) return -d;
			else if (value is int i) return -i;
			else if (value is float f) return -f;
			else if(value is long l) return -l;
			else return null;

		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
