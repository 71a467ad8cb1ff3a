using System;

namespace Taldarix.Common.Exceptions
{
    /// <summary>
    /// No serial port was found on the system.
    /// </summary>
    [Serializable]
    public class NoSerialPortsDetectedException : SonoLabException
    {
        public NoSerialPortsDetectedException() : base() { }

        public NoSerialPortsDetectedException(string message)
            : base(message) { }

        public NoSerialPortsDetectedException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
