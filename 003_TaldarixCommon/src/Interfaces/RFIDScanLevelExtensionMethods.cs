/*
 * Only the two levels that add CBMS to plate RFID require the handheld. Every other scan level
 * returns false.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common.Interfaces
{
    public static class RFIDScanLevelExtensionMethods
    {
        public static bool RequiresHandheld(this RFIDScanLevel level)
        {
            switch (level)
            {
                case RFIDScanLevel.PlateRFIDStandardPlusCBMS:
                case RFIDScanLevel.PlateRFIDAdvancedPlusCBMS:
                    return true;

                default:
                    return false;
            }
        }
    }
}
