/*
 * Sorts handheld discovery outcomes into success and three groups of failure. Connected is the
 * only success. The three failure tests list disjoint outcomes, and an outcome none of them lists,
 * Connected included, gives false from each.
 */
namespace Taldarix.Common.Interfaces
{
    public static class HandheldDiscoveryOutcomeExtensionMethods
    {
        public static bool DiscoverySucceeded(this HandheldDiscoveryOutcome outcome)
        {
            return outcome == HandheldDiscoveryOutcome.Connected;
        }

        public static bool DiscoveryFailed_NoDevice(this HandheldDiscoveryOutcome outcome)
        {
            switch (outcome)
            {
                // Undetermined and NotTried count as a missing device, so an outcome that was
                // never reached still reads as no device found.
                case HandheldDiscoveryOutcome.Undetermined:
                case HandheldDiscoveryOutcome.NotTried:
                case HandheldDiscoveryOutcome.NoDeviceDetected:
                    return true;

                default:
                    return false;
            }
        }

        public static bool DiscoveryFailed_NoSerialPorts(this HandheldDiscoveryOutcome outcome)
        {
            switch (outcome)
            {
                case HandheldDiscoveryOutcome.NoPortsDetected:
                    return true;

                default:
                    return false;
            }
        }

        public static bool DiscoveryFailed_InvalidSerialPort(this HandheldDiscoveryOutcome outcome)
        {
            switch (outcome)
            {
                // A port in use and an invalid port that was specified are both treated as a bad
                // port, not a missing one.
                case HandheldDiscoveryOutcome.PortInUse:
                case HandheldDiscoveryOutcome.InvalidPortSpecified:
                    return true;

                default:
                    return false;
            }
        }
    }
}
