namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// An Enumeration of possible capture/release outcomes that can be returned after calling
    /// methods like DiscoverCapableHandhelds() or ReleaseHandheld().  A TIMEOUT or GENERAL FAILURE (e.g. not exepected outcome) will be
    /// indicated by a null result from calls like DiscoverCapableHandhelds() or ReleaseHandheld() method calls.
    /// </summary>
    public enum CaptureReleaseOutcome
    {
        /// <summary>
        /// Indicates a successful discovery and capture of the handheld.
        /// </summary>
        Captured,
        /// <summary>
        /// A handheld captured was released successfully.
        /// </summary>
        Released,
        /// <summary>
        /// Indicates that the call to Capture or Release, could not occur.  Typically we are already in over capture/release process.
        /// </summary>
        NotAvailable,
        /// <summary>
        /// Indicates that the handheld failed to capture on initialization.  The system is now setup to receive
        /// handheld replugin events.
        /// </summary>
        FailedToCapture,
        /// <summary>
        /// Indicates that the handheld was unable to be capture initialized.
        /// </summary>
        FailedToInitialize,
        /// <summary>
        /// Indicates that the handheld failed to be discovered.
        /// </summary>
        FailedToDiscover,
        /// <summary>
        /// Indicates a handheld could not be released.
        /// </summary>
        UnableToRelease
    }
}
