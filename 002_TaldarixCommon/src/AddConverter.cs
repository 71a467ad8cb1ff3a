/*
 * Multi-binding converter that adds the second bound value to the first. The first value's runtime
 * type (double, int, float or long) picks the arithmetic, and the second value is converted to
 * match. Any other first type gives null, and converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace Taldarix.Common
{
	public class AddConverter : IMultiValueConverter
	{

		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (values[0] is double left)
				return left + System.Convert.ToDouble(values[1]);
			else if (values[0] is int leftInt)
				return leftInt + System.Convert.ToInt32(values[1]);
			else if (values[0] is float leftFloat)
				return leftFloat + System.Convert.ToSingle(values[1]);
			else if (values[0] is long leftLong)
				return leftLong + System.Convert.ToInt64(values[1]);
			else return null;
		}
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

	}
}
