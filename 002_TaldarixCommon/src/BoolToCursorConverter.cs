/*
 * Shows the normal arrow cursor when the bound flag is true and the wait cursor when it is false;
 * a null or non-bool value fails the cast and throws.
 */
using System;
using System.Windows.Data;
using System.Windows.Input;

namespace Taldarix.Common
{
	public class BoolToCursorConverter : IValueConverter
	{
		//Convert bool passed from binding to cursor
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return (bool)value ? Cursors.Arrow : Cursors.Wait;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
