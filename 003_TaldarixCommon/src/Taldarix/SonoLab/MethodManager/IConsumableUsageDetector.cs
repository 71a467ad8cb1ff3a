using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
    /// <summary>
    /// Tells you about an interesting thing that we did to or with a consumable
    /// </summary>
    public interface IConsumableUsageDetector
    {
        void TreatmentStarted(HolderPosition position);

        void ScanStarted(HolderPosition scanStart, HolderPosition scanEnd);

        void MethodStarted();

        void RFIDTagScanned(string consumableId, HolderPosition tagPosition);
    }
}
