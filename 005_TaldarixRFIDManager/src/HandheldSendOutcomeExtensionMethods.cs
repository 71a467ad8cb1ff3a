using Taldarix.Common.Interfaces;

namespace Taldarix.RFIDManager
{
    public static class HandheldSendOutcomeExtensionMethods
    {
        /// <summary>
        /// The handheld gave no reply, or its port is gone
        /// </summary>
        public static bool IndicatesNoConnection(this HandheldSendOutcome outcome)
        {
            switch (outcome)
            {
                case HandheldSendOutcome.Timeout:
                case HandheldSendOutcome.NoComPort:
                case HandheldSendOutcome.NoResponse:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// The handheld replied, whatever it said
        /// </summary>
        public static bool IndicatesStillConnected(this HandheldSendOutcome outcome)
        {
            switch (outcome)
            {
                case HandheldSendOutcome.Success:
                case HandheldSendOutcome.NoData:
                case HandheldSendOutcome.PartialResult:
                case HandheldSendOutcome.ChecksumFailure:
                case HandheldSendOutcome.InvalidData:
                    return true;

                default:
                    return false;
            }
        }
    }
}
