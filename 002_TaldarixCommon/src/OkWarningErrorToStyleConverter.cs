using System;
using System.Globalization;

using System.Windows;
using System.Windows.Data;

using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
	/// <summary>
	/// Returns one of the styles supplied in 'values[]' based on the input value of an
	/// OkWarningError enumerate in an element of 'values[]'.
	/// 
	/// Values provided are expected to be:
	///	values[0] -> OkWarningError
	///	values[1] -> OkStyle
	///	values[2] -> WarningStyle
	///	values[3] -> ErrorStyle
	/// </summary>
	public class OkWarningErrorToStyleConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			OkWarningError okWarningError;

			if (values[0] is OkWarningError)
			{
				okWarningError = (OkWarningError)values[0];
			}
			else
			{
				return (Style)values[3];		// ErrorStyle
			}

			switch (okWarningError)
			{
				case OkWarningError.OK:
					return (Style)values[1];	// OkStyle

				case OkWarningError.Warning:
					return (Style)values[2];	// WarningStyle

				case OkWarningError.Error:
					return (Style)values[3];	// ErrorStyle

				default:
					throw new SonoLabException(string.Format("Unknown OkWarningError value: {0}",
						values[0]));
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
