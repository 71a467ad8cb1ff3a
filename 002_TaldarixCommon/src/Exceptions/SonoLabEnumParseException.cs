using System;

namespace Taldarix.Common.Exceptions
{
    /// <summary>
    /// A string is not a name of the enumeration it was parsed as.
    /// </summary>
    [Serializable]
    public class SonoLabEnumParseException : SonoLabParseException
    {
        public SonoLabEnumParseException(Type enumType, string value)
            : base($"Cannot parse [{value}] as {enumType?.Name}") { }
    }
}
