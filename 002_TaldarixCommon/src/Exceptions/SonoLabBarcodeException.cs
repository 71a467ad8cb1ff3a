/*
 * Exception for barcode failures that carries a BarcodeErrorType code and a CommError code
 * alongside the message. Both codes survive binary serialization: GetObjectData writes them and
 * the protected constructor reads them back.
 */
using Taldarix.Common.Exceptions;
using System;
using System.Runtime.Serialization;
using System.Text;

namespace Taldarix.Common.Exceptions
{
    [Serializable]
    public class SonoLabBarcodeException : SonoLabException
    {
        public enum BarcodeErrorType
        {
            /// <summary>
            /// None is 0, so it is the value _barcodeError holds whenever no code is given.
            /// </summary>
            None = 0,
            FailedToConnect = 1,
            ReadFailure = 2,
            BadValue = 3,
            NotConnected = 4
        }

        private BarcodeErrorType _barcodeError;
        private CommError _barcodeCommError = CommError.None;

        public SonoLabBarcodeException() : base() { }
        public SonoLabBarcodeException(string message) : base(message) { }

        /// <summary>
        /// Only this constructor sets the codes; every other one leaves both at None.
        /// </summary>
        public SonoLabBarcodeException(string message, BarcodeErrorType barcodeError, CommError barcodeCommError)
            : base(message)
        {
            _barcodeError = barcodeError;
            _barcodeCommError = barcodeCommError;
        }

        public SonoLabBarcodeException(string message, Exception innerException) : base(message, innerException) { }
        protected SonoLabBarcodeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info != null)
            {
                // Values are read back as strings and parsed by enum member name, so the keys and
                // member names must match what GetObjectData wrote. A missing key makes GetString
                // throw.
                _barcodeError = (BarcodeErrorType)Enum.Parse(typeof(BarcodeErrorType), info.GetString("_barcodeError"));
                _barcodeCommError = (CommError)Enum.Parse(typeof(CommError), info.GetString("_barcodeCommError"));
            }
        }

        public CommError BarcodeCommError {
            get => _barcodeCommError;
            set => _barcodeCommError = value; }

        public BarcodeErrorType BarcodeError
        {
            get => _barcodeError; 
            set => _barcodeError = value;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            if (info != null)
            {
                info.AddValue("_barcodeError", _barcodeError);
                info.AddValue("_barcodeCommError", _barcodeCommError);
            }
        }

        /// <summary>
        /// Returns only the message and the two codes, with no stack trace or inner exception. Code
        /// that logs this exception through string interpolation sees just this line.
        /// </summary>
        public override string ToString()
        {
            return $"SonoLabBarcodeException: {Message}. BarcodeError={BarcodeError}, BarcodeCommError={BarcodeCommError}";
        }
    }
}
