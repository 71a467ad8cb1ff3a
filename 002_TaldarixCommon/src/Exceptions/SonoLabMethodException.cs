using System;

namespace Taldarix.Common.Exceptions
{
    [Serializable]
    public class SonoLabMethodException : SonoLabException
    {
        public enum MethodErrorType
        {
            None = 0,
            MethodNotLoaded = 1
        }

        public SonoLabMethodException() : base() { }

        public SonoLabMethodException(string message) : base(message) { }

        public SonoLabMethodException(string message, MethodErrorType methodError)
            : base(message)
        {
            MethodError = methodError;
        }

        public SonoLabMethodException(string message, Exception innerException) : base(message, innerException) { }

        public MethodErrorType MethodError { get; set; }

        public override string ToString()
        {
            return $"SonoLabMethodException: {Message}. MethodError={MethodError}";
        }
    }
}
