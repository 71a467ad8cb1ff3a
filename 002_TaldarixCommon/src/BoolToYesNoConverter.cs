/*
 * Shows a bound boolean as the text "Yes" or "No" for one-way WPF bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Taldarix.Common
{
    //-------------------------------------------------------------------
    // Converts Boolean value (true/false) to Yes/No value (Yes/No).
    //-------------------------------------------------------------------
    public class BoolToYesNoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // No target type check is made; a null or non-bool value fails the cast.
            return ((bool)value == true) ? "Yes" : "No";
        }

        /// <summary>
        /// Converting text back is unsupported and always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
