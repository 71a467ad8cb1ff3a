/*
 * Answers two questions about a handheld scan: whether tags are being scanned now, and whether all
 * tags have been scanned. Every other state gives false to both, so neither test is the negation
 * of the other.
 */
namespace Taldarix.Common.Interfaces
{
    public static class HandheldScanningStateExtensionMethods
    {
        public static bool IsScanningTags(this HandheldScanningState state)
        {
            switch (state)
            {
                case HandheldScanningState.ScanningTags:
                    return true;

                default:
                    return false;
            }
        }

        public static bool IsTagScanningComplete(this HandheldScanningState state)
        {
            switch (state)
            {
                case HandheldScanningState.AllTagsScanned:
                    return true;

                default:
                    return false;
            }
        }
    }
}
