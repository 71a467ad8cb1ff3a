/*
 * Orders the steps of a handheld discovery sequence; Undetermined is -1, so the real states are
 * numbered 0 to 3.
 */
namespace Taldarix.SonoLab.UI.Method
{
    internal enum UserAssistedDiscoveryState
    {
        Undetermined = -1,
        WaitingForHandheldDisconnect,
        WaitingForHandheldConnect,
        AttemptingDiscovery,
        HandheldDiscovered
    }
}
