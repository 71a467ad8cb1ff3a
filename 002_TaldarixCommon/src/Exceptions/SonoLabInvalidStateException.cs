using System;

namespace Taldarix.Common.Exceptions
{
    /// <summary>
    /// Code reached a state it does not expect.
    /// </summary>
    [Serializable]
    public class SonoLabInvalidStateException : SonoLabException
    {
        public SonoLabInvalidStateException() : base() { }

        public SonoLabInvalidStateException(string message)
            : base(message) { }

        public SonoLabInvalidStateException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
