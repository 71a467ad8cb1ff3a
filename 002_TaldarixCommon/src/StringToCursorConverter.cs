/*
 * Turns a bound cursor name into a WPF Cursor through the framework's CursorConverter. Only a null
 * value is mapped to the arrow cursor here. Every other value goes straight to
 * CursorConverter.ConvertFrom, so that converter's handling of unknown names and wrong types
 * applies unchanged.
 */
using System;
using System.Windows.Data;
using System.Windows.Input;

namespace Taldarix.Common
{
	public class StringToCursorConverter : IValueConverter
	{
		//Convert string passed from binding to cursor
		//This converter uses Microsoft .NET CursorConverter()
		//If type mismatch throws a NotSupportedException. If string can't be converted, while Win 10, the infinity
		//wait cursor is provided. for the moment we will use the Arrow cursor is we attempt to convert a bad cursor name
		//into a cursor object.
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value == null ? Cursors.Arrow : (Cursor)new CursorConverter().ConvertFrom(value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
