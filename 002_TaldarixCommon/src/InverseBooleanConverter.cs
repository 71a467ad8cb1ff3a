/*
 * Negates a bound boolean in both directions, so it can sit on a TwoWay binding and write the
 * inverted value back to the source.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Taldarix.Common
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class InverseBooleanConverter : IValueConverter
    {
        //-------------------------------------------------------------------
        // Converts booleans values to their inverse
        // True -> False, False -> True
        //-------------------------------------------------------------------

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Nullable bool targets are accepted as well, but a null value still throws when
            // unboxed below rather than passing through.
            if (targetType != typeof(bool) && targetType != typeof(bool?))
            {
                throw new InvalidOperationException("The target must be a boolean");
            }

            return !(bool)value;
        }

        /// <summary>
        /// Uses the same negation as Convert, so Convert followed by ConvertBack gives back the
        /// original value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(bool) && targetType != typeof(bool?))
            {
                throw new InvalidOperationException("The target must be a boolean");
            }

            return !(bool)value;
        }
    }
}
