using System;

namespace Taldarix.Common.Exceptions
{
    /// <summary>
    /// The result of the failed operation is to be ignored.
    /// </summary>
    [Serializable]
    public class SonoLabIgnoreResultException : SonoLabException
    {
        public SonoLabIgnoreResultException() : base() { }

        public SonoLabIgnoreResultException(string message)
            : base(message) { }

        public SonoLabIgnoreResultException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
