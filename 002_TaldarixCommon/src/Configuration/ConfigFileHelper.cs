using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Taldarix.Common.Configuration
{
    /// <summary>
    /// Maps config-file settings onto the properties of InstrumentConfiguration. Values are written as
    /// InstrumentConfigurationManager.GetValueText writes them: lists joined by ',', coordinate lists by '|'.
    /// </summary>
    public static class ConfigFileHelper
    {
        /// <summary>
        /// The settable static property of InstrumentConfiguration with the given name, or null.
        /// </summary>
        public static PropertyInfo GetSettingPropertyInfo(string settingName)
        {
            if (string.IsNullOrEmpty(settingName)) return null;

            PropertyInfo propertyInfo = typeof(InstrumentConfiguration).GetProperty(settingName, BindingFlags.Public | BindingFlags.Static);
            return propertyInfo?.GetSetMethod(true) != null ? propertyInfo : null;
        }

        /// <summary>
        /// Converts the text of a setting to the type of its property.
        /// </summary>
        /// <returns>False when the text is not a value of that type</returns>
        public static bool ConvertSettingToValue(string value, PropertyInfo propertyInfo, out object result)
        {
            result = null;
            Type type = propertyInfo.PropertyType;
            try
            {
                if (type == typeof(string))
                {
                    result = value;
                }
                else if (type.IsEnum)
                {
                    if (!Enum.TryParse(type, value, true, out result)) return false;
                }
                else if (type == typeof(Coordinate))
                {
                    result = string.IsNullOrWhiteSpace(value) ? null : new Coordinate(SplitList(value, ',').Select(ParseDouble));
                }
                else if (type == typeof(List<Coordinate>))
                {
                    result = SplitList(value, '|').Select(text => new Coordinate(SplitList(text, ',').Select(ParseDouble))).ToList();
                }
                else if (type == typeof(List<double>))
                {
                    result = SplitList(value, ',').Select(ParseDouble).ToList();
                }
                else if (type == typeof(List<string>))
                {
                    result = SplitList(value, ',').ToList();
                }
                else
                {
                    TypeConverter converter = TypeDescriptor.GetConverter(type);
                    if (!converter.CanConvertFrom(typeof(string))) return false;
                    result = converter.ConvertFromInvariantString(value.Trim());
                }
                return true;
            }
            catch (Exception)
            {
                result = null;
                return false;
            }
        }

        private static IEnumerable<string> SplitList(string value, char separator)
        {
            return value.Split(separator).Select(item => item.Trim()).Where(item => item.Length > 0);
        }

        private static double ParseDouble(string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
