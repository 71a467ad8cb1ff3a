using System;

namespace Taldarix.Common.Exceptions
{
    /// <summary>
    /// The instrument type is not supported.
    /// </summary>
    [Serializable]
    public class SonoLabUnsupportedInstrumentException : SonoLabException
    {
        public SonoLabUnsupportedInstrumentException() : base() { }

        public SonoLabUnsupportedInstrumentException(string message)
            : base(message) { }

        public SonoLabUnsupportedInstrumentException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
