/*
 * Exception for RFID failures that carries an RFIDErrorType and a CommError code. GetObjectData
 * saves both codes, the protected serialization constructor restores them, and ToString reports
 * them with the message.
 */
using Taldarix.Common.Exceptions;
using System;
using System.Runtime.Serialization;
using System.Text;

namespace Taldarix.Common.Exceptions
{
    [Serializable]
    public class SonoLabRFIDException : SonoLabException
    {
        public enum RFIDErrorType
        {
            /// <summary>
            /// None is 0 and is the value left in _rfidError by every constructor that takes no
            /// code.
            /// </summary>
            None = 0,
            FailedToConnect = 1,
            ReadFailure = 2,
            PartialRead = 3,
            WriteFailure = 4,
            BadValue = 5,
            NotConnected = 6,
            TagNotFound = 7,
            InvalidNumberOfBytes = 8,
            AllZerosSerialNumber = 9,
            NoTagsScanned = 10,
            InvalidData = 11,
            CantScanRadioOn = 12
        }

        private RFIDErrorType _rfidError;
        private CommError _rfidCommError = CommError.None;
        public SonoLabRFIDException() : base() { }

        public SonoLabRFIDException(string message)
            : base(message) { }

        /// <summary>
        /// The comm code is optional here; leaving it out keeps CommError.None.
        /// </summary>
        public SonoLabRFIDException(string message, RFIDErrorType rfidError, CommError rfidCommError = CommError.None)
            : base(message)
        {
            _rfidError = rfidError;
            _rfidCommError = rfidCommError;
        }

        public SonoLabRFIDException(string message, Exception innerException) 
            : base(message, innerException) { }

        protected SonoLabRFIDException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info != null)
            {
                // Both values are parsed by name from strings, so the keys and member names
                // written in GetObjectData must match. An absent key makes GetString throw.
                _rfidError = (RFIDErrorType)Enum.Parse(typeof(RFIDErrorType), info.GetString("_rfidError"));
                _rfidCommError = (CommError)Enum.Parse(typeof(CommError), info.GetString("_rfidCommError"));
            }
        }

        public CommError RFIDCommError
        {
            get => _rfidCommError;
            set => _rfidCommError = value;
        }

        public RFIDErrorType RFIDError
        {
            get => _rfidError;
            set => _rfidError = value;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            if (info != null)
            {
                info.AddValue("_rfidError", _rfidError);
                info.AddValue("_rfidCommError", _rfidCommError);
            }
        }

        /// <summary>
        /// Leaves out the stack trace and inner exception.
        /// </summary>
        public override string ToString()
        {
            return $"SonoLabRFIDException: {Message}. RFIDError={RFIDError}, RFIDCommError={RFIDCommError}";
        }

    }
}
