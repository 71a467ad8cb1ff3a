namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The outcome of looking for the handheld RFID reader on a comm port.
    /// </summary>
    public interface IHandheldDiscoveryResult
    {
        HandheldDiscoveryOutcome Outcome { get; }

        string TestedCommPort { get; }
    }
}
