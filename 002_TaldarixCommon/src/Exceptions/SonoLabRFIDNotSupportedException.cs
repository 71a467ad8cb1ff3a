using System;

namespace Taldarix.Common.Exceptions
{
    /// <summary>
    /// The RFID operation is not supported by this instrument.
    /// </summary>
    [Serializable]
    public class SonoLabRFIDNotSupportedException : SonoLabException
    {
        public SonoLabRFIDNotSupportedException() : base() { }

        public SonoLabRFIDNotSupportedException(string message)
            : base(message) { }

        public SonoLabRFIDNotSupportedException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
