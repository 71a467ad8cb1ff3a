namespace Taldarix.Common.Interfaces
{
    public enum SendResult
    {
        Success = 0,                // Message successfully transmitted and received;
        WaitingForResponse = 1,             // message transmitted, but have not received corresponding response;
                                    // when receiving function is called, it can return either a partialResult,
                                    // or a Success if all the message was received.
        Timeout = 2,                // Response was not received;
        NoData = 3,                 // Response was received, but was only an acknowledgement, and no data;
        Failure = 4,                // Some other error
        PartialResult = 5,          // Not all the expected data was received
        ChecksumFailure = 6,        // Data was received but checksum was incorrect - this indicates corrupt data!
        Cancelled = 7,               //user already requested to cancel this or the entire run, so this command has not been sent
    }
}
