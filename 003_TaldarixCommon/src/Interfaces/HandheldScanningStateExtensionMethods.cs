namespace Taldarix.Common.Interfaces
{
    public static class HandheldScanningStateExtensionMethods
    {
        public static bool IsScanningTags(this HandheldScanningState state)
        {
            switch (state)
            {
                case HandheldScanningState.TagScanInProgress:
                case HandheldScanningState.TagScanStarting:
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
