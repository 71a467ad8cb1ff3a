using System;

namespace Taldarix.Common.Exceptions
{
    /// <summary>
    /// Text could not be parsed.
    /// </summary>
    [Serializable]
    public class SonoLabParseException : SonoLabException
    {
        public SonoLabParseException() : base() { }

        public SonoLabParseException(string message)
            : base(message) { }

        public SonoLabParseException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
