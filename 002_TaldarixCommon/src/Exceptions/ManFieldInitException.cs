using System;
using Taldarix.Common.Enums;

namespace Taldarix.Common.Exceptions
{
    /// <summary>
    /// A fatal error while initializing the instrument in manfield.
    /// </summary>
    [Serializable]
    public class ManFieldInitException : SonoLabException
    {
        public ManFieldInitException() : base() { }

        public ManFieldInitException(string message) : base(message) { }

        public ManFieldInitException(string message, ManFieldInitExceptionType initError)
            : base(message)
        {
            InitError = initError;
        }

        public ManFieldInitException(string message, Exception innerException) : base(message, innerException) { }

        public ManFieldInitExceptionType InitError { get; set; }

        public override string ToString()
        {
            return $"ManFieldInitException: {Message}. InitError={InitError}";
        }
    }
}
