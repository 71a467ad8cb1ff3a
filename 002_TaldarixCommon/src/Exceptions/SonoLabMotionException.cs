/*
 * Exception for motion failures that carries a MotionErrorType and a CommError code, both None
 * unless a constructor or setter changes them. Both codes survive binary serialization through
 * GetObjectData and the protected constructor.
 */
using Taldarix.Common.Exceptions;
using System;
using System.Runtime.Serialization;
using System.Text;

namespace Taldarix.Common.Exceptions
{
    [Serializable]
    public class SonoLabMotionException : SonoLabException
    {
        private MotionErrorType _motionError = MotionErrorType.None;
        private CommError _motionCommError = CommError.None;
        public SonoLabMotionException() : base() { }

        public SonoLabMotionException(string message)
            : base(message) { }

        /// <summary>
        /// Sets only the motion code; the comm code stays None.
        /// </summary>
        public SonoLabMotionException(string message, MotionErrorType motionError)
            : base(message)
        {
            _motionError = motionError;
        }

        public SonoLabMotionException(string message, MotionErrorType motionError, CommError motionCommError)
            : base(message)
        {
            _motionError = motionError;
            _motionCommError = motionCommError;
        }

        public SonoLabMotionException(string message, Exception innerException) 
            : base(message, innerException) { }

        protected SonoLabMotionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info != null)
            {
                // Codes are read as strings and parsed by enum member name, so keys and member
                // names must stay in step with GetObjectData. A missing key makes GetString throw.
                _motionError = (MotionErrorType)Enum.Parse(typeof(MotionErrorType), info.GetString("_motionError"));
                _motionCommError = (CommError)Enum.Parse(typeof(CommError), info.GetString("_motionCommError"));
            }
        }

        public CommError MotionCommError
        {
            get => _motionCommError;
            set => _motionCommError = value;
        }

        /// <summary>
        /// ExceptionHandler.DontDisplayUserCancelledMotion reads this; a value of UserTerminated
        /// keeps the error out of the dialog.
        /// </summary>
        public MotionErrorType MotionControllerError
        {
            get => _motionError;
            set => _motionError = value;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            if (info != null)
            {
                info.AddValue("_motionError", _motionError);
                info.AddValue("_motionCommError", _motionCommError);
            }
        }

        public override string ToString()
        {
            // Contains only the message and both codes; the stack trace and inner exception are
            // left out.
            return $"SonoLabMotionException: {Message}. MotionControllerError={MotionControllerError}, MotionCommError={MotionCommError}";
        }
    }
}
