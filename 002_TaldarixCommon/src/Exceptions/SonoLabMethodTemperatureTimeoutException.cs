using System;

namespace Taldarix.Common.Exceptions
{
    /// <summary>
    /// The method's water temperature was not reached in time.
    /// </summary>
    [Serializable]
    public class SonoLabMethodTemperatureTimeoutException : SonoLabException
    {
        public SonoLabMethodTemperatureTimeoutException() : base() { }

        public SonoLabMethodTemperatureTimeoutException(string message)
            : base(message) { }

        public SonoLabMethodTemperatureTimeoutException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
