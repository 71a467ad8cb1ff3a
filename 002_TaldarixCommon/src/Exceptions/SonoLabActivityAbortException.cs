using System;

namespace Taldarix.Common.Exceptions
{
    /// <summary>
    /// The current activity was aborted.
    /// </summary>
    [Serializable]
    public class SonoLabActivityAbortException : SonoLabException
    {
        public SonoLabActivityAbortException() : base() { }

        public SonoLabActivityAbortException(string message)
            : base(message) { }

        public SonoLabActivityAbortException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
