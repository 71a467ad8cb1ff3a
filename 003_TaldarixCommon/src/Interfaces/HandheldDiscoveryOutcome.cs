namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// An Enumeration of valid discovery outcomes
    /// </summary>
    public enum HandheldDiscoveryOutcome
    {
        /// <summary>
        /// Unclear what state we are in relative to handheld discovery.
        /// </summary>
        Undetermined = -1,

        /// <summary>
        /// A discover process has been started and is in progress
        /// </summary>
        InProgress,
        
        /// <summary>
        /// A handle to a handheld was retrieved given a com port string
        /// </summary>
        Connected,

        /// <summary>
        /// The port specicifed in our Sonolab.exe.config or machine.config is not a valid com port
        /// </summary>
        InvalidPortSpecified,

        /// <summary>
        /// A discovery was attempted but the port returned an "in use" message
        /// </summary>
        PortInUse,

        /// <summary>
        /// No handheld could have detected during the discovery process and no port was specified
        /// </summary>
        NoPortsDetected,

        /// <summary>
        /// A port was specified but no handheld could be detected
        /// </summary>
        NoDeviceDetected,
        NotTried,
    }
}
