namespace Taldarix.RFIDManager.Handheld
{
    /// <summary>
    /// Describes the current state of the tag scanner's autopoll feature.
    /// </summary>
    public enum AutoPollingState
    {
        Unknown = -1,
        Enabled = 0,
        Disabled = 1
    }
}
