using Taldarix.Common.Interfaces;

namespace Taldarix.RFIDManager
{
    public class HandheldDiscoveryResult : IHandheldDiscoveryResult
    {
        public HandheldDiscoveryResult(HandheldDiscoveryOutcome outcome, string testedCommPort)
        {
            Outcome = outcome;
            TestedCommPort = testedCommPort;
        }

        public HandheldDiscoveryOutcome Outcome { get; }
        public string TestedCommPort { get; }
    }
}
