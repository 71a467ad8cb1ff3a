/*
 * Exception for operations an instrument cannot perform, with a default or a custom message.
 */
namespace Taldarix.Common.Exceptions
{
    public class UnsupportedOperationException : SonoLabException
    {
        /// <summary>
        /// One shared instance; every throw reuses the same object, so its stack trace reflects
        /// only the latest throw.
        /// </summary>
        public static readonly UnsupportedOperationException SONOLAB_NOT_SUPPORTED = new UnsupportedOperationException("The operation is not supported with this instrument");

        public UnsupportedOperationException()
            : base("Instrument does not support this operation")
        {
        }

        public UnsupportedOperationException(string msg)
            : base(msg)
        {
        }
    }
}
