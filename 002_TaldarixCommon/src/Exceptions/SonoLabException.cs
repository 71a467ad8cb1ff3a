using System;
using System.Runtime.Serialization;

namespace Taldarix.Common.Exceptions
{
    /// <summary>
    /// Base of the SonoLab exceptions.
    /// </summary>
    [Serializable]
    public class SonoLabException : Exception
    {
        public SonoLabException() : base() { }

        public SonoLabException(string message)
            : base(message) { }

        public SonoLabException(string message, Exception innerException)
            : base(message, innerException) { }

        protected SonoLabException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
