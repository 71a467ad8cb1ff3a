namespace Taldarix.Common
{
    /// <summary>
    /// Error codes for communications
    /// </summary>
    public enum CommError
    {
        None = 0,  // success code.
        ConnectionError,
        MessageError,
        SendError,
        ReceiveError,
        CommandError,
        Timeout,
        NAK0,  //When a command returns NAK 0, then the command does not support the cmforceMODE command byte
        NAK1,
        GeneralFailure,
        CommandFault,
        OffByOneError,
        CommandRefused,
        ParameterNotAccepted,
        ReplyError,
        NotConnected,
        NotConnectedNoRetry,
    };
}
