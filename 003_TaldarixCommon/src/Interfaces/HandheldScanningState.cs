namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// An Enumeration of scanning states.
    /// </summary>
    public enum HandheldScanningState
    {
        /// <summary>
        /// A scan is identified as being "NotInProgress"
        /// </summary>
        Off, 

        /// <summary>
        /// A scan is started but no tags have yet been identified
        /// </summary>
        NoTagsScanned,

        /// <summary>
        /// One or more tags have been scanned
        /// </summary>
        ScanningTags,

        /// <summary>
        /// All tags have been scanned for the given level of scanning as indicated when the scan method was called.
        /// </summary>
        AllTagsScanned
    }
}
