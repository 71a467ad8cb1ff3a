/*
 * Turns a bound boolean into an opacity for one-way WPF bindings. The reverse direction is not
 * supported, so bindings using it must not write back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Taldarix.Common
{
    //-------------------------------------------------------------------
    // Converts a boolean value (true/false) to an opacity (0.2,1).
    //-------------------------------------------------------------------
    [ValueConversion(typeof(bool), typeof(double))]
    public class BoolToToggleOpacityConverter : IValueConverter
    {
        private const double ENABLED_OPACITY = 1.0;
        private const double DISABLED_OPACITY = 0.2;

        /// <summary>
        /// A null or non-bool value fails the unboxing cast below and throws, instead of falling
        /// back to either opacity.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other target, such as float or object, is rejected outright.
            if (targetType != typeof(double))
            {
                throw new InvalidOperationException("The target must be a double");
            }

            // a true value is shown dimmed ~n
            return (bool)value ? DISABLED_OPACITY : ENABLED_OPACITY;
        }

        /// <summary>
        /// Always throws, so a TwoWay binding with this converter fails when it writes back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
