namespace Taldarix.Common.Interfaces
{
    public enum HandheldSendOutcome
    {
        /// <summary>
        /// The transmit method successfully sent the data to the GAO.
        /// </summary>
        Success,
        /// <summary>
        /// Should never happen as it implies that the GAO timed out sending us the data
        /// prior to us receiving the data and returning (or not waiting) and thus the data or response
        /// is never received.
        /// </summary>
        WaitingForResponse,
        /// <summary>
        /// Occurs when the GAO failed to return data within the timeout period.
        /// </summary>
        Timeout,
        /// <summary>
        /// Occurs when the data to send is an empty string
        /// </summary>
        NoData,
        /// <summary>
        /// Connectivity to the GAO has been lost or the serial port was not found.
        /// </summary>
        Failure,
        /// <summary>
        /// Occurs if the GAO failed to return the entire stream of data that the user requested.
        /// Treat data returned as invalid.
        /// </summary>
        PartialResult,
        /// <summary>
        /// Occurs when the GAO returned bad data.
        /// </summary>
        ChecksumFailure,
        /// <summary>
        /// Occurs when the user canceled the request.
        /// </summary>
        Cancelled,
        /// <summary>
        /// Message Key: ErrorMessage_News
        /// Unable to connect to the handheld (com port). Contact Taldarix Technical Support for assistance.
        /// </summary>
        NoComPort,
        /// <summary>
        /// Occurs when the handheld is powered off or disconnected or was not in a state that
        /// was expected and did not send a response.  
        /// </summary>
        NoResponse,
        /// <summary>
        /// Occurs when the GAO returns the resulting data but it is not correct.
        /// Typically occurs if the user passed command data to the send method that did
        /// not meet a set of expectations in the send.
        /// </summary>
        InvalidData
    }
}
