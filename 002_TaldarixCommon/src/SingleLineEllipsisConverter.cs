using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

using Taldarix.Common.Exceptions;

namespace Taldarix.Common
{
	/// <summary>
	/// Converter to terminate a result string with an ellipsis at the first
	/// line feed, or after MAX_CHARACTERS characters
	/// </summary>
	public class SingleLineEllipsisConverter : IValueConverter
	{
		private const string ELLIPSIS = "...";
		private const int MAX_CHARACTERS = 50;

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string stringValue = (string)value;
			int cr = stringValue.IndexOf('\n');
			
			if (cr >= 0 || stringValue.Length > MAX_CHARACTERS)
			{
				// just display the first bit, upto the line feed or 50 chars, whichever comes first
				int length = Math.Min(MAX_CHARACTERS, cr >= 0 ? cr : stringValue.Length);
				stringValue = stringValue.Substring(0, length) + ELLIPSIS;
			}

			return stringValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
