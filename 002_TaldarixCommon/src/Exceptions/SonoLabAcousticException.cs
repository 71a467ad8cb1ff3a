using System;
using System.Runtime.Serialization;

namespace Taldarix.Common.Exceptions
{
    [Serializable]
    public class SonoLabAcousticException : SonoLabException
    {
        private AcousticExceptionType _acousticControllerException = AcousticExceptionType.None;
        private CommError _acousticCommError = CommError.None;
        public SonoLabAcousticException() : base() { }

        public SonoLabAcousticException(string message)
            : base(message) { }

        public SonoLabAcousticException(string message, AcousticExceptionType acousticControllerException)
            : base(message)
        {
            _acousticControllerException = acousticControllerException;
        }

        public SonoLabAcousticException(string message, Exception innerException)
            : base(message, innerException) { }

        protected SonoLabAcousticException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info != null)
            {
                _acousticControllerException = (AcousticExceptionType)Enum.Parse(typeof(AcousticExceptionType), info.GetString("_acousticControllerException"));
                _acousticCommError = (CommError)Enum.Parse(typeof(CommError), info.GetString("_acousticCommError"));
            }
        }

        public CommError AcousticCommError
        {
            get => _acousticCommError;
            set => _acousticCommError = value;
        }

        public AcousticExceptionType AcousticControllerException
        {
            get => _acousticControllerException;
            set => _acousticControllerException = value;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            if (info != null)
            {
                info.AddValue("_acousticControllerException", _acousticControllerException);
                info.AddValue("_acousticCommError", _acousticCommError);
            }
        }

        public override string ToString()
        {
            return $"SonoLabAcousticException: {Message}. AcousticControllerException={AcousticControllerException}, AcousticCommError={AcousticCommError}";
        }
    }
}
