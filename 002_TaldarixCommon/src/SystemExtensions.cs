/*
 * Extension methods for enums. MotionStatus gets a bit-mask validity check, and Acoustic230 error
 * and status values get a test for HideInTerminalAttribute. The text conversions prefer
 * DescriptionAttribute or CategoryAttribute and fall back to the member name.
 * ToHumanReadableString builds on ToDescription to list each set flag of a flags value, one per
 * line.
 */
using Taldarix.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Taldarix.Common
{
    public static class MotionStatusExtensionMethods
    {
        /// <summary>
        /// ORs every defined member into one mask and rejects any bit outside it: with members 1, 2
        /// and 4 the mask is 7, so 9 fails because ~7 &amp; 9 is 8.
        /// </summary>
        public static bool IsValid(this MotionStatus status)
        {
            List<MotionStatus> flags = ((MotionStatus[])Enum.GetValues(typeof(MotionStatus))).ToList();
            MotionStatus allFlags = flags.Aggregate((combinedFlags, nextFlag) => (combinedFlags | nextFlag));

            return ((~allFlags & status) == 0);
        }
    }

    public static class Acoustic230ErrorsExtensionMethods
    {
        public static bool HideInTerminal(this Acoustic230Errors acoustic230Error)
        {
            return acoustic230Error.GetAttribute<HideInTerminalAttribute>() != null;
        }
    }

    public static class Acoustic230StatusExtensionMethods
    {
        public static bool HideInTerminal(this Acoustic230Status acoustic230Status)
        {
            return acoustic230Status.GetAttribute<HideInTerminalAttribute>() != null;
        }
    }

    public static class EnumExtensionMethods
    {
        /// <summary>
        /// Looks the member up by name, so the value must equal a single named member: a combined
        /// flags value has no name, and GetField then throws. SingleOrDefault also throws if the
        /// attribute appears more than once.
        /// </summary>
        public static TAttribute GetAttribute<TAttribute>(this Enum value)
            where TAttribute : Attribute =>
                value.GetType()
                     .GetField(Enum.GetName(value.GetType(), value))
                     .GetCustomAttributes(false)
                     .OfType<TAttribute>()
                     .SingleOrDefault();

        public static string ToDescription(this Enum enumValue)
        {
            Type type = enumValue.GetType();
            var memInfo = type.GetMember(enumValue.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                var attribute = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute;

                if (attribute != null)
                {
                    return attribute.Description;
                }
            }

            // For a combined flags value GetMember finds no member, so this returns the "A, B"
            // form produced by ToString.
            return enumValue.ToString();
        }

        public static string ToCategory(this Enum enumValue)
        {
            Type type = enumValue.GetType();
            var memInfo = type.GetMember(enumValue.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                var attribute = memInfo[0].GetCustomAttributes(typeof(CategoryAttribute), false).FirstOrDefault() as CategoryAttribute;

                if (attribute != null)
                {
                    return attribute.Category;
                }
            }

            return enumValue.ToString();
        }

        public static string ToHumanReadableString<T>(this T enumValues, bool useDescriptions = true) where T : Enum
        {
            IEnumerable<T> valueList = Enum.GetValues(typeof(T)).OfType<T>();

            StringBuilder sb = new StringBuilder();
            foreach (T value in valueList)
            {
                // HasFlag on the zero member is always true, so the second test lists zero only
                // when the whole value is zero. With None=0, A=1 and B=2, value 3 gives the lines
                // A and B, and value 0 gives None.
                if (enumValues.HasFlag(value) && (!value.Equals(default(T)) || enumValues.Equals(default(T))))
                {
                    string str = useDescriptions ? value.ToDescription() : value.ToString();
                    sb.AppendLine(str);
                }
            }

            return sb.ToString();
        }
    }
}
