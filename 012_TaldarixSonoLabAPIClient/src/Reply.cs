/*
 * Carries the outcome of one request: the echoed RequestType and RequestId, a result flag, a
 * StatusCode with its Message, any returned Args, and a DeviceStatus snapshot.
 */
namespace Taldarix.SonoLab.APIClient.Interfaces
{
    public class Reply
    {
        public string RequestType { get; set; }
        public string RequestId { get; set; }
        public bool RequestResult { get; set; }
        public string Message {get; set; }
        public string[] Args { get; set;  }
        public DeviceStatus DeviceStatus { get; set; }
        public StatusCode StatusCode { get; set; }

        /// <summary>
        /// Every field starts non-null, and an unfilled Reply reads as failed: RequestResult is
        /// false and StatusCode is Failure (100) rather than the default Success (0).
        /// </summary>
        public Reply()
        {
            RequestType = string.Empty;
            RequestId = string.Empty;
            RequestResult = false;
            Message = string.Empty;
            Args = new string[] { };
            DeviceStatus = new DeviceStatus();
            StatusCode = StatusCode.Failure;
        }

        public override string ToString()
        {
            return $"Request: {RequestType}, Result: {RequestResult}, StatusCode: {StatusCode}, Message: {Message}";
        }
    }
}
