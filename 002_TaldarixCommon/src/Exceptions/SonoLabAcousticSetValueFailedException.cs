using System;

namespace Taldarix.Common.Exceptions
{
    /// <summary>
    /// The acoustic controller rejected the value of a SET command.
    /// </summary>
    [Serializable]
    public class SonoLabAcousticSetValueFailedException : SonoLabAcousticException
    {
        public SonoLabAcousticSetValueFailedException() : base() { }

        public SonoLabAcousticSetValueFailedException(string message)
            : base(message) { }

        public SonoLabAcousticSetValueFailedException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
