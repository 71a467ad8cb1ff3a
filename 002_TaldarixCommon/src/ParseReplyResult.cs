/*
 * Undetermined is -1, so a default value of 0 reads as WellFormedReply.
 */
namespace Taldarix.Common
{
    public enum ParseReplyResult
    {
        Undetermined = -1,
        WellFormedReply = 0,
        ReplyPartiallyReceived = 1,
        DiscardAllBytesRead = 2,
        ReadCancelled = 3,
        InvalidReply = 4
    }
}
