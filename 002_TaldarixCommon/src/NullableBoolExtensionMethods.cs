/*
 * Formats a nullable bool as "Null", "True" or "False".
 */
using System;

namespace Taldarix.Common
{
    public static class NullableBoolExtensionMethods
    {
        public static string ToText(this Nullable<bool> nullableBool)
        {
            return nullableBool is null ? "Null" : nullableBool.ToString();
        }
    }
}
