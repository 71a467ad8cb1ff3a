using System;
using System.Windows.Media;
using System.Windows.Data;
using System.Globalization;

namespace Taldarix.Common
{
    public class PinkWhiteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? new SolidColorBrush(Color.FromRgb(255, 244, 244)) : new SolidColorBrush(Colors.White);
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
